using System;
using System.Diagnostics.CodeAnalysis;

namespace Pelvira.DataServices
{
    /// <summary>
    /// Every flag lies inside the Filter mask, so value &amp; Filter keeps all custom-type bits and
    /// drops any bits outside 0x00FF0000.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlagsIncorrectly")] // Невозможная ситуация с "маской 0"
    [Flags]
    public enum ElementCustomType
    {
        /// <summary>
        /// An element of a kind of its own (a joint template, say), none of the flags
        /// </summary>
        Custom = 0,

        /// <summary>
        /// The element is 3-dimensional (2d views is default view)
        /// </summary>
        Is3D = 0x00010000,

        /// <summary>
        /// The element forms part of a collection object that already has some attribute
        /// </summary>
        InpartObject = 0x00020000,

        /// <summary>
        /// The element can be created in 3d view only
        /// </summary>
        Is3DOnly = 0x00040000,

        /// <summary>
        /// Mask, used to process custom object related actions
        /// </summary>
        Filter = 0x00FF0000
    }
}

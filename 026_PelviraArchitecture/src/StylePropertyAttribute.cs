/*
 * An attribute holding three flags (optional, active, inherited) that style descriptors attach to
 * a property. The flags are set in the constructor and cannot be changed from outside.
 */
using System;

namespace Pelvira.Architecture
{
    internal sealed class StylePropertyAttribute : Attribute
    {
        public StylePropertyAttribute(bool isOptional, bool isActive, bool isInhereted)
        {
            IsOptional = isOptional;
            IsActive = isActive;
            IsInhereted = isInhereted;
        }

        public bool IsOptional { get; private set; }
        public bool IsActive { get; private set; }
        public bool IsInhereted { get; private set; }
    }
}

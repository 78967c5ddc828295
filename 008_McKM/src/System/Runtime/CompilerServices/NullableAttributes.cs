/*
 * Declares two internal, sealed attributes that hold nullability bytes; neither may be applied
 * twice to one target or be inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte is wrapped in a new one-element array, so NullableFlags is never null
        /// after this constructor.
        /// </summary>
        public NullableAttribute(byte a) => this.NullableFlags = new byte[]{a};
        /// <summary>
        /// The given array is stored by reference, not copied, and a null argument leaves
        /// NullableFlags null.
        /// </summary>
        public NullableAttribute(byte[] a) => this.NullableFlags = a;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct |
        AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
        AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        /// <summary>
        /// Stores the one byte as Flag.
        /// </summary>
        public NullableContextAttribute(byte a) => this.Flag = a;
    }
}

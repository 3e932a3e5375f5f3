/*
 * Declares internal copies of the attribute types used for nullable reference type annotations.
 * EmbeddedAttribute is an empty marker. NullableAttribute keeps its flags as a byte array, and
 * NullableContextAttribute keeps a single flag byte. Each type is internal, so it is visible only
 * inside this assembly.
 */
namespace Microsoft.CodeAnalysis
{
    using System;

    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}

namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false
    )]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// There is one byte per annotated position. The array is always present, whichever
        /// constructor ran.
        /// </summary>
        public readonly byte[] NullableFlags;
        public NullableAttribute(byte a)
        {
            // A single flag is wrapped in a one-element array, so readers handle one shape.
            NullableFlags = new byte[] { a };
        }

        public NullableAttribute(byte[] a)
        {
            // The array reference is stored as given, so later changes to the caller's array show
            // through here.
            NullableFlags = a;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// One byte serves as the default for everything inside the annotated type or member.
        /// </summary>
        public readonly byte Flag;
        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }
}

/*
 * Declares an internal attribute holding an array of nullable flag bytes, allowed once per class,
 * property, field, event, parameter, return value or generic parameter and not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Property |
		AttributeTargets.Field |
		AttributeTargets.Event |
		AttributeTargets.Parameter |
		AttributeTargets.ReturnValue |
		AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Both constructors fill this field, so it always holds an array.
        /// </summary>
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte nullableFlag)
        {
            // A single flag is wrapped in a one-element array.
            NullableFlags = new byte[] { nullableFlag };
        }

        public NullableAttribute(byte[] nullableFlags)
        {
            // The array is stored as given.
            NullableFlags = nullableFlags;
        }
    }
}

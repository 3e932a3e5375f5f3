/*
 * Declares an internal attribute holding one flag byte, usable once on classes, structs, methods,
 * interfaces or delegates and not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(
		AttributeTargets.Class | 
        AttributeTargets.Struct |
		AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte b)
        {
            // The byte is kept as given, with no range check.
            Flag = b;
        }
    }
}

/*
 * Declares internal nullable-metadata attributes in the System.Runtime.CompilerServices namespace,
 * each marked Embedded and allowed once per target. NullableContextAttribute stores one flag byte,
 * and NullableAttribute stores an array of flag bytes.
 */
#pragma warning disable CA1050 // Declare types in namespaces
namespace System.Runtime.CompilerServices
#pragma warning restore CA1050 // Declare types in namespaces
{
#pragma warning disable CA1019 // Define accessors for attribute arguments
    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;
        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }

    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte is wrapped in a one-element array, so readers of NullableFlags always see
        /// an array.
        /// </summary>
        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }

        /// <summary>
        /// The given array reference is stored as is, not copied.
        /// </summary>
        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }
#pragma warning restore CA1019 // Define accessors for attribute arguments
}

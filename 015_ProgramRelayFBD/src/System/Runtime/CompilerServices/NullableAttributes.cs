/*
 * Declares two internal sealed attributes, each marked with EmbeddedAttribute: NullableAttribute
 * holds an array of flag bytes, and NullableContextAttribute holds a single flag byte.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable 0436

    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Parameter | global::System.AttributeTargets.ReturnValue | global::System.AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : global::System.Attribute
    {
        public readonly byte[] NullableFlags;
        /// <summary>
        /// The single-byte form wraps the value in a one-element array, so this constructor never
        /// leaves NullableFlags null.
        /// </summary>
        public NullableAttribute(byte A)
        {
            NullableFlags = new byte[] { A };
        }

        public NullableAttribute(byte[] A)
        {
            // The array is stored as passed, without a copy.
            NullableFlags = A;
        }
    }

    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Method | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : global::System.Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte A)
        {
            Flag = A;
        }
    }

#pragma warning restore 0436
}

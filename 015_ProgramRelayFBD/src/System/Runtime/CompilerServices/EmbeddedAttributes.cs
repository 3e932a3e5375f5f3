//System.Runtime.CompilerServices.NullableAttribute is necessary for accessing nullability annotations.
//This is especially necessary when using members of the local private repository as nuget packages.
//This file uses embedded attributes recommended by Microsoft
// https://docs.microsoft.com/ru-ru/dotnet/csharp/language-reference/operators/null-forgiving#embedded-nullable-attributes

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Индицирует информацию о nullable типах
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field
                    | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue
                    | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag applies to the whole type, stored as a one-element array so both
        /// constructors fill the same shape.
        /// </summary>
        public NullableAttribute(byte b)
        {
            NullableFlags = new[] { b };
        }

        /// <summary>
        /// One flag per type component, in the order the compiler emits them; the array is kept as
        /// passed.
        /// </summary>
        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }

    /// <summary>
    /// Индицирует значение по умолчанию для метода, класса или интерфейса
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method
                    | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Default nullability for members of the marked scope that carry no NullableAttribute of
        /// their own.
        /// </summary>
        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}

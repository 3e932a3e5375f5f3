using System;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// The 32-bit description of a variable that precedes the instructions on it: the low word
    /// holds the parameter kind and the element type, the high word the number of array elements
    /// (0 for a single value).
    /// </summary>
    public readonly struct VariableAttribute
    {
        private VariableAttribute(ushort lowWord, ushort highWord)
        {
            LowWord = lowWord;
            HighWord = highWord;
        }

        public ushort LowWord { get; }
        public ushort HighWord { get; }

        public static VariableAttribute FromType(StType type, VariableParameterTypes parameterType)
        {
            var arraySize = type is ArrayType arrayType ? arrayType.GetLength() : 0;
            var elementType = type is ArrayType array ? array.ElementType : type;
            return new VariableAttribute((ushort)((byte)parameterType << 8 | TypeCode(elementType)), (ushort)arraySize);
        }

        /// <summary>
        /// Takes the attribute as the machine reads it, as one 32-bit word.
        /// </summary>
        public static int GetArraySize(uint attribute)
        {
            return (int)(attribute >> 16);
        }

        private static byte TypeCode(StType type)
        {
            if (type == StType.Bool) return 1;
            if (type == StType.Int) return 2;
            if (type == StType.Real) return 3;
            if (type == StType.Time) return 4;
            if (type.AreEquivalent(StType.DateTimeSince2000)) return 5;
            throw new NotSupportedException(type.Name);
        }
    }
}

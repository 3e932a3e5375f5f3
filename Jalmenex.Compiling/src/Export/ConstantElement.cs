using System;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.Compiling.Export
{
    /// <summary>
    /// One instruction of the program with its constant operand, such as the id of the variable
    /// that the instruction works on. An instruction that takes no operand has null as its value.
    /// </summary>
    public sealed class ConstantElement<T> : IBuildingElement
    {
        private readonly FB _block;
        private readonly T _value;
        private readonly VariableType _variableType;

        private ConstantElement(FB block, T value, VariableType variableType)
        {
            _block = block;
            _value = value;
            _variableType = variableType;
        }

        public static ConstantElement<T> Create(FB block, T value, VariableType variableType = VariableType.GetVariableTypeByType)
        {
            return new ConstantElement<T>(block, value, variableType);
        }

        public static ConstantElement<T> Create(int block, T value, VariableType variableType = VariableType.GetVariableTypeByType)
        {
            return new ConstantElement<T>((FB)block, value, variableType);
        }

        /// <summary>
        /// The operand in the bytes in which the device keeps a value of its type, widened to whole
        /// cells of the stack, then the instruction.
        /// </summary>
        public void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            if (_value != null)
            {
                program.AddConstantBlockToCode(VariableValueConverter.Instance.ConvertFrom(_value, GetVariableType()));
            }

            program.AddFunctionalBlockToCode(_block);
        }

        public void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
        }

        public void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
        }

        private VariableType GetVariableType()
        {
            if (_variableType != VariableType.GetVariableTypeByType)
            {
                return _variableType;
            }

            switch (Type.GetTypeCode(_value.GetType()))
            {
                case TypeCode.Boolean:
                    return VariableType.BOOL;
                case TypeCode.Byte:
                    return VariableType.Byte;
                case TypeCode.SByte:
                    return VariableType.SINT;
                case TypeCode.Int16:
                    return VariableType.Int16;
                case TypeCode.UInt16:
                    return VariableType.UInt16;
                case TypeCode.UInt32:
                    return VariableType.UInt32;
                case TypeCode.Int64:
                    return VariableType.Long;
                case TypeCode.Single:
                    return VariableType.Float32;
                case TypeCode.Double:
                    return VariableType.Real64FloatingPointNumber;
                case TypeCode.String:
                    return VariableType.String;
                default:
                    return VariableType.Int32;
            }
        }
    }
}

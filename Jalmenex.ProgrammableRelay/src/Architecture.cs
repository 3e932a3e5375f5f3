using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// How the device runs the program: its memories, its stack and the size of its instructions.
    /// </summary>
    [Serializable]
    public class Architecture
    {
        public List<StorageDescription> StorageDescriptions { get; set; } = new List<StorageDescription>();

        /// <summary>
        /// Cells of the stack; below 0 for a device without one.
        /// </summary>
        public int StackDepth { get; set; }

        public int StackCellSize { get; set; } = 4;

        public int InstructionSize { get; set; } = 1;

        /// <summary>
        /// Bytes to which a variable of more than one byte is aligned.
        /// </summary>
        public int Alignment { get; set; } = 1;

        public int MaxCountVariable { get; set; }

        public int MaxCountFB { get; set; }

        /// <summary>
        /// Characters that a string of the device may hold, as a regular expression.
        /// </summary>
        public string StringPattern { get; set; }

        /// <summary>
        /// Memories that other devices reach over the network, with the Modbus areas of discrete
        /// inputs and coils through which the scheme's analysis bounds the network variables.
        /// </summary>
        public IEnumerable<StorageDescription> GetNetworkDescriptions()
        {
            return StorageDescriptions.Where(item => item.StorageType == StorageType.Network
                || item.StorageType == StorageType.TemporaryNetworkVariable
                || item.StorageType == StorageType.DiscreteInput || item.StorageType == StorageType.Coil);
        }

        /// <summary>
        /// Bytes that a variable of the template takes in the memory of the device, every element
        /// of an array counted.
        /// </summary>
        public static int SizeOf(VariableTemplate template)
        {
            return template is VariableArrayTemplate arrayTemplate
                ? arrayTemplate.Elements.Sum(item => SizeOf(item.ValueType))
                : SizeOf(template.ValueType);
        }

        /// <summary>
        /// Bytes that a value of the type takes in the memory of the device.
        /// </summary>
        public static int SizeOf(VariableType type)
        {
            switch (type)
            {
                case VariableType.BOOL:
                case VariableType.Bit:
                case VariableType.Byte:
                case VariableType.SINT:
                    return 1;
                case VariableType.UInt16:
                case VariableType.Int16:
                case VariableType.MB_INT:
                    return 2;
                case VariableType.Long:
                case VariableType.Real64FloatingPointNumber:
                    return 8;
                default:
                    return 4;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A memory of the device: its kind, size and the Modbus registers through which it is reached.
    /// </summary>
    [Serializable]
    public class StorageDescription
    {
        public StorageDescription()
        {
        }

        public StorageDescription(IEnumerable<AddressOutside> modbusAddresses)
        {
            modbusValues = modbusAddresses.ToList();
        }

        public StorageType StorageType { get; set; }

        /// <summary>
        /// Size in bytes; below 0 when the family's limit applies.
        /// </summary>
        public int Size { get; set; }

        [XmlArray("ModbusValues")]
        public List<AddressOutside> modbusValues { get; set; } = new List<AddressOutside>();

        /// <summary>
        /// First register of the memory and the count of registers up to its last one.
        /// </summary>
        public void GetRegisterRange(out int start, out int count)
        {
            if (modbusValues.Count == 0)
            {
                start = 0;
                count = 0;
                return;
            }

            start = modbusValues.Min(item => item.GetStartRegister());
            count = modbusValues.Max(item => item.GetStartRegister() + item.Count) - start;
        }
    }
}

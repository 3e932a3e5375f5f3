using System;
using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// What the Modbus master of the device can do: its requests and the functions it reads and
    /// writes with.
    /// </summary>
    [Serializable]
    public class MasterModbusDescription
    {
        public int MaxRequestCount { get; set; }

        public List<Rs485ReadFunction> ReadFunctions { get; set; } = new List<Rs485ReadFunction>();

        public List<Rs485WriteFunction> WriteFunctions { get; set; } = new List<Rs485WriteFunction>();
    }
}

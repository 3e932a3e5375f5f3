using System;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Порт блока, который соединитель связывает с портом другого блока.
    /// </summary>
    [Serializable]
    public class PortConnection : NPointPort
    {
        public PortConnection()
        {
        }
    }
}

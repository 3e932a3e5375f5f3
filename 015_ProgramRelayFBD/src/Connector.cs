using System;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Линия связи от выхода одного блока ко входу другого.
    /// </summary>
    [Serializable]
    public class Connector : NRoutableConnector
    {
        public Connector()
        {
        }
    }
}

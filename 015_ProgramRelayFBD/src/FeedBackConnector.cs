using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Линия обратной связи: от выхода блока ко входу блока, который выполняется раньше него.
    /// </summary>
    [Serializable]
    public class FeedBackConnector : Connector
    {
        public FeedBackConnector()
        {
        }
    }
}

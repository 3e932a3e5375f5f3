using System;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    /// <summary>
    /// Линия задержки внутри макроса не может быть собрана на этом уровне схемы.
    /// </summary>
    public class InternalDelayLineException : Exception
    {
        public InternalDelayLineException()
        {
        }

        public InternalDelayLineException(string message) : base(message)
        {
        }
    }
}

/*
 * An exception that carries no fields beyond System.Exception and is marked Serializable. Its
 * empty, message, message-with-inner and protected serialization constructors pass their arguments
 * through unchanged, so callers describe the conflict only through message text.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда переменная имеет ссылки на визуализацию и предопределённый master Modbus сервис
    /// </summary>
    [Serializable]
    public class VariableHasReferencesFromVisualizationAndMasterModbusException : Exception
    {
        public VariableHasReferencesFromVisualizationAndMasterModbusException()
        { }

        public VariableHasReferencesFromVisualizationAndMasterModbusException(string message)
            :base(message)
        { }

        public VariableHasReferencesFromVisualizationAndMasterModbusException(string message, Exception inner) 
            : base(message, inner)
        { }

        protected VariableHasReferencesFromVisualizationAndMasterModbusException(SerializationInfo info, 
            StreamingContext context) 
            : base(info, context)
        { }
    }
}

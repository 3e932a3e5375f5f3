/*
 * A serializable exception with no fields of its own. Its empty, message, message-with-inner and
 * protected serialization constructors all forward unchanged to System.Exception, so the message
 * text supplied by the thrower is the only detail carried.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда логический контейнер имеет входные и выходные переменные для визуализации
    /// </summary>
    [Serializable]
    public class LogicContainerHasInputAndOutputForVisualizationException : Exception
    {
        public LogicContainerHasInputAndOutputForVisualizationException()
        { }

        public LogicContainerHasInputAndOutputForVisualizationException(string message)
            : base(message)
        { }

        public LogicContainerHasInputAndOutputForVisualizationException(string message, Exception inner) 
            : base(message, inner)
        { }

        protected LogicContainerHasInputAndOutputForVisualizationException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        { }
    }
}

/*
 * Exception signalling that no execution-order group was checked, thrown by
 * ShowOrderExecutionService.Show. The protected serialization constructor lets this [Serializable]
 * type be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    [Serializable]
    public class OrderExecutionNotSelectedException : Exception
    {
        public OrderExecutionNotSelectedException(string message) : base(message)
        {
        }

        public OrderExecutionNotSelectedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected OrderExecutionNotSelectedException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}

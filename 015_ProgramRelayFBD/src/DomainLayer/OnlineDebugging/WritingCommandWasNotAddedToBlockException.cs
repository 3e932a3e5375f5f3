/*
 * Serializable exception whose parameterless constructor always uses the
 * command-block-buffer-overflow resource message. It has no constructor taking a message or an
 * inner exception.
 */
using System;
using System.Runtime.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    [Serializable]
    public class WritingCommandWasNotAddedToBlockException : Exception
    {
        public WritingCommandWasNotAddedToBlockException()
            : base(Resources.CommandBlockBufferOverflow)
        {
        }

        protected WritingCommandWasNotAddedToBlockException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
    }
}

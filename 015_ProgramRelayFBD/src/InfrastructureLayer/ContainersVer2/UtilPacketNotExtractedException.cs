/*
 * Raised when a util packet could not be extracted. Its message is the UtilPacketNotExtracted
 * resource formatted with the packet file name, it can wrap the causing exception, and the
 * protected constructor supports runtime serialization.
 */
using System;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    [Serializable]
    public class UtilPacketNotExtractedException : Exception
    {
        public UtilPacketNotExtractedException(string utilPacketFileName) : base(string.Format(Resources.UtilPacketNotExtracted, utilPacketFileName))
        {
        }
        public UtilPacketNotExtractedException(string utilPacketFileName, Exception inner) : 
            base(string.Format(Resources.UtilPacketNotExtracted, utilPacketFileName), inner)
        {
        }
        protected UtilPacketNotExtractedException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

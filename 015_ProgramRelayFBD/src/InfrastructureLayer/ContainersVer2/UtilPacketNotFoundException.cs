/*
 * Raised when a util packet file is not found, with the UtilPacketNotFound resource text formatted
 * around the file name; the protected constructor restores it during serialization.
 */
using System;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    [Serializable]
    public class UtilPacketNotFoundException : Exception
    {
        public UtilPacketNotFoundException(string utilPacketFileName) : base(string.Format(Resources.UtilPacketNotFound, utilPacketFileName))
        {
        }

        protected UtilPacketNotFoundException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

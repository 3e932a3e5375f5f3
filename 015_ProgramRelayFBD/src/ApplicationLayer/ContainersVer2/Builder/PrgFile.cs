/*
 * Wraps the final program bytes; From builds one only after checking the size against the system's
 * user-program limit.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;

public class PrgFile
{
    public byte[] Data { get; }

    public PrgFile(byte[] data)
    {
        Data = data;
    }

    /// <summary>
    /// A length equal to UserProgramMaxSize is accepted, so with a limit of 4096 a 4096-byte
    /// program passes and 4097 bytes throws.
    /// </summary>
    internal static PrgFile From(IEnumerable<byte> data, ContainersVer2System containersVer2System)
    {
        var dataBytes = data.ToArray();
        if (containersVer2System.UserProgramMaxSize < dataBytes.Length)
        {
            throw new CompilerException(Resources.DefaultPrgSizeMorePermissible);
        }
        
        return new PrgFile(dataBytes);
    }
}

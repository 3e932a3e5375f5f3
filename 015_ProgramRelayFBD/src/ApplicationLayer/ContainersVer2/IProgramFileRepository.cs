/*
 * Contract for loading a program file's bytes for a container system.
 */
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IProgramFileRepository
{
    Task<byte[]> Load(ContainersVer2System containersVer2System);
}

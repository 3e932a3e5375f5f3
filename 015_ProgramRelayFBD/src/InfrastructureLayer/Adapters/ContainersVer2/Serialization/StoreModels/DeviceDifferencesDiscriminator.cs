/*
 * Discriminates device-difference store models as Container or Linker, with zero reserved for
 * None.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public enum DeviceDifferencesDiscriminator
{
    None = 0,
    Container,
    Linker
}

/*
 * Style discriminator for docking store models; it has only the zero None value.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels;

public enum StyleDiscriminator
{
    None = 0
}

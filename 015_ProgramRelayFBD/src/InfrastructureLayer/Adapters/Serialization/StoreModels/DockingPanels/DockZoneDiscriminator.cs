/*
 * Discriminates docking zone store models by host or zone kind; None is zero and DockZone is six.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels;

public enum DockZoneDiscriminator
{
    None = 0,
    ControlHost,
    DockingPanelHost,
    DocumentHost,
    DocumentViewHost,
    RootDockZone,
    DockZone
}

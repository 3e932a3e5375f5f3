/*
 * Discriminates connector store models: None is zero, Simple is one and Feedback is two.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;

public enum ConnectorDiscriminator
{
    None = 0,
    Simple,
    Feedback
}

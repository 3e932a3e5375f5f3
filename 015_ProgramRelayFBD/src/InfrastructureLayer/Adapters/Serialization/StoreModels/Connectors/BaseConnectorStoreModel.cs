/*
 * Base of connector store models; each subclass returns a fixed Discriminator number.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
  public abstract class BaseConnectorStoreModel : IDiscriminator
  {
    public abstract Int32 Discriminator { get; }
  }
}

/*
 * Stores a plain connector through the shared ConnectorStoreModel and rebuilds it with a stroke in
 * the stored colour, no automatic rerouting and move protection. As in the feedback model, a
 * non-negative ZOrder is not applied here but raised as a deferred NodeZOrderDiscoveredEvent.
 */
using System;
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.Properties;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
  public class SimpleConnectorStoreModel : BaseConnectorStoreModel
  {
    /// <summary>
    /// Value 1 tells this model apart from the feedback connector's 2.
    /// </summary>
    public override Int32 Discriminator => 1;

    public ConnectorStoreModel ConnectorModel { get; init; }

    internal static SimpleConnectorStoreModel From(Connector connector) 
    {
      return new SimpleConnectorStoreModel()
      {
        ConnectorModel = ConnectorStoreModel.From(connector)
      };
    }

    public Connector CreateConnector()
    {
      // One stroke object serves as both default and current style, so ConnectorStoreModel.From
      // reads this colour back from the default style.
      var strokeStyle = new NStrokeStyle(Color.FromArgb(ConnectorModel.Color));

      var connector = new Connector(RoutableConnectorType.DynamicHV, ConnectorModel.Points.Select(item => new NPointF(item)).ToArray())
      {
        UniqueId = ConnectorModel.UniqueId,
        RerouteAutomatically = RerouteAutomatically.No,
        Style = new Connector.NMyStyle
        {
          DefaultStrokeStyle = strokeStyle,
          StrokeStyle = strokeStyle
        },
        Protection = new NAbilities(AbilitiesMask.Move | AbilitiesMask.MoveInside)
      };

      // Values are copied into locals so the deferred lambda captures them rather than this.
      if (this.ConnectorModel.ZOrder >= 0)
      {
        var zOrder = ConnectorModel.ZOrder;
        var uid = ConnectorModel.UniqueId;

        DomainEvents.RaiseWithDeferredCreation(() => new NodeZOrderDiscoveredEvent(uid, zOrder));
      }

      return connector;
    }
  }
}

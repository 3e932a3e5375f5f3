/*
 * Converts a feedback connector to and from its stored form. From wraps the shared
 * ConnectorStoreModel and adds the execution order. CreateConnector rebuilds the diagram connector
 * with a custom-pattern stroke in the stored colour, no automatic rerouting and move protection.
 * It does not set z-order on the connector: a non-negative stored ZOrder is published through a
 * deferred NodeZOrderDiscoveredEvent instead.
 */
using System;
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using DomainTemplates;
using Drawing2D = System.Drawing.Drawing2D;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
  public class FeedBackConnectorStoreModel : BaseConnectorStoreModel
  {
    /// <summary>
    /// Value 2 marks feedback connectors; the simple connector model uses 1.
    /// </summary>
    public override Int32 Discriminator => 2;

    public ConnectorStoreModel ConnectorModel { get; init; }

    public Int32 OrderExecution { get; init; }

    internal static FeedBackConnectorStoreModel From(FeedBackConnector connector) 
    {
      return new FeedBackConnectorStoreModel()
      {
        ConnectorModel = ConnectorStoreModel.From(connector),
        OrderExecution = connector.Order
      };
    }

    internal FeedBackConnector CreateConnector()
    {
      // The same stroke object becomes both DefaultStrokeStyle and StrokeStyle, so
      // ConnectorStoreModel.From reads the stored colour back from the default style on the next
      // save.
      var strokeStyle = new NStrokeStyle()
      {
        Width = 1,
        Color = System.Drawing.Color.FromArgb(ConnectorModel.Color),
        DashCap = Drawing2D.DashCap.Triangle,
        Pattern = LinePattern.Custom,
        CustomPattern = 43690,
      };

      var connector = new FeedBackConnector(RoutableConnectorType.DynamicHV, ConnectorModel.Points.Select(item => new NPointF(item)).ToArray())
      {
        UniqueId = ConnectorModel.UniqueId,
        Order = OrderExecution,
        RerouteAutomatically = RerouteAutomatically.No,
        Style = new Connector.NMyStyle
        {
          InteractivityStyle = new NInteractivityStyle(Resources.String653),
          DefaultStrokeStyle = strokeStyle,
          StrokeStyle = strokeStyle
        },
        Protection = new NAbilities(AbilitiesMask.Move | AbilitiesMask.MoveInside)
      };

      // A negative ZOrder raises no event. Copying the values into locals lets the lambda capture
      // them instead of this.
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

using System;
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using static ProgramRelayFBD.Connector;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors
{
  // RecordVer2
  // 16  bytes  - UniqueId  \
  // 16  bytes  - FromPortUId | MovableConnectorBaseRecord
  // 16  bytes  - ToPortUId   /
  // 16  bytes  - FromPortUId  \ PortConnectorPortConnectorRecord
  // 16  bytes  - ToPortUId    /
  // 4   bytes  - PointsCount \
  // PointsCount*4*2 bytes - Points  \ PathMoveConnectorRecord
  // 4   bytes  - Color             /
  public class ConnectorStoreModel
  {
    public Guid UniqueId { get; init; }

    public Int32 Color { get; init; }

    /// <summary>
    /// Route points stored as PointF; both CreateConnector methods rebuild NPointF values from
    /// these in the same order.
    /// </summary>
    public PointF[] Points { get; init; }

    public Guid FromPortUId { get; init; }

    public Guid ToPortUId { get; init; }

    public Int32 ZOrder { get; init; }

    // Метод Gui. Пытаемся получить из стиля, если нет - возвращаем дефолтное
    internal static ConnectorStoreModel From(Connector connector)
    {
      var color = (connector.Style as NMyStyle)?.DefaultStrokeStyle?.Color.ToArgb()
        ?? connector.Style?.StrokeStyle?.Color.ToArgb()
        ?? System.Drawing.Color.Black.ToArgb();

      return new ConnectorStoreModel
      {
        UniqueId = connector.UniqueId,
        Color = color,
        Points = connector.Points.Select(item => item.ToPointF()).ToArray(),

        FromPortUId = connector.GetOutputPort()?.UniqueId ?? Guid.Empty, // ports should always be non-empty
        ToPortUId = connector.GetInputPort()?.UniqueId ?? Guid.Empty,
        ZOrder = connector.ZOrder,
      };
    }
  }
}

using System;
using System.Drawing.Drawing2D;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Линия обратной связи: от выхода блока ко входу блока, который выполняется раньше него.
    /// Рисуется тонким пунктиром.
    /// </summary>
    [Serializable]
    public class FeedBackConnector : Connector, IOrderSorting
    {
        private sealed class FeedBackConnectorFactory : ConnectorFactory
        {
            protected override Connector CreateConnector(NPointF[] points, NStrokeStyle strokeStyle)
            {
                strokeStyle.Width = 1;
                strokeStyle.DashCap = DashCap.Triangle;
                strokeStyle.Pattern = LinePattern.Custom;
                strokeStyle.CustomPattern = 43690;
                return new FeedBackConnector(RoutableConnectorType.DynamicHV, points)
                {
                    Style = new NMyStyle
                    {
                        InteractivityStyle = new NInteractivityStyle(Resources.String653),
                        StrokeStyle = strokeStyle,
                        DefaultStrokeStyle = strokeStyle
                    },
                    Protection = new NAbilities(AbilitiesMask.Move | AbilitiesMask.MoveInside)
                };
            }
        }

        public new static IConnectorFactory Factory { get; } = new FeedBackConnectorFactory();

        public FeedBackConnector()
        {
        }

        public FeedBackConnector(RoutableConnectorType type, NPointF[] points) : base(type, points)
        {
        }

        /// <summary>
        /// Порядок выполнения линии среди линий обратной связи схемы.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Линии обратной связи выполняются в своей группе.
        /// </summary>
        public GroupOrder OrderGroup => GroupOrder.FeedBack;

        /// <summary>
        /// Номер линии в порядке выполнения стоит над ней.
        /// </summary>
        public ShapeOrderExecution CreateOrderShapes(int executionOrder)
        {
            return new ShapeOrderExecution(executionOrder, new NRectangleF(Bounds.Left, Bounds.Top - 20f, 20f, 20f));
        }
    }
}

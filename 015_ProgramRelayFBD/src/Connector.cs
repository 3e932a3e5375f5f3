using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Линия связи от выхода одного блока ко входу другого.
    /// </summary>
    [Serializable]
    public class Connector : NRoutableConnector
    {
        /// <summary>
        /// Стиль линии, который помнит цвет её типа данных, чтобы вернуть его после подсветки.
        /// </summary>
        [Serializable]
        public class NMyStyle : NStyle
        {
            public NStrokeStyle DefaultStrokeStyle { get; set; }
        }

        /// <summary>
        /// Строит соединители между портами блоков.
        /// </summary>
        protected class ConnectorFactory : IConnectorFactory
        {
            protected virtual Connector CreateConnector(NPointF[] points, NStrokeStyle strokeStyle)
            {
                return new Connector(RoutableConnectorType.DynamicHV, points)
                {
                    Style = new NMyStyle { StrokeStyle = strokeStyle, DefaultStrokeStyle = strokeStyle },
                    Protection = new NAbilities(AbilitiesMask.Move | AbilitiesMask.MoveInside)
                };
            }

            public NRoutableConnector Create(IList<NPointF> points, PortConnection fromPort, PortConnection toPort, bool preview)
            {
                var color = NativeMethods.GetColorFromVariableType(fromPort.TypeLine.DataType);
                var connector = CreateConnector(points.ToArray(), new NStrokeStyle(color));
                // Черновой соединитель, который тянут мышью, к портам не подключается.
                if (!preview)
                {
                    connector.StartPlug.Connect(fromPort);
                    connector.EndPlug.Connect(toPort);
                    if (toPort.IsPortFloating && !fromPort.IsUnknowPort)
                        toPort.Element?.OnVariableTypeChanged(fromPort.TypeLine.DataType);
                }
                return connector;
            }
        }

        public static IConnectorFactory Factory { get; } = new ConnectorFactory();

        public Connector()
        {
        }

        public Connector(RoutableConnectorType type, NPointF[] points)
        {
            Points = points;
        }

        /// <summary>
        /// Блок, из выхода которого идёт линия.
        /// </summary>
        public Element FromShape => GetOutputPort()?.Shape as Element;

        /// <summary>
        /// Блок, на вход которого приходит линия.
        /// </summary>
        public Element ToShape => GetInputPort()?.Shape as Element;

        public PortConnection GetOutputPort()
        {
            return new[] { StartPlug.InwardPort, EndPlug.InwardPort }.OfType<PortConnection>().FirstOrDefault(port => port.TypePort == PortType.Output);
        }

        public PortConnection GetInputPort()
        {
            return new[] { StartPlug.InwardPort, EndPlug.InwardPort }.OfType<PortConnection>().FirstOrDefault(port => port.TypePort == PortType.Input);
        }
    }
}

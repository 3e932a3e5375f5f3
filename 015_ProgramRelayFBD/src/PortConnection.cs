using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Точка вывода, в которой порт стоит на линии своего вывода.
    /// </summary>
    public enum PointIndexMode
    {
        Start = 0,
        Stop = 1,
        UseBorder = 2,
        UseEnd = 3
    }

    /// <summary>
    /// Порт блока: стоит на конце линии вывода и принимает соединители с портами других блоков.
    /// </summary>
    [Serializable]
    public class PortConnection : NPointPort
    {
        private Guid _anchorUniqueId;
        private PointIndexMode _pointIndexMode;
        private PortType _typePort;
        private PortDataType _typeLine;
        private PortDataType _floatingTypeLine;
        private int _pmask;
        [NonSerialized]
        private PortState _portState;

        public PortConnection()
        {
        }

        /// <param name="anchorUniqueId">Идентификатор линии вывода, на которой стоит порт.</param>
        /// <param name="name">Имя порта.</param>
        /// <param name="pointIndexMode">Точка линии вывода, в которой стоит порт.</param>
        /// <param name="pmask">Маска порта.</param>
        /// <param name="typePort">Вход или выход.</param>
        /// <param name="dto">Тип данных порта.</param>
        public PortConnection(Guid anchorUniqueId, string name, PointIndexMode pointIndexMode, int pmask, PortType typePort, PortDataType dto)
        {
            _anchorUniqueId = anchorUniqueId;
            _pointIndexMode = pointIndexMode;
            _pmask = pmask;
            _typePort = typePort;
            _typeLine = dto;
            Name = name;
            // Вход принимает соединитель, выход его отдаёт.
            Type = typePort == PortType.Input ? NPortType.Inward : NPortType.Outward;
        }

        /// <summary>
        /// Номер порта среди портов блока.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Переменные порта, заведенные последним разбором схемы.
        /// </summary>
        public PortState PortState
        {
            get => _portState;
            internal set => _portState = value;
        }

        /// <summary>
        /// Идентификатор линии вывода, на которой стоит порт.
        /// </summary>
        public Guid AnchorUniqueId => _anchorUniqueId;

        public PointIndexMode PointIndexMode => _pointIndexMode;

        public PortType TypePort => _typePort;

        /// <summary>
        /// Тип данных, который передаёт порт.
        /// </summary>
        public PortDataType TypeLine
        {
            get => _typeLine;
            set => _typeLine = value;
        }

        /// <summary>
        /// Плавающий порт принимает тип подключённой к нему линии.
        /// </summary>
        public bool IsPortFloating
        {
            get => _floatingTypeLine != null;
            set => _floatingTypeLine = value ? (PortDataType)_typeLine?.Clone() ?? _typeLine : null;
        }

        /// <summary>
        /// Признак, что тип данных порта ещё не известен.
        /// </summary>
        public bool IsUnknowPort => _typeLine == null || _typeLine.DataType == VariableType.Unknown;

        /// <summary>
        /// Идентификатор блока, которому принадлежит порт.
        /// </summary>
        public Guid UniqueIdElement { get; set; }

        /// <summary>
        /// Точки соединителей, подключённые к порту.
        /// </summary>
        public IList<NConnectionPoint> ConnectedPoints => Plugs.OfType<NConnectionPoint>().ToList();

        /// <summary>
        /// Блок, которому принадлежит порт.
        /// </summary>
        public Element Element => Shape as Element;

        /// <summary>
        /// Признак, что к порту не подключена ни одна линия.
        /// </summary>
        public bool IsAvailable() => Plugs.Count == 0;

        /// <summary>
        /// Возвращает плавающему порту тип, с которым он был создан.
        /// </summary>
        public void ResetFloatingPort()
        {
            if (_floatingTypeLine != null)
                _typeLine = (PortDataType)_floatingTypeLine.Clone();
        }

        /// <summary>
        /// Ставит порт на конец его линии вывода.
        /// </summary>
        internal void UpdateLocation()
        {
            var anchor = (Shape?.Primitives.GetChildFromUniqueId(_anchorUniqueId)) as NLinePath;
            if (anchor == null)
                return;
            Location = _pointIndexMode == PointIndexMode.Start || _pointIndexMode == PointIndexMode.UseBorder
                ? anchor.StartPoint
                : anchor.EndPoint;
        }

        /// <summary>
        /// Соединители, подключённые к порту.
        /// </summary>
        public IEnumerable<NRoutableConnector> GetConnectors()
        {
            return Plugs.OfType<NPlug>()
                .Select(plug => (plug.ParentNode as NPlugCollection)?.ParentNode as NRoutableConnector)
                .Where(connector => connector != null)
                .Distinct();
        }

        /// <summary>
        /// Порты на других концах соединителей, подключённых к порту.
        /// </summary>
        public IEnumerable<PortConnection> GetConnectedPort()
        {
            foreach (var connector in GetConnectors())
            {
                var other = connector.StartPlug.InwardPort == this ? connector.EndPlug.InwardPort : connector.StartPlug.InwardPort;
                if (other is PortConnection port)
                    yield return port;
            }
        }

        /// <summary>
        /// Соединитель между портом и другим портом, или null.
        /// </summary>
        public NRoutableConnector GetConnector(PortConnection otherPort)
        {
            return GetConnectors().FirstOrDefault(connector =>
                connector.StartPlug.InwardPort == otherPort || connector.EndPlug.InwardPort == otherPort);
        }

        /// <summary>
        /// Соединения порта: соединитель, блок на другом конце и уникальный номер его порта.
        /// </summary>
        public IEnumerable<(NRoutableConnector routableConnector, NShape shape, Guid guid)> GetConnectionData()
        {
            foreach (var connector in GetConnectors())
            {
                var otherPlug = connector.StartPlug.InwardPort == this ? connector.EndPlug : connector.StartPlug;
                if (otherPlug.InwardPort is PortConnection otherPort)
                    yield return (connector, otherPort.Shape, otherPort.UniqueId);
            }
        }

        /// <summary>
        /// Соединяет порт соединителем с другим портом; уже соединённые порты сохраняют свой
        /// соединитель.
        /// </summary>
        public NRoutableConnector Connect(NPort port)
        {
            if (!(port is PortConnection other))
                return null;
            var existing = GetConnector(other);
            if (existing != null)
                return existing;
            var from = TypePort == PortType.Output ? this : other;
            var to = from == this ? other : this;
            var connector = Connector.Factory.Create(new List<NPointF> { from.Location, to.Location }, from, to, false);
            (Shape?.ParentNode as NDiagramElementComposite)?.AddChild(connector);
            return connector;
        }

        /// <summary>
        /// Признак, что порты уже соединены.
        /// </summary>
        public static bool HasConnection(PortConnection fromPort, PortConnection toPort)
        {
            return fromPort.GetConnectedPort().Contains(toPort);
        }
    }
}

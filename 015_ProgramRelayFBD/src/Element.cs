using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Блок схемы FBD: фигура, примитивы и порты которой строит её построитель, с обозначением,
    /// свойствами для окна свойств и кодом, который блок добавляет в программу.
    /// </summary>
    [Serializable]
    public abstract partial class Element : NShape, IElement, ILibraryElement, IBuildingElement, ISelectableElement, ISelectionStyleableElement
    {
        /// <summary>
        /// Отбирает блоки среди узлов схемы.
        /// </summary>
        public static readonly INFilter FilterOfElement = new NInstanceOfTypeFilter(typeof(Element));

        protected string title;
        protected string descriptor;
        protected string groupName;
        protected PropertyElement property;
        protected FB typeFB;
        protected bool isInvertOutput;
        protected object defaultValue;
        protected float sizeFontTitle = ElementBlock.FontSize;

        /// <summary>
        /// Порядок выполнения блока среди выходов схемы.
        /// </summary>
        protected int orderExecution;

        /// <summary>
        /// Размер рамки блока, который строят сами блоки.
        /// </summary>
        protected NSizeF sizeElement;

        [NonSerialized]
        protected ElementBaseDirector _buildDirector;

        /// <summary>
        /// Левый верхний угол, в который блок ставится при построении.
        /// </summary>
        private NPointF _pointTopLeft;

        /// <summary>
        /// Блоки, связанные с этим блоком не линиями, а общей переменной.
        /// </summary>
        [NonSerialized]
        private List<Element> _linkedElements;

        #region ctor

        protected Element()
        {
        }

        /// <param name="title">Обозначение блока.</param>
        /// <param name="buildDirector">Построитель блока.</param>
        /// <param name="pointTopLeft">Левый верхний угол блока.</param>
        /// <param name="isInvertOutput">Признак инвертирования выхода блока.</param>
        /// <param name="typeFB">Функциональный блок, который блок добавляет в программу.</param>
        protected Element(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB typeFB)
        {
            this.title = title;
            _buildDirector = buildDirector;
            _pointTopLeft = pointTopLeft;
            this.isInvertOutput = isInvertOutput;
            this.typeFB = typeFB;
        }

        protected Element(NPointF pointTopLeft, ElementBaseDirector buildDirector, bool isInvertOutput, FB typeFB)
            : this(string.Empty, buildDirector, pointTopLeft, isInvertOutput, typeFB)
        {
        }

        /// <summary>
        /// Восстанавливает блок из снимка; примитивы и порты ставит <see cref="InitializeBySnapshot"/>.
        /// </summary>
        protected Element(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : this(snapshot.Title, buildDirector, snapshot.Location, snapshot.IsInvertOutput, snapshot.FbType)
        {
            UniqueId = snapshot.UniqueId;
            descriptor = snapshot.Descriptor;
            sizeFontTitle = snapshot.FontSize;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Обозначение блока.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (title == value)
                    return;
                title = value;
                OnTitleChanged();
            }
        }

        public string GroupName => groupName;

        public string Descriptor
        {
            get => descriptor;
            set => descriptor = value;
        }

        public FB TypeFB
        {
            get => typeFB;
            set => typeFB = value;
        }

        /// <summary>
        /// Свойства блока, которые показывает окно свойств.
        /// </summary>
        public virtual PropertyElement Property
        {
            get => property;
            set => property = value;
        }

        /// <summary>
        /// Значение, которое блок подаёт на неподключённые входы.
        /// </summary>
        public object DefaultValue
        {
            get => defaultValue;
            set => defaultValue = value;
        }

        public bool IsInvertOutput => isInvertOutput;

        public float SizeFontTitle => sizeFontTitle;

        public int OrderExecution
        {
            get => orderExecution;
            set => orderExecution = value;
        }

        /// <summary>
        /// Левый верхний угол блока.
        /// </summary>
        public NPointF TopLeft => Primitives.ChildrenCount(null) == 0 ? _pointTopLeft : Bounds.Location;

        /// <summary>
        /// Порты блока.
        /// </summary>
        public IEnumerable<PortConnection> PortConnections => Ports.Nodes.OfType<PortConnection>();

        #endregion

        #region Построение

        /// <summary>
        /// Строит примитивы и порты блока и ставит его в левый верхний угол.
        /// </summary>
        public void Initialize(NInteractivityStyle interactionStyle = null)
        {
            BuildElement(_buildDirector);
            InitializeStyle(interactionStyle);
        }

        /// <summary>
        /// Ставит примитивы и порты, сохранённые в снимке.
        /// </summary>
        internal void InitializeBySnapshot(ElementSnapshot snapshot, NInteractivityStyle interactionStyle = null)
        {
            Primitives.RemoveAllChildren();
            Ports.RemoveAllChildren();
            foreach (var primitive in _buildDirector.BuildFromSnapshot(snapshot))
                Primitives.AddChild(primitive);
            AddPorts(_buildDirector.GetPorts());
            InitializeStyle(interactionStyle);
        }

        /// <summary>
        /// Строит примитивы и порты блока построителем.
        /// </summary>
        internal virtual void BuildElement(ElementBaseDirector director)
        {
            // Построитель смотрит на прежние порты блока, поэтому их убирают после построения;
            // порты построитель отдаёт, только когда выданы все примитивы.
            var primitives = director.Build(this).ToList();
            var connectors = PortConnections
                .SelectMany(port => port.Plugs.OfType<NPlug>().Select(plug => (port.Id, plug, port)))
                .ToList();
            Primitives.RemoveAllChildren();
            Ports.RemoveAllChildren();
            foreach (var primitive in primitives)
                Primitives.AddChild(primitive);
            AddPorts(director.GetPorts());
            if (connectors.Count > 0)
                RestoreConnections(connectors);
        }

        public virtual void InitializeElement()
        {
            if (_buildDirector != null)
                BuildElement(_buildDirector);
        }

        private void AddPorts(IEnumerable<NPort> ports)
        {
            foreach (var port in ports.ToList())
            {
                Ports.AddChild(port);
                if (port is PortConnection portConnection)
                {
                    if (portConnection.UniqueIdElement == Guid.Empty)
                        portConnection.UniqueIdElement = UniqueId;
                    portConnection.UpdateLocation();
                }
            }
        }

        private void InitializeStyle(NInteractivityStyle interactionStyle)
        {
            if (interactionStyle != null)
            {
                Style = Style ?? new NStyle();
                Style.InteractivityStyle = interactionStyle;
            }
            Protection = GetProtection();
            ChangeStyleSheet(GetStyleName());
        }

        /// <summary>
        /// Снимок блока для сохранения.
        /// </summary>
        internal ElementSnapshot CreateElementSnapshot()
        {
            return ElementSnapshot.FromPorts(Ports,
                UniqueId,
                title,
                TopLeft,
                descriptor,
                isInvertOutput,
                sizeFontTitle,
                property?.Comment ?? string.Empty,
                property?.ListDisplayNameProperties ?? new List<ListPropertiesControl.Item>(),
                typeFB,
                Primitives.Nodes.OfType<NPrimitiveModel>(),
                property?.IsAddToMacroProperty ?? false,
                ZOrder);
        }

        /// <summary>
        /// Имя стиля рамки блока.
        /// </summary>
        internal virtual string GetStyleName() => Native.STYLE_WHITE;

        /// <summary>
        /// Ставит стиль рамки блока.
        /// </summary>
        public void ChangeStyleSheet(string styleName)
        {
            var frame = Primitives.Nodes.OfType<NRectanglePath>().FirstOrDefault();
            if (frame != null)
                frame.StyleSheetName = styleName;
        }

        /// <summary>
        /// Какие действия пользователя с блоком запрещены.
        /// </summary>
        internal virtual NAbilities GetProtection() => new NAbilities(NAbilitiesMaskEx.Changable);

        /// <summary>
        /// Область документа, в которой блок можно двигать.
        /// </summary>
        internal virtual NRectangleF GetRectMove(NDrawingDocument document) => document.Bounds;

        protected virtual void OnTitleChanged()
        {
        }

        /// <summary>
        /// Восстанавливает то, что не сохраняется вместе с блоком.
        /// </summary>
        public virtual void CreateNonSerializedObjects()
        {
            _linkedElements = new List<Element>();
        }

        /// <summary>
        /// Копия блока (блок библиотеки, брошенный на схему) строится тем же построителем, который
        /// с блоком не сохраняется.
        /// </summary>
        public override object Clone()
        {
            var clone = (Element)base.Clone();
            clone._buildDirector = (ElementBaseDirector)_buildDirector?.Clone();
            return clone;
        }

        /// <summary>
        /// Свойства, которые показывает окно свойств.
        /// </summary>
        internal virtual object GetProperties() => property;

        public object GetSelectableElementProperty() => GetProperties();

        /// <summary>
        /// Адрес справки о блоке: страница по полному имени его типа, или null.
        /// </summary>
        internal virtual string GetUrlHelp(IDictionary<string, string> helpPages)
        {
            return helpPages.TryGetValue(GetType().FullName, out var value) ? value : null;
        }

        /// <summary>
        /// Свойства блока заданного типа.
        /// </summary>
        internal static T GetProperty<T>(Element element) where T : PropertyElement
        {
            return (T)element.property;
        }

        #endregion

        #region Порты

        /// <summary>
        /// Соединители, подключённые к портам блока.
        /// </summary>
        public IEnumerable<NRoutableConnector> GetConnectors() => GetConnectors(false);

        /// <summary>
        /// Соединители, подключённые к выходам блока, или ко всем его портам.
        /// </summary>
        public IEnumerable<NRoutableConnector> GetConnectors(bool onlyOutputs)
        {
            return PortConnections.Where(port => !onlyOutputs || port.TypePort == PortType.Output)
                .SelectMany(port => port.GetConnectors()).Distinct().ToList();
        }

        /// <summary>
        /// Признак, что хотя бы к одному порту блока подключена линия.
        /// </summary>
        public bool IsPortConnectedAtLeastOne()
        {
            return PortConnections.Any(port => port.Plugs.Count > 0);
        }

        /// <summary>
        /// Плавающие порты блока.
        /// </summary>
        public IEnumerable<PortConnection> GetFloatingPorts()
        {
            return PortConnections.Where(port => port.IsPortFloating);
        }

        /// <summary>
        /// Делает порты блока плавающими: они примут тип подключённой линии.
        /// </summary>
        public void MakePortsAsFloating()
        {
            foreach (var port in PortConnections)
                port.IsPortFloating = true;
        }

        public void MakePortsAsNonFloating()
        {
            foreach (var port in PortConnections)
                port.IsPortFloating = false;
        }

        /// <summary>
        /// Тип данных портов блока: первый заданный тип среди них.
        /// </summary>
        public VariableType GetVariableTypeFromPorts() => GetVariableTypeFromPorts(Ports);

        /// <summary>
        /// Тип данных портов: первый заданный тип среди них.
        /// </summary>
        protected static VariableType GetVariableTypeFromPorts(NPortCollection ports)
        {
            return ports.Nodes.OfType<PortConnection>().Select(port => port.TypeLine?.DataType ?? VariableType.None)
                .FirstOrDefault(type => type != VariableType.None);
        }

        /// <summary>
        /// Признак, что тип данных можно подать на порты блока, к которым подключены линии.
        /// </summary>
        public bool ArePortsCompatible(PortDataType portDataType)
        {
            return PortConnections.Where(port => port.Plugs.Count > 0)
                .All(port => port.TypeLine == null || portDataType.CanBeConvertedTo(port.TypeLine));
        }

        public bool ArePortsCompatible(VariableType variableType)
        {
            return ArePortsCompatible(new PrimitivePortDataType(variableType));
        }

        /// <summary>
        /// Признак, что тип данных совпадает с типом портов блока, к которым подключены линии.
        /// </summary>
        public bool CheckPorts(VariableType variableType)
        {
            return PortConnections.Where(port => port.Plugs.Count > 0)
                .All(port => port.TypeLine == null || port.TypeLine.DataType == variableType);
        }

        /// <summary>
        /// Даёт плавающим портам блока новый тип данных.
        /// </summary>
        public virtual void OnVariableTypeChanged(VariableType variableType)
        {
            foreach (var port in GetFloatingPorts().ToList())
            {
                port.TypeLine = new PrimitivePortDataType(variableType);
                OnPortTypeChanged(port.Id, variableType);
            }
        }

        protected virtual void OnPortTypeChanged(int portId, VariableType variableType)
        {
        }

        /// <summary>
        /// Блок, которому принадлежит порт.
        /// </summary>
        internal virtual Element GetElementFromPort(PortConnection port)
        {
            return port?.Shape as Element;
        }

        #endregion

        #region Связи

        private List<Element> LinkedElements => _linkedElements ?? (_linkedElements = new List<Element>());

        /// <summary>
        /// Блоки, связанные с этим блоком общей переменной.
        /// </summary>
        public IEnumerable<Element> GetLinkedElements() => LinkedElements;

        public void AddToLinkedElementList(Element element)
        {
            if (element != this && !LinkedElements.Contains(element))
                LinkedElements.Add(element);
        }

        /// <summary>
        /// Связывает блок с блоками; возвращает признак, что появилась новая связь.
        /// </summary>
        public bool LinkWithElement(IEnumerable<Element> elements)
        {
            var added = false;
            foreach (var element in elements.Where(item => item != null && item != this && !LinkedElements.Contains(item)).ToList())
            {
                AddToLinkedElementList(element);
                element.AddToLinkedElementList(this);
                added = true;
            }
            return added;
        }

        public bool LinkWithElement(Element element) => LinkWithElement(new[] { element });

        public void Unlink(Element element)
        {
            LinkedElements.Remove(element);
            element.LinkedElements.Remove(this);
        }

        public void UnlinkFromElements(IEnumerable<Element> elements)
        {
            foreach (var element in elements.ToList())
                Unlink(element);
        }

        public virtual void UnlinkFromAllElements()
        {
            UnlinkFromElements(LinkedElements);
        }

        public void UnlinkFromAllElementsExcept(IEnumerable<Guid> elementIds)
        {
            var keep = new HashSet<Guid>(elementIds);
            UnlinkFromElements(LinkedElements.Where(item => !keep.Contains(item.UniqueId)));
        }

        /// <summary>
        /// Связывает два блока общей переменной; возвращает признак, что связь появилась.
        /// </summary>
        public static bool ConnectElements(Element first, Element second)
        {
            return first.LinkWithElement(second);
        }

        /// <summary>
        /// Разрывает связь двух блоков общей переменной.
        /// </summary>
        public static void Disconnect(Element first, Element second)
        {
            first.Unlink(second);
        }

        /// <summary>
        /// Разрывает связь двух блоков общей переменной.
        /// </summary>
        public static void Unlink(Element first, Element second)
        {
            first.Unlink(second);
        }

        #endregion

        #region Программа

        /// <summary>
        /// Добавляет в программу код блока.
        /// </summary>
        public void Build(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            BuildToProgram(program, compiler, context);
        }

        /// <summary>
        /// Добавляет в программу код блока.
        /// </summary>
        protected abstract void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context);

        /// <summary>
        /// Подаёт на блок значения при моделировании, до выполнения его кода.
        /// </summary>
        public virtual void SimulationInput(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
        }

        /// <summary>
        /// Показывает результат блока при моделировании, после выполнения его кода.
        /// </summary>
        public virtual void SimulationOutput(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            // The value of the last output is on top of the stack.
            var shapes = OutputValueShapes.Take(GetOutputCount()).ToList();
            var cells = program.Stack.GetCells().Take(shapes.Count).Reverse().ToList();
            for (var i = 0; i < cells.Count; i++)
                DomainLayer.Simulation.SimulateCompilerState.ShowValue(shapes[i], cells[i].Value, context);
        }

        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Запись в переменную.
    /// </summary>
    [Serializable]
    public class ElementVarSTORE : Element, IVariableDescriptorContainer, IWritingVariableReferenceElement
    {
        /// <summary>
        /// Версия формата блока в сохранённом проекте.
        /// </summary>
        private const uint CurrentVersion = 1;

        private const float DefaultTolerance = 0.00001f;

        /// <summary>
        /// Временная переменная анализа, через которую пишет блок; -1, когда блок пишет прямо в
        /// переменную.
        /// </summary>
        [NonSerialized]
        private int _intermediateVariableIndex = -1;

        protected ElementVarSTORE()
        {
        }

        /// <summary>
        /// Блок записи в переменную схемы с обозначением title.
        /// </summary>
        public ElementVarSTORE(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(0f, 0f), false, FB.STORE)
        {
            property = new PropertyElementSTORE(this);
        }

        private ElementVarSTORE(ElementVarStoreSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
        }

        internal static ElementVarSTORE FromSnapshot(ElementVarStoreSnapshot snapshot)
        {
            var element = new ElementVarSTORE(snapshot, new VariableStoreDirector(ElementBuilder.Instance));
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            element.property = new PropertyElementSTORE(element, snapshot);
            return element;
        }

        public ElementVarStoreSnapshot CreateSnapshot()
        {
            var propertyStore = (PropertyElementSTORE)property;
            return new ElementVarStoreSnapshot(CreateElementSnapshot(), propertyStore.VariableUniqueId, propertyStore.StoreMode,
                propertyStore.Tolerance, CurrentVersion);
        }

        /// <summary>
        /// Обозначение блока: имя переменной, в которую он пишет.
        /// </summary>
        public override string ToString() => title;

        /// <summary>
        /// Переменная, в которую пишет блок.
        /// </summary>
        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return ((PropertyElementSTORE)property).VariableDescriptor;
        }

        /// <summary>
        /// Даёт блоку переменную; у блока записи одна переменная, и имя не выбирает её.
        /// </summary>
        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            ((PropertyElementSTORE)property).VariableDescriptor = (BaseVariableInfo)variableDescriptor;
        }

        /// <summary>
        /// Блок пишет в переменную без проверок и связывается с блоками, которые её читают.
        /// </summary>
        public void SetVariableReference(BaseVariableInfo variableDescriptor)
        {
            ((PropertyElementSTORE)property).SetVariableId(variableDescriptor.UniqueId);
            Title = variableDescriptor.NameVariable;
            LinkWithElement(variableDescriptor.GetReadVariables());
        }

        /// <summary>
        /// Блок остаётся без переменной и без связей с блоками, которые её читали.
        /// </summary>
        public void ResetVariableReference()
        {
            ((PropertyElementSTORE)property).SetVariableId(Guid.Empty);
            Title = string.Empty;
            UnlinkFromAllElements();
        }

        public string GetVariableReferencePropertyName() => nameof(PropertyElementSTORE.VariableDescriptor);

        public float GetTolerance() => ((PropertyElementSTORE)property).Tolerance;

        public int GetIntermediateIndex() => _intermediateVariableIndex;

        /// <summary>
        /// После загрузки документа или отмены удаления блок снова записан писателем своей
        /// переменной и связан с блоками, которые её читают, если её ссылки его ещё не знают.
        /// </summary>
        protected override void OnAfterDeserialized()
        {
            base.OnAfterDeserialized();
            var variableDescriptor = ((PropertyElementSTORE)property).VariableDescriptor;
            if (variableDescriptor is EmptyVariableInfo || variableDescriptor.FindReferenceByTarget(this) != null)
                return;
            variableDescriptor.SetWritingElement(this, nameof(PropertyElementSTORE.VariableDescriptor));
            LinkWithElement(variableDescriptor.GetReadVariables());
        }

        /// <summary>
        /// Удалённый со схемы блок больше не пишет свою переменную и не связан с блоками, которые её
        /// читают.
        /// </summary>
        internal override void OnRemovingElement() =>
            Behaviors.ElementStoreService.Instance.RemoveElementFromVariableDescriptor(this, ((PropertyElementSTORE)property).VariableDescriptor);

        /// <summary>
        /// Блок показывает новое имя своей переменной.
        /// </summary>
        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            if (Primitives.GetChildByName(ElementBuilder.TitlePrimitiveName) is Nevron.Diagram.NTextPrimitive primitive)
                primitive.Text = title;
        }

        /// <summary>
        /// Блок перерисовывается по признаку сохранения своей переменной.
        /// </summary>
        public void UpdateByRetain()
        {
            SetDefaultState();
            SmartRefresh();
        }

        internal override string GetStyleName() =>
            ((property as PropertyElementSTORE)?.VariableDescriptor.IsRetain ?? false) ? Native.STYLE_RED : base.GetStyleName();

        /// <summary>
        /// Блок разбирается раньше блоков, которые читают его переменную, и один раз: его нет в
        /// конце цикла. Переменная, которая не занимает памяти, идёт к ним через временную
        /// переменную анализа.
        /// </summary>
        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection port)
        {
            data.RemoveFromEndOfCycle(this);
            var variableDescriptor = ((PropertyElementSTORE)property).VariableDescriptor;
            _intermediateVariableIndex = variableDescriptor.IsVirtual
                ? data.CreateTemporaryVariableElement(variableDescriptor.AcceptablePortType).IndexVariable
                : -1;
            return Enumerable.Empty<Element>();
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var variableDescriptor = ((PropertyElementSTORE)property).VariableDescriptor;
            if (variableDescriptor is EmptyVariableInfo)
                throw new CompilerException(Properties.Resources.VariableNotFound, ClassError.Error);

            var variable = _intermediateVariableIndex < 0
                ? variableDescriptor.GetRealVariable(program)
                : program.GetVariable(_intermediateVariableIndex, variableDescriptor.TypeVariable);
            ConstantElement<int>.Create(FB.STORE, variable.Id).Build(program, compiler, context);
            Simulator.Methods.Blocks[FB.STORE].Invoke(program, new object[] { variable });
        }

        /// <summary>
        /// Свойства блока записи: переменная схемы, момент записи и допуск изменения.
        /// </summary>
        [Serializable]
        public class PropertyElementSTORE : PropertyElement, IElementVariableProperty
        {
            private Guid _variableId;
            private StoreMode _storeMode = StoreMode.AfterLoading;
            private float _tolerance = DefaultTolerance;

            public PropertyElementSTORE(Element element) : base(element)
            {
            }

            internal PropertyElementSTORE(Element element, ElementVarStoreSnapshot snapshot) : base(element, snapshot.ElementSnapshot)
            {
                _variableId = snapshot.VariableInfoUId;
                _storeMode = snapshot.StoreMode;
                _tolerance = snapshot.Tolerance;
            }

            [Browsable(false)]
            public Guid VariableUniqueId => _variableId;

            /// <summary>
            /// Переменная схемы; блок хранит только её идентификатор и ищет её в документе.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String538")]
            [NoMacro]
            public BaseVariableInfo VariableDescriptor
            {
                get
                {
                    if (!(element.Drawing is DrawingDocument drawingDocument))
                        return EmptyVariableInfo.Instance;
                    return (BaseVariableInfo)drawingDocument.GetVariableDescriptor(_variableId) ?? EmptyVariableInfo.Instance;
                }
                set
                {
                    if (_variableId == value.UniqueId)
                        return;
                    var previousVariable = VariableDescriptor;
                    Behaviors.ElementStoreService.Instance.RemoveElementFromVariableDescriptor(element, previousVariable);
                    ChangeVariableDescriptor(previousVariable, () =>
                    {
                        _variableId = value.UniqueId;
                        if (!(value is EmptyVariableInfo) && value.GetReferences().All(item => !item.EqualsTarget(element)))
                        {
                            Behaviors.ElementStoreService.Instance.LinkVariableDescriptorWithElement(value, element, nameof(VariableDescriptor));
                            element.LinkWithElement(value.GetReadVariables());
                        }
                    });
                }
            }

            internal void SetVariableId(Guid variableId)
            {
                _variableId = variableId;
            }

            [MyCategory("AdvancedSettings")]
            [MyDisplayName("String661")]
            [MyDescription("String660")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            public StoreMode StoreMode
            {
                get => _storeMode;
                set
                {
                    _storeMode = value;
                    OnPropertyChanged(nameof(StoreMode));
                }
            }

            [MyCategory("AdvancedSettings")]
            [MyDisplayName("Tolerance")]
            public float Tolerance
            {
                get => _tolerance;
                set
                {
                    _tolerance = value;
                    OnPropertyChanged(nameof(Tolerance));
                }
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Загрузка значения в функциональный блок.
    /// </summary>
    [Serializable]
    public class ElementLoadFB : Element
    {
        protected ElementLoadFB()
        {
        }

        protected ElementLoadFB(string title, ElementBaseDirector buildDirector, FB typeFB)
            : base(title, buildDirector, new NPointF(0f, 0f), false, typeFB)
        {
        }

        /// <summary>
        /// Восстанавливает блок из снимка с номером переменной функционального блока; связь с
        /// функциональным блоком восстанавливает загрузка документа.
        /// </summary>
        protected ElementLoadFB(ElementLoadFbSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            property = new PropertyElementLoadFB(this, snapshot.ElementSnapshot) { IndexVariable = snapshot.FbVariableIndex };
        }

        /// <summary>
        /// Новый блок чтения переменной функционального блока с дискретным выходом.
        /// </summary>
        internal static ElementLoadFB Create(string title)
        {
            var element = new ElementLoadFB(title, new SimpleFunctionsDirector(ElementBuilder.Instance,
                Enumerable.Empty<Factories.ElementBuilders.InputDescription>(), Tuple.Create(string.Empty, VariableType.Discret)), FB.LOAD);
            element.property = new PropertyElementLoadFB(element);
            element.Initialize();
            return element;
        }

        internal static ElementLoadFB FromSnapshot(ElementLoadFbSnapshot snapshot)
        {
            var output = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output);
            var element = new ElementLoadFB(snapshot, new SimpleFunctionsDirector(ElementBuilder.Instance,
                Enumerable.Empty<Factories.ElementBuilders.InputDescription>(),
                Tuple.Create(string.Empty, output.TypeLine.DataType)));
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Снимок блока; связанный функциональный блок идёт в него как связанный элемент.
        /// </summary>
        public ElementLoadFbSnapshot CreateSnapshot()
        {
            return new ElementLoadFbSnapshot(CreateElementSnapshot(), ((PropertyElementLoadFB)property).IndexVariable,
                GetLinkedElements().Select(item => item.UniqueId));
        }

        /// <summary>
        /// Значение переменной связанного функционального блока с номером IndexVariable кладётся на
        /// стек; блок должен быть построен раньше.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var loadProperty = (PropertyElementLoadFB)property;
            var block = loadProperty.ReferenceToElement;
            if (block == null || loadProperty.IndexVariable < 0 || !program.ListBlockInstance.TryGetValue(block, out var instance))
                throw new CompilerException(Resources.String96, new INNode[] { this });

            var variable = instance.GetVariableByIndex(loadProperty.IndexVariable);
            program.AddConstantBlockToCode(BitConverter.GetBytes(instance.InstanceId));
            program.AddFunctionalBlockToCode(FB.PUSH_32);
            Methods.Blocks[FB.PUSH_32].Invoke(program, BitConverter.GetBytes(instance.InstanceId));
            program.AddFunctionBlockVariableToCode(
                new VariableAttribute(Architecture.SizeOf(variable.Template.ValueType), VariableParameterTypes.Default),
                loadProperty.IndexVariable, FB.LOAD_FROM_FUNCTIONAL_BLOCK_VAR);
            Methods.Blocks[FB.LOAD_FROM_FUNCTIONAL_BLOCK_VAR].Invoke(program, instance.InstanceId, variable);
        }

        /// <summary>
        /// Свойства блока: функциональный блок, с которым он связан, и номер переменной этого блока.
        /// </summary>
        [Serializable]
        public class PropertyElementLoadFB : PropertyElement
        {
            private int _indexVariable = -1;

            public PropertyElementLoadFB(Element element) : base(element)
            {
            }

            public PropertyElementLoadFB(Element element, ElementSnapshot snapshot) : base(element, snapshot)
            {
            }

            /// <summary>
            /// Функциональный блок, с которым связан блок; связь та же, что у связанных блоков.
            /// </summary>
            [Browsable(false)]
            public Element ReferenceToElement
            {
                get => element?.GetLinkedElements().FirstOrDefault();
                set
                {
                    element.UnlinkFromAllElements();
                    if (value != null)
                        element.LinkWithElement(value);
                }
            }

            /// <summary>
            /// Номер переменной функционального блока; -1 - переменная не выбрана.
            /// </summary>
            [Browsable(false)]
            public int IndexVariable
            {
                get => _indexVariable;
                set
                {
                    _indexVariable = value;
                    OnPropertyChanged(nameof(IndexVariable));
                }
            }
        }
    }
}

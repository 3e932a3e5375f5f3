/*
 * Reads a scheme variable into a block. The block's property stores only the variable's Guid and
 * resolves the variable through the owning DrawingDocument on each access. Snapshots carry that
 * Guid plus the ids of linked blocks, and FromSnapshot restores them. The variable's reference
 * list is kept in step when the block is deserialized, removed from the scheme or given another
 * variable. During compilation, the block either emits a constant taken from the variable's
 * default value or reads the real program variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD
{
    public partial class ElementVariable : IVariableDescriptorContainer
    {
        /// <summary>
        /// Блок чтения переменной схемы с обозначением title.
        /// </summary>
        public ElementVariable(string title, FB typeFB, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(0f, 0f), false, typeFB)
        {
            // A new block holds Guid.Empty until a variable is assigned through
            // VariableDescriptor.
            property = new PropertyElementVar(this, Guid.Empty);
        }

        /// <summary>
        /// This constructor is private and is reached through FromSnapshot.
        /// </summary>
        private ElementVariable(ElementVariableSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
        }

        /// <summary>
        /// Версия формата блока чтения в сохранённом проекте.
        /// </summary>
        private const uint CurrentVersion = 1;

        internal static ElementVariable FromSnapshot(ElementVariableSnapshot snapshot)
        {
            var element = new ElementVariable(snapshot, new VariableLoadDirector(ElementBuilder.Instance));
            // The base state is restored from the snapshot first, and only then is the property
            // rebuilt with the snapshot's variable id.
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            element.property = new PropertyElementVar(element, snapshot.ElementSnapshot, snapshot.VariableInfoUId);
            return element;
        }

        /// <summary>
        /// Снимок блока чтения; связанные общей переменной блоки идут в него, чтобы восстановить
        /// связи после загрузки.
        /// </summary>
        public ElementVariableSnapshot CreateSnapshot()
        {
            // Unlike the other members, this is a hard cast: a property of any other type throws
            // InvalidCastException.
            var propertyVar = (PropertyElementVar)property;
            return new ElementVariableSnapshot(CreateElementSnapshot(), propertyVar.VariableUniqueId,
                GetLinkedElements().Select(item => item.UniqueId), CurrentVersion);
        }

        /// <summary>
        /// Переменная, которую читает блок.
        /// </summary>
        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // If the id does not resolve, this yields EmptyVariableInfo rather than nothing,
            // because the getter never returns null.
            if (property is PropertyElementVar propertyVar)
                yield return propertyVar.VariableDescriptor;
        }

        /// <summary>
        /// Даёт блоку переменную; у блока чтения одна переменная, и имя не выбирает её.
        /// </summary>
        public void SetVariableDescriptor(string name, IVariableDescriptor variableInfo)
        {
            ((PropertyElementVar)property).VariableDescriptor = (BaseVariableInfo)variableInfo;
        }

        /// <summary>
        /// После загрузки документа или отмены удаления блок снова записан читателем своей
        /// переменной и связан с блоком, который её пишет, если её ссылки его ещё не знают.
        /// </summary>
        protected override void OnAfterDeserialized()
        {
            // The early return skips blocks with no resolved variable, as well as blocks the
            // variable already lists as a reference target, so a second pass does not add a
            // duplicate reader.
            base.OnAfterDeserialized();
            if (!(property is PropertyElementVar propertyVar) || propertyVar.VariableDescriptor is EmptyVariableInfo
                || propertyVar.VariableDescriptor.FindReferenceByTarget(this) != null)
                return;
            // The reader is registered under the property name first, and then the block is linked
            // to the writer.
            propertyVar.VariableDescriptor.AddReadingElement(this, nameof(PropertyElementVar.VariableDescriptor));
            LinkWithElement(propertyVar.VariableDescriptor.WritingElement);
        }

        /// <summary>
        /// Удалённый со схемы блок больше не читает свою переменную и не связан с блоком, который её
        /// пишет.
        /// </summary>
        internal override void OnRemovingElement()
        {
            // Unregistering goes through the same service the VariableDescriptor setter uses.
            if (property is PropertyElementVar propertyVar)
                Behaviors.ElementLoadService.Instance.RemoveElementFromVariableDescriptor(this, propertyVar.VariableDescriptor);
        }

        /// <summary>
        /// Блок показывает новое имя своей переменной.
        /// </summary>
        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            // If there is no text primitive with the title name, the shown title stays as it was.
            if (Primitives.GetChildByName(ElementBuilder.TitlePrimitiveName) is Nevron.Diagram.NTextPrimitive primitive)
                primitive.Text = title;
        }

        /// <summary>
        /// A block whose property is of another type returns with built still false.
        /// </summary>
        partial void BuildDiagramVariable(ProgramCode program, ICompiler compiler, ISynchronizationContext context, ref bool built)
        {
            if (!(property is PropertyElementVar propertyVar))
                return;

            var variableDescriptor = propertyVar.VariableDescriptor;
            // An unresolved variable stops compilation with a VariableNotFound error.
            if (variableDescriptor is EmptyVariableInfo)
                throw new CompilerException(Properties.Resources.VariableNotFound, ClassError.Error);
            var variable = variableDescriptor.GetRealVariable(program);
            built = true;
            // Example: the variable has no program variable and no writer. WritingElement is null,
            // so "is ElementVarSTORE" is false and the constant path runs. The default value's
            // bytes are added as a constant block, the Const block is added after it, and the
            // simulator's Const method is run on the same bytes.
            if (variable == null && !(variableDescriptor.WritingElement is ElementVarSTORE))
            {
                // Переменную схемы никто не пишет: блок даёт её значение из таблицы.
                var bytes = VariableValueConverter.Instance.ConvertFrom(variableDescriptor.DefaultValue.Value, variableDescriptor.TypeVariable);
                program.AddConstantBlockToCode(bytes);
                program.AddFunctionalBlockToCode(FB.Const);
                Simulator.Methods.Blocks[FB.Const].Invoke(program, bytes);
                return;
            }
            // The null branch is reached only when the writer is an ElementVarSTORE, so the cast
            // holds. The block then reads the program variable at that writer's intermediate
            // index.
            Build(program, compiler, context, variable
                ?? program.GetVariable(((ElementVarSTORE)variableDescriptor.WritingElement).GetIntermediateIndex(), variableDescriptor.TypeVariable), typeFB);
        }

        /// <summary>
        /// Свойства блока переменной: переменная схемы и её начальное значение.
        /// </summary>
        [Serializable]
        public class PropertyElementVar : PropertyElement, IElementVariableProperty
        {
            /// <summary>
            /// Only the id is stored, so renaming or editing the variable elsewhere needs no update
            /// here.
            /// </summary>
            private Guid _variableId;

            public PropertyElementVar(Element element, Guid variableId) : base(element)
            {
                _variableId = variableId;
            }

            internal PropertyElementVar(Element element, ElementSnapshot snapshot, Guid variableId) : base(element, snapshot)
            {
                _variableId = variableId;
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
                    // If the block is not on a DrawingDocument, or the id is unknown there, this
                    // returns EmptyVariableInfo, never null.
                    if (!(element.Drawing is DrawingDocument drawingDocument))
                        return EmptyVariableInfo.Instance;
                    return (BaseVariableInfo)drawingDocument.GetVariableDescriptor(_variableId) ?? EmptyVariableInfo.Instance;
                }
                set
                {
                    // Assigning the variable the block already has returns early, so its reader
                    // registration is not torn down.
                    if (_variableId == value.UniqueId)
                        return;
                    var previousVariable = VariableDescriptor;
                    // The old variable drops this block before the id changes. Otherwise it would
                    // still list the block as a reader.
                    Behaviors.ElementLoadService.Instance.RemoveElementFromVariableDescriptor(element, previousVariable);
                    ChangeVariableDescriptor(previousVariable, () =>
                    {
                        _variableId = value.UniqueId;
                        // Linking happens only for a real variable that does not yet reference
                        // this block.
                        if (!(value is EmptyVariableInfo) && value.GetReferences().All(item => !item.EqualsTarget(element)))
                        {
                            // The service's result becomes the line type of every port, so the
                            // lines take the variable's data type.
                            var portDataType = new PrimitivePortDataType(Behaviors.ElementLoadService.Instance.LinkVariableDescriptorWithElement(value, element, nameof(VariableDescriptor)));
                            foreach (PortConnection port in element.Ports)
                                port.TypeLine = portDataType;
                            // The block links to the writer only when the variable has one.
                            if (value.WritingElement != null)
                                element.LinkWithElement(value.WritingElement);
                        }
                    });
                }
            }

            /// <summary>
            /// Начальное значение переменной.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String260")]
            [MyDescription("String261")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ExternalProperty("Value")]
            public ValuePropertyEx DefaultValue => VariableDescriptor?.DefaultValue;
        }
    }
}

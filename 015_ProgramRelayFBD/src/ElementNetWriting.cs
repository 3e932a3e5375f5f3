/*
 * Models a diagram element that writes a value into a network variable chosen through
 * PropertyElementNet, and handles it from creation or snapshot restore, through insertion, paste
 * and removal, to compilation. During analysis GetLinkedElementsForAnalise decides whether writes
 * go straight to the descriptor's variable or through a temporary variable, and stores that choice
 * in _intermediateVariableIndex. GetVariable and CreateElementThatUpdateStorageContainer read the
 * same field later, so analysis has to run before them. BuildToProgram checks the value types and,
 * for NetworkVariableInfo targets, adds a mask before the base class generates its code.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using MVP;
using ProgramRelayFBD.Behaviors;
using Simulator;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD
{
    [Serializable]
    internal class ElementNetWriting : ElementNetReading, IWritingVariableReferenceElement
    {
        #region Fields
        /// <summary>
        /// Index of the temporary variable that receives writes, or -1 when writes go straight to
        /// the descriptor's variable; it is set during analysis and is not kept by serialization.
        /// </summary>
        [NonSerialized]
        private int _intermediateVariableIndex;
        #endregion

        #region .ctor
        public ElementNetWriting() { }

        protected ElementNetWriting(string title, ElementBaseDirector buildDirector) : base(title, buildDirector) { }

        private ElementNetWriting(ElementSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot, buildDirector) { }
        #endregion

        #region Static Methods
        /// <summary>
        /// Builds with a NetVariableStoreDirector and reattaches the text auto-size behavior (width
        /// 10, element height, left aligned), then a property object restored from the same
        /// snapshot.
        /// </summary>
        internal static ElementNetWriting FromSnapshot(ElementNetWritingSnapshot snapshot)
        {
            ElementNetWriting element = new ElementNetWriting(snapshot.ElementSnapshot, new NetVariableStoreDirector(ElementBuilder.Instance));
            element.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            element._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(new Nevron.GraphicsCore.NSizeF(10, element.sizeElement.Height), System.Windows.Forms.HorizontalAlignment.Left);
            element.property = PropertyElementNet.FromWritingElement(element, snapshot);
            return element;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The tolerance goes through Convert.ToSingle, so it must be convertible to float or the
        /// call throws; a null tolerance becomes 0.
        /// </summary>
        public ElementNetWritingSnapshot CreateSnapshot()
        {
            PropertyElementNet prop = (PropertyElementNet)property;
            return new ElementNetWritingSnapshot(CreateElementSnapshot(), prop.VariableUniqueId, prop.StoreMode, Convert.ToSingle(prop.Tolerance.Value));
        }

        /// <summary>
        /// Unlike FromSnapshot, this starts with a new empty PropertyElementNet and assigns the
        /// descriptor text and the SAVE_TO_ADR block type.
        /// </summary>
        internal static ElementNetWriting CreateNetWriting(string title, ElementBaseDirector buildDirector)
        {
            ElementNetWriting element = new ElementNetWriting(title, buildDirector);
            element._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(new Nevron.GraphicsCore.NSizeF(10, element.sizeElement.Height), System.Windows.Forms.HorizontalAlignment.Left);
            element.property = new PropertyElementNet(element);
            element.descriptor = Resources.String228;
            element.typeFB = Jalmenex.ProgrammableRelay.FB.SAVE_TO_ADR;
            return element;
        }

        /// <summary>
        /// Действия выполняемые при добавлении медодом Add() в DrawingDocument,
        /// но не вызываемые при добавлении используя метод SetVariable() класса PropertyElementNet.
        /// </summary>
        protected override void OnVariableInsertedToDocument()
        {
            // If the store service refuses this descriptor for the element, the variable id is
            // cleared to Guid.Empty and the method returns without linking or asking for a program
            // update.
            PropertyElementNet property = (PropertyElementNet)this.property;
            BaseVariableInfo variableInfo = property.VariableDescriptor;
            var service = ElementStoreService.Instance;
            if (!service.CanChangeVariableDescriptor(this, variableInfo))
            {
                property.SetVariableId(Guid.Empty);
                return;
            }

            // Links the descriptor to this element under the VariableDescriptor property name
            // taken from the lambda. The program is flagged for update only if the drawing
            // implements IUpdateUserProgramService.
            service.LinkVariableDescriptorWithElement(variableInfo, this, Jalmenex.General.ExtensionMethods.GetPropertyName<BaseVariableInfo>(() => ((PropertyElementNet)this.property).VariableDescriptor));

            (Drawing as IUpdateUserProgramService)?.SetNeedUpdateProgram();
        }

        /// <summary>
        /// Aктивирует ранее деактивированные связи с элементами чтения используя модель взаимодействия BaseVariableInfo и Element.
        /// </summary>
        protected override void OnVariablePastedToDocument()
        {
            BaseVariableInfo variableDescriptor = ((PropertyElementNet)property).VariableDescriptor;
            if (variableDescriptor == null)
            {
                return;
            }

            // Existing links are dropped first, so after pasting the element is linked only with
            // the read elements the descriptor currently reports.
            UnlinkFromAllElements();
            LinkWithElement(variableDescriptor.GetReadVariables());
        }
        public override Jalmenex.General.Interfaces.IRealVariable GetVariable(Jalmenex.ProgrammableRelay.ProgramCode program)
        {
            BaseVariableInfo variableDescriptor = Element.GetProperty<PropertyElementNet>(this).VariableDescriptor;

            // A negative index, set by analysis when no intermediate variable is needed, means the
            // descriptor's own variable is used.
            if (_intermediateVariableIndex < 0)
            {
                return variableDescriptor.GetVariable(program);
            }

            // Otherwise the temporary variable at the stored index is reused if the program
            // already has it. If not, it is created with the descriptor's type and
            // TemporaryNetworkVariable storage, so repeated calls return the same slot.
            Jalmenex.General.Interfaces.IRealVariable tempVar = program.GetVariable(_intermediateVariableIndex) ?? program.CreateVariable(_intermediateVariableIndex, variableDescriptor.TypeVariable, StorageType.TemporaryNetworkVariable);

            return tempVar;
        }

        protected internal override void RestoreVariableReference()
        {
            PropertyElementNet pr = (PropertyElementNet)property;
            // Returns early when one of the descriptor's references already targets this element,
            // so restoring twice does not register a second writer; a descriptor must be set here.
            if (pr.VariableDescriptor.GetReferences().Any(item => item.EqualsTarget(this)))
            {
                return;
            }

            pr.VariableDescriptor.SetWritingElement(this, MVP.BaseViewModel.GetPropertyName<BaseVariableInfo>(() => pr.VariableDescriptor));
        }

        public void SetVariableReference(BaseVariableInfo variableDescriptor)
        {
            // Id and title change together; ResetVariableReference undoes both with Guid.Empty and
            // an empty title.
            Element.GetProperty<PropertyElementNet>(this).SetVariableId(variableDescriptor.UniqueId);
            Title = variableDescriptor.NameVariable;
        }

        public void ResetVariableReference()
        {
            Element.GetProperty<PropertyElementNet>(this).SetVariableId(Guid.Empty);
            Title = string.Empty;
        }

        public string GetVariableReferencePropertyName()
        {
            return nameof(PropertyElementNet.VariableDescriptor);
        }

        internal sealed override void OnRemovingElement()
        {
            // Base removal runs first; then the drawing, if it is a DrawingDocument, is flagged as
            // needing a program update.
            base.OnRemovingElement();
            (Drawing as DrawingDocument)?.SetNeedUpdateProgram();
        }

        public sealed override bool CheckCompatibility(DeviceDescription description, out string error)
        {
            error = null;

            // With no device description there is nothing to check against, so the element counts
            // as compatible.
            if (description == null) { return true; }

            // Если расположен в Макросе
            if (this.Drawing is Macro)
            {
                // Inside a macro the element is always rejected; the message uses Descriptor when
                // the element has a parent and a fixed text otherwise.
                error = this.Parent != null ? string.Format(Resources.String324, Descriptor) : Resources.String507;
                return false;
            }

            // Outside macros the element is compatible only if the device offers NetworkVariable
            // storage.
            if (DeviceDescription.ExistTypeStorage(description, StorageType.NetworkVariable))
            {
                return true;
            }

            error = this.Parent != null ? string.Format(Resources.String324, Descriptor) : string.Format(Resources.String508, this);
            return false;
        }

        #endregion

        #region Interface implementation


        public Element CreateElementThatUpdateStorageContainer(BaseVariableInfo variableInfo, DataCompiler data, IAdditionalVariableRepository inputVariableRepository)
        {
            // Relies on _intermediateVariableIndex from the last analysis: a non-negative index
            // makes the temporary variable the update source, and -1 makes it the descriptor
            // itself; the tolerance is passed as its raw object value.
            object tolerance = ((PropertyElementNet)Property).Tolerance.Value;
            if (_intermediateVariableIndex >= 0)
            {
                return ElementThatUpdateStorageContainerParameter.FromTemporaryVariable(_intermediateVariableIndex, variableInfo, tolerance, inputVariableRepository);
            }

            return ElementThatUpdateStorageContainerParameter.From(variableInfo, tolerance, inputVariableRepository);
        }
        #endregion

        /// <summary>
        /// Because this method is an iterator, none of its body runs until the caller starts
        /// enumerating, including the removal from the end of cycle and the reset to -1. It yields
        /// no elements; it only sets state and adds end-of-program elements.
        /// </summary>
        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection port)
        {
            data.RemoveFromEndOfCycle(this);

            _intermediateVariableIndex = -1;
            BaseVariableInfo variableDescriptor = ((PropertyElementNet)property)?.VariableDescriptor;
            if (variableDescriptor == null)
            {
                yield break;
            }

            if (variableDescriptor.IsVirtual)
            {
                // A virtual descriptor stops compilation with CompilerException.
                throw new CompilerException();
            }

            // A variable that needs no intermediate variable is written straight into.
            if (!ShouldUseIntermediateVariable(variableDescriptor))
            {
                yield break;
            }

            // Otherwise the write goes into a temporary variable first, and that value is copied to
            // the descriptor at the end of the program cycle.
            _intermediateVariableIndex = data.CreateTemporaryVariableElement(variableDescriptor.AcceptablePortType).IndexVariable;
            data.AddElementToProgramEnd(new ElementThatCopyToVariableDescriptor(_intermediateVariableIndex, variableDescriptor));

            // If the compiler data already maps this variable's unique id to an intermediate
            // index, that index is reused; otherwise CreateLinkWithTemporaryVariable supplies one.
            if (!data.TryGetIntermediateVariableIndexByOriginalVariableUId(variableDescriptor.UniqueId, out int tempVariableIndex))
            {
                tempVariableIndex = CreateLinkWithTemporaryVariable(variableDescriptor, data);
            }

            // This second end-of-program element copies the temporary value into that index, after
            // the copy to the descriptor added above.
            data.AddElementToProgramEnd(new ElementThatCopyToVariableByIndex(_intermediateVariableIndex, tempVariableIndex));
        }

        public override object Clone()
        {
            return (ElementNetWriting)base.Clone();
        }

        protected override int GetStartingRegister()
        {
            // The cast throws if the drawing is not a DrawingDocument, and int.Parse throws if the
            // first Modbus value's register address is not numeric.
            return int.Parse(((DrawingDocument)Drawing).DeviceDescription.Architecture.StorageDescriptions.Find(item => item.StorageType == StorageType.NetworkVariable).modbusValues[0].AddressRegister);
        }

        protected override string GetToolTipContent()
        {
            // The tooltip is the element's comment converted to HTML; a null comment passes null
            // to ToHtml.
            return Jalmenex.ExternalInterfaces.ExtensionMethods.ToHtml(((PropertyElement)GetProperties()).Comment?.ToString());
        }

        protected override void LinkToVariableDescriptor(BaseVariableInfo variableDescriptor)
        {
            variableDescriptor.SetWritingElement(this, nameof(PropertyElementNet.VariableDescriptor));
        }

        public override string ToString()
        {
            return Resources.OutputNetworkVariable + " " + title;
        }

        /// <summary>
        /// Построить элемент
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Single throws unless the element has exactly one descriptor; the variable's template
            // type is then compared with the descriptor's type.
            BaseVariableInfo variableInfo = (BaseVariableInfo)GetVariableDescriptors().Single();
            BaseVariable variable = variableInfo.GetRealVariable(program);
            VariableType variableType = variable.Template.ValueType;
            bool IsSlaveNetVariable() { return variableInfo is NetworkVariableInfo; }

            // Differing types are allowed only when the descriptor type is Integer: an Integer
            // descriptor with a U16 template passes, while a Float descriptor with a U16 template
            // throws.
            void EnforceValueTypesConsistent(VariableType variableInfoType, VariableType variableTemplateType)
            {
                // если типы не совпадают и входной тип не целочисленный - исключение
                if (variableTemplateType != variableInfoType && variableInfoType != VariableType.Integer)
                {
                    throw new InvalidOperationException();
                }
            }

            void TrimLowBytes()
            {
                // досталбиться младших двух байт
                byte[] twoBytes = BitConverter.GetBytes(65535);
                // The four-byte constant made from 65535 is ANDed with the active register, which
                // keeps its low 16 bits: 74565 (0x12345) becomes 9029 (0x2345).
                program.AddConstantBlockToCode(twoBytes);
                Methods.Blocks[FB.CONSTANT8].Invoke(program, twoBytes);
                // и оставить в актиквном регистре (AND = оставить)
                program.AddFunctionalBlockToCode(FB.AND);
                Methods.Blocks[FB.AND].Invoke(program);
            }

            void TrimLowBytesIfVariableTypeIsEqualToUshort()
            {
                // Only U16 templates are masked; Bool, Integer and Float pass unchanged, and any
                // other type throws NotSupportedException.
                switch (variableType)
                {
                    case VariableType.U16:
                        TrimLowBytes();
                        break;
                    case VariableType.Bool:
                    case VariableType.Integer:
                    case VariableType.Float:
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            // The type check runs before this element adds any code, so a mismatch throws before
            // the program is changed here.
            EnforceValueTypesConsistent(variableInfo.TypeVariable, variableType);
            // The mask is added only for NetworkVariableInfo descriptors, and it comes ahead of
            // whatever base.BuildToProgram emits.
            if (IsSlaveNetVariable())
            {
                TrimLowBytesIfVariableTypeIsEqualToUshort();
            }

            base.BuildToProgram(program, compiler, context);
        }
    }
}

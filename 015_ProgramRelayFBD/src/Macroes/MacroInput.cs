/*
 * Implements the input block placed inside a macro drawing. When the macro is used inside a parent
 * document, the block stands for one input port of the parent element. It keeps a variable
 * descriptor in `_simulateVariable` whose shape, primitive or array, follows the data type of its
 * own first port. The descriptor is rebuilt by `Create`, `FromSnapshot` and `OnDeserialized`, and
 * whenever the nested `PropertyMacroInput` changes the type, element type or ranges. Compilation,
 * simulation and online debugging branch on `_documentLayer`. When it is set, values come from the
 * parent element's matching port and value shape, found through `UniqueIdParentElement`. When it
 * is null, the block loads its own variable. Both links are non-serialized, so they must be
 * assigned again after loading.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using Simulator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ExternalInterfaces = Jalmenex.ExternalInterfaces;
using ProgramRelayInterfaces = Jalmenex.ProgrammableRelay;
using OnlineDebugging = Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.Macroes
{
    /// <summary>
    /// Входной блок макроса
    /// </summary>
    [Serializable]
    public class MacroInput : ElementInput, IMacroIO, IReorderablePlug
    {
        /// <summary>
        /// Null means the block is not bound to a parent document; `GetAnalyzingInputPorts`,
        /// `SimulationOutput`, `CreateOutputDebugCommands` and `BuildToProgram` all choose their
        /// path on this test.
        /// </summary>
        [NonSerialized]
        private INElementContainer _documentLayer;
        /// <summary>
        /// Descriptor kept in step with the port's `TypeLine`; it is not serialized, so
        /// `OnDeserialized` rebuilds it from the property.
        /// </summary>
        [NonSerialized]
        private BaseVariableInfo _simulateVariable;
        /// <summary>
        /// Unique id of the parent element looked up in `_documentLayer`; `Guid.Empty` until
        /// assigned.
        /// </summary>
        [NonSerialized]
        private Guid _guidParentElement = Guid.Empty;

        public INElementContainer DocumentLayer { get => _documentLayer; set => _documentLayer = value; }
        public Guid UniqueIdParentElement { get => _guidParentElement; set => _guidParentElement = value; }

        /// <summary>
        /// Swaps the build director, then refreshes the title from the property; the cast throws if
        /// `property` is not a `PropertyMacroInput`.
        /// </summary>
        public void UpdateBuilder(ElementBaseDirector director)
        {
            _buildDirector = director;
            UpdateTitle(((PropertyMacroInput)property).NameInput);
        }

        public MacroInput() { }

        /// <param name="title">Title of element</param>
        /// <param name="indexInput">Index of input</param>
        /// <param name="pointTopLeft">Top left point</param>
        /// <param name="buildDirector">Builder of macroInput object</param>
        protected MacroInput(string title, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
            : base(indexInput, pointTopLeft, buildDirector)
        { this.title = title; }

        /// <summary>
        /// Restores base element state from the snapshot; the name, property and variable are
        /// filled in afterwards by `FromSnapshot`.
        /// </summary>
        private MacroInput(MacroInputSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementInputSnapshot, buildDirector)
        { }

        /// <summary>
        /// Create macro input
        /// </summary>
        public static MacroInput Create(string title, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
        {
            // Order matters: the property must be assigned before the variable is built, because
            // `CreatePortDataType` reads `TypeInput` through the element's first port, and
            // `TypeInput` reports `Unknown` when no port exists yet.
            var macroInput = new MacroInput(title, indexInput, pointTopLeft, buildDirector);
            // The display name is the resource prefix plus the index, so index 3 gives the prefix
            // followed by "3".
            macroInput.Name = Resources.InputName + indexInput.ToString();

            var macroInputProperty = new PropertyMacroInput(macroInput);

            macroInput.property = macroInputProperty;
            macroInput._simulateVariable = macroInput.CreateVariableInfo(CreatePortDataType(macroInputProperty));
            macroInput.Initialize();

            return macroInput;
        }

        internal static MacroInput FromSnapshot(MacroInputSnapshot snapshot)
        {
            // `Single` throws unless the snapshot holds exactly one output port; its `TypeLine`
            // supplies both the director's output type and the variable shape.
            var outputPort = snapshot.ElementInputSnapshot.ElementSnapshot.Ports
                .Single(item => item.TypePort == PortType.Output)
                .TypeLine;

            // The director is rebuilt from the snapshot's font size and output data type, with a
            // fixed height of 30.
            var macroInput = new MacroInput(snapshot,
                new InputOutputDirector(
                    ElementBuilder.Instance,
                    ElementBlock.FontName,
                    snapshot.ElementInputSnapshot.ElementSnapshot.FontSize,
                    typeOutput: outputPort.DataType,
                    height: 30f));
            macroInput.Name = Resources.InputName + snapshot.ElementInputSnapshot.Index.ToString();

            var macroInputProperty = new PropertyMacroInput(macroInput, snapshot);

            macroInput.property = macroInputProperty;
            // The variable is built from the stored port type rather than from the property, so an
            // array type with its ranges comes back as it was saved.
            macroInput._simulateVariable = macroInput.CreateVariableInfo(outputPort);
            macroInput.InitializeBySnapshot(snapshot.ElementInputSnapshot.ElementSnapshot);

            return macroInput;
        }

        /// <summary>
        /// Produces the counterpart of `FromSnapshot`: the base element snapshot plus the current
        /// input name.
        /// </summary>
        public MacroInputSnapshot CreateSnapshot()
        {
            var macroInputProperty = (PropertyMacroInput)property;
            return new MacroInputSnapshot(base.CreateSnapshot(), macroInputProperty.NameInput);
        }

        private void UpdateTitle(string nameInput)
        {
            // Names longer than 14 characters are cut to 11 and an ellipsis is added, e.g.
            // "TemperatureSensor1" (18 chars) becomes "Temperature…"; a name of exactly 14
            // characters is kept whole.
            Title = nameInput.Length > 14 ? nameInput.Substring(0, 11) + '…' : nameInput;

            // The variable may not exist yet when the title is set, so its name is synced only
            // when present.
            if (_simulateVariable != null)
                _simulateVariable.NameVariable = Title;
        }

        /// <summary>
        /// This is an iterator, so the lookup and any exception happen on enumeration. A standalone
        /// block yields nothing. A bound block yields the parent's input port matching this block.
        /// A missing parent raises a compiler error against the last node returned by
        /// `GetParentElementsToRoot`.
        /// </summary>
        internal override IEnumerable<PortConnection> GetAnalyzingInputPorts(DataCompiler dataCompiler)
        {
            if (_documentLayer == null)
                yield break;
            var parentElement = _documentLayer.GetChildFromUniqueId(_guidParentElement) as Element ?? throw new CompilerException(Resources.ParentElementNotDefined, new INNode[] { GetParentElementsToRoot().LastOrDefault() });
            yield return GetReferencePort(parentElement);
        }

        public override IEnumerable<Nevron.UI.WinForm.Controls.NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // `Union` appends the macro-specific commands and drops any duplicate of a base
            // command.
            return base.GetContextMenuCommands(view, contextMenuCommandFactory)
                .Union(MacroContextCommandFactory.GetElementContextCommands(this));
        }

        private PortConnection GetReferencePort(Element ownerElement)
        {
            // Position of this block among all macro inputs on the active layer, sorted by
            // `indexInput`. Gaps in the indices do not matter: with indices 0, 2 and 5, the block
            // with 5 gets position 2. It is -1 if the block is not on that layer.
            int indexOfInput = Drawing.ActiveLayer.Nodes
                .OfType<MacroInput>()
                .OrderBy(key => key.indexInput)
                .ToList()
                .IndexOf(this);
            // The parent's input ports are ordered by `Id`, so position N maps to the N-th input
            // port.
            var portCollection = ownerElement.Ports.Nodes
                .OfType<PortConnection>()
                .Where(item => item.TypePort == PortType.Input)
                .OrderBy(key => key.Id)
                .ToList();

            // A missing block or a position beyond the parent's input count is reported against
            // the topmost ancestor of the owner element.
            if (indexOfInput < 0
                || indexOfInput >= portCollection.Count)
            {
                while (ownerElement.Parent != null)
                    ownerElement = ownerElement.Parent;
                throw new CompilerException(Resources.MacroPortNotFound, new Element[] { ownerElement });
            }

            return portCollection[indexOfInput];
        }

        /// <inheridoc/>
        public override void CreateNonSerializedObjects()
        {
            // Unless copying is protected, resizing is added to the protection mask, so the block
            // cannot be resized.
            base.CreateNonSerializedObjects();

            if (!Protection.Copy)
                Protection = new NAbilities(Protection.Mask | AbilitiesMask.ChangeSize);
        }

        /// <inheridoc/>
        public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Array inputs produce no simulation output here.
            if (_simulateVariable.TypeVariable == VariableType.DeviceArray)
                return;

            // A standalone block falls back to the base element's output handling.
            if (_documentLayer == null)
            {
                base.SimulationOutput(program, compiler, context);
                return;
            }

            var shape = GetAssociatedParentValueShape();
            if (shape == null)
                return;
            // The top stack value is read now, on the calling side, and captured; the stack is
            // peeked, not popped.
            byte[] valueFromStack = program.Stack.Peek().Value;
            // The shape is updated through the synchronization context, so the write runs where
            // that context dispatches it rather than on the simulation thread.
            context.Post(() =>
            {
                shape.SetNewValue(valueFromStack);
                shape.Visible = true;
            });
        }

        /// <inheridoc/>
        public override IEnumerable<OnlineDebugging.IUserProgramCommand> CreateOutputDebugCommands(ProgramRelayInterfaces.ProgramSnapshot programSnapshot,
            Jalmenex.Compiling.OnlineDebugging.IVisibleElementSpecification specification,
            DomainTemplates.ISpecification<Jalmenex.Compiling.OnlineDebugging.IOnlineDebugPinShape> arrayShapeSpecification,
            DebugValueRepository debugValueRepository,
            Jalmenex.Compiling.ISynchronizationContext syncContext)
        {
            // Because this is an iterator, these exceptions surface only when the result is first
            // enumerated; it needs a bound block with at most one output.
            if (_documentLayer == null)
                throw new InvalidOperationException();
            else if (GetOutputCount() > 1)
                throw new NotSupportedException();

            var shape = GetAssociatedParentValueShape();
            if (shape == null)
                yield break;
            else if (arrayShapeSpecification.IsSatisfied(shape))
            {
                bool isVisible = specification.IsSatisfied(shape);
                syncContext.Post(() => SetValueShapeVisible(shape, isVisible));

                if (shape is ArrayShape arrayShape)
                {
                    arrayShape.UpdateStackByteOffsetFromTop(0);
                    var nextInstruction = programSnapshot.StackCells.ElementAt(0).NextInstructionNumber;
                    if (nextInstruction > 0)
                        arrayShape.UpdateNextInstructionNumber(nextInstruction);
                }
            }
            else for (int stackCellIndex = 0; stackCellIndex < 1; stackCellIndex++)
                {
                    var nextInstruction = programSnapshot.StackCells.ElementAt(stackCellIndex).NextInstructionNumber;

                    // The writing commands are materialized so they can be inspected and then
                    // yielded after any reading command.
                    var writingCommands = CreateWritingCommands(shape, nextInstruction, debugValueRepository, arrayShapeSpecification)
                        .ToList();
                    // When a stack-fix writing command is present, visibility is left unchanged
                    // and no reading command is produced; only the writing commands are yielded.
                    if (!writingCommands.OfType<ProgramStackFixWritingCommand>().Any())
                    {
                        bool isVisible = specification.IsSatisfied(shape);
                        syncContext.Post(() => SetValueShapeVisible(shape, isVisible));

                        if (isVisible && !arrayShapeSpecification.IsSatisfied(shape))
                            yield return CreateStackReadingDebuggingCommand(shape, nextInstruction);
                    }

                    foreach (OnlineDebugging.IUserProgramCommand command in writingCommands)
                    {
                        yield return command;
                    }
                }
        }

        /// <inheridoc/>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // A bound block emits no code of its own, since its value is taken from the parent's
            // input port. A standalone block resolves its real variable and invokes the `BLOAD`
            // block with it.
            if (_documentLayer != null)
                return;

            BaseVariable baseVariable = _simulateVariable.GetRealVariable(program);
            Methods.Blocks[FB.BLOAD].Invoke(program, new object[] { baseVariable });
        }

        /// <inheridoc/>
        public override string ToString() => Name;

        /// <inheridoc/>
        public override void ResetIO(BaseCompiler compiler)
        {
            // The compiler argument is not used; only the simulation value is cleared.
            ResetSimulationValue();
        }

        /// <inheridoc/>
        public override void DeinitializeIO()
        {
            base.DeinitializeIO();
            ResetSimulationValue();
        }

        /// <inheridoc/>
        protected internal override IVariableDescriptor GetVariableDescriptor()
        {
            // Returns the same instance that the property setters replace, so callers holding an
            // old reference see stale data after a type change.
            return _simulateVariable;
        }

        /// <inheridoc/>
        protected override void OnDeserialized()
        {
            // Rebuilds the non-serialized descriptor from the restored property, whose `TypeInput`
            // is read from the first port.
            _simulateVariable = CreateVariableInfo(CreatePortDataType((PropertyMacroInput)property));
        }

        #region Create MacroVariable

        /// <summary>
        /// Array inputs take their element type and ranges from the property; every other type maps
        /// to a primitive port type.
        /// </summary>
        private static PortDataType CreatePortDataType(PropertyMacroInput macroInputProperty)
        {
            if (macroInputProperty.TypeInput == VariableType.DeviceArray)
                return new ArrayPortDataType(new Jalmenex.ProgrammableRelay.ArrayType(macroInputProperty.ElementType, macroInputProperty.ArrayRange));

            return new PrimitivePortDataType(macroInputProperty.TypeInput);
        }

        /// <summary>
        /// Both kinds of descriptor are named after the current `title` field; array descriptors
        /// take their type from the `ArrayType`, and primitive ones from `DataType`.
        /// </summary>
        private BaseVariableInfo CreateVariableInfo(PortDataType portDataType)
        {
            if (portDataType is ArrayPortDataType arrayPortDataType)
            {
                var macroInput = new MacroArrayVariableInfo(arrayPortDataType.ArrayType)
                {
                    NameVariable = title
                };
                return macroInput;
            }
            else
            {
                var macroInput = new MacroVariableInfo
                {
                    NameVariable = title,
                    TypeVariable = portDataType.DataType
                };
                return macroInput;
            }
        }

        #endregion

        private void ResetSimulationValue()
        {
            // Only descriptors implementing `IMacroSimulationVariableInfo` yield a simulation
            // variable; otherwise nothing is reset.
            BaseVariable variable = (_simulateVariable as IMacroSimulationVariableInfo)?.GetSimulationVariable();
            if (variable is DeviceArrayVariable arrayVariable)
                ResetSimulationArrayValue(arrayVariable);
            else
                variable?.SetSimulationValue(0);
        }

        private static void ResetSimulationArrayValue(DeviceArrayVariable arrayVariable)
        {
            // Установка значения для эмуляции
            var defaultValueForElement = arrayVariable.Elements
                .Select(item => VariableValueConverter.Instance.ConvertTo(0, item.Template.ValueType))
                .ToArray();

            // The whole array value is set first, then each element separately, so both the
            // emulated value and the displayed element values read zero.
            arrayVariable.SetSimulationValue(new VariableValueAsArray(defaultValueForElement));

            for (int i = 0; i < arrayVariable.Elements.Count; i++)
            {
                // Установка значения для отображения
                arrayVariable.Elements[i].SetSimulationValue(defaultValueForElement[i]);
            }
        }

        private ShapeValue GetAssociatedParentValueShape()
        {
            // Looks up the parent, then the first of its input value shapes whose `ElementId`
            // equals this block's `UniqueId`. It returns null when either lookup fails.
            // `_documentLayer` must be non-null, which both callers check beforehand.
            if (_documentLayer.GetChildFromUniqueId(_guidParentElement) is Element parentElement)
                return parentElement.InputsValueShapes.FirstOrDefault(item => object.Equals(item.ElementId, UniqueId));
            return null;
        }

        /// <inheridoc/>
        public void SetIndexByPosition(int index)
        {
            // Changing `indexInput` changes the ordering used by `GetReferencePort`, and so which
            // parent port this block maps to.
            this.indexInput = index;
        }

        /// <inheridoc/>
        protected override void RestoreConnections(List<(int Index, NPlug Plug, PortConnection Connection)> connectors)
        {
            // Each saved plug is reattached to the block's single point port; `Single` throws
            // unless exactly one exists. The port's `TypeLine` is copied from the saved connector,
            // so with several entries the last one sets the final type.
            foreach ((int plugIndex, NPlug plug, PortConnection connectorPort) in connectors)
            {
                var leveledPort = Ports.Children(new NInstanceOfTypeFilter(typeof(NPointPort)))
                    .Cast<PortConnection>().Single();
                plug.Connect(leveledPort);
                leveledPort.TypeLine = connectorPort.TypeLine;
            }
        }

        /// <summary>
        /// Закидываем состояние в историю
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="propertyName"></param>
        protected void RecordPropertyChangeToHistory(object oldValue, string propertyName)
        {
            // Recording happens only when a `HistoryManager` service exists and is currently
            // recording.
            var history = Drawing.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
            if (history != null && history.Recorded)
                history.Record(new ExternalInterfaces.History.PropertyChangedAction(property, new ExternalInterfaces.History.StateProperty(propertyName, oldValue)));
        }

        /// <summary>
        /// Saves the array range, element type and type of the input in one transaction, so one
        /// undo restores all three together.
        /// </summary>
        protected void RecordArrayTypeReplacedByPrimitiveVariableTypeToHistory()
        {
            var history = Drawing.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
            if (history == null || !history.Recorded)
                return;

            var macroInputProperty = (PropertyMacroInput)property;
            history.StartTransaction(() => new ExternalInterfaces.History.GroupAction("Record array properties", Drawing));
            history.Record(new ExternalInterfaces.History.PropertyChangedAction(macroInputProperty, new ExternalInterfaces.History.StateProperty(nameof(macroInputProperty.ArrayRange), macroInputProperty.ArrayRange)));
            history.Record(new ExternalInterfaces.History.PropertyChangedAction(macroInputProperty, new ExternalInterfaces.History.StateProperty(nameof(macroInputProperty.ElementType), macroInputProperty.ElementType)));
            history.Record(new ExternalInterfaces.History.PropertyChangedAction(macroInputProperty, new ExternalInterfaces.History.StateProperty(nameof(macroInputProperty.TypeInput), macroInputProperty.TypeInput)));
            // `Commit` closes the group opened by `StartTransaction`; the three records between
            // them form one undoable action.
            history.Commit();
        }

        #region Serializable properties

        /// <summary>
        /// Property macro input element
        /// </summary>
        [Serializable]
        [NoMacro]
        public class PropertyMacroInput : PropertyElement
        {
            /// <summary>
            /// The constructors set this field directly, bypassing the setter and so skipping the
            /// title update.
            /// </summary>
            private string nameInput;
            /// <summary>
            /// Raised when the owner's descriptor is replaced by a new instance, from the
            /// `TypeInput` and `ArrayRange` setters, with the old and new descriptors.
            /// </summary>
            public event EventHandler<VariableInfoChangedEventArgs> VariableDescriptorChanged;

            /// <summary>
            /// Текст входа.
            /// </summary>
            [MyCategory(nameof(Resources.String51))]
            [MyDisplayName(nameof(Resources.String164))]
            public string NameInput
            {
                get { return nameInput; }
                set
                {
                    nameInput = value;
                    ((MacroInput)element).UpdateTitle(nameInput);
                }
            }

            /// <summary>
            /// Returning false marks the value as never differing from default for `ComponentModel`
            /// serialization and for the property grid.
            /// </summary>
            private bool ShouldSerializeNameInput() => false;

            #region TypeInput
            /// <summary>
            /// Тип входа.
            /// </summary>
            [MyCategory(nameof(Resources.String51))]
            [MyDisplayName(nameof(Resources.InputType))]
            [MyDescription(nameof(Resources.InputTypeDescription))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            public VariableType TypeInput
            {
                // The type is not stored in the property; it is read from the first port's
                // `TypeLine`, with `Unknown` when there is no port.
                get
                {
                    PortConnection port = GetPortConnection();
                    if (port == null)
                        return VariableType.Unknown;
                    else
                        return port.TypeLine.DataType;
                }

                // The setter refuses when there is no port or the port is connected. It then
                // records history, changes the port type, and brings the descriptor in line before
                // raising the change notification.
                set
                {
                    PortConnection port = GetPortConnection();

                    if (!CanChangePortDataType(port))
                        return;

                    var inputElement = (MacroInput)element;

                    // Builds a descriptor from the port's already updated `TypeLine`, swaps it in,
                    // and notifies subscribers with the old and new ones.
                    void ChangeVariable()
                    {
                        var oldVar = inputElement._simulateVariable;
                        BaseVariableInfo newVariableInfo = inputElement.CreateVariableInfo(port.TypeLine);
                        inputElement._simulateVariable = newVariableInfo;
                        VariableDescriptorChanged?.Invoke(this, new VariableInfoChangedEventArgs(oldVar, newVariableInfo));
                    }

                    // `TypeInput` still returns the old type here because the port has not changed
                    // yet. Leaving an array records its three array properties as a group;
                    // otherwise the single old type is recorded.
                    if (TypeInput != VariableType.DeviceArray)
                        OnPropertyVariableTypeChanging(nameof(TypeInput), TypeInput);
                    else
                        inputElement.RecordArrayTypeReplacedByPrimitiveVariableTypeToHistory();

                    if (value != VariableType.DeviceArray)
                    {
                        port.TypeLine = new PrimitivePortDataType(value);

                        // Primitive to primitive only retypes the existing descriptor; array to
                        // primitive needs a new primitive descriptor.
                        if (inputElement._simulateVariable.TypeVariable == VariableType.DeviceArray)
                            ChangeVariable();
                        else
                            inputElement._simulateVariable.TypeVariable = value;
                    }
                    else
                    {
                        // Switching to array always starts from the default array type and
                        // rebuilds the descriptor, even when the input already was an array.
                        var arrayType = Jalmenex.ProgrammableRelay.ArrayType.AsDefault();
                        port.TypeLine = new ArrayPortDataType(arrayType);

                        ChangeVariable();
                    }

                    OnPropertyChanged(nameof(TypeInput));
                }
            }

            private bool ShouldSerializeTypeInput() => false;
            #endregion

            [MyCategory(nameof(Resources.String51))]
            [MyDisplayName(nameof(Resources.ArrayRange))]
            [DependentBrowsable(NameProperty = nameof(TypeInput), Value = VariableType.DeviceArray, IsNegative = false)]
            [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.StringValueContainsSpace))]
            [MyDescription(nameof(Resources.ArrayRangeDescription))]
            [TypeConverter(typeof(ArrayRangePropertyConverter))]
            public IReadOnlyList<ProgramRelayInterfaces.ArrayRange> ArrayRange
            {
                // The ranges are read from the descriptor, not the port; a non-array descriptor
                // reports the default array ranges.
                get
                {
                    var macroInput = (MacroInput)element;
                    if (!(macroInput._simulateVariable is IArrayVariableInfo arrayVariableInfo))
                        return ProgramRelayInterfaces.ArrayType.AsDefault().Ranges;

                    return arrayVariableInfo.ArrayType.Ranges;
                }
                set
                {
                    var port = GetPortConnection();
                    if (!CanChangePortDataType(port))
                        return;

                    // The current element type is kept and only the ranges are replaced; a
                    // non-array port starts from the default array type.
                    Jalmenex.ProgrammableRelay.ArrayType arrayType = port.TypeLine is ArrayPortDataType portArrayType ? portArrayType.ArrayType : Jalmenex.ProgrammableRelay.ArrayType.AsDefault();
                    var newArrayType = new Jalmenex.ProgrammableRelay.ArrayType(arrayType.ElementType, value);

                    var macroInput = (MacroInput)element;
                    // The old ranges are recorded before the port and descriptor change, so undo
                    // can restore them.
                    macroInput.RecordPropertyChangeToHistory(arrayType.Ranges, nameof(ArrayRange));

                    port.TypeLine = new ArrayPortDataType(newArrayType);

                    // An existing array descriptor is updated in place without raising the event;
                    // any other descriptor is replaced by a new array descriptor and subscribers
                    // are notified.
                    if (macroInput._simulateVariable is MacroArrayVariableInfo arrayVariable)
                    {
                        arrayVariable.ArrayType = newArrayType;
                    }
                    else
                    {
                        var oldVar = macroInput._simulateVariable;
                        var macroArrayVariableInfo = new MacroArrayVariableInfo(newArrayType);
                        macroInput._simulateVariable = macroArrayVariableInfo;
                        VariableDescriptorChanged?.Invoke(this, new VariableInfoChangedEventArgs(oldVar, macroArrayVariableInfo));
                    }

                    OnPropertyChanged(nameof(ArrayRange));
                }
            }

            private bool ShouldSerializeArrayRange() => false;

            [MyCategory(nameof(Resources.String51))]
            [MyDisplayName(nameof(Resources.ArrayElementType))]
            [TypeConverter(typeof(EnumTypeWithNoArrayConverter))]
            [DependentBrowsable(NameProperty = nameof(TypeInput), Value = VariableType.DeviceArray, IsNegative = false)]
            [MyDescription(nameof(Resources.ArrayElementTypeDescription))]
            public VariableType ElementType
            {
                get
                {
                    // Read from the port, with the default element type when the port is missing
                    // or not an array.
                    var portDataType = GetPortConnection()?.TypeLine as ArrayPortDataType;
                    if (portDataType == null)
                        return Jalmenex.ProgrammableRelay.ArrayType.AsDefault().ElementType;

                    return portDataType.ArrayType.ElementType;
                }
                set
                {
                    var port = GetPortConnection();
                    if (!CanChangePortDataType(port))
                        return;

                    // Keeps the current ranges and replaces only the element type, starting from
                    // the default array type when the port is not an array.
                    Jalmenex.ProgrammableRelay.ArrayType arrayType = port.TypeLine is ArrayPortDataType portArrayType ? portArrayType.ArrayType : Jalmenex.ProgrammableRelay.ArrayType.AsDefault();
                    var newArrayType = new Jalmenex.ProgrammableRelay.ArrayType(value, arrayType.Ranges);

                    var macroInput = (MacroInput)element;
                    macroInput.RecordPropertyChangeToHistory(arrayType.ElementType, nameof(ElementType));

                    port.TypeLine = new ArrayPortDataType(newArrayType);

                    // An existing array descriptor is retyped in place; otherwise a new array
                    // descriptor replaces it.
                    if (macroInput._simulateVariable is MacroArrayVariableInfo arrayVariable)
                    {
                        arrayVariable.ArrayType = newArrayType;
                    }
                    else
                    {
                        macroInput._simulateVariable = new MacroArrayVariableInfo(newArrayType);
                    }

                    OnPropertyChanged(nameof(ElementType));
                }
            }

            private bool ShouldSerializeElementType() => false;

            /// <summary>
            /// Constructor.
            /// </summary>
            public PropertyMacroInput() { }

            /// <summary>
            /// Конструктор.
            /// </summary>
            /// <param name="element">Родительский элемент.</param>
            public PropertyMacroInput(Element element) : base(element)
            { nameInput = element.Title; }

            /// <summary>
            /// The input name comes from the snapshot rather than the element's title.
            /// </summary>
            internal PropertyMacroInput(Element element, MacroInputSnapshot elementSnapshot) : base(element, elementSnapshot.ElementInputSnapshot.ElementSnapshot)
            { nameInput = elementSnapshot.InputName; }

            /// <inheritdoc/>
            public override void OnPropertyChanged(IFormView mainForm)
            {
                // After the base handling, a change inside a macro drawing marks that macro
                // document as modified.
                base.OnPropertyChanged(mainForm);

                if (ParentElement.Drawing is Macro macro)
                    macro.SetModifiedDocument();
            }

            /// <summary>
            /// The first child of `Ports` is taken as the block's port; null when the collection is
            /// missing or empty.
            /// </summary>
            private PortConnection GetPortConnection()
            {
                var macroInput = (MacroInput)ParentElement;
                if (macroInput.Ports != null && macroInput.Ports.ChildrenCount() > 0)
                    return (PortConnection)macroInput.Ports.GetChildAt(0);
                else
                    return null;
            }

            private bool CanChangePortDataType(PortConnection port)
            {
                if (port == null)
                    return false;

                // A port with attached plugs keeps its type; the user gets a warning box and the
                // setter returns without changes.
                if (port.Plugs != null && port.Plugs.Count > 0)
                {
                    Jalmenex.MessageBox.MessageBoxEx.Show(Resources.String160, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, ExternalInterfaces.JalmenexSystemImages.Exclamation);
                    return false;
                }

                return true;
            }
        }
        #endregion
    }
}

/*
 * Represents one output pin of a macro, together with the property-grid object that edits its name
 * and data type. The pin keeps a variable descriptor in `_simulateVariable` that matches the type
 * of its port, and the property setters keep the two in step. When a document layer and a parent
 * element id are set, simulation and online debugging pass the pin's value to the matching value
 * shape on the parent element. Without a document layer, the pin compiles itself into the program
 * through the MacroInput block. `CreateSnapshot` and `FromSnapshot` save and rebuild the pin,
 * keeping the full output name.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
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
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.Macroes;

/// <summary>
/// The non-serialized fields are rebuilt after loading: `_simulateVariable` in `OnDeserialized`,
/// while the document layer and parent id are set through their properties.
/// </summary>
[Serializable]
public sealed class MacroOutput : ElementOutput, IMacroIO, IReorderablePlug
{
    /// <summary>
    /// When null, the pin works on its own: `SimulationInput` defers to the base and
    /// `BuildToProgram` emits code. When set, `GetAssociatedParentValueShape` dereferences it with
    /// no null check.
    /// </summary>
    [NonSerialized]
    private INElementContainer _documentLayer;

    [NonSerialized]
    private BaseVariableInfo _simulateVariable;

    /// <summary>
    /// Unique id of the element in `_documentLayer` whose output value shapes include this pin's
    /// shape.
    /// </summary>
    [NonSerialized]
    private Guid guidParentElement = Guid.Empty;

    public INElementContainer DocumentLayer
    {
        get
        {
            return _documentLayer;
        }
        set
        {
            _documentLayer = value;
        }
    }

    public Guid UniqueIdParentElement
    {
        get
        {
            return guidParentElement;
        }
        set
        {
            guidParentElement = value;
        }
    }

    /// <summary>
    /// Swaps the director, then re-applies the title from the stored full name, which also renames
    /// the variable descriptor.
    /// </summary>
    public void UpdateBuilder(ElementBaseDirector director)
    {
        _buildDirector = director;
        UpdateTitle(((PropertyMacroOutput)property).NameOutput);
    }

    public MacroOutput()
    {
    }

    /// <summary>
    /// `property` must be assigned before `CreatePortDataType` reads it; `TypeOutput` then reads
    /// the port built by the base constructor and returns VTBit if there is none.
    /// </summary>
    public MacroOutput(string title, int indexOutput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
        : base(indexOutput, pointTopLeft, buildDirector)
    {
        this.title = title;
        PropertyMacroOutput propertyMacroOutput = new PropertyMacroOutput(this);
        property = propertyMacroOutput;
        _simulateVariable = CreateVariableInfo(CreatePortDataType(propertyMacroOutput));
        Name = Resources.OutputName + indexOutput;
    }

    /// <summary>
    /// Leaves `property` and `_simulateVariable` unset; `FromSnapshot` fills both straight after.
    /// </summary>
    private MacroOutput(MacroOutputSnapshot snapshot, ElementBaseDirector buildDirector)
        : base(snapshot.ElementOutputSnapshot, buildDirector)
    {
        Name = Resources.OutputName + snapshot.ElementOutputSnapshot.Index;
    }

    /// <summary>
    /// The port type comes from the snapshot's single input port; `Single` throws if there is none
    /// or more than one. The variable is then renamed to the saved title, and
    /// `InitializeBySnapshot` runs last.
    /// </summary>
    internal static MacroOutput FromSnapshot(MacroOutputSnapshot snapshot)
    {
        PortDataType typeLine = (from item in snapshot.ElementOutputSnapshot.ElementSnapshot.Ports
                                 where item.TypePort == PortType.Input
                                 select item).Single().TypeLine;
        MacroOutput macroOutput = new MacroOutput(snapshot, new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementOutputSnapshot.ElementSnapshot.FontSize, typeLine.DataType, null, 30f));
        PropertyMacroOutput propertyMacroOutput = new PropertyMacroOutput(macroOutput, snapshot);
        macroOutput.property = propertyMacroOutput;
        macroOutput._simulateVariable = macroOutput.CreateVariableInfo(typeLine);
        macroOutput._simulateVariable.NameVariable = snapshot.ElementOutputSnapshot.ElementSnapshot.Title;
        macroOutput.InitializeBySnapshot(snapshot.ElementOutputSnapshot.ElementSnapshot);
        return macroOutput;
    }

    /// <summary>
    /// Stores the full `NameOutput` next to the base snapshot, because `Title` may be shortened.
    /// </summary>
    public MacroOutputSnapshot CreateSnapshot()
    {
        PropertyMacroOutput macroOutputProperty = (PropertyMacroOutput)property;
        return new MacroOutputSnapshot(base.CreateSnapshot(), macroOutputProperty.NameOutput);
    }

    /// <summary>
    /// Names longer than 14 characters keep their first 11 plus an ellipsis, e.g.
    /// "TemperatureSensor1" (18) becomes "Temperature…", while a 14-character name stays whole. A
    /// null name throws. The variable is renamed only when it already exists.
    /// </summary>
    private void UpdateTitle(string nameOutput)
    {
        Title = ((nameOutput.Length > 14) ? (nameOutput.Substring(0, 11) + "…") : nameOutput);
        if (_simulateVariable != null)
        {
            _simulateVariable.NameVariable = Title;
        }
    }

    /// <summary>
    /// Adds the Copy ability to the existing mask, keeping every other bit, so this pin can be
    /// copied.
    /// </summary>
    public override void CreateNonSerializedObjects()
    {
        base.CreateNonSerializedObjects();
        if (!Protection.Copy)
        {
            Protection = new NAbilities(Protection.Mask | AbilitiesMask.Copy);
        }
    }

    /// <summary>
    /// `Union` merges the base commands with the macro commands and drops duplicates by equality.
    /// </summary>
    public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
    {
        return base.GetContextMenuCommands(view, contextMenuCommandFactory).Union(MacroContextCommandFactory.GetElementContextCommands(this));
    }

    /// <summary>
    /// Array outputs do nothing here. Inside a macro, the pin takes the top stack cell, shows it on
    /// the parent's shape, and pushes the same cell back, so stack depth is unchanged. If no shape
    /// is found, it returns before popping.
    /// </summary>
    public override void SimulationInput(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, Jalmenex.Compiling.ISynchronizationContext context)
    {
        if (_simulateVariable.TypeVariable != VariableType.VTArrayBit)
        {
            if(_documentLayer == null)
            {
                base.SimulationInput(program, compiler, context);
                return;
            }

            ShapeValue associatedParentValueShape = GetAssociatedParentValueShape();
            if (associatedParentValueShape == null)
            {
                return;
            }
            
            StackCell cell = program.Stack.Pop();
            // For a bit shape only the lowest bit of the first four bytes is kept, e.g. a value of
            // 3 gives 1, so `cell.Value` needs at least four bytes.
            if (associatedParentValueShape.TypeValue == VariableType.VTBit)
            {
                cell = new StackCell(BitConverter.GetBytes(BitConverter.ToUInt32(cell.Value, 0) & 1), cell.ToString());
            }
            // The bytes are copied to a local before posting, because the shape update runs later
            // on the synchronization context.
            byte[] cellValue = cell.Value;
            context.Post(delegate
            {
                associatedParentValueShape.SetNewValue(cellValue);
                associatedParentValueShape.Visible = true;
            });

            program.Stack.PushCell(cell);
        }
    }

    /// <summary>
    /// As an iterator, the exception for a missing document layer is thrown on the first
    /// `MoveNext`, not at the call. The visibility update after the yield runs only if the sequence
    /// is enumerated to its end.
    /// </summary>
    public override IEnumerable<Jalmenex.Compiling.OnlineDebugging.IUserProgramCommand> CreateInputDebugCommands(ProgramSnapshot programSnapshot, Jalmenex.Compiling.OnlineDebugging.IVisibleElementSpecification specification, DomainTemplates.ISpecification<Jalmenex.Compiling.OnlineDebugging.IOnlineDebugPinShape> arraySpecification, DebugValueRepository debugValueRepository, Jalmenex.Compiling.ISynchronizationContext syncContext)
    {
        if(_documentLayer == null)
        {
            throw new InvalidOperationException();
        }

        ShapeValue shapeValue = GetAssociatedParentValueShape();
        if (shapeValue == null)
        {
            yield break;
        }

        // Visible when the general specification accepts the shape and the array specification
        // rejects it.
        bool isVisible = specification.IsSatisfied(shapeValue) && !arraySpecification.IsSatisfied(shapeValue);
        if (isVisible)
        {
            // The command reads the stack at the next instruction number of the first stack cell
            // in the snapshot.
            yield return CreateStackReadingDebuggingCommand(shapeValue, programSnapshot.StackCells.ElementAt(0).NextInstructionNumber);
        }

        syncContext.Post(delegate
        {
            SetValueShapeVisible(shapeValue, isVisible);
        });
    }


    /// <summary>
    /// Yields the ordered elements of the macro's active layer once per nesting path, and only
    /// while being enumerated. The path is the list of parent unique ids up to the root. An empty
    /// path, a path already in `HandledMacrosWithOrder`, or a layer with no `IOrderSorting` node
    /// yields nothing.
    /// </summary>
    protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection port)
    {
        Macro documentLayer = Drawing as Macro;
        if(documentLayer == null)
        {
            throw new InvalidOperationException();
        }

        NLayer layer = documentLayer.ActiveLayer;
        var levels = GetParentElementsToRoot().Select(item => item.UniqueId).ToList();
        if (levels.Count == 0)
        {
            yield break;
        }

        if (data.HandledMacrosWithOrder.Any(item => item.SequenceEqual(levels)))
        {
            yield break;
        }

        if(layer.Nodes.OfType<IOrderSorting>().Any() == false)
        {
            yield break;
        }

        // Marking the path before yielding makes later outputs of the same macro instance return
        // early.
        data.HandledMacrosWithOrder.Add(levels);

        data.AddToEndOfCycle(documentLayer.GetVariableWritingElements());

        // Keeps nodes that implement `IOrderSorting` but not `IMacroIO`, so macro input and output
        // pins are left out; they are then sorted by `OrderComparer`.
        NNodeList orderElements = layer.Children(new NOrFilter(new NAndFilter(new NInstanceOfTypeFilter(typeof(IOrderSorting)), 
            new NNotFilter(new NInstanceOfTypeFilter(typeof(IMacroIO))))));
        orderElements.Sort(OrderComparer.Current);
        foreach(INNode child in orderElements)
        {
            yield return child;
        }
    }

    /// <summary>
    /// Inside a macro it emits nothing. On its own, it resolves its variable in the program and
    /// invokes the MacroInput block with it.
    /// </summary>
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, Jalmenex.Compiling.ISynchronizationContext context)
    {
        if (_documentLayer != null)
        {
            return;
        }
        var elementMacroInput = _simulateVariable.GetVariable(program);
        Methods.Blocks[FB.MacroInput].Invoke(program, new object[] { elementMacroInput });
    }

    /// <summary>
    /// Only the simulation value is reset; the compiler argument is not used.
    /// </summary>
    public override void ResetIO(BaseCompiler compiler)
    {
        ResetSimulationValue();
    }

    public override void DeinitializeIO()
    {
        base.DeinitializeIO();
        ResetSimulationValue();
    }

    protected internal override IVariableDescriptor GetVariableDescriptor()
    {
        return _simulateVariable;
    }

    /// <summary>
    /// Rebuilds the descriptor from the deserialized property; its name comes from the `title`
    /// field.
    /// </summary>
    protected override void OnDeserialized()
    {
        _simulateVariable = CreateVariableInfo(CreatePortDataType((PropertyMacroOutput)property));
    }

    /// <summary>
    /// An array type combines the property's element type and ranges; any other type becomes a
    /// primitive of `TypeOutput`.
    /// </summary>
    private static PortDataType CreatePortDataType(PropertyMacroOutput macroInputProperty)
    {
        if (macroInputProperty.TypeOutput == VariableType.VTArrayBit)
        {
            return new ArrayPortDataType(new ArrayType(macroInputProperty.ElementType, macroInputProperty.ArrayRange));
        }
        return new PrimitivePortDataType(macroInputProperty.TypeOutput);
    }

    /// <summary>
    /// Array types get a `MacroArrayVariableInfo`; every other type gets a `MacroVariableInfo` of
    /// that data type. Both are named from `title`.
    /// </summary>
    private BaseVariableInfo CreateVariableInfo(PortDataType portDataType)
    {
        if (portDataType is ArrayPortDataType arrayPortDataType)
        {
            return new MacroArrayVariableInfo(arrayPortDataType.ArrayType)
            {
                NameVariable = title
            };
        }
        return new MacroVariableInfo
        {
            NameVariable = title,
            TypeVariable = portDataType.DataType
        };
    }

    /// <summary>
    /// Does nothing unless the descriptor implements `IMacroSimulationVariableInfo` and returns a
    /// `BaseVariable`. Arrays are reset element by element; any other variable is set to 0.
    /// </summary>
    private void ResetSimulationValue()
    {
        if (!(((object)_simulateVariable as IMacroSimulationVariableInfo)?.GetSimulationVariable() is BaseVariable variable))
        {
            return;
        }
        if (variable is DeviceArrayVariable arrayVariable)
        {
            ResetSimulationArrayValue(arrayVariable);
        }
        else
        {
            variable.SetSimulationValue(0);
        }
    }

    /// <summary>
    /// Converts 0 to each element's value type, then sets the whole array and each element from the
    /// same values, so both views agree.
    /// </summary>
    private static void ResetSimulationArrayValue(DeviceArrayVariable arrayVariable)
    {
        object[] array = arrayVariable.Elements.Select((ArrayElementVariable item) => VariableValueConverter.Instance.ConvertTo(0, item.Template.ValueType)).ToArray();
        arrayVariable.SetSimulationValue(new VariableValueAsArray(array));
        for (int i = 0; i < arrayVariable.Elements.Count; i++)
        {
            arrayVariable.Elements[i].SetSimulationValue(array[i]);
        }
    }

    /// <summary>
    /// Returns null when the parent id is not found, does not name an `Element`, or none of its
    /// output shapes has this pin's UniqueId.
    /// </summary>
    private ShapeValue GetAssociatedParentValueShape()
    {
        if (_documentLayer.GetChildFromUniqueId(guidParentElement) is Element element)
        {
            return element.OutputValueShapes.FirstOrDefault((ShapeValue item) => object.Equals(item.ElementId, UniqueId));
        }
        return null;
    }

    /// <summary>
    /// Changes only the stored index; `Name`, built from the index at construction, is left as it
    /// was.
    /// </summary>
    public void SetIndexByPosition(int index)
    {
        indexOutput = index;
    }

    public int GetIndex()
    {
        return indexOutput;
    }

    /// <summary>
    /// Every saved plug is connected to the single point port (`Single` throws otherwise), and the
    /// port takes the saved line type, so with several connectors the last one's type wins.
    /// </summary>
    protected override void RestoreConnections(List<(int Index, NPlug Plug, PortConnection Connection)> connectors)
    {
        foreach (var connector in connectors)
        {
            NPlug plug = connector.Plug;
            PortConnection connectorPort = connector.Connection;
            PortConnection portConnection = Ports.Children(new NInstanceOfTypeFilter(typeof(NPointPort))).Cast<PortConnection>().Single();
            plug.Connect(portConnection);
            portConnection.TypeLine = connectorPort.TypeLine;
        }
    }

    /// <summary>
    /// Records only when the drawing offers a `HistoryManager` that is recording; the old value and
    /// property name allow undo.
    /// </summary>
    private void RecordPropertyChangeToHistory(object oldValue, string propertyName)
    {
        if (Drawing.GetServiceOfType(typeof(HistoryManager)) is HistoryManager { Recorded: not false } historyManager)
        {
            historyManager.Record(new PropertyChangedAction(property, new StateProperty(propertyName, oldValue)));
        }
    }

    /// <summary>
    /// Records the current range, element type and output type as one grouped action, before the
    /// type setter changes them.
    /// </summary>
    private void RecordArrayTypeReplacedByPrimitiveVariableTypeToHistory(params (object OldValue, string PropertyName)[] properties)
    {
        if (Drawing.GetServiceOfType(typeof(HistoryManager)) is not HistoryManager { Recorded: true } historyManager)
        {
            return;
        }

        PropertyMacroOutput myProperty = (PropertyMacroOutput)(object)this.property;
        historyManager.StartTransaction(() => new Jalmenex.ExternalInterfaces.History.GroupAction("Record array properties", Drawing));
        historyManager.Record(new PropertyChangedAction(myProperty, new StateProperty(nameof(myProperty.ArrayRange), myProperty.ArrayRange)));
        historyManager.Record(new PropertyChangedAction(myProperty, new StateProperty(nameof(myProperty.ElementType), myProperty.ElementType)));
        historyManager.Record(new PropertyChangedAction(myProperty, new StateProperty(nameof(myProperty.TypeOutput), myProperty.TypeOutput)));
        historyManager.Commit(); 
    }

    /// <summary>
    /// Property-grid object for the pin. Type and array edits go through the pin's port, keep the
    /// descriptor in step, and are written to history first.
    /// </summary>
    [System.Serializable]
    [NoMacro]
    internal sealed class PropertyMacroOutput : Element.PropertyElement
    {
        private string nameOutput;

        [MyCategory("String51")]
        [MyDisplayName("String167")]
        public string NameOutput
        {
            get
            {
                return nameOutput;
            }
            // Stores the full name, while the element shows the shortened title.
            set
            {
                nameOutput = value;
                ((MacroOutput)(object)this.element).UpdateTitle(nameOutput);
            }
        }

        /// <summary>
        /// Standard PropertyGrid convention: returning false marks the value as unchanged, so it is
        /// not persisted by the designer; the same holds for the other ShouldSerialize methods.
        /// </summary>
        private bool ShouldSerializeNameOutput()
        {
            return false;
        }

        [MyCategory("String51")]
        [MyDisplayName("OutputType")]
        [MyDescription("OutputTypeDescription")]
        [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
        public VariableType TypeOutput
        {
            // Read from the first port's line type; VTBit when the pin has no port.
            get
            {
                PortConnection portConnection = GetPortConnection();
                if (portConnection == null)
                {
                    return VariableType.VTBit;
                }
                return portConnection.TypeLine.DataType;
            }
            // Refused when the port is missing or connected. History is recorded first: a
            // primitive old type through `OnPropertyVariableTypeChanging`, an array old type as a
            // grouped array record. For example, VTBit to VTArrayBit sets a default array type on
            // the port and replaces the descriptor, raising `VariableDescriptorChanged`.
            set
            {
                PortConnection port = GetPortConnection();
                if (!CanChangePortDataType(port))
                {
                    return;
                }
                VariableType typeOutput = TypeOutput;
                var outputElement = (MacroOutput)(object)this.element;
                // Reads `port.TypeLine` when called, so it must run after the port type is
                // assigned.
                void ChangeVariable()
                {
                    BaseVariableInfo simulateVariable = outputElement._simulateVariable;
                    BaseVariableInfo baseVariableInfo = outputElement._simulateVariable = outputElement.CreateVariableInfo(port.TypeLine);
                    VariableDescriptorChanged?.Invoke(this, new VariableInfoChangedEventArgs(simulateVariable, baseVariableInfo));
                }
                if (typeOutput != VariableType.VTArrayBit)
                {
                    OnPropertyVariableTypeChanging("TypeOutput", TypeOutput);
                }
                else
                {
                    outputElement.RecordArrayTypeReplacedByPrimitiveVariableTypeToHistory();
                }
                if (value != VariableType.VTArrayBit)
                {
                    port.TypeLine = new PrimitivePortDataType(value);
                    // An array descriptor cannot hold a primitive type, so it is replaced; a
                    // primitive descriptor is retyped in place with no event.
                    if (outputElement._simulateVariable.TypeVariable == VariableType.VTArrayBit)
                    {
                        ChangeVariable();
                    }
                    else
                    {
                        outputElement._simulateVariable.TypeVariable = value;
                    }
                }
                else
                {
                    port.TypeLine = new ArrayPortDataType(ArrayType.AsDefault());
                    ChangeVariable();
                }
                OnPropertyChanged("TypeOutput");
            }
        }

        private bool ShouldSerializeTypeOutput()
        {
            return false;
        }

        [MyCategory("String51")]
        [MyDisplayName("ArrayRange")]
        [Required(AllowEmptyStrings = false, ErrorMessageResourceName = "StringValueContainsSpace", ErrorMessageResourceType = typeof(Resources))]
        [DependentBrowsable(NameProperty = "TypeOutput", Value = VariableType.VTArrayBit)]
        [MyDescription("ArrayRangeDescription")]
        [TypeConverter(typeof(ArrayRangePropertyConverter))]
        public IReadOnlyList<ArrayRange> ArrayRange
        {
            // Read from the descriptor; an array type's default ranges when the descriptor is not
            // an array.
            get
            {
                if (!(((MacroOutput)element)._simulateVariable is IArrayVariableInfo arrayVariableInfo))
                {
                    return Jalmenex.ProgrammableRelay.ArrayType.AsDefault().Ranges;
                }
                return arrayVariableInfo.ArrayType.Ranges;
            }
            // Keeps the element type and replaces the ranges. An array descriptor is updated in
            // place; any other descriptor is replaced and the change is announced.
            set
            {
                PortConnection portConnection = GetPortConnection();
                if (!CanChangePortDataType(portConnection))
                {
                    return;
                }
                Jalmenex.ProgrammableRelay.ArrayType arrayType;

                var arrayPortDataType = portConnection.TypeLine as ArrayPortDataType;
                arrayType = arrayPortDataType != null ? arrayPortDataType.ArrayType : Jalmenex.ProgrammableRelay.ArrayType.AsDefault();

                Jalmenex.ProgrammableRelay.ArrayType newArrayType = new Jalmenex.ProgrammableRelay.ArrayType(arrayType.ElementType, value);
                var element = (MacroOutput)(object)this.element;
                element.RecordPropertyChangeToHistory(arrayType.Ranges, "ArrayRange");
                portConnection.TypeLine = new ArrayPortDataType(newArrayType);
                if (element._simulateVariable is MacroArrayVariableInfo macroArrayVariableInfo)
                {
                    macroArrayVariableInfo.ArrayType = newArrayType;
                }
                else
                {
                    var macroVariableInfo = element._simulateVariable;
                    var newVariableInfo = new MacroArrayVariableInfo(newArrayType);
                    element._simulateVariable = newVariableInfo;
                    VariableDescriptorChanged?.Invoke(this, new VariableInfoChangedEventArgs(macroVariableInfo, newVariableInfo));
                }
                OnPropertyChanged("ArrayRange");
            }
        }

        private bool ShouldSerializeArrayRange()
        {
            return false;
        }

        [MyCategory("String51")]
        [MyDisplayName("ArrayElementType")]
        [TypeConverter(typeof(EnumTypeWithNoArrayConverter))]
        [DependentBrowsable(NameProperty = "TypeOutput", Value = VariableType.VTArrayBit)]
        [MyDescription("ArrayElementTypeDescription")]
        public VariableType ElementType
        {
            // Unlike `ArrayRange`, this reads the port, not the descriptor; it returns the default
            // element type when the port is missing or not an array.
            get
            {
                if (!(GetPortConnection()?.TypeLine is ArrayPortDataType arrayPortDataType))
                {
                    return Jalmenex.ProgrammableRelay.ArrayType.AsDefault().ElementType;
                }
                return arrayPortDataType.ArrayType.ElementType;
            }
            // Keeps the current ranges and replaces the element type, recording the old element
            // type to history first.
            set
            {
                PortConnection portConnection = GetPortConnection();
                if (!CanChangePortDataType(portConnection))
                {
                    return;
                }
                Jalmenex.ProgrammableRelay.ArrayType arrayType;

                var arrayPortDataType = portConnection.TypeLine as ArrayPortDataType;
                arrayType = arrayPortDataType != null ? arrayPortDataType.ArrayType : Jalmenex.ProgrammableRelay.ArrayType.AsDefault();

                Jalmenex.ProgrammableRelay.ArrayType newArrayType = new Jalmenex.ProgrammableRelay.ArrayType(value, arrayType.Ranges);
                var element = (MacroOutput)(object)this.element;
                element.RecordPropertyChangeToHistory(arrayType.ElementType, "ElementType");
                portConnection.TypeLine = new ArrayPortDataType(newArrayType);
                if (element._simulateVariable is MacroArrayVariableInfo macroArrayVariableInfo)
                {
                    macroArrayVariableInfo.ArrayType = newArrayType;
                }
                else
                {
                    element._simulateVariable = new MacroArrayVariableInfo(newArrayType);
                }
                OnPropertyChanged("ElementType");
            }
        }

        private bool ShouldSerializeElementType()
        {
            return false;
        }

        /// <summary>
        /// Carries the old and new descriptor when the descriptor object is replaced. Being
        /// non-serialized, its subscribers are lost when the object is deserialized.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<VariableInfoChangedEventArgs> VariableDescriptorChanged;

        public PropertyMacroOutput()
        {
        }

        /// <summary>
        /// Sets the name field directly from the element's title, so `UpdateTitle` is not called.
        /// </summary>
        public PropertyMacroOutput(Element element)
            : base(element, (string)null)
        {
            nameOutput = element.Title;
        }

        /// <summary>
        /// Takes the full saved output name rather than the possibly shortened title.
        /// </summary>
        internal PropertyMacroOutput(Element element, MacroOutputSnapshot elementSnapshot)
            : base(element, elementSnapshot.ElementOutputSnapshot.ElementSnapshot)
        {
            nameOutput = elementSnapshot.OutputName;
        }

        /// <summary>
        /// Also marks the macro document modified when the element belongs to a `Macro` drawing.
        /// </summary>
        public override void OnPropertyChanged(IFormView mainForm)
        {
            base.OnPropertyChanged(mainForm);
            if (ParentElement.Drawing is Macro drawing)
            {
                drawing.SetModifiedDocument();
            }
        }

        /// <summary>
        /// Returns the first port child, or null when the pin has no ports.
        /// </summary>
        private PortConnection GetPortConnection()
        {
            MacroOutput outputElement = (MacroOutput)(object)ParentElement;
            if (outputElement.Ports == null || outputElement.Ports.ChildrenCount() <= 0)
            {
                return null;
            }
            return (PortConnection)outputElement.Ports.GetChildAt(0);
        }

        /// <summary>
        /// False with no port, true when nothing is plugged in, otherwise shows a message and
        /// returns false, so types change only on an unconnected pin.
        /// </summary>
        private bool CanChangePortDataType(PortConnection port)
        {
            if (port == null)
            {
                return false;
            }
            NNodeList plugs = port.Plugs;
            if (plugs == null || plugs.Count <= 0)
            {
                return true;
            }
            MessageBoxEx.Show(Resources.String160, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            return false;
        }
    }
}

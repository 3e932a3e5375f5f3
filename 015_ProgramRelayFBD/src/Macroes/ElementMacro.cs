/*
 * Represents one placed instance of a macro (a reusable sub-diagram) as a block whose ports mirror
 * the macro's MacroInput and MacroOutput nodes. The loaded macro document sits in a non-serialized
 * holder, so a snapshot, a deserialized or a newly inserted element must be completed later by
 * InitializeAfterDeserialization, OnInsertedElement or ReplaceMacroDocument. Each of these loads a
 * template instance and compares its update id with the stored one, then keeps it as a Macro or
 * wraps it as an ObsoleteMacro. A template that is not found becomes a MissingMacro. Properties of
 * nested elements are exposed through one ArrayProperty. Values copied into it are range-checked,
 * and values out of range are replaced with invalid-value placeholders that
 * HasValueOutOfRangeConflict later reports.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.ControlLibrary;
using Jalmenex.ControlLibrary.DrawingElements;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.InvalidProperties;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.Macroes;

/// <summary>
/// Binary-serializable block. Only the template id, the exposed properties and the last update id
/// persist, and the live macro document is rebuilt after loading.
/// </summary>
[Serializable]
public sealed class ElementMacro : ElementBlock
{
    private const int VersionScheme = 2;
    /// <summary>
    /// Shared lock icon fill, built once in the static constructor and used by DrawLock.
    /// </summary>
    [NonSerialized]
    private static readonly NImageFillStyle ImageLockFillStyle;
    /// <summary>
    /// Template identifier. It is used as NameType and as the key for looking the macro up in the
    /// initialize service and the document repository.
    /// </summary>
    private Guid guidMacro = Guid.Empty;

    /// <summary>
    /// Exposed properties of nested elements, keyed by property name. This is also the object
    /// returned by Property.
    /// </summary>
    private ArrayProperty listPropertyElements;

    /// <summary>
    /// Cached lazily by FilterOfElement.
    /// </summary>
    private static NInstanceOfTypeFilter filterOfElement;

    /// <summary>
    /// Guards InitializeAfterDeserialization so it does its work once per object. It is not
    /// serialized, so every freshly loaded object starts at false.
    /// </summary>
    [NonSerialized]
    private bool isDeserialized;

    /// <summary>
    /// Update id of the template this instance was built against. It is optional so that older
    /// streams without it still load, leaving it null.
    /// </summary>
    [OptionalField]
    private Guid? _macroLastUpdatingId;

    /// <summary>
    /// Holds the current IMacroDocument (Macro, ObsoleteMacro or MissingMacro). It is not
    /// serialized and is recreated empty after deserialization.
    /// </summary>
    [NonSerialized]
    private ValuePropertyEx _macroDocument;

    /// <summary>
    /// The stored id wins. Without one it falls back to the loaded Macro's id, and it is Guid.Empty
    /// when neither is available.
    /// </summary>
    internal Guid MacroLastUpdatingId
    {
        get
        {
            if (_macroLastUpdatingId.HasValue)
                return _macroLastUpdatingId.Value;
            if (_macroDocument.Value is Macro macro)
                return macro.IdLastUpdating;
            return Guid.Empty;
        }
        private set => _macroLastUpdatingId = value;
    }

    /// <summary>
    /// Lazily created filter that selects ElementMacro nodes.
    /// </summary>
    internal static NInstanceOfTypeFilter FilterOfElement => filterOfElement ??= new NInstanceOfTypeFilter(typeof(ElementMacro));

    internal IMacroDocument MacroDocument
    {
        get => (IMacroDocument)_macroDocument.Value;
        set => _macroDocument.Value = value;
    }

    /// <summary>
    /// Menu order is edit, then update (offered only for an obsolete template), then replace, then
    /// the base block commands.
    /// </summary>
    public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
    {
        NCommand editMacroCommand = contextMenuCommandFactory.CreateEditMacroCommand(() => new[] { this });
        yield return editMacroCommand;
        if (MacroDocument is ObsoleteMacro)
            yield return contextMenuCommandFactory.CreateUpdateMacroCommand(this, guidMacro);
        yield return contextMenuCommandFactory.CreateReplaceMacroCommand(this, view.Document as DrawingDocument, view);
        foreach (var baseCommand in base.GetContextMenuCommands(view, contextMenuCommandFactory))
            yield return baseCommand;
    }

    /// <summary>
    /// The template guid as a string, so all instances of one template share a type name.
    /// </summary>
    public override string NameType => guidMacro.ToString();

    public override Element.PropertyElement Property => listPropertyElements;

    public Guid UniqueIdMacro
    {
        get => guidMacro;
        set => guidMacro = value;
    }

    public ElementMacro()
    {
    }

    /// <summary>
    /// Builds from a live macro. The title comes from the document name and the block is placed at
    /// the origin. The group falls back to a resource string when the macro has no group.
    /// </summary>
    private ElementMacro(Macro macroDocument, ElementBaseDirector buildDirector) : base(macroDocument.DocumentName, buildDirector, new NPointF(0.0f, 0.0f))
    {
        listPropertyElements = new ArrayProperty(this);
        _macroDocument = new ValuePropertyEx(macroDocument);
        UniqueIdMacro = macroDocument.UniqueId;
        groupName = macroDocument.GroupName ?? Resources.String353;
        Descriptor = macroDocument.Descriptor;
    }

    /// <summary>
    /// The document holder starts empty. A later initialization call must load the macro before
    /// MacroDocument is usable.
    /// </summary>
    private ElementMacro(ElementMacroSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot.ElementBlockSnapshot, buildDirector)
    {
        listPropertyElements = new ArrayProperty(this, snapshot);
        _macroDocument = new ValuePropertyEx();
        UniqueIdMacro = snapshot.MacroUniqueId;
        _macroLastUpdatingId = snapshot.LastUpdatingId;
    }

    /// <summary>
    /// Uses the empty director. InitializeAfterDeserialization replaces it with a
    /// MacroBlocksDirector once the macro's inputs and outputs are known.
    /// </summary>
    internal static ElementMacro FromSnapshot(ElementMacroSnapshot snapshot)
    {
        var element = new ElementMacro(snapshot, EmptyElementDirector.Instance);
        element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
        return element;
    }

    /// <summary>
    /// Stores the raw stored id, which may be null, rather than the MacroLastUpdatingId fallback.
    /// </summary>
    public ElementMacroSnapshot CreateSnapshot()
    {
        return new ElementMacroSnapshot(CreateElementBlockSnapshot(), UniqueIdMacro,
            new ArrayPropertySnapshot(listPropertyElements.Properties.Keys, listPropertyElements.Properties.Values.Select(item => item.CreateSnapshot())), _macroLastUpdatingId);
    }

    /// <summary>
    /// The holder is not serialized and would be null. An empty holder lets the MacroDocument and
    /// MacroLastUpdatingId getters run before the macro is loaded.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext sc)
    {
        _macroDocument = new ValuePropertyEx();
    }

    /// <summary>
    /// Persists the loaded macro's update id. For obsolete or missing templates the previously
    /// stored id is kept, so the mismatch is still detected next time.
    /// </summary>
    [OnSerializing]
    private void OnSerializing(StreamingContext sc)
    {
        if (MacroDocument is Macro macro)
        {
            _macroLastUpdatingId = macro.IdLastUpdating;
        }
    }

    /// <summary>
    /// Port descriptors are taken from the macro's active layer in index order, so block ports
    /// match the macro's inputs and outputs position by position.
    /// </summary>
    internal static ElementMacro Create(Macro macro)
    {
        if (macro == null) throw new ArgumentNullException(nameof(macro));

        var director = new MacroBlocksDirector(
            ElementBuilder.Instance, CreateInputDescriptors(macro.ActiveLayer.Nodes),
            CreateOutputDescriptors(macro.ActiveLayer.Nodes));
        return new ElementMacro(macro, director);
    }

    /// <summary>
    /// Ports must exist before they can be linked, so linking runs after the base build.
    /// </summary>
    internal override void BuildElement(ElementBaseDirector director)
    {
        base.BuildElement(director);
        LinkPortsWithMacroInputOutput();
    }

    /// <summary>
    /// Pairs ports of each direction, sorted by Id, with macro IO nodes sorted by index. For
    /// example, outputs with IndexOutput 0 and 1 go to the lowest-Id and next output port. There
    /// must be at least as many ports as nodes, otherwise the list indexer throws. This does
    /// nothing unless the document is a live Macro.
    /// </summary>
    private void LinkPortsWithMacroInputOutput()
    {
        if (MacroDocument is not Macro macro)
            return;

        var outputConnections = Ports.Nodes.OfType<PortConnection>()
            .Where(item => item.TypePort == PortType.Output)
            .OrderBy(item => item.Id).ToList();
        var i = 0;
        var outputNodes = macro.ActiveLayer.Nodes.OfType<MacroOutput>().OrderBy(item => item.IndexOutput);
        foreach (var macroOutput in outputNodes)
            outputConnections[i++].UniqueIdElement = macroOutput.UniqueId;

        var inputConnections = Ports.Nodes.OfType<PortConnection>()
            .Where(item => item.TypePort == PortType.Input)
            .OrderBy(item => item.Id).ToList();
        i = 0;
        var inputNodes = macro.ActiveLayer.Nodes.OfType<MacroInput>().OrderBy(item => item.IndexInput);
        foreach (var macroInput in inputNodes)
            inputConnections[i++].UniqueIdElement = macroInput.UniqueId;
    }

    /// <summary>
    /// Lazy depth-first walk through nested macro documents. Each element is yielded before the
    /// macros inside it.
    /// </summary>
    internal IEnumerable<ElementMacro> GetChildElementMacros()
    {
        var macro = MacroDocument.GetActiveLayerNodes().OfType<ElementMacro>();
        foreach (var elementMacro in macro)
        {
            yield return elementMacro;
            foreach (var child in elementMacro.GetChildElementMacros())
                yield return child;
        }
    }

    /// <summary>
    /// Resizing an obsolete or missing template throws. Because OnTitleChanged calls Resize, a
    /// title change throws in those states too.
    /// </summary>
    internal override void Resize(float width, float height)
    {
        if (MacroDocument is ObsoleteMacro)
            throw new ObsoleteMacroException();
        if (MacroDocument is MissingMacro)
            throw new MissingMacroTemplateException();
        base.Resize(width, height);
    }

    /// <summary>
    /// Adds the lock icon shape once. An existing child named "Lock" makes the call a no-op, and a
    /// null primitive collection throws.
    /// </summary>
    private void DrawLock()
    {
        if (Primitives == null)
            throw new ArgumentException(Resources.PrimitiveCollectionNotDefined);

        var rect = GetMainPrimitiveWidth();

        var lockShape = (NRectanglePath)Primitives.GetChildByName("Lock");

        if (lockShape != null) return;

        var primitives = Primitives;
        lockShape = new NRectanglePath(rect.Width, rect.Height, LINE_LENGTH, LINE_LENGTH)
        {
            Name = "Lock",
            Protection = new NAbilities(AbilitiesMask.Select | AbilitiesMask.Export),
            ResizeInAggregate = ResizeInAggregate.RepositionOnly,
            Style = new Connector.NMyStyle
            {
                DefaultStrokeStyle = NativeMethods.StrokeEmpty,
                StrokeStyle = NativeMethods.StrokeEmpty,
                FillStyle = ImageLockFillStyle
            }
        };
        primitives.AddChild(lockShape);
    }

    /// <summary>
    /// Ports whose element id is still empty were never linked, for example because no live Macro
    /// was loaded when they were built, so they are linked now before resizing.
    /// </summary>
    protected override void OnTitleChanged()
    {
        title_id = title;
        if (Ports.Nodes.OfType<PortConnection>().Any(p => p.UniqueIdElement.Equals(Guid.Empty)))
            LinkPortsWithMacroInputOutput();
        Resize(Width, Height);
        base.OnTitleChanged();
    }

    /// <summary>
    /// Iterator that yields at most one task, and nothing runs until it is enumerated. The
    /// continuation is scheduled on the synchronization context current at that moment, so it
    /// touches the element on that context's thread.
    /// </summary>
    public IEnumerable<Task> InitializeAfterDeserialization(IInitializeElementService initializeElement)
    {
        if (isDeserialized)
            yield break;

        isDeserialized = true;

        // An unknown template leaves the element with a MissingMacro and no task to wait for.
        if (!initializeElement.ExistMacro(UniqueIdMacro))
        {
            MacroDocument = new MissingMacro(this);
            yield break;
        }

        // Reading t.Result rethrows any failure of the load as an AggregateException inside the
        // continuation.
        yield return initializeElement.CreateMacroInstanceWithChildren(UniqueIdMacro, this).ContinueWith(t =>
            {
                var macro = t.Result;
                if (_buildDirector == null || _buildDirector == EmptyElementDirector.Instance)
                    _buildDirector = new MacroBlocksDirector(ElementBuilder.Instance,
                        CreateInputDescriptors(macro.ActiveLayer.Nodes), CreateOutputDescriptors(macro.ActiveLayer.Nodes));

                // Only fills an empty stored id. An element from an older stream therefore adopts
                // the template's current id and counts as up to date.
                InitializeLastUpdatingId(this, macro);

                // Matching ids keep the live macro. Only a top-level instance (no Parent) takes
                // its title and description from the template metadata.
                if (MacroLastUpdatingId.Equals(macro.IdLastUpdating))
                {
                    MacroDocument = macro;
                    if (Parent == null)
                    {
                        Descriptor = macro.MetaData.Description;
                        Title = macro.MetaData.Name;
                    }
                }
                else
                    MacroDocument = new ObsoleteMacro(macro);

                // Properties are rebound before IO nodes are connected to this element.
                InitializeNestedElementProperties();
                InitializeConnectionToMacro();
            },
            TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Applies defaults position by position. Both lists must have the same count or
    /// InvalidOperationException is thrown, and nested dictionaries recurse with their items'
    /// defaults in value-enumeration order.
    /// </summary>
    private static void InitializePropertyItems(IList<ArrayProperty.PropertyItem> destPropertyItems, IList<object> defaultValues)
    {
        if (defaultValues.Count != destPropertyItems.Count)
            throw new InvalidOperationException();

        for (var i = 0; i < destPropertyItems.Count; i++)
        {
            var propertyItem = destPropertyItems[i];
            if (propertyItem.GetValue() is Dictionary<string, ArrayProperty.PropertyItem> nestedItems)
            {
                var defaultItems = (Dictionary<string, ArrayProperty.PropertyItem>)defaultValues[i];
                InitializePropertyItems(nestedItems.Values.ToArray(), defaultItems.Values.Select(item => item.DefaultValue).ToArray());
            }
            else
                InitializePropertyItem(propertyItem, defaultValues[i]);
        }
    }

    /// <summary>
    /// Null defaults and items without a base property are skipped, so existing values stay.
    /// </summary>
    private static void InitializePropertyItem(BasePropertyItem propertyItem, object defaultValue)
    {
        if (defaultValue == null)
            return;

        if (propertyItem.BaseProperty == null)
            return;

        propertyItem.SetValue(defaultValue);
    }

    /// <summary>
    /// For each exposed item, the owner is found by the first id on its path to the root: this
    /// element itself or a node of the macro's active layer. Visible values from the previous owner
    /// are copied across, and the item is rebound to the new owner. Its default is then applied if
    /// it is in range, otherwise an invalid-value placeholder is set.
    /// </summary>
    internal void InitializeNestedElementProperties()
    {
        foreach (var itemProperty in listPropertyElements.Properties.InitializeNullNames().Values)
        {
            var basePropertyElement = itemProperty.BaseProperty;
            var parentElementUniqueId = itemProperty.GetPathToRootElement().GetValue().First();
            var propertyElement = GetChildPropertyElement(parentElementUniqueId);
            // A vanished owner for an item that had no base property means the template no longer
            // matches, so a live macro is downgraded to obsolete.
            if (propertyElement == null)
            {
                if (basePropertyElement == null && MacroDocument is Macro macro)
                    MacroDocument = new ObsoleteMacro(macro);
                continue;
            }

            if (basePropertyElement != null)
            {
                if (basePropertyElement.IsMacroPropertyVisibled(itemProperty.Name))
                    CopyPropertyValues(itemProperty.Name, basePropertyElement, propertyElement);
            }

            itemProperty.InitializeByProperty(propertyElement);
            if (CanSetValueToProperty(itemProperty, itemProperty.DefaultValue))
                itemProperty.ResetValueToDefault();
            else
                SetInvalidValueToPropertyItem(itemProperty, propertyElement);
        }

        // Child lookups that fail are rethrown with a message naming this element and, when
        // present, its parent.
        try
        {
            InitializePropertyItemValues();
        }
        catch (ChildPropertyMacroException e)
        {
            throw new ChildPropertyMacroException(Parent == null ? string.Format(Resources.ChildElementOfMacroNotFoundWithoutParent, this)
                : string.Format(Resources.ChildElementOfMacroNotFound, Parent.Title, this), e);
        }
    }

    /// <summary>
    /// Only constant-to-constant and variable-to-variable copies are range-checked against the
    /// target's min and max. Every other pairing is allowed.
    /// </summary>
    private static bool CanCopyPropertyValues(Element.PropertyElement from, Element.PropertyElement to)
    {
        switch (from)
        {
            case ElementConstant.PropertyElementConstant constant when to is ElementConstant.PropertyElementConstant _to:
                return IsValueInRange(constant.Value.Value, _to.Value.MinValue, _to.Value.MaxValue);
            case ElementVariable.PropertyElementVar var when to is ElementVariable.PropertyElementVar _to:
                return IsValueInRange(var.DefaultValue.Value, _to.DefaultValue.MinValue, _to.DefaultValue.MaxValue);
        }

        return true;
    }

    /// <summary>
    /// Returns true when there is nothing to check, that is when either side is not an
    /// IValueProperty or the bounds or the new value are null.
    /// </summary>
    private static bool CanSetValueToProperty(BasePropertyItem propertyItem, object newValue)
    {
        var typedNewValue = newValue as IValueProperty;
        var typedPropertyValue = propertyItem.GetValue() as IValueProperty;

        if(typedPropertyValue?.MaxValue == null ||
           typedPropertyValue.MinValue == null ||
           typedNewValue?.Value == null)
            return true;

        return IsValueInRange(typedNewValue.Value,typedPropertyValue.MinValue,typedPropertyValue.MaxValue);
    }

    /// <summary>
    /// Compares through string-to-double conversion with inclusive bounds. For min 0 and max 10,
    /// the value 10 passes and 10.5 fails. Strings that are not numeric throw FormatException.
    /// </summary>
    private static bool IsValueInRange(object value, object min, object max)
    {
        var intMax = Convert.ToDouble(max.ToString());
        var intMin = Convert.ToDouble(min.ToString());
        var intValue = Convert.ToDouble(value.ToString());

        return intValue >= intMin && intValue <= intMax;
    }

    /// <summary>
    /// The placeholder carries the item's default plus the original parent element and flag. Only
    /// constant and variable properties are supported, and others throw.
    /// </summary>
    private static void SetInvalidValueToPropertyItem(ArrayProperty.PropertyItem propertyItem, Element.PropertyElement propertyElement)
    {
        InvalidValuePropertyElement invalidProperty = propertyElement switch
        {
            ElementConstant.PropertyElementConstant => new InvalidValuePropertyElementConstant { Value = propertyItem.DefaultValue },
            ElementVariable.PropertyElementVar => new InvalidValuePropertyElementVar { DefaultValue = propertyItem.DefaultValue },
            _ => throw new InvalidOperationException()
        };
        invalidProperty.ParentElement = propertyElement.ParentElement;
        invalidProperty.IsAddToMacroProperty = propertyElement.IsAddToMacroProperty;

        propertyItem.InitializeByProperty(invalidProperty);
    }

    /// <summary>
    /// Reads the named property by reflection on the source type and writes it to the target
    /// through the same PropertyInfo, so the target must have a compatible type. Nested
    /// dictionaries are merged by key instead of replaced.
    /// </summary>
    private static void CopyPropertyValues(string propertyName, Element.PropertyElement from, Element.PropertyElement to)
    {
        if (!CanCopyPropertyValues(from, to))
            return;

        var propertyFrom = from.GetType().GetProperty(propertyName);
        if (propertyFrom == null)
            throw new InvalidOperationException();

        var fromValue = propertyFrom.GetValue(from);
        if (fromValue is Dictionary<string, ArrayProperty.PropertyItem> fromDictionary
            && propertyFrom.GetValue(to) is Dictionary<string, ArrayProperty.PropertyItem> destDictionary)
            CopyPropertyValues(fromDictionary, destDictionary);
        else
            propertyFrom.SetValue(to, fromValue);
    }

    /// <summary>
    /// Does nothing when the array property itself is flagged IsAddToMacroProperty. Otherwise
    /// defaults are pushed into each bound item, with nested ones handled positionally.
    /// </summary>
    internal void InitializePropertyItemValues()
    {
        if (listPropertyElements.IsAddToMacroProperty)
            return;

        foreach (var itemProperty in listPropertyElements.Properties.InitializeNullNames().Values)
        {
            if (itemProperty.BaseProperty == null)
                continue;

            if (itemProperty.GetValue(itemProperty.Name) is Dictionary<string, ArrayProperty.PropertyItem> nestedProperties)
            {
                var defaultValues = (Dictionary<string, ArrayProperty.PropertyItem>)itemProperty.DefaultValue;
                if (defaultValues != null)
                    InitializePropertyItems(nestedProperties.Values.ToArray(), defaultValues.Values.Select(item => item.DefaultValue).ToArray());
            }
            else if (CanSetValueToProperty(itemProperty, itemProperty.DefaultValue))
                InitializePropertyItem(itemProperty, itemProperty.DefaultValue);
        }
    }

    /// <summary>
    /// Compares against the current document's update id, not the stored one. The old document is
    /// disposed only after the new one has been wired up successfully.
    /// </summary>
    internal void ReplaceMacroDocument(Macro newDocument)
    {
        var macro = MacroDocument;
        if (macro.IdLastUpdating.Equals(newDocument.IdLastUpdating))
        {
            MacroDocument = newDocument;
            if (Parent == null)
            {
                Descriptor = newDocument.MetaData.Description;
                Title = newDocument.MetaData.Name;
            }
        }
        else
            MacroDocument = new ObsoleteMacro(newDocument);

        try
        {
            InitializeNestedElementProperties();
            InitializeConnectionToMacro();
            (macro as IDisposable)?.Dispose();
        }
        catch (ChildPropertyMacroException)
        {
            // On failure the previous document is put back, the new one is disposed, and the exception is passed on.
            MacroDocument = macro;
            newDocument.Dispose();
            throw;
        }
    }

    /// <summary>
    /// This element's own id maps to its exposed property list. Any other id is searched in the
    /// macro's active layer, and null is returned when nothing matches.
    /// </summary>
    private PropertyElement GetChildPropertyElement(Guid parentElementUniqueId)
    {
        if (Equals(this.UniqueId, parentElementUniqueId))
            return listPropertyElements;
        return ((Element)MacroDocument.GetActiveLayerNodes().FirstOrDefault(n => n.UniqueId.Equals(parentElementUniqueId)))?.Property;
    }

    /// <summary>
    /// Value shapes are added only when the port counts equal the counts of macro IO nodes, because
    /// the callbacks index the index-sorted node lists by port position.
    /// </summary>
    internal override void CreateValueShapes(NNodeList shapes, FormatValue formatValue, INServiceProvider serviceProvider)
    {
        var nodes = MacroDocument.GetActiveLayerNodes().ToList();
        var ports = Ports.Nodes.OfType<PortConnection>().ToList();

        var inputNodes = nodes.OfType<MacroInput>().OrderBy(key => key.IndexInput).ToList();
        if (ports.Count(item => item.TypePort == PortType.Input) != inputNodes.Count)
            return;

        var outputNodes = nodes.OfType<MacroOutput>().OrderBy(key => key.IndexOutput).ToList();
        if (ports.Count(item => item.TypePort == PortType.Output) != outputNodes.Count)
            return;

        shapes.AddRange(CreateValueShapes(formatValue, serviceProvider,
            index => inputNodes[index].UniqueId,
            index => outputNodes[index].UniqueId,
            index => inputNodes[index].Title,
            index => outputNodes[index].Title).ToArray());
    }

    /// <summary>
    /// Failures are reported in a message box rather than propagated. Warnings collected during
    /// generation block the program update and the property refresh.
    /// </summary>
    public override async Task OnInsertedElement(IInitializeElementService initializeElementService)
    {
        await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();

        try
        {
            WarningCollector.Clear();
            await GenerateMacroDocument(initializeElementService).WithAggregatedExceptions();

            var warnings = WarningCollector.Get(Environment.NewLine).FromHtml();
            if (string.IsNullOrEmpty(warnings))
            {
                if (Document is DrawingDocument document)
                    document.SetNeedUpdateProgram();

                Property.Refresh();

            }
            else
            {
                // The message text is HTML, so the separator uses line-break tags.
                var message = string.Format(Resources.ElementInsertError, ToString()) + "<br/><br/>" + warnings;
                ShowMessage(message, JalmenexSystemImages.Exclamation);
            }
        }
        catch (AggregateException e)
        {
            var message = string.Format(Resources.ElementInsertError, ToString())
                          + "<br/><br/>"
                          + e.Flatten().GetBaseException().Message;
            ShowMessage(message, JalmenexSystemImages.Error);
        }
    }

    private void ShowMessage(string msg, Image image)
    {
        Jalmenex.MessageBox.MessageBoxEx.Show(msg, Brand.Current.AppTitle, MessageBoxButtons.OK, image,
                        Drawing.GetMainView().Parent);
    }

    /// <summary>
    /// The element must be attached to a document and the template must exist. Otherwise
    /// InvalidOperationException is thrown, which OnInsertedElement reports.
    /// </summary>
    private async Task GenerateMacroDocument(IInitializeElementService initializeElementService)
    {
        if (Document == null)
            throw new InvalidOperationException(Resources.UnattachedMacroElement);

        if (!initializeElementService.ExistMacro(UniqueIdMacro))
            throw new InvalidOperationException(string.Format(Resources.MacroTemplateNotFound, Title));

        var macroDocument = await initializeElementService.CreateMacroInstanceWithChildren(UniqueIdMacro, this).WithAggregatedExceptions();

        if (macroDocument is null)
            throw new InvalidOperationException();

        // For an element built by Create with no stored id, the getter falls back to the Macro it
        // was built from, so this check passes while that template is unchanged. A mismatch leaves
        // properties and connections unbuilt.
        if (!MacroLastUpdatingId.Equals(macroDocument.IdLastUpdating))
        {
            _macroDocument.Value = new ObsoleteMacro(macroDocument);
            return;
        }

        _macroDocument.Value = macroDocument;
        MacroLastUpdatingId = macroDocument.IdLastUpdating;

        CreateListProperty();
        InitializeConnectionToMacro();
    }

    /// <summary>
    /// Builds the exposed property list once; an already populated list, for example from a
    /// snapshot, is kept. The owner property is added first. Each visible property of blocks and
    /// variables flagged IsAddToMacroProperty then becomes an item keyed by name, with every nested
    /// item reset to its default.
    /// </summary>
    private void CreateListProperty()
    {
        void InitilizeProperty(ArrayProperty.PropertyItem property)
        {
            if (property.GetValue() is IDictionary<string, ArrayProperty.PropertyItem> nestedProperty)
            {
                foreach (var nestedPropertyItem in nestedProperty.Values)
                    InitilizeProperty(nestedPropertyItem);
                return;
            }

            property.ResetValueToDefault();
        }

        listPropertyElements ??= new ArrayProperty(this);
        if (listPropertyElements.Properties.Any())
            return;
        listPropertyElements.AddOwnerProperty();

        if (MacroDocument is not Macro macro)
            return;

        var layer = macro.ActiveLayer;
        INFilter[] filter = { new NInstanceOfTypeFilter(typeof(ElementBlock)), new NInstanceOfTypeFilter(typeof(ElementVariable)) };
        foreach (Element element in layer.Children(new NOrFilter(filter)))
        {
            var elementProperty = element.Property;
            if (elementProperty.IsAddToMacroProperty)
            {
                foreach (var property in elementProperty.GetVisibledElementMacroProperties())
                {
                    var value = property.GetValue(elementProperty, null);
                    var prop = new ArrayProperty.PropertyItem(property.Name, element.GetPathToRootElement(), value) { BaseProperty = elementProperty };
                    InitilizeProperty(prop);
                    listPropertyElements.AddProperty(property.Name, prop);
                }
            }
        }
    }

    /// <summary>
    /// Points each IO node of the macro at the containing document's active layer and at this
    /// element's id. It does nothing when the element is not in a drawing.
    /// </summary>
    private void InitializeConnectionToMacro()
    {
        var document = (DrawingDocument)Drawing;
        if (document == null)
            return;

        var parentElementUniqueId = UniqueId;
        foreach (var elem in MacroDocument.GetActiveLayerNodes().OfType<IMacroIO>())
        {
            elem.DocumentLayer = document.ActiveLayer;
            elem.UniqueIdParentElement = parentElementUniqueId;
        }
    }

    /// <summary>
    /// Emits nothing for the block itself. For output ports, GetElementFromPort returns the
    /// matching MacroOutput node inside the macro.
    /// </summary>
    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
    }

    /// <summary>
    /// Invalid exposed properties fail first. An input port resolves to this block, and an output
    /// port resolves through the id linked by LinkPortsWithMacroInputOutput to the MacroOutput node
    /// inside a live macro.
    /// </summary>
    internal override Element GetElementFromPort(PortConnection portNext, IDrawingDocumentRepository drawingDocumentRepo, DataCompiler dataCompiler)
    {
        if (!listPropertyElements.Validate())
        {
            var command = new ScrollToElementCommand(this);
            throw new CompilerException(string.Format(Resources.String146, command.GetHashCode()), new INNode[] { this }, ClassError.Error,
            command);
        }

        if (portNext.TypePort == PortType.Input)
            return this;

        if (!drawingDocumentRepo.ContainsMacro(UniqueIdMacro))
            throw new CompilerException(Resources.String145, new INNode[] { this }, ClassError.Error);

        if (!(MacroDocument is Macro macro))
            throw new CompilerException(Resources.MacroNotDefined, new INNode[] { this }, ClassError.Error);

        var outputMacro = (MacroOutput)macro.ActiveLayer.GetChildFromUniqueId(portNext.UniqueIdElement);
        if (outputMacro == null)
            throw new CompilerException(string.Format(Resources.MacroOutputNotFound, macro.DocumentName), this);

        return outputMacro;
    }

    /// <summary>
    /// Only a live Macro is disposed here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            (MacroDocument as Macro)?.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Pushed after the base state, so it sits on top of the stack.
    /// </summary>
    protected internal override void SaveElementState(StateMemento memento)
    {
        base.SaveElementState(memento);
        memento.Values.Push(_macroDocument.Value);
    }

    /// <summary>
    /// Pops only when the top of the stack is a macro document, then lets the base restore its own
    /// state from below.
    /// </summary>
    protected internal override void LoadElementState(StateMemento memento)
    {
        if (memento.Values.Peek() is IMacroDocument)
            _macroDocument.Value = memento.Values.Pop();
        base.LoadElementState(memento);
    }

    /// <summary>
    /// Copies values from another instance by matching property name and nested path.
    /// SingleOrDefault throws if more than one property matches. Scalars are copied only when in
    /// range, and nested dictionaries are merged by key.
    /// </summary>
    public void CopyProperties(ElementMacro elementMacro)
    {
        listPropertyElements.IsAddToMacroProperty = elementMacro.listPropertyElements.IsAddToMacroProperty;
        var currentProperties = listPropertyElements.Properties;
        foreach (var propertyToCopy in elementMacro.listPropertyElements.Properties)
        {
            var oldPropertyPath = propertyToCopy.Value.GetPathToRootElement();
            var oldPropertyName = propertyToCopy.Value.Name;

            //Find the property in the current Macro whose path and propety name is equal to
            //the property we are looking for
            var findProperty = currentProperties.SingleOrDefault(prop =>
                    string.Equals(prop.Value.Name, oldPropertyName) && CompareNestedPath(prop.Value.GetPathToRootElement(), oldPropertyPath));

            // No match yields the default pair, whose Key is null.
            if (findProperty.Key == null)
                continue;

            var value = propertyToCopy.Value.GetValue(propertyToCopy.Value.Name);
            if (value is Dictionary<string, ArrayProperty.PropertyItem> propDictionaryItems &&
                findProperty.Value.GetValue(propertyToCopy.Value.Name) is Dictionary<string, ArrayProperty.PropertyItem> dictionaryItems)
                CopyPropertyValues(propDictionaryItems, dictionaryItems);
            else
            {
                if (CanSetValueToProperty(findProperty.Value, value))
                    findProperty.Value.SetValue(value);
            }
        }
    }

    /// <summary>
    /// Breadth-first walk over base properties that descends into nested ArrayProperty objects. The
    /// visited set stops cycles, and the walk returns true at the first invalid-value placeholder.
    /// </summary>
    internal bool HasValueOutOfRangeConflict()
    {
        if (!(Property is ArrayProperty arrayProperty))
            return false;

        var visitedProperties = new HashSet<PropertyElement>();
        var propertiesToVisit = new Queue<PropertyElement>();
        foreach (var propertyItem in arrayProperty.Properties.Values)
            propertiesToVisit.Enqueue(propertyItem.BaseProperty);

        while (propertiesToVisit.Count > 0)
        {
            var propertyElement = propertiesToVisit.Dequeue();
            if (propertyElement is InvalidValuePropertyElement)
                return true;

            if (!(propertyElement is ArrayProperty propertyElementArrayProperty))
            {
                visitedProperties.Add(propertyElement);
                continue;
            }

            if (visitedProperties.Contains(propertyElementArrayProperty))
                continue;

            visitedProperties.Add(propertyElement);
            foreach (var nestedProperty in propertyElementArrayProperty.Properties.Values.Where(nestedProperty => !visitedProperties.Contains(nestedProperty.BaseProperty)))
                propertiesToVisit.Enqueue(nestedProperty.BaseProperty);
        }

        return false;
    }

    /// <summary>
    /// Copies by key. Keys missing in the target are skipped, and entries that are dictionaries on
    /// both sides recurse.
    /// </summary>
    private static void CopyPropertyValues(Dictionary<string, ArrayProperty.PropertyItem> from, IDictionary<string, ArrayProperty.PropertyItem> to)
    {
        foreach (var from_item in from)
        {
            var elementFromValue = from_item.Value.GetValue(from_item.Value.Name);
            if (elementFromValue is Dictionary<string, ArrayProperty.PropertyItem> fromDictionary &&
                to.TryGetValue(from_item.Key, out var toItem) && toItem.GetValue(from_item.Value.Name) is Dictionary<string, ArrayProperty.PropertyItem> toDictionary)
            {
                CopyPropertyValues(fromDictionary, toDictionary);
                continue;
            }

            if (to.TryGetValue(from_item.Key, out var toItem2))
                toItem2.SetValue(elementFromValue);
        }
    }

    /// <summary>
    /// Two paths of length 1 (elements directly inside this macro) always match. Otherwise the
    /// paths match when they share a parent guid.
    /// </summary>
    private static bool CompareNestedPath(NestedElementPath path1, NestedElementPath path2)
    {
        var pathLength1 = path1.GetPathLength();
        var pathLength2 = path2.GetPathLength();

        return (pathLength1 == pathLength2 && pathLength1 == 1) || path1.HasSameParentGuid(path2);
    }

    /// <summary>
    /// Missing templates contribute no identificator.
    /// </summary>
    public override void AddIdentificatorToCollection()
    {
        if(MacroDocument is MissingMacro)
            return;
        base.AddIdentificatorToCollection();
    }

    /// <summary>
    /// Uses the same IndexInput order as the linking code. The name comes from the input property
    /// or else the title, and the node's first port gives the data type or array shape.
    /// </summary>
    private static IEnumerable<InputDescription> CreateInputDescriptors(IEnumerable<INNode> nodes)
    {
        return nodes.OfType<MacroInput>()
                .OrderBy(key => key.IndexInput)
                .Select(item =>
                {
                    var inputMarco = (MacroInput.PropertyMacroInput)item.Property;
                    var port = (PortConnection)item.Ports.GetChildAt(0);

                    var inputName = inputMarco != null ? inputMarco.NameInput : item.Title;
                    if (port.TypeLine is ArrayPortDataType arrayPort)
                        return InputDescription.AsArray(inputName, arrayPort.ArrayType.ElementType, arrayPort.ArrayType.Ranges, true);
                    return new InputDescription(inputName, port.TypeLine.DataType, true);
                });
    }

    /// <summary>
    /// Mirrors the input descriptors, using IndexOutput order and NameOutput.
    /// </summary>
    private static IEnumerable<OutputDescription> CreateOutputDescriptors(IEnumerable<INNode> nodes)
    {
        return nodes.OfType<MacroOutput>()
            .OrderBy(key => key.IndexOutput)
            .Select(macroOutput =>
            {
                var outputMarco = (MacroOutput.PropertyMacroOutput)macroOutput.Property;
                var port = (PortConnection)macroOutput.Ports.GetChildAt(0);

                var outputName = outputMarco != null ? outputMarco.NameOutput : macroOutput.Title;

                if (port.TypeLine is ArrayPortDataType arrayPort)
                    return OutputDescription.AsArray(outputName, arrayPort.ArrayType.ElementType, arrayPort.ArrayType.Ranges);
                return new OutputDescription(outputName, port.TypeLine.DataType);
            });
    }

    /// <summary>
    /// The lock image is centered in its shape.
    /// </summary>
    static ElementMacro()
    {
        var imageLockFillStyle = new NImageFillStyle(Resources.Lock_16);
        imageLockFillStyle.TextureMappingStyle = new NTextureMappingStyle { MapLayout = MapLayout.Centered };
        ImageLockFillStyle = imageLockFillStyle;
    }

    /// <summary>
    /// First write wins. An id that is already stored is never overwritten here.
    /// </summary>
    internal static void InitializeLastUpdatingId(ElementMacro element, Macro macro)
    {
        if (!element._macroLastUpdatingId.HasValue)
            element._macroLastUpdatingId = macro.IdLastUpdating;
    }
}

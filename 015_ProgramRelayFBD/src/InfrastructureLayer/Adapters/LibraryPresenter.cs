using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;
using MVP;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Presenter of the component library of the main window: the tabs of the library browser
    /// with the standard blocks, the macros of the project and its ST functions and function
    /// blocks, and the macro instances that the macro tab shows.
    /// </summary>
    public sealed class LibraryPresenter : BasePresenter<ILibraryView>, ILibraryPresenter, ILibraryController, IDisposable
    {
        private const string MacroNamePrefix = "Macro";

        /// <summary>
        /// The names under which the library factory opens the tabs.
        /// </summary>
        private const string NameGroupMacroes = "Macroes";
        private const string NameGroupStFunctions = "fxST";
        private const string NameGroupStFunctionBlocks = "fbST";

        private readonly IDeviceDescriptor _deviceDescriptor;
        private readonly IFunctionRepository _functionRepo;
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IContextMenuCommandFactory _contextCommandFactory;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        private readonly ProgressViewModel _progress;
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly IFunctionMetaDataRepository _functionMetaDataRepo;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepo;
        private readonly ICheckProgramElementPasswordService _checkPasswordService;
        private readonly IMacroInstanceCollection _macroInstances = new MacroInstanceCollection();
        private NLibraryDocument _stFunctionsDocument;
        private NLibraryDocument _stFunctionBlocksDocument;
        /// <summary>
        /// The scheme whose library holds the ST tabs; the blocks of the tabs are registered with
        /// it.
        /// </summary>
        private DrawingDocument _stDrawing;
        /// <summary>
        /// The view whose library the browser shows, and the project scheme among the views that
        /// built it.
        /// </summary>
        private IDocumentContainer _libraryContainer;
        private DrawingDocument _projectDocument;

        public LibraryPresenter(ILibraryView view, IDeviceDescriptor deviceDescriptor, NLibraryBrowser libraryBrowser, IFunctionRepository functionRepo,
            ICommandProcessor stContextProcessor, IContextMenuCommandFactory contextCommandFactory, IDrawingDocumentRepository drawingDocumentRepo,
            ProgressViewModel progress, IFunctionBlockRepository functionBlockRepo, IFunctionMetaDataRepository functionMetaDataRepo,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo, ICheckProgramElementPasswordService checkPasswordService)
            : base(view)
        {
            _deviceDescriptor = deviceDescriptor ?? throw new ArgumentNullException(nameof(deviceDescriptor));
            LibraryBrowser = libraryBrowser ?? throw new ArgumentNullException(nameof(libraryBrowser));
            _functionRepo = functionRepo;
            _stContextProcessor = stContextProcessor;
            _contextCommandFactory = contextCommandFactory;
            _drawingDocumentRepo = drawingDocumentRepo;
            _progress = progress ?? throw new ArgumentNullException(nameof(progress));
            _functionBlockRepo = functionBlockRepo;
            _functionMetaDataRepo = functionMetaDataRepo;
            _functionBlockMetaDataRepo = functionBlockMetaDataRepo;
            _checkPasswordService = checkPasswordService;
        }

        public NLibraryBrowser LibraryBrowser { get; }

        /// <summary>
        /// The device that the project is for: the library offers only its elements.
        /// </summary>
        public DeviceDescription GetTargetDeviceDescription()
        {
            return _deviceDescriptor.GetDeviceDescription();
        }

        /// <summary>
        /// The tab of the macros, or null while no scheme has built the library.
        /// </summary>
        public NLibraryGroup GetMacroGroup()
        {
            return FindGroup(NameGroupMacroes);
        }

        /// <summary>
        /// A name that no macro of the macro tab has yet: Macro with the first free number.
        /// </summary>
        public string GetUniqueMacroName()
        {
            var names = new HashSet<string>(GetMacroGroup()?.Document.ChildNodes.OfType<NMaster>().Select(master => master.Name)
                ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            var index = 1;
            while (names.Contains(MacroNamePrefix + index))
            {
                index++;
            }
            return MacroNamePrefix + index;
        }

        public void ActivateMacroGroup()
        {
            ActivateGroup(NameGroupMacroes);
        }

        public void ActivateStFunctionGroup()
        {
            ActivateGroup(NameGroupStFunctions);
        }

        public void ActivateStFunctionBlockGroup()
        {
            ActivateGroup(NameGroupStFunctionBlocks);
        }

        /// <summary>
        /// Removes the master from the macro tab; the macro instance goes with it.
        /// </summary>
        public void RemoveMacroFromLibrary(NLibraryGroup macroGroup, NMaster macroMaster)
        {
            if (macroGroup == null)
                throw new ArgumentNullException(nameof(macroGroup));
            if (macroMaster == null)
                throw new ArgumentNullException(nameof(macroMaster));

            macroGroup.Document.RemoveChild(macroMaster);
            macroGroup.View.Refresh();
        }

        public void AddMacroInstance(Macro macro)
        {
            if (macro == null)
                throw new ArgumentNullException(nameof(macro));

            // A newer instance of the same macro replaces the one held.
            if (_macroInstances.GetInstance(macro.UniqueId) == macro)
                return;
            _macroInstances.RemoveInstance(macro.UniqueId);
            _macroInstances.AddInstance(macro.UniqueId, macro);
        }

        /// <summary>
        /// The instance of the macro of the library, or null when the library has none.
        /// </summary>
        public Macro GetMacroInstance(Guid macroUId)
        {
            return _macroInstances.GetInstance(macroUId);
        }

        public void ClearMacroCollection()
        {
            _macroInstances.RemoveAllInstances();
        }

        /// <summary>
        /// The library document of the ST functions of the project; the tab keeps it, so that the
        /// tab follows the repository when functions are added or removed.
        /// </summary>
        public NLibraryDocument CreateStFunctionDocument(DrawingDocument drawing)
        {
            _stDrawing = drawing;
            _stFunctionsDocument = new LibraryDocumentBase();
            _stFunctionsDocument.Info.Title = Resources.ST_FunctionLogName;
            FillStFunctions(_stFunctionsDocument, drawing);
            return _stFunctionsDocument;
        }

        public NLibraryDocument CreateStFunctionBlockDocument(DrawingDocument drawing)
        {
            _stDrawing = drawing;
            _stFunctionBlocksDocument = new LibraryDocumentBase();
            _stFunctionBlocksDocument.Info.Title = Resources.ST_FunctionBlockLogName;
            FillStFunctionBlocks(_stFunctionBlocksDocument, drawing);
            return _stFunctionBlocksDocument;
        }

        public void UpdateStFunctionsTab()
        {
            if (_stFunctionsDocument == null)
                return;

            FillStFunctions(_stFunctionsDocument, _stDrawing);
            FindGroup(NameGroupStFunctions)?.View.Refresh();
        }

        public void UpdateStFunctionBlocksTab()
        {
            if (_stFunctionBlocksDocument == null)
                return;

            FillStFunctionBlocks(_stFunctionBlocksDocument, _stDrawing);
            FindGroup(NameGroupStFunctionBlocks)?.View.Refresh();
        }

        public void AddStFunctionToLibrary(INDiagramElement element, string title, string description)
        {
            AddToLibrary(_stFunctionsDocument, NameGroupStFunctions, element, title, description);
        }

        public void AddStFunctionBlockToLibrary(INDiagramElement element, string title, string description)
        {
            AddToLibrary(_stFunctionBlocksDocument, NameGroupStFunctionBlocks, element, title, description);
        }

        /// <summary>
        /// Asked before a function that the scheme uses is removed: OK removes it.
        /// </summary>
        public DialogResult ShowFunctionUsedDialog()
        {
            return ShowUsedDialog();
        }

        public DialogResult ShowFunctionBlockUsedDialog()
        {
            return ShowUsedDialog();
        }

        public void RemoveNodeFromLibraryDocument(INNode node, NLibraryDocument libraryDocument)
        {
            if (libraryDocument == null)
                throw new ArgumentNullException(nameof(libraryDocument));

            // The node is the master itself or one of the nodes that it holds.
            var master = node as NMaster ?? libraryDocument.ChildNodes.OfType<NMaster>()
                .FirstOrDefault(item => item.ChildNodes.Contains(node));
            if (master != null)
            {
                libraryDocument.RemoveChild(master);
            }
        }

        public void ShowProgress(int? maxValue = null)
        {
            _progress.Reset(string.Empty, maxValue ?? 100);
            _progress.IsMarqueStyle = !maxValue.HasValue;
            _progress.ProgressVisibled = true;
        }

        public void HideProgress()
        {
            _progress.ProgressVisibled = false;
        }

        public void ReportProgress(int value)
        {
            _progress.Report(value);
        }

        /// <summary>
        /// Builds the library of the view: the tabs of the last view go, and a scheme view opens
        /// its own through its library factory. The same view keeps the tabs it has.
        /// </summary>
        public void InitializeLibrary(IDocumentContainer container)
        {
            if (container == _libraryContainer)
                return;

            _libraryContainer = container;
            if (container?.Document is DrawingDocument drawing && !(drawing is Macro))
                _projectDocument = drawing;

            LibraryBrowser.BeginInit();
            try
            {
                foreach (var band in LibraryBrowser.Bands.OfType<Control>().ToList())
                    band.Dispose();
                _stFunctionsDocument = null;
                _stFunctionBlocksDocument = null;
                if (container is DrawingView drawingView)
                    drawingView.LibraryFactory.InitializeLibrary(drawingView, typeof(LibraryDocumentBase));
                foreach (var group in LibraryBrowser.Bands.OfType<NLibraryGroup>())
                    group.View.MouseUp += OnLibraryViewMouseUp;
            }
            finally
            {
                LibraryBrowser.EndInit();
            }
        }

        public void ReinitializeLibrary(IViewPanel panel)
        {
            _libraryContainer = null;
            InitializeLibrary(panel?.GetMainView());
        }

        /// <summary>
        /// Blocks of the macros of the library for the macro tab of the scheme; a macro does not
        /// offer itself.
        /// </summary>
        public IEnumerable<Element> CreateElementMacroFromTemplates(DrawingDocument document)
        {
            return _macroInstances.GetAllInstanceIds()
                .Where(macroId => document == null || macroId != document.UniqueId)
                .Select(CreateElementMacro)
                .OrderBy(element => element.Title)
                .ToList();
        }

        /// <summary>
        /// A block of the macro that the library holds.
        /// </summary>
        public ElementMacro CreateElementMacro(Guid macroId)
        {
            var element = ElementMacro.Create(GetMacroInstance(macroId) ?? throw new MacroNotFoundException());
            element.Initialize(null);
            return element;
        }

        /// <summary>
        /// Fills the macro tab again from the macros that the library holds.
        /// </summary>
        public void UpdateMacrosTab()
        {
            var group = GetMacroGroup();
            if (group == null)
                return;

            var drawing = _libraryContainer?.Document as DrawingDocument;
            // The masters leave the tab without leaving the library, so no removal is asked.
            group.Document.EventSinkService.Pause();
            try
            {
                group.Document.RemoveAllChildren();
                foreach (var element in CreateElementMacroFromTemplates(drawing))
                    DrawingDocument.AddElementToLibrary(group.Document, element, element.Title, drawing);
            }
            finally
            {
                group.Document.EventSinkService.Resume();
            }
            group.View.Refresh();
        }

        public void AddMacroToLibrary(Macro macro)
        {
            AddMacroInstance(macro);
            var group = GetMacroGroup();
            if (group == null)
                return;

            var element = CreateElementMacro(macro.UniqueId);
            DrawingDocument.AddElementToLibrary(group.Document, element, element.Title, _libraryContainer?.Document as DrawingDocument);
            group.View.Refresh();
        }

        /// <summary>
        /// The saved macro in the stream replaces the instance of the library and its block on the
        /// macro tab.
        /// </summary>
        public void AddMacroTemplateWithOverwriting(Guid macroUId, Stream stream)
        {
            var macro = MacroSection.LoadMacrosFromSections(SectionLoader.GetSections(stream), Macro.OwnerSectionName).Single();
            RemoveMacroMaster(macroUId);
            AddMacroToLibrary(macro);
        }

        public void RemoveMacroFromLibraryByUniqueId(Guid macroUId)
        {
            RemoveMacroMaster(macroUId);
            _macroInstances.RemoveInstance(macroUId);
            _drawingDocumentRepo.RemoveByUniqueId(macroUId);
        }

        /// <summary>
        /// Asked when a master leaves the macro tab: a macro that a scheme uses stays, one that
        /// none uses leaves the library and the project.
        /// </summary>
        public bool RemoveMacroFromCollection(NMaster master)
        {
            var element = master.ChildNodes.OfType<ElementMacro>().FirstOrDefault();
            if (element == null)
                return true;

            var usages = FindMacroUsages(element.UniqueIdMacro).ToList();
            if (usages.Any())
            {
                Jalmenex.MessageBox.MessageBoxEx.Show(string.Format(Resources.DocumentsWithMacroFound,
                        "<br/>" + string.Join("<br/>", usages.Select(item => item.ToString())) + "<br/><br/>"),
                    Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Information);
                return false;
            }

            _macroInstances.RemoveInstance(element.UniqueIdMacro);
            _drawingDocumentRepo.RemoveByUniqueId(element.UniqueIdMacro);
            return true;
        }

        /// <summary>
        /// The project scheme and the macros of the library whose schemes hold a block of the
        /// macro.
        /// </summary>
        public IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroUId)
        {
            var macros = _macroInstances.GetAllInstanceIds().Select(GetMacroInstance).Where(macro => macro.UniqueId != macroUId);
            if (_projectDocument == null)
                return macros.Where(macro => macro.ActiveLayer.Nodes.OfType<ElementMacro>().Any(item => item.UniqueIdMacro == macroUId)).ToList();
            return new DocumentSearchEngine().FindMacroUsages(macroUId, _projectDocument, macros).ToList();
        }

        private void RemoveMacroMaster(Guid macroUId)
        {
            var group = GetMacroGroup();
            var master = group?.Document.ChildNodes.OfType<NMaster>()
                .FirstOrDefault(item => item.ChildNodes.OfType<ElementMacro>().Any(element => element.UniqueIdMacro == macroUId));
            if (master == null)
                return;

            group.Document.EventSinkService.Pause();
            try
            {
                group.Document.RemoveChild(master);
            }
            finally
            {
                group.Document.EventSinkService.Resume();
            }
            group.View.Refresh();
        }

        /// <summary>
        /// The context menu of a tab: the macros are edited, the ST functions and function blocks
        /// are edited or their usages shown, for the block selected on the tab.
        /// </summary>
        private void OnLibraryViewMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || !(sender is NLibraryView view))
                return;

            var commands = new List<NCommand>();
            switch (view.Parent?.Name)
            {
                case NameGroupMacroes:
                    commands.Add(_contextCommandFactory.CreateEditMacroCommand(() => GetSelectedElements<ElementMacro>(view)));
                    break;
                case NameGroupStFunctions:
                    commands.Add(_contextCommandFactory.CreateEditStFunctionCommand(() => GetSelectedElements<StFunctionElement>(view).First().FunctionUId));
                    commands.Add(_contextCommandFactory.CreateShowStFunctionUsagesCommand(() => GetSelectedElements<StFunctionElement>(view).First().FunctionUId));
                    break;
                case NameGroupStFunctionBlocks:
                    commands.Add(_contextCommandFactory.CreateEditStFunctionBlockCommand(() => GetSelectedElements<StFunctionBlockElement>(view).First().FunctionBlockUId));
                    commands.Add(_contextCommandFactory.CreateShowStFunctionBlockUsagesCommand(() => GetSelectedElements<StFunctionBlockElement>(view).First().FunctionBlockUId));
                    break;
            }
            if (commands.Count == 0 || !GetSelectedElements<Element>(view).Any())
                return;

            var menu = new NContextMenu();
            menu.Commands.AddRange(commands.ToArray());
            menu.Show(view, Cursor.Position);
        }

        private static IEnumerable<T> GetSelectedElements<T>(NLibraryView view)
        {
            return view.Selection.Nodes.OfType<NMaster>().SelectMany(master => master.ChildNodes.OfType<T>()).ToList();
        }

        /// <summary>
        /// The macro instances of the library go with the window.
        /// </summary>
        public void Dispose()
        {
            ClearMacroCollection();
        }

        private DialogResult ShowUsedDialog()
        {
            return Jalmenex.MessageBox.MessageBoxEx.Show(Resources.RemoveElementFromLibrary, Brand.Current.AppTitle,
                MessageBoxButtons.OKCancel, JalmenexSystemImages.Exclamation);
        }

        private void FillStFunctions(NLibraryDocument document, DrawingDocument drawing)
        {
            document.RemoveAllChildren();
            foreach (var function in _functionRepo.LoadAll().OrderBy(item => item.Name))
            {
                var description = _functionMetaDataRepo?.LoadByFunctionUId(function.UniqueId)?.MetaData.Description;
                var element = StFunctionElement.Create(function.Name, string.IsNullOrWhiteSpace(description) ? " " : description,
                    function.UniqueId, StFunctionElementDirectorFactory.Create(function), function.ApiModificationId);
                element.Initialize(null);
                DrawingDocument.AddElementToLibrary(document, element, function.Name, drawing);
            }
        }

        private void FillStFunctionBlocks(NLibraryDocument document, DrawingDocument drawing)
        {
            document.RemoveAllChildren();
            foreach (var functionBlock in _functionBlockRepo.LoadAll().OrderBy(item => item.Name))
            {
                var description = _functionBlockMetaDataRepo?.LoadByFunctionBlockUId(functionBlock.UniqueId)?.MetaData.Description;
                var element = StFunctionBlockElement.Create(functionBlock.Name, string.IsNullOrWhiteSpace(description) ? " " : description,
                    functionBlock.UniqueId, StFunctionBlockElementDirectorFactory.Create(functionBlock), functionBlock.ApiModificationId);
                element.Initialize(null);
                DrawingDocument.AddElementToLibrary(document, element, functionBlock.Name, drawing);
            }
        }

        private void AddToLibrary(NLibraryDocument document, string groupName, INDiagramElement element, string title, string description)
        {
            if (document == null)
                throw new InvalidOperationException();

            document.AddChild(new NMaster(element, Nevron.GraphicsCore.NGraphicsUnit.Pixel, title, description));
            FindGroup(groupName)?.View.Refresh();
        }

        private NLibraryGroup FindGroup(string name)
        {
            return LibraryBrowser.Bands.OfType<NLibraryGroup>().FirstOrDefault(group => group.Name == name);
        }

        private void ActivateGroup(string name)
        {
            var group = FindGroup(name);
            if (group != null && LibraryBrowser.ActiveBand != group)
            {
                LibraryBrowser.ActiveBand = group;
            }
        }
    }
}

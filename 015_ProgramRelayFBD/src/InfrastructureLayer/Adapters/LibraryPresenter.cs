using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using MVP;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Presenter of the component library of the main window: the tabs of the library browser
    /// with the standard blocks, the macros of the project and its ST functions and function
    /// blocks, and the macro instances that the macro tab shows.
    /// </summary>
    public sealed class LibraryPresenter : BasePresenter<ILibraryView>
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

        public LibraryPresenter(ILibraryView view, IDeviceDescriptor deviceDescriptor, NLibraryBrowser libraryBrowser, IFunctionRepository functionRepo,
            ICommandProcessor stContextProcessor, IDrawingDocumentRepository drawingDocumentRepo,
            ProgressViewModel progress, IFunctionBlockRepository functionBlockRepo, IFunctionMetaDataRepository functionMetaDataRepo,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo, ICheckProgramElementPasswordService checkPasswordService)
            : base(view)
        {
            _deviceDescriptor = deviceDescriptor ?? throw new ArgumentNullException(nameof(deviceDescriptor));
            LibraryBrowser = libraryBrowser ?? throw new ArgumentNullException(nameof(libraryBrowser));
            _functionRepo = functionRepo;
            _stContextProcessor = stContextProcessor;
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

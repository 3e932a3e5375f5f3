using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelayGeneral;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD
{
	/// <summary>
	/// View of a scheme document on its tab.
	/// </summary>
	public partial class DrawingView : NDrawingView, ISchemeView, ICreateMacro, IDocumentContainerWithLibraryComponents
	{
		private readonly IDrawingViewPresenter _presenter;
		private readonly IFormView _mainForm;
		private readonly IElementMouseActionService _elementMouseActionService;

		/// <summary>
		/// The tools that change the scheme; the pan tool and the tools that place one new element
		/// are not among them.
		/// </summary>
		private readonly List<NTool> _editingTools = new List<NTool>();

		public DrawingView(IDrawingViewPresenter presenter, IFormView mainForm, DrawingDocument document, ILibraryFactory libraryFactory,
			IElementMouseActionService elementMouseActionService, ISimulationTimer simulationTimer)
		{
			_presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
			_mainForm = mainForm ?? throw new ArgumentNullException(nameof(mainForm));
			LibraryFactory = libraryFactory ?? EmptyLibraryFactory.Instance;
			_elementMouseActionService = elementMouseActionService;
			_simulationTimer = simulationTimer ?? throw new ArgumentNullException(nameof(simulationTimer));
			Document = document ?? throw new ArgumentNullException(nameof(document));
			// The value shapes of the simulation and of online debugging measure their text in
			// this view.
			ServiceManager.AddService(new InfrastructureLayer.CalculateShapeBounds(this));
			// The property grid of the window shows the one selected block, or the text shape.
			Selection.SelectionChanged += (_, _) => _mainForm.SelectElement(Selection.NodesCount != 1 ? null
				: Selection.AnchorNode as ISelectableElement ?? (Selection.AnchorNode is NTextShape text ? new TextShapeAsSelectableElement(text) : null));
		}

		/// <summary>
		/// Set when the scheme changed so that the simulation has to start over.
		/// </summary>
		public bool IsNeedResetSimulator { get; set; }

		/// <summary>
		/// Builds the tabs of the component library while the view is active.
		/// </summary>
		public ILibraryFactory LibraryFactory { get; }

		/// <summary>
		/// While started, the next connector drawn is a feedback connector.
		/// </summary>
		public FeedbackTool FeedbackTool { get; } = new FeedbackTool();

		/// <summary>
		/// Tool that draws the connectors between ports.
		/// </summary>
		public NTool ToolConnector => Controller.Tools.OfType<NCreateConnectorTool>().FirstOrDefault();

		public bool IsCanCopy => _presenter.CanCopy();

		public bool IsCanPaste => _presenter.CanPaste();

		IDocument IDocumentContainer.Document => Document as IDocument;

		/// <summary>
		/// The editing tools of the scheme, and the mouse actions of the elements already on it.
		/// </summary>
		public void Initialize()
		{
			Grid.Visible = true;
			_editingTools.AddRange(new NTool[]
			{
				new NMyCreateConnectorTool(_mainForm),
				new NMySelectorTool(),
				new NMyMoveTool(),
				new NMyKeyboardTool(),
				new NMyDragDropTargetTool(),
				new NMyInplaceEditTool(),
				new MyContextMenuTool(_mainForm)
			});
			foreach (var tool in _editingTools)
			{
				Controller.Tools.Add(tool);
			}
			Controller.Tools.Add(new MyPanTool());
			// A block that Undo or Redo takes off the scheme leaves its variables as a deleted one does.
			Document.EventSinkService.NodeRemoving += args =>
			{
				if (args.Child is Element element && args.Node == Document.ActiveLayer
					&& Document.GetServiceOfType(typeof(Jalmenex.ExternalInterfaces.HistoryManager)) is Jalmenex.ExternalInterfaces.HistoryManager { Recorded: false })
					element.OnRemovingElement();
			};
			if (_elementMouseActionService != null)
			{
				new RegisterMouseActionService().RegisterByElements(Document.ActiveLayer.Nodes.OfType<Element>(), _elementMouseActionService, Document);
				// A block put on the scheme later gets the same mouse actions.
				Document.EventSinkService.NodeInserted += args =>
				{
					if (args.Child is Element element && args.Node == Document.ActiveLayer)
					{
						_elementMouseActionService.InitializeElement(element);
					}
				};
			}
		}

		/// <summary>
		/// Shows or hides the grid of the view.
		/// </summary>
		public static void ChangeGridView(bool visible, NDrawingView view)
		{
			view.Grid.Visible = visible;
			view.Refresh();
		}

		public IEnumerable<ILibraryGroupDescriptor> GetLibraryGroupDescriptors() => Enumerable.Empty<ILibraryGroupDescriptor>();

		/// <summary>
		/// The blocks leave their variables, and the connectors of the nodes go before the nodes do.
		/// </summary>
		public void BeforeRemovingElements(IList nodes)
		{
			foreach (var element in nodes.OfType<Element>())
				element.OnRemovingElement();
			_presenter.BeforeRemovingElements(nodes, Document);
		}

		public void EnableCopyPasteTool() => _presenter.ChangeCopyPasteToolEnabled(true);

		public void DisableCopyPasteTool() => _presenter.ChangeCopyPasteToolEnabled(false);

		/// <summary>
		/// The tools that change the scheme work again after simulation.
		/// </summary>
		public void EnableCanvasTools() => EnableVisualizationTool(true);

		/// <summary>
		/// Switches the tools that change the scheme on or off; the view still scrolls while they
		/// are off, as a view under simulation only shows the scheme.
		/// </summary>
		public void EnableVisualizationTool(bool enabled)
		{
			foreach (var tool in _editingTools)
			{
				tool.Enabled = enabled;
			}
			_presenter.ChangeCopyPasteToolEnabled(enabled);
		}

		public void SetContextMenuState(IContextMenuToolState state)
		{
			Controller.Tools.OfType<MyContextMenuTool>().FirstOrDefault()?.ChangeState(state);
		}

		public Task Copy() => _presenter.CopyFromDocument(Selection, Document, _mainForm);

		public void Paste() =>
			_presenter.PasteToDocument(Selection, Document, _mainForm, new ProgressViewModel(), Enumerable.Empty<ApplicationLayer.DeviceSettings.BoundaryObjects.HyperLinkCommand>());

		public Task CreateMacroFromSelection() => _presenter.CreateMacroFromSelection(Selection, Document, _mainForm, new ProgressViewModel(), this);
	}
}

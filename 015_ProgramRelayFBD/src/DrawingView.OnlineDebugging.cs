/*
 * Switches the scheme view into and out of online debugging. In this mode, value shapes on the
 * elements show what the device reports, and a click on a shape asks for a value to send to the
 * device. EnableOnlineDebuggingMode builds one debug value repository and one visible-window
 * specification. The debugging service, the compiler state and the click handlers all share them,
 * so a later CompilePrograms gathers its debug commands into the same store the service reads.
 * Before the first EnableOnlineDebuggingMode, AttachToDebugProgram and CompilePrograms throw
 * InvalidOperationException. DisableOnlineDebuggingMode takes the value shapes off and puts the
 * document's modified flag back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Specifications;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

namespace ProgramRelayFBD
{
	public partial class DrawingView : IOnlineDebuggingSchemeView, DomainLayer.IElementRepository
	{
		/// <summary>
		/// The program has no picture of a fixed pin: its place stays blank.
		/// </summary>
		private static readonly IImageFactory FixedPinImageFactory =
			SvgImageFactory.FromResource(Encoding.UTF8.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1\" height=\"1\"/>"));

		/// <summary>
		/// Set by EnableOnlineDebuggingMode and null again after DisableOnlineDebuggingMode; while
		/// it is null, disabling returns at once, attaching throws and detaching does nothing.
		/// </summary>
		private DrawingOnlineDebuggingService _onlineDebuggingService;
		private OnlineDebuggingCompilerState _onlineDebuggingCompilerState;
		/// <summary>
		/// IsModified as it was on entering the mode; it is written back both after the value
		/// shapes are added and after they are removed.
		/// </summary>
		private bool _modifiedBeforeOnlineDebugging;

		/// <summary>
		/// The part of the scheme that the view shows, in the scheme's coordinates.
		/// </summary>
		public Rectangle GetVisibleClientRectangle() => Viewport.Bounds.ToRectangle();

		/// <summary>
		/// The scheme shows the values of the pins that the device reports and is not edited: the
		/// document is left as modified as it was before.
		/// </summary>
		public void EnableOnlineDebuggingMode(ProgramItem programItem, AllowedOnlineDebugMode startedOnlineDebugMode,
			DebuggingSettingsViewModel debuggingSettingsViewModel,
			IDomainEventHandler<FunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
			IDomainEventHandler<FunctionBlockBuildingStartedEvent> stFunctionBlockBuildingEventHandler)
		{
			// One repository for the service, the compiler state and both click handlers, so
			// values from the device, the compiler and the user meet in one place.
			var debugValueRepository = new DebugValueRepository();
			var visibleSpecification = new VisibleWindowSpecification(this);
			var setPinShapeStyleService = new SetPinShapeStyleService(FixedPinImageFactory, FixedPinImageFactory);
			var orderCommandsService = new OrderByCommandsCategoryService(CommandBlock.MaxInstructionNumber);
			var arrayElementsWriteCommandsRepository = new ArrayElementsWriteCommandsRepository();
			_onlineDebuggingService = new DrawingOnlineDebuggingService(programItem, new TaskManager(), startedOnlineDebugMode,
				debuggingSettingsViewModel, visibleSpecification, debugValueRepository, setPinShapeStyleService,
				orderCommandsService, stFunctionBuildingEventHandler,
				stFunctionBlockBuildingEventHandler, arrayElementsWriteCommandsRepository);
			// The compiler state hands over a batch of actions; all of them run before a single
			// Refresh, so a batch is drawn once.
			_onlineDebuggingCompilerState = new OnlineDebuggingCompilerState(startedOnlineDebugMode, debugValueRepository,
				new ActionCommand<List<Action>>(actions =>
				{
					actions.ForEach(action => action());
					Refresh();
				}), visibleSpecification, new ArrayShapeSpecification());
			// The editing tools go off before the value shapes go on, so the shown scheme cannot
			// be edited during debugging.
			EnableVisualizationTool(false);
			// The value shapes are only for display; saving and restoring the flag around
			// AddToDocument keeps them from marking the document changed.
			_modifiedBeforeOnlineDebugging = Document.IsModified;
			new AddValueShapesService(this).AddToDocument(Document, GetSimulatorService());
			Document.IsModified = _modifiedBeforeOnlineDebugging;

			// A click on a value shape asks for the value that the device is to take.
			var description = ((DrawingDocument)Document).DeviceDescription;
			// These protocol settings are shared by segmentation, the buffer-size checks, the
			// choice of debuggable elements and the building of array commands.
			var protocolSettings = new ArrayCommandProtocolSettings(description.DeviceFamily.MaxRamSize, ArrayCommandProtocolSettings.BaseAddressBits);
			var segmentationService = new ArrayCommandSegmentationService(protocolSettings);
			var bufferAvailableSizeService = new CalculateCommandsBufferAvailableSizeService(startedOnlineDebugMode, orderCommandsService,
				(ushort)startedOnlineDebugMode.DeviceDebugInfo.CommandBufferSize);
			var arrayWritingAvailabilityService = new ArrayWritingAvailabilityService(bufferAvailableSizeService,
				arrayElementsWriteCommandsRepository, new CalculateArrayWriteCommandsSizeService(protocolSettings, segmentationService));
			var fbValuePresenterFactory = new FbValuePresenterFactory(
				new SelectAvailableToDebugElementsService(protocolSettings, arrayWritingAvailabilityService), arrayWritingAvailabilityService,
				new DisplayedArrayElementsDebuggingService(new ArrayElementsCommandsService(protocolSettings, new ArrayStackCommandHeaderPacker(), segmentationService)),
				this);
			// The resolver picks one of these two handlers for a clicked shape: one for plain
			// values, remembering the last string entered, and one for arrays, remembering the
			// last bytes entered.
			var clickHandlers = new IShapeValueClickHandler[]
			{
				new ShapeValueClickHandler(debugValueRepository, this, new LastEnteredValueRepository<string>(), setPinShapeStyleService,
					fbValuePresenterFactory, this),
				new ArrayShapeClickHandler(debugValueRepository, new LastEnteredValueRepository<byte[]>(), setPinShapeStyleService,
					bufferAvailableSizeService, new ArrayFixationAvailabilityService(arrayWritingAvailabilityService),
					new ArrayStackLayoutFactory(description.Architecture.StackCellSize), fbValuePresenterFactory, this)
			};
			// The elements on the active layer get the debug-mode mouse actions in place of their
			// editing ones; disabling registers the editing ones again.
			new RegisterMouseActionService().RegisterByElements(Document.ActiveLayer.Nodes.OfType<Element>(),
				new OnlineDebugModeMouseActionService(new ShapeValueClickHandlerResolver(clickHandlers)), Document);
		}

		/// <summary>
		/// The first element on the active layer with this id, or null when there is none.
		/// </summary>
		public Element FindByUniqueId(Guid elementId) =>
			Document.ActiveLayer.Nodes.OfType<Element>().FirstOrDefault(element => element.UniqueId == elementId);

		public void DisableOnlineDebuggingMode()
		{
			if (_onlineDebuggingService == null)
			{
				return;
			}
			// Debug mode is ended before the service is disposed; clearing the field then makes a
			// second call return early.
			_onlineDebuggingService.DisableDebugMode();
			_onlineDebuggingService.Dispose();
			_onlineDebuggingService = null;
			new RemoveValueShapesService().RemoveAll(Document);
			Document.IsModified = _modifiedBeforeOnlineDebugging;
			// The editing mouse actions are put back only when the view was given a service for
			// them.
			if (_elementMouseActionService != null)
			{
				new RegisterMouseActionService().RegisterByElements(Document.ActiveLayer.Nodes.OfType<Element>(), _elementMouseActionService, Document);
			}
			EnableVisualizationTool(true);
			Refresh();
		}

		public Task AttachToDebugProgram(CancellationToken token) =>
			(_onlineDebuggingService ?? throw new InvalidOperationException()).AttachToDeviceProgram(this, token);

		public void DetachFromDebugProgram() => _onlineDebuggingService?.DetachFromDeviceProgram();

		/// <summary>
		/// The program of the scheme, compiled as it is written to the device.
		/// </summary>
		public Task<ProgramItem> CreateUserPrograms(CancellationToken cancellationToken) =>
			((DrawingDocument)Document).CreateCompiler(this, false).RunAsync(Stream.Null, null, cancellationToken);

		/// <summary>
		/// Builds the program again, the debug commands of the shown pins gathered as its elements
		/// build; the code, which only grows when built again, comes from the scheme anew and equals
		/// that of the program. The analysis of the scheme runs on the view's thread.
		/// </summary>
		public Task CompilePrograms(ProgramItem programItem, CancellationToken token)
		{
			if (InvokeRequired)
			{
				// Invoke runs the call on the view's thread and returns the task started there,
				// which the caller then awaits.
				return (Task)Invoke(new Func<Task>(() => CompilePrograms(programItem, token)));
			}
			var compiler = ((DrawingDocument)Document).CreateCompiler(this, false);
			// The compiler state is what makes this build gather debug commands, unlike
			// CreateUserPrograms; Stream.Null throws the written output away.
			compiler.EnableOnlineDebuggingMode(_onlineDebuggingCompilerState ?? throw new InvalidOperationException());
			return compiler.RunAsync(Stream.Null, null, token);
		}

		public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window window = null,
			IHyperLinkProcessor hyperLinkProcessor = null, string footer = null) =>
			_mainForm.Presenter.ShowMessage(text, buttons, image, window, hyperLinkProcessor, footer);

		public void ShowNotification(string title, string message, Image image) =>
			_mainForm.Presenter.ShowNotification(title, message, image);

		public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) =>
			_mainForm.Presenter.ShowErrorMessageWithDetails(exception, owner);
	}
}

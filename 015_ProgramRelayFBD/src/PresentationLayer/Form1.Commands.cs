/*
 * Works out which menu commands the main form enables, runs a simulation-mode switch before a
 * command is confirmed, and compiles the current drawing. GetCommandStatus reads the active view,
 * its document, the presenter's main-form state and the connected device, and pairs each menu
 * context with an enabled flag. OnBeforeConfirmCommand acts only on enabled commands and leaves
 * the mode switch to the presenter. CompileAsync picks a drawing and its main view and saves the
 * ST editors before compiling. It then reports highlighted warning elements, or the compile error,
 * in the status bar.
 */
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.PresentationLayer
{
	public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor
	{
		/// <summary>
		/// Runs lazily: nothing is read until enumeration starts, and the flags in the locals are
		/// fixed at that point. Later yields read view and presenter properties when they are
		/// reached. For example, with no open view, hasActiveView and canEdit are false, so New,
		/// Open and Open Recent are enabled while Save, Save As and the drawing commands are
		/// disabled.
		/// </summary>
		public IEnumerable<ValueTuple<NCommandContext, bool>> GetCommandStatus()
		{
			IDocumentContainer activeView = this.GetActiveView();
			bool isSimulationView = activeView is IViewSimulation;
			bool hasActiveView = activeView != null;
			Jalmenex.General.Interfaces.IDocument document = hasActiveView ? activeView.Document : null;
			bool isDrawingDocument = document is DrawingDocument;
			bool isOrderExecutionHidden = DrawingDocument.GetLayerOrderExecution(document) == null;
			// canEdit needs an active view, no order-execution layer on the document and the
			// presenter in DefaultMainFormState. In any other state, such as online debugging,
			// most editing commands are disabled.
			bool canEdit = hasActiveView && isOrderExecutionHidden && this._presenter.MainFormState is DefaultMainFormState;
			bool connected = this._connectedDescription != null;
			bool isMacro = hasActiveView && document is Macro;
			bool isST = hasActiveView && document is ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Document;
			bool isProgramming = this._presenter.IsProgramming;
			// Checked only when a view is active, because document is null otherwise.
			bool isMacroSave = hasActiveView && ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType());
			DeviceDescription deviceDescription = this._presenter.GetDeviceDescription();
			// True only when the device description has at least one storage of type
			// TableVariables. It gates the network read and write blocks below.
			bool hasBlocTable = deviceDescription != null && deviceDescription.Architecture.StorageDescriptions.Any((StorageDescription item) => item.StorageType == StorageType.TableVariables);
			bool isOnlineDebugging = this._presenter.MainFormState is OnlineDebuggingMainFormState;
			// With no active view these stay enabled; once a view is open they follow canEdit.
			yield return new ValueTuple<NCommandContext, bool>(this.menuNew, !hasActiveView || canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuOpen, !hasActiveView || canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuOpenRecent, !hasActiveView || canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuReNumber, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuModeSimulator, isSimulationView && !isOnlineDebugging);
			yield return new ValueTuple<NCommandContext, bool>(this.projectPropertiesContext, hasActiveView);
			yield return new ValueTuple<NCommandContext, bool>(this.menuInformation, hasActiveView && !isOnlineDebugging);
			yield return new ValueTuple<NCommandContext, bool>(this.menuTableVariables, canEdit && isDrawingDocument);
			yield return new ValueTuple<NCommandContext, bool>(this.menuSave, canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuSaveAs, canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuNewMacro, canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateText, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateVariableOut, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateVariableIn, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateConstant, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateWriteToFB, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuReadFromFb, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuToBit, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuToInt, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuToFloat, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuPrint, isDrawingDocument && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuFeedback, isDrawingDocument && canEdit);
			// Unlike the other drawing commands, this one skips canEdit's order-execution check,
			// so it stays enabled while that layer is present.
			yield return new ValueTuple<NCommandContext, bool>(this.menuOrderExecution, isDrawingDocument && this._presenter.MainFormState is DefaultMainFormState);
			bool canUseMacroes = isMacroSave && canEdit;
			yield return new ValueTuple<NCommandContext, bool>(this.menuOnlineMacroes, canUseMacroes);
			yield return new ValueTuple<NCommandContext, bool>(this.menuImportMacro, canUseMacroes);
			yield return new ValueTuple<NCommandContext, bool>(this._createStFunctionCommandContext, canEdit && StSupportedSpecification.Instance.IsSatisfied(this._presenter.GetDeviceDescription()));
			yield return new ValueTuple<NCommandContext, bool>(this._createStFunctionBlockCommandContext, canEdit && StSupportedSpecification.Instance.IsSatisfied(this._presenter.GetDeviceDescription()));
			// Network blocks need an editable drawing that is not a Macro, on a device that has a
			// table-variables storage.
			bool canCreateNetworkBlocks = isDrawingDocument && canEdit && !isMacro && hasBlocTable;
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateNetReading, canCreateNetworkBlocks);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateNetWriting, canCreateNetworkBlocks);
			yield return new ValueTuple<NCommandContext, bool>(this.menuSaveMacro, document != null && canEdit && this._serializationPresenter.CanSerialize(document));
			// The && stops before ConnectedDescription is read when no description is connected.
			yield return new ValueTuple<NCommandContext, bool>(this.menuReadWriteTime, connected && this.ConnectedDescription.CanSetTime);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCompiler, hasActiveView && !isProgramming && connected && canEdit);
			// Firmware writing needs neither a view nor a connection, only that no programming is
			// running.
			yield return new ValueTuple<NCommandContext, bool>(this.menuWriteFirmware, !isProgramming);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCalibration, connected && !isProgramming);
			yield return new ValueTuple<NCommandContext, bool>(this.menuNewConfig, canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuFilterInput, connected && this.ConnectedDescription.CanFilterInput);
			yield return new ValueTuple<NCommandContext, bool>(this.menuExportToFile, canEdit && (isMacro || isST));
			IDrawingView drawingView = activeView as IDrawingView;
			yield return new ValueTuple<NCommandContext, bool>(this.menuCopy, drawingView != null && canEdit && drawingView.IsCanCopy);
			yield return new ValueTuple<NCommandContext, bool>(this.menuPaste, drawingView != null && canEdit && drawingView.IsCanPaste);
			IViewSimulation viewSimulation = activeView as IViewSimulation;
			bool isTimerSimulatorEnabled = viewSimulation != null && viewSimulation.IsTimerSimulatorEnabled;
			bool isSimulatorEnabled = viewSimulation != null && viewSimulation.IsSimulatorEnabled;
			// Start and Step are offered only while the timer simulator is off, Pause only while
			// it runs, and Stop in both cases. Step also waits until the presenter finishes the
			// current step.
			yield return new ValueTuple<NCommandContext, bool>(this.menuStartSimulator, !isTimerSimulatorEnabled && isSimulationView && isSimulatorEnabled);
			yield return new ValueTuple<NCommandContext, bool>(this.menuPauseSimulator, isTimerSimulatorEnabled && isSimulationView && isSimulatorEnabled);
			yield return new ValueTuple<NCommandContext, bool>(this.menuStopSimulator, isSimulationView && isSimulatorEnabled);
			yield return new ValueTuple<NCommandContext, bool>(this.menuStepSimulator, !isTimerSimulatorEnabled && !this._presenter.IsExecutingSimulatorStep && isSimulationView && isSimulatorEnabled);
			// The history service is looked up only when the view has a document. Undo and Redo
			// also require canEdit.
			IHistoryService historyService = ((activeView != null) ? activeView.Document : null) != null ? activeView.Document.GetHistoryService() : null;
			yield return new ValueTuple<NCommandContext, bool>(this.menuUndo, (historyService != null && historyService.CanUndo()) && canEdit);
			yield return new ValueTuple<NCommandContext, bool>(this.menuRedo, (historyService != null && historyService.CanRedo()) && canEdit);
			yield break;
		}

		/// <summary>
		/// Acts only for enabled commands. It resets the click state of the menu group stored in
		/// the context's tag, when one is there, then asks the presenter to switch simulation mode.
		/// A NotSupportedException is shown in a message box; other exceptions are not caught here.
		/// </summary>
		private async void OnBeforeConfirmCommand(object sender, CommandContextEventArgs e)
		{
			if (e.Context.GetEnabled())
			{
				MenuGroup menuGroup = e.Context.Properties.Tag as MenuGroup;
				if (menuGroup != null)
				{
					menuGroup.ResetCommandsWithClick();
				}
				try
				{
					await this._presenter.SwitchSimulationMode(this).WithAggregatedExceptions();
				}
				catch (NotSupportedException ex)
				{
					MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
				}
			}
		}

		/// <summary>
		/// Compiles the active drawing document, or the project document when no drawing is active,
		/// through its view named Resources.MainView. Cancellation leaves the status bar unchanged.
		/// </summary>
		private async Task CompileAsync(CancellationToken cancellationToken)
		{
			DrawingDocument document = this.GetActiveDocument<DrawingDocument>() ?? this.GetProjectDocument();
			Nevron.Diagram.WinForm.NView view = (document != null) ? document.Views.Cast<Nevron.Diagram.WinForm.NView>().FirstOrDefault((Nevron.Diagram.WinForm.NView item) => string.Equals(item.Name, Resources.MainView, StringComparison.InvariantCulture)) : null;
			// With no document, or no view with that name, nothing is compiled and nothing is
			// reported.
			if (view == null)
			{
				return;
			}
			// Created outside the try so that the catch can pass this compiler to
			// CompilerExceptionHandler.
			var compiler = document.CreateCompiler((DrawingView)view, true);
			try
			{
				// What is typed in the open ST editors is what gets compiled.
				this._presenter.SaveStEditors();
				await this._presenter.RunCompilerWithCancellation(compiler, cancellationToken).WithAggregatedExceptions();
				// A cancellation that did not throw still skips the warning report.
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}
				// After a successful compile, the elements highlighted by the document's
				// WarningElementService are collected. An empty set reports nothing.
				NStyleableElement[] highlightedElements = ((WarningElementService)document.GetServiceOfType(typeof(WarningElementService))).GetHighlightedElements().ToArray<NStyleableElement>();
				if (highlightedElements.Length != 0)
				{
					// Grouping by "is Connector" gives at most two groups, and either may be
					// missing, so a missing group counts as zero. For example, 2 highlighted
					// connectors and 3 other elements format MustBeDelayLine with 2 and 3. All
					// highlighted elements travel with the message as its nodes.
					List<IGrouping<bool, NStyleableElement>> groups = (from key in highlightedElements
						group key by key is Connector).ToList<IGrouping<bool, NStyleableElement>>();
					IGrouping<bool, NStyleableElement> connectors = groups.FirstOrDefault((IGrouping<bool, NStyleableElement> item) => item.Key);
					IGrouping<bool, NStyleableElement> others = groups.FirstOrDefault((IGrouping<bool, NStyleableElement> item) => !item.Key);
					string message = string.Format(Resources.MustBeDelayLine, (connectors != null) ? connectors.Count() : 0, (others != null) ? others.Count() : 0);
					this.SetStatusMessage(new CompilerErrorData(message, ProgramErrorSeverityStatus.Warning)
					{
						Image = Resources.StatusAttention_16,
						Nodes = highlightedElements
					});
				}
			}
			catch (AggregateException ex)
			{
				// A compile error marks its elements and shows in the status bar, as it does when the
				// program is written; a cancelled run shows nothing.
				switch (ex.Flatten().GetBaseException())
				{
					case CompilerException compilerException:
						new ApplicationLayer.CompilerExceptionHandler(this).Handle(compilerException, compiler);
						break;
					case OperationCanceledException _:
						break;
					// Any other base exception is shown with its full ToString text as an error.
					case Exception other:
						this.SetStatusMessage(other.ToString(), ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions that are not aggregated show the text of their base exception as an
				// error.
				this.SetStatusMessage(ex.GetBaseException().ToString(), ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
			}
		}
	}
}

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
		/// As an iterator, this reads the state below only when enumeration starts. Copy, paste,
		/// simulator and history values are read later, as each pair is reached.
		/// </summary>
		public IEnumerable<ValueTuple<NCommandContext, bool>> GetCommandStatus()
		{
			IDocumentContainer activeView = this.GetActiveView();
			bool flag = activeView is IViewSimulation;
			bool flag2 = activeView != null;
			Jalmenex.General.Interfaces.IDocument document = flag2 ? activeView.Document : null;
			bool flag3 = document is DrawingDocument;
			bool flag4 = DrawingDocument.GetLayerOrderExecution(document) == null;
			// Editing commands need an active view, a null result from GetLayerOrderExecution and
			// the default main form state. Online debugging or any other form state disables them
			// all.
			bool flag5 = flag2 && flag4 && this._presenter.MainFormState is DefaultMainFormState;
			bool connected = this._connectedDescription != null;
			bool isMacro = flag2 && document is Macro;
			bool isST = flag2 && document is ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Document;
			bool isProgramming = this._presenter.IsProgramming;
			bool isMacroSave = flag2 && ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType());
			DeviceDescription deviceDescription = this._presenter.GetDeviceDescription();
			bool hasBlocTable = deviceDescription != null && deviceDescription.Architecture.StorageDescriptions.Any((StorageDescription item) => item.StorageType == StorageType.TableVariables);
			bool isOnlineDebugging = this._presenter.MainFormState is OnlineDebuggingMainFormState;
			// New, Open and recent files stay available when no view is open, even outside the
			// default form state.
			yield return new ValueTuple<NCommandContext, bool>(this.menuNew, !flag2 || flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuOpen, !flag2 || flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuOpenRecent, !flag2 || flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuReNumber, flag3 && flag5);
			// Switching simulation mode needs a simulation view and is blocked during online
			// debugging.
			yield return new ValueTuple<NCommandContext, bool>(this.menuModeSimulator, flag && !isOnlineDebugging);
			yield return new ValueTuple<NCommandContext, bool>(this.projectPropertiesContext, flag2);
			yield return new ValueTuple<NCommandContext, bool>(this.menuInformation, flag2 && !isOnlineDebugging);
			yield return new ValueTuple<NCommandContext, bool>(this.menuTableVariables, flag5 && flag3);
			yield return new ValueTuple<NCommandContext, bool>(this.menuSave, flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuSaveAs, flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuNewMacro, flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateText, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateVariableOut, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateVariableIn, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateConstant, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateWriteToFB, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuReadFromFb, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuToBit, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuToInt, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuToFloat, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuPrint, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuFeedback, flag3 && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuOrderExecution, flag3 && this._presenter.MainFormState is DefaultMainFormState);
			// Online macros and macro import need a document type that satisfies
			// ProjectDocumentTypeSpecification.
			bool flag6 = isMacroSave && flag5;
			yield return new ValueTuple<NCommandContext, bool>(this.menuOnlineMacroes, flag6);
			yield return new ValueTuple<NCommandContext, bool>(this.menuImportMacro, flag6);
			yield return new ValueTuple<NCommandContext, bool>(this._createStFunctionCommandContext, flag5 && StSupportedSpecification.Instance.IsSatisfied(this._presenter.GetDeviceDescription()));
			yield return new ValueTuple<NCommandContext, bool>(this._createStFunctionBlockCommandContext, flag5 && StSupportedSpecification.Instance.IsSatisfied(this._presenter.GetDeviceDescription()));
			// Network read and write blocks need a drawing that is not a macro, on a device with a
			// TableVariables storage.
			bool flag7 = flag3 && flag5 && !isMacro && hasBlocTable;
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateNetReading, flag7);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCreateNetWriting, flag7);
			yield return new ValueTuple<NCommandContext, bool>(this.menuSaveMacro, document != null && flag5 && this._serializationPresenter.CanSerialize(document));
			// The short-circuit on connected means ConnectedDescription is read only when a
			// connected description is set.
			yield return new ValueTuple<NCommandContext, bool>(this.menuReadWriteTime, connected && this.ConnectedDescription.CanSetTime);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCompiler, flag2 && !isProgramming && connected && flag5);
			// Firmware writing needs no document or connection; only a programming run in progress
			// blocks it.
			yield return new ValueTuple<NCommandContext, bool>(this.menuWriteFirmware, !isProgramming);
			yield return new ValueTuple<NCommandContext, bool>(this.menuCalibration, connected && !isProgramming);
			yield return new ValueTuple<NCommandContext, bool>(this.menuNewConfig, flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuFilterInput, connected && this.ConnectedDescription.CanFilterInput);
			yield return new ValueTuple<NCommandContext, bool>(this.menuExportToFile, flag5 && (isMacro || isST));
			IDrawingView drawingView = activeView as IDrawingView;
			yield return new ValueTuple<NCommandContext, bool>(this.menuCopy, drawingView != null && flag5 && drawingView.IsCanCopy);
			yield return new ValueTuple<NCommandContext, bool>(this.menuPaste, drawingView != null && flag5 && drawingView.IsCanPaste);
			IViewSimulation viewSimulation = activeView as IViewSimulation;
			bool isTimerSimulatorEnabled = viewSimulation != null && viewSimulation.IsTimerSimulatorEnabled;
			bool isSimulatorEnabled = viewSimulation != null && viewSimulation.IsSimulatorEnabled;
			// Start and Pause are exclusive on whether the timer simulator runs, while Stop is
			// offered in either case.
			yield return new ValueTuple<NCommandContext, bool>(this.menuStartSimulator, !isTimerSimulatorEnabled && flag && isSimulatorEnabled);
			yield return new ValueTuple<NCommandContext, bool>(this.menuPauseSimulator, isTimerSimulatorEnabled && flag && isSimulatorEnabled);
			yield return new ValueTuple<NCommandContext, bool>(this.menuStopSimulator, flag && isSimulatorEnabled);
			// A single step needs the timer stopped and no step already executing.
			yield return new ValueTuple<NCommandContext, bool>(this.menuStepSimulator, !isTimerSimulatorEnabled && !this._presenter.IsExecutingSimulatorStep && flag && isSimulatorEnabled);
			IHistoryService historyService = ((activeView != null) ? activeView.Document : null) != null ? activeView.Document.GetHistoryService() : null;
			yield return new ValueTuple<NCommandContext, bool>(this.menuUndo, (historyService != null && historyService.CanUndo()) && flag5);
			yield return new ValueTuple<NCommandContext, bool>(this.menuRedo, (historyService != null && historyService.CanRedo()) && flag5);
			yield break;
		}

		/// <summary>
		/// This is an async void handler, so only NotSupportedException is shown to the user here.
		/// Other exceptions are not caught in this method.
		/// </summary>
		private async void OnBeforeConfirmCommand(object sender, CommandContextEventArgs e)
		{
			// Disabled commands do nothing.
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

		private async Task CompileAsync(CancellationToken cancellationToken)
		{
			// The active drawing wins over the project document. With neither, or with no view
			// named by Resources.MainView, nothing is compiled.
			DrawingDocument document = this.GetActiveDocument<DrawingDocument>() ?? this.GetProjectDocument();
			Nevron.Diagram.WinForm.NView view = (document != null) ? document.Views.Cast<Nevron.Diagram.WinForm.NView>().FirstOrDefault((Nevron.Diagram.WinForm.NView item) => string.Equals(item.Name, Resources.MainView, StringComparison.InvariantCulture)) : null;
			if (view == null)
			{
				return;
			}
			var compiler = document.CreateCompiler((DrawingView)view, true);
			try
			{
				// What is typed in the open ST editors is what gets compiled.
				this._presenter.SaveStEditors();
				await this._presenter.RunCompilerWithCancellation(compiler, cancellationToken).WithAggregatedExceptions();
				// A cancelled run stops here, so it reports no warnings.
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}
				NStyleableElement[] array = ((WarningElementService)document.GetServiceOfType(typeof(WarningElementService))).GetHighlightedElements().ToArray<NStyleableElement>();
				if (array.Length != 0)
				{
					// Warned elements split into connectors and everything else. Grouping yields
					// at most two groups, and an absent group counts as zero below.
					List<IGrouping<bool, NStyleableElement>> groups = (from key in array
						group key by key is Connector).ToList<IGrouping<bool, NStyleableElement>>();
					IGrouping<bool, NStyleableElement> connectors = groups.FirstOrDefault((IGrouping<bool, NStyleableElement> item) => item.Key);
					IGrouping<bool, NStyleableElement> others = groups.FirstOrDefault((IGrouping<bool, NStyleableElement> item) => !item.Key);
					// For 3 highlighted connectors and 2 other elements the format gets 3 and 2.
					// With only non-connectors it gets 0 and their count.
					string message = string.Format(Resources.MustBeDelayLine, (connectors != null) ? connectors.Count() : 0, (others != null) ? others.Count() : 0);
					this.SetStatusMessage(new CompilerErrorData(message, ProgramErrorSeverityStatus.Warning)
					{
						Image = Resources.StatusAttention_16,
						Nodes = array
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
					case Exception other:
						this.SetStatusMessage(other.ToString(), ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
						break;
				}
			}
			catch (Exception ex2)
			{
				// Any other failure shows the full text of the innermost exception as an error
				// status.
				this.SetStatusMessage(ex2.GetBaseException().ToString(), ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
			}
		}
	}
}

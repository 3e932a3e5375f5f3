/*
 * Implements the main form's state handling with three singleton states: default editing,
 * deserializing and simulation. Each state overrides only the handlers it needs from
 * BaseMainFormState. In the default state, switching to simulation enables each drawing view's
 * simulator in turn and checks each failure. A critical failure runs the simulate state's switch,
 * which returns the form to editing. On success the default state shows the simulator time and
 * settings and hands the form to the simulate state. The simulate state undoes these steps and
 * hands the form back to the default state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Jalmenex.General;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Provides the default state of the main form.
	/// </summary>
	sealed class DefaultMainFormState : BaseMainFormState
	{
		/// <summary>
		/// The private constructor leaves this shared instance as the only one; the form switches
		/// between the Instance values.
		/// </summary>
		private static readonly BaseMainFormState _instance = new DefaultMainFormState();

		public static BaseMainFormState Instance
		{
			get { return _instance; }
		}

		private DefaultMainFormState()
		{}

		internal override void HandleUpdateProgram(Form1 form)
		{
			// In the default state a program update is only flagged through the form.
			form.SetNeedUpdateProgram();
		}

		/// <summary>
		/// async void, so the caller regains control at the first await, before the views have
		/// switched.
		/// </summary>
		internal override async void HandleSwitchModeSimulator(Form1 form)
		{
			#region Get properties on form
			var presenter = form.Presenter;
			var timeSimuPanel = form.PanelTimeSimulator;
			#endregion
			form.ResetStatusMessage();
			// Watch panel visibility is restored from configuration, where the simulate state
			// saved it. The mode toggle stays disabled until the finally block, which also runs on
			// early return.
			presenter.WatchPanelVisible = ConfigApplication.Instance.WatchPanelVisible;
			form.DockManager.ImageList = form.DockManagerImageList;
			form.SetSimulateModeEnabled(false);
			try
			{
			    // Documents are switched one at a time. A critical failure returns early. Other
			    // failures fall through, and the loop goes on to the next document.
			    foreach (var nDocument in form.DockManager.DocumentManager.Documents)
			    {
			        nDocument.ImageIndex = 0;
                    var view = (nDocument.Client as Jalmenex.ExternalInterfaces.IViewPanel)?.GetMainView();
			        var drawingView = view as DrawingView;
			        if (drawingView != null)
			        {
			            var isActiveDocument = nDocument == form.DockManager.DocumentManager.ActiveDocument;
			            try
                        {
                            await HandleDrawingViewSwitchSimulateMode(drawingView, form).WithAggregatedExceptions();
						}
						catch (AggregateException ex)
			            {
			                // Nested AggregateExceptions are flattened before the base inner
			                // exception is examined. A missing key file, or a CompilerException
			                // with ErrorClass None, shows its message in the form. Any other
			                // non-compiler exception shows its full text in a message box. All
			                // three count as critical. A CompilerException of another class is not
			                // handled here.
			                var baseInnerException = ex.Flatten().GetBaseInnerException();
			                if (baseInnerException != null)
			                {
							    var keyFileException = (baseInnerException as DomainLayer.KeyFileNotFoundException);
							    if (keyFileException != null)
			                    {
			                        form.SetErrorMessage(keyFileException.Message);
			                        HandleCriticalError(nDocument);
			                        return;
			                    }
			                    else
			                    {
			                        var compilerException = baseInnerException as CompilerException;
			                        if (compilerException != null)
			                        {
			                            if (compilerException.ErrorClass == Jalmenex.Compiling.ClassError.None)
			                            {
			                                form.SetErrorMessage(compilerException.Message);
			                                HandleCriticalError(nDocument);
			                                return;
			                            }
			                        }
			                        else
			                        {
			                            MessageBoxEx.Show(form, baseInnerException.ToString(), Brand.Current.AppTitle,
			                                MessageBoxButtons.OK,
			                                Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
			                            HandleCriticalError(nDocument);
			                            return;
			                        }
			                    }
			                }
			            }
			            // Only the active document inserts the time panel at status bar index 1.
			            // The panel shows days, hours, minutes, seconds and milliseconds. That
			            // document also puts the simulator settings in the grid.
			            if (isActiveDocument)
			            {
			                var simulatorService = drawingView.GetSimulatorService();
			                var currentTime = simulatorService.CurrentTime;
			                timeSimuPanel.Text = String.Format(System.Globalization.CultureInfo.InvariantCulture,
			                    ProgramRelayFBD.Properties.Resources.String202,
			                    currentTime.Days, currentTime.Hours,
			                    currentTime.Minutes, currentTime.Seconds, currentTime.Milliseconds);
			                form.statusBar.Panels.Insert(1, timeSimuPanel);

			                SelectProperty(form.propertyGrid,
			                    ProgramRelayFBD.Properties.Resources.String220, simulatorService.Settings);
			            }
			        }
			        else if (view != null) ((Control)view).Enabled = false;
			    }
            }
            finally
			{
                form.SetSimulateModeEnabled(true);
            }
			// Reached only when no critical error occurred.
			SetLibraryBrowserEnabled(false, form);
			form.ChangeState(SimulateMainFormState.Instance);
			return;

			// Warns the user, then runs the simulate state's switch. That switch turns off each
			// simulator that was already enabled, re-enables the library browser and puts the form
			// back in the default state. Finally the failing document is activated.
			void HandleCriticalError(Nevron.UI.WinForm.Controls.NUIDocument nDocument)
			{
				MessageBoxEx.Show(form, Properties.Resources.ShouldFixCriticalErrors, Brand.Current.AppTitle, MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
				var inst = SimulateMainFormState.Instance;
				inst.HandleSwitchModeSimulator(form);
				form.DockManager.DocumentManager.ActiveDocument = nDocument;
			}
		}

		/// <summary>
		/// Element titles are wrapped in the shared element-title format.
		/// </summary>
		internal override void HandleSelectProperty(PropertyGrid grid, string title, object obj)
		{
			SelectProperty(grid, GetElementPropertyGridTitle(title), obj);
		}

		private static async Task HandleDrawingViewSwitchSimulateMode(DrawingView view, Form1 form)
		{
            // Warning checks are stopped first, even for a view that is already simulating; such a
            // view is then skipped. Any compiling cancellation returned by
            // SetCompilingCancellation(null) is cancelled before enabling.
            if (view == null) return;
			view.Document.GetServiceOfType(typeof(DomainLayer.WarningElementService))?.Stop();
			var simulatorService = view.GetSimulatorService();

		    if (simulatorService.Enabled) return;

		    form.Presenter.SetCompilingCancellation(null)?.TryCancel();

			try
			{
				await view.EnableModeSimulatorAsync(form).WithAggregatedExceptions();
			}
			catch
			{
				// A view left out of simulation is skipped by the simulate state, so its warning
				// checks are restarted here.
				if (!simulatorService.Enabled)
					view.Document.GetServiceOfType(typeof(DomainLayer.WarningElementService))?.Start();
				throw;
			}
			// After a successful enable, the cycle time from the combo box is applied, with
			// messages shown through the form's message tool. Visualization is also turned off on
			// the duplicate view of the active document.
			form.Presenter.SetTimeCycle(form.comboCycleMs.ControlText, simulatorService, message => form.MessageTool.ShowMessage(Brand.Current.AppTitle, message, true, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation, null));
			view = form.GetDuplicateView(form.DockManager.DocumentManager.ActiveDocument);
			view?.EnableVisualizationTool(false);
		}
	}
}

namespace ProgramRelayFBD
{
	/// <summary>
	/// Provides the state of the main form for deserializing.
	/// </summary>
	sealed class DeserializingMainFormState : BaseMainFormState
	{
		private static readonly BaseMainFormState _instance = new DeserializingMainFormState();

		public static BaseMainFormState Instance
		{
			get { return _instance; }
		}

		private DeserializingMainFormState()
		{}

		/// <summary>
		/// Program updates are ignored while deserializing.
		/// </summary>
		internal override void HandleUpdateProgram(Form1 form)
		{}

		internal override void HandleSelectProperty(PropertyGrid grid, string title, object obj)
		{
			SelectProperty(grid, GetElementPropertyGridTitle(title), obj);
		}
	}
}

namespace ProgramRelayFBD
{
	/// <summary>
	/// Provides the state of the main form in simulation mode.
	/// </summary>
	sealed class SimulateMainFormState : BaseMainFormState
	{
		private static readonly BaseMainFormState _instance = new SimulateMainFormState();

		public static BaseMainFormState Instance
		{
			get { return _instance; }
		}

		private SimulateMainFormState()
		{}

		internal override void HandleSwitchModeSimulator(Form1 form)
		{
			#region Get properties on form
			var timeSimuPanel = form.PanelTimeSimulator;
			var presenter = form.Presenter;
			#endregion
			// The time panel is removed only if it was inserted, which the default state does only
			// for the active drawing view.
			if (form.statusBar.Panels.IndexOf(timeSimuPanel) >= 0)
				form.statusBar.Panels.Remove(timeSimuPanel);
			form.DockManager.ImageList = null;

            // Drawing views with an enabled simulator are switched back. Other main views are
            // re-enabled.
            foreach (var nDocument in form.DockManager.DocumentManager.Documents)
			{
				var view = (nDocument.Client as Jalmenex.ExternalInterfaces.IViewPanel)?.GetMainView();
			    var drawingView = view as DrawingView;
				if (drawingView != null)
				{
				    HandleDrawingViewSwitchSimulateMode(drawingView, form);

				    if (nDocument == form.DockManager.DocumentManager.ActiveDocument)
				    {
				        SelectProperty(form.propertyGrid,
				            ProgramRelayFBD.Properties.Resources.String210,
				            drawingView.GetDrawingDocument().Property);
				    }
				}
				else if (view != null) ((Control)view).Enabled = true;
			}
            form.SetNeedUpdateProgramImmediately();
			// Visibility is saved to configuration before the panel is hidden, so the next switch
			// into simulation restores it.
			ConfigApplication.Instance.WatchPanelVisible = presenter.WatchPanelVisible;
			presenter.WatchPanelVisible = false;
			SetLibraryBrowserEnabled(true, form);
			form.ChangeState(DefaultMainFormState.Instance);
		}

		private static void HandleDrawingViewSwitchSimulateMode(DrawingView view, Form1 form)
		{
			// A view is handled only when its simulator is enabled. Its warnings restart, its
			// simulator is disabled, and the duplicate view of the active document gets
			// visualization back.
			if ((view == null) || (!view.GetSimulatorService().Enabled)) return;
			{
				view.Document.GetServiceOfType(typeof(DomainLayer.WarningElementService))?.Start();
				view.DisableModeSimulator();
				view = form.GetDuplicateView(form.DockManager.DocumentManager.ActiveDocument);
				view?.EnableVisualizationTool(true);
			}
		}

		internal override void ResetState(Form1 form)
		{
			// A reset leaves simulation exactly as the toggle does, ending in the default state.
			HandleSwitchModeSimulator(form);
			return;
		}
	}
}

namespace ProgramRelayFBD
{
	/// <summary>
	/// Defines basic abilities of a state of the main form.
	/// </summary>
	public abstract class BaseMainFormState
	{
		/// <summary>
		/// The base handlers do nothing; each state overrides only what it uses.
		/// </summary>
		internal virtual void HandleUpdateProgram(Form1 form)
		{}

		internal virtual void HandleSwitchModeSimulator(Form1 form)
		{}

		internal virtual void HandleSelectProperty(PropertyGrid grid, string title, object obj)
		{}

		internal virtual void ResetState(Form1 form)
		{}

		/// <summary>
		/// Driver-method.
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="title"></param>
		/// <param name="obj"></param>
		protected static void SelectProperty(PropertyGrid grid, string title, object obj)
		{
			if (grid == null) { throw new ArgumentNullException("grid"); }
			// Returns early when both the object and the title already match, so the grid is not
			// reassigned or its splitter moved.
			if (Equals(obj, grid.SelectedObject) &&
				String.Equals(title, grid.Text, System.StringComparison.CurrentCulture))
			{ return; }
			grid.SelectedObject = obj;
			grid.Text = title;
			#region Change default position of the splitter caret
			// Uses reflection to reach the grid's non-public gridView field and calls
			// MoveSplitterTo with 150. If the field is not found, the splitter is left where it
			// is.
			var type = grid.GetType();
			var field = type.GetField("gridView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			if (field != null)
			{
				var gridView = field.GetValue(grid);
				gridView.GetType().
					InvokeMember
					("MoveSplitterTo",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.NonPublic |
						System.Reflection.BindingFlags.InvokeMethod,
						null, gridView, new object[] { 150 });
			}
			#endregion
		}

		protected void SetLibraryBrowserEnabled(bool enabled, Form1 form)
		{
			// Enables or disables the view of every library group band in the browser.
			foreach (var nLibraryGroup in form.libraryBrowser.Bands.Cast<Nevron.Diagram.WinForm.NLibraryGroup>())
			{
				nLibraryGroup.View.Enabled = enabled;
			}
		}

		/// <summary>
		/// Gets the string for property grid.
		/// </summary>
		/// <param name="title"></param>
		/// <returns></returns>
		internal string GetElementPropertyGridTitle(string title)
		{
			return String.Format(Jalmenex.ExternalInterfaces.Properties.Resources.String5, title);
		}
	}
}

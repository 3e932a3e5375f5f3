using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Views;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// The variables jobs of the main window, run on a new pr200.24.5 project of the window that
    /// the composition root makes, as Program.Main does.
    /// </summary>
    public class VariablesJobsTests
    {
        private static void RunOnNewProject(Func<Form1, IKernel, DrawingDocument, Task> job)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var kernel = new StandardKernel(new MainInjectModule(new[] { "-hide" })))
                    {
                        var form = kernel.Get<Form1>();
                        form.Shown += async (_, _) =>
                        {
                            try
                            {
                                var device = kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200.24.5").GetDeviceDescription();
                                Assert.True(await form.CreateNewProjectAsync(device));
                                await job(form, kernel, form.GetProjectDocument());
                            }
                            catch (Exception exception)
                            {
                                failure = exception;
                            }
                            finally
                            {
                                form.GetProjectDocument().IsModified = false;
                                form.Close();
                            }
                        };
                        Application.Run(form);
                    }
                }
                catch (Exception exception)
                {
                    failure ??= exception;
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the main window did not close");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// Runs the step on the first shown form of the type (a modal dialog the job opens) and
        /// closes it; what the step throws is thrown by the returned check.
        /// </summary>
        private static Action OnDialog<T>(Action<T> step, Func<T, bool> ready = null) where T : Form
        {
            Exception failure = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(item => item.Visible);
                if (dialog == null || ready?.Invoke(dialog) == false)
                {
                    return;
                }
                timer.Dispose();
                try
                {
                    step(dialog);
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
                dialog.Close();
            };
            timer.Start();
            return () =>
            {
                if (failure != null)
                {
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
            };
        }

        /// <summary>
        /// The dialog's page follows the presenter's current page through a binding to a
        /// BindingSource, whose item changes Mono's BindingSource does not hand on: it is read as
        /// .NET does once the page is chosen.
        /// </summary>
        private static bool ShowsItsPage(VariablesManagerForm dialog)
        {
            dialog.DataBindings[nameof(VariablesManagerForm.SelectedPage)].ReadValue();
            return dialog.SelectedPage != null;
        }

        [Fact]
        public void VariablesTable_AddsRenamesAndDeletesVariables()
        {
            RunOnNewProject((form, _, project) =>
            {
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var page = (VariablesPage)dialog.SelectedPage;
                    var add = page.VariablesCommands.First();
                    var grid = page.GetDataGrid();
                    add.PerformClick();
                    grid.Rows[grid.RowCount - 1].Cells["NameVariable"].Value = "Pump";
                    add.PerformClick();
                    var second = page.SelectedVariableDecorator.InfoVariable;
                    Assert.Contains(second, project.ManagerInfoVariables.GetVariables());
                    grid.ClearSelection();
                    grid.Rows[grid.RowCount - 1].Selected = true;
                    page.VariablesCommands.ElementAt(2).PerformClick();

                    Assert.DoesNotContain(second, project.ManagerInfoVariables.GetVariables());
                    Assert.Equal(new[] { "Pump" }, grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells["NameVariable"].Value));
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                Assert.Equal(new[] { "Pump" }, project.ManagerInfoVariables.GetVariables()
                    .Where(item => item.MetaType == VariableMetaType.Ram && !item.IsEmpty).Select(item => item.NameVariable));
                return Task.CompletedTask;
            });
        }
    }
}

using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The kernel that Main builds makes the main window; once shown it makes a new project for
        /// a device that ships with the program, shows its scheme, the device's library and the
        /// variables list, and closes.
        /// </summary>
        [Fact]
        public void TheMainWindowOfTheCompositionRootShowsANewProjectAndCloses()
        {
            Exception failure = null;
            Form1 form = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var kernel = new StandardKernel(new MainInjectModule(new[] { "-hide" })))
                    {
                        form = kernel.Get<Form1>();
                        form.Shown += async (_, _) =>
                        {
                            try
                            {
                                var device = kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200.24.5").GetDeviceDescription();

                                Assert.True(await form.CreateNewProjectAsync(device));

                                Assert.True(form.Visible);
                                Assert.Equal("pr200.24.5", form.GetProjectDocument().DeviceDescription.Dev);
                                Assert.NotEmpty(form.GetAllOpenDocuments());
                                Assert.NotEmpty(form.libraryBrowser.Bands.Cast<TabPage>());
                                Assert.NotEmpty(form.Presenter.VariablesPanelPresenter.View.VariablesView.Nodes.Cast<object>());
                            }
                            catch (Exception exception)
                            {
                                failure = exception;
                            }
                            finally
                            {
                                form.Close();
                            }
                        };
                        Application.Run(form);
                    }
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the main window did not close");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
            Assert.True(form.IsDisposed);
        }
    }
}

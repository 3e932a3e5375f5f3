using System.Linq;
using System.Windows.Forms;
using Ninject;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The kernel that Main builds makes the main window; once shown it makes a new project for
        /// a device that ships with the program, shows its scheme with the device's outputs in
        /// sight at the right, the device's library and the variables list, and closes.
        /// </summary>
        [Fact]
        public void TheMainWindowOfTheCompositionRootShowsANewProjectAndCloses()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form);

                Assert.True(form.Visible);
                Assert.Equal("pr200.24.5", form.GetProjectDocument().DeviceDescription.Dev);
                Assert.NotEmpty(form.GetAllOpenDocuments());
                var view = form.GetProjectDocument().GetMainView();
                Assert.All(form.GetProjectDocument().ActiveLayer.Nodes.OfType<BaseElementOutput>(), output => Assert.InRange(output.Bounds.Right, view.Viewport.Bounds.Width / 2, view.Viewport.Bounds.Right));
                Assert.NotEmpty(form.libraryBrowser.Bands.Cast<TabPage>());
                Assert.NotEmpty(form.Presenter.VariablesPanelPresenter.View.VariablesView.Nodes.Cast<object>());
            });
        }
    }
}

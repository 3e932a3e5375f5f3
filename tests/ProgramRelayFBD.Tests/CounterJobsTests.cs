/*
 * Runs the main window with a job that opens a new project, drops a CTU counter from the palette,
 * clicks it, and types a final value into its property grid row through the grid item's own
 * SetValue, using helpers from SchemeEditorJobsTests through the static using. No step may leave a
 * message in MainWindow.Messages, and the typed text must reach the counter as 25.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProgramRelayFBD.PresentationLayer;
using Xunit;
using static ProgramRelayFBD.Tests.SchemeEditorJobsTests;

namespace ProgramRelayFBD.Tests
{
    public class CounterJobsTests
    {
        /// <summary>
        /// A counter dropped from the library leaves the window usable; clicked, it shows its
        /// properties in the property grid, where its final value is typed in as the user does.
        /// </summary>
        [Fact]
        public void ACounterDroppedFromTheLibraryIsEditedInThePropertyGrid()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var counter = Assert.IsType<ElementCounterCTU>(PlaceFromPalette(form, view, "CTU", 300, 100));
                Assert.Empty(MainWindow.Messages);
                Assert.True(form.Enabled);

                var grid = Field<PropertyGrid>(form, "propertyGrid");
                Click(view, counter.Bounds.Center);
                Assert.Same(counter.Property, grid.SelectedObject);
                var root = grid.SelectedGridItem;
                while (root.Parent != null)
                    root = root.Parent;
                // Searches the rows under every category of the root for the one labelled with
                // resource String74; Single fails if there is none or more than one.
                var finalValue = root.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>())
                    .Single(item => item.Label == Properties.Resources.ResourceManager.GetString("String74"));
                var arguments = new object[] { "25", null };
                finalValue.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public).Invoke(finalValue, arguments);
                Assert.Null(arguments[1]);
                Assert.Equal(25f, System.Convert.ToSingle(counter.CounterProperty.FinalValue.Value));
                Assert.Empty(MainWindow.Messages);
            });
        }
    }
}

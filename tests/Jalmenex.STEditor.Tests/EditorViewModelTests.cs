/*
 * Exercises the editor view model's zoom, which is held as a scale factor and mirrored as percent
 * text. Commands step, clamp and reset the scale, and text typed into the percent field is parsed
 * back or ignored.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.Input;
using Jalmenex.STEditor.Infrastructure.Adapters;
using StParser;
using Xunit;

namespace Jalmenex.STEditor.Tests
{
    public class EditorViewModelTests
    {
        private static EditorViewModel Create() =>
            new EditorViewModel("unit", new RelayCommand(() => { }), Enumerable.Empty<ProgramError>(), new ICSharpCode.AvalonEdit.Document.TextDocument(string.Empty));

        [Fact]
        public void Zoom_StepsByTenPercentWithinTwentyAndFourHundred()
        {
            var viewModel = Create();

            // Starting from 100%, two zoom-ins give 120%, so each step is 0.1.
            viewModel.ZoomInCommand.Execute(null);
            viewModel.ZoomInCommand.Execute(null);
            Assert.Equal("120%", viewModel.ScaleText);

            viewModel.Scale = 3.95;
            // From 3.95, two steps of 0.1 would pass 4, yet the scale stops at exactly 4, shown as
            // 400%.
            viewModel.ZoomInCommand.Execute(null);
            viewModel.ZoomInCommand.Execute(null);
            Assert.Equal((4d, "400%"), (viewModel.Scale, viewModel.ScaleText));

            viewModel.Scale = 0.1;
            // Even from 0.1, which is below the range, zooming out lands on the 0.2 minimum.
            viewModel.ZoomOutCommand.Execute(null);
            Assert.Equal((0.2, "20%"), (viewModel.Scale, viewModel.ScaleText));

            viewModel.ZoomResetCommand.Execute(null);
            Assert.Equal((1d, "100%"), (viewModel.Scale, viewModel.ScaleText));
        }

        [Fact]
        public void ScaleText_TakesPercentsInRangeAndKeepsTheLastValidOtherwise()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The text is parsed under the invariant culture so the number format does not depend
            // on the machine; the previous culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var viewModel = Create();

                // A plain number without % is taken as a percentage.
                viewModel.ScaleText = "150";
                Assert.Equal((1.5, "150%"), (viewModel.Scale, viewModel.ScaleText));

                viewModel.ScaleText = "401%";
                // 401% is above the range and "wide" is not a number, so neither one changes the
                // scale or the text.
                viewModel.ScaleText = "wide";
                Assert.Equal((1.5, "150%"), (viewModel.Scale, viewModel.ScaleText));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}

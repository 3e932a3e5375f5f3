/*
 * Renders a SplitProgressBar into a bitmap and measures how far the progress colour reaches from
 * the left edge. The tests use this to check that Value fills its percentage of the width. They
 * also check that marquee settings are refused while the marquee runs, and that switching the
 * marquee style off leaves no band.
 */
using System;
using System.Drawing;
using Jalmenex.ControlLibrary;
using Xunit;

namespace Jalmenex.ControlLibrary.Tests
{
    public class SplitProgressBarTests
    {
        /// <summary>
        /// A white background and a red progress colour keep the two colours apart for the pixel
        /// scan. A width of 200 pixels makes each percent exactly two pixels.
        /// </summary>
        private static SplitProgressBar Bar() => new SplitProgressBar
        {
            Size = new Size(200, 8),
            BackgroundColor = Color.White,
            ProgressColor = Color.Red
        };

        private static int FilledWidth(SplitProgressBar bar)
        {
            using (var bitmap = new Bitmap(bar.Width, bar.Height))
            {
                bar.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bar.Size));
                var width = 0;
                // Scans row 4, the middle of the 8-pixel bar, from x = 0 until the first pixel
                // that is not red. The count is the filled width, which is 0 when the first pixel
                // is already not red.
                while (width < bitmap.Width && bitmap.GetPixel(width, 4).ToArgb() == Color.Red.ToArgb())
                {
                    width++;
                }
                return width;
            }
        }

        [Fact]
        public void Value_FillsItsShareOfTheWidth_AndFollowsChanges()
        {
            using (var bar = Bar())
            {
                bar.Properties.Value = 30;
                // 30 percent of 200 pixels gives 60. Setting 75 on the same bar must then render
                // 150.
                Assert.Equal(60, FilledWidth(bar));

                bar.Properties.Value = 75;
                Assert.Equal(150, FilledWidth(bar));
            }
        }

        [Fact]
        public void MarqueeSettings_WhileTheMarqueeRuns_AreRefused()
        {
            using (var bar = Bar())
            {
                bar.IsMarqueeStyle = true;
                bar.StartMarquee();

                // While the marquee runs, setting MarqueePercent throws InvalidOperationException.
                // After StopMarquee the same value is accepted and kept.
                Assert.Throws<InvalidOperationException>(() => bar.MarqueePercent = 50);

                bar.StopMarquee();
                bar.MarqueePercent = 50;
                Assert.Equal(50, bar.MarqueePercent);
            }
        }

        [Fact]
        public void MarqueeTurnedOff_LeavesNoBand()
        {
            using (var bar = Bar())
            {
                bar.IsMarqueeStyle = true;
                bar.StartMarquee();

                bar.IsMarqueeStyle = false;
                // Switching the style off while a marquee was started must leave no red at the
                // left edge.
                Assert.Equal(0, FilledWidth(bar));
            }
        }
    }
}

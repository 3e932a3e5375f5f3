/*
 * Image column that drives the loading animation for its gif cells. It clones the animated loading
 * image once and registers it with ImageAnimator. A 150 ms Windows Forms timer then repaints every
 * row listed in the shared dictionary and posts a frame advance to the synchronization context
 * captured at construction. Nothing happens on a tick while the dictionary is empty. Dispose stops
 * the timer and animation and disposes the image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class DataGridViewGifColumn : DataGridViewImageColumn
    {
        private readonly SynchronizationContext _synchContext;
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        private readonly Image _loadingGif;
        private readonly Dictionary<int, DataGridViewGifCell> _animatedCells;
        /// <summary>
        /// An empty handler is enough, because ImageAnimator.Animate needs one but frames are
        /// advanced from the timer tick.
        /// </summary>
        private readonly EventHandler _onFrameChanged = (sender, args) => { };

        public Image LoadingGif => _loadingGif;

        public Dictionary<int, DataGridViewGifCell> AnimatedCells => _animatedCells;

        public DataGridViewGifColumn()
        {
            _synchContext = SynchronizationContext.Current;
            // Cloning gives the column a bitmap of its own, which Dispose below can dispose.
            _loadingGif = (Resources.UpdateAnimation_16.Clone() as Bitmap)!;
            ImageAnimator.Animate(_loadingGif, _onFrameChanged);

            _animatedCells = new Dictionary<int, DataGridViewGifCell>();
            CellTemplate = new DataGridViewGifCell();
            _timer.Interval = 150;
            _timer.Tick += TimerOnTick;
            _timer.Start();
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            if (!_animatedCells.Any())
            {
                return;
            }
            var grid = DataGridView;
            try
            {
                // Keys are copied to an array first, so the loop does not enumerate the live
                // dictionary.
                foreach (var key in _animatedCells.Keys.ToArray())
                {
                    grid.InvalidateCell(Index, key);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // InvalidateCell throws ArgumentOutOfRangeException for a listed row past the end
                // of the grid. Then the selection and all registrations are cleared, and cells
                // that are still loading register again on their next paint.
                DataGridView.ClearSelection();
                _animatedCells.Clear();
            }
            // The frame advance is posted to the context captured at construction instead of being
            // run inline in the tick.
            _synchContext.Post(param => ImageAnimator.UpdateFrames(_loadingGif), null);
        }

        protected override void Dispose(bool disposing)
        {
            _animatedCells.Clear();
            if (_timer.Enabled) { _timer.Stop(); }
            _timer.Dispose();
            ImageAnimator.StopAnimate(_loadingGif, _onFrameChanged);
            _loadingGif.Dispose();
            base.Dispose(disposing);
        }
    }
}

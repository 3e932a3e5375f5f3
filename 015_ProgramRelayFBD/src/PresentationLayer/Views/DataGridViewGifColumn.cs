/*
 * Image column that animates a loading image in the rows listed in AnimatedCells, which callers
 * fill and which is keyed by row index. A 150 ms Windows Forms timer repaints those cells and
 * posts an ImageAnimator frame advance to the synchronization context captured at construction.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    internal sealed class DataGridViewGifColumn : DataGridViewImageColumn
    {
        private readonly SynchronizationContext _synchContext;
        private readonly System.Windows.Forms.Timer _timer;
        private readonly Image _loadingGif;
        private readonly System.Collections.Generic.Dictionary<int, DataGridViewGifCell> _animatedCells;

        public Image LoadingGif
        {
            get
            {
                return _loadingGif;
            }
        }

        public System.Collections.Generic.Dictionary<int, DataGridViewGifCell> AnimatedCells
        {
            get
            {
                return _animatedCells;
            }
        }

        public DataGridViewGifColumn()
        {
            // Captured here, so the column must be created on the UI thread for the posted frame
            // updates to run there.
            _synchContext = SynchronizationContext.Current;
            // The clone gives the column its own bitmap, so animating and disposing it leave the
            // shared resource image untouched.
            _loadingGif = Resources.UpdateAnimation_16.Clone() as Bitmap;
            ImageAnimator.Animate(_loadingGif, OnFrameChanged);
            _animatedCells = new System.Collections.Generic.Dictionary<int, DataGridViewGifCell>();
            CellTemplate = new DataGridViewGifCell();
            _timer = new System.Windows.Forms.Timer
            {
                Interval = 150
            };
            _timer.Tick += TimerOnTick;
            _timer.Start();
        }

        /// <summary>
        /// ImageAnimator.Animate requires this handler; repainting is driven by the timer instead.
        /// </summary>
        private void OnFrameChanged(object sender, System.EventArgs args)
        {
        }

        private void TimerOnTick(object sender, System.EventArgs eventArgs)
        {
            if (!_animatedCells.Any())
                return;

            var dataGridView = DataGridView;
            try
            {
                // Iterates over a copy of the keys. If a stored row index no longer exists,
                // ArgumentOutOfRangeException is raised, and the handler clears the selection and
                // drops every animation entry.
                foreach (var rowIndex in _animatedCells.Keys.ToArray())
                    dataGridView.InvalidateCell(Index, rowIndex);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                DataGridView.ClearSelection();
                _animatedCells.Clear();
            }
            _synchContext.Post(param => ImageAnimator.UpdateFrames(_loadingGif), null);
        }

        /// <summary>
        /// Stops the timer and the animation before disposing the bitmap they use.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _animatedCells.Clear();
            if (_timer.Enabled)
                _timer.Stop();

            _timer.Dispose();
            ImageAnimator.StopAnimate(_loadingGif, OnFrameChanged);
            if (_loadingGif != null)
                _loadingGif.Dispose();
            base.Dispose(disposing);
        }
    }
}

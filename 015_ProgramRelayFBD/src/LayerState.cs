/*
 * Keeps per-layer runtime data (an order map, a timer and a group) in an NLayer's Tag and reads it
 * back. Because the state is stored on the layer itself, SetState must run before GetState, and
 * the lock covers only the Tag read and write. A LayerState that is disposed frees only its timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nevron.Diagram;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal class LayerState : System.IDisposable
    {
        private static object lockObject = new object();

        private Dictionary<ShapeOrderExecution, int> mapOrder;
        private Timer timer;
        private bool disposed;
        private GroupOrder group;

        public GroupOrder Group
        {
            get { return group; }
        }

        public Timer Timer
        {
            get { return timer; }
        }

        public Dictionary<ShapeOrderExecution, int> MapOrderExecution
        {
            get { return mapOrder; }
        }

        private LayerState(Dictionary<ShapeOrderExecution, int> mapOrder, Timer timer, GroupOrder group)
        {
            this.mapOrder = mapOrder;
            this.timer = timer;
            this.group = group;
        }

        /// <summary>
        /// Replaces whatever the layer's Tag held with a new state object; the previous Tag is not
        /// disposed here.
        /// </summary>
        internal static void SetState(NLayer layer, Dictionary<ShapeOrderExecution, int> mapOrder, Timer timer, GroupOrder group)
        {
            lock (lockObject)
            {
                layer.Tag = new LayerState(mapOrder, timer, group);
            }
        }

        /// <summary>
        /// Throws ArgumentException when the Tag is empty or holds another type, so callers never
        /// receive null.
        /// </summary>
        internal static LayerState GetState(NLayer layer)
        {
            LayerState state;
            lock (lockObject)
            {
                state = layer.Tag as LayerState;
            }
            if (state == null)
                throw new ArgumentException(Resources.LayerStateNotFound);

            return state;
        }

        /// <summary>
        /// The disposed flag makes repeated Dispose calls free the timer once; without a finalizer,
        /// disposing is true on every call path shown.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                    timer.Dispose();
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class WaitCursor : IDisposable
    {
        private Control form;
        /// <summary>
        /// Shared across instances so nested uses restore the cursor only once, when the outermost
        /// one is disposed.
        /// </summary>
        private static bool isCreated;
        private bool created;

        public WaitCursor(Control form)
        {
            // Every instance sets the busy cursor, but only the first one remembers the control.
            form.Cursor = Cursors.WaitCursor;
            if (isCreated)
            {
                return;
            }
            isCreated = true;
            created = true;
            this.form = form;
        }

        public void Dispose()
        {
            if (created)
            {
                form.Cursor = Cursors.Default;
                isCreated = false;
            }
            GC.SuppressFinalize(this);
        }
    }
}

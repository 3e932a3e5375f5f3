/*
 * Shows a busy cursor over one control or the whole application until Dispose restores it; a
 * static flag lets only the first live control-scoped instance do the restoring.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class WaitCursor : IDisposable
    {
        private Control form;
        private static bool isCreated;
        private bool created;
        private readonly bool overApplication;

        /// <summary>
        /// Shows the busy cursor over every window of the program until it is disposed.
        /// </summary>
        public WaitCursor()
        {
            Application.UseWaitCursor = true;
            overApplication = true;
        }

        public WaitCursor(Control form)
        {
            // When another instance is already live, this one records nothing, so its Dispose
            // leaves the cursor for the outer instance to reset.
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
            if (overApplication)
            {
                Application.UseWaitCursor = false;
            }
            GC.SuppressFinalize(this);
        }
    }
}

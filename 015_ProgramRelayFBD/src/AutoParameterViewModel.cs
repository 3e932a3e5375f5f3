/*
 * Wraps a TextBox-backed parameter from ParameterViewModel so that leaving the box with a value
 * that fails Validate() cancels the focus change; Dispose unhooks that Validating handler.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ProgramRelayFBD
{
    internal sealed class AutoParameterViewModel: ParameterViewModel, IDisposable
    {
        bool disposed;

        public AutoParameterViewModel(TextBox editBox, String description, Object value, Object minValue, Object maxValue)
            : base (editBox, description, value, minValue, maxValue)
        {
            editBox.Validating += editBox_Validating;
        }

        /// <summary>
        /// Overload with no bounds: passes null for both the minimum and the maximum.
        /// </summary>
        public AutoParameterViewModel(TextBox editBox, String description, Object value)
            : this(editBox, description, value, null, null)
        { }

        void editBox_Validating(object sender, CancelEventArgs e)
        {
            if (!Validate())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops, so the handler is removed only once.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                editBox.Validating -= editBox_Validating;
                this.disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

using System.ComponentModel;
using System.Windows.Forms;

namespace Jalmenex.General
{
    /// <summary>
    /// Components container of a view that, when disposed, first removes the data bindings of the
    /// view and its child controls, so that no binding reads a source that is already gone.
    /// </summary>
    public sealed class ContainerThatFirstClearBindings : Container
    {
        private readonly Control _owner;

        public ContainerThatFirstClearBindings(Control owner)
        {
            _owner = owner;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _owner != null)
                ClearBindings(_owner);

            base.Dispose(disposing);
        }

        private static void ClearBindings(Control control)
        {
            control.DataBindings.Clear();
            foreach (Control child in control.Controls)
            {
                ClearBindings(child);
            }
        }
    }
}

// Stands in for WPF's ElementHost (WindowsFormsIntegration): a WinForms control that holds a WPF
// element as its child, in the panel that hosts the WPF content. Without a renderer the content is
// not drawn; the control shows the type of the element it holds.
using System.Drawing;
using WpfPanel = System.Windows.Controls.Panel;

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        private readonly HostPanel _hostContainer = new HostPanel();
        private UIElement _child;

        public WpfPanel HostContainer => _hostContainer;

        public UIElement Child
        {
            get => _child;
            set
            {
                _child = value;
                _hostContainer.Children.Clear();
                if (value != null)
                {
                    _hostContainer.Children.Add(value);
                }

                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_child != null)
            {
                TextRenderer.DrawText(e.Graphics, _child.GetType().Name, Font, ClientRectangle, SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        private sealed class HostPanel : WpfPanel
        {
        }
    }
}

// Stands in for AxAcroPDFLib.AxAcroPDF, the PDF ActiveX control (its interop is not served by a
// registry). A PDF viewer is a renderer and is not rebuilt: this plain control holds the file it
// is given and draws the file's name.
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        private string _src;

        public AxAcroPDF()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The file shown, as given to <see cref="LoadFile"/>.
        /// </summary>
        public string src => _src;

        /// <summary>
        /// The saved state of the ActiveX control; the stand-in has none of its own.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public bool LoadFile(string fileName)
        {
            _src = fileName;
            Invalidate();
            return File.Exists(fileName);
        }

        public void setShowToolbar(bool on)
        {
        }

        public void setShowScrollbars(bool on)
        {
        }

        public void setPageMode(string pageMode)
        {
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!string.IsNullOrEmpty(_src))
            {
                TextRenderer.DrawText(e.Graphics, Path.GetFileName(_src), Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}

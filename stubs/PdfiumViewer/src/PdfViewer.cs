// Stands in for PdfiumViewer's PdfViewer and PdfRenderer (PdfiumViewer is not served by the
// registry). The viewer is a plain control around its renderer, and the renderer draws the name
// of the document's file: no page is rendered, so no link is ever clicked.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PdfiumViewer
{
    public enum PdfViewerZoomMode
    {
        FitWidth,
        FitHeight,
        FitBest
    }

    public class PdfViewer : UserControl
    {
        public PdfViewer()
        {
            Renderer = new PdfRenderer { Dock = DockStyle.Fill };
            Controls.Add(Renderer);
        }

        public PdfRenderer Renderer { get; }

        public PdfDocument Document
        {
            get => Renderer.Document;
            set => Renderer.Document = value;
        }

        public PdfViewerZoomMode ZoomMode { get; set; }

        public bool ShowToolbar { get; set; }

        public bool ShowBookmarks { get; set; }
    }

    public class PdfRenderer : Control
    {
        private PdfDocument _document;

        public PdfRenderer()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public event EventHandler<LinkClickEventArgs> LinkClick;

        public PdfDocument Document
        {
            get => _document;
            set
            {
                _document = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_document != null)
            {
                TextRenderer.DrawText(e.Graphics, Path.GetFileName(_document.FileName), Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }

    public sealed class LinkClickEventArgs : System.ComponentModel.HandledEventArgs
    {
        public LinkClickEventArgs(PdfPageLink link)
        {
            Link = link;
        }

        public PdfPageLink Link { get; }
    }

    public sealed class PdfPageLink
    {
        public PdfPageLink(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }
}

/*
 * WinForms control that embeds a PDF viewer set to fit-height, without toolbar or bookmarks, and
 * holds at most one loaded PdfDocument. LoadFromFile disposes any current document and shows the
 * new one, Unload disposes it and forgets the path, and PrintDoc sends it to a printer the user
 * picks in a print dialog. Link clicks in the rendered pages come to OnLinkClick. Only absolute
 * http, https or mailto links there are opened through the shell; every other link that carries a
 * URI is swallowed.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Windows.Forms;
using PdfiumViewer;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public class PdfViewerWrapper : UserControl
    {
        private readonly PdfViewer _viewer;
        /// <summary>
        /// Owned by this control and disposed when replaced or unloaded; _viewer only displays it.
        /// </summary>
        private PdfDocument _document;
        private string _currentFilePath;

        public PdfViewerWrapper()
        {
            _viewer = new PdfViewer
                      {
                              ZoomMode = PdfViewerZoomMode.FitHeight,
                              Dock = DockStyle.Fill,
                              ShowToolbar = false,
                              ShowBookmarks = false
                      };

            _viewer.Renderer.LinkClick += OnLinkClick;

            Controls.Add(_viewer);
        }

        /// <summary>
        /// Path given to the last LoadFromFile that completed; null before any load and after
        /// Unload.
        /// </summary>
        public string FileName => _currentFilePath;

        public void LoadFromFile(string filePath)
        {
            // The previous document is disposed before loading; if loading fails the viewer is
            // left empty.
            _document?.Dispose();
            _document = null;
            // The viewer is detached before the load, so it never keeps showing the document that
            // has just been disposed.
            _viewer.Document = null;
            _document = PdfDocument.Load(filePath);
            _viewer.Document = _document;
            // Set only after Load and the viewer assignment succeed, so a throwing load leaves the
            // previous value.
            _currentFilePath = filePath;
        }

        public void PrintDoc()
        {
            // With nothing loaded, no dialog is shown.
            if (_document is null)
                return;

            // The print document and dialog are both disposed when the method returns, printed or
            // not.
            using var printDocument = _document.CreatePrintDocument();

            // Lets the user choose a page range or the selection, and uses the extended dialog.
            using var printDialog = new PrintDialog
                                    {
                                            AllowSomePages = true,
                                            AllowSelection = true,
                                            UseEXDialog = true,
                                            Document = printDocument
                                    };

            // Cancelling or closing the dialog prints nothing.
            if (printDialog.ShowDialog() != DialogResult.OK)
                return;

            // Applies the printer, range and copies picked in the dialog before printing.
            printDocument.PrinterSettings = printDialog.PrinterSettings;
            printDocument.Print();
        }

        public void Unload()
        {
            // With nothing loaded, this only resets fields that are already null.
            _document?.Dispose();
            _document = null;
            _viewer.Document = null;
            _currentFilePath = null;
        }

        private static void OnLinkClick(object sender, LinkClickEventArgs e)
        {
            // Links with no URI are left unhandled, so the viewer's own handling still runs for
            // them.
            if (string.IsNullOrEmpty(e.Link.Uri))
                return;

            // From here on, any link with a URI counts as handled even if it is rejected below, so
            // the viewer never follows it itself.
            e.Handled = true;

            // Relative URIs and other schemes are dropped silently; for example a file: URI
            // returns here.
            if (!Uri.TryCreate(e.Link.Uri, UriKind.Absolute, out var uri) || !IsWebOrMailLink(uri))
                return;

            try
            {
                var psi = new ProcessStartInfo
                          {
                                  FileName = uri.AbsoluteUri,
                                  UseShellExecute = true
                          };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                // A failed start is rethrown as InvalidOperationException with the same message
                // and the original as inner exception.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        private static bool IsWebOrMailLink(Uri uri)
        {
            // Uri.Scheme is lower-case, so a link written as HTTPS still matches.
            return uri.Scheme == Uri.UriSchemeHttp
                   || uri.Scheme == Uri.UriSchemeHttps
                   || uri.Scheme == Uri.UriSchemeMailto;
        }
    }
}

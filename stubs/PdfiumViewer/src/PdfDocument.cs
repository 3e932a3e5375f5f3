// Stands in for PdfiumViewer.PdfDocument (PdfiumViewer is not served by the registry). A PDF
// renderer is not rebuilt: the document holds its open file, and printing it prints the file's
// name.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

namespace PdfiumViewer
{
    public sealed class PdfDocument : IDisposable
    {
        private readonly Stream _stream;

        private PdfDocument(string fileName, Stream stream)
        {
            FileName = fileName;
            _stream = stream;
        }

        internal string FileName { get; }

        public static PdfDocument Load(string path)
        {
            return new PdfDocument(path, File.OpenRead(path));
        }

        public PrintDocument CreatePrintDocument()
        {
            var printDocument = new PrintDocument { DocumentName = Path.GetFileName(FileName) };
            printDocument.PrintPage += (sender, e) =>
                e.Graphics.DrawString(printDocument.DocumentName, SystemFonts.DefaultFont, Brushes.Black, e.MarginBounds);
            return printDocument;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}

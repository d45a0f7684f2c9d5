// Compile-only stand-in for PdfiumViewer (not served here): the members MileLix's PDF viewer control calls.
// It keeps the document it is given and renders nothing.
using System.Drawing.Printing;
using System.IO;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private readonly byte[] _content;

        private PdfDocument(byte[] content) { _content = content; }

        public static PdfDocument Load(string path) => new(File.ReadAllBytes(path));

        public static PdfDocument Load(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new PdfDocument(ms.ToArray());
        }

        public void Save(string path) => File.WriteAllBytes(path, _content);

        /// <summary>
        /// The print document made here has no page handler, so printing sends none of the PDF;
        /// PdfiumViewer's prints its pages.
        /// </summary>
        public PrintDocument CreatePrintDocument() => new();

        public void Dispose() { }
    }

    public class PdfViewer : Control
    {
        public PdfDocument Document { get; set; }
        public double Zoom { get; private set; } = 1;
        public void ZoomIn() => Zoom *= 1.2;
        public void ZoomOut() => Zoom /= 1.2;
        public bool Save() => false;

        public bool SaveAs(string path)
        {
            if (Document == null) return false;
            Document.Save(path);
            return true;
        }

        public void Print() => Document?.CreatePrintDocument().Print();
    }
}

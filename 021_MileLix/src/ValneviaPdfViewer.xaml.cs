/*
 * Hosts the pdfViewer element as a WPF user control and passes open, zoom, save and print requests
 * on to it. Both OpenPDF overloads dispose any loaded document before loading the new one, so the
 * control holds one open PdfDocument at a time.
 */
using System;
using System.IO;
using PdfiumViewer;
using System.Windows.Controls;

namespace MileLix
{
    /// <summary>
    /// Interaction logic for ValneviaPdfViewer.xaml
    /// </summary>
    public partial class ValneviaPdfViewer : UserControl
    {
        public ValneviaPdfViewer()
        {
            this.InitializeComponent();
        }

        public void OpenPDF(string fileName)
        {
            // The null-conditional call skips disposal on the first open, when no document has
            // been assigned.
            pdfViewer.Document?.Dispose();
            pdfViewer.Document = PdfDocument.Load(fileName);
        }

        public void OpenPDF(Stream stream)
        {
            DeleteDocument();
            pdfViewer.Document = PdfDocument.Load(stream);
        }

        public void DeleteDocument()
        {
            pdfViewer.Document?.Dispose();
        }

        public void Print()
        {
            // Builds a print document from the loaded PDF and prints it here, whereas PerformPrint
            // leaves printing to the viewer.
            pdfViewer.Document.CreatePrintDocument().Print();
        }

        public void PerformZoomIn()
        {
            this.pdfViewer.ZoomIn();
        }

        public void PerformZoomOut()
        {
            this.pdfViewer.ZoomOut();
        }

        public bool PerformSave()
        {
            // Returns the viewer's success flag unchanged.
            return this.pdfViewer.Save();
        }

        public bool PerformSaveAs(String path)
        {
            return this.pdfViewer.SaveAs(path);
        }

        public void PerformPrint()
        {
            this.pdfViewer.Print();
        }
    }
}

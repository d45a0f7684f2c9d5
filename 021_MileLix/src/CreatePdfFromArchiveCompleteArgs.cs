/*
 * Event data that hands a handler a list of PDF report streams, stored as given and exposed
 * read-only.
 */
using System;

using System.Collections.Generic;

using System.IO;






namespace MileLix

{
    public class CreatePdfFromArchiveCompleteArgs : EventArgs

    {

        public CreatePdfFromArchiveCompleteArgs(List<Stream> pdfReports)

        {

            PdfReports = pdfReports;

        }



        public List<Stream> PdfReports { get; }

    }

}

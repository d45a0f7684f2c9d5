/*
 * Lays out a one-page-wide landscape spirometry report: a table of measured parameter values per
 * trial, with patient details and two chart images repeated on every page. The constructor picks
 * the trials and the trial Ids to mark. CreatePdf first draws the table, which may append pages
 * and move gfx and tf to the newest page. It then visits every page to draw the header, footer and
 * charts, so "page X of N" uses the final page count. All drawing goes through the shared gfx and
 * tf fields inherited from ReportSpiro, so they must point at the page being drawn.
 */
using BradeRio;
using RenteVel;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
namespace MileLix
{
    internal class ReportSpiroFvcCronology : ReportSpiro
    {       
        /// <summary>
        /// Trials shown as table columns, in session order; at most ten whose BestOrder is not
        /// 3000, plus possibly one appended trial whose BestOrder is 2000.
        /// </summary>
        List<TrialSpiro> trials;
        /// <summary>
        /// Ids of the session trials whose BestOrder is 3000; a trial column whose Id is in this
        /// list gets a "V" in the first table row.
        /// </summary>
        List<int> checkedTrialsIds = new List<int>();
        /// <summary>
        /// One table row is printed per code, in array order.
        /// </summary>
        ParameterCode[] parameterCodes;
        public ReportSpiroFvcCronology(PaperSize paperSize, SessionSpiro session, ParameterCode[] parameterCodes) : base(paperSize, PdfSharp.PageOrientation.Landscape)
        {
            // Take(10) caps the ordinary trial columns, so with the appended trial the table has
            // at most 11 trial columns.
            trials = session.Trials.Cast<TrialSpiro>().Where(t => t.BestOrder != 3000).Take(10).ToList();
            // The appended trial always ends up last, which is what DrawTableParameters checks to
            // decide whether the final column is treated differently.
            if (!trials.Any(t => t.BestOrder == 2000))
            {
                TrialSpiro? bestTrial = session.Trials.Cast<TrialSpiro>().FirstOrDefault(t => t.BestOrder == 2000);

                if (bestTrial != null)
                {
                    trials.Add(bestTrial);
                }
            }
            this.parameterCodes = parameterCodes;
            checkedTrialsIds = session.Trials.Cast<TrialSpiro>().Where(t => t.BestOrder == 3000).Select(t => t.Id).ToList();
        }
        

        protected override Stream CreatePdfDocument(double yOffsetConclusion, int pageConclusion)
        {
            gfx.Dispose();
            // Rebinds drawing to the first page before finalizing, since earlier drawing may have
            // left gfx on a later page.
            gfx = XGraphics.FromPdfPage(pages[0]);
            tf = new XTextFormatter(gfx);

            return FinalizePdfDocument(yOffsetConclusion, pageConclusion, NumPages);
        }

        protected void PrintHeader()
        {
            bool hasSubHeader = SubHeader1 is not null || SubHeader2 is not null || SubHeader3 is not null;
            // True only when there is no logo and no sub-header, which lets the patient block
            // start higher (1.5 cm instead of 4.5 cm).
            bool hasBothLogoAndWorkSpace = CompanyLogo is null && !hasSubHeader;

            RenderCompanyLogoAndHeaders(1, 0.5);

            double offset = hasBothLogoAndWorkSpace ? 1.5 : 4.5;
            double offsetStep = 0.5;

            PutText(strings.PatientData, 1, offset, 9.3, 0.4, fontHeader10, alignLeft);
            DrawLineHorizontal(1, offset + 0.45, 9.3);
            offset += offsetStep;

            PutText(strings.PatientID + " ", 1, offset, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientCode, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);
            offsetStep = 0.4;

            offset += offsetStep;
            PutText(strings.Surname + " ", 1, offset, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientLastName, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.Name + " ", 1, offset, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientName, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.DateOfBirth + " ", 1, offset, 3, 0.3, fontSmall9, alignLeft);
            PutText(PatientDateOfBirth, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.EthnicGroup + " ", 1, offset, 2.5, 0.3, fontSmall9, alignLeft);
            var ethnicGroup = ShowPatientEthnicity ? PatientEthnicGroup : "- - - ";
            PutText(ethnicGroup, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.Smoke + " ", 1, offset, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientSmoke, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.Worklist + " ", 1, offset, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientGroup, 3.8, offset, 3, 0.3, fontSmall9, alignLeft);

            // Resets to the same top as the left column, so the right column of details (x 6.7 cm)
            // lines up with the left one (x 1 cm).
            offset = hasBothLogoAndWorkSpace ? 1.5 : 4.5;


            PutText(strings.Age + " ", 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientAge, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);
            offsetStep = 0.5;

            offset += offsetStep;
            PutText(strings.Gender + " ", 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientGender, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);
            offsetStep = 0.4;

            offset += offsetStep;
            PutText(strings.Height, 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientHeight, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.Weight, 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientWeight, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.BMI + " ", 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientBMI, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText(strings.PackYear + " ", 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientPackYear, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);

            offset += offsetStep;
            PutText("Company ", 6.7, offset, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(Company, 8.5, offset, 1.8, 0.3, fontSmall9, alignLeft);
        }

        private void PrintFooter(int currentPage)
        {
            // Valnevia footer logo
            using Bitmap bitmap = new Bitmap(RenteVel.Properties.Resources.ValneviaLogo);
            using Stream stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);

            // Footer items are placed relative to the bottom edge of the first page; every page
            // shares that page's size and orientation.
            drawImage(stream, 1, pages[0].Height.Centimeter - 1.45, 2.208, 0.401);
            PutText(strings.PrintedBy + " " + SoftwareName + " " + SoftwareVersion, 3.4, pages[0].Height.Centimeter - 1.26, 6, 0.5, fontExtraSmall7, alignLeft);
            // Page numbers are 1-based; with 3 pages, page index 0 prints as page 1 of 3.
            PutText(string.Format(strings.PageOfPages, currentPage + 1, pages.Count), 11.1, PageHeightCm - 1.26, 9, 0.5, fontExtraSmall7, alignRight);
            DrawLineHorizontal(1, pages[0].Height.Centimeter - 0.95, 19.1);
        }

        public override Stream CreatePdf()
        {
            gfx.Dispose();
            gfx = XGraphics.FromPdfPage(pages[0]);
            tf = new XTextFormatter(gfx);

            // Must run before the page loop because it can add pages, and the loop's header,
            // footer and page count depend on the final pages list.
            DrawTableParameters();

            //=========================================================================================================
            //Print Footer and Header
            NumPages = pages.Count;
            for (int page = 0; page < pages.Count; page++)
            {
                PdfPage pdfPage = pages[page];
                gfx.Dispose();
                // Each page needs its own XGraphics; the previous one is disposed first so only
                // one is open at a time.
                gfx = XGraphics.FromPdfPage(pdfPage);
                tf = new XTextFormatter(gfx);
                PrintHeader();
                PrintFooter(page);

                // Both charts sit side by side at the top right, from 1 cm to 13 cm down, which is
                // why the table starts at 13.5 cm.
                drawImage(ChartFlowVolume, 10.9, 1, 10, 12);
                drawImage(ChartVolumeTime, 20, 1, 10, 12);
            }

            MemoryStream stream = new MemoryStream();
            Document.Save(stream);
            return stream;
        }

        void DrawTableParameters()
        {
            // Column widths in cm: 2 for the label, 1.5 for the unit, then 1.5 per trial. With 4
            // trials the total is 2 + 1.5 + 4 × 1.5 = 9.5 cm, so rows span x 1 to 10.5 cm.
            List<double> colWidth = new List<double>();
            colWidth.Add(2);
            colWidth.Add(1.5);
            for (int k = 0; k < trials.Count; k++)
            {
                colWidth.Add(1.5);
            }
            var startHeight = 13.5f;
            float height = startHeight;

            // When the last trial has BestOrder 2000, check is 1 and SkipLast(check) leaves that
            // column out of the header rows. Its header cells are filled separately: blank, "DELTA
            // (%)", then blanks.
            int check = trials.Last().BestOrder == 2000 ? 1 : 0;

            PutText("Forced vital capacity", 1, 13.5, 10, 0.1, fontExtraSmall7, alignLeft);

            List<string> values = new List<string>();
            values.Add("");
            values.Add("");
            foreach (var trial in trials.SkipLast(check))
            {
                if (checkedTrialsIds.Contains(trial.Id))
                {
                    values.Add("V");
                }
                else
                {
                    values.Add("");
                }
            }

            // Pads the row so values always has one entry per column, as PutTableRow indexes
            // colWidth by value position.
            if (check != 0)
            {
                values.Add("");
            }

            height += 0.5f;
            // 4.5 cm is the table's left edge (1) plus the label and unit widths (2 + 1.5), so
            // this is where the first trial column starts.
            double offsetX = 4.5;
            int i = 0;
            foreach (var trial in trials.SkipLast(check))
            {
                // Only the first CurvesColors.Count trials get a colour swatch; later columns are
                // skipped but offsetX still advances.
                if (i < CurvesColors.Count)
                {
                    var size = 0.3;
                    var size2 = 0.3;
                    // Centres the 0.3 cm box in its column: (1.5 / 2) − (0.3 / 2) = 0.6, so the
                    // first box is drawn at x 5.1 cm.
                    var padding = colWidth[i + 2] / 2 - size / 2;
                    var x = offsetX + padding;
                    Drawbox(x, height + 0.1, size, size2, CurvesColors[i], true);
                }
                offsetX += colWidth[i + 2];
                i++;
            }
            // The swatches and this row share the same height, so the "V" marks and colour boxes
            // fall in the same row.
            PutTableRow(values, colWidth, 1, height);

            values = new List<string>();
            values.Add("DATE");
            values.Add("");
            foreach (var trial in trials.SkipLast(check))
            {
                values.Add(trial.DateAndTime.Date.ToString("d"));
            }
            if (check != 0)
            {
                values.Add("DELTA (%)");
            }
            height += 0.5f;
            PutTableRow(values, colWidth, 1, height);


            values = new List<string>();
            values.Add("TIME");
            values.Add("");
            foreach (var trial in trials.SkipLast(check))
            {
                values.Add(trial.DateAndTime.ToShortTimeString());
            }
            if (check != 0)
            {
                values.Add("");
            }
            height += 0.5f;
            PutTableRow(values, colWidth, 1, height);

            values = new List<string>();
            values.Add("PHASE");
            values.Add("");
            foreach (var item in trials.SkipLast(check))
            {
                values.Add("-");
            }
            if (check != 0)
            {
                values.Add("");
            }
            height += 0.5f;
            PutTableRow(values, colWidth, 1, height);

            for (int cont = 0; cont < parameterCodes.Length; cont++)
            {
                ParameterCode pc = parameterCodes[cont];

                // Built with value 0 only to read the parameter's name and unit; the shown numbers
                // come from each trial.
                Parameter currentParamIfPresent = new ParameterSpiro(pc, 0);

                values = new List<string>();
                values.Add(currentParamIfPresent.Name);
                values.Add(currentParamIfPresent.MeasureUnit.ToCustomString());
                // Unlike the header rows, this loop includes the last trial even when check is 1,
                // so its measured value fills the "DELTA (%)" column.
                foreach (var trial in trials)
                {
                    var value = trial.GetParamaterMeasuredValue(pc, currentParamIfPresent.MeasureUnit);
                    // A measured value of exactly 0 is printed as "-".
                    values.Add(value == 0 ? "-" : value.ToString());
                }
                height += 0.5f;
                PutTableRow(values, colWidth, 1, height);
                // After a row passes 3 cm above the page bottom, a new page is started, but only
                // if another parameter remains. The header rows are not repeated there, and
                // parameter rows resume at 14 cm after the next 0.5 cm step.
                if (height > PageHeightCm - 3d && cont < parameterCodes.Length - 1)
                {
                    PdfSharp.Pdf.PdfPage p = Document.AddPage();
                    p.Orientation = pageOrientation;
                    pages.Add(p);
                    height = startHeight;

                    gfx.Dispose();
                    // Later rows are drawn on the new page; CreatePdf later rebinds gfx for each
                    // page anyway.
                    gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(pages[pages.Count - 1]);
                    tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);
                }
            }            
        }

        void PutTableRow(List<string> values, List<double> colWidth, double xOffset, double yOffset)
        {
            double offsetMargin = 0.1;
            var xOffsetInc = xOffset;

            XParagraphAlignment align = XParagraphAlignment.Right;
            XFont font = fontExtraSmall7;

            for (int h = 0; h < values.Count; h++)
            {
                // The label and unit columns are left-aligned; all trial columns are right-aligned
                // so numbers line up.
                if (h < 2)
                {
                    align = XParagraphAlignment.Left;
                }
                else
                {
                    align = XParagraphAlignment.Right;
                }

                font = fontExtraSmall7;
                // Text is inset 0.1 cm on both sides of its cell and 0.1 cm below the row's top.
                PutText(values[h], xOffsetInc + offsetMargin, yOffset + 0.1, colWidth[h] - offsetMargin * 2, 0.5, font, align);
                xOffsetInc += colWidth[h];
            }

            // The bottom rule spans the summed column widths; there is no top rule, so each row
            // relies on the rule of the row above.
            DrawLineHorizontal(1, yOffset + 0.5, xOffsetInc - xOffset);

            double localXOffset = xOffset;
            // A vertical rule is drawn at the right edge of every column, one row (0.5 cm) high;
            // no rule is drawn at the table's left edge.
            foreach (var col in colWidth)
            {
                localXOffset += col;
                DrawLineVertical(localXOffset, yOffset, 0.5);
            }
        }
    }
}

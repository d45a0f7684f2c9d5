/*
 * Lays out the patient part of a PDF report on top of the base Report class: page headers, the
 * logo and sub-headers, a patient details box, the conclusion box (with a test conditions box
 * beside it for oxy reports) and the signature blocks. CreatePdfDocument drives the work. It draws
 * the logo and patient data on the first page, then moves drawing to the conclusion page and hands
 * the text to FormatMedicalReportAndTestConditons. That method relies on GetReportFormatted,
 * FindFontSize and FindRemainingText to keep the text at 9 pt and carry any overflow onto a new
 * page. All drawing goes through the shared gfx and tf fields, which are rebuilt whenever the
 * target page changes. Positions are in centimetres, and 28.3465 converts centimetres to points.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Linq;
using System.Linq.Expressions;

using BradeRio;


namespace MileLix
{
    /// <summary>
    /// Abstract patient report that adds page creation, text fitting and splitting, and signature
    /// layout to Report; subclasses supply the vertical offset and the page where the conclusion
    /// starts.
    /// </summary>
    abstract class ReportPatient : Report
    {
        /// <summary>
        /// Result of fitting one text into a box: the part that fits on the current page and any
        /// remainder that must go on a following page, each with its height in centimetres.
        /// </summary>
        public struct ReportFormatted
        {
            public double FirstPartHeight;
            public double SecondPartHeight;
            public string FirstPartText;
            public string SecondPartText;
            /// <summary>
            /// Comes from FindRemainingText: the number of wrapped lines it counted plus every
            /// newline in the whole text, not just in the first part;
            /// FormatMedicalReportAndTestConditons uses it to pad the box height.
            /// </summary>
            public int FirstPartLinesCount;
        }
        /// <summary>
        /// When false, DisplayPatientData prints dashes in place of PatientEthnicGroup.
        /// </summary>
        public bool ShowPatientEthnicity { get; set; } = true;
        /// <summary>
        /// A call with only a paper size binds to this overload, because C# prefers the candidate
        /// without optional parameters; both constructors give portrait unless an orientation is
        /// passed.
        /// </summary>
        public ReportPatient(PaperSize paperSize): base(paperSize, PageOrientation.Portrait) { }
        public ReportPatient(PaperSize paperSize, PageOrientation pageOrientation = PageOrientation.Portrait) : base(paperSize, pageOrientation) { }

        public string CompanyInfo { get; set; }
        public Stream CompanyLogo { get; set; }
        public Stream DoctorSignatureStream { get; set; }
        public Stream TechnicianSignatureStream { get; set; }
        public string PatientCode { get; set; }
        public string PatientLastName { get; set; }
        public string PatientName { get; set; }
        public string PatientDateOfBirth { get; set; }
        public string PatientEthnicGroup { get; set; }
        public string PatientSmoke { get; set; }
        public string PatientPackYear { get; set; }
        public string Company { get; set; }
        public string PatientGroup { get; set; }
        public string PatientWorkLists { get; set; }
        public string PatientAge { get; set; }
        public string PatientGender { get; set; }
        public string PatientHeight { get; set; }
        public string PatientWeight { get; set; }
        public string PatientBMI { get; set; }
        public string MedicalReport { get; set; }
        public string TestConditions { get; set; }
        public string Signature { get; set; }
        public string StudyID { get; set; }
        public bool IsOxyReport { get; set; }
        public PrintType ReportPrintType { get; set; }
        public string TechnicianComment { get; set; }
        public string Technician { get; set; }
        /// <summary>
        /// Passed unchanged to FinalizePdfDocument at the end of CreatePdfDocument; nothing in this
        /// class assigns it.
        /// </summary>
        public int NumPages;

        /// <summary>
        /// Appends a page and points gfx and tf at it, so every later PutText or Draw call lands on
        /// the new page; tf must be rebuilt because it is bound to the graphics object. Normal
        /// paper becomes Letter and any other size becomes A4, and each page repeats the header,
        /// the patient line and a rule at 1.45 cm.
        /// </summary>
        protected void AddPage()
        {
            PdfPage page = Document.AddPage();
            page.Size = paperSize == PaperSize.Letter ? PageSize.Letter : PageSize.A4;
            pages.Add(page);
            gfx.Dispose();
            gfx = XGraphics.FromPdfPage(page);
            tf = new XTextFormatter(gfx);

            PutText(Header, 1.0, 1.0, 9.0, 0.5, fontHeader10, alignLeft);
            PutText(RenteVel.strings.Patient + ": " + PatientCode + " " + PatientLastName + " " + PatientName + " (" + PatientDateOfBirth + ")", 10.0, 1.1, 10.1, 0.5, fontExtraSmall7, alignRight);

            DrawLineHorizontal(1.0, 1.45, 19.1);
        }

        /// <summary>
        /// Rows are 0.4 cm apart, with grey labels at x=10.8 and values at x=14.0. The first row
        /// sits at 1.9 cm (0.8 + 1.1). The box keeps a fixed height of 3.25 cm whatever rows are
        /// shown.
        /// </summary>
        protected virtual void DisplayPatientData()
        {
            double yTmp = 0.8;
            double secondColWidth = 9.0;
            double secondColStart = 14.0;
            DrawboxRadius(10.3, 1.75, 10.25, 3.25, 15);

            yTmp += 1.1;
            PutText(RenteVel.strings.PatientID + " ", 10.8, yTmp, 2.5, 0.3, fontNormalGray10, alignLeft);
            PutText(PatientCode, secondColStart, yTmp, secondColWidth, 0.3, fontNormal10, alignLeft);

            yTmp += 0.4;
            PutText(RenteVel.strings.Surname + " ", 10.8, yTmp, 2.5, 0.3, fontNormalGray10, alignLeft);
            PutText(PatientLastName, secondColStart, yTmp, secondColWidth, 0.3, fontNormal10, alignLeft);

            yTmp += 0.4;
            PutText(RenteVel.strings.Name + " ", 10.8, yTmp, 2.5, 0.3, fontNormalGray10, alignLeft);
            PutText(PatientName, secondColStart, yTmp, secondColWidth, 0.3, fontNormal10, alignLeft);

            // The company and worklist rows appear only when their text is non-empty and push the
            // later rows down. With both present, the summary line lands at 3.9 and the birth-date
            // line at 4.3; with neither, they land at 3.1 and 3.5.
            yTmp += 0.4;
            if (!string.IsNullOrEmpty(Company))
            {
                PutText(RenteVel.strings.Company, 10.8, yTmp, secondColWidth, 0.3, fontNormalGray10, alignLeft);
                PutText(Company, secondColStart, yTmp, secondColWidth, 0.3, fontNormal10, alignLeft);
                yTmp += 0.4;
            }

            if (!string.IsNullOrEmpty(PatientWorkLists))
            {
                PutText(RenteVel.strings.Worklist, 10.8, yTmp, secondColWidth, 0.3, fontNormalGray10, alignLeft);
                PutText(PatientWorkLists, secondColStart, yTmp, secondColWidth, 0.3, fontNormal10, alignLeft);
                yTmp += 0.4;
            }
            string etnico = ShowPatientEthnicity ? PatientEthnicGroup : "- - - ";

            string patientInfoLine = $"{PatientGender} | {PatientHeight} | {PatientWeight} | {RenteVel.strings.BMI}: {PatientBMI} | {etnico} ";

            PutText(patientInfoLine, 10.8, yTmp, secondColWidth, 0.3, fontSmall9, alignLeft);

            yTmp += 0.4;
            patientInfoLine = $"{PatientDateOfBirth} ({PatientAge} {RenteVel.strings.Years})";
            // A non-null StudyID adds its segment even when empty; smoking status and pack-years
            // are always appended, even when blank.
            if (StudyID != null)
            {
                patientInfoLine += " | " + RenteVel.strings.StudyNumber + ": " + StudyID;
            }
            patientInfoLine += $" | {PatientSmoke} | {RenteVel.strings.PackYear}: {PatientPackYear}";
            PutText(patientInfoLine, 10.8, yTmp, 10, 0.3, fontSmall9, alignLeft);
        }

        /// <summary>
        /// Draws the first-page header area, then the conclusion on page pageConclusion (counted
        /// from 1) at the given offset, then the signatures, and passes the final position and page
        /// to FinalizePdfDocument. Both arguments are updated locally as page breaks happen.
        /// </summary>
        protected virtual Stream CreatePdfDocument(double yOffsetConclusion, int pageConclusion)
        {
            // Height reserved for the whole conclusion block; it is used only for the page-break
            // test below, not for drawing.
            double GetConclusionRectangleHeight()
            {
                if (IsOxyReport)
                {
                    return paperSize == PaperSize.Letter ? 2.75 : 4.5;
                }
                switch (ReportPrintType)
                {
                    case PrintType.ECGOxy:
                    case PrintType.ULCARDStudy:
                    case PrintType.USGAortaStudy:
                        return paperSize == PaperSize.Letter ? 2.75 : 4.25;
                    default:
                        return 4.5;
                }
            }

            // Starting text height handed to GetReportFormatted, which raises it by whole
            // centimetres until the text fits at 9 pt.
            double GetConclusionTextFieldleHeight()
            {
                if (IsOxyReport)
                {
                    return paperSize == PaperSize.Letter ? 2.0 : 3.75;
                }
                switch (ReportPrintType)
                {
                    case PrintType.ECGOxy:
                    case PrintType.ULCARDStudy:
                    case PrintType.USGAortaStudy:
                        return paperSize == PaperSize.Letter ? 2.0 : 3.5;
                    default:
                        return 3.75;
                }
            }

            // The patient data and logo always go on the first page, whichever page the conclusion
            // will use.
            gfx.Dispose();
            gfx = XGraphics.FromPdfPage(pages[0]);
            tf = new XTextFormatter(gfx);
            double positionLogo_XPos = 0.5;
            double positionLogo_YPos = 1.6;
            RenderCompanyLogoAndHeaders(positionLogo_XPos, positionLogo_YPos);

            DisplayPatientData();
            gfx.Dispose();
            // Moves drawing to the conclusion page; pageConclusion is counted from 1, while pages
            // is indexed from 0.
            gfx = XGraphics.FromPdfPage(pages[pageConclusion - 1]);
            tf = new XTextFormatter(gfx);

            yOffsetConclusion = AdaptedOffset(yOffsetConclusion);

            // Non-oxy reports move the conclusion to a fresh page when the reserved block would
            // pass PageHeightCm - 2. With the default type, an offset of 24 becomes 24.25 after
            // AdaptedOffset, and 24.25 + 4.5 = 28.75, so a new page is added whenever the limit is
            // at or below 28.75. Oxy reports never take this branch.
            double limitToAddPage = PageHeightCm - 2;
            if ((yOffsetConclusion + GetConclusionRectangleHeight() >= limitToAddPage) && !IsOxyReport)
            {
                AddPage();
                PutText(RenteVel.strings.TrialDate + " " + DateTime, 10.0, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                pageConclusion++;
                yOffsetConclusion = 3.25;
            }

            // Vertical order relative to the adapted offset y: box top at y-0.25, heading at
            // y-0.15, rule at y+0.3 and text at y+0.45. For y=10 these are 9.75, 9.85, 10.3 and
            // 10.45.
            double yRectanglePosition = yOffsetConclusion - 0.25;
            yOffsetConclusion = yOffsetConclusion - 0.15;
            PutText(RenteVel.strings.ConclusionMedicalReport, 0.7, yOffsetConclusion, 6.0, 0.3, fontHeaderBlue10, alignLeft);

            if (IsOxyReport)
            {
                PutText(RenteVel.strings3.TestConditions, 14.2, yOffsetConclusion, 4.0, 0.3, fontHeaderBlue10, alignLeft);
            }
            yOffsetConclusion = yOffsetConclusion + 0.45;
            DrawLineHorizontal(0.7, yOffsetConclusion, 2.5);
            if (IsOxyReport)
            {
                DrawLineHorizontal(14.2, yOffsetConclusion, 4.0);
            }
            yOffsetConclusion = yOffsetConclusion + 0.15;

            // Oxy reports narrow the conclusion to leave room for the test conditions box at x=14.
            double widthConclusion = IsOxyReport ? 11.75 : 19.0;
            double heightConclusion = GetConclusionTextFieldleHeight();
            FormatMedicalReportAndTestConditons(widthConclusion, heightConclusion, ref yOffsetConclusion, yRectanglePosition, ref pageConclusion);

            // Checks whether there is still room for the signatures below the text; if not, they
            // start at 2 cm on a new page. For AbdominalAortaStudy the page counter advances by 2.
            double limitToAddPage2 = PageHeightCm - 2.5;
            if (yOffsetConclusion > limitToAddPage2)
            {
                AddPage();
                pageConclusion += ReportPrintType == PrintType.AbdominalAortaStudy ? 2 : 1;
                yOffsetConclusion = 2;
            }
            
            // The doctor block is at x=1 and the technician block at x=7, both on the same
            // baseline 0.45 cm below the text.
            yOffsetConclusion = yOffsetConclusion + 0.45;
            DrawSignatureBlock(RenteVel.strings3.ReportedBy, Signature, DoctorSignatureStream, 1.0, yOffsetConclusion);
            DrawSignatureBlock(RenteVel.strings3.PerformedBy, Technician, TechnicianSignatureStream, 7.0, yOffsetConclusion);
            return FinalizePdfDocument(yOffsetConclusion, pageConclusion, NumPages);
        }

        private void DrawSignatureBlock(string title, string name, Stream signatureStream, double x, double yBase)
        {
            PutText(title, x, yBase - 0.75, 10.0, 0.5, fontHeaderBlue10, alignLeft);
            PutText(name, x, yBase - 0.3, 10.0, 0.5, fontSmall9, alignLeft);

            if (signatureStream != null)
            {
                DrawImageKeepingRatio(signatureStream, x, yBase + 0.1, 4.0, 1.15);
            }
            else
            {
                PutText(RenteVel.strings3.SignatureLine, x, yBase + 0.75, 10.3, 0.5, fontSmall9, alignLeft);
            }
        }

        /// <summary>
        /// With no logo but some sub-headers, the company info text takes the logo's place and the
        /// headers get a 9 cm width starting at x=1. Otherwise the logo is drawn and any headers
        /// sit 4.65 cm to its right with a 5 cm width.
        /// </summary>
        internal void RenderCompanyLogoAndHeaders(double xStartPos, double yStartPos)
        {
            bool hasLogo = CompanyLogo != null && CompanyLogo.Length > 0;
            bool hasHeaders = SubHeader1 != null || SubHeader2 != null || SubHeader3 != null;

            if (!hasLogo && hasHeaders)
            {
                PutText(CompanyInfo, xStartPos, 2.0, 4.55, 3, fontCompany14, alignLeft);
                RenderHeaders(1.0, yStartPos + 0.3, 9);
                return;
            }

            double imgHeight = 3.5;
            // A stretched logo is 9.5 cm wide on its own but is narrowed to 4.55 cm when headers
            // are present, so it ends before the headers' column at x+4.65.
            double imgWidth = LogoStretch ? 9.5 : 3.7;
            drawImage(CompanyLogo, xStartPos, yStartPos, LogoStretch && hasHeaders ? 4.55 : imgWidth, imgHeight);

            if (hasHeaders)
            {
                RenderHeaders(xStartPos + 4.65, yStartPos + 0.3, 5);
            }
        }

        /// <summary>
        /// Each sub-header has a fixed 1 cm row, so a missing header leaves its row blank instead
        /// of moving the others up; only the first passes true as the last argument.
        /// </summary>
        private void RenderHeaders(double textX, double textY, double maxWidth)
        {
            if (SubHeader1 != null)
                PutHeaderText(SubHeader1, textX, textY, maxWidth, 1, fontHeader10, alignLeft, true);
            if (SubHeader2 != null)
                PutHeaderText(SubHeader2, textX, textY + 1.0, maxWidth, 1, fontHeader10, alignLeft, false);
            if (SubHeader3 != null)
                PutHeaderText(SubHeader3, textX, textY + 2.0, maxWidth, 1, fontHeader10, alignLeft, false);
        }

        /// <summary>
        /// Fits the conclusion (and, for oxy reports, the test conditions in a 5.5 cm column) into
        /// boxes of one shared height so they line up. Any overflow goes onto a new page under
        /// "(suite)" headings. yOffsetConclusion ends below the last box drawn, and pageConclusion
        /// counts any page added here.
        /// </summary>
        protected void FormatMedicalReportAndTestConditons(double widthConclusion, double heightConclusion, ref double yOffsetConclusion, double rectPosY, ref int pageConclusion)
        {
            var medicalReportFormatted = GetReportFormatted(MedicalReport, widthConclusion, heightConclusion, 1.0, yOffsetConclusion - 0.1);
            ReportFormatted? testConditionsFormatted = null;
            if (IsOxyReport)
                testConditionsFormatted = GetReportFormatted(TestConditions, 5.5, heightConclusion, 1.0, yOffsetConclusion - 0.1);

            // The taller and longer of the two texts sets the box size, so the shorter one gets
            // blank space at the bottom.
            int maxLines = Math.Max(medicalReportFormatted.FirstPartLinesCount, testConditionsFormatted?.FirstPartLinesCount ?? 0);
            double maxHeight = Math.Max(medicalReportFormatted.FirstPartHeight, testConditionsFormatted?.FirstPartHeight ?? 0);

            // Pads the box by line count, because the fitted height alone can leave the last lines
            // outside the border. On A4, 11 lines add 1.2 cm and 8 lines add 0.4 cm. On Letter, 5
            // lines add 0.65 cm and 6 or more add 1.2 cm. Up to 7 lines on A4 and up to 3 on
            // Letter get no padding.
            if (paperSize != PaperSize.Letter)
            {
                if (maxLines > 7)
                {
                    if (maxLines < 10)
                        maxHeight += 0.4;
                    else if (maxLines == 10)
                        maxHeight += 0.75;
                    else if (maxLines == 11 || maxLines == 12)
                        maxHeight += 1.2;
                    else if (maxLines >= 13)
                        maxHeight += 1.50;
                }
            }
            else
            {
                if (maxLines > 3)
                {
                    if (maxLines == 4)
                        maxHeight += 0.4;
                    else if (maxLines == 5)
                        maxHeight += 0.65;
                    else
                        maxHeight += 1.2;
                }
            }

            DrawboxRadius(0.5, rectPosY, IsOxyReport ? 13.25 : 20, maxHeight, 15);
            PutText(medicalReportFormatted.FirstPartText, 0.7, yOffsetConclusion, widthConclusion, maxHeight, fontSmall9, alignLeft);

            if (IsOxyReport)
            {
                DrawboxRadius(14.0, rectPosY, 6.5, maxHeight, 15);
                PutText(testConditionsFormatted?.FirstPartText, 14.5, yOffsetConclusion, 6.0, maxHeight, fontSmall9, alignLeft);
            }

            // Moves the offset to 0.25 cm above the padded box bottom, which is where
            // CreatePdfDocument places its next check.
            yOffsetConclusion += (maxHeight - 0.25);
            // GetReportFormatted returns "" when nothing overflows and turns a null remainder into
            // "", so a non-empty value here means text really carried over.
            bool hasExtraText = IsOxyReport
                ? medicalReportFormatted.SecondPartText != "" || testConditionsFormatted?.SecondPartText != ""
                : medicalReportFormatted.SecondPartText != "";

            if (hasExtraText)
            {                
                // On the continuation page, the heading is at y=2, its rule at 2.45, the text at
                // 2.5 and the box from 1.9, sized to the taller remainder plus 0.75 cm. The offset
                // then moves past that box.
                AddPage();
                pageConclusion += ReportPrintType == PrintType.AbdominalAortaStudy ? 2 : 1;
                yOffsetConclusion = 2;
                double maxHeightSecondPart = Math.Max(medicalReportFormatted.SecondPartHeight, testConditionsFormatted?.SecondPartHeight ?? 0);
                PutText(RenteVel.strings.ConclusionMedicalReport + " (suite)", 0.7, yOffsetConclusion, 6.0, 0.3, fontHeaderBlue10, alignLeft);
                PutText(medicalReportFormatted.SecondPartText, 1.0, yOffsetConclusion + 0.5, widthConclusion, maxHeightSecondPart, fontSmall9, alignLeft);
                DrawboxRadius(0.5, yOffsetConclusion - 0.1, IsOxyReport ? 13.25 : 20, maxHeightSecondPart + 0.75, 15);
                DrawLineHorizontal(1.0, yOffsetConclusion + 0.45, 6.0); 

                if (IsOxyReport)
                {
                    PutText(RenteVel.strings3.TestConditions + " (suite)", 14.5, yOffsetConclusion, 4.0, 0.3, fontHeaderBlue10, alignLeft);
                    PutText(testConditionsFormatted?.SecondPartText ?? "", 14.5, yOffsetConclusion + 0.5, 6.0, maxHeightSecondPart, fontSmall9, alignLeft);
                    DrawboxRadius(14.0, yOffsetConclusion - 0.1, 6.5, maxHeightSecondPart + 0.75, 15);
                    DrawLineHorizontal(14.5, yOffsetConclusion + 0.45, 4.0);
                }

                yOffsetConclusion += (maxHeightSecondPart + 0.75);
            }
        }



        /// <summary>
        /// Keeps the text at 9 pt by raising the height 1 cm at a time until FindFontSize no longer
        /// needs to shrink the font. If the box would then end below PageHeightCm - 2.5, it splits
        /// the text. For example, with a limit of 27.2, y=23 and a grown height of 6, the first
        /// part gets 4.2 cm, the second 1.8 cm, and FindRemainingText picks what fits in 4.2 cm.
        /// </summary>
        protected ReportFormatted GetReportFormatted(string text, double maxWidthInCm, double maxHeightInCm, double xPosition, double yPosition)
        {
            double firstPartHeight=0;
            double secondPartHeight = 0;
            double pageMaxHeightInCm = PageHeightCm - 2.5;
            string secondPartText = "";
            var dic_media_report = FindFontSize(text, maxWidthInCm, maxHeightInCm, fontSmall9);
            var size = (float)dic_media_report["FontSizeToUse"];
            while (size < 9)
            {
                maxHeightInCm += 1;
                dic_media_report = FindFontSize(text, maxWidthInCm, maxHeightInCm, fontSmall9);
                size = (float)dic_media_report["FontSizeToUse"];
            }
            string firstPartText = (string)dic_media_report["TextFormatted"];

            if (maxHeightInCm + yPosition > pageMaxHeightInCm)
            {
                firstPartHeight = pageMaxHeightInCm - yPosition;
                secondPartHeight = maxHeightInCm - firstPartHeight;
                var result = FindRemainingText(text, maxWidthInCm, firstPartHeight, fontSmall9, 9);
                // Trimming removes the space left at the split point; a null remainder becomes ""
                // in the returned struct.
                firstPartText = string.IsNullOrEmpty(result.firstPart) ? result.firstPart : result.firstPart.Trim();
                secondPartText = string.IsNullOrEmpty(result.remaining) ? result.remaining : result.remaining.Trim();

                return new ReportFormatted() { FirstPartHeight = firstPartHeight, SecondPartHeight = secondPartHeight, FirstPartText = firstPartText, SecondPartText = secondPartText ?? "", FirstPartLinesCount=result.remainingLinesCount };
            }

            // Without a split, the whole text and the grown height go in the first part, and the
            // second part is empty with height 0.
            return new ReportFormatted() { FirstPartHeight = maxHeightInCm, SecondPartHeight = secondPartHeight, FirstPartText = firstPartText, SecondPartText = secondPartText, FirstPartLinesCount=FindRemainingText(text, maxWidthInCm, maxHeightInCm, fontSmall9, 9).remainingLinesCount };
        }


        /// <summary>
        /// Greedy word wrap that measures each candidate line with gfx. Before each word it checks
        /// whether the lines so far, plus newlines inside them, exceed the height in points. If so,
        /// it drops the font by 0.1 pt and repeats the whole pass. It returns "TextFormatted" (the
        /// lines joined by spaces, so wrap points are not kept) and "FontSizeToUse" as a boxed
        /// float.
        /// </summary>
        protected Dictionary<string, object> FindFontSize(string text, double maxWidthCm, double maxHeightCm, XFont font)
        {
            bool fit = false;

            float fontSize = (float)font.Size;
            // Collapses blank-line pairs into one newline, so a paragraph gap costs one extra line
            // in the height count.
            text = text.Replace("\r\n\r\n", "\n");
            int numOccurrences = CountOccurrences(text, "\n");

            Dictionary<string, object> global_dic = new Dictionary<string, object>();
            while (!fit)
            {
                List<string> _lines = new List<string>();

                string[] words = text.Split(' ');

                StringBuilder currentLine = new StringBuilder();
                XFont actualFont = new XFont(font.FontFamily.Name, fontSize, font.Style);

                
                double lineHeight = actualFont.GetHeight();
                bool force = true;
                foreach (string word in words)
                {
                    gfx.MeasureString(word, actualFont);
                    XSize lineSize = gfx.MeasureString(currentLine.ToString() + " " + word, actualFont);
                    int numOccurrencesInLines = CountOccurrences(string.Join(" ", _lines).ToString(), "\n");

                    if (((_lines.Count + numOccurrencesInLines) * lineHeight > maxHeightCm * 28.3465))
                    {
                        fontSize -= 0.1f;
                        force = false;                        
                        break;
                    }
                    if (currentLine.Length == 0)
                    {
                        currentLine.Append(word);
                    }
                    else if (lineSize.Width <= maxWidthCm * 28.3465)
                    {
                        currentLine.Append(" ");
                        currentLine.Append(word);
                    }
                    else
                    {
                        _lines.Add(currentLine.ToString());
                        currentLine.Clear();
                        currentLine.Append(word);
                    }
                }

                if (currentLine.Length > 0)
                {
                    _lines.Add(currentLine.ToString());
                }

                // force stays true only when a full pass finished without overflowing, which is
                // when the size is accepted.
                if (force || fontSize <= 1)
                {
                    fit = true;
                    global_dic["TextFormatted"] = string.Join(" ", _lines);
                    global_dic["FontSizeToUse"] = fontSize;
                }
            }
            return global_dic;
        }

        /// <summary>
        /// Wraps at the fixed size actualSize in a single pass, because both branches below set
        /// fit. When the lines overflow the height, the lines gathered so far form the first part
        /// and the text after them is the remainder. When everything fits, the first part is the
        /// whole text and the remainder is null.
        /// </summary>
        protected (string firstPart, string remaining, int remainingLinesCount) FindRemainingText(string text, double maxWidthCm, double maxHeightCm, XFont font, double actualSize)
        {
            bool fit = false;

            string firstPart = null;
            string remaining = null;


            float fontSize = (float)actualSize;
            text = text.Replace("\r\n\r\n", "\n");
            int numOccurrences = CountOccurrences(text, "\n");

            Dictionary<string, object> global_dic = new Dictionary<string, object>();
            List<string> _lines = new List<string>();
            while (!fit)
            {                

                string[] words = text.Split(' ');

                StringBuilder currentLine = new StringBuilder();
                XFont actualFont = new XFont(font.FontFamily.Name, fontSize, font.Style);


                double lineHeight = actualFont.GetHeight();
                foreach (string word in words)
                {                    
                    XSize lineSize = gfx.MeasureString(currentLine.ToString() + " " + word, actualFont);
                    int numOccurrencesInLines = CountOccurrences(string.Join(" ", _lines).ToString(), "\n");

                    // Runs before the next word is placed, so the word that would overflow becomes
                    // the start of the remainder.
                    if ((_lines.Count + numOccurrencesInLines) * lineHeight > maxHeightCm * 28.3465)
                    {
                        fit = true;
                        break;
                    }
                    if (currentLine.Length == 0)
                    {
                        currentLine.Append(word);
                    }
                    else if (lineSize.Width <= maxWidthCm * 28.3465)
                    {
                        currentLine.Append(" ");
                        currentLine.Append(word);
                    }
                    else
                    {
                        _lines.Add(currentLine.ToString());
                        currentLine.Clear();
                        currentLine.Append(word);
                    }
                }

                if (currentLine.Length > 0)
                {
                    _lines.Add(currentLine.ToString());
                }

                if (fit)
                {
                    firstPart = string.Join(" ", _lines).ToString();
                    // Locates the joined first part in the normalised text; the remainder starts
                    // right after it.
                    var num = text.IndexOf(firstPart);
                    remaining = text.Substring(num + firstPart.Length);
                }
                else
                {
                    firstPart = text;
                    fit = true;
                }

            }
            // The count adds newlines from the whole text, not just the first part, so it can
            // exceed the lines that fit.
            return (firstPart, remaining, _lines.Count + numOccurrences);
        }

        /// <summary>
        /// Counts non-overlapping matches by jumping past each one: "\n\n" holds 2 matches of "\n",
        /// and "aaa" holds 1 of "aa".
        /// </summary>
        protected int CountOccurrences(string text, string target)
        {
            int count = 0;
            int startIndex = 0;

            while ((startIndex = text.IndexOf(target, startIndex)) != -1)
            {
                count++;
                startIndex += target.Length;
            }

            return count;
        }

        /// <summary>
        /// Shifts the conclusion offset by print type: ULCARDStudy moves it down 0.5 cm,
        /// USGAortaStudy up 0.5 cm, lung, resting and oxy types keep it, and all others move it
        /// down 0.25 cm. The compound assignments change only the local copy that is returned.
        /// </summary>
        protected double AdaptedOffset(double offset)
        {
            switch (ReportPrintType)
            {
                case PrintType.LungsReport:
                case PrintType.RestingWASensor:
                case PrintType.Oxy:
                    return offset;
                case PrintType.USGAortaStudy:
                    return offset -= 0.5;
                case PrintType.ULCARDStudy:
                    return offset += 0.5;
                case PrintType.AbdominalAortaStudy:
                    return offset += 0.25;
                default:
                    return offset += 0.25;
            }
        }
    }
}

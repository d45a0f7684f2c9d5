/*
 * Renders a one-page bronchial challenge report: a date band, a row of charts, a results table
 * with one 0.7 cm row per ReportBronchoChallengeRows entry, and a guideline section with PC20,
 * PD20 and response categories. CreatePdf calls the helpers in order: header, coloured column
 * backgrounds, rows, dividers, guidelines, then a black outline around table and guidelines.
 * Column x positions are written out separately in PutTableHeader, PutTableRow, DrawColorBoxes and
 * DrawTableVerticalLines, so a column change must be made in all four.
 */
using BradeRio;
using RenteVel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MileLix
{
    internal class ReportSpiroFvcBronchoChallenge : ReportSpiro
    {
        /// <summary>
        /// When set, the last row's highlighted values are drawn in blue instead of fontHeader10.
        /// </summary>
        public bool IsComplete { get; set; }
        public string BcAgent { get; set; }

        /// <summary>
        /// Printed as given, followed by the mg/mL and mg units in DrawGuideLinesSection.
        /// </summary>
        public string PC20 { get; set; }
        public string PD20 { get; set; }

        public Stream ChartFev1Fall { get; set; }
        public Stream ChartPreVolumeTime { get; set; }
        public Stream ChartLastBronchoChallenge { get; set; }
        /// <summary>
        /// When null, both the post title and the fourth chart are left out.
        /// </summary>
        public Stream ChartPostBD { get; set; }

        public List<ReportBronchoChallengeRow> ReportBronchoChallengeRows { get; set; }
        public ReportSpiroFvcBronchoChallenge(PaperSize paperSize) : base(paperSize)
        {
        }

        public override Stream CreatePdf()
        {
            Header = strings.BronchialChallengeReport;

            // Never raised, so the report always has one page, and nothing checks whether the rows
            // fit.
            int pageCounter = 1;

            double yOffset = 5;
            // Used vertically: 3 cm kept below the rows for the guideline section and counted in
            // the outline height.
            double rightMargin = 3;

            // Section 1            
            DrawboxRadius(0.5, 0.75, 20, 0.75, 15);

            PutText(strings.TrialDate + " " + DateTime, 1, yOffset, 19.1, 0.5, fontHeader10, alignLeft);
            yOffset += 0.5;
            DrawLineHorizontalBlack(0.5, yOffset, 20);

            yOffset += 0.25;
            PutText(strings.Fev1ResponseCurve + " " + BcAgent, 1, yOffset, 8, 0.5, fontNormalBlackBold10, alignLeft);
            PutText(strings.PreTrialTitle, 10, yOffset, 4, 0.5, fontNormalBlackBold10, alignLeft);
            PutText(strings.BroncTrialTitle, 13.5, yOffset, 4, 0.5, fontNormalBlackBold10, alignLeft);

            if (ChartPostBD != null)
                PutText(strings.PostTrialTitle, 17.75, yOffset, 4, 0.5, fontNormalBlackBold10, alignLeft);

            yOffset += (0.45);

            // Charts            
            drawImage(ChartFev1Fall, 0,  yOffset, 8, 6);            
            drawImage(ChartPreVolumeTime, 8.5, yOffset, 4, 6);            
            drawImage(ChartLastBronchoChallenge, 12.5, yOffset, 4, 6);
            if (ChartPostBD != null)
                drawImage(ChartPostBD, 16.5, yOffset, 4, 6);

            // Offsets so far: 5, then 5.5 for the rule, 5.75 for the titles and 6.2 for the
            // charts, so the table top is 12.2 cm, its header text 12.3 cm and the first row 12.9
            // cm.
            yOffset += 6; // charts height;
            double yTableStartOffset = yOffset;            
            PutTableHeader(yOffset);
            yOffset += 0.7;
            int totalIterations = ReportBronchoChallengeRows.Count();            
            // The backgrounds are drawn before any row text or divider, so those are painted over
            // them.
            DrawColorBoxes(yOffset, totalIterations);
            DrawLineHorizontalBlack(0.5, yOffset, 20);

            double rowYOffsetIncrement = 0.0;
            int rowCount = 0;
            // Each row sits 0.7 cm below the previous one, with the first and last flagged for
            // their fonts; five rows end at 12.9 + 3.5 = 16.4 cm.
            foreach (ReportBronchoChallengeRow row in ReportBronchoChallengeRows)
            {
                rowCount++;
                PutTableRow(row, yOffset + rowYOffsetIncrement, rowCount == totalIterations, rowCount == 1);                
                rowYOffsetIncrement += 0.7;
            }

            yOffset += rowYOffsetIncrement;
            DrawTableVerticalLines(yTableStartOffset,yOffset);
            DrawGuideLinesSection(yOffset);
            // The outline runs from the table top to 3 cm below the rows: 16.4 + 3 − 12.2 = 7.2 cm
            // in the five-row case.
            DrawboxRadiusBlack(0.5, yTableStartOffset, 20, (yOffset + rightMargin) - yTableStartOffset , 15);

            yOffset += rightMargin;
            yOffset += 0.25;
            // Short content is padded to 22.9 cm; the five-row example reaches 19.65 and is
            // raised.
            if (yOffset < 22.9) { yOffset = 22.9; } // MinPage Offset

            return CreatePdfDocument(yOffset, pageCounter);
        }

        /// <summary>
        /// totalTableHeight reduces to rows × 0.7 because yOffset cancels, so no rows gives
        /// zero-height boxes. A gray block spans 0.5–10.5 under time, phase, dosage and FEV1,
        /// followed by 1.25 cm strips: yellow under %Δ, gray under FVC, PEF and FEF2575, and green
        /// under each percent-change column.
        /// </summary>
        private void DrawColorBoxes(double yOffset, int totalIterations)
        {
            double rowsRealHeight = totalIterations * 0.7;
            double totalTableHeight = ( yOffset + rowsRealHeight) - yOffset;
            Drawbox(0.5, yOffset, 10, totalTableHeight, Report.Color.LightGray, true);

            Drawbox(10.5, yOffset, 1.25, totalTableHeight, Report.Color.Yellow, true);
            Drawbox(11.75, yOffset, 1.25, totalTableHeight, Report.Color.LightGreen, true);

            Drawbox(13, yOffset, 1.25, totalTableHeight, Report.Color.LightGray, true);
            Drawbox(14.25, yOffset, 1.25, totalTableHeight, Report.Color.LightGreen, true);

            Drawbox(15.5, yOffset, 1.25, totalTableHeight, Report.Color.LightGray, true);
            Drawbox(16.75, yOffset, 1.25, totalTableHeight, Report.Color.LightGreen, true);

            Drawbox(18, yOffset, 1.25, totalTableHeight, Report.Color.LightGray, true);
            Drawbox(19.25, yOffset, 1.25, totalTableHeight, Report.Color.LightGreen, true);
        }

        /// <summary>
        /// The steps add up to 2.1 cm plus 0.5 cm of text height, which fits inside the 3 cm
        /// rightMargin. The four response categories form a two-by-two grid: normal and mild on the
        /// first line, borderline and moderate on the second.
        /// </summary>
        private void DrawGuideLinesSection(double yStartOffset)
        {
            double yOffset = yStartOffset;

            DrawLineHorizontalBlack(0.5, yOffset, 20);
            yOffset += 0.25;
            PutText(strings.GuideLineInstructions, 1, yOffset, 18, 0.5, fontNormal10, alignCenter);
            yOffset += 0.25;


            PutText("PC20 = " + PC20 + " mg/mL", 1, yOffset, 8, 0.5, fontHeaderGreen10, alignLeft);
            PutText("PD20 = " + PD20 + " mg", 17.3, yOffset, 8, 0.5, fontHeaderGreen10, alignLeft);
            yOffset += 0.25;

            PutText(strings.PC20Interpretation, 1, yOffset, 18, 0.5, fontHeaderBlue10, alignCenter);
            yOffset += 0.6;

            DrawLineHorizontalBlack(0.5, yOffset, 20);
            yOffset += 0.25;
            PutText(strings.NormalBronchialResp, 1, yOffset, 9, 0.5, fontNormal10, alignCenter);
            PutText(strings.MildBronchialResp, 10, yOffset, 9, 0.5, fontNormal10, alignCenter);
            yOffset += 0.5;
            PutText(strings.BorderlineBronchialResp, 1, yOffset, 9, 0.5, fontNormal10, alignCenter);
            PutText(strings.ModerateBronchialResp, 10, yOffset, 9, 0.5, fontNormal10, alignCenter);
        }

        /// <summary>
        /// Dividers fall at 2.4, 6.85 and 9.25 cm, then every 1.25 cm up to 19.25 cm, on the edges
        /// of the DrawColorBoxes strips.
        /// </summary>
        private void DrawTableVerticalLines(double yStartOffset, double yOffset)
        {
            double xOffset = 0.4;

            // Section 1
            xOffset += 2;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 4.45;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 2.40; 
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);
            
            // Section 2
            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);

            xOffset += 1.25;
            DrawLineVerticalBlack(xOffset, yStartOffset, yOffset - yStartOffset);
        }

        private void PutTableRow(ReportBronchoChallengeRow row, double yOffset, bool isLastRow, bool isFirstRow)
        {
            // The cells fall at date 0.75, phase 2.46, dosage 7.15 and FEV1 9.25 cm, then every
            // 1.25 cm up to the PEF change at 16.75. FEF2575 sits at 17.65 in a 2 cm cell and its
            // change at 19.25 cm.
            double xOffset = 1.05;


            PutText(row.TestDate, xOffset - 0.3, yOffset, 2, 0.3, fontHeaderBlue10, alignLeft);

            xOffset += 2;
            // In the first row, the phase, FEV1, FVC, PEF and FEF2575 are drawn 0.1 cm lower in
            // green. In the last row they are blue when IsComplete. The first-row test is checked
            // first, so a lone row is green.
            PutText(row.Phase, xOffset - 0.59, isFirstRow ? yOffset + 0.1 : yOffset, 4.5, 0.3, isFirstRow ? fontHeaderGreen10 : isLastRow && IsComplete ? fontHeaderBlue10 : fontHeader10, alignLeft);

            xOffset += 4.1;
            PutText(row.Dosage, xOffset, yOffset, 2, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 2.1;
            PutText(row.FEV1, xOffset, isFirstRow ? yOffset + 0.1 : yOffset, 1.25, 0.3, isFirstRow ? fontHeaderGreen10 : isLastRow && IsComplete ? fontHeaderBlue10 : fontHeader10, alignCenter);

            xOffset += 1.25;
            PutText(row.PercentDelta, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(row.PercentChangeFEV1, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(row.FVC, xOffset, isFirstRow ? yOffset + 0.1 : yOffset, 1.25, 0.3, isFirstRow ? fontHeaderGreen10 : isLastRow && IsComplete ? fontHeaderBlue10 : fontHeader10, alignCenter);

            xOffset += 1.25;
            PutText(row.PercentChangeFVC, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(row.PEF, xOffset, isFirstRow ? yOffset + 0.1 : yOffset, 1.25, 0.3, isFirstRow ? fontHeaderGreen10 : isLastRow && IsComplete ? fontHeaderBlue10 : fontHeader10, alignCenter);

            xOffset += 1.25;
            PutText(row.PercentChangePEF, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 0.9;
            PutText(row.FEF2575, xOffset, isFirstRow ? yOffset + 0.1 : yOffset, 2, 0.3, isFirstRow ? fontHeaderGreen10 : isLastRow && IsComplete ? fontHeaderBlue10 : fontHeader10, alignCenter);

            xOffset += 1.6;
            PutText(row.PercentChangeFEF2575, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);


            // A rule is drawn 0.6 cm below every row except the last.
            if (!isLastRow)
            {
                yOffset += 0.6;
                DrawLineHorizontalBlack(0.5, yOffset, 20);                
            }
        }

        /// <summary>
        /// Caption text sits 0.1 cm below yOffset. The 2.55 step brings FEV1 to 9.25 cm, matching
        /// the row cells from there on.
        /// </summary>
        private void PutTableHeader(double yOffset)
        {
            double xOffset = 1;

            yOffset += 0.1;            
            PutText(strings.hhmmss, xOffset - 0.35, yOffset, 2, 0.3, fontNormalBlackBold10, alignLeft);

            xOffset += 2;
            PutText(strings.Phase, xOffset - 0.5, yOffset, 3.7, 0.3, fontNormalBlackBold10, alignLeft);

            xOffset += 3.7;
            PutText(strings.Dosage, xOffset, yOffset, 1.8, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 2.55; 
            PutText(strings.FEV1, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(strings.PercentDelta, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(strings.PercChg, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(strings.FVC, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(strings.PercChg, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(strings.PEF, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 1.25;
            PutText(strings.PercChg, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);

            xOffset += 0.9; // FEF 50-75 cell is bigger in xOffset 
            // The FEF caption is followed by a small right-aligned FEF2575 label set 0.15 cm lower
            // and ending at 19.2 cm.
            PutText(strings.FEF, xOffset + 0.4, yOffset, 0.5, 0.3, fontNormalBlackBold10, alignLeft);
            PutText(strings.FEF2575, xOffset - 0.45, yOffset + 0.15, 2, 0.3, fontExtraSmall5, alignRight);

            xOffset += 1.6;
            PutText(strings.PercChg, xOffset, yOffset, 1.25, 0.3, fontNormalBlackBold10, alignCenter);
        }
    }
}

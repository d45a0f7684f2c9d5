/*
 * Lays out a paginated FVC spirometry PDF report. It starts with a header block holding the trial
 * date, quality and variability text, and an optional interpretation with a three-colour scale.
 * Next comes a results table that repeats its header on each new page, a footer of measurement
 * conditions and an optional quadrant-matrix chart, then a page of large flow-volume and
 * volume-time charts. CreatePdf drives all of it from top to bottom through one running yOffset.
 * putTableHeader, putTableRow and DrawTableVerticalLines must get the same withPost and ShowZscore
 * flags so the columns line up, and GetTableLayout supplies the separator grid for each of the
 * four layouts.
 */
using System;
using System.IO;
using System.Linq;
using BradeRio;
using SymeTro.DataTypes.Enums.Spiro;

namespace MileLix
{
    /// <summary>
    /// Specializes the shared spirometry report for the FVC layout; drawing primitives, fonts and
    /// report values are inherited members.
    /// </summary>
    internal class ReportSpiroFvcStaggered : ReportSpiro
    {
        public ReportSpiroFvcStaggered(PaperSize paperSize)
            : base(paperSize)
        {
        }

        /// <summary>
        /// Builds the whole document in one pass and returns the stream from CreatePdfDocument;
        /// pageCounter starts at 1 and is raised with each AddPage made here, then passed on
        /// together with the final yOffset.
        /// </summary>
        public override Stream CreatePdf()
        {
            Header = RenteVel.strings.PulmonaryFunctionTestResults;

            // Top box of the first page; the quadrant-matrix title box further down reuses the
            // same x, width, height and last argument.
            DrawboxRadius(0.5, 0.75, 20, 0.75, 15);

            DrawPictogram(1, 5.7);

            var yOffset = 7.0;
            // Table rows and the quadrant chart move to a new page once they would reach this
            // line, 2 above the page height.
            var pageBreak = PageHeightCm - 2;
            // Extent checked before the quadrant section: 1 for the title band plus the 12-high
            // image.
            var chartHeight = 13.0;

            var pageCounter = 1;

            PutText(RenteVel.strings.TrialDate + " " + DateTime,
                    1, yOffset, 19.1, 0.5,
                    fontHeader10, alignLeft);

            yOffset += 0.45;
            DrawLineHorizontal(1, yOffset, 19.1);

            yOffset = yOffset + 0.25;

            var qcgString = GetQcgString();

            // The string "-1" in VariabilityFEV1 means there are no variability figures, so only
            // the quality string is printed, in a narrower 12.3-wide box; otherwise the line reads
            // like "<qcg>  Variability: FEV1=0.05(1.2%), FVC=0.07(1.5%)".
            if (VariabilityFEV1 != "-1")
            {
                PutText(qcgString + "  " + RenteVel.strings.Variability +
                    ": FEV1=" + VariabilityFEV1 + "(" + VariabilityFEV1perc + "%), FVC=" + VariabilityFVC + "(" +
                    VariabilityFVCperc + "%)",
                        1, yOffset, 19.1, 0.4, fontSmall9, alignLeft);
            }
            else
            {
                PutText(qcgString,
                        1, yOffset, 12.3, 0.4, fontSmall9,
                        alignLeft);
            }

            yOffset += 0.45;

            PutText(RenteVel.strings.AcceptableTrials + ": " +
                    AccetableTrials,
                    1, yOffset, 12.3, 0.4, fontSmall9, alignLeft);

            // The interpretation block adds 0.6 + 0.15 + 0.3 + 0.15 = 1.2 to yOffset before its
            // 1-high text box, which the common +0.9 below then clears.
            if (ShowInterpretation)
            {
                yOffset += 0.6;
                PutText(RenteVel.strings.Interpretation, 1, yOffset, 12, 0.4,
                        fontHeader10, alignLeft);

                yOffset += 0.15;
                // With three 1.5-wide boxes starting at x 15.55, the scale ends at 20.05, right of
                // the interpretation text, which is limited to 12.3 wide.
                drawInterpretationTrafficLight(15.55, yOffset,
                                               InterpretationTrafficLightPosition);

                yOffset += 0.3;

                DrawLineHorizontal(1, yOffset, 19.1);

                yOffset += 0.15;

                PutText(Interpretation + "\n" + BronchoDilatationAnalysis, 1,
                        yOffset, 12.3, 1, fontSmall9, alignLeft);
            }
            yOffset += 0.9;
            DrawLineHorizontal(1, yOffset, 19.1);

            yOffset = yOffset + 0.25;

            // Post columns are decided once, from the first row, and apply to every row on every
            // page; with no rows the header is drawn without post columns and nothing follows it.
            var withPost = Rows.Any() && !string.IsNullOrWhiteSpace(Rows[0].Post); // i don't know why but sometimes is " " and sometimes is ""

            putTableHeader(yOffset, withPost, ShowZscore);

            yOffset = yOffset + 0.5; //row height

            // Vertical separators run from the first data row down to the current yOffset, so the
            // header row gets none.
            var yStartOffset = yOffset;

            foreach (var row in Rows)
            {
                putTableRow(row, withPost, ShowZscore, yOffset);

                yOffset += 0.4; //row height

                // Checked after each row is advanced: this page's separators are closed at the
                // current yOffset, and the new page gets the small right-aligned trial date and a
                // repeated header at 2, with rows continuing at 2.5.
                if (yOffset >= pageBreak)
                {
                    DrawTableVerticalLines(withPost, ShowZscore, yStartOffset, yOffset);

                    AddPage();

                    PutText(RenteVel.strings.TrialDate + " " + DateTime,
                            10, 1.5, 10.1, 0.5,
                            fontExtraSmall7, alignRight);
                    pageCounter++;
                    yOffset = 2;

                    putTableHeader(yOffset, withPost, ShowZscore);
                    yOffset = yOffset + 0.5; //row height
                    yStartOffset = yOffset;
                }
            }

            // Closes the separators for the rows on the last page; without it that final segment
            // would have no column lines.
            DrawTableVerticalLines(withPost, ShowZscore, yStartOffset, yOffset);

            yOffset = yOffset + 0.2;
            // Position and Pressure are optional suffixes, each added only when non-null, giving
            // e.g. "... - Position: <position> - Pressure <value> mmHg".
            var positionStr = "";
            if (Position != null)
            {
                positionStr = " - " + RenteVel.strings.Position + ": " +
                              Position;
            }

            var pressureStr = Pressure == null
                                  ? ""
                                  : " - " + RenteVel.strings.Pressure + " " +
                                    Pressure + " mmHg";

            PutText(RenteVel.strings.BTPS + " " + Btps + " " +
                    TempCelsius + " °C (" + TempFahrenheit + " °F) - " +
                    RenteVel.strings.Predicted + " " + Predicted + " " +
                    SecondPredicted + positionStr + pressureStr,
                    1, yOffset, 19.1, 0.3, fontHeaderGray8, alignLeft);

            yOffset = yOffset + 0.4; //row height
            // The bronchodilator text shares this line with the red asterisk legend on the right,
            // which explains the asterisks that putTableRow places.
            if (BronchoDilator != null)
            {
                PutText(RenteVel.strings.BronchoDilator + " : " +
                        BronchoDilator, 1, yOffset,
                        10, 0.5, fontHeaderGray8, alignLeft);
            }

            PutText("*", 20.25, yOffset, 0.2, 0.3, fontSmallRed9, alignRight);
            PutText(RenteVel.strings.BestValues, 17.25, yOffset, 3, 0.3,
                    fontSmall9,
                    alignRight);

            // Only BabyBody devices get the extra calibration line, 0.4 lower.
            if (DeviceType == DeviceCode.BabyBody)
            {
                yOffset = yOffset + 0.4; //row height

                var calibrationString = GetCalibrationInfo();

                PutText(calibrationString, 1, yOffset, 19.1, 0.3,
                        fontHeaderGray8,
                        alignLeft);
            }

            yOffset += 0.9;
            // The quadrant section is optional; if its title plus image would pass pageBreak, it
            // starts on a new page at 2 rather than being split.
            if (ChartQuadrantMatrix != null)
            {
                //Quadrant matrix
                if (yOffset + chartHeight > pageBreak)
                {
                    AddPage();

                    PutText(RenteVel.strings.TrialDate + " " + DateTime,
                            10, 1.5, 10.1, 0.5,
                            fontExtraSmall7, alignRight);
                    pageCounter++;
                    yOffset = 2;
                }

                DrawboxRadius(0.5, yOffset, 20, 0.75, 15);
                PutText(RenteVel.strings.QuadrantMatrixReportSectionTitle,
                        1, yOffset + 0.15, 6, 0.5, fontHeaderBlue10, alignLeft);
                yOffset = yOffset + 1.0;

                drawImage(ChartQuadrantMatrix, 1.55, yOffset, 18, 12);
                yOffset += chartHeight;
            }

            //BigCharts
            AddPage();
            // The large charts always get their own page, whatever space remains; pageCounter
            // follows the AddPage above.
            pageCounter++;

            PutText(RenteVel.strings.TrialDate + " " + DateTime, 10, 1.5,
                    10.1, 0.5,
                    fontExtraSmall7,
                    alignRight);

            // Fixed placement: the flow-volume chart fills the upper left at 10.2 by 14.6, and the
            // volume-time chart spans the bottom from y 18.5.
            drawImage(ChartFlowVolume, 1, 2.5, 10.2, 14.6);

            drawImage(ChartVolumeTime, 1, 18.5, 17.6, 5.6);

            // The legend receives the pre and post curve counts plus fixed placement values to the
            // right of the flow-volume chart.
            PutCurvesLegend(PreCurvesNumber, PostCurvesNumber, 9.4, 2, 16.4, 17.5); 

            // A further page is opened and yOffset reset to 2, so the position handed to
            // CreatePdfDocument is the top of a fresh page.
            AddPage();
            pageCounter++;
            yOffset = 2;

            return CreatePdfDocument(yOffset, pageCounter);
        }

        /// <summary>
        /// Writes one row at yOffset, walking xOffset from left to right. Order: name with unit in
        /// parentheses, Pred, LLN, best, %pred, the optional pre z-score and the three pre trials.
        /// With post data, Post, post %pred, the optional post z-score and change follow. Cells
        /// advance by a fixed cellWidth while the text box is 1.1 wide with post columns or 1.4
        /// without, so values are right-aligned inside each column.
        /// </summary>
        private void putTableRow(ReportSpiroRow row, bool withPost, bool withZscore, double yOffset)
        {
            double xOffset = 1;
            // Four layouts: z-score with post 1.44, z-score only 1.95, post only 1.56, neither
            // 2.25; these equal the GetTableLayout widths, so values sit between the separators.
            var cellWidth = withZscore ? (withPost ? 1.44 : 1.95) : (withPost ? 1.56 : 2.25);
            var name = row.ParameterName + " (" + row.ParameterUM + ")";
            PutText(name, xOffset, yOffset, 2.5, 0.3, fontSmall9, alignLeft);

            // Skips the name column, so the first value column starts at 3.5, 4.5, 3.6 or 4.6 for
            // the same four cases.
            xOffset += withZscore ? (withPost ? 2.5 : 3.5): (withPost ? 2.6 : 3.6);

            PutText(row.PredictedValue, xOffset, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
            xOffset += cellWidth;

            PutText(row.LLN, xOffset, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9,alignRight);
            xOffset += cellWidth;

            PutText(row.BestFromAllLoop, xOffset, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
            xOffset += cellWidth;

            PutText(row.BestPercPred, xOffset, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
            xOffset += cellWidth;

            if (withZscore)
            {
                PutText(row.ZscorePre, xOffset, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
                xOffset += cellWidth;
            }

            // Only the first pre trial whose text equals BestFromAllLoop gets a red asterisk, and
            // null, "-" and "--" never match. E.g. best "3.21" with Pre1 "3.10", Pre2 "3.21", Pre3
            // "3.21" gets one asterisk, after Pre2.
            var asteriskPlaced = false;
            var preValues = new string[] { row.Pre1, row.Pre2, row.Pre3 };
            for (int i = 0; i < preValues.Length; i++)
            {
                PutText(preValues[i], xOffset, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
                if (row.BestFromAllLoop != null && row.BestFromAllLoop != "-" && row.BestFromAllLoop != "--" && row.BestFromAllLoop == preValues[i] && !asteriskPlaced)
                {
                    // Placed just past the right edge of the right-aligned value and lifted 0.025,
                    // so it sits beside the number.
                    PutText("*", xOffset + (withPost ? 1.1 : 1.4), yOffset- 0.025, 0.1, 0.3, fontSmallRed9, alignRight);
                    asteriskPlaced = true;
                }
                xOffset += cellWidth;
            }

            if (withPost)
            {
                PutText(row.Post, xOffset, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                xOffset += cellWidth;

                PutText(row.PostPercPred, xOffset, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                xOffset += cellWidth;

                if (withZscore)
                {
                    PutText(row.ZscorePost, xOffset, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                    xOffset += cellWidth;
                }

                // Last cell; xOffset is not advanced because nothing follows.
                PutText(row.PostChg, xOffset, yOffset, 1.1, 0.3, fontSmall9, alignRight);
            }
        }

        /// <summary>
        /// Prints the column titles for one of four layouts chosen by the two flags. Z-score
        /// without post uses absolute positions from 4.6 to 18.25 in steps of 1.95, the same grid
        /// as its separators; the other three step a running xOffset by a fixed width.
        /// </summary>
        private void putTableHeader(double yOffset, bool withPost, bool withZscore)
        {
            double xOffset;
            if (withZscore)
            {
                if (!withPost)
                {
                    PutText(RenteVel.strings.Parameters, 1, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);
                    PutText(RenteVel.strings.Pred, 4.6, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.LLN, 6.55, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.PRE, 8.5, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.PercPred, 10.45, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.ZScore, 12.4, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.PRE1, 14.35, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.PRE2, 16.3, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                    PutText(RenteVel.strings.PRE3, 18.25, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                }
                else
                {
                    // Titles step by 1.44 from 3.5, giving 12 value columns up to PercChg at 3.5 +
                    // 11 × 1.44 = 19.34.
                    xOffset = 1.0;
                    PutText(RenteVel.strings.Parameters, xOffset, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);
                    xOffset += 2.5;
                    PutText(RenteVel.strings.Pred, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.LLN, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PRE, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PercPred, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.ZScore, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PRE1, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PRE2, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PRE3, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.POST, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PercPred, xOffset, yOffset, 1.44, 0.3,
                            fontHeaderGray8,
                            alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.ZscorePost, xOffset, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                    xOffset += 1.44;
                    PutText(RenteVel.strings.PercChg, xOffset, yOffset, 1.44, 0.3,
                            fontHeaderGray8,
                            alignCenter);
                }
            }
            else 
            {
                // Both values are overwritten in each branch below and kept equal there.
                var cellWidth = 1.0;
                var lastCellWidth = 1.0;

                if (!withPost)
                {
                    cellWidth = 2.25;
                    lastCellWidth = 2.25;

                    PutText(RenteVel.strings.Parameters, 1,
                            yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);

                    // Seven titles from 4.6 in steps of 2.25, ending with PRE3 at 4.6 + 6 × 2.25 =
                    // 18.1.
                    xOffset = 4.6;
                    PutText(RenteVel.strings.Pred, xOffset, yOffset, cellWidth, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.LLN, xOffset, yOffset, cellWidth, 0.3, fontHeaderGray8,
                            alignCenter);
                    xOffset += cellWidth;                   
                    PutText(RenteVel.strings.PRE, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PercPred, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;                 
                    PutText(RenteVel.strings.PRE1, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PRE2, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PRE3, xOffset, yOffset, lastCellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                }
                else
                {
                    cellWidth = 1.55;
                    lastCellWidth = 1.55;

                    PutText(RenteVel.strings.Parameters, 1,
                            yOffset, 3.5, 0.3, fontHeaderGray8,
                            alignLeft);

                    // Eleven titles from 3.6 in steps of 1.55, ending with PercChg at 3.6 + 10 ×
                    // 1.55 = 19.1.
                    xOffset = 3.6;
                    PutText(RenteVel.strings.Pred, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.LLN, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PRE, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PercPred, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;               
                    PutText(RenteVel.strings.PRE1, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PRE2, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PRE3, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.POST, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PercPred, xOffset, yOffset, cellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                    xOffset += cellWidth;
                    PutText(RenteVel.strings.PercChg, xOffset, yOffset, lastCellWidth,
                            0.3, fontHeaderGray8, alignCenter);
                }
            }
        }

        /// <summary>
        /// Draws columnCount separators at startOffset + i × cellWidth, each from yStartOffset down
        /// to yOffset; it is called once for each page's run of rows.
        /// </summary>
        private void DrawTableVerticalLines(bool withPost, bool withZscore, double yStartOffset, double yOffset)
        {
            var (startOffset, cellWidth, columnCount) = GetTableLayout(withPost, withZscore);

            var xOffset = startOffset;
            for (var i = 0; i < columnCount; i++)
            {
                DrawLineVertical(xOffset + i * cellWidth, yStartOffset, yOffset - yStartOffset);
            }
        }

        /// <summary>
        /// Separator grid per layout; e.g. z-score without post gives 8 lines at 4.6, 6.55, …
        /// 18.25, matching that header's title positions.
        /// </summary>
        private (double startOffset, double cellWidth, int columnCount) GetTableLayout(bool withPost, bool withZscore)
        {

            if (withZscore && !withPost)
            {
                return (startOffset: 4.6, cellWidth: 1.95, columnCount: 8); 
            }
            else if (withZscore & withPost)
            {
                return (startOffset: 3.5, cellWidth: 1.44, columnCount: 12);
            }
            else if (!withZscore && !withPost)
            {
                return (startOffset: 4.6, cellWidth: 2.25, columnCount: 7); 
            }
            else 
            {
                return (startOffset: 3.5, cellWidth: 1.56, columnCount: 11);
            }
        }

        /// <summary>
        /// Draws three 1.5-by-0.2 boxes (red, orange, green) from x, and for positions 1 to 6 a
        /// down arrow above them. Odd positions sit 0.2 inside a box's left edge and even positions
        /// at its centre; e.g. 4 gives x + 2.25, the middle of orange.
        /// </summary>
        private void drawInterpretationTrafficLight(double x, double y, int position)
        {
            var boxWidth = 1.5;
            var boxHeight = 0.2;
            var arrowX = x + 0.2;
            switch (position)
            {
                case 1:
                    arrowX = x + 0.2;
                    break;
                case 2:
                    arrowX = x + 0.5 * boxWidth;
                    break;
                case 3:
                    arrowX = x + 0.2 + boxWidth;
                    break;
                case 4:
                    arrowX = x + 1.5 * boxWidth;
                    break;
                case 5:
                    arrowX = x + 0.2 + 2 * boxWidth;
                    break;
                case 6:
                    arrowX = x + 2.5 * boxWidth;
                    break;
            }

            // A zero or negative position draws the boxes only; values above 6 keep the default
            // arrow at x + 0.2.
            if (position > 0)
                DrawArrowDown(arrowX, y - 0.015, Color.Black, false);
            Drawbox(x, y, boxWidth, boxHeight, Color.Red, false);
            x = x + boxWidth;

            Drawbox(x, y, boxWidth, boxHeight, Color.Orange, false);
            x = x + boxWidth;

            Drawbox(x, y, boxWidth, boxHeight, Color.Green, false);
        }

    }
}

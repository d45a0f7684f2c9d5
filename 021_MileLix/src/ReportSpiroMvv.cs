/*
 * Lays out the MVV spirometry PDF report: an optional volume-time chart with PRE/POST labels, the
 * trial date, a results table that repeats its header after each page break, and a footer of
 * measurement conditions. The final position and page count then go to CreatePdfDocument. The
 * constructor fixes the chart-label flags from the session's MVV trials, and CreatePdf walks a
 * running yOffset down the page. putTableHeader, putTableRow and drawTableVerticalLines share one
 * hard-coded column grid for each post/no-post layout.
 */
using System;
using System.IO;
using System.Linq;
using BradeRio;
using SymeTro.DataTypes.Enums.Spiro;

namespace MileLix
{
    /// <summary>
    /// Specializes the shared spirometry report for MVV; it reads the session once, at
    /// construction, to decide the chart labels.
    /// </summary>
    internal class ReportSpiroMvv : ReportSpiro
    {
        public ReportSpiroMvv(PaperSize paperSize, SessionSpiro session)
            : base(paperSize)
        {
            //Add remarks strings(pre or post) for the BigCharts only if at least one trial is PRE or POST
            var mvvTrials = session.GetEnabledAndUndeletedTrials(TrialTypeCode.MVV).Where(t => t.CurvePoints.Any()); 
            // MVV trials without curve points are ignored for both flags; mvvTrials is a deferred
            // query, so each Any evaluates it anew.
            AddPreStringToChart = mvvTrials.Any(t => t.PrePostTrial == PrePostTrialCode.Pre);
            AddPostStringToChart = mvvTrials.Any(t => t.PrePostTrial == PrePostTrialCode.Post);
        }

        public override Stream CreatePdf()
        {
            Header = RenteVel.strings.PulmonaryFunctionTestResults;

            DrawboxRadius(0.5, 0.75, 20, 0.75, 15);

            //the Mvv
            var yOffset = 7.6;
            // With the chart, yOffset moves from 7.6 to 14.0, below the chart's bottom edge at
            // 12.8; without it the trial date stays at 7.6.
            if (ChartVolumeTime != null)
            {
                drawImage(ChartVolumeTime, 1, 6.4, 18.6, 6.4);
                yOffset = yOffset + 6.4;

                // PRE and POST labels overlay the chart's upper left area, the second 0.3 below
                // the first.
                if (AddPreStringToChart)
                    PutText(RenteVel.strings.PRE, 6.2, 6.85, 1.4, 0.3,
                            fontSmallGreen8, alignLeft);

                // The POST label also needs the first row to carry a post value, using the same
                // string test as withPost below.
                if (Rows.Count > 0 && Rows[0].Post != " " && Rows[0].Post != "" && AddPostStringToChart) 
                    PutText(RenteVel.strings.POST, 6.2, 7.15, 1.4, 0.3,
                            fontSmallAquamarine8, alignLeft);
            }

            PutText(RenteVel.strings.TrialDate + " " + DateTime, 1, yOffset,
                    19.1, 0.5,
                    fontHeader10, alignLeft);

            yOffset += 0.45;
            DrawLineHorizontal(1, yOffset, 19.1);

            // Rows that reach this line, 2 above the page height, push the table onto a new page.
            var pageBreak = PageHeightCm - 2;

            var pageCounter = 1;

            //Table
            var withPost = Rows.Count > 0 && Rows[0].Post != " " && Rows[0].Post != ""; // i don't know why but sometimes is " " and sometimes is ""

            yOffset = yOffset + 0.25; // VALNEVIA_1064 reduces the distance from the header line to the name of the columns

            putTableHeader(yOffset, withPost);

            yOffset = yOffset + 0.5; //row height

            // Separators start at the first data row, so the header row has none.
            var yStartOffset = yOffset;

            foreach (var row in Rows)
            {
                putTableRow(row, withPost, yOffset);

                yOffset += 0.4; //row height

                // On reaching the break, this page's separators are closed, a page with the small
                // trial date is added, the header is redrawn at 2 and rows continue at 2.5.
                if (yOffset >= pageBreak)
                {
                    drawTableVerticalLines(withPost, yStartOffset, yOffset);

                    AddPage();

                    PutText(RenteVel.strings.TrialDate + " " + DateTime,
                            10, 1.5, 10.1, 0.5,
                            fontExtraSmall7, alignRight);

                    pageCounter++;

                    yOffset = 2;

                    putTableHeader(yOffset, withPost);
                    yOffset = yOffset + 0.5; //row height
                    yStartOffset = yOffset;
                }
            }

            // Closes the separators for the rows on the last page.
            drawTableVerticalLines(withPost, yStartOffset, yOffset);

            yOffset = yOffset + 0.2;
            var positionStr = "";
            if (Position != null)
            {
                positionStr = " - " + RenteVel.strings.Position + ": " +
                              Position;
            }

            // The footer starts at x 0.5 and has no pressure suffix; Position is appended only
            // when non-null.
            PutText(RenteVel.strings.BTPS + " " + Btps + " " +
                    TempCelsius + " °C (" + TempFahrenheit + " °F) - " +
                    RenteVel.strings.Predicted + " " + Predicted + " " +
                    SecondPredicted + positionStr,
                    0.5, yOffset, 19.1, 0.3, fontHeaderGray8, alignLeft);

            // Bronchodilator text shares the footer line, placed at x 12.75, instead of taking a
            // row of its own.
            if (BronchoDilator != null)
            {
                PutText(RenteVel.strings.BronchoDilator + " : " +
                        BronchoDilator, 12.75, yOffset,
                        10, 0.5, fontHeaderGray8, alignLeft);
            }

            if (DeviceType == DeviceCode.BabyBody)
            {
                yOffset = yOffset + 0.4; //row height

                var calibrationString = GetCalibrationInfo();

                PutText(calibrationString, 1, yOffset, 19.1, 0.3,
                        fontHeaderGray8,
                        alignLeft);
            }

            yOffset += 0.6;

            // Keeps 2 of room past yOffset; e.g. with pageBreak 27.7 and yOffset 25.8, 27.8 >=
            // 27.7, so a new page starts and yOffset becomes 2.
            if (yOffset + 2 >= pageBreak)
            {
                AddPage();

                PutText(RenteVel.strings.TrialDate + " " + DateTime,
                        10, 1.5, 10.1, 0.5,
                        fontExtraSmall7, alignRight);
                pageCounter++;
                yOffset = 2;
            }

            return CreatePdfDocument(yOffset, pageCounter);
        }

        /// <summary>
        /// Without post, 8 lines from 4.6 to 18.25 every 1.95; with post, 11 lines from 4.26 to
        /// 18.66 every 1.44. Each grid starts at the first value column used by putTableHeader and
        /// putTableRow.
        /// </summary>
        private void drawTableVerticalLines(bool withPost, double yStartOffset, double yOffset)
        {

            if (!withPost)
            {
                DrawLineVertical(4.6, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(6.55, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(8.5, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(10.45, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(12.4, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(14.35, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(16.3, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(18.25, yStartOffset, yOffset - yStartOffset);
            }
            else
            {
                DrawLineVertical(4.26, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(5.7, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(7.14, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(8.58, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(10.02, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(11.46, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(12.9, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(14.34, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(15.78, yStartOffset,  yOffset - yStartOffset);
                DrawLineVertical(17.22, yStartOffset, yOffset - yStartOffset);
                DrawLineVertical(18.66, yStartOffset, yOffset - yStartOffset);
            }
        }

        /// <summary>
        /// Writes one row with the unit in a separate smaller cell next to the name, then LLN
        /// before Pred, best, %pred, the optional pre z-score and the pre trials; with post data,
        /// Post, post %pred and change follow. Each xOffset += inside an argument is evaluated
        /// before the call, so that cell lands at the advanced position.
        /// </summary>
        private void putTableRow(ReportSpiroRow row, bool withPost, double yOffset)
        {
            double xOffset = 1;
            if (!withPost)
            {
                PutText(row.ParameterName, xOffset, yOffset, 2.5, 0.3,
                        fontSmall9,
                        alignLeft);
                // Unit at 1 + 2.6 = 3.6; xOffset++ then brings the first value column to 4.6, the
                // first separator.
                PutText(row.ParameterUM, xOffset += 2.6, yOffset + 0.05, 0.9, 0.3,
                        fontExtraSmall7,
                        alignLeft);

                xOffset++;
                PutText(row.LLN, xOffset, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                PutText(row.PredictedValue, xOffset += 1.95, yOffset, 1.4, 0.3,
                        fontSmall9,
                        alignRight);

                PutText(row.BestFromAllLoop, xOffset += 1.95, yOffset, 1.4, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.BestPercPred, xOffset += 1.95, yOffset, 1.4, 0.3,
                        fontSmall9,
                        alignRight);
                // When ShowZscore is off, both the z-score cell and its step are skipped, so the
                // trial columns shift one column left.
                if (ShowZscore)
                    PutText(row.ZscorePre, xOffset += 1.95, yOffset, 1.4, 0.3,
                            fontSmall9,
                            alignRight);

                PutText(row.Pre1, xOffset += 1.95, yOffset, 1.4, 0.3, fontSmall9,
                        alignRight);
                PutText(row.Pre2, xOffset += 1.95, yOffset, 1.4, 0.3, fontSmall9,
                        alignRight);
                PutText(row.Pre3, xOffset += 1.95, yOffset, 1.4, 0.3, fontSmall9,
                        alignRight);
            }
            else
            {
                PutText(row.ParameterName, xOffset, yOffset, 2.5, 0.3,
                        fontSmall9,
                        alignLeft);
                // With post the unit sits at 3.2 and LLN at 3.2 + 1.06 = 4.26, again on the first
                // separator, then every 1.44.
                PutText(row.ParameterUM, xOffset += 2.2,
                        yOffset + 0.05, 0.9, 0.3, fontExtraSmall7,
                        alignLeft);

                PutText(row.LLN, xOffset += 1.06, yOffset, 1.1, 0.3, fontSmall9,
                        alignRight);
                PutText(row.PredictedValue, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.BestFromAllLoop, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.BestPercPred, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                if (ShowZscore)
                    PutText(row.ZscorePre, xOffset += 1.44, yOffset, 1.1, 0.3,
                            fontSmall9,
                            alignRight);

                PutText(row.Pre1, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.Pre2, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.Pre3, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);

                PutText(row.Post, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.PostPercPred, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
                PutText(row.PostChg, xOffset += 1.44, yOffset, 1.1, 0.3,
                        fontSmall9,
                        alignRight);
            }
        }

        /// <summary>
        /// Titles follow putTableRow's order and start positions: LLN at 4.6 and then steps of 1.95
        /// without post, or 4.26 and then steps of 1.44 with post; ZScore is inserted only when
        /// ShowZscore is set.
        /// </summary>
        private void putTableHeader(double yOffset, bool withPOST)
        {
            double xOffset = 1;
            if (!withPOST)
            {
                PutText(RenteVel.strings.Parameters, 1, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);

                // xOffset starts at 1, so += 3.6 puts LLN at 4.6.
                PutText(RenteVel.strings.LLN, xOffset += 3.6, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                PutText(RenteVel.strings.Pred, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PRE, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PercPred, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8,
                        alignCenter);
                if (ShowZscore)
                    PutText(RenteVel.strings.ZScore, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                PutText(RenteVel.strings.PRE1, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PRE2, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PRE3, xOffset += 1.95, yOffset, 1.85, 0.3, fontHeaderGray8,
                        alignCenter);
            }
            else
            {
                PutText(RenteVel.strings.Parameters, 1, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);
                PutText(RenteVel.strings.LLN, xOffset += 3.26, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.Pred, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PRE, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PercPred, xOffset += 1.44, yOffset, 1.44,
                        0.3,
                        fontHeaderGray8, alignCenter);
                if (ShowZscore)
                    PutText(RenteVel.strings.ZScore, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                PutText(RenteVel.strings.PRE1, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PRE2, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PRE3, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.POST, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8,
                        alignCenter);
                PutText(RenteVel.strings.PercPred, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                PutText(RenteVel.strings.PercChg, xOffset += 1.44, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
            }

        }

    }
}

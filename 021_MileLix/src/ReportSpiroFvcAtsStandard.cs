/*
 * Builds the spirometry FVC report by drawing onto the page surface inherited from ReportSpiro,
 * moving down the page with a running yOffset in centimetres. CreatePdf draws the date band,
 * z-score pictograms, flow-volume and volume-time charts, results table, info lines,
 * interpretation and an optional quadrant-matrix section, adding pages as the offset nears the
 * bottom. A POST value in the first row switches the pictograms, table header, rows and column
 * dividers together to the wider post layout. The final offset and page count go to
 * CreatePdfDocument.
 */
using BradeRio;
using RenteVel;
using System;
using System.IO;
using System.Linq;

namespace MileLix
{
    internal class ReportSpiroFvcAtsStandard : ReportSpiro
    {
        public ReportSpiroFvcAtsStandard(PaperSize paperSize) : base(paperSize)
        {
        }
        public override Stream CreatePdf()
        {
            Header = strings.PulmonaryFunctionTestResults;

            // Both limits come from the paper height: maxPageOffset leaves 2 cm at the bottom of
            // any page and maxTableOffset leaves 12 cm on the first page, so a 29.7 cm page gives
            // 27.7 and 17.7.
            double maxPageOffset = PageHeightCm - 2;
            double maxTableOffset = PageHeightCm - 12;
            int pageCounter = 1;

            double yOffset = 6;

            DrawboxRadius(0.5, 0.75, 20, 0.75, 15);
            PutText(strings.TrialDate + " " + DateTime, 0.4, yOffset, 19.1, 0.5, fontHeader10, alignLeft);
            yOffset += 0.45;

            DrawLineHorizontal(0.4, yOffset, 19.1);

            yOffset += 0.75;
            // An empty row list, or a first row whose Post is empty or a single space, gets pre
            // arrows only; otherwise the post z-scores are passed too and drawn as up arrows.
            if (Rows.Count == 0 || Rows[0].Post == " " || Rows[0].Post == "")
            {
                DrawZscorePictograms(0.4, yOffset, PictogramParam1Name, PictogramParam1Zscore,
                    PictogramParam2Name, PictogramParam2Zscore, PictogramParam3Name, PictogramParam3Zscore);
            }
            else
            {
                DrawZscorePictograms(0.4, yOffset, PictogramParam1Name, PictogramParam1Zscore,
                    PictogramParam2Name, PictogramParam2Zscore, PictogramParam3Name, PictogramParam3Zscore, 
                    PictogramParam1ZscorePost, PictogramParam2ZscorePost, PictogramParam3ZscorePost);
            }
            yOffset += 2.3; // space for pictograms
            DrawLineHorizontal(0.4, yOffset, 19.1);

            // Flow-Volume Curve
            drawImage(ChartFlowVolume, 11.1, 5.7, 10, 12);

            drawImage(ChartVolumeTime, 5, Rows.Count < 12 ? 17.2 : 21, 16.2, 5.1);
            PutCurvesLegend(PreCurvesNumber, PostCurvesNumber, 19, 5.4, 19, 17.7);

            // True only when a first row exists and its Post is neither empty nor a single space;
            // this one flag picks the column layout for the header, every row and the dividers.
            bool withPOST = Rows.Count > 0 && Rows[0].Post != " " && Rows[0].Post != "";
            yOffset += 0.5;

            // The header sits at 10 cm (6 + 0.45 + 0.75 + 2.3 + 0.5) and the first row at 10.5 cm;
            // yTableStartOffset marks where the column dividers begin.
            PutTableHeader(yOffset, withPOST);
            yOffset += 0.5;
            double yTableStartOffset = yOffset;
            // Becomes true once the table has been split onto a second page, which later
            // suppresses the separate page break for tables of 12 or more rows.
            bool onePageTable = false;
            foreach (ReportSpiroRow row in Rows)
            {
                PutTableRow(row, withPOST, yOffset);
                yOffset += 0.4;

                // Only page one is checked, so the table splits at most once: starting at 10.5 cm
                // with 0.4 cm per row and a 17.7 cm limit, the break comes after about the 18th
                // row, and any further rows continue on page two.
                if (pageCounter == 1 && yOffset >= maxTableOffset)
                {
                    onePageTable = true;
                    // The dividers for the rows already drawn are closed before AddPage, since
                    // they run from yTableStartOffset to the current offset on this page.
                    DrawTableVerticalLines(withPOST, yTableStartOffset, yOffset);
                    AddPage(); // BEGIN 2ND PAGE
                    PutText(strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                    pageCounter++;
                    // The continued table restarts at 2 cm under a repeated header, and the
                    // divider start is reset so the final DrawTableVerticalLines covers only the
                    // page-two rows.
                    yOffset = 2;
                    PutTableHeader(yOffset, withPOST);
                    yOffset += 0.5;
                    yTableStartOffset = yOffset;
                }
            }


            DrawTableVerticalLines(withPOST, yTableStartOffset, yOffset);

            // Info lines
            yOffset += 0.2;
            string extraString = "";
            // A non-empty SecondPredicted string splits the info into two lines: BTPS and
            // temperatures, with the bronchodilator right-aligned on that same row, then both
            // predicted sets with the position. Otherwise everything goes on one line and the
            // bronchodilator is not printed.
            string secondpred = SecondPredicted.ToString();
            if (Position != null)
                extraString = " - " + strings.Position + ": " + Position;

            if (secondpred != null && secondpred != "")
            {
                PutText(strings.BTPS + " " + Btps + " " + TempCelsius + " °C (" + TempFahrenheit + " °F)",
                            0.4, yOffset, 19.1, 0.3, fontExtraSmallGray7, alignLeft);

                if (BronchoDilator != null)
                {
                    PutText(strings.BronchoDilator + " : " + BronchoDilator,
                        2, yOffset - 0.025, 9.8, 0.5, fontHeaderGray8, alignRight);
                }

                yOffset += 0.3;
                PutText(strings.Predicted + " " + Predicted + " " + secondpred + " " + extraString,
                        0.4, yOffset, 19.1, 0.3, fontExtraSmallGray7, alignLeft);
            }
            else
            {
                PutText(strings.BTPS + " " + Btps + " " + TempCelsius + " °C (" + TempFahrenheit + " °F) - " + strings.Predicted + " " + Predicted + extraString,
                        0.4, yOffset, 19.1, 0.3, fontExtraSmallGray7, alignLeft);
            }

            if (ShowTestQualityGrade)
            {
                yOffset += 0.3;
                string qcg = GetQcgString();
                PutText(qcg, 0.4, yOffset, 19.1, 0.3, fontExtraSmallGray7, alignLeft);
            }

            if (DeviceType == BradeRio.DeviceType.SMARTONE)
            {
                yOffset += 0.3;
                string calibrationInfo = GetCalibrationInfo();
                PutText(calibrationInfo, 0.6, yOffset, 19.1, 0.3, fontExtraSmallGray7, alignLeft);
            }

            yOffset += 0.6;

            // Interpretation Text
            if (ShowInterpretation)
            {
                PutText(strings.Interpretation, 0.4, yOffset, 4, 0.4, fontHeader10, alignLeft);

                yOffset += 0.15;
                DrawInterpretationTrafficLight(6, yOffset, InterpretationTrafficLightPosition);
                yOffset += 0.3;

                DrawLineHorizontal(0.4, yOffset, 10);
                yOffset += 0.1;
            
                PutText(Interpretation + "\n" + BronchoDilatationAnalysis, 0.4, yOffset, 8, 1, fontExtraSmall7, alignLeft);
            }

            // With 12 or more rows and no table split, the remaining sections move to a new page
            // at 2 cm; this break does not repeat the trial date.
            if (Rows.Count > 11 && !onePageTable)
            {
                AddPage(); // BEGIN 3RD PAGE
                pageCounter++;
                yOffset = 2;
            }

            
            if (ChartQuadrantMatrix != null)
            {
                // The section takes 1 cm above the title box, 1 cm more to the image top and 13 cm
                // for the 12 cm image. Only the 13 cm after the first step is checked: at 14 cm
                // the offset becomes 15, and 15 + 13 > 27.7 forces a new page.
                int quadrantMatrixAditionalSpace = 1;
                double matrixAlternateSectionHeight = 13;
                yOffset += quadrantMatrixAditionalSpace;

                if (yOffset + matrixAlternateSectionHeight > maxPageOffset)
                {
                    AddPage();
                    pageCounter++;
                    yOffset = 2;
                }

                DrawboxRadius(0.5, yOffset, 20, 0.75, 15);
                PutText(strings.QuadrantMatrixReportSectionTitle, 1, yOffset + 0.15, 6, 0.5, fontHeaderBlue10, alignLeft);
                yOffset += quadrantMatrixAditionalSpace;
                drawImage(ChartQuadrantMatrix, 1.55, yOffset, 18, 12);
                yOffset += matrixAlternateSectionHeight;
            }

            // When the offset is within 2 cm of maxPageOffset, a new page is started at 2 cm with
            // the trial date repeated.
            if (yOffset + 2 >= maxPageOffset)
            {
                AddPage(); // BEGIN 3RD PAGE
                PutText(strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                pageCounter++;
                yOffset = 2;
            }

            // A report that stays on page one always passes the fixed offset 22.5, whatever its
            // content height.
            if (pageCounter == 1)
                yOffset = 22.5;

            return CreatePdfDocument(yOffset, pageCounter);
        }

        /// <summary>
        /// Draws three bars 0.6 cm apart under LLN and Predicted captions, then the scale legend.
        /// Post z-scores default to 1000, which DrawZscorePictogram reads as no post value, so it
        /// draws no POST label or up arrow. If all three pre z-scores are exactly 0, nothing is
        /// drawn, legend included, though the caller still moves down 2.3 cm.
        /// </summary>
        private void DrawZscorePictograms(double x, double y, string param1, double zScore1, 
            string param2, double zScore2, string param3, double zScore3, double zScorePost1=1000, double zScorePost2 = 1000, double zScorePost3 = 1000)
        {
            if (zScore1==0 && zScore2==0 && zScore3== 0)
                return;
            
            double h = 0.2; // hight of the pictogram
            double w = 0.8; // width of the pictogram
            double dy = 0.6; // vertical distance between Pictograms
            
            // The captions are centred at 3.2w and 5.0w, near the dividers the bars draw at 3.355w
            // and 5w.
            PutText(strings.LLN, x + 1 + w * 3.2 - 2, y - h - 0.3, 4, 0.2, fontExtraSmallGray6, alignCenter);
            PutText(strings.Predicted, x + 1 + w * 5.0 - 2, y - h - 0.3, 4, 0.2, fontExtraSmallGray6, alignCenter);
            DrawZscorePictogram(x, y, param1, h, w, zScore1, zScorePost1);
            DrawZscorePictogram(x, y + dy, param2, h, w, zScore2, zScorePost2);
            DrawZscorePictogram(x, y + dy*2, param3, h, w, zScore3, zScorePost3);
            DrawZscoreLegend(x, y + dy*2 +0.2, h, w);
        }
        /// <summary>
        /// After a 1 cm margin that holds the PRE/POST labels, the 8w bar spans z −5 to +3 at one w
        /// per unit. It is red from −5 to −4, orange from −4 to −2.5, yellow from −2.5 to −1.645
        /// and green from −1.645 to +3, with black dividers at −1.645 and 0.
        /// </summary>
        private void DrawZscorePictogram(double x, double y, string paramName, double h, double w, double zScorePre, double zScorePost)
        {
            PutText(strings.PRE, x, y - h + 0.07, 2, 0.2, fontExtraSmallGray6, alignLeft);
            if (zScorePost != 1000)
            {
                PutText(strings.POST, x, y + h - 0.07, 2, 0.2, fontExtraSmallGray6, alignLeft);
            }

            x++; // margin to the left
            Drawbox(x, y, w, h, Report.Color.Red, true);
            Drawbox(x + w * 1, y, w * 1.5, h, Report.Color.Orange, true);
            Drawbox(x + w * 2.5, y, w * 0.855, h, Report.Color.Yellow, true);
            Drawbox(x + w * 3.355, y, w * 4.645, h, Report.Color.LightGreen, true);
            DrawLineVerticalBlack(x + w * 3.355, y- 0.1, h + 0.2);
            DrawLineVerticalBlack(x + w * 5, y - 0.1, h + 0.2);

            PutText(paramName, x + w * 8 +0.2, y - 0.04, 2, 0.2, fontExtraSmall7, alignLeft);
            // Adding 5 maps z = −5 to the bar's left end, and clamping keeps 0..8: z = −2 gives 3,
            // an arrow at x + 2.4 cm when w is 0.8, while −7 or +4 pin the arrow to an end.
            zScorePre += 5; // Offset x
            if (zScorePre < 0)
                zScorePre = 0;
            if (zScorePre > 8)
                zScorePre = 8;
            DrawArrowDown(x + w * zScorePre, y, Report.Color.Black, true);
            // The post arrow uses the same mapping but points up from the bar's lower edge, so pre
            // and post marks sit on opposite sides.
            if (zScorePost != 1000)
            {
                zScorePost += 5; // Offset x
                if (zScorePost < 0)
                    zScorePost = 0;
                if (zScorePost > 8)
                    zScorePost = 8;
                DrawArrowUp(x + w * zScorePost, y + h, Report.Color.Black, true);
            }
        }

        /// <summary>
        /// Dividers use the same x steps as PutTableHeader and PutTableRow. The pre-only layout has
        /// them at 2.2, 4.2 and 6.2 cm, plus 8.2 cm with z-scores. With POST they fall every 1.2 cm
        /// from 2.0 cm, six of them or eight with z-scores.
        /// </summary>
        private void DrawTableVerticalLines(bool withPost, double yStartOffset, double yOffset)
        {
            double xOffset = 0.4;
            if (!withPost)
            {
                xOffset += 1.8;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);
                if (ShowZscore)
                {
                    xOffset += 2;
                    DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);
                }
            }
            else
            {
                xOffset += 1.6;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 1.2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 1.2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 1.2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 1.2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                xOffset += 1.2;
                DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                if (ShowZscore)
                {
                    xOffset += 1.2;
                    DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);

                    xOffset += 1.2;
                    DrawLineVertical(xOffset, yStartOffset, yOffset - yStartOffset);
                }
            }
        }

        private void PutTableRow(ReportSpiroRow row, bool withPost, double yOffset)
        {
            double xOffset = 0.4;
            string um;
            if (!withPost)
            {
                // The unit is appended in parentheses straight after the name, with no space,
                // unless ParameterUM is empty.
                um = row.ParameterUM == "" ? "" : "(" + row.ParameterUM + ")";
                PutText(row.ParameterName + um, xOffset, yOffset, 2.5, 0.3, fontExtraSmall7, alignLeft);

                xOffset += 1.6;
                PutText(row.BestFromAllLoop, xOffset, yOffset, 1.5, 0.3, fontExtraSmall7, alignRight);

                xOffset += 2;
                PutText(row.LLN, xOffset, yOffset, 1.5, 0.3, fontExtraSmall7, alignRight);

                // Here the z-score column goes before %Pred, which moves %Pred from 6.0 to 8.0 cm.
                if (ShowZscore)
                {
                    xOffset += 2;
                    PutText(row.ZscorePre, xOffset, yOffset, 1.5, 0.3, fontExtraSmall7, alignRight);
                }

                xOffset += 2;
                PutText(row.BestPercPred, xOffset, yOffset, 1.5, 0.3, fontExtraSmall7, alignRight);
            }
            else
            {
                um = row.ParameterUM == "" ? "" : "(" + row.ParameterUM + ")";
                PutText(row.ParameterName + um, xOffset, yOffset, 1.6, 0.3, fontExtraSmall7, alignLeft);

                xOffset += 1.6;
                PutText(row.BestFromAllLoop, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);

                xOffset += 1.2;
                PutText(row.LLN, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);

                if (ShowZscore)
                { 
                    xOffset += 1.2;
                    PutText(row.ZscorePre, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);
                }

                xOffset += 1.2;
                PutText(row.BestPercPred, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);

                xOffset += 1.2;
                PutText(row.Post, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);

                xOffset += 1.2;
                PutText(row.PostPercPred, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);

                // This step is always taken, and the second step only when ZscorePost is shown, so
                // PostChg lands at 8.0 cm without z-scores and 10.4 cm with them, one column after
                // PostPercPred either way.
                xOffset += 1.2;
                if (ShowZscore)
                {
                    PutText(row.ZscorePost, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);
                    xOffset += 1.2;
                }

                PutText(row.PostChg, xOffset, yOffset, 0.9, 0.3, fontExtraSmall7, alignRight);
            }
        }

        /// <summary>
        /// Column captions for the layout chosen by withPOST. In the pre-only layout they start 0.2
        /// cm right of the row values (a 1.8 step against 1.6), and the post z-score caption gets
        /// 1.4 cm of width instead of 1.2.
        /// </summary>
        private void PutTableHeader(double yOffset, bool withPOST)
        {
            double xOffset = 0.4;
            if (!withPOST)
            {
                PutText(strings.Parameters, xOffset, yOffset, 1.5, 0.3, fontHeaderGray8, alignLeft);

                xOffset += 1.8;
                PutText(strings.PRE, xOffset, yOffset, 2, 0.3, fontHeaderGray8, alignCenter);

                xOffset += 2;
                PutText(strings.LLN, xOffset, yOffset, 2, 0.3, fontHeaderGray8, alignCenter);

                if (ShowZscore)
                {
                    xOffset += 2;
                    PutText(strings.ZScore, xOffset, yOffset, 2, 0.3, fontHeaderGray8, alignCenter);
                }

                xOffset += 2;
                PutText(strings.PercPred, xOffset, yOffset, 2, 0.3, fontHeaderGray8, alignCenter);
            }
            else
            {
                PutText(strings.Parameters, xOffset, yOffset, 1.5, 0.3, fontHeaderGray8, alignLeft);

                xOffset += 1.6;
                PutText(strings.PRE, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);

                xOffset += 1.2;
                PutText(strings.LLN, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);
                if (ShowZscore)
                {
                    xOffset += 1.2;
                    PutText(strings.ZScore, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);
                }

                xOffset += 1.2;
                PutText(strings.PercPred, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);

                xOffset += 1.2;
                PutText(strings.POST, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);

                xOffset += 1.2;
                PutText(strings.PercPred, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);

                xOffset += 1.2;
                if (ShowZscore)
                {
                    PutText(strings.ZscorePost, xOffset, yOffset, 1.4, 0.3, fontHeaderGray8, alignCenter);
                    xOffset += 1.2;
                }
                PutText(strings.PercChg, xOffset, yOffset, 1.2, 0.3, fontHeaderGray8, alignCenter);
            }
        }

        // X,y left bottom corner of bars
        // h : hight of the pictogram
        // w : width of the pictogram
        private void DrawZscoreLegend(double x, double y, double h, double w)
        {
            // Uses the same 1 cm margin as DrawZscorePictogram so the labels −5 to 3 line up with
            // the bar's w steps; negative labels start 0.1 cm left of their tick and the others
            // 0.05 cm.
            x++;
            PutText(strings.ZScore, x + w * 8 + 0.2, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("-5", x + w * 0 - 0.1, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("-4", x + w * 1 - 0.1, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("-3", x + w * 2 - 0.1, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("-2", x + w * 3 - 0.1, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("-1", x + w * 4 - 0.1, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("0", x + w * 5 - 0.05, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("1", x + w * 6 - 0.05, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("2", x + w * 7 - 0.05, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
            PutText("3", x + w * 8 - 0.05, y + h + 0.1, 2, 0.2, fontExtraSmallGray6, alignLeft);
        }
    }
}

/*
 * Lays out the FVC spirometry PDF using the shared ReportSpiro drawing helpers. It draws a header
 * band, pictograms, the flow-volume and volume-time charts with their curve legend, optional
 * quality-grade and interpretation text, then the parameter table, footer lines and an optional
 * quadrant-matrix chart. A running vertical cursor, curY, and a page counter, pageNr, carry the
 * layout down the page and across page breaks, and both are handed to CreatePdfDocument at the
 * end. The chart streams, Rows and text properties must be set before CreatePdf is called, since
 * it only reads them.
 */
using BradeRio;
using RenteVel;
using System;

namespace MileLix
{
    class ReportSpiroFvc : ReportSpiro
    {
        public ReportSpiroFvc(PaperSize paperSize) : base(paperSize) { }
        public override System.IO.Stream CreatePdf()
        {
            // Vertical space kept for the quadrant-matrix section after its 1-unit title offset;
            // the image itself is 12 tall, so the cursor ends 1 unit below it.
            double chartHeight = 13;
            Header = strings.PulmonaryFunctionTestResults;
            DrawboxRadius(0.5, 0.75, 20.0, 0.75, 15);
            DrawPictogram(1.0, 5.7);
            //draw charts
            drawImage(ChartFlowVolume, 1.0, 6.40, 6.4, 8.8);
            drawImage(ChartVolumeTime, 7.8, 6.4, 12.3, 6.4);
            //chart legend
            PutCurvesLegend(PreCurvesNumber, PostCurvesNumber, 6.75, 6.00, 18.1, 6f);
            //put text
            if (ShowTestQualityGrade)
            {
                string qcgstring = GetQcgString();
                // A variability of "-1" means there is nothing to show: the grade then takes one
                // 0.4-high line at 13.10 instead of a 1-high, two-line block starting at 12.90.
                if (VariabilityFEV1 != "-1")
                {
                    PutText(qcgstring + "  \n" + strings.Variability + ": FEV1=" +
                            VariabilityFEV1 + "(" + VariabilityFEV1perc + "%), FVC="
                            + VariabilityFVC + "(" + VariabilityFVCperc + "%)", 7.80, 12.90, 12.3, 1, fontSmall9, alignLeft);
                }
                else
                {
                    PutText(qcgstring, 7.80, 13.10, 12.3, 0.4, fontSmall9, alignLeft);
                }
                PutText(
                        strings.AcceptableTrials + ": " + AccetableTrials, 7.80, 13.70,
                        12.3, 0.4, fontSmall9, alignLeft);
            }
            if (ShowInterpretation)
            {
                PutText(strings.Interpretation, 7.80, 14.20, 7.0, 0.4, fontHeader10, alignLeft);
                DrawInterpretationTrafficLight(15.55, 14.35, InterpretationTrafficLightPosition);
                //draw line
                DrawLineHorizontal(7.8, 14.65, 12.3);
                PutText(
                        Interpretation + "\n" + BronchoDilatationAnalysis, 7.80, 14.70, 12.3, 1.0, fontSmall9, alignLeft);
            }
            PutText(strings.TrialDate + " " + DateTime, 0.70, 16.00, 19.1, 0.5, fontHeader10, alignLeft);
            PutText("*", 19.7, 16.0, 0.2, 0.3, fontSmallRed9, alignRight);
            PutText(strings.BestValues, 16.7, 16.00, 3, 0.3, fontSmall9, alignRight);
            DrawLineHorizontal(0.7, 16.45, 19.1);
            //table
            double curY = 0;
            double maxY = (PageHeightCm - 2);
            int pageNr = 1;
            // POST columns appear only when the first row's Post is neither a single blank nor
            // empty; DrawPictogram uses the inverse of this test, so the pictograms and the table
            // agree.
            bool withPost = Rows.Count > 0 && Rows[0].Post != " " && Rows[0].Post != "";
            // Rows start 0.5 below the header at 17.2 and step down by 0.4, so the tenth row sits
            // at 20.8.
            curY = 16.7;
            PutTableHeaderStandard(curY, withPost);
            curY += 0.5;
            double startY = curY;
            foreach (var row in Rows)
            {
                PutTableRowWithBestPRE(row, withPost, curY);
                curY += 0.4;
                // On reaching maxY, the current page's column lines are closed from startY and a
                // new page gets the trial date at its top. The header is then redrawn at 2, so
                // rows resume at 2.5, and startY is reset so the next page's lines begin under its
                // own header.
                if (curY >= maxY)
                {
                    DrawTableVerticalLinesStandard(withPost, startY, curY);
                    AddPage();
                    PutText(strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                    ++pageNr;
                    curY = 2;
                    PutTableHeaderStandard(curY, withPost);
                    curY += 0.5;
                    startY = curY;
                }
            }
            // Closes the column lines of the last page, or of the only page if no break happened.
            DrawTableVerticalLinesStandard(withPost, startY, curY);
            curY += 0.2;
            string position = "";
            if (Position != null)
            {
                position = " - " + strings.Position + ": " + Position;
            }
            PutText(
                    strings.BTPS + " " + Btps + " - " + strings.Temperature + ": " + TempCelsius + " °C ("
                            + TempFahrenheit + " °F) - " + strings.Predicted + ": " + Predicted + " "
                            + SecondPredicted + position,
                    0.7, curY, 19.1, 0.3, fontHeaderGray8, alignLeft);
            curY += 0.4;
            if (BronchoDilator != null)
            {
                PutText(
                        strings.BronchoDilator + " : " + BronchoDilator,
                        0.7, curY, 10.0, 0.5, fontHeaderGray8, alignLeft);
            }
            curY += 0.15;
            // Calibration text is added only for this device type, one 0.4 step further down.
            if (DeviceType == DeviceType.Vmax229USB)
            {
                curY += 0.4;
                string calibrationInfoString = GetCalibrationInfo();
                PutText(calibrationInfoString, 1, curY, 19.1, 0.3, fontHeaderGray8, alignLeft);
            }
            //Add page with Quadrant matrix - conditional
            if (ChartQuadrantMatrix != null)
            {
                // The quadrant section needs 13 units below the cursor; if that would pass maxY,
                // the section moves to a fresh page starting at 2.
                if (curY + 13.0 > maxY)
                {
                    AddPage();
                    PutText(strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                    ++pageNr;
                    curY = 2;
                }
                DrawboxRadius(0.5, curY, 20.0, 0.75, 15);
                PutText(strings.QuadrantMatrixReportSectionTitle, 1, curY + 0.15, 6, 0.5, fontHeaderBlue10, alignLeft);
                curY += 1;
                drawImage(ChartQuadrantMatrix, 1.55, curY, 18, 12);
                curY += chartHeight;
            }
            // Keeps at least 2 units free below the cursor, adding a page otherwise, before
            // CreatePdfDocument receives the final cursor and the page count.
            if (curY + 2.0 >= maxY)
            {
                AddPage();
                PutText(strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                ++pageNr;
                curY = 2;
            }
            return CreatePdfDocument(curY, pageNr);
        }
    }
}

/*
 * Lays out a spirometry FVC report as a PDF stream: CreatePdf draws the header area, two chart
 * images, a curve legend, optional quality and interpretation blocks, then a measured-values table
 * that flows onto extra pages. The table's content depends on whether the first row carries a post
 * value; that choice is passed to putTableHeader and putTableRow so both draw the same columns.
 * DisplayPatientData overrides the base class and fills the patient block in two label/value
 * columns. All placement uses absolute coordinates on the same scale as PageHeightCm. The running
 * yOffset and pageNumber end up in the base class's CreatePdfDocument, which returns the stream.
 */
using BradeRio.Properties;
using System;
using System.Windows;

namespace MileLix
{
    /// <summary>
    /// Everything it draws comes from properties, fonts and drawing helpers inherited from
    /// ReportSpiro; the class itself holds no fields.
    /// </summary>
    class ReportSpiroFvcSA : ReportSpiro
    {

        public ReportSpiroFvcSA(BradeRio.PaperSize paperSize) : base(paperSize)
        {
        }

        /// <summary>
        /// Draws in a fixed top-to-bottom order and returns the stream from CreatePdfDocument,
        /// given the last vertical position and the page count reached here.
        /// </summary>
        public override System.IO.Stream CreatePdf()
        {

            Header = RenteVel.strings.PulmonaryFunctionTestResults;

            DrawPictogram(1, 6);
            drawImage(ChartFlowVolume, 1, 6.4, 6.4, 8.8);
            drawImage(ChartVolumeTime, 7.8, 6.4, 12.3, 6.4);

            PutCurvesLegend(PreCurvesNumber, PostCurvesNumber, 6.2, 6.85, 18.6, 6.8);

            if (ShowTestQualityGrade)
            {
                // When VariabilityFEV1 equals the string "-1", the variability figures are left
                // out and only the grade string is printed.
                if (VariabilityFEV1 != "-1")
                {
                    PutText(GetQcgString() + "  \n" + RenteVel.strings.Variability + ": FEV1=" + VariabilityFEV1 + "(" + VariabilityFEV1perc + "%), FVC=" + VariabilityFVC + "(" + VariabilityFVCperc + "%)", 
                        7.8, 12.7, 12.3, 0.4, fontSmall9, alignLeft);
                }
                else
                {
                    PutText(GetQcgString(), 7.8, 12.7, 12.3, 0.4, fontSmall9, alignLeft);
                }
                // The quality lines sit 0.5 apart (12.7, 13.2, 13.7), so the interpretation title
                // below starts at 14.2.
                PutText(RenteVel.strings3.Repeatability + ": " + PrintRepeatableParams(), 7.8, 13.2, 12.3, 0.4, fontSmall9, alignLeft);
                PutText(RenteVel.strings.AcceptableTrials + ": " + AccetableTrials, 7.8, 13.7, 12.3, 0.4, fontSmall9, alignLeft);
            }
            if (ShowInterpretation)
            {
                PutText(RenteVel.strings.Interpretation, 7.8, 14.2, 7, 0.4, fontHeader10, alignLeft);
                DrawInterpretationTrafficLight(15.55, 14.35, InterpretationTrafficLightPosition);
                DrawLineHorizontal(7.8, 14.65, 12.3);
                // The interpretation box is 1 high from 14.7, so it ends at 15.7, just above the
                // trial-date line at 16.
                PutText(Interpretation + "\n" + BronchoDilatationAnalysis, 7.8, 14.7, 12.3, 1, fontSmall9, alignLeft);
            }

            PutText(RenteVel.strings.TrialDate + " " + DateTime, 1, 16, 19.1, 0.5, fontHeader10, alignLeft);
            DrawLineHorizontal(1, 16.45, 19.1);

            #region Draws Table MEASURED

            double yOffset = 0;
            // Bottom limit for table rows and for the closing check: once yOffset reaches it,
            // drawing moves to a new page.
            double maxValue = PageHeightCm - 2.0;
            var pageNumber = 1;
            

            // The post columns are chosen from the first row only: a Post that is empty or a
            // single space means no post columns for the whole table. The Count check keeps an
            // empty Rows list from being indexed and gives false.
            bool withPOST = Rows.Count > 0 && !(Rows[0].Post == " " || Rows[0].Post == "");
            // The table header starts at 16.7, just under the trial-date rule at 16.45, and rows
            // start 0.5 lower.
            yOffset = 16.7;
            putTableHeader(yOffset, withPOST);
            yOffset += 0.5;
            // Marks the top of the current page's table body so the vertical lines span only the
            // rows on that page.
            var tableHeaderYOffset = yOffset;

            foreach (ReportSpiroRow row in Rows)
            {
                putTableRow(row, withPOST, yOffset);
                yOffset += 0.4;
                // The check runs after a row is drawn, so a row can start just below maxValue.
                // With maxValue 27.7, the first page holds 27 rows: 17.2 + 26×0.4 = 27.6 is still
                // below the limit, and 17.2 + 27×0.4 = 28.0 triggers the break.
                if (yOffset >= maxValue)
                {
                    // The vertical lines must be drawn before AddPage, since they belong to the
                    // page being closed.
                    DrawTableVerticalLinesStandard(withPOST, tableHeaderYOffset, yOffset);
                    AddPage();
                    // Each continuation page repeats the trial date in small right-aligned text at
                    // the top.
                    PutText(RenteVel.strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                    pageNumber++;
                    // Rows on a new page restart at 2 under a repeated header, and
                    // tableHeaderYOffset is reset to the new body top.
                    yOffset = 2;
                    putTableHeader(yOffset, withPOST);
                    yOffset += 0.5;
                    tableHeaderYOffset = yOffset;
                }
            }

            // Closes the table on its last page, from that page's body top to the row position
            // reached.
            DrawTableVerticalLinesStandard(withPOST, tableHeaderYOffset, yOffset);

            #endregion

            yOffset += 0.2;

            // Position and pressure each add their " - label: value" segment only when not null,
            // so an absent value leaves no stray separator.
            string report_position = "";
            if (Position != null)
            {
                report_position = " - " + RenteVel.strings.Position + ": " + Position;
            }

            string pressure = Pressure == null ? "" : " - " + RenteVel.strings.Pressure + ": " + Pressure + " mmHg";

            // One gray footer line joins BTPS, both temperature scales, the optional pressure, the
            // predicted sets and the optional position.
            PutText(RenteVel.strings.BTPS + " " + Btps + " - "
                    + RenteVel.strings.Temperature + ": " + TempCelsius + " °C (" + TempFahrenheit + " °F)"
                    + pressure 
                    + " - " + RenteVel.strings.Predicted + ": " + Predicted + " " + SecondPredicted + report_position,
                1, yOffset, 19.1, 0.3, fontHeaderGray8, alignLeft);
            // The bronchodilator line adds 0.4 to yOffset only when that value is present.
            if (BronchoDilator != null)
            {
                yOffset += 0.4;
                PutText(RenteVel.strings.BronchoDilator + " : " + BronchoDilator, 1, yOffset, 10, 0.5, fontHeaderGray8, alignLeft);
            }
            yOffset += 0.6;

            // Makes sure at least 2 units remain between the yOffset handed to CreatePdfDocument
            // and maxValue; otherwise it opens a page, repeats the trial date and restarts at 2.
            if (yOffset + 2 >= maxValue)
            {
                AddPage();
                PutText(RenteVel.strings.TrialDate + " " + DateTime, 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                pageNumber++;
                yOffset = 2;
            }

            return CreatePdfDocument(yOffset, pageNumber);
        }

        /// <summary>
        /// The left column puts labels at 10.8 and values at 13.4; the right column puts labels at
        /// 16.5 and values at 18.3. Rows step down by 0.4 from 3.1.
        /// </summary>
        protected override void DisplayPatientData()
        {
            string correction;
            // A CorrectionValue of exactly 1 shows "-"; any other value is shown as a percentage,
            // e.g. 0.95 becomes "95%".
            if (CorrectionValue == 1)
                correction = "-";
            else correction = (CorrectionValue * 100).ToString() + "%";
            PutText(RenteVel.strings.PatientData, 10.8, 2.5, 9.3, 0.4, fontHeader10, alignLeft);
            DrawLineHorizontal(10.8, 2.95, 9.3);
            PutText(RenteVel.strings.PatientID + " ", 10.8, 3.1, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientCode, 13.4, 3.1, 3, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.Surname + " ", 10.8, 3.5, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientLastName, 13.4, 3.5, 3, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.Name + " ", 10.8, 3.9, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientName, 13.4, 3.9, 3, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.DateOfBirth + " ", 10.8, 4.3, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientDateOfBirth, 13.4, 4.3, 3, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.EthnicGroup + " ", 10.8, 4.7, 2.5, 0.3, fontSmall9, alignLeft);
            // When ethnicity display is off, a dash placeholder replaces the value, but the label
            // is still printed.
            string ethnic_group = ShowPatientEthnicity ? PatientEthnicGroup : "- - - ";
            PutText(ethnic_group, 13.4, 4.7, 3, 0.3, fontSmall9, alignLeft);
            
            PutText(RenteVel.strings.Smoke + " ", 10.8, 5.1, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientSmoke, 13.4, 5.1, 3, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.Worklist + " ", 10.8, 5.5, 2.5, 0.3, fontSmall9, alignLeft);
            PutText(PatientGroup, 13.4, 5.5, 3, 0.3, fontSmall9, alignLeft);
            //Recuadro derecha
            PutText(RenteVel.strings.Age + " ", 16.5, 3.1, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientAge, 18.3, 3.1, 1.8, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.Gender + " ", 16.5, 3.5, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientGender, 18.3, 3.5, 1.8, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.Height, 16.5, 3.9, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientHeight, 18.3, 3.9, 1.8, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.Weight, 16.5, 4.3, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientWeight, 18.3, 4.3, 1.8, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings3.Correction, 16.5, 4.7, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(correction, 18.3, 4.7, 1.7, 0.3, fontSmall9, alignLeft);
            
            // BMI is drawn before pack-year in the code, but sits below it on the page (5.5
            // against 5.1).
            PutText(RenteVel.strings.BMI + " ", 16.5, 5.5, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientBMI, 18.3, 5.5, 1.8, 0.3, fontSmall9, alignLeft);
            PutText(RenteVel.strings.PackYear + " ", 16.5, 5.1, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(PatientPackYear, 18.3, 5.1, 1.8, 0.3, fontSmall9, alignLeft);
            
            // This row uses a literal label rather than a resource string, and a wider value box
            // in fontNormal10.
            PutText("Company ", 16.5, 6.3, 1.7, 0.3, fontSmall9, alignLeft);
            PutText(Company, 18.3, 6.3, 3, 0.3, fontNormal10, alignLeft);
        }

        /// <summary>
        /// Builds the repeatability text used in CreatePdf. Each flagged parameter is appended with
        /// a " - " suffix, and the final suffix is cut by removing the last 3 characters. For
        /// example, FVC and FEV1 flagged gives "FVC - FEV1 - ", which becomes "FVC - FEV1"; nothing
        /// flagged gives "-". If the separator's length changes, the Remove count must change with
        /// it.
        /// </summary>
        public string PrintRepeatableParams()
        {
            string ret = string.Empty;
            string pre = string.Empty;
            string post = string.Empty;

            if (FvcPreRepeatability) pre = pre + resParameters.FVC + " - ";
            if (Fev1PreRepeatability) pre = pre + resParameters.FEV1 + " - ";
            if (VcPreRepeatability) pre = pre + resParameters.SVC + " - ";
            if (PefPreRepeatability) pre = pre + resParameters.PEF + " - ";
            if (!string.IsNullOrEmpty(pre)) pre = pre.Remove((pre.Length - 3));
            else pre = "-";
            ret = "       " + RenteVel.strings.PRE + ": " + pre;

            // The POST part is added only for a post trial, with the same suffix trimming and the
            // same "-" when nothing is flagged.
            if (IsPostTrial)
            {
                if (FvcPostRepeatability) post = post + resParameters.FVC + " - ";
                if (Fev1PostRepeatability) post = post + resParameters.FEV1 + " - ";
                if (VcPostRepeatability) post = post + resParameters.SVC + " - ";
                if (PefPostRepeatability) post = post + resParameters.PEF + " - ";
                ret = ret + "       " + RenteVel.strings.POST + ": ";
                if (!string.IsNullOrEmpty(post)) ret += post.Remove(post.Length - 3);
                else ret += "-";
            }
            return ret;
        }

        /// <summary>
        /// Column positions must match putTableHeader. Without post, the LLN column lands at
        /// 1+2.6+1 = 4.6, as in the header. With post, it lands at 1+2.2+1.06 = 4.26, also
        /// matching. Values are right-aligned in boxes narrower than the header steps.
        /// </summary>
        private void putTableRow(ReportSpiroRow row, bool withPost, double yOffset)
        {
            double offsetX = 1;
            if (!withPost)
            {
                PutText(row.ParameterName, offsetX, yOffset, 2.5, 0.3, fontSmall9, alignLeft);
                offsetX += 2.6;
                // The unit is drawn 0.05 lower in the smaller font so it lines up with the 9-point
                // text beside it.
                PutText(row.ParameterUM, offsetX, yOffset + 0.05, 0.9, 0.3, fontExtraSmall7, alignLeft);
                offsetX += 1;
                PutText(row.LLN, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                offsetX += 1.95;
                PutText(row.PredictedValue, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                offsetX += 1.95;
                PutText(row.BestFromAllLoop, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                offsetX += 1.95;
                PutText(row.BestPercPred, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                // The Z-score column is inserted only when ShowZscore is set, shifting every later
                // column right by one step.
                if (ShowZscore)
                {
                    offsetX += 1.95;
                    PutText(row.ZscorePre, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                }
                offsetX += 1.95;
                PutText(row.Pre1, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                offsetX += 1.95;
                PutText(row.Pre2, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
                offsetX += 1.95;
                PutText(row.Pre3, offsetX, yOffset, 1.4, 0.3, fontSmall9, alignRight);
            }
            else
            {
                PutText(row.ParameterName, offsetX, yOffset, 2.5, 0.3, fontSmall9, alignLeft);
                offsetX += 2.2;
                PutText(row.ParameterUM, offsetX, yOffset + 0.05, 0.9, 0.3, fontExtraSmall7, alignLeft);
                offsetX += 1.06;
                PutText(row.LLN, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.PredictedValue, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.BestFromAllLoop, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.BestPercPred, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                if (ShowZscore)
                {
                    offsetX += 1.44;
                    PutText(row.ZscorePre, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                }
                offsetX += 1.44;
                PutText(row.Pre1, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.Pre2, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.Pre3, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.Post, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.PostPercPred, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                offsetX += 1.44;
                PutText(row.PostChg, offsetX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
            }
        }

        /// <summary>
        /// Draws the header row in the same columns as putTableRow, centered in boxes one step
        /// wide. The Parameters cell spans both the name and unit columns of the rows.
        /// </summary>
        private void putTableHeader(double yOffset, bool withPOST)
        {
            double offsetX = 1;
            if (!withPOST)
            {
                PutText(RenteVel.strings.Parameters, offsetX, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);
                offsetX += 3.6;
                PutText(RenteVel.strings.LLN, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.95;
                PutText(RenteVel.strings.Pred, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.95;
                PutText(RenteVel.strings.PRE, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.95;
                PutText(RenteVel.strings.PercPred, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                // Must be tested the same way as in putTableRow, or every header after PercPred
                // would sit one step away from its values.
                if (ShowZscore)
                {
                    offsetX += 1.95;
                    PutText(RenteVel.strings.ZScore, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                }
                offsetX += 1.95;
                PutText(RenteVel.strings.PRE1, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.95;
                PutText(RenteVel.strings.PRE2, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.95;
                PutText(RenteVel.strings.PRE3, offsetX, yOffset, 1.85, 0.3, fontHeaderGray8, alignCenter);
            }
            else
            {
                PutText(RenteVel.strings.Parameters, offsetX, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);
                offsetX += 3.26;
                PutText(RenteVel.strings.LLN, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.Pred, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.PRE, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.PercPred, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                if (ShowZscore)
                {
                    offsetX += 1.44;
                    PutText(RenteVel.strings.ZScore, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                }
                offsetX += 1.44;
                PutText(RenteVel.strings.PRE1, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.PRE2, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.PRE3, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.POST, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.PercPred, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
                offsetX += 1.44;
                PutText(RenteVel.strings.PercChg, offsetX, yOffset, 1.44, 0.3, fontHeaderGray8, alignCenter);
            }
        }
    }

}

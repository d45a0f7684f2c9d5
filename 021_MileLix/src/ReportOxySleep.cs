/*
 * Builds a one-page sleep oximetry report as a PDF stream. The caller sets the string and
 * chart-stream properties, then calls CreatePdf. CreatePdf draws the same header band, three chart
 * images and three boxed columns as the 6MWT report. Here the middle column lists
 * desaturation-event statistics and the right column adds T40/T120 and a pulse variation index.
 * All values are printed as given, and one running vertical cursor positions the rows of every
 * column.
 */
using System;
using System.Text.Json;
using System.Linq;


namespace MileLix
{
    /// <summary>
    /// Report Oxy
    /// </summary>
    internal class ReportOxySleep : ReportOxy
    {
        #region Constructores
        /// <summary>
        /// Only passes the paper size to ReportOxy, so all properties start null.
        /// </summary>
        public ReportOxySleep(BradeRio.PaperSize paperSize) : base(paperSize)
        {
        }
        #endregion

        #region Propiedades

        /// <summary>
        /// Declared here, these names are the ones CreatePdf reads. For example, TimeAnalized,
        /// Spo2mean, Spo2base, BpmMean and BpmBase resolve to these properties rather than to any
        /// inherited member with the same name.
        /// </summary>
        public string DeltaIndex { get; set; }
        public string VariationIndexPulseRate { get; set; }
        public string TimeAnalized { get; set; }
        public string RecordingTime { get; set; }
        public string Spo2mean { get; set; }
        public string Spo2base { get; set; }
        public string Spo2Min { get; set; }
        public string Spo2Max { get; set; }
        public string Spo2T90Time { get; set; }
        public string Spo2T89Time { get; set; }
        public string Spo2T88Time { get; set; }
        public string Spo2T90perc { get; set; }
        public string Spo2T89perc { get; set; }
        public string Spo2T88perc { get; set; }
        public string Spo2T2Time { get; set; }
        public string Spo2T4Time { get; set; }
        public string Spo2T2Perc { get; set; }
        public string Spo2T4Perc { get; set; }

        public string BpmMean { get; set; }
        public string BpmBase { get; set; }

        /// <summary>
        /// Oxygen-desaturation figures shown in the middle column, each at x 12.2 beside its
        /// localized label.
        /// </summary>
        public string Spo2odiIndex { get; set; }
        public string Spo2odiSupine { get; set; }
        public string Spo2odiNonSupine { get; set; }
        public string Spo2meanDesaturationDuration { get; set; }
        public string Spo2nod4 { get; set; }
        public string Spo2nod89 { get; set; }
        public string Spo2nod90 { get; set; }

        /// <summary>
        /// Values for the right column's T40 and T120 rows, printed without a percent suffix,
        /// unlike BradycardiaPerc and TachycardiaPerc.
        /// </summary>
        public string BpmT40 { get; set; }
        public string BpmT120 { get; set; }
        public string BpmMin { get; set; }
        public string BpmMax { get; set; }
        public string BradycardiaPerc { get; set; }
        public string TachycardiaPerc { get; set; }

        /// <summary>
        /// Desaturation statistics for the middle column. TotalDesaturationEvents is printed first,
        /// at the column top.
        /// </summary>
        public string TotalDesaturationEvents { get; set; }
        public string MaxDurationDesaturation { get; set; }
        public string DesaturationPeak { get; set; }
        public string MeanDesaturation { get; set; }

        public string Spo2t90perc { get; set; }

        /// <summary>
        /// Drawn at the same bands as in the 6MWT report: position from y 10.3, VMU from 13.05.
        /// </summary>
        public System.IO.Stream ChartPosition { get; set; }
        public System.IO.Stream ChartVmu { get; set; }

        #endregion

        #region Metodos Publicos
        /// <summary>
        /// Crea el Report
        /// </summary>
        /// <returns></returns>
        public override System.IO.Stream CreatePdf()
        {
            // Corner radius shared by every box on the page.
            int radiusParam = 15;
            // The title text also heads the middle column.
            Header = RenteVel.strings2.SleepOxi;

            //fila header
            DrawboxRadius(0.5, 0.75, 20, 0.75, radiusParam);
            PutText(RenteVel.strings.DateHour + DateTime, 8, 0.85, 6, 0.5, fontHeaderBlue10, alignLeft);
            // TimeAnalized here is this class's own property.
            PutText(RenteVel.strings.TotalValidTimeAnalyzed + " : " + TimeAnalized, 14, 0.85, 8, 0.5, fontHeaderBlue10, alignLeft);
            //base             
            PutText("SpO2 - BPM", 1, 6.15, 19, 0.5, fontHeader10, alignCenter);
            // The whole interval text comes from RecordingIntervalSleep, with no fixed value
            // appended.
            PutText(RenteVel.strings2.RecordingIntervalSleep , 9.5, 6.15, 10.1, 0.5, fontExtraSmall7, alignRight);
          
            //oximetria results
            DrawboxRadius(0.5, 5.25, 20, 0.75, radiusParam);
            PutText(RenteVel.strings.OximetryResults, 1, 5.35, 10, 2, fontHeaderBlue10, alignLeft);
            //chart spo2/bpm
            drawImage(ChartSpO2bpm, 1.55, 6.75, 18, 3.5);
            //chart position
            PutText(RenteVel.strings.Position, 1, 9.75, 19, 0.5, fontHeader10, alignCenter);
            drawImage(ChartPosition, 0.9, 10.3, 18.1, 2.5);
            //chart Vmu
            PutText("VMU", 1.4, 12.6, 18.4, 0.5, fontHeader10, alignCenter);
            drawImage(ChartVmu, .5, 13.05, 20, 2.5);
                        

            //fila column titles
            DrawboxRadius(0.5, 15.5, 6.5, 0.75, radiusParam);
            // The three columns have the same geometry as the 6MWT report, but titles and labels
            // are left-aligned, starting at x 1, 7.75 and 14.5.
            DrawboxRadius(7.25, 15.5, 6.5, 0.75, radiusParam);
            DrawboxRadius(14, 15.5, 6.5, 0.75, radiusParam);

            DrawboxRadius(0.5, 16.5, 6.5, 5.5, radiusParam);
            DrawboxRadius(7.25, 16.5, 6.5, 5.5, radiusParam);
            DrawboxRadius(14, 16.5, 6.5, 5.5, radiusParam);
            PutText(RenteVel.strings.SpO2Analysis, 1, 15.6, 7, 1.5, fontHeaderBlue10, alignLeft);
            PutText(RenteVel.strings2.SleepOxi, 7.75, 15.6, 7, 1.5, fontHeaderBlue10, alignLeft);
            PutText(RenteVel.strings.PulseRateAnalysis, 14.5, 15.6, 7, 1.5, fontHeaderBlue10, alignLeft);

            // The shared cursor starts at 16.75. The middle column prints at y − 0.15, giving
            // 16.6, 17.1, 17.6, 18.1, 18.6, 19.1 and 19.6 as the cursor reaches 16.75, 17.25 and
            // so on.
            double y = 16.75;
            //fila 16.75
            PutText(RenteVel.strings.SpO2Base, 1, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2base + " %", 3, y, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings2.TotalDesaturationEventSleep, 7.75, y-.15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(TotalDesaturationEvents, 12.2, y - .15, 1.0, 0.4, fontNormalGray10, alignLeft);
            PutText("Base", 14.5, y, 1.5, 0.4, fontNormal10, alignLeft);
            // Fonts for BpmBase, SpO2 min, max and mean, and DeltaIndex come from GetFontColor
            // with a category key and the value text.
            PutText(BpmBase, 16.5, y, 1.5, 0.4, GetFontColor("BpmBase", BpmBase), alignLeft);

            //fila 17.25
            y = y + .5;
            PutText(RenteVel.strings.Min, 1, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2Min + " %", 3, y, 1.5, 0.4, GetFontColor("SpO2Values", Spo2Min), alignLeft);
            PutText(RenteVel.strings.Max, 4.25, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2Max + " %", 5.75, y, 1.5, 0.4, GetFontColor("SpO2Values", Spo2Max), alignLeft);
            PutText(RenteVel.strings2.ODIDesaturationIndexSleep , 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(Spo2odiIndex , 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.Min, 14.5, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMin, 16.5, y, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.Max, 17.75, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMax, 19.25, y, 1.5, 0.4, fontNormalGray10, alignLeft);

            //fila 17.75
            y = y + .5;
            PutText(RenteVel.strings.SpO2Average, 1, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2mean + " %", 3, y, 1.5, 0.4, GetFontColor("SpO2Values", Spo2mean), alignLeft);
            PutText(RenteVel.strings2.SupinePositionODISleep, 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(Spo2odiSupine, 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);            
            PutText(RenteVel.strings.PulseRateAverage, 14.5, y, 5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMean, 19.25, y, 1.5, 0.4, fontNormalGray10, alignLeft);
            
            //fila 18.25
            DrawLineHorizontal(14.5, y + 0.75, 5.5);
            y = y + .5;
            PutText("T40 (<= 40 BPM)", 14.5, y + 0.5, 4, 0.4, fontNormal10, alignLeft);
            PutText(BpmT40, 19.25, y + .5, 2, 0.4, fontNormalGray10, alignLeft);            
            PutText(RenteVel.strings2.NonSupinePositionODISlepp, 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(Spo2odiNonSupine , 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);

            //fila 18.5
            y = y + .2;
            PutText("T90 (<90%)", 1, y, 2, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T90perc + " %", 3.5, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T90Time, 5.25, y, 2, 0.4, fontNormalGray10, alignLeft);

            //fila 18.75
            y = y + .3;
            PutText("T120 (> 120 BPM)", 14.5, y + 0.5, 4, 0.4, fontNormal10, alignLeft);
            PutText(BpmT120, 19.25, y + 0.5, 1.5, 0.4, fontNormalGray10, alignLeft);
            // This rule is at 18.75 + 1.25 = 20.0, between T120 and Bradycardia (19.25 + 1 =
            // 20.25).
            DrawLineHorizontal(14.5, y + 1.25, 5.5);
            PutText(RenteVel.strings2.MeanDurationSleep, 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(Spo2meanDesaturationDuration , 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);

            //fila 19
            y = y + .2;
            PutText("T89 (<89%)", 1, y, 2, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T89perc + " %", 3.5, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T89Time, 5.25, y, 2, 0.4, fontNormalGray10, alignLeft);

            // After this step y is 19.25. The right column prints Bradycardia at 20.25, while the
            // middle column prints the longest duration at 19.1.
            y = y + .3;
            //fila 20              
            PutText(RenteVel.strings.Bradycardia, 14.5, y + 1, 5, 0.4, fontNormal10, alignLeft);
            PutText(BradycardiaPerc + " %", 19.4, y + 1, 1.2, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings2.LongestDurationSleep, 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(MaxDurationDesaturation , 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);           
            
           //fila 20.25
            y = y + .2;
            PutText("T88 (<88%)", 1, y, 2, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T88perc + " %", 3.5, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T88Time, 5.25, y, 2, 0.4, fontNormalGray10, alignLeft);
            
            //fila 20.5            
            y = y + .3;
            PutText(RenteVel.strings.Tachycardia, 14.5, y + 1, 5, 0.4, fontNormal10, alignLeft);
            PutText(TachycardiaPerc + " %", 19.4, y + 1, 1.2, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings2.DesaturationPeakSleep , 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(DesaturationPeak , 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);
            
            //fila 20.75
            y = y + .4;
            PutText("T2 (Spo2 >= 2%)", 1, y, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T2Perc + " %", 3.8, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T2Time, 5.25, y, 2, 0.4, fontNormalGray10, alignLeft);            
            y = y + .1;
            PutText(RenteVel.strings2.MeanDesaturationSleep , 7.75, y - .15, 4.0, 0.4, fontNormal10, alignLeft);
            PutText(MeanDesaturation , 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);
            //fila 21
            y = y + .4;
            PutText("T4 (Spo2 >= 4%)", 1, y, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T4Perc + " %", 3.8, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T4Time, 5.25, y, 2, 0.4, fontNormalGray10, alignLeft);
            y = y + .1;
            PutText("NOD 4[D Spo2] >=4 %]", 7.75, y - .15, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2nod4, 12.2, y - .15, 1, 0.4, fontNormalGray10, alignLeft);
            //fila 21.25            
            y = y + .5;
            PutText("NOD 89[<89 %]", 7.75, y - 0.2, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2nod89, 12.2, y - 0.2, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.VariationIndexPulseRate , 14.5, y + 0, 5, 0.4, fontNormal10, alignLeft);
            PutText(VariationIndexPulseRate, 19.4, y + 0, 1, 0.4, fontNormalGray10, alignLeft);
            //fila 21.70
            y = y + .1;
            PutText("Delta Index (12s)", 1, y, 4, 0.4, fontNormal10, alignLeft);
            PutText(DeltaIndex, 5.25, y, 1, 0.4, GetFontColor("DeltaIndex", DeltaIndex), alignLeft);
            // At 21.75, the 0.3 lift puts NOD 90 at 21.45. With its 0.4 height it ends at 21.85,
            // inside the body box that ends at 22.0.
            y = y + .4;//fila 22.1 
            PutText("NOD 90[<90%;Nadir <86%]", 7.75, y - .3, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2nod90 , 12.2, y - .3, 1, 0.4, fontNormalGray10, alignLeft);
            
            
            // The page is handed to the base class's CreatePdfDocument, and its stream is
            // returned.
            return CreatePdfDocument(22.5, 1);
        }
        #endregion

    }//fin clase ReportOxySleep
}//fin namespace MileLix

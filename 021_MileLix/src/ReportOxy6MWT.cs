/*
 * Builds a one-page 6MWT oximetry report as a PDF stream. The caller first fills the string and
 * chart-stream properties, then calls CreatePdf. CreatePdf sets the page title, draws rounded
 * boxes, three chart images and a three-column table of SpO2, walk and pulse-rate values through
 * the base class's drawing helpers, then returns the stream from CreatePdfDocument. Every value
 * arrives as ready-made text and is printed without parsing or checks. All table rows are placed
 * from one running vertical cursor, so the three columns depend on each other's spacing.
 */
namespace MileLix
{
    /// <summary>
    /// Report Oxy6mwt
    /// </summary>
    internal class ReportOxy6MWT : ReportOxy
    {
        /// <summary>
        /// Only forwards the paper size to ReportOxy, so every string and stream property below
        /// stays null until the caller assigns it.
        /// </summary>
        public ReportOxy6MWT(BradeRio.PaperSize paperSize) : base (paperSize)
        { }
        
        /// <summary>
        /// Printed verbatim by CreatePdf. Where a suffix is appended, as with Spo2End + " %", a
        /// null value still prints the suffix alone, because C# string concatenation treats null as
        /// empty.
        /// </summary>
        public string SpO2DeltaIndex { get; set; }
        public string Spo2End { get; set; }
        public string Vmu{ get; set; }
        public string Steps { get; set; }
        public string Spo2Min { get; set; }
        public string Spo2Max { get; set; }
        public string Spo2T2Time { get; set; }
        public string Spo2T4Time { get; set; }
        public string Spo2T2Perc { get; set; }
        public string Spo2T4Perc { get; set; }
       
        /// <summary>
        /// Pulse-rate values for the right-hand column. BpmBase and BpmMean are printed beside them
        /// but are inherited, not declared here.
        /// </summary>
        public string BpmEnd { get; set; }
        public string BpmMin { get; set; }
        public string BpmMax { get; set; }

        /// <summary>
        /// Walk-column values. The predicted distances print with their percentage in parentheses;
        /// for example, DistancePredicted "450" and DistancePredictedPerc "90" give "450 (90%)".
        /// </summary>
        public string Distance { get; set; }
        public string DistancePredicted { get; set; }
        public string DistancePredictedMin { get; set; }
        public string DistancePredictedPerc { get; set; }
        public string DistancePredictedMinPerc { get; set; } 
        public string Auc { get; set; }
        public string Oxygen { get; set; }
        public string O2Gap { get; set; }
        /// <summary>
        /// Each Start/End/CHG triplet prints at x 10.75, 11.75 and 12.75, under the headings placed
        /// at 10.5, 11.7 and 12.5.
        /// </summary>
        public string DyspneaStart { get; set; }    
        public string DyspneaEnd { get; set; }
        public string DyspneaCHG { get; set; }
        public string FatigueStart { get; set; }
        public string FatigueEnd { get; set; }
        public string FatigueCHG { get; set; }
        public string BloodPressStart { get; set; }
        public string BloodPressEnd { get; set; }
        public string Spo2T90Time { get; set; }
        public string Spo2T89Time { get; set; }
        public string Spo2T88Time { get; set; }        
        /// <summary>
        /// The percentage and time pairs fill the T40 and T120 rows, and the event counts fill the
        /// Bradycardia and Tachycardia rows.
        /// </summary>
        public string BradycardiaPerc { get; set; }
        public string TachycardiaPerc { get; set; }
        public string BradycardiaTime { get; set; }
        public string TachycardiaTime { get; set; }
        public string BradycardiaEvents { get; set; }
        public string TachycardiaEvents { get; set; }

        public string WalkTime { get; set; }
        public string RestTime { get; set; }
        public string PostWalkTime { get; set; }
        /// <summary>
        /// Images drawn into fixed bands below the SpO2/BPM chart. The position chart fills y 10.3
        /// to 12.8, and the VMU chart spans the full 20-unit width from y 13.05.
        /// </summary>
        public System.IO.Stream ChartPosition { get; set; }
        public System.IO.Stream ChartVmu { get; set; }

        #region Metodos Publicos
        /// <summary>
        /// Crea el Report
        /// </summary>
        /// <returns></returns>
        public override System.IO.Stream CreatePdf()
        {
            // Corner radius shared by every DrawboxRadius call on the page.
            int radiusParam = 15;

            Header = RenteVel.strings.SixMWT;

            //fila header
            DrawboxRadius(0.5, 0.75, 20, 0.75, radiusParam);            
            // These texts sit inside the header band drawn at y 0.75. DateTime and TimeAnalized
            // are inherited members.
            PutText(RenteVel.strings.DateHour + DateTime, 8, 0.85, 6, 0.5, fontHeaderBlue10, alignLeft);
            PutText(RenteVel.strings.TotalValidTimeAnalyzed + " : " + TimeAnalized, 14, 0.85, 8, 0.5, fontHeaderBlue10, alignLeft);
            //base             
            PutText("SpO2 - BPM", 1, 6.1, 19, 0.5, fontHeader10, alignCenter);
            // The recording interval is fixed at 2 seconds in the printed text, appended to the
            // localized label.
            PutText( RenteVel.strings.RecordingInterval + " = 2(s)", 9.5, 6.15, 10.1, 0.5, fontExtraSmall7, alignRight);         
            //oximetria results
            DrawboxRadius(0.5, 5.25, 20, 0.75, radiusParam);            
            // The results band at y 5.25 tops the chart area. The SpO2/BPM chart below it runs
            // from 6.75 to 10.25, just above the position chart at 10.3.
            PutText(RenteVel.strings.OximetryResults, 1, 5.35, 10, 2, fontHeaderBlue10, alignLeft);
            //chart spo2/bpm
            drawImage(ChartSpO2bpm, 1.55, 6.75, 18, 3.5);
            //chart position
            PutText("Position", 1, 9.8, 19, 0.5, fontHeader10, alignCenter);
            drawImage(ChartPosition, 0.9, 10.3, 18.1, 2.5);
            //chart Vmu
            PutText("VMU", 1, 12.6, 19, 0.5, fontHeader10, alignCenter);
            drawImage(ChartVmu, 0.5, 13.05, 20, 2.5);
            
            //fila column titles
            DrawboxRadius(0.5, 15.5, 6.5, 0.75, radiusParam);        
            // The three columns are each 6.5 wide, at x 0.5, 7.25 and 14, with 0.25 gaps (0.5 +
            // 6.5 = 7.0). Title boxes are 0.75 high at 15.5, and the bodies run from 16.5 to 22.0.
            DrawboxRadius(7.25, 15.5, 6.5, 0.75,radiusParam);
            DrawboxRadius(14, 15.5, 6.5, 0.75, radiusParam);

            DrawboxRadius(0.5, 16.5, 6.5, 5.5, radiusParam);
            DrawboxRadius(7.25, 16.5, 6.5, 5.5, radiusParam);
            DrawboxRadius(14, 16.5, 6.5, 5.5, radiusParam);
            PutText(RenteVel.strings.SpO2Analysis, 0.7, 15.6, 6, 1.5, fontHeaderBlue10, alignCenter);
            PutText("6MWT", 7.45, 15.6, 6, 1.5, fontHeaderBlue10, alignCenter);
            PutText(RenteVel.strings.PulseRateAnalysis, 14.2, 15.6, 6, 1.5, fontHeaderBlue10, alignCenter);

            // One top coordinate is shared by all three columns, and each column adds its own
            // offset: the right column's T40 row uses y + 0.5, and the middle column's Actual row
            // uses y + 0.25. Changing any increment therefore moves every later item in every
            // column.
            double y = 16.75;
            //fila 16.75
            PutText(RenteVel.strings.SpO2Base, 0.7, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(SpO2base + " %", 3, y, 1.5, 0.4, fontNormalGray10, alignLeft);            
            PutText(RenteVel.strings.End, 4.55, y, 1.3, 0.4, fontNormal10, alignLeft);
            PutText(Spo2End  + " %", 5.75, y, 1.1, 0.4, fontNormalGray10, alignRight);
            PutText(RenteVel.strings.Distance, 7.45, y, 2.5, 0.4, fontNormal10, alignLeft);
            PutText("VMU", 10, y, 1, 0.4, fontNormal10, alignLeft);
            PutText(Vmu, 11, y, .4, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.Steps, 12, y, 1, 0.4, fontNormal10, alignLeft);
            PutText(Steps, 12.5, y, 1, 0.4, fontNormalGray10, alignRight);
            PutText("Base", 14.2, y, 1.5, 0.4, fontNormal10, alignLeft);
            // The font for BpmBase, SpO2 min, max and mean, and the delta index is chosen by
            // GetFontColor from a category key and the value text. All other values use the fixed
            // gray font.
            PutText(BpmBase, 16.5, y, 1.5, 0.4, GetFontColor("BpmBase", BpmBase), alignLeft);
            PutText(RenteVel.strings.End, 17.75, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmEnd, 19.25, y, 1.1, 0.4, fontNormalGray10, alignRight);
            
            //fila 17.25
            y = y + .5;
            PutText(RenteVel.strings.Min, 0.7, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2Min  + " %", 3, y, 1.5, 0.4, GetFontColor("SpO2Values",Spo2Min), alignLeft);
            PutText(RenteVel.strings.Max, 4.55, y, 1.3, 0.4, fontNormal10, alignLeft);
            PutText(Spo2Max + " %", 5.75, y, 1.1, 0.4, GetFontColor("SpO2Values", Spo2Max), alignRight);
            // With y at 17.25, this rule sits at 17.35, between the Distance heading at 16.75 and
            // the Actual row pushed down to 17.5.
            DrawLineHorizontal(7.45, y + 0.1, 6.1);
            PutText(RenteVel.strings.Actual, 7.45, y + 0.25, 2.5, 0.4, fontNormal10, alignLeft);
            PutText(Distance, 10, y + 0.25, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.Min, 14.2, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMin, 16.5, y, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.Max, 17.75, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMax, 19.25, y, 1.1, 0.4, fontNormalGray10, alignRight);
            
            //fila 17.75
            y = y + .5;
            PutText( RenteVel.strings.SpO2Average, 0.7, y, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(SpO2mean + " %", 3, y, 1.5, 0.4, GetFontColor("SpO2Values",SpO2mean), alignLeft);
            PutText(RenteVel.strings.Predicted, 7.45, y + 0.25, 1, 0.4, fontNormal10, alignLeft);
            PutText(DistancePredicted + " (" + DistancePredictedPerc + "%)", 10, y + 0.25, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(RenteVel.strings.PulseRateAverage, 14.2, y, 5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMean, 19.25, y, 1.1, 0.4, fontNormalGray10, alignRight);
            // The divider falls at 17.75 + 0.75 = 18.5, between the pulse average and the T40 row
            // at 18.25 + 0.5 = 18.75.
            DrawLineHorizontal(14.2, y + 0.75, 6.1);
            //fila 18.25
            y = y + .5;          
            PutText("T40 (<= 40 BPM)", 14.2, y + 0.5, 4, 0.4, fontNormal10, alignLeft);
            PutText(BradycardiaPerc + "%", 17.9, y + 0.5, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(BradycardiaTime, 18.7, y + 0.5, 1.6, 0.4, fontNormalGray10, alignRight);
            
            //fila 18.5
            y = y + .2;
            PutText("T90 (<90%)", 0.7, y, 2, 0.4, fontNormal10, alignLeft);
            PutText(SpO2T90perc + " %", 3.5, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T90Time, 5.25, y, 1.57, 0.4, fontNormalGray10, alignRight);
            PutText(RenteVel.strings.PredictedMin, 7.45, y, 3, 0.4, fontNormal10, alignLeft);
            PutText(DistancePredictedMin + " (" + DistancePredictedMinPerc + "%)", 10, y, 2, 0.4, fontNormalGray10, alignLeft);            
            DrawLineHorizontal(7.45, y + 0.6, 6.1);            
            //fila 18.75
            y = y + .3;
            PutText("T120 (> 120 BPM)", 14.2, y + 0.5, 4, 0.4, fontNormal10, alignLeft);
            PutText(TachycardiaPerc + "%", 17.9, y + 0.5, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(TachycardiaTime, 18.7, y + 0.5, 1.6, 0.4, fontNormalGray10, alignRight);
            // This rule is at 18.75 + 1.25 = 20.0, separating T120 (19.25) from the Bradycardia
            // row (20.25).
            DrawLineHorizontal(14.2, y + 1.25, 6.1);

            //fila 19
            y = y + .2;
            PutText("T89 (<89%)", 0.7, y, 2, 0.4, fontNormal10, alignLeft);
            PutText(SpO2T89perc + " %", 3.5, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T89Time, 5.25, y, 1.57, 0.4, fontNormalGray10, alignRight);
            //fila 19.25
            PutText("AUC/" + RenteVel.strings.Distance, 7.45, y + .1, 2.5, 0.4, fontNormal10, alignLeft);
            // The AUC row sits at 18.95 + 0.1 = 19.05, just under the rule drawn at 19.05 after
            // Predicted min.
            PutText(Auc, 10.5, y + .1, 2, 0.4, fontNormalGray10, alignLeft);
            // After this step y is 19.25. O2 and O2-Gap then share one row at 19.45: O2 at x 7.45
            // with its value at 8.2, and O2-Gap at x 10.5.
            y = y + .3;
            //fila 19.5
            PutText("O2-Gap", 10.5, y + 0.2, 2, 0.4, fontNormal10, alignLeft);
            PutText(O2Gap + " (L/m)", 12, y + 0.2, 2, 0.4, fontNormalGray10, alignLeft);
            //fila 19.75            
            PutText("O2", 7.45, y + 0.2, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Oxygen, 8.2, y + 0.2, 4.5, 0.4, fontNormalGray10, alignLeft);
            //fila 20 
            PutText(RenteVel.strings.Bradycardia, 14.2, y + 1, 5, 0.4, fontNormal10, alignLeft);
            // Uses y + 1 = 20.25 so the count lands below the 20.0 rule in the right column.
            PutText(BradycardiaEvents, 19.3, y+1, 1, 0.4, fontNormalGray10, alignRight);

            //fila 20.25
            y = y + .2;
            // With y at 19.45, the rule is at 20.05, the same height as the Start/End/CHG headings
            // drawn after the next 0.3 step.
            DrawLineHorizontal(7.45, y + .6, 6.1);
            PutText("T88 (<88%)", 0.7, y, 2, 0.4, fontNormal10, alignLeft);
            PutText(SpO2T88perc + " %", 3.5, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T88Time, 5.25, y, 1.57, 0.4, fontNormalGray10, alignRight);
            //fila 20.5            
            y = y + .3;
            PutText(RenteVel.strings.Tachycardia, 14.2, y + 1, 5, 0.4, fontNormal10, alignLeft);
            PutText(TachycardiaEvents, 19.3, y + 1, 1, 0.4, fontNormalGray10, alignRight);
            //fila 20.75
            y = y + .3;
            PutText("T2 (Spo2 >= 2%)", 0.7, y, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T2Perc + " %", 3.8, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T2Time, 5.25, y, 1.57, 0.4, fontNormalGray10, alignRight);
            //fila 20.75
            PutText(RenteVel.strings.Start, 10.5, y , 1, 0.4, fontNormal10, alignLeft);
            PutText(RenteVel.strings.End, 11.7, y , 1, 0.4, fontNormal10, alignLeft);
            PutText("CHG", 12.5, y, 1, 0.4, fontNormal10, alignLeft);
            //fila 21
            y = y + .5;
            PutText("T4 (Spo2 >= 4%)", 0.7, y, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T4Perc + " %", 3.8, y, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T4Time, 5.25, y, 1.57, 0.4, fontNormalGray10, alignRight);
            //fila 21.25
            PutText( RenteVel.strings.Dyspnea + " (Borg)", 7.45, y-.1, 2.5, 0.4, fontNormal10, alignLeft);
            PutText(DyspneaStart, 10.75, y-.1, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(DyspneaEnd, 11.75, y-.1, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(DyspneaCHG, 12.75, y-.1, 1, 0.4, fontNormalGray10, alignLeft);
            //fila 21.70
            y = y + .7;
            PutText("Delta Index (12s)", 0.7, y, 4, 0.4, fontNormal10, alignLeft);
            PutText(SpO2DeltaIndex, 5.25, y, 1.57, 0.4,GetFontColor("DeltaIndex",SpO2DeltaIndex), alignRight);
            //fila 21.25
            y = y - 0.25;
            PutText(RenteVel.strings.Fatigue + " (Borg)", 7.45, y - .1, 2.5, 0.4, fontNormal10, alignLeft);
            PutText(FatigueStart, 10.75, y - .1, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(FatigueEnd, 11.75, y - .1, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(FatigueCHG, 12.75, y - .1, 1, 0.4, fontNormalGray10, alignLeft);
            //fila 21.70
            y = y + .35;
            PutText(RenteVel.strings.BloodPressure + "(*)" , 7.45, y, 1.75, 0.4, fontNormal10, alignLeft);
            PutText( BloodPressStart, 10.7, y, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText( BloodPressEnd, 12.2, y, 1.5, 0.4, fontNormalGray10, alignLeft);
                      
            // The drawn page is handed to the base class's CreatePdfDocument, whose stream is
            // returned. The column bodies end at 16.5 + 5.5 = 22.0.
            return CreatePdfDocument(22.5, 1);
        }
        #endregion

    }//fin clase ReportOxy6MWT
}//fin namespace MileLix

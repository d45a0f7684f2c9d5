/*
 * Builds a multi-page holter oximetry report on top of ReportOxy, reusing its GetFontColor and the
 * inherited DateTime. The first page holds the header, the first chart set (index 0 of
 * ChartSpO2BpmList, ChartPosition and ChartVmu) and a three-column statistics panel: SpO2
 * analysis, desaturation events and pulse-rate analysis. Each further chart set i is drawn after
 * AddPage, under a heading built from TimersList[i], and stacked downward with the cursor realY. A
 * new page starts whenever realY passes pageLimitY. The final realY and the page count go to
 * CreatePdfDocument. Because the lists are indexed in parallel, ChartPosition, ChartVmu and
 * TimersList need at least as many entries as ChartSpO2BpmList.
 */
using RenteVel;
using PdfSharp;
using PdfSharp.Pdf;
using BradeRio;

namespace MileLix
{
    /// <summary>
    /// Several properties reuse the names of ReportOxy members (TimeAnalized, BpmMean, BpmBase,
    /// BpmT40, BpmT120). This CreatePdf reads the declarations in this class, so values assigned
    /// through a ReportOxy-typed reference are not the ones printed.
    /// </summary>
    internal class ReportOxyHolter : ReportOxy
    {
        public ReportOxyHolter(PaperSize paperSize) : base(paperSize)
        {
        }

        public string TimeAnalized { get; set; }

        public string VariationIndexPulseRate { get; set; }
        public string RecordingTime { get; set; }

        public string Spo2mean { get; set; }

        public string Spo2base { get; set; }
        public string Spo2Min { get; set; }
        public string Spo2Max { get; set; }
        public string DeltaIndex { get; set; }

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

        public string Spo2meanDesaturationDuration { get; set; }
        public string Spo2nod4 { get; set; }
        public string Spo2nod89 { get; set; }
        public string Spo2nod90 { get; set; }
        public string BpmT40 { get; set; }
        public string BpmT120 { get; set; }
        public string BpmMin { get; set; }
        public string BpmMax { get; set; }
        public string TotalPulseRateVariations { get; set; }
        public string BradycardiaPerc { get; set; }
        public string TachycardiaPerc { get; set; }
        public string TotalDesaturationEvents { get; set; }
        public string MaxDurationDesaturation { get; set; }
        public string DesaturationPeak { get; set; }
        public string MeanDesaturation { get; set; }
        public string Spo2t90perc { get; set; }

        /// <summary>
        /// Entry i of each of the three chart lists is drawn as one set. Set 0 goes on the first
        /// page; sets 1 and up go on the following pages.
        /// </summary>
        public List<Stream> ChartSpO2BpmList { get; set; }
        public List<Stream> ChartPosition { get; set; }
        public List<Stream> ChartVmu { get; set; }

        /// <summary>
        /// Entry i supplies the start (Key) and end (Value) printed above chart set i. Entry 0 is
        /// never printed, because set 0 has no heading.
        /// </summary>
        public List<KeyValuePair<string, string>> TimersList { get; set; }

        public override Stream CreatePdf()
        {
            // y is only the constant last argument of every DrawboxRadius call; the vertical
            // cursors are posY on page one and realY on later pages.
            int y = 15;
            // Starts at 1 for the first page and is incremented at each AddPage, so the total can
            // be passed to CreatePdfDocument.
            int pageCount = 1;
            // The check against this limit runs after a chart set has been drawn. It therefore
            // decides where the next set starts, not whether the current one fits.
            double pageLimitY = 29.7;
            Header = strings2.HolterOxi;

            DrawboxRadius(0.5, 0.75, 20, 0.75, y);

            PutText(strings.DateHour + DateTime, 8, 0.85, 6, 0.5, fontHeaderBlue10, alignLeft);
            PutText($"{strings.TotalValidTimeAnalyzed} : {TimeAnalized}", 14, 0.85, 8, 0.5, fontHeaderBlue10, alignLeft);
            PutText(strings2.RecordingIntervalSleep, 9.5, 6.15, 10.1, 0.5, fontExtraSmall7, alignRight);
            PutText("SpO2 - BPM", 1, 6, 19, 0.5, fontHeader10, alignCenter);

            DrawboxRadius(0.5, 5.25, 20, 0.75, y);

            // With an empty list, the first page shows only headings and statistics, and the loop
            // below draws nothing.
            if (ChartSpO2BpmList.Count > 0)
            {
                PutText(strings.OximetryResults, 1, 5.35, 10, 2, fontHeaderBlue10, alignLeft);
                drawImage(ChartSpO2BpmList[0], 1.55, 6.55, 18, 4.5);
                PutText("Position", 1, 10.5, 18.5, 0.5, fontHeader10, alignCenter);
                drawImage(ChartPosition[0], 0.9, 11, 18.1, 4);
                PutText("VMU", 1.25, 15, 18, 0.5, fontHeader10, alignCenter);
                drawImage(ChartVmu[0], 0.5, 15.6, 20, 4);
            }

            // The three columns share one cursor, posY, but each prints at its own offsets from it
            // (+0.5, +0.25, -0.15 and so on) to keep its own row spacing. Traced from 19.75, the
            // content boxes run from 20.75 to 26.25, and the last row, NOD 90, lands at 25.45.
            double posY = 19.75;

            DrawboxRadius(0.5, posY, 6.5, 0.75, y);
            DrawboxRadius(7.25, posY, 6.5, 0.75, y);
            DrawboxRadius(14, posY, 6.5, 0.75, y);

            PutText(strings.SpO2Analysis, 1, posY + 0.1, 7, 1.5, fontHeaderBlue10, alignLeft);
            // The middle column heading reuses the same string that was set as Header at the top
            // of this method.
            PutText(strings2.HolterOxi, 7.75, posY + 0.1, 7, 1.5, fontHeaderBlue10, alignLeft);
            PutText(strings.PulseRateAnalysis, 14.5, posY + 0.1, 7, 1.5, fontHeaderBlue10, alignLeft);

            posY += 1;
            DrawboxRadius(0.5, posY, 6.5, 5.5, y);
            DrawboxRadius(7.25, posY, 6.5, 5.5, y);
            DrawboxRadius(14, posY, 6.5, 5.5, y);

            // SpO2 - SpO2%
            PutText(strings.SpO2Base, 1, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2base + " %", 3, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(strings2.TotalDesaturationEventSleep, 7.75, posY, 4, 0.4, fontNormal10, alignLeft);
            PutText(TotalDesaturationEvents, 12.20, posY, 1, 0.4, fontNormalGray10, alignLeft);
            PutText("Base", 14.5, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmBase, 16.5, posY, 1.5, 0.4, GetFontColor("BpmBase", BpmBase), alignLeft);
            posY += 0.5;

            PutText(strings.Min, 1, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2Min + " %", 3, posY, 1.5, 0.4, GetFontColor("SpO2Values", Spo2Min), alignLeft);
            PutText(strings.Max, 4.25, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2Max + " %", 5.75, posY, 1.5, 0.4, GetFontColor("SpO2Values", Spo2Max), alignLeft);
            PutText(strings.Min, 14.5, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMin, 16.5, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(strings.Max, 17.75, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMax, 19.25, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            posY += 0.5;

            PutText(strings.SpO2Average, 1, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2mean + " %", 3, posY, 1.5, 0.4, GetFontColor("SpO2Values", Spo2mean), alignLeft);
            PutText(strings.PulseRateAverage, 14.5, posY, 5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMean, 19.25, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            // Printed one row below the pulse average without moving posY. After the next step to
            // 22.25, T40 therefore lands at 22.75, another row lower.
            PutText("Total variations de pouls", 14.5, posY + 0.5, 5, 0.4, fontNormal10, alignLeft);
            PutText(TotalPulseRateVariations, 19.25, posY + 0.5, 1.5, 0.4, fontNormalGray10, alignLeft);
            posY += 0.5;

            PutText("T40 (<= 40 BPM)", 14.5, posY + 0.5, 4, 0.4, fontNormal10, alignLeft);
            PutText(BpmT40, 19.25, posY + 0.5, 2, 0.4, fontNormalGray10, alignLeft);
            // The SpO2 column uses a +0.25 offset, so T90 prints at 22.0, between the average row
            // at 21.75 and T40 at 22.75 on the pulse side.
            PutText("T90 (<90%)", 1, posY + 0.25, 2, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T90perc + " %", 3.5, posY + 0.25, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T90Time, 5.25, posY + 0.25, 2, 0.4, fontNormalGray10, alignLeft);
            posY += 0.5;

            PutText("T120 (> 120 BPM)", 14.5, posY + 0.5, 4, 0.4, fontNormal10, alignLeft);
            PutText(BpmT120, 19.25, posY + 0.5, 1.5, 0.4, fontNormalGray10, alignLeft);
            // This separator at posY + 1.25 (24.0 when posY is 22.75) divides the T40/T120 rows
            // from the bradycardia and tachycardia percentages below.
            DrawLineHorizontal(14.5, posY + 1.25, 5.5);
            // The middle column prints 0.15 above posY, placing the mean duration at 22.6 and
            // keeping it clear of the pulse rows.
            PutText(strings2.MeanDurationSleep, 7.75, posY - 0.15, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2meanDesaturationDuration, 12.2, posY - 0.15, 1, 0.4, fontNormalGray10, alignLeft);
            posY += 0.2;

            PutText("T89 (<89%)", 1, posY, 2, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T89perc + " %", 3.5, posY, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T89Time, 5.25, posY, 2, 0.4, fontNormalGray10, alignLeft);

            posY += 0.3;
            PutText(strings.Bradycardia, 14.5, posY + 1, 5, 0.4, fontNormal10, alignLeft);
            PutText(BradycardiaPerc + " %", 19.4, posY + 1, 1.2, 0.4, fontNormalGray10, alignLeft);

            PutText(strings2.LongestDurationSleep, 7.75, posY - 0.15, 4, 0.4, fontNormal10, alignLeft);
            PutText(MaxDurationDesaturation, 12.2, posY - 0.15, 1, 0.4, fontNormalGray10, alignLeft);
            posY += 0.2;

            PutText("T88 (<88%)", 1, posY, 2, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T88perc + " %", 3.5, posY, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T88Time, 5.25, posY, 2, 0.4, fontNormalGray10, alignLeft);

            posY += 0.3;
            PutText(strings.Tachycardia, 14.5, posY + 1, 5, 0.4, fontNormal10, alignLeft);
            PutText(TachycardiaPerc + " %", 19.4, posY + 1, 1.2, 0.4, fontNormalGray10, alignLeft);
            PutText(strings2.DesaturationPeakSleep, 7.75, posY - 0.15, 4, 0.4, fontNormal10, alignLeft);
            PutText(DesaturationPeak, 12.2, posY - 0.15, 1, 0.4, fontNormalGray10, alignLeft);

            posY += 0.4;
            PutText("T2 (Spo2 >= 2%)", 1, posY, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T2Perc + " %", 3.80, posY, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T2Time, 5.25, posY, 2, 0.4, fontNormalGray10, alignLeft);
            posY += 0.1;

            PutText(strings2.MeanDesaturationSleep, 7.75, posY - 0.15, 4, 0.4, fontNormal10, alignLeft);
            PutText(MeanDesaturation, 12.2, posY - 0.15, 1, 0.4, fontNormalGray10, alignLeft);
            posY += 0.4;

            PutText("T4 (Spo2 >= 4%)", 1, posY, 4, 0.4, fontNormal10, alignLeft);
            PutText(Spo2T4Perc + " %", 3.80, posY, 2, 0.4, fontNormalGray10, alignLeft);
            PutText(Spo2T4Time, 5.25, posY, 2, 0.4, fontNormalGray10, alignLeft);
            posY += 0.1;

            PutText("NOD 4[D Spo2] >=4 %]", 7.75, posY - 0.15, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2nod4, 12.2, posY - 0.15, 1, 0.4, fontNormalGray10, alignLeft);
            posY += 0.5;

            PutText("NOD 89[<89 %]", 7.75, posY - 0.20, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2nod89, 12.2, posY - 0.20, 1, 0.4, fontNormalGray10, alignLeft);
            PutText(strings.VariationIndexPulseRate, 14.5, posY, 5, 0.4, fontNormal10, alignLeft);
            PutText(VariationIndexPulseRate, 19.4, posY, 1, 0.4, fontNormalGray10, alignLeft);
            posY += 0.1;

            PutText("Delta Index (12s)", 1, posY, 4, 0.4, fontNormal10, alignLeft);
            // Delta Index turns red at 0.7 or more. Spo2Min, Spo2Max and Spo2mean above use the
            // below-90 rule, and BpmBase uses the outside-40-to-120 rule.
            PutText(DeltaIndex, 5.25, posY, 1, 0.4, GetFontColor("DeltaIndex", DeltaIndex), alignLeft);
            posY += 0.4;

            PutText("NOD 90[<90%;Nadir <86%]", 7.75, posY - 0.3, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(Spo2nod90, 12.2, posY - 0.3, 1, 0.4, fontNormalGray10, alignLeft);

            // Everything after this goes on the second page. Each page after the first repeats the
            // right-aligned trial date line near its top.
            this.AddPage();

            PutText($"{strings.TrialDate} {DateTime}", 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);

            pageCount++;

            // graphNum and realY are reset together at each page break. realY starts at 2 on the
            // second page but at 2.5 on later pages.
            int graphNum = 1;
            double realY = 2;

            if (ChartSpO2BpmList.Count > 1)
            {
                // Starts at index 1 because set 0 was already drawn on the first page.
                for (int i = 1; i < ChartSpO2BpmList.Count; i++)
                {

                    // The heading box starts 0.15 above realY so the heading text at realY sits
                    // inside it. The images begin 1.25 lower, with the position and VMU charts
                    // offset 3.8 and 7.25 below the SpO2 chart.
                    DrawboxRadius(0.5, realY - 0.15, 20, 0.75, y);

                    PutText($"From {TimersList[i].Key} To {TimersList[i].Value}", 1, realY, 9, 0.5, fontHeaderBlue10, alignLeft);

                    realY += 1.25;
                    drawImage(ChartSpO2BpmList[i], 1, realY, 19.1, 4);
                    drawImage(ChartPosition[i], 0.35, realY + 3.8, 19.35, 3.5);
                    drawImage(ChartVmu[i], 0.0, realY + 7.25, 21.2, 3.5);
                    realY += graphNum * 11.2;

                    graphNum++;
                    // Because this check comes after drawing, a set is always placed at the
                    // current realY; only the following set moves to a new page starting at 2.5.
                    if (realY > pageLimitY)
                    {
                        AddPage();
                        PutText($"{strings.TrialDate} {DateTime}", 10, 1.5, 10.1, 0.5, fontExtraSmall7, alignRight);
                        pageCount++;
                        realY = 2.5;
                        graphNum = 1;
                    }
                }
            }
            // realY is where the next set would have started, and pageCount counts the first page
            // plus one for each AddPage.
            return CreatePdfDocument(realY, pageCount);
        }
    }
}

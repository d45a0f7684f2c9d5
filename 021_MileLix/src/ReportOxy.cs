/*
 * Builds the oximetry summary page from caller-formatted strings and one chart image stream.
 * Rounded boxes frame a header bar, a chart title bar above the SpO2/BPM chart, and two
 * side-by-side panels: SpO2 analysis on the left and pulse-rate analysis on the right.
 * GetFontColor parses selected values and picks a red or gray font depending on fixed thresholds.
 * All positions are constants except the row cursor posY inside the panels. The page is closed by
 * CreatePdfDocument with a fixed 22.5 and a page count of 1.
 */
using RenteVel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using BradeRio;

namespace MileLix
{
    /// <summary>
    /// The header prints the inherited DateTime property; ReportOxyHolter derives from this class
    /// and reuses GetFontColor.
    /// </summary>
    internal class ReportOxy : ReportPatient
    {
        public ReportOxy(PaperSize paperSize) : base(paperSize)
        {
        }

        public string TimeAnalized { get; set; }
        public string SpO2mean { get; set; }
        public string SpO2base { get; set; }
        public string BpmMean { get; set; }
        public string BpmBase { get; set; }
        public string BpmT40 { get; set; }
        public string BpmT120 { get; set; }
        public string SpO2T90perc { get; set; }
        public string SpO2T89perc { get; set; }
        public string SpO2T88perc { get; set; }
        public Stream ChartPhases { get; set; }
        public Stream ChartSpO2bpm { get; set; }
        public Stream ChartO2Steps { get; set; }

        public override Stream CreatePdf()
        {
            // The same value, 15, is passed as the last argument of every DrawboxRadius call in
            // this method; it is not a vertical cursor.
            int y = 15;
            Header = strings.Oximetry;

            DrawboxRadius(0.5, 0.75, 20, 0.75, y);

            PutText(strings.DateHour + DateTime, 8, 0.85, 6, 0.5, fontHeaderBlue10, alignLeft);
            PutText(strings.TotalValidTimeAnalyzed + " : " + TimeAnalized, 14, 0.85, 8, 0.5, fontHeaderBlue10, alignLeft);
            PutText("SpO2 - BPM", 1, 7, 19, 0.5, fontHeader10, alignCenter);
            PutText(strings.RecordingInterval + " = 2(s)", 9.5, 7.5, 10.1, 0.5, fontExtraSmall7, alignRight);

            DrawboxRadius(0.5, 5.25, 20, 0.75, y);

            PutText(strings.OximetryResults, 1, 5.35, 10, 2, fontHeaderBlue10, alignLeft);
            drawImage(ChartSpO2bpm, 0.5, 8, 20, 5.5);

            DrawboxRadius(0.5, 15.5, 10, 0.75, y);
            DrawboxRadius(10.75, 15.5, 9.75, 0.75, y);

            DrawboxRadius(0.5, 16.5, 10, 5.5, y);
            DrawboxRadius(10.75, 16.5, 9.75, 5.5, y);

            // SpO2 - SpO2%
            PutText(strings.SpO2Analysis, 1, 15.6, 7, 1.5, fontHeaderBlue10, alignLeft);
            PutText(strings.PulseRateAnalysis, 11.5, 15.6, 7, 1.5, fontHeaderBlue10, alignLeft);
            // posY starts at 16.75 for the base row and 17.25 for the averages. It then jumps by 1
            // to T90 at 18.25, followed by T89 at 18.75 and T88 at 19.25, all inside the panel
            // boxes spanning 16.5 to 22.0.
            double posY = 16.75;

            PutText(strings.SpO2Base, 1, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(SpO2base + " %", 5, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(strings.SpO2Base, 11.25, posY, 4.5, 0.4, fontNormal10, alignLeft);
            // Only the base pulse rate and the average SpO2 are colored by range; the other values
            // always use the gray font.
            PutText(BpmBase + " BPM", 18, posY, 4.1, 0.4, GetFontColor("BpmBase", BpmBase), alignLeft);
            posY += 0.5;
            PutText(strings.SpO2Average, 1, posY, 1.5, 0.4, fontNormal10, alignLeft);
            PutText(SpO2mean + " %", 5, posY, 1.5, 0.4, GetFontColor("SpO2Values", SpO2mean), alignLeft);
            PutText(strings.PulseRateAverage, 11.25, posY, 4.5, 0.4, fontNormal10, alignLeft);
            PutText(BpmMean + " BPM", 18, posY, 4.5, 0.4, fontNormalGray10, alignLeft);
            posY++;

            PutText("T90 (<90%)", 1, posY, 2, 0.4, fontNormal10, alignLeft);
            PutText(SpO2T90perc + " %", 5, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(strings.Bradycardia, 11.25, posY, 5, 0.4, fontNormal10, alignLeft);
            PutText(BpmT40 + " %", 18, posY, 4.5, 0.4, fontNormalGray10, alignLeft);
            posY += 0.5;

            PutText("T89 (<89%)", 1, posY, 2, 0.4, fontNormal10, alignLeft);
            PutText(SpO2T89perc + " %", 5, posY, 1.5, 0.4, fontNormalGray10, alignLeft);
            PutText(strings.Tachycardia, 11.25, posY, 5, 0.4, fontNormal10, alignLeft);
            PutText(BpmT120 + " %", 18, posY, 4.5, 0.4, fontNormalGray10, alignLeft);
            posY += 0.5;

            PutText("T88 (<88%)", 1, posY, 2, 0.4, fontNormal10, alignLeft);
            PutText(SpO2T88perc + " %", 5, posY, 1.5, 0.4, fontNormalGray10, alignLeft);

            // Passes the fixed value 22.5 rather than posY, which is 0.5 below the bottom edge of
            // the panel boxes (16.5 + 5.5).
            return CreatePdfDocument(22.5, 1);
        }

        /// <summary>
        /// Parses dataValue with double.Parse under the current culture and compares it with the
        /// threshold for dataType. Red marks an out-of-range value; gray marks an in-range value or
        /// an unknown dataType. For example, ("SpO2Values", "88") gives red, ("BpmBase", "120")
        /// gives gray because only values above 120 or below 40 are red, and ("DeltaIndex", "0.7")
        /// gives red.
        /// </summary>
        protected XFont GetFontColor(string dataType, string? dataValue)
        {
            try
            {
                // Null or non-numeric text makes Parse throw FormatException. The catch below then
                // returns fontSmall9 instead of either colored font.
                double value = double.Parse(dataValue ?? "");
                switch (dataType)
                {
                    case "DeltaIndex":
                        return value >= 0.7 ? fontNormalRed10 : fontNormalGray10;

                    case "SpO2Values":
                        return value < 90 ? fontNormalRed10 : fontNormalGray10;
                    case "BpmBase":
                        return (value > 120 || value < 40) ? fontNormalRed10 : fontNormalGray10;

                    default:
                        return fontNormalGray10;
                }
            }
            catch (FormatException)
            {
                //Invalid value loading font color
                return fontSmall9;
            }
        }
    }
}

/*
 * Builds a one-page calibration report by drawing caller-supplied text and image streams at fixed
 * positions on the page the Report base class provides. CreatePdf moves one vertical cursor, y,
 * down the page in this order: the flow-volume curve image, a date line, a block of test
 * conditions with the turbine image beside it, a table of fast, medium and slow flow results with
 * an error-percentage column, and a signature line. Nothing is computed here; every value is
 * printed as already formatted. The cursor position at the signature row is passed to
 * FinalizePdfDocument with a page count of 1.
 */
using BradeRio;
using RenteVel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace MileLix
{
    /// <summary>
    /// All printed values come from the settable properties below, so they must be assigned before
    /// CreatePdf is called.
    /// </summary>
    internal class ReportCalibration : Report
    {

        public ReportCalibration(PaperSize paperSize) : base(paperSize)
        {
        }

        /// <summary>
        /// Only affects the drawn width of TurbineImage: 1.6 when true, 1.4 otherwise.
        /// </summary>
        public bool IsRfidDevice { get; set; }

        public string CalibrationOutcome { get; set; }

        public Color CalibrationOutcomeColor { get; set; }

        public string CalibrationDateTime { get; set; }

        public Stream FvCurves { get; set; }

        public Stream TurbineImage { get; set; }

        /// <summary>
        /// Printed only in the error-percentage column of the expiratory row; InspirationError
        /// fills the same column in the inspiratory row.
        /// </summary>
        public string ExpirationError { get; set; }

        public string InspirationError { get; set; }

        public string TurbineDescription { get; set; }

        public string Temperature { get; set; }

        public string Btps { get; set; }

        public string BarometricPressure { get; set; }

        public string Humidity { get; set; }

        public string Signature { get; set; }

        public string SyringeVolume { get; set; }

        public string FastVolumeExp { get; set; }

        public string FastPefExp { get; set; }

        public string MediumVolumeExp { get; set; }

        public string MediumPefExp { get; set; }

        public string SlowVolumeExp { get; set; }

        public string SlowPefExp { get; set; }

        public string FastVolumeInsp { get; set; }

        public string FastPefInsp { get; set; }

        public string MediumVolumeInsp { get; set; }

        public string MediumPefInsp { get; set; }

        public string SlowVolumeInsp { get; set; }

        public string SlowPefInsp { get; set; }

        public override Stream CreatePdf()
        {
            Header = strings.CalibrationHeader;
            // The curve image starts at 1.8 and is 11.2 tall, so it ends at 13.0; that is why the
            // text cursor starts below it at 14.
            drawImage(FvCurves, 4.15, 1.8, 12.8, 11.2);

            // y is the top of the next text line. It runs 14, then 14.45 for the rule, then 14.95
            // for the first condition row, 16.95 for humidity, and 17.95 for the table headings.
            double y = 14;
            double x = 1;
            PutText(strings.Date + " " + CalibrationDateTime, x, y, 10, 0.5, fontHeader10, alignLeft);
            y += 0.45;
            DrawLineHorizontal(x, y, 19.1);

            y += 0.5;
            // The image is drawn at the right edge, level with the first condition row, so it sits
            // beside the conditions block rather than below it.
            drawImage(TurbineImage, 18.8, y, IsRfidDevice ? 1.6 : 1.4, 2);
            PutText(strings.SyringeVolume, x, y, 10, 0.5, fontSmall9, alignLeft);
            // Each value is offset 4 from its label, so all condition values line up in one
            // column.
            PutText(SyringeVolume, x + 4, y, 10, 0.5, fontSmall9, alignLeft);
            y += 0.5;
            PutText(strings.BarometricPressure, x, y, 10, 0.5, fontSmall9, alignLeft);
            PutText(BarometricPressure, x + 4, y, 10, 0.5, fontSmall9, alignLeft);
            y += 0.5;
            PutText(strings.Temperature, x, y, 10, 0.5, fontSmall9, alignLeft);
            PutText(Temperature, x + 4, y, 10, 0.5, fontSmall9, alignLeft);
            y += 0.5;
            PutText(strings.TurbineType, x, y, 10, 0.5, fontSmall9, alignLeft);
            PutText(TurbineDescription, x + 4, y, 10, 0.5, fontSmall9, alignLeft);
            y += 0.5;
            PutText(strings3.Humidity, x, y, 10, 0.5, fontSmall9, alignLeft);
            PutText(Humidity, x + 4, y, 10, 0.5, fontSmall9, alignLeft);
            y += 1;

            x = 1;
            // Column k (1 fast, 2 medium, 3 slow, 4 error %) starts at x + colWidth * k. With x =
            // 1, the starts are 4.82, 8.64, 12.46 and 16.28, and the last column ends at 20.1.
            double colWidth = 3.82;
            double labelWidth = 5;
            PutText(strings.FastFlows, x + colWidth, y, colWidth, 0.3, fontHeaderGray8, alignCenter);
            PutText(strings.MediumFlows, x + colWidth * 2, y, colWidth, 0.3, fontHeaderGray8, alignCenter);
            PutText(strings.SlowFlows, x + colWidth * 3, y, colWidth, 0.3, fontHeaderGray8, alignCenter);
            PutText(strings.Error + " %", x + colWidth * 4, y, colWidth, 0.3, fontHeaderGray8, alignCenter);
            // Each table row takes 0.6 in total: 0.45 down to its separator line, then a 0.15 gap
            // before the next row's text.
            y += 0.45;
            DrawLineHorizontal(1, y, 19.1);
            y += 0.15;
            PutText(strings.ExpFactorError, x, y, labelWidth, 0.3, fontSmall9, alignLeft);
            PutText(FastVolumeExp, x + colWidth, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(MediumVolumeExp, x + colWidth * 2, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(SlowVolumeExp, x + colWidth * 3, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(ExpirationError, x + colWidth * 4, y, colWidth, 0.3, fontSmall9, alignCenter);
            y += 0.45;
            DrawLineHorizontal(1, y, 19.1);
            y += 0.15;
            // The average-flow rows use colWidth instead of labelWidth for the label and leave the
            // error column empty; the flow unit text comes from MeasureUnitCode.Lmin.
            PutText(strings.AvgFlowEx + " " + MeasureUnitCode.Lmin.ToCustomString(), x, y, colWidth, 0.3, fontSmall9, alignLeft);
            PutText(FastPefExp, x + colWidth, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(MediumPefExp, x + colWidth * 2, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(SlowPefExp, x + colWidth * 3, y, colWidth, 0.3, fontSmall9, alignCenter);
            y += 0.45;
            DrawLineHorizontal(1, y, 19.1);
            y += 0.15;
            PutText(strings.InspFactorError, x, y, labelWidth, 0.3, fontSmall9, alignLeft);
            PutText(FastVolumeInsp, x + colWidth, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(MediumVolumeInsp, x + colWidth * 2, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(SlowVolumeInsp, x + colWidth * 3, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(InspirationError, x + colWidth * 4, y, colWidth, 0.3, fontSmall9, alignCenter);
            y += 0.45;
            DrawLineHorizontal(1, y, 19.1);
            y += 0.15;
            PutText(strings.AvgFlowIn + " " + MeasureUnitCode.Lmin.ToCustomString(), x, y, colWidth, 0.3, fontSmall9, alignLeft);
            PutText(FastPefInsp, x + colWidth, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(MediumPefInsp, x + colWidth * 2, y, colWidth, 0.3, fontSmall9, alignCenter);
            PutText(SlowPefInsp, x + colWidth * 3, y, colWidth, 0.3, fontSmall9, alignCenter);

            y += 0.45;
            DrawLineHorizontal(1, y, 19.1);
            y++;
            // The signature value follows its label on the same line, and its underline is drawn
            // 0.8 lower, 8 long from x = 1.
            PutText(strings.Signature + ": " + Signature, 1, y, 10, 1, fontSmall9, alignLeft);
            y += 0.8;
            DrawLineHorizontal(1, y, 9);
            // Moves y back up from the underline to the signature row, so FinalizePdfDocument
            // receives the row position, not the underline position.
            y -= 0.8;
            return FinalizePdfDocument(y, 1);
        }
    }
}

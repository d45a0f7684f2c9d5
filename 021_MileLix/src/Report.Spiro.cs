/*
 * Holds the spirometry-specific state and drawing helpers that derived reports such as
 * ReportSpiroFvc combine into pages. The properties hold preformatted strings, chart image streams
 * and pictogram positions that are set before rendering, and Rows holds the table data added
 * through AddRow. The helpers work in the page units passed to PutText and Drawbox, and the arrow
 * helpers scale those units by cf for gfx. The table header, row and vertical-line helpers share
 * one column grid: the first value column starts at 3.3 without POST data or at 3.2 with it, then
 * steps by 1.95 or 1.44. The caller decides whether POST columns appear and passes this in as
 * withPost.
 */
using BradeRio;
using TordaTix;
using RenteVel;
using PdfSharp;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.IO;
using Color = MileLix.Report.Color;

namespace MileLix
{
    internal abstract class ReportSpiro : ReportPatient
    {
        /// <summary>
        /// Number of PRE legend entries that PutCurvesLegend writes. It defaults to one, while
        /// PostCurvesNumber defaults to zero, so no POST legend is drawn unless it is set.
        /// </summary>
        public int PreCurvesNumber { get; set; } = 1;
        public bool ShowInterpretation { get; set; } = true;
        public bool ShowZscore { get; set; } = true;
        public bool ShowTestQualityGrade { get; set; } = true;
        public List<ReportSpiroRow> Rows { get; } = new List<ReportSpiroRow>();
        public ReportSpiro(PaperSize paperSize) : base(paperSize) { }
        public ReportSpiro(PaperSize paperSize, PageOrientation pageOrientation = PageOrientation.Portrait) : base(paperSize, pageOrientation) { }
        public AtsStandard DeviceAtsStandard { get; set; }
        public bool CalibrationInfoWithPressureTemperatureHumidity { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool IsPostTrial { get; set; }
        /// <summary>
        /// Per-parameter grades used by GetQcgString under the European ATS standard. The FVC POST
        /// grade must be non-null because Equals is called on it, and the text "UNKNOWN" leaves out
        /// the POST part.
        /// </summary>
        public string FvcQualityControlGradePRE { get; set; }
        public string FvcQualityControlGradePOST { get; set; }
        public string Fev1QualityControlGradePRE { get; set; }
        public string Fev1QualityControlGradePOST { get; set; }
        /// <summary>
        /// Overall grades used by GetQcgString under any other ATS standard. The same "UNKNOWN"
        /// rule applies to the POST grade, which must be non-null.
        /// </summary>
        public string QualityControlGradePRE { get; set; }
        public string QualityControlGradePOST { get; set; }

        /// <summary>
        /// Preformatted variability texts; ReportSpiroFvc treats a VariabilityFEV1 of "-1" as
        /// nothing to show.
        /// </summary>
        public string VariabilityFEV1 { get; set; }
        public string VariabilityFEV1perc { get; set; }
        public string VariabilityFVC { get; set; }
        public string VariabilityFVCperc { get; set; }
        public bool FvcPreRepeatability { get; set; }
        public bool Fev1PreRepeatability { get; set; }
        public bool VcPreRepeatability { get; set; }
        public bool PefPreRepeatability { get; set; }
        public bool FvcPostRepeatability { get; set; }
        public bool Fev1PostRepeatability { get; set; }
        public bool VcPostRepeatability { get; set; }
        public bool PefPostRepeatability { get; set; }
        public string AccetableTrials { get; set; }
        public string Interpretation { get; set; }
        public string BronchoDilatationAnalysis { get; set; }
        public string BronchoDilator { get; set; }
        /// <summary>
        /// Selects the arrow slot in DrawInterpretationTrafficLight: 1 to 6 pick fixed slots, any
        /// other positive value falls back to the first slot, and zero or less draws no arrow.
        /// </summary>
        public int InterpretationTrafficLightPosition { get; set; }
        public int PostCurvesNumber { get; set; }
        public string Predicted { get; set; }
        public string SecondPredicted { get; set; }
        public string Btps { get; set; }
        public string TempCelsius { get; set; }
        public string TempFahrenheit { get; set; }
        public string Position { get; set; }
        public string Pressure { get; set; }
        public Stream ChartFlowVolume { get; set; }
        public string CalibrationTemperature { get; set; }
        public string CalibrationPressure { get; set; }
        public string CalibrationHumidity { get; set; }
        public Stream ChartVolumeTime { get; set; }
        public Stream ChartQuadrantMatrix { get; set; }
        public string PictogramParam1Name { get; set; }
        /// <summary>
        /// Pictogram positions are fractions along the pictogram's middle band, where 0 is its left
        /// end and 1 its right end, clamped to -0.15..1.15. A PRE value of -100 hides that
        /// pictogram entirely.
        /// </summary>
        public double PictogramParam1PREvalue { get; set; }
        public double PictogramParam1POSTvalue { get; set; }
        public string PictogramParam2Name { get; set; }
        public double PictogramParam2PREvalue { get; set; }
        public double PictogramParam2POSTvalue { get; set; }
        public string PictogramParam3Name { get; set; }
        public double PictogramParam3PREvalue { get; set; }
        public double PictogramParam3POSTvalue { get; set; }
        /// <summary>
        /// When set, the table shows every POST trial (Post1..Post3) instead of the single POST
        /// value with its percent predicted, and it drops the separate best-PRE column.
        /// </summary>
        public bool AllCurvesConfig { get; set; }
        public double PictogramParam1Zscore { get; set; }
        public double PictogramParam2Zscore { get; set; }
        public double PictogramParam3Zscore { get; set; }
        public double PictogramParam1ZscorePost { get; set; }
        public double PictogramParam2ZscorePost { get; set; }
        public double PictogramParam3ZscorePost { get; set; }
        public bool AddPreStringToChart { get; set; }
        public bool AddPostStringToChart { get; set; }
        public List<System.Drawing.Color> CurvesColors { get; set; }
        public void AddRow(ReportSpiroRow row)
        {
            Rows.Add(row);
        }

        /// <summary>
        /// Draws three boxes, each 1.5 wide and 0.2 high, in red, orange and green from x
        /// rightwards, with an optional down arrow above them. Odd positions 1, 3 and 5 put the
        /// arrow 0.2 inside the left end of each box; even positions 2, 4 and 6 put it at the box
        /// centres. Example: x = 15.55 with position 4 gives 15.55 + 2.25 = 17.8, the middle of the
        /// orange box spanning 17.05 to 18.55.
        /// </summary>
        internal void DrawInterpretationTrafficLight(double x, double y, int position)
        {
            double boxSize = 1.5;
            double arrowSize = 0.2;
            double arrowPosition = x + 0.2; // default value in case there's something wrong
            switch (position)
            {
                case 1:
                    arrowPosition = x + 0.2;
                    break;
                case 2:
                    arrowPosition = x + ((boxSize) / 2);
                    break;
                case 3:
                    arrowPosition = x + 0.2 + boxSize;
                    break;
                case 4:
                    arrowPosition = x + ((boxSize) * 1.5);
                    break;
                case 5:
                    arrowPosition = x + 0.2 + (boxSize * 2);
                    break;
                case 6:
                    arrowPosition = x + ((boxSize) * 2.5);
                    break;
            }
            if (position > 0)
                DrawArrowDown(arrowPosition, y - 0.015, Color.Black);
            Drawbox(x, y, boxSize, arrowSize, Color.Red);
            x += boxSize;
            Drawbox(x, y, boxSize, arrowSize, Color.Orange);
            x += boxSize;
            Drawbox(x, y, boxSize, arrowSize, Color.Green);
        }
        internal void DrawPictogram(double xStartPos, double yPos)
        {
            // Uses the same POST test as the table in ReportSpiroFvc: with no rows, or a blank
            // first Post, only PRE arrows are drawn; otherwise each pictogram also gets a POST
            // arrow. The three pictograms are 3.2 apart, slightly more than each one's 2.6 width.
            if (Rows.Count == 0 || Rows[0].Post == " " || Rows[0].Post == "")
            {
                DrawPictogramStandard(xStartPos, yPos, PictogramParam1Name, PictogramParam1PREvalue);
                DrawPictogramStandard(xStartPos + 3.2, yPos, PictogramParam2Name, PictogramParam2PREvalue);
                DrawPictogramStandard(xStartPos + 6.4, yPos, PictogramParam3Name, PictogramParam3PREvalue);
            }
            else
            {
                DrawPictogramStandard(xStartPos, yPos, PictogramParam1Name, PictogramParam1PREvalue, PictogramParam1POSTvalue);
                DrawPictogramStandard(xStartPos + 3.2, yPos, PictogramParam2Name, PictogramParam2PREvalue, PictogramParam2POSTvalue);
                DrawPictogramStandard(xStartPos + 6.4, yPos, PictogramParam3Name, PictogramParam3PREvalue, PictogramParam3POSTvalue);
            }
        }

        /// <summary>
        /// Builds the quality-grade line, starting with the PRE label. Under the European standard
        /// it lists separate FVC and FEV1 grades for PRE, and also for POST unless the FVC POST
        /// grade is "UNKNOWN". Under any other standard it uses the single overall grades with the
        /// same rule.
        /// </summary>
        protected string GetQcgString()
        {
            string qcgstring = strings.QualityControlGrade + "        " + strings.PRE + ": ";

            if (this.DeviceAtsStandard != AtsStandard.StandardEur)
            {
                qcgstring += (QualityControlGradePRE);
                if (!QualityControlGradePOST.Equals("UNKNOWN"))
                {
                    qcgstring += ("       " + strings.POST + ": "
                            + QualityControlGradePOST);
                }
            }
            else
            {

                qcgstring += ($"{BradeRio.Properties.resParameters.FVC} {FvcQualityControlGradePRE}, {BradeRio.Properties.resParameters.FEV1} {Fev1QualityControlGradePRE}");

                if (!FvcQualityControlGradePOST.Equals("UNKNOWN"))
                {
                    qcgstring += ($"       {strings.POST}: {BradeRio.Properties.resParameters.FVC} {FvcQualityControlGradePOST}, {BradeRio.Properties.resParameters.FEV1} {Fev1QualityControlGradePOST}");
                }
            }
            return qcgstring;
        }
        /// <summary>
        /// Formats the three calibration readings as given; interpolation inserts a null reading as
        /// empty text.
        /// </summary>
        protected string GetCalibrationInfo()
        {
            return $"Calibration: {strings3.Temperature}: {CalibrationTemperature} ; {strings3.Pressure}: {CalibrationPressure} ; {strings3.Humidity}: {CalibrationHumidity} ;";
        }

        /// <summary>
        /// Fills a triangle with its tip at (x, y) and its base maSize above the tip, extending
        /// miSize to each side, so the arrow points down toward y. Coordinates are multiplied by cf
        /// before drawing. The small arrow is 0.15 tall and 0.15 wide; the big one is 0.2 by 0.2.
        /// </summary>
        protected void DrawArrowDown(double x, double y, Color color = Color.Gray, bool bigSize = false)
        {
            XPoint[] points = new XPoint[3];
            double miSize, maSize;
            if (bigSize)
            {
                miSize = 0.1;
                maSize = 0.2;
            }
            else
            {
                miSize = 0.075;
                maSize = 0.15;
            }
            points[0] = new XPoint(x * cf, y * cf);
            points[1] = new XPoint((x - miSize) * cf, (y - maSize) * cf);
            points[2] = new XPoint((x + miSize) * cf, (y - maSize) * cf);
            gfx.DrawPolygon(getBrushColor(color), points, XFillMode.Winding);
        }

        /// <summary>
        /// Mirror of DrawArrowDown: the base lies maSize below the tip at (x, y), so the arrow
        /// points up toward y.
        /// </summary>
        protected void DrawArrowUp(double x, double y, Color color = Color.Gray, bool bigSize = false)
        {
            XPoint[] points = new XPoint[3];
            double miSize, maSize;
            if (bigSize)
            {
                miSize = 0.1;
                maSize = 0.2;
            }
            else
            {
                miSize = 0.075;
                maSize = 0.15;
            }
            points[0] = new XPoint(x * cf, y * cf);
            points[1] = new XPoint((x - miSize) * cf, (y + maSize) * cf);
            points[2] = new XPoint((x + miSize) * cf, (y + maSize) * cf);
            gfx.DrawPolygon(getBrushColor(color), points, XFillMode.Winding);
        }
        /// <summary>
        /// Draws one vertical line per column boundary, from yStartOffset down to yOffset, on the
        /// grid from GetStandardTableLayout; the length passed is the difference of the two
        /// offsets.
        /// </summary>
        protected void DrawTableVerticalLinesStandard(bool withPost, double yStartOffset, double yOffset)
        {
            var tableLayout = GetStandardTableLayout(withPost, ShowZscore);
            for (int i = 0; i < tableLayout.columnCount; ++i)
            {
                var xPos = tableLayout.xPos + i * tableLayout.xDelta;
                DrawLineVertical(xPos, yStartOffset, (yOffset - yStartOffset));
            }
        }

        /// <summary>
        /// Returns the x of the first line, the spacing and the line count. Without POST, the lines
        /// run from 3.3 to 3.3 + 7 × 1.95 = 16.95, whatever showZscore is. With POST they start at
        /// 3.2 with spacing 1.44: ten lines end at 16.16, or twelve end at 19.04 when z-scores are
        /// shown.
        /// </summary>
        private static (double xPos, double xDelta, int columnCount) GetStandardTableLayout(bool withPost, bool showZscore)
        {
            if (!withPost)
            {
                return (3.3, 1.95, 8);
            }
            else
            {
                if (!showZscore)
                {
                    return (3.2, 1.44, 10);
                }
                else
                {
                    return (3.2, 1.44, 12);
                }
            }
        }


        /// <summary>
        /// Draws a PRE arrow above a three-part bar and an optional POST arrow below it. The bar is
        /// 0.8 light gray, 1.0 whitesmoke and 0.8 light gray, 2.6 wide in all. The default
        /// positionPOST of 10000 means no POST arrow and no POST label. Example: x = 1.0 with
        /// positionPRE = 0.5 puts the tip at 1.0 + 0.8 + 0.5 = 2.3, the middle of the whitesmoke
        /// band. A positionPRE of 1.4 is clamped to 1.15, giving 2.95, which is 0.15 into the right
        /// gray box.
        /// </summary>
        protected void DrawPictogramStandard(double x, double y, string name, double positionPRE, double positionPOST = 10000)
        {
            if (positionPRE == -100)
            {
                return;
            }
            if (positionPRE < -0.15)
            {
                positionPRE = -0.15;
            }
            if (positionPRE > 1.15)
            {
                positionPRE = 1.15;
            }
            double holewidth = 1.0;
            double boxwidth = 0.8;
            double boxheight = 0.20;
            DrawArrowDown(x + boxwidth + positionPRE, y - 0.015);
            if (positionPOST != 10000)
            {
                if (positionPOST < -0.15)
                {
                    positionPOST = -0.15;
                }
                if (positionPOST > 1.15)
                {
                    positionPOST = 1.15;
                }
                DrawArrowUp(x + boxwidth + positionPOST, y + boxheight + 0.015, Color.Gray);
                // The POST label's 1.0-wide box ends at x + 2.6, so right alignment places it
                // flush with the bar's right end, just below the bar.
                PutText(strings.POST, x + holewidth + 2 * boxwidth - 1, y + boxheight, 1.0, 0.2, fontExtraSmallGray6, alignRight);
            }
            PutText(name, x, y - 0.5, 1.0, 0.3, fontExtraSmall7, alignLeft);
            PutText(strings.PRE, x, y - 0.22, 0.5, 0.2, fontExtraSmallGray6, alignLeft);
            Drawbox(x, y, boxwidth, boxheight, Color.LightGray, true);
            x += boxwidth;
            Drawbox(x, y, holewidth, boxheight, Color.WhiteSmoke, true);
            x += holewidth;
            Drawbox(x, y, boxwidth, boxheight, Color.LightGray, true);
            x -= holewidth / 2;
        }
        /// <summary>
        /// Writes one right-aligned label per curve, with PRE labels on one line and POST labels
        /// 0.3 below them. Each further label moves left by 0.9 for PRE or 1.1 for POST. Label i
        /// uses the i-th of eight colour fonts, and PRE and POST draw from different font sets.
        /// When a second position is given, the same labels are repeated there. Example: three PRE
        /// curves with startPosX 6.75 place their boxes at 6.75, 5.85 and 4.95.
        /// </summary>
        protected void PutCurvesLegend(int preCurvesNumber, int postCurvesNumber, double startPosX, double startPosY, double? startPosX2, double? startPosY2)
        {
            XFont[] legendFont = [
                fontSmallGreen8, fontSmallBlue8, fontSmallPurple8, fontSmallRed8,
                fontSmallOrange8, fontSmallSienna8, fontSmallCyan8, fontSmallMagenta8
            ];
            XFont[] legendFont2 = [
                fontSmallAquamarine8, fontSmallDarkRed8, fontSmallDarkSeaGreen8, fontSmallMediumVioletRed8,
                fontSmallSlateBlue8, fontSmallGold8, fontSmallTeal8, fontSmallHotPink8
            ];
            for (int i = 0; i < preCurvesNumber; i++)
            {
                PutText(strings.PRE + " " + (i + 1).ToString(), startPosX - i * 0.9, startPosY, 1.4, 0.3, legendFont[i], alignRight);
                if (startPosX2 != null && startPosY2 != null)
                {
                    PutText(strings.PRE + " " + (i + 1).ToString(), (double)startPosX2 - i * 0.9, (double)startPosY2, 1.4, 0.3, legendFont[i], alignRight);
                }
            }
            for (int i = 0; i < postCurvesNumber; i++)
            {
                PutText(strings.POST + " " + (i + 1).ToString(), startPosX - i * 1.1, startPosY + 0.3, 1.4, 0.3, legendFont2[i], alignRight);
                if (startPosX2 != null)
                {
                    PutText(strings.POST + " " + (i + 1).ToString(), (double)startPosX2 - i * 1.1, (double)startPosY2 + 0.3, 1.4, 0.3, legendFont2[i], alignRight);
                }
            }
        }

        /// <summary>
        /// Writes the column titles from left to right, advancing posX by 1.95 without POST or by
        /// 1.44 with it. The first step, 2.6 or 2.5 from 0.7, lands on 3.3 or 3.2, the same start
        /// as GetStandardTableLayout. The best-PRE column appears only when AllCurvesConfig is off,
        /// and the z-score column only when ShowZscore is on. PutTableRowWithBestPRE follows the
        /// same conditions, so values stay under their titles.
        /// </summary>
        protected void PutTableHeaderStandard(double yOffset, bool withPOST)
        {
            double posX = 0.7;
            PutText(strings.Parameters, posX, yOffset, 3.5, 0.3, fontHeaderGray8, alignLeft);
            posX += withPOST ? 2.5 : 2.6;
            PutText(strings.LLN, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
            posX += withPOST ? 1.44 : 1.95;
            PutText(strings.Pred, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
            posX += withPOST ? 1.44 : 1.95;
            if (!AllCurvesConfig)
            {
                PutText(strings.PRE, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                posX += withPOST ? 1.44 : 1.95;
            }
            PutText(strings.PercPred, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
            posX += withPOST ? 1.44 : 1.95;
            if (ShowZscore)
            {
                PutText(strings.ZScore, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                posX += withPOST ? 1.44 : 1.95;
            }
            PutText(strings.PRE1, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
            posX += withPOST ? 1.44 : 1.95;
            PutText(strings.PRE2, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
            posX += withPOST ? 1.44 : 1.95;
            PutText(strings.PRE3, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
            // POST titles are either the three POST trials (AllCurvesConfig) or one POST value
            // with its percent predicted. Either set is followed by an optional POST z-score and
            // then the percent change.
            if (withPOST)
            {
                posX += withPOST ? 1.44 : 1.95;
                if (AllCurvesConfig)
                {
                    PutText(strings.POST1, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                    posX += withPOST ? 1.44 : 1.95;
                    PutText(strings.POST2, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                    posX += withPOST ? 1.44 : 1.95;
                    PutText(strings.POST3, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                    posX += withPOST ? 1.44 : 1.95;
                    if (ShowZscore)
                    {
                        PutText(strings.ZscorePost, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                        posX += withPOST ? 1.44 : 1.95;
                    }
                    PutText(strings.PercChg, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                }
                else
                {
                    PutText(strings.POST, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                    posX += withPOST ? 1.44 : 1.95;
                    PutText(strings.PercPred, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                    posX += withPOST ? 1.44 : 1.95;
                    if (ShowZscore)
                    {
                        PutText(strings.ZscorePost, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                        posX += withPOST ? 1.44 : 1.95;
                    }
                    PutText(strings.PercChg, posX, yOffset, withPOST ? 1.44 : 1.85, 0.3, fontHeaderGray8, alignCenter);
                }
            }
        }
        /// <summary>
        /// Writes one table row in the header's column order and steps. Each value is right-aligned
        /// in a box 1.1 or 1.4 wide, which leaves room before the next column for the best-value
        /// star.
        /// </summary>
        protected void PutTableRowWithBestPRE(ReportSpiroRow row, bool withPost, double yOffset)
        {

            double posX = 0.7;
            string parameters = row.ParameterName + " (" + row.ParameterUM + ")";
            PutText(parameters, posX, yOffset, 2.5, 0.3, fontSmall9, alignLeft);
            posX += withPost ? 2.5 : 2.6;
            PutText(row.LLN, posX, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
            posX += withPost ? 1.44 : 1.95;
            PutText(row.PredictedValue, posX, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
            posX += withPost ? 1.44 : 1.95;
            if (!AllCurvesConfig)
            {
                PutText(row.BestFromAllLoop, posX, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
                posX += withPost ? 1.44 : 1.95;
            }
            PutText(row.BestPercPred, posX, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
            posX += withPost ? 1.44 : 1.95;
            if (ShowZscore)
            {
                PutText(row.ZscorePre, posX, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
                posX += withPost ? 1.44 : 1.95;
            }
            // Stars only the first of Pre1..Pre3 whose text equals BestFromAllLoop, and a
            // BestFromAllLoop of null, "-" or "--" stars nothing. Example: a best of "3.10" with
            // trials "3.10", "3.05" and "3.10" stars only the first.
            bool isBestFoundPRE = false;
            string[] values = [row.Pre1, row.Pre2, row.Pre3];
            for (int i = 0; i < values.Length; i++)
            {
                PutText(values[i], posX, yOffset, withPost ? 1.1 : 1.4, 0.3, fontSmall9, alignRight);
                if (row.BestFromAllLoop != null && row.BestFromAllLoop != "-" && row.BestFromAllLoop != "--" && (row.BestFromAllLoop == values[i]) && !isBestFoundPRE)
                {
                    // The star sits at the right edge of the value box, 0.025 higher than the row
                    // text.
                    PutText("*", posX + (withPost ? 1.10 : 1.40), yOffset - 0.025, 0.1, 0.3, fontSmallRed9, alignRight);
                    isBestFoundPRE = true;
                }
                posX += withPost ? 1.44 : 1.95;
            }
            // POST cells use the fixed 1.44 step and 1.1 width, since this branch runs only when
            // POST columns are shown.
            if (withPost)
            {
                if (!AllCurvesConfig)
                {
                    PutText(row.Post, posX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                    posX += 1.44;
                    PutText(row.PostPercPred, posX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                    posX += 1.44;
                }
                else
                {
                    bool isBestFoundPOST = false;
                    string[] values2 = [row.Post1, row.Post2, row.Post3];
                    for (int i = 0; i < values2.Length; i++)
                    {
                        PutText(values2[i], posX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                        // Applies the same first-match star rule to the POST trials, compared
                        // against BestPostValue.
                        if (row.BestPostValue != null && row.BestPostValue != "-" && row.BestPostValue != "--" && (row.BestPostValue == values2[i]) && !isBestFoundPOST)
                        {
                            PutText("*", posX + 1.1, yOffset - 0.025, 0.1, 0.3, fontSmallRed9, alignRight);
                            isBestFoundPOST = true;
                        }
                        posX += 1.44;
                    }
                }
                if (ShowZscore)
                {
                    PutText(row.ZscorePost, posX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
                    posX += 1.44;
                }
                PutText(row.PostChg, posX, yOffset, 1.1, 0.3, fontSmall9, alignRight);
            }
        }
    }
}

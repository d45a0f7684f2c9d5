/*
 * Analyses a sampled SpO2 curve for desaturation events and for long runs of low values, and
 * returns the summary as parameters on a new TrialOxi. HolterOximetryAnalisys copies the trial's
 * points into byte buffers and calls DesaturationAnalisys. That method walks the curve and, for
 * each event, locates the first maximum, the drop point, the first rise, the minimum and the
 * second maximum. It packs each event into a 19-byte record, and CalculateDesParameters summarizes
 * those records. Get_NOD then measures long runs below a baseline or below fixed SpO2 levels.
 * Results land in the public PAR_ and NOD properties, which each analysis resets first, so an
 * instance holds the figures of its latest run; time thresholds are kept in seconds and become
 * point counts by integer division by the time step, so a zero step throws DivideByZeroException
 * in DesaturationAnalisys.
 */
using System;
using System.Collections.Generic;
using BradeRio;

namespace BelvaDex
{
    public class HolterOximetry
    {
        /// <summary>
        /// Positions of each field inside a desaturation record, counted from one:
        /// Get_DesFile_Offset sets them to 1 (Offset_ID_b1) through 19 (Offset_DROPval_b1), and
        /// CalculateDesParameters adds them to a record's start index minus one.
        /// </summary>
        private int Offset_ID_b1;
        private int Offset_ID_b2;
        private int Offset_DESlen_b1;
        private int Offset_MAX1val_b1;
        private int Offset_MDval_b1;
        private int Offset_MINval_b1;
        private int Offset_FI1val_b1;
        private int Offset_MAX2val_b1;
        private int Offset_MAX1pos_b1;
        private int Offset_MAX1pos_b2;
        private int Offset_MDpos_b1;
        private int Offset_MDpos_b2;
        private int Offset_MINpos_b1;
        private int Offset_MINpos_b2;
        private int Offset_FI1pos_b1;
        private int Offset_FI1pos_b2;
        private int Offset_MAX2pos_b1;
        private int Offset_MAX2pos_b2;
        private int Offset_DROPval_b1;
        /// <summary>
        /// Set equal to Offset_DROPval_b1, which is 19, the size of one record.
        /// </summary>
        private int Record_Offset;
        /// <summary>
        /// Search widths in points, recomputed on each call of Get_DesMIN and Get_DesMAX2 and only
        /// meaningful during that call.
        /// </summary>
        private int MIN_StopWOffset;
        private int MAX2_StopWOffset;
        /// <summary>
        /// Index of the current drop point. DesaturationAnalisys sets it before calling Get_DesMIN,
        /// which reads it to seed the minimum, so that order must be kept.
        /// </summary>
        private int CurrMDpos;
        /// <summary>
        /// Counts of events whose first maximum falls on a Back position or on any other position;
        /// initParameters does not reset them, so they accumulate across analyses on one instance.
        /// </summary>
        private int NumOfSupine;
        private int NumOfNonSupine;

        /// <summary>
        /// Summary of the latest DesaturationAnalisys: lengths in seconds, SpO2 figures in the
        /// buffer's own units. initParameters zeroes them, and they stay zero when no event is
        /// found.
        /// </summary>
        public double PAR_AVG_DES_LEN { get; set; }
        public double PAR_MAX_DES_LEN { get; set; }
        public int PAR_NUM_DESAT { get; set; }
        public double PAR_AVG_DROPS { get; set; }
        public byte PAR_MIN_SATUR { get; set; }
        public double PAR_AVG_MIN { get; set; }
        public byte PAR_MAX_DROP { get; set; }
        /// <summary>
        /// Results of the latest Get_NOD: event count, total seconds and percent of non-zero
        /// recording time, for runs below the baseline (NOD4), below 90 with a value at or under 85
        /// (NOD85), and below 89 (NOD89).
        /// </summary>
        public int NOD4_Tot_Events { get; set; }
        public int NOD4_Duration_sec { get; set; }
        public double NOD4_PercTime { get; set; }
        public int NOD85_Tot_Events { get; set; }
        public int NOD85_Duration_sec { get; set; }
        public double NOD85_PercTime { get; set; }
        public int NOD89_Tot_Events { get; set; }
        public int NOD89_Duration_sec { get; set; }
        public double NOD89_PercTime { get; set; }
        //Research algorithm tresholds, sec
        //Fixed thresholds.
        private int TR_MD_min { get; set; }
        /// <summary>
        /// Offsets in seconds after a start point that bound the window searched for the drop
        /// point; TR_MD_min is the near edge.
        /// </summary>
        private int TR_MD_max { get; set; }
        private int DT_Total { get; set; }
        //Fixed thresholds.
        private byte FI_rate { get; set; }
        /// <summary>
        /// FI_rate is the rise or fall, in SpO2 units, that marks a flow inversion; MD_rate is the
        /// drop below the start value that marks a drop point; TR_FI, TR_MAX1, TR_MAX2 and TR_MIN
        /// below are search widths in seconds.
        /// </summary>
        private byte MD_rate { get; set; }
        private byte TR_FI_min { get; set; }
        private byte TR_FI_max { get; set; }
        private byte TR_FI { get; set; }
        private byte TR_MAX1 { get; set; }
        private byte TR_MAX2_max { get; set; }
        private byte TR_MAX2_min { get; set; }
        private byte TR_MAX2 { get; set; }
        private int TR_MIN { get; set; }

        // Fixed thresholds, calculated dynamically
        private int DES_RESEARCH_TIMEOUT { get; set; }

        // Dependent values
        private int SpO2_ValidPoints { get; set; }
        private int DeltaIndexInterval { get; set; }
        // Research thresholds for HR desaturations, sec
        private int HR_DES_RESEARCH_TIMEOUT { get; set; }
        private int HR_FI_rate { get; set; }
        private byte HR_MD_rate { get; set; }
        private byte HR_TR_FI { get; set; }
        private byte HR_TR_MIN1 { get; set; }
        private byte HR_TR_MIN2 { get; set; }
        private byte HR_TR_MD_max { get; set; }
        private byte HR_TR_MD_min { get; set; }
        private byte HR_TR_MIN { get; set; }
        /// <summary>
        /// Drop below the baseline average, in SpO2 units, that Get_NOD counts toward a NOD4 run.
        /// </summary>
        private int PERC_DROP { get; set; }

        /// <summary>
        /// Auto-properties start at zero, so every check here is true on construction and these
        /// values become the thresholds in force. At a one-second step they convert to points
        /// unchanged; at a four-second step TR_MAX1 of 32 s becomes 8 points.
        /// </summary>
        public HolterOximetry()
        {
            if (DES_RESEARCH_TIMEOUT == 0)
            {
                DES_RESEARCH_TIMEOUT = 150; // Default value for research timeout is 150 seconds
            }

            if (FI_rate == 0)
            {
                FI_rate = 2; // Default value for FI rate is 2
            }

            // Default MD_rate is 4
            if (MD_rate == 0)
            {
                MD_rate = 4;
            }

            if (TR_FI == 0)
            {
                TR_FI = 16; // 16 sec
            }

            if (TR_MAX1 == 0)
            {
                TR_MAX1 = 32; // 32 sec
            }

            if (TR_MAX2 == 0)
            {
                TR_MAX2 = 24; // 24 sec
            }

            if (TR_MD_max == 0)
            {
                TR_MD_max = 40; // 40 sec
            }

            if (TR_MD_min == 0)
            {
                TR_MD_min = 4; // 4 sec
            }

            if (TR_MIN == 0)
            {
                TR_MIN = 32; // 32 sec
            }

            if (DeltaIndexInterval == 0)
            {
                DeltaIndexInterval = 12; // 12 sec
            }

            // Research thresholds for HR desaturations, sec
            if (HR_DES_RESEARCH_TIMEOUT == 0)
            {
                HR_DES_RESEARCH_TIMEOUT = 150; // Default value for HR research timeout is 150 seconds
            }

            if (HR_FI_rate == 0)
            {
                HR_FI_rate = 8; // Default value for HR FI rate is 8
            }

            // Default HR_MD_rate is 10
            if (HR_MD_rate == 0)
            {
                HR_MD_rate = 10;
            }

            if (HR_TR_FI == 0)
            {
                HR_TR_FI = 12; // 12 sec
            }

            if (HR_TR_MIN1 == 0)
            {
                HR_TR_MIN1 = 12; // 12 sec
            }

            if (HR_TR_MIN2 == 0)
            {
                HR_TR_MIN2 = 12; // 12 sec
            }

            if (HR_TR_MD_max == 0)
            {
                HR_TR_MD_max = 40; // 40 sec
            }

            if (HR_TR_MD_min == 0)
            {
                HR_TR_MD_min = 8; // 8 sec
            }

            if (HR_TR_MIN == 0)
            {
                HR_TR_MIN = 32; // 32 sec
            }

            if (PERC_DROP == 0)
            {
                PERC_DROP = 4; // Default value for the percentage drop is 4
            }
        }

        /// <summary>
        /// Returns a new TrialOxi with the desaturation and NOD parameters, and also writes each
        /// point's desaturation flag into the input trial's CurvePoints, so the input trial is
        /// modified. Each point's Position is narrowed to one byte.
        /// </summary>
        public TrialOxi HolterOximetryAnalisys(TrialOxi oximetryTrial)
        {
            byte[] OxiPointsBuffer = new byte[oximetryTrial.CurvePoints.Count];
            byte[] ArtefactsBuffer = new byte[OxiPointsBuffer.Length];
            byte[] PositionsBuffer = new byte[OxiPointsBuffer.Length];
            byte SpO2_TimeStep = oximetryTrial.TimeStep_sec;

            byte[] DesaturationBuffer = new byte[OxiPointsBuffer.Length];

            // Convert raw trial object and get individual buffers
            int i = 0;
            foreach (CurvePointOxi newPoint in oximetryTrial.CurvePoints)
            {
                OxiPointsBuffer[i] = newPoint.SpO2;
                PositionsBuffer[i] = (byte)newPoint.Position;
                ArtefactsBuffer[i] = newPoint.ArtefactPoint;
                i++;
            }

            // A negative result means no event was found; the PAR properties were already reset
            // inside the call, and the branch below writes zeros explicitly.
            int iCalculation_Err = DesaturationAnalisys(OxiPointsBuffer, ArtefactsBuffer, PositionsBuffer, SpO2_TimeStep, ref DesaturationBuffer);

            TrialOxi newOxiTrial = new TrialOxi();
            if (iCalculation_Err < 0)
            {
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDESATLEN, 0.0)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDROPS, 0.0));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDESATLEN, 0.0)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDROP, 0.0));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_MINSATUR, 0.0)); // percent
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NUMDESAT, 0.0));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_DESAT_AVG, 0.0)); // percent
            }
            else
            {
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDESATLEN, PAR_AVG_DES_LEN)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDROPS, PAR_AVG_DROPS));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDESATLEN, PAR_MAX_DES_LEN)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDROP, (double)PAR_MAX_DROP));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_MINSATUR, (double)PAR_MIN_SATUR)); // percent
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NUMDESAT, (double)PAR_NUM_DESAT));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_DESAT_AVG, PAR_AVG_MIN)); // percent
            }

            // Runs of at least 300 s are measured against a baseline averaged over the first 180 s
            // of non-zero data. A recording shorter than one run returns 0 with every NOD property
            // zeroed by initNodParams.
            if (Get_NOD(OxiPointsBuffer, SpO2_TimeStep, 300.0, 180.0) < 0)
            {
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4DURATION, 0.0)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4EVENTS, 0.0));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME, 0.0)); // percent
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85DURATION, 0.0)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85EVENTS, 0.0));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME, 0.0)); // percent
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89DURATION, 0.0)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89EVENTS, 0.0));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME, 0.0)); // percent
            }
            else
            {
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4DURATION, (double)NOD4_Duration_sec)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4EVENTS, (double)NOD4_Tot_Events));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME, NOD4_PercTime)); // percent
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85DURATION, (double)NOD85_Duration_sec)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85EVENTS, (double)NOD85_Tot_Events));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME, NOD85_PercTime)); // percent
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89DURATION, (double)NOD89_Duration_sec)); // seconds
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89EVENTS, (double)NOD89_Tot_Events));
                newOxiTrial.AddParameter(
                    new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME, NOD89_PercTime)); // percent
            }

            // Write desaturation buffer back to typed trial
            i = 0;
            // The cast requires every point to be a CurvePointOxi; any other CurvePoint type
            // throws InvalidCastException. Points outside every event receive 0.
            foreach (CurvePoint newPoint in oximetryTrial.CurvePoints)
            {
                ((CurvePointOxi)newPoint).DesaturationPoint = DesaturationBuffer[i];
                i++;
            }

            return newOxiTrial;
        }

        /// <summary>
        /// Scans the curve left to right and, from each usable start point, tries to build one
        /// event; after an event it resumes at that event's second maximum. Returns -1 when no
        /// event is found and 0 otherwise, and sets DesaturationBuffer to 1 across each event from
        /// first to second maximum inclusive.
        /// </summary>
        public int DesaturationAnalisys(byte[] OxiPointsBuffer, byte[] ArtefactsBuffer, byte[] PositionsBuffer, byte SpO2_TimeStep, ref byte[] DesaturationBuffer)
        {
            byte SearchTimeout_points;
            byte SearchTimeout_points_max;
            // Starts at -1 so the first event gets ID 0; the header later stores this value plus
            // one.
            int DesaturationsCount = -1;
            int DesMAX1;
            int DesMIN_Pos;
            int DesMAX1_prev = 0;

            initParameters();
            int i;
            int j;
            int fi2Pos;
            int max1Pos;
            int fi1Pos;
            bool NotFoundFlag;
            double TmpCalc;
            // Integer division, so the Truncate calls change nothing. At a 1 s step the drop-point
            // window is 4 to 40 points after the start; at 2 s it is 2 to 20. Convert.ToByte
            // throws if a result passes 255.
            TmpCalc = TR_MD_min / SpO2_TimeStep;
            double TmpCalc2;
            TmpCalc2 = TR_MD_max / SpO2_TimeStep;
            TmpCalc = Math.Truncate(TmpCalc);
            double dtmp = Math.Truncate(TmpCalc2);
            SearchTimeout_points = System.Convert.ToByte(TmpCalc);
            SearchTimeout_points_max = System.Convert.ToByte(dtmp);

            // Two header bytes for the event count, filled after the scan, followed by one 19-byte
            // record per event.
            List<byte> MainArr = new List<byte>();
            byte[] RecB = new byte[2]; //Records count

            MainArr.AddRange(RecB);

            // Calculate record's offset patams
            Get_DesFile_Offset();
            for (int ind_i = 0; ind_i < OxiPointsBuffer.Length; ind_i++)
            {
                // Artefact points and zero SpO2 values cannot start an event.
                if (ArtefactsBuffer[ind_i] != 0 || OxiPointsBuffer[ind_i] <= 0)
                {
                    // if the point is in artefact or zero
                    // We do nothing in this case
                    continue;
                }

                // This value is only the reference for the drop test; the event's actual first
                // maximum is found later by Get_DesMAX1.
                DesMAX1 = OxiPointsBuffer[ind_i]; // first maximum og the OXI graph

                //End of the table
                if (ind_i + SearchTimeout_points_max > OxiPointsBuffer.Length - 1)
                {
                    break;
                }

                // Search for inedit in the end of current SearchTimeout_points

                j = SearchZero(OxiPointsBuffer, ind_i + 1, ind_i + SearchTimeout_points - 1);
                if (j > -1)
                {
                    // if suddenly a zero is found, it means that the point is incorrect. Move the start index towards the zero
                    ind_i = j;
                    continue;
                }

                // Takes the first point in the window lying at least MD_rate below the start
                // value. A zero or an artefact flag of 1 ends the window with no event from this
                // start. Example at 1 s: start 96, points 4 to 40 ahead are checked, and the first
                // one at 92 or lower becomes the drop point.
                for (i = ind_i + SearchTimeout_points; i <= ind_i + SearchTimeout_points_max; i++)
                {
                    if (OxiPointsBuffer[i] == 0 || ArtefactsBuffer[i] == 1)
                    {
                        break;
                    }

                    int max1Drop;
                    max1Drop = DesMAX1 - OxiPointsBuffer[i]; //First of all we have to calculate difference between the 1-st max and current point. If it is less then MD rate use next point
                    if (max1Drop < MD_rate)
                    {
                        continue;
                    }
                    CurrMDpos = i; //Minimum can't be within Artefact sign or Zero
                    int MDmax1_diff = max1Drop;

                    // find the MAX1 index
                    NotFoundFlag = false;
                    // Looks back from the drop point for the highest value, but not before the
                    // previous event's second maximum, so consecutive events do not reach into
                    // each other.
                    max1Pos = Get_DesMAX1(OxiPointsBuffer, CurrMDpos, DesMAX1_prev, ref NotFoundFlag, SpO2_TimeStep);
                    if (max1Pos < 0)
                    {
                        // if the index is negative - abort search
                        ind_i = Math.Abs(max1Pos);
                        break;
                    }
                    if (max1Pos == 0)
                    {
                        if (NotFoundFlag)
                        {
                            break;
                        }
                    }
                    double dtmp1;
                    // With the 150 s timeout this is 150 points at 1 s or 75 at 2 s, measured from
                    // the first maximum and clamped to the last index below.
                    dtmp1 = DES_RESEARCH_TIMEOUT / SpO2_TimeStep;
                    dtmp1 = Math.Truncate(dtmp1);
                    j = max1Pos + System.Convert.ToInt16(dtmp1); //Timeout (i.e. total lenth of research)
                    if (j > OxiPointsBuffer.Length - 1)
                    {
                        //If Timeout point is outside the desaturation range use lenth of the range to avoid out of range error
                        j = OxiPointsBuffer.Length - 1;
                    }

                    // Get desaturatin minimum positions
                    fi1Pos = Get_FlowInversion(1, OxiPointsBuffer, CurrMDpos, j, SpO2_TimeStep);
                    if (fi1Pos < 0)
                    {
                        // if the index is negative - abort search
                        ind_i = Math.Abs(fi1Pos);
                        break;
                    }

                    if (fi1Pos == 0)
                    {
                        break;
                    }

                    // Lowest point between the drop point and the first inversion, within TR_MIN.
                    DesMIN_Pos = Get_DesMIN(OxiPointsBuffer, CurrMDpos, fi1Pos, j, SpO2_TimeStep);
                    if (DesMIN_Pos < 0)
                    {
                        // if the index is negative - abort search
                        ind_i = Math.Abs(DesMIN_Pos);
                        break;
                    }

                    // Get desaturatin second flow inversion 

                    fi2Pos = Get_FlowInversion(-1, OxiPointsBuffer, fi1Pos, j, SpO2_TimeStep);

                    // The second maximum ends the event and is kept as the lower bound for the
                    // next event's first-maximum search.
                    DesMAX1_prev = Get_DesMAX2(OxiPointsBuffer, fi1Pos, fi2Pos, j, SpO2_TimeStep);
                    if (DesMAX1_prev < 0)
                    {
                        // if the index is negative - abort search
                        ind_i = Math.Abs(DesMAX1_prev);
                        break;
                    }

                    // Add new desaturation to basket
                    DesaturationsCount++;

                    // Only a caller passing null gets a new buffer here; HolterOximetryAnalisys
                    // passes one already sized to the curve.
                    if (DesaturationBuffer == null)
                    {
                        Array.Resize(ref DesaturationBuffer, OxiPointsBuffer.Length);
                    }

                    for (int DesSpan = max1Pos; DesSpan <= DesMAX1_prev; DesSpan++)
                    {
                        DesaturationBuffer[DesSpan] = 1; // "Mark" the desaturation as occured
                    }

                    // The position at the first maximum decides whether the event counts as
                    // supine.
                    if (PositionsBuffer != null && max1Pos < PositionsBuffer.Length)
                    {
                        if (PositionsBuffer[max1Pos] == (byte)PositionCode.Back) // supine
                        {
                            NumOfSupine++;
                        }
                        else
                        {
                            NumOfNonSupine++;
                        }
                    }

                    // Record desaturationbuffer_BIN buffer structures
                    byte[] desbuff_BIN = {
                        System.Convert.ToByte(DesaturationsCount >> 8),  //[0]  Offset_ID_b1
                        System.Convert.ToByte(DesaturationsCount & 255), //[1]  Offset_ID_b2
                        System.Convert.ToByte((DesMAX1_prev - max1Pos) * SpO2_TimeStep), //[2]  Offset_DESlen_b1
                        OxiPointsBuffer[max1Pos],                   //[3]  
                        OxiPointsBuffer[CurrMDpos],                  //[4]  
                        OxiPointsBuffer[DesMIN_Pos],                  //[5]  
                        OxiPointsBuffer[fi1Pos],                   //[6]  
                        OxiPointsBuffer[DesMAX1_prev],                 //[7]  
                        System.Convert.ToByte((max1Pos >> 8) & 255),                  //[8]  Offset_MAX1pos_b1
                        System.Convert.ToByte(max1Pos & 255),                 //[9]  Offset_MAX1pos_b2
                        System.Convert.ToByte((CurrMDpos >> 8) & 255),                  //[10] Offset_MDpos_b1
                        System.Convert.ToByte(CurrMDpos & 255),                 //[11] Offset_MDpos_b2
                        System.Convert.ToByte((DesMIN_Pos >> 8) & 255),                  //[12] Offset_MINpos_b1
                        System.Convert.ToByte(DesMIN_Pos & 255),                 //[13] Offset_MINpos_b2
                        System.Convert.ToByte((fi1Pos >> 8) & 255),                  //[14] Offset_FI1pos_b1
                        System.Convert.ToByte(fi1Pos & 255),                 //[15] Offset_FI1pos_b2
                        System.Convert.ToByte((DesMAX1_prev >> 8) & 255),               //[16] Offset_MAX2pos_b1
                        System.Convert.ToByte(DesMAX1_prev & 255),              //[17] Offset_MAX2pos_b2
                        System.Convert.ToByte(MDmax1_diff)               //[18] Offset_DROPval_b1
                    };

                    MainArr.AddRange(desbuff_BIN);
                    // The outer loop's increment resumes the scan at this event's second maximum,
                    // so that point may start the next event.
                    ind_i = DesMAX1_prev - 1;
                    break;
                }
            }

            // No event found: the PAR properties stay as initParameters left them.
            if (DesaturationsCount == -1)
            {
                return -1;
            }

            // Event count, high byte first.
            MainArr[0] = System.Convert.ToByte((DesaturationsCount + 1) >> 8);
            MainArr[1] = System.Convert.ToByte((DesaturationsCount + 1) & 255);

            SpO2_ValidPoints = GetValidPoints(OxiPointsBuffer);

            int supinePoints = 0;
            if (PositionsBuffer != null)
            {
                // Counts Back positions over every point except the last.
                for (var pos = 0; pos < PositionsBuffer.Length - 1; pos++)
                {
                    var position = PositionsBuffer[pos];
                    if (position == (byte)PositionCode.Back) // supine
                    {
                        ++supinePoints;
                    }
                }
            }

            CalculateDesParameters(MainArr, SpO2_TimeStep, supinePoints);
            return 0;
        }

        /// <summary>
        /// Passes the artefact array again as the positions argument, so an event counts as supine
        /// when the artefact byte at its first maximum equals PositionCode.Back.
        /// </summary>
        public int DesaturationAnalisys(byte[] OxiPointsBuffer, byte[] ArtefactsBuffer, byte SpO2_TimeStep, ref byte[] DesaturationBuffer)
        {
            return DesaturationAnalisys(OxiPointsBuffer, ArtefactsBuffer, ArtefactsBuffer, SpO2_TimeStep, ref DesaturationBuffer);
        }

        /// <summary>
        /// Clears the summary so a run that finds no event reports zeros.
        /// </summary>
        private void initParameters()
        {
            PAR_NUM_DESAT = 0;
            PAR_AVG_DES_LEN = 0;
            PAR_MAX_DES_LEN = 0;
            PAR_MIN_SATUR = 0;
            PAR_AVG_DROPS = 0;
            PAR_MAX_DROP = 0;
            PAR_AVG_MIN = 0;
        }

        /// <summary>
        /// Returns the first index in the inclusive range whose value is 0, or -1. The caller must
        /// keep pEndIndex inside the array; an end below the start returns -1 at once.
        /// </summary>
        private int SearchZero(byte[] MainBuffer, int pStartIndex, int pEndIndex)
        {
            int Out = -1;
            for (int i = pStartIndex; i <= pEndIndex; i++)
            {
                if (MainBuffer[i] == 0)
                {
                    Out = i;
                    break;
                }
            }

            return Out;
        }

        /// <summary>
        /// Same as SearchZero but looks for the value 1, the artefact flag.
        /// </summary>
        private int SearchArtefact(byte[] MainBuffer, int pStartIndex, int pEndIndex)
        {
            int Out = -1;
            for (int i = pStartIndex; i <= pEndIndex; i++)
            {
                if (MainBuffer[i] == 1)
                {
                    Out = i;
                    break;
                }
            }

            return Out;
        }

        /// <summary>
        /// Walks backward from pMDindex to Start_Index, keeping the highest value; the strict
        /// comparison keeps the latest index among equal peaks. The window is TR_MAX1/step points
        /// (32 at 1 s), clipped at prevMax2pos and at 0. bNotFound is set only when every value in
        /// the window is 0, and then -1 is returned.
        /// </summary>
        private int Get_DesMAX1(byte[] pBuffer, int pMDindex, int prevMax2pos, ref bool bNotFound, byte SpO2_TimeStep)
        {
            int MDmax1_pos = -1;
            int MDmax1_val = 0;
            byte TmpCalc;

            // The cast to double comes after the integer division, so the quotient is already
            // whole.
            TmpCalc = System.Convert.ToByte(Math.Truncate((double)(TR_MAX1 / SpO2_TimeStep)));

            int Start_Index = pMDindex - TmpCalc;
            if (Start_Index < prevMax2pos)
            {
                Start_Index = prevMax2pos;
            }

            if (Start_Index < 0)
            {
                Start_Index = 0;
            }

            for (int i = pMDindex; i >= Start_Index; i--)
            {
                if (pBuffer[i] > MDmax1_val)
                {
                    MDmax1_val = pBuffer[i];
                    MDmax1_pos = i;
                }
            }

            if (MDmax1_val == 0)
            {
                bNotFound = true;
            }
            else
            {
                bNotFound = false;
            }

            return MDmax1_pos;
        }

        /// <summary>
        /// Type 1 looks for a rise and -1 for a fall of at least FI_rate, comparing each point i
        /// with every point from i to i + TR_FI/step inclusive, and returns the first k that
        /// qualifies. It returns the negated index on a zero value and 0 once a window would pass
        /// the timeout index. Example at 1 s: i = 100 holding 90 gives window 100..116, and the
        /// first k there holding 92 or more is returned for type 1. Any other type never qualifies.
        /// </summary>
        private int Get_FlowInversion(int pInversionType, byte[] pBuffer, int pStartIndex, int pCurrResearchTimeoutIndex, byte SpO2_TimeStep)
        {
            int i;

            int LastPossiblePos = pCurrResearchTimeoutIndex;
            int LocalTimeTreshold;
            int FirstPos = pStartIndex;
            int iCurr;
            int k;
            // Integer division happens before the conversion to double, so the rounding has
            // nothing to remove.
            LocalTimeTreshold = Convert.ToInt16(Math.Round(Convert.ToDouble(TR_FI / SpO2_TimeStep), 1));
            for (i = pStartIndex; i <= LastPossiblePos; i++)
            {
                if (FirstPos > pStartIndex)
                {
                    // Inversion is already found. Stop parsing the root loop
                    break;
                }

                iCurr = pBuffer[i];
                if (iCurr == 0)
                {
                    return -i;
                }

                // The whole window must fit before the timeout index; otherwise no inversion is
                // reported.
                if ((i + LocalTimeTreshold) > LastPossiblePos)
                {
                    return 0;
                }

                for (k = i; k <= (i + LocalTimeTreshold); k++)
                {
                    // Search for zero points in the time window
                    if (pBuffer[k] == 0)
                    {
                        return -1 * k;
                    }

                    if (pInversionType != -1)
                    {
                        if (pInversionType == 1)
                        {
                            if ((pBuffer[k] - iCurr) >= FI_rate)
                            {
                                return k;
                            }
                        }
                    }
                    else
                    {
                        if ((iCurr - pBuffer[k]) >= FI_rate)
                        {
                            return k;
                        }
                    }
                }
            }

            return FirstPos;
        }

        /// <summary>
        /// Searches from the drop point for the lowest value over TR_MIN/step points (32 at 1 s),
        /// shortened to end just before the first inversion. Example: drop point 100 and inversion
        /// 110 give width 9, points 100 to 109. Returns 0 if the window passes the timeout index
        /// and a negated index on a zero. The strict comparison keeps the earliest lowest point,
        /// and the seed comes from CurrMDpos, which must equal pMDindex.
        /// </summary>
        private int Get_DesMIN(byte[] pBuffer, int pMDindex, int pStartIndex, int pCurrResearchTimeoutIndex, byte SpO2_TimeStep)
        {
            byte DesMIN_val;
            int i;
            int DesMIN_Pos;
            MIN_StopWOffset = TR_MIN / SpO2_TimeStep;
            if (pStartIndex < pMDindex + MIN_StopWOffset)
            {
                MIN_StopWOffset = pStartIndex - pMDindex - 1;
            }

            if ((pMDindex + MIN_StopWOffset) > pCurrResearchTimeoutIndex)
            {
                return 0;
            }

            DesMIN_val = pBuffer[CurrMDpos];
            DesMIN_Pos = CurrMDpos;

            for (i = pMDindex; i <= pMDindex + MIN_StopWOffset; i++)
            {
                if (pBuffer[i] == 0)
                {
                    // Inedit point
                    return -i;
                }

                if (pBuffer[i] < DesMIN_val)
                {
                    DesMIN_val = pBuffer[i];
                    DesMIN_Pos = i;
                }
            }

            return DesMIN_Pos;
        }

        /// <summary>
        /// Searches from the first inversion for the highest value over TR_MAX2/step points (24 at
        /// 1 s), shortened to end before a positive second inversion and clipped at the timeout
        /// index. Example: inversion 110 and second inversion 118 give width 7, points 110 to 117.
        /// A zero stops the search early, the earliest highest point wins, and the result is never
        /// below pFI_1pos.
        /// </summary>
        private int Get_DesMAX2(byte[] pBuffer, int pFI_1pos, int pFI_2pos, int pCurrResearchTimeoutIndex, byte SpO2_TimeStep)
        {
            byte MAX2_val;
            int MAX2_pos;

            MAX2_pos = pFI_1pos;
            MAX2_val = pBuffer[pFI_1pos];

            MAX2_StopWOffset = TR_MAX2 / SpO2_TimeStep;

            if (pFI_2pos > 0 && pFI_2pos < (pFI_1pos + MAX2_StopWOffset))
            {
                MAX2_StopWOffset = pFI_2pos - pFI_1pos - 1;
            }

            if ((pFI_1pos + MAX2_StopWOffset) > pCurrResearchTimeoutIndex)
            {
                MAX2_StopWOffset = pCurrResearchTimeoutIndex - pFI_1pos;
            }

            for (int i = pFI_1pos; i <= (pFI_1pos + MAX2_StopWOffset); i++)
            {
                // A search end past the buffer yields the last index.
                if (i > pBuffer.Length - 1)
                {
                    MAX2_val = pBuffer[pBuffer.Length - 1];
                    MAX2_pos = pBuffer.Length - 1;
                    break;
                }

                byte iCurr = pBuffer[i];
                if (iCurr == 0)
                {
                    break;
                }

                if (iCurr > MAX2_val)
                {
                    MAX2_val = iCurr;
                    MAX2_pos = i;
                }
            }

            return MAX2_pos;
        }


        /// <summary>
        /// Each offset is the record index plus one. With the two-byte header, record k starts at
        /// MainArr index 2 + 19k, so pMainArr[i + offset] with i = 1 + 19k reads the right byte.
        /// </summary>
        private void Get_DesFile_Offset()
        {
            //--------- Start Band 1 offsets --------//
            Offset_ID_b1 = 1;                            //[0]   RecID_b1
            Offset_ID_b2 = Offset_ID_b1 + 1;                //[1]   RecID_b2
            Offset_DESlen_b1 = Offset_ID_b2 + 1;            //[2]   Des_Len_b1
            Offset_MAX1val_b1 = Offset_DESlen_b1 + 1;       //[3]   MAX1_val_b1
            Offset_MDval_b1 = Offset_MAX1val_b1 + 1;        //[4]   MD_val_b1
            Offset_MINval_b1 = Offset_MDval_b1 + 1;         //[5]   MIN_val_b1
            Offset_FI1val_b1 = Offset_MINval_b1 + 1;        //[6]   FI1_val_b1
            Offset_MAX2val_b1 = Offset_FI1val_b1 + 1;       //[7]   MAX2_val_b1
            Offset_MAX1pos_b1 = Offset_MAX2val_b1 + 1;      //[8]   MAX1_pos_b1
            Offset_MAX1pos_b2 = Offset_MAX1pos_b1 + 1;      //[9]   MAX1_pos_b2
            Offset_MDpos_b1 = Offset_MAX1pos_b2 + 1;        //[10]  MD_pos_b1
            Offset_MDpos_b2 = Offset_MDpos_b1 + 1;          //[11]  MD_pos_b2
            Offset_MINpos_b1 = Offset_MDpos_b2 + 1;         //[12]  MIN_pos_b1
            Offset_MINpos_b2 = Offset_MINpos_b1 + 1;        //[13]  MIN_pos_b2
            Offset_FI1pos_b1 = Offset_MINpos_b2 + 1;        //[14]  FI1_pos_b1
            Offset_FI1pos_b2 = Offset_FI1pos_b1 + 1;        //[15]  FI1_pos_b2
            Offset_MAX2pos_b1 = Offset_FI1pos_b2 + 1;       //[16]  MAX2_pos_b1
            Offset_MAX2pos_b2 = Offset_MAX2pos_b1 + 1;      //[17]  MAX2_pos_b2
            Offset_DROPval_b1 = Offset_MAX2pos_b2 + 1;      //[18]  DROP_val_b1

            Record_Offset = Offset_DROPval_b1;
            //--------- End Band 1 offsets --------//
        }

        /// <summary>
        /// Splits pVal into bytes, high first. With 2 bytes, pByteRet 1 gives the high byte and any
        /// other value the low byte; with 3 bytes, 1, 2 and 3 give high, middle and low. Example:
        /// 70000 in 3 bytes gives 1, 17, 112. Other sizes or byte numbers return 0, and
        /// Convert.ToByte throws if the top byte would exceed 255.
        /// </summary>
        private byte GetSingleByteVal(int pVal, byte pTotBytes, byte pByteRet)
        {
            byte returnVal;
            byte secByte;
            switch (pTotBytes)
            {
                case 2:
                    secByte = Convert.ToByte(pVal / 256);
                    returnVal = Convert.ToByte(pVal % 256);
                    if (pByteRet == 1)
                    {
                        return secByte;
                    }
                    else
                    {
                        return returnVal;
                    }
                case 3:
                    byte firstByte = Convert.ToByte(pVal / 65536);
                    secByte = Convert.ToByte(pVal % (65536) / 256);
                    returnVal = Convert.ToByte(pVal % 65536 % 256);
                    // Recomputes the middle byte from the other two; the result matches the line
                    // above.
                    secByte = Convert.ToByte((pVal - firstByte * 65536 - returnVal) / 256);
                    switch (pByteRet)
                    {
                        case 1:
                            return firstByte;
                        case 2:
                            return secByte;
                        case 3:
                            return returnVal;
                    }

                    break;
            }

            return 0;
        }

        /// <summary>
        /// Counts non-zero SpO2 points; the lower bound of a C# array is 0.
        /// </summary>
        private int GetValidPoints(byte[] pPointsArray)
        {
            int i;
            int ValidPoints = 0;
            for (i = pPointsArray.GetLowerBound(0); i <= pPointsArray.Length - 1; i++)
            {
                if (pPointsArray[i] > 0)
                {
                    ValidPoints++;
                }
            }

            return ValidPoints;
        }

        /// <summary>
        /// Reads every record after the header and derives the event count, the average and longest
        /// length, the lowest minimum, the average minimum, and the average and largest drop. The
        /// drop is the first-maximum value minus the minimum value, not the stored drop byte. Needs
        /// at least one record and the Offset fields set.
        /// </summary>
        private void CalculateDesParameters(List<byte> pMainArr, byte SpO2_TimeStep, int TotalSupinePoints)
        {
            int i;
            double TmpCalc = 0;
            double MAX_DES_LEN = 0;
            double AVG_DES_LEN = 0;
            int DROP_MAX;
            int DROP_TMP;
            double DROPS_SUM = 0;
            byte MIN_SATUR = 0;
            double SUM_MIN = 0;

            // Seeds the largest drop and the lowest SpO2 from the first record, whose bytes start
            // at MainArr index 2.
            DROP_MAX = pMainArr[1 + Offset_MAX1val_b1] - pMainArr[1 + Offset_MINval_b1];
            MIN_SATUR = pMainArr[1 + Offset_MINval_b1];
            i = 1;
            while (i <= pMainArr.Count - 1)
            {
                // Prevent overflow
                if (i + Offset_DESlen_b1 > pMainArr.Count)
                {
                    break;
                }

                TmpCalc = pMainArr[i + Offset_DESlen_b1];
                AVG_DES_LEN = AVG_DES_LEN + TmpCalc;
                if (TmpCalc > MAX_DES_LEN)
                {
                    MAX_DES_LEN = TmpCalc;
                }

                byte MIN_TMP;
                MIN_TMP = pMainArr[i + Offset_MINval_b1];

                if (MIN_TMP < MIN_SATUR)
                {
                    MIN_SATUR = MIN_TMP;
                }

                SUM_MIN += MIN_TMP;

                DROP_TMP = pMainArr[i + Offset_MAX1val_b1] - pMainArr[i + Offset_MINval_b1];
                DROPS_SUM = DROPS_SUM + DROP_TMP;
                if (DROP_TMP > DROP_MAX)
                {
                    DROP_MAX = DROP_TMP;
                }

                i = i + Offset_DROPval_b1;
            }


            // Count from the two header bytes, high byte first.
            PAR_NUM_DESAT = (int)pMainArr[0] * 256 + pMainArr[1];

            // Average length truncated to one decimal: a 100 s total over 3 events gives 33.33,
            // times 10 is 333.3, truncated to 333, then 33.3.
            PAR_AVG_DES_LEN = AVG_DES_LEN / PAR_NUM_DESAT;
            PAR_AVG_DES_LEN = PAR_AVG_DES_LEN * 10;
            PAR_AVG_DES_LEN = Math.Truncate(PAR_AVG_DES_LEN);
            PAR_AVG_DES_LEN = PAR_AVG_DES_LEN / 10;

            PAR_MAX_DES_LEN = MAX_DES_LEN;
            PAR_MIN_SATUR = MIN_SATUR;
            PAR_AVG_MIN = SUM_MIN / PAR_NUM_DESAT;
            PAR_AVG_DROPS = DROPS_SUM / PAR_NUM_DESAT;
            // Convert.ToByte throws OverflowException if the largest drop is negative or above
            // 255.
            PAR_MAX_DROP = System.Convert.ToByte(DROP_MAX);
        }


        private void initNodParams()
        {
            NOD4_Tot_Events = 0;
            NOD4_PercTime = 0;
            NOD4_Duration_sec = 0;

            NOD85_Tot_Events = 0;
            NOD85_PercTime = 0;
            NOD85_Duration_sec = 0;

            NOD89_Tot_Events = 0;
            NOD89_PercTime = 0;
            NOD89_Duration_sec = 0;
        }

        /// <summary>
        /// Tracks three kinds of runs over the whole buffer: NOD4, points at least PERC_DROP below
        /// the baseline; NOD85, points below 90 with at least one at or under 85; NOD89, points
        /// below 89. A run counts as an event once it lasts N1_points, and its full length is added
        /// to the total when it ends. A zero value ends every open run and is left out of the
        /// percentage denominator.
        /// </summary>
        public int Get_NOD(byte[] OxiPointsBuffer, byte SpO2_TimeStep, double NodResearchTime_sec, double BaselineResearchTime_sec)
        {
            int N1_points = 0;
            int N2_points = 0;
            double Avg_spo2 = 0;
            byte curr_spo2value;
            int sum = 0;
            int iCountEq0 = 0;
            int counter = 0;

            bool bBaselineTimeNotPassed = false;
            int CurrentDropsLen = 0;
            bool bNOD4Flag = false;
            double totalNOD4_len = 0;

            int CurrentNOD85_Len = 0;
            int ValsLess85Count = 0;
            bool bNOD85Flag = false;
            double totalNOD85_len = 0;

            int CurrentNOD89_Len = 0;
            bool bNOD89Flag = false;
            double totalNOD89_len = 0;

            //Total recording time TNR
            try
            {

                initNodParams();
                double TmpCalc;
                // At 1 s, 300 and 180 seconds give N1 = 301 and N2 = 181 points; at 2 s they give
                // 151 and 91.
                TmpCalc = NodResearchTime_sec / SpO2_TimeStep;
                TmpCalc = Math.Truncate(TmpCalc);
                N1_points = 1 + Convert.ToInt16(TmpCalc);
                TmpCalc = BaselineResearchTime_sec / SpO2_TimeStep;
                TmpCalc = Math.Truncate(TmpCalc);
                N2_points = 1 + Convert.ToInt16(TmpCalc);


                // Length is below requred 
                if (OxiPointsBuffer.Length < N1_points)
                {
                    return 0;
                }

                // Without room for both the baseline and one run, NOD4 is skipped while NOD85 and
                // NOD89 are still counted.
                if (OxiPointsBuffer.Length < N1_points + N2_points)
                {
                    // If total recording time is less than N1 + N2
                    bBaselineTimeNotPassed = true;
                }
                else
                {
                    bBaselineTimeNotPassed = false;
                }

                for (int i_point = 0; i_point < OxiPointsBuffer.Length; i_point++)
                {
                    curr_spo2value = OxiPointsBuffer[i_point];
                    // A zero point closes all three runs, keeping a length only if the run had
                    // already become an event, and is tallied in counter for the denominator.
                    if (curr_spo2value == 0)
                    {
                        if (bNOD4Flag)
                        {
                            totalNOD4_len += CurrentDropsLen;
                        }

                        bNOD4Flag = false;
                        CurrentDropsLen = 0;

                        if (bNOD85Flag)
                        {
                            totalNOD85_len += CurrentNOD85_Len;
                        }

                        bNOD85Flag = false;
                        CurrentNOD85_Len = 0;
                        ValsLess85Count = 0;

                        if (bNOD89Flag)
                        {
                            totalNOD89_len += CurrentNOD89_Len;
                        }

                        bNOD89Flag = false;
                        CurrentNOD89_Len = 0;
                        counter++;
                    }
                    else
                    {
                        if (!bBaselineTimeNotPassed) // We have enough time 
                        {
                            // The first N2_points non-zero values build a running average, rounded
                            // to a whole number with half-to-even rounding. It is then fixed for
                            // the rest of the buffer, and those baseline points are never tested
                            // for NOD4.
                            if (iCountEq0 < N2_points) // Not enough points for the Avg calc
                            {
                                iCountEq0++;
                                sum += curr_spo2value;
                                Avg_spo2 = (double)sum / iCountEq0;
                                Avg_spo2 = Math.Round(Avg_spo2);

                            }
                            else // We have enough points for Avg calc
                            {
                                // Calculate NOD4
                                if ((Avg_spo2 - curr_spo2value) >= PERC_DROP) //Current significant drop takes place
                                {
                                    CurrentDropsLen++;

                                    // Counted only when the run reaches exactly N1_points, so one
                                    // long run counts once.
                                    if (CurrentDropsLen == N1_points)
                                    {
                                        NOD4_Tot_Events += 1;
                                        bNOD4Flag = true;
                                    }
                                }
                                else // Currrent drop is less then NOD4
                                {
                                    if (bNOD4Flag)
                                    {
                                        totalNOD4_len += CurrentDropsLen;
                                    }

                                    bNOD4Flag = false;
                                    CurrentDropsLen = 0;
                                }
                            }
                        }

                        // Calculate NOD_85%
                        if (curr_spo2value < 90)
                        {
                            CurrentNOD85_Len++;
                            if (curr_spo2value <= 85)
                            {
                                ValsLess85Count++;
                            }

                            // The value at or under 85 may come anywhere in the run; the event is
                            // counted on the first point where both conditions hold, and the run's
                            // full length still goes into the total.
                            if (CurrentNOD85_Len >= N1_points && ValsLess85Count > 0 && !bNOD85Flag)
                            {
                                NOD85_Tot_Events += 1;
                                bNOD85Flag = true;
                            }
                        }
                        else // Current NOD85 drop is less then 90 and we have to break event
                        {
                            if (bNOD85Flag)
                            {
                                totalNOD85_len += CurrentNOD85_Len;
                            }

                            bNOD85Flag = false;
                            CurrentNOD85_Len = 0;
                            ValsLess85Count = 0;
                        }

                        // Calculate NOD_89%
                        if (curr_spo2value < 89)
                        {
                            CurrentNOD89_Len++;
                            if (CurrentNOD89_Len >= N1_points && !bNOD89Flag)
                            {
                                NOD89_Tot_Events += 1;
                                bNOD89Flag = true;
                            }
                        }
                        else // Current NOD89 drop is less then 89 and we have to break event
                        {
                            if (bNOD89Flag)
                            {
                                totalNOD89_len += CurrentNOD89_Len;
                            }

                            bNOD89Flag = false;
                            CurrentNOD89_Len = 0;
                        }
                    }
                }

                // Runs still open at the end of the buffer are closed here so their lengths are
                // included.
                if (bNOD4Flag) // If the last desaturation is still not over
                {
                    totalNOD4_len += CurrentDropsLen;
                }

                if (bNOD85Flag)
                {
                    totalNOD85_len += CurrentNOD85_Len;
                }

                if (bNOD89Flag)
                {
                    totalNOD89_len += CurrentNOD89_Len;
                }

                if (totalNOD4_len > 0)
                {
                    // One point is subtracted from the summed length once, not per event: two NOD4
                    // runs of 301 and 350 points at 1 s give (651 - 1) * 1 = 650 s.
                    NOD4_Duration_sec = Convert.ToInt32((totalNOD4_len - 1) * SpO2_TimeStep);
                }

                if (totalNOD85_len > 0)
                {
                    NOD85_Duration_sec = Convert.ToInt32((totalNOD85_len - 1) * SpO2_TimeStep);
                }

                if (totalNOD89_len > 0)
                {
                    NOD89_Duration_sec = Convert.ToInt32((totalNOD89_len - 1) * SpO2_TimeStep);
                }

                if (NOD4_Tot_Events > 0)
                {
                    // The denominator is the buffer length plus one minus the zero points: 651 run
                    // points in 10000 points with 200 zeros give 651 / 9801 * 100, about 6.64
                    // percent.
                    NOD4_PercTime = totalNOD4_len / (OxiPointsBuffer.Length + 1 - counter) * 100;
                }
                else
                {
                    NOD4_PercTime = 0;
                }

                if (NOD85_Tot_Events > 0)
                {
                    NOD85_PercTime = totalNOD85_len / (OxiPointsBuffer.Length + 1 - counter) * 100;
                }
                else
                {
                    NOD85_PercTime = 0;
                }

                if (NOD89_Tot_Events > 0)
                {
                    NOD89_PercTime = totalNOD89_len / (OxiPointsBuffer.Length + 1 - counter) * 100;
                }
                else
                {
                    NOD89_PercTime = 0;
                }

                return 0;
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged.
                throw;
            }
        }
    }
}

/*
 * Detects oxygen desaturation events in a sampled SpO2 curve and derives sleep oximetry indices
 * from them. SleepOximetryAnalisys copies a trial's points into parallel byte arrays and runs
 * DesaturationAnalisys. For each candidate drop, that method finds a preceding peak, the lowest
 * point, the start of recovery and the recovered peak, appends a 19-byte record per event and
 * marks the event span. CalculateDesParameters then reduces the records to counts, averages and
 * per-hour indices. Get_NOD separately measures long stretches below a baseline and under 90 and
 * 89. Results sit in public properties and working state in shared fields such as CurrMDpos, so
 * each call on an instance overwrites the previous results.
 */
using BradeRio;
using System;
using System.Collections.Generic;

namespace BelvaDex
{
    /// <summary>
    /// Holds thresholds as private properties set in the constructor, working state as fields, and
    /// results as public properties.
    /// </summary>
    public class SleepOximetry
    {
        #region Declarations

        /// <summary>
        /// Byte offsets of each field within a desaturation record, counted from 1, so that a
        /// record's base index (its first byte's list index minus one) plus an offset addresses
        /// that byte; they are filled by Get_DesFile_Offset and are zero before that call.
        /// </summary>
        int Offset_ID_b1;
        int Offset_ID_b2;
        int Offset_DESlen_b1;
        int Offset_MAX1val_b1;
        int Offset_MDval_b1;
        int Offset_MINval_b1;
        int Offset_FI1val_b1;
        int Offset_MAX2val_b1;
        int Offset_MAX1pos_b1;
        int Offset_MAX1pos_b2;
        int Offset_MDpos_b1;
        int Offset_MDpos_b2;
        int Offset_MINpos_b1;
        int Offset_MINpos_b2;
        int Offset_FI1pos_b1;
        int Offset_FI1pos_b2;
        int Offset_MAX2pos_b1;
        int Offset_MAX2pos_b2;
        int Offset_DROPval_b1;
        int Record_Offset;

        /// <summary>
        /// Scratch window lengths in points, rewritten by Get_DesMIN and Get_DesMAX2 on every call.
        /// </summary>
        int MIN_StopWOffset;
        int MAX2_StopWOffset;
        /// <summary>
        /// Index of the current maximum-drop point; DesaturationAnalisys sets it before calling
        /// Get_DesMIN, which reads it as its starting minimum.
        /// </summary>
        int CurrMDpos;

        /// <summary>
        /// Events counted by body position at their first peak; reset by initParameters and turned
        /// into per-hour indices in CalculateDesParameters.
        /// </summary>
        int NumOfSupine;
        int NumOfNonSupine;

        /// <summary>
        /// Desaturation results written by CalculateDesParameters; they are zeroed at the start of
        /// each DesaturationAnalisys call and stay zero when no event is found.
        /// </summary>
        public double PAR_AVG_DES_LEN { get; set; }

        public double PAR_MAX_DES_LEN { get; set; }

        public int PAR_NUM_DESAT { get; set; }

        public double PAR_ODI { get; set; }

        public double PAR_AVG_DROPS { get; set; }

        public byte PAR_MIN_SATUR { get; set; }

        public double PAR_AVG_MIN { get; set; }

        public byte PAR_MAX_DROP { get; set; }

        public double PAR_ODI_SUPINE { get; set; }

        public double PAR_ODI_NON_SUPINE { get; set; }

        /// <summary>
        /// Results of Get_NOD for the three criteria: event count, duration in seconds and percent
        /// of readable time.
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

        /// <summary>
        /// Thresholds for the desaturation search. Those compared with index spans are in seconds
        /// and are divided by the sample step before use, while MD_rate and FI_rate are differences
        /// in saturation points.
        /// </summary>
        private int TR_MD_min { get; set; }
        private int TR_MD_max { get; set; }
        private int DT_Total { get; set; }
        private byte FI_rate { get; set; }
        private byte MD_rate { get; set; }
        private byte TR_FI_min { get; set; }
        private byte TR_FI_max { get; set; }
        private byte TR_FI { get; set; }
        private byte TR_MAX1 { get; set; }
        private byte TR_MAX2_max { get; set; }
        private byte TR_MAX2_min { get; set; }
        private byte TR_MAX2 { get; set; }
        private int TR_MIN { get; set; }
        private int DES_RESEARCH_TIMEOUT { get; set; }
        private int SpO2_ValidPoints { get; set; }
        private int DeltaIndexInterval { get; set; }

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
        /// Drop below the baseline average, in saturation points, that Get_NOD counts toward a NOD4
        /// run.
        /// </summary>
        private int PERC_DROP { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Every threshold is zero on a newly built instance, so each check below assigns its
        /// default. With a 1-second step, the drop search looks 4 to 40 points ahead for a 4-point
        /// fall.
        /// </summary>
        public SleepOximetry()
        {
            if (DES_RESEARCH_TIMEOUT == 0)
                DES_RESEARCH_TIMEOUT = 150;
            if (FI_rate == 0)
                FI_rate = 2;
            if (MD_rate == 0)
                MD_rate = 4;
            if (TR_FI == 0)
                TR_FI = 16;
            if (TR_MAX1 == 0)
                TR_MAX1 = 32;
            if (TR_MAX2 == 0)
                TR_MAX2 = 24;
            if (TR_MD_max == 0)
                TR_MD_max = 40;
            if (TR_MD_min == 0)
                TR_MD_min = 4;
            if (TR_MIN == 0)
                TR_MIN = 32;
            if (DeltaIndexInterval == 0)
                DeltaIndexInterval = 12;
            if (HR_DES_RESEARCH_TIMEOUT == 0)
                HR_DES_RESEARCH_TIMEOUT = 150;
            if (HR_FI_rate == 0)
                HR_FI_rate = 8;
            if (HR_MD_rate == 0)
                HR_MD_rate = 10;
            if (HR_TR_FI == 0)
                HR_TR_FI = 12;
            if (HR_TR_MIN1 == 0)
                HR_TR_MIN1 = 12;
            if (HR_TR_MIN2 == 0)
                HR_TR_MIN2 = 12;
            if (HR_TR_MD_max == 0)
                HR_TR_MD_max = 40;
            if (HR_TR_MD_min == 0)
                HR_TR_MD_min = 8;
            if (HR_TR_MIN == 0)
                HR_TR_MIN = 32;
            if (PERC_DROP == 0)
                PERC_DROP = 4;
        }

        /// <summary>
        /// Reads SpO2, position and artefact flags point by point into parallel arrays, runs both
        /// analyses and returns a new trial holding only the computed parameters. The input trial
        /// is also changed: each of its points receives the 0 or 1 event mark from the desaturation
        /// buffer.
        /// </summary>
        public TrialOxi SleepOximetryAnalisys(TrialOxi oximetryTrial)
        {
            #region Read Points From Trial
            // Arrays are sized from the point count, so an empty trial gives empty buffers, no
            // event, and -1 from DesaturationAnalisys.
            byte[] SpO2_buffer = new byte[oximetryTrial.CurvePoints.Count];
            byte[] Artefacts_buffer = new byte[SpO2_buffer.Length];
            byte[] PositionsBuffer = new byte[SpO2_buffer.Length];
            byte SpO2_TimeStep = oximetryTrial.TimeStep_sec;
            // Allocated here at full length, so DesaturationAnalisys only writes ones into it and
            // does not need to resize it.
            byte[] DesaturationBuffer = new byte[SpO2_buffer.Length];
            int i = 0;
            foreach (CurvePointOxi point in oximetryTrial.CurvePoints)
            {
                SpO2_buffer[i] = point.SpO2;
                PositionsBuffer[i] = (byte)point.Position;
                Artefacts_buffer[i] = point.ArtefactPoint;
                i++;
            }
            #endregion

            #region Run Desaturation Analisys
            int ret = DesaturationAnalisys(SpO2_buffer, Artefacts_buffer, PositionsBuffer, SpO2_TimeStep, ref DesaturationBuffer);
            #endregion

            #region Set Desaturation Parameters
            TrialOxi oximetryTrialRet = new TrialOxi();
            // When no event is found, the core seven parameters are reported as zero, and the
            // supine, non-supine and average-minimum parameters are not added at all.
            if (ret < 0)
            {
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_ODI, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDESATLEN, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDROPS, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDESATLEN, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDROP, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_MINSATUR, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NUMDESAT, (double)0));

            }
            else
            {
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_ODI, PAR_ODI));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDESATLEN, PAR_AVG_DES_LEN));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_AVGDROPS, PAR_AVG_DROPS));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDESATLEN, PAR_MAX_DES_LEN));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_MAXDROP, (double)PAR_MAX_DROP));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_MINSATUR, (double)PAR_MIN_SATUR));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NUMDESAT, (double)PAR_NUM_DESAT));

                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_SUPINE_ODI, PAR_ODI_SUPINE));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NON_SUPINE_ODI, PAR_ODI_NON_SUPINE));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_DESAT_AVG, PAR_AVG_MIN));
            }

            // The NOD search uses a 300-second minimum run length and a 180-second baseline
            // window; Get_NOD converts both to points.
            if (Get_NOD(SpO2_buffer, SpO2_TimeStep, 300, 180) < 0)
            {
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4DURATION, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4EVENTS, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85DURATION, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85EVENTS, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89DURATION, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89EVENTS, (double)0));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME, (double)0));
            }
            else
            {
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4DURATION, (double)NOD4_Duration_sec));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4EVENTS, (double)NOD4_Tot_Events));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME, NOD4_PercTime));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85DURATION, (double)NOD85_Duration_sec));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85EVENTS, (double)NOD85_Tot_Events));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME, NOD85_PercTime));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89DURATION, (double)NOD89_Duration_sec));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89EVENTS, (double)NOD89_Tot_Events));
                oximetryTrialRet.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME, NOD89_PercTime));
            }
            #endregion

            // Write Desaturation Points
            i = 0;
            // Walks the same collection in the same order as the read loop, so index i matches the
            // buffer position each value came from.
            foreach (CurvePointOxi point in oximetryTrial.CurvePoints)
            {
                point.DesaturationPoint = DesaturationBuffer[i];
                i++;
            }

            return oximetryTrialRet;
        }

        /// <summary>
        /// Scans the curve for desaturations and returns 0 after filling the PAR_ results, or -1
        /// when none is found. For each usable start point, the value there becomes the reference.
        /// The first later point in the drop window that is at least MD_rate lower starts a search
        /// for the peak before it (MAX1), the recovery start (FI), the lowest point between them
        /// (MIN) and the recovered peak (MAX2). A helper result below zero is the negated index of
        /// a zero reading, and the scan resumes there.
        /// </summary>
        public int DesaturationAnalisys(byte[] OxiPointsBuffer
                                        , byte[] ArtefactsBuffer
                                        , byte[] PositionsBuffer
                                        , byte SpO2_TimeStep
                                        , ref byte[] DesaturationBuffer)
        {
            int CurrMINpos
            , CurrMAX1pos
            , CurrMAX2pos
            , CurrMDval
            , CurrREFval
            ;
            // OxiBuffCount is the zero-based id of the last recorded event, so -1 means none;
            // prevMax2pos keeps the end of the previous event as a lower bound for the next peak
            // search.
            int OxiBuffCount = -1, FIpos, endSeek, prevMax2pos = 0;
            byte CurrIndexVal
            , L_TR_MD_min
            , L_TR_MD_max
            ;
            double tmpMDmin,
                tmpMDmax;

            #region Tests e azzeramento parametri
            // Resets results and position counters so values from an earlier call do not carry
            // over; NOD results are reset separately by Get_NOD.
            initParameters();
            #endregion

            #region Inizializzazione
            // Both operands are integers, so the division truncates before the conversion to
            // double; with a 2-second step, the window is 2 to 20 points. A zero step throws
            // DivideByZeroException here.
            tmpMDmin = this.TR_MD_min / SpO2_TimeStep;
            tmpMDmax = this.TR_MD_max / SpO2_TimeStep;
            tmpMDmin = Math.Truncate(tmpMDmin);
            tmpMDmax = Math.Truncate(tmpMDmax);
            // Convert.ToByte throws OverflowException if a window exceeds 255 points; the default
            // thresholds stay below that for any step.
            L_TR_MD_min = Convert.ToByte(tmpMDmin);
            L_TR_MD_max = Convert.ToByte(tmpMDmax);
            List<byte> desaturationRecords = new();
            // Two placeholder bytes reserve the big-endian event count header, which is written
            // once the scan ends.
            byte[] tmpArray = new byte[2];
            desaturationRecords.AddRange(tmpArray);
            // Must run before CalculateDesParameters, which addresses record bytes through these
            // offsets.
            Get_DesFile_Offset();
            #endregion

            #region Valutazione Desaturazioni
            int ii;
            for (int i = 0; i < OxiPointsBuffer.Length; i++)
            {
                // Artefact-flagged points and zero (no signal) readings are never used as the
                // reference value.
                if (ArtefactsBuffer[i] == 0 && OxiPointsBuffer[i] > 0)
                {
                    CurrIndexVal = OxiPointsBuffer[i];
                    // Stops the whole scan once a full drop window no longer fits before the end
                    // of the buffer. For example, with 1000 points and a 40-point window, the last
                    // reference index tried is 959.
                    if ((i + L_TR_MD_max) > (OxiPointsBuffer.Length - 1))
                    {
                        break;
                    }
                    // A zero reading before the drop window opens moves i onto that zero, and the
                    // loop's increment resumes just after it. With a step of 4 seconds or more,
                    // this range is empty and nothing is skipped.
                    int iTmp = SearchZero(OxiPointsBuffer, (i + 1), (i + L_TR_MD_min - 1));
                    if (iTmp > -1)
                    {
                        i = iTmp;
                    }
                    else
                    {
                        //Prendo il max all'interno della seguente finestra...
                        for (ii = i + L_TR_MD_min; ii <= i + L_TR_MD_max; ii++)
                        {
                            // The window ends at the first gap or artefact, and the outer scan
                            // then continues from i + 1.
                            if (OxiPointsBuffer[ii] == 0 || ArtefactsBuffer[ii] == 1)
                            {
                                break;
                            }
                            // Drop from the reference: a reference of 96 and a reading of 92 gives
                            // 4, which meets the default MD_rate and starts an event search at
                            // that point. Only the first qualifying point in the window is used.
                            CurrMDval = CurrIndexVal - OxiPointsBuffer[ii];
                            if (CurrMDval >= MD_rate)
                            {
                                CurrMDpos = ii;
                                CurrREFval = CurrMDval;

                                bool bPendenzaNonTrovata = false;
                                // MAX1 is the highest reading from the drop point back to TR_MAX1
                                // seconds earlier, but not before the previous event's MAX2.
                                CurrMAX1pos = Get_DesMAX1(OxiPointsBuffer, CurrMDpos, prevMax2pos, ref bPendenzaNonTrovata, SpO2_TimeStep);
                                if (CurrMAX1pos < 0)
                                {
                                    i = System.Math.Abs(CurrMAX1pos);
                                    break;
                                }

                                // Zero is a valid index here; it ends the window only when the
                                // helper found no positive reading.
                                if (CurrMAX1pos == 0)
                                {
                                    if (bPendenzaNonTrovata)
                                        break;
                                }

                                // Integer division again: 150 seconds at a 4-second step gives 37
                                // points.
                                double tmpDES_RESEARCH_TIMEOUT = DES_RESEARCH_TIMEOUT / SpO2_TimeStep;
                                tmpDES_RESEARCH_TIMEOUT = Math.Truncate(tmpDES_RESEARCH_TIMEOUT);

                                // All later searches for this event stop at this index, which is
                                // clamped to the last point of the buffer.
                                int currResearchTimeoutIndex = CurrMAX1pos + Convert.ToInt16(tmpDES_RESEARCH_TIMEOUT);
                                if (currResearchTimeoutIndex >= OxiPointsBuffer.Length)
                                {
                                    currResearchTimeoutIndex = OxiPointsBuffer.Length - 1;
                                }

                                // Type 1 looks for a rise of FI_rate above a reading at or after
                                // the drop point, marking where recovery begins.
                                FIpos = Get_FlowInversion(1, OxiPointsBuffer, CurrMDpos, currResearchTimeoutIndex, SpO2_TimeStep);
                                if (FIpos < 0)
                                {
                                    i = System.Math.Abs(FIpos);
                                    break;
                                }

                                // A zero result means no rise was found before the timeout, so
                                // this window is abandoned without recording an event.
                                if (FIpos == 0)
                                    break;

                                // MIN is searched only from the drop point up to the point before
                                // FI, and no further than TR_MIN seconds.
                                CurrMINpos = Get_DesMIN(OxiPointsBuffer, CurrMDpos, FIpos, currResearchTimeoutIndex, SpO2_TimeStep);
                                if (CurrMINpos < 0)
                                {
                                    i = System.Math.Abs(CurrMINpos);
                                    break;
                                }

                                // Type -1 looks for the next fall of FI_rate after FI. Its result
                                // bounds the MAX2 search, and Get_DesMAX2 treats a zero or
                                // negative result as no bound.
                                endSeek = Get_FlowInversion(-1, OxiPointsBuffer, FIpos, currResearchTimeoutIndex, SpO2_TimeStep);

                                CurrMAX2pos = Get_DesMAX2(OxiPointsBuffer, FIpos, endSeek, currResearchTimeoutIndex, SpO2_TimeStep);
                                // Kept so the next event's MAX1 search cannot reach back before
                                // this event's end.
                                prevMax2pos = CurrMAX2pos;
                                if (CurrMAX2pos < 0)
                                {
                                    i = System.Math.Abs(CurrMAX2pos);
                                    break;
                                }

                                #region Se siamo arrivati fin qui, ho una desaturazione

                                OxiBuffCount++;

                                // Callers passing null get a new zero-filled array the size of the
                                // curve, because Array.Resize creates one when the reference is
                                // null.
                                if (DesaturationBuffer == null)
                                {
                                    Array.Resize(ref DesaturationBuffer, OxiPointsBuffer.Length);
                                }

                                // Marks every point from MAX1 to MAX2 inclusive. Consecutive
                                // events can share a boundary point, because the next MAX1 may sit
                                // at this MAX2.
                                for (int a = CurrMAX1pos; a <= CurrMAX2pos; a++)
                                {
                                    DesaturationBuffer[a] = 1;
                                }

                                // Position is read at MAX1 only; if the position array is shorter
                                // than the curve, later events are not counted by position.
                                if (PositionsBuffer != null)
                                {
                                    if (CurrMAX1pos < PositionsBuffer.Length)
                                    {
                                        if (PositionsBuffer[CurrMAX1pos] == (byte)PositionCode.Back)
                                            NumOfSupine++;
                                        else
                                            NumOfNonSupine++;
                                    }
                                }
                                // One 19-byte record: 16-bit event id, duration in seconds, the
                                // SpO2 values at MAX1, MD, MIN, FI and MAX2, their five indices as
                                // big-endian 16-bit pairs, and the drop at MD. Convert.ToByte
                                // throws OverflowException if an event spans more than 255 seconds
                                // or the id reaches 65536.
                                byte[] tmpTriggerValues = new byte[]{
                                        Convert.ToByte((OxiBuffCount) >> 8), Convert.ToByte((OxiBuffCount) & 0xFF),
                                        Convert.ToByte((CurrMAX2pos-CurrMAX1pos) * SpO2_TimeStep),
                                        OxiPointsBuffer[CurrMAX1pos], OxiPointsBuffer[CurrMDpos], OxiPointsBuffer[CurrMINpos], OxiPointsBuffer[FIpos], OxiPointsBuffer[CurrMAX2pos],
                                        Convert.ToByte((CurrMAX1pos >> 8) & 0xFF), Convert.ToByte(CurrMAX1pos & 0xFF), Convert.ToByte((CurrMDpos >> 8) & 0xFF), Convert.ToByte(CurrMDpos & 0xFF), Convert.ToByte((CurrMINpos >> 8) & 0xFF), Convert.ToByte(CurrMINpos & 0xFF), Convert.ToByte((FIpos >> 8) & 0xFF), Convert.ToByte(FIpos & 0xFF), Convert.ToByte((CurrMAX2pos >> 8) & 0xFF), Convert.ToByte(CurrMAX2pos & 0xFF),
                                        Convert.ToByte(CurrREFval)
                                };
                                desaturationRecords.AddRange(tmpTriggerValues);
                                #endregion

                                // The loop's increment brings i back to MAX2, so the recovered
                                // peak becomes the next reference point.
                                i = CurrMAX2pos - 1;
                                break;
                            }
                        }
                    }
                }
            }
            #endregion

            #region Calcolo Parametri
            // With no event, the PAR_ results keep the zeros set by initParameters.
            if (OxiBuffCount == -1)
            {
                // Mini buffer = no triggers
                return -1;
            }

            // The header holds the event count, which is one more than the last zero-based id.
            desaturationRecords[0] = Convert.ToByte((OxiBuffCount + 1) >> 8);
            desaturationRecords[1] = Convert.ToByte((OxiBuffCount + 1) & 0xFF);
            // Valid points are nonzero readings; artefact flags do not reduce this count.
            SpO2_ValidPoints = GetValidPoints(OxiPointsBuffer);
            int SpO2_SupinePoints = 0;

            // Supine points are counted over the whole position array, whether or not the SpO2
            // reading at that index is valid.
            if (PositionsBuffer != null)
            {
                for (int x = 0; x < PositionsBuffer.Length; x++)
                {
                    if (PositionsBuffer[x] == (byte)PositionCode.Back)
                    {
                        SpO2_SupinePoints++;
                    }
                }
            }

            CalculateDesParameters(desaturationRecords, SpO2_TimeStep, SpO2_SupinePoints);
            #endregion
            return 0;
        }

        /// <summary>
        /// Runs the full analysis with the artefact buffer passed both as artefacts and in the
        /// position slot.
        /// </summary>
        public int DesaturationAnalisys(byte[] OxiPointsBuffer, byte[] ArtefactsBuffer, byte SpO2_TimeStep, ref byte[] DesaturationBuffer)
        {
            return this.DesaturationAnalisys(OxiPointsBuffer, ArtefactsBuffer, ArtefactsBuffer, SpO2_TimeStep, ref DesaturationBuffer);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Does not touch NOD results, which Get_NOD resets itself.
        /// </summary>
        private void initParameters()
        {
            PAR_NUM_DESAT = 0;
            PAR_AVG_DES_LEN = 0;
            PAR_MAX_DES_LEN = 0;
            PAR_ODI = 0;
            PAR_MIN_SATUR = 0;
            PAR_AVG_DROPS = 0;
            PAR_MAX_DROP = 0;
            PAR_AVG_MIN = 0;
            PAR_ODI_SUPINE = 0;
            PAR_ODI_NON_SUPINE = 0;
            NumOfSupine = 0;
            NumOfNonSupine = 0;
        }
        
        /// <summary>
        /// Returns the first index from start to end inclusive that holds zero, or -1 if there is
        /// none, including when end is below start. Both bounds must lie inside the buffer.
        /// </summary>
        private int SearchZero(byte[] MainBuffer, int pStartIndex, int pEndIndex)
        {
            int zero_ret_val = -1;
            for (int i = pStartIndex; i <= pEndIndex; i++)
            {
                if (MainBuffer[i] == 0)
                {
                    zero_ret_val = i;
                    break;
                }
            }
            return zero_ret_val;
        }

        /// <summary>
        /// Same contract as SearchZero, but matches the value 1, which is the artefact flag value.
        /// </summary>
        private int SearchArtefact(byte[] MainBuffer, int pStartIndex, int pEndIndex)
        {
            int art_ret_val = -1;
            for (int i = pStartIndex; i <= pEndIndex; i++)
            {
                if (MainBuffer[i] == 1)
                {
                    art_ret_val = i;
                    break;
                }

            }
            return art_ret_val;
        }

        /// <summary>
        /// Scans backward from the drop point and replaces the best reading only when a value is
        /// strictly greater, so among equal peaks the one nearest the drop wins. Example at a
        /// 1-second step: with the drop at 200 and the previous MAX2 at 180, the scan covers 200
        /// down to 180 rather than down to 168. Returns -1 with bNotFound set only when every
        /// reading in range is zero.
        /// </summary>
        private int Get_DesMAX1(byte[] pBuffer, int pMDindex, int prevMax2pos, ref bool bNotFound, byte SpO2_TimeStep)
        {
            byte CurrMAX1val = 0;
            // TR_MAX1 / SpO2_TimeStep is integer division, so Truncate does not change it; 32
            // seconds at a 3-second step gives 10 points.
            byte L_TR_MAX1 = Convert.ToByte(Math.Truncate((double)(TR_MAX1 / SpO2_TimeStep)));
            int startIndx = pMDindex - L_TR_MAX1;
            int CurrMAX1pos = -1;

            if (startIndx < prevMax2pos)
                startIndx = prevMax2pos;
            if (startIndx < 0)
                startIndx = 0;

            for (int i = pMDindex; i >= startIndx; i--)
            {
                if (pBuffer[i] > CurrMAX1val)
                {
                    CurrMAX1val = pBuffer[i];
                    CurrMAX1pos = i;
                }
            }

            if (CurrMAX1val == 0)
                bNotFound = true;
            else
                bNotFound = false;

            return CurrMAX1pos;
        }

        /// <summary>
        /// Looks for a change of at least FI_rate relative to a reference point: a rise for type 1,
        /// a fall for type -1. Each reference point from the start onward is compared with itself
        /// and the next windowPoints readings before the reference advances by one. Returns the
        /// index found, the negated index of the first zero reading met, or 0 once a window would
        /// pass the timeout index.
        /// </summary>
        private int Get_FlowInversion(int pInversionType, byte[] pBuffer, int pStartIndex, int pCurrResearchTimeoutIndex, byte SpO2_TimeStep)
        {
            int currResearchTimeoutIndex = pCurrResearchTimeoutIndex;
            int windowPoints = 0;
            int return_value = pStartIndex;
            int scBuff = pStartIndex;
            int refVal = 0;
            int i = 0;

            // TR_FI / SpO2_TimeStep truncates as integer division before rounding, so 16 seconds
            // at a 3-second step gives 5 points.
            windowPoints = Convert.ToInt16(Math.Round(Convert.ToDouble(TR_FI / SpO2_TimeStep), 1));

            for (int FItmp = pStartIndex; FItmp <= currResearchTimeoutIndex; FItmp++)
            {
                if (scBuff > pStartIndex)
                {
                    break;
                }
                refVal = (int)pBuffer[FItmp];
                if (refVal == 0)
                {
                    return (-FItmp);
                }

                if (FItmp + windowPoints > currResearchTimeoutIndex)
                {
                    return (0);
                }

                // Example for type 1 with FI_rate 2: readings 92, 90, 89, 91, 94 from the
                // reference give a result at the 94, because the inner loop compares each reading
                // with 92 before the reference moves.
                for (i = FItmp; i <= FItmp + windowPoints; i++)
                {
                    if (pBuffer[i] == 0)
                    {
                        return (-i);
                    }

                    if (pInversionType == -1)
                    {
                        if (refVal - (int)pBuffer[i] >= FI_rate)
                        {
                            return (i);
                        }
                    }
                    else if (pInversionType == 1)
                    {
                        if ((int)(pBuffer[i] - refVal) >= FI_rate)
                        {
                            return (i);
                        }
                    }
                }
            }

            // Reached only if the loop finishes without returning, such as when the start lies
            // beyond the timeout index.
            return return_value;
        }

        /// <summary>
        /// Returns the index of the lowest reading from the drop point up to TR_MIN seconds later
        /// or up to the point before FI, whichever is nearer. Only strictly smaller values replace
        /// the current minimum, so the earliest equal minimum is kept. A zero reading returns its
        /// negated index, and a window end past the timeout returns 0. Example at 1 second: a drop
        /// at 100 and FI at 110 give a scan of 100 to 109.
        /// </summary>
        private int Get_DesMIN(byte[] pBuffer, int pMDindex, int pStartIndex, int pCurrResearchTimeoutIndex, byte SpO2_TimeStep)
        {
            byte currMINval = 0;
            int currMINpos = 0;
            int i = 0;

            MIN_StopWOffset = TR_MIN / SpO2_TimeStep;
            if (pStartIndex < (pMDindex + MIN_StopWOffset))
                MIN_StopWOffset = pStartIndex - pMDindex - 1;

            if (pMDindex + MIN_StopWOffset > pCurrResearchTimeoutIndex)
                return 0;

            // Starts from the CurrMDpos field, which the caller sets equal to pMDindex.
            currMINval = pBuffer[CurrMDpos];
            currMINpos = CurrMDpos;

            for (i = pMDindex; i <= pMDindex + MIN_StopWOffset; i++)
            {
                if (pBuffer[i] == 0)
                {
                    return (-i);
                }

                if (pBuffer[i] < currMINval)
                {
                    currMINval = pBuffer[i];
                    currMINpos = i;
                }
            }
            return currMINpos;
        }

        /// <summary>
        /// Returns the index of the highest reading from FI onward; only strictly greater values
        /// win, so the earliest equal peak is kept. The window is TR_MAX2 seconds, shortened to end
        /// just before the next fall when that fall is nearer, and never extends past the timeout
        /// index. A zero reading ends the scan early.
        /// </summary>
        private int Get_DesMAX2(byte[] pBuffer, int pFI_1pos, int pFI_2pos, int pCurrResearchTimeoutIndex, byte SpO2_TimeStep)
        {
            byte currMAX2val, max2Val;
            int max2Pos;
            max2Val = pBuffer[pFI_1pos];
            max2Pos = pFI_1pos;

            MAX2_StopWOffset = TR_MAX2 / SpO2_TimeStep;
            if (pFI_2pos > 0 && pFI_2pos < (pFI_1pos + MAX2_StopWOffset))
                MAX2_StopWOffset = pFI_2pos - pFI_1pos - 1;

            if (pFI_1pos + MAX2_StopWOffset > pCurrResearchTimeoutIndex)
                MAX2_StopWOffset = pCurrResearchTimeoutIndex - pFI_1pos;

            for (int i = pFI_1pos; i <= pFI_1pos + MAX2_StopWOffset; i++)
            {
                // Past the last index, the last point of the buffer is returned as MAX2.
                if (i > (pBuffer.Length - 1))
                {
                    max2Val = pBuffer[(pBuffer.Length - 1)];
                    max2Pos = pBuffer.Length - 1;
                    break;
                }

                currMAX2val = pBuffer[i];
                if (currMAX2val == 0)
                {
                    break;
                }

                if (currMAX2val > max2Val)
                {
                    max2Val = currMAX2val;
                    max2Pos = i;
                }
            }

            return max2Pos;
        }

        /// <summary>
        /// Lays out consecutive offsets 1 to 19 in record order, matching the byte order built in
        /// DesaturationAnalisys. Record_Offset and Offset_DROPval_b1 both end at 19, the record
        /// length, which CalculateDesParameters uses as its stride.
        /// </summary>
        private void Get_DesFile_Offset()
        {
            Offset_ID_b1 = 1;
            Offset_ID_b2 = Offset_ID_b1 + 1;
            Offset_DESlen_b1 = Offset_ID_b2 + 1;
            Offset_MAX1val_b1 = Offset_DESlen_b1 + 1;
            Offset_MDval_b1 = Offset_MAX1val_b1 + 1;
            Offset_MINval_b1 = Offset_MDval_b1 + 1;
            Offset_FI1val_b1 = Offset_MINval_b1 + 1;
            Offset_MAX2val_b1 = Offset_FI1val_b1 + 1;
            Offset_MAX1pos_b1 = Offset_MAX2val_b1 + 1;
            Offset_MAX1pos_b2 = Offset_MAX1pos_b1 + 1;
            Offset_MDpos_b1 = Offset_MAX1pos_b2 + 1;
            Offset_MDpos_b2 = Offset_MDpos_b1 + 1;
            Offset_MINpos_b1 = Offset_MDpos_b2 + 1;
            Offset_MINpos_b2 = Offset_MINpos_b1 + 1;
            Offset_FI1pos_b1 = Offset_MINpos_b2 + 1;
            Offset_FI1pos_b2 = Offset_FI1pos_b1 + 1;
            Offset_MAX2pos_b1 = Offset_FI1pos_b2 + 1;
            Offset_MAX2pos_b2 = Offset_MAX2pos_b1 + 1;
            Offset_DROPval_b1 = Offset_MAX2pos_b2 + 1;
            Record_Offset = Offset_DROPval_b1;
        }

        /// <summary>
        /// Splits pVal into big-endian bytes: for two bytes, pByteRet 1 gives the high byte and any
        /// other value the low byte; for three bytes, 1, 2 and 3 give high, middle and low.
        /// Example: 70000 as three bytes gives 1, 17 and 112. Other sizes or selectors return 0,
        /// and a part above 255 makes Convert.ToByte throw OverflowException.
        /// </summary>
        private byte GetSingleByteVal(int pVal, byte pTotBytes, byte pByteRet)
        {
            byte lblow, lbhigh_, lbhigh;

            switch (pTotBytes)
            {
                case 2: //2 byte to write
                    lbhigh_ = Convert.ToByte((pVal / 256));
                    lblow = Convert.ToByte(pVal % 256);

                    if (pByteRet == 1)
                    {
                        return lbhigh_;
                    }
                    else
                    {
                        return lblow;
                    }
                case 3: //3 byte to write
                    byte byte1, byte2, byte3;
                    byte1 = Convert.ToByte(pVal / 65536);
                    lbhigh = Convert.ToByte((pVal % 65536) / 256);
                    lblow = Convert.ToByte((pVal % 65536) % 256);
                    lbhigh_ = Convert.ToByte(((pVal - (byte1 * 65536)) - lblow) / 256);
                    switch (pByteRet)
                    {
                        case 1:
                            return byte1;
                        case 2:
                            return lbhigh_;
                        case 3:
                            return lblow;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Counts nonzero readings; the lower bound of a byte array is 0, so every element is
        /// visited.
        /// </summary>
        private int GetValidPoints(byte[] pPointsArray)
        {
            int idx = 0;
            int validPoints = 0;

            for (idx = pPointsArray.GetLowerBound(0); idx <= (pPointsArray.Length - 1); idx++)
            {
                if (pPointsArray[idx] > 0)
                    validPoints++;
            }

            return validPoints;
        }

        /// <summary>
        /// Reads the header count and each 19-byte record to derive averages, extremes and per-hour
        /// indices. Each loop base indx is one below a record's first byte, so the first record
        /// (list bytes 2 to 20) has base 1 and its length byte at 1 + 3 = 4. The guard stops at the
        /// base after the last record: with one record the list has 21 bytes, base 20 is tried, and
        /// 23 &gt; 21 ends the loop.
        /// </summary>
        private void CalculateDesParameters(List<byte> pMainArr, byte SpO2_TimeStep, int TotalSupinePoints)
        {
            int indx = 0;
            double CurrDESlen
                , DESlenSum = 0
                , MAXlen = 0
                , DROPaccum = 0
                , MINsum = 0
                ;
            int aCurr,
                MAXdrop;
            byte SATmin, CurrSegVal;

            // Default
            MAXdrop = Convert.ToInt32(pMainArr[1 + Offset_MAX1val_b1] - pMainArr[1 + Offset_MINval_b1]);
            // Maximum drop and minimum saturation are seeded from the first record, which exists
            // because the caller returns early when there are no events.
            SATmin = pMainArr[1 + Offset_MINval_b1];

            for (indx = 1; indx <= (pMainArr.Count - 1); indx += Offset_DROPval_b1)
            {

                if (indx + Offset_DESlen_b1 > pMainArr.Count)
                {
                    break;
                }

                CurrDESlen = pMainArr[indx + Offset_DESlen_b1];
                DESlenSum += CurrDESlen;
                if (CurrDESlen > MAXlen)
                {
                    MAXlen = CurrDESlen;
                }

                CurrSegVal = pMainArr[indx + Offset_MINval_b1];
                if (CurrSegVal < SATmin)
                {
                    SATmin = CurrSegVal;
                }
                MINsum += CurrSegVal;

                // The drop per event is the MAX1 value minus the MIN value, both in saturation
                // points.
                aCurr = pMainArr[indx + Offset_MAX1val_b1] - pMainArr[indx + Offset_MINval_b1];
                DROPaccum += aCurr;
                if (aCurr > MAXdrop)
                {
                    MAXdrop = aCurr;
                }
            }

            PAR_NUM_DESAT = pMainArr[0] * 256 + pMainArr[1];
            // Average length in seconds, truncated to one decimal: 95 seconds over 7 events is
            // 13.571, stored as 13.5.
            PAR_AVG_DES_LEN = DESlenSum / PAR_NUM_DESAT;
            PAR_AVG_DES_LEN *= 10;
            PAR_AVG_DES_LEN = Math.Truncate(PAR_AVG_DES_LEN);
            PAR_AVG_DES_LEN /= 10;

            PAR_MAX_DES_LEN = MAXlen;
            // ODI is events per hour of valid recording: 28800 valid 1-second points make 8 hours,
            // and 45 events give 5.625, truncated to 5.62 and then rounded to 5.6.
            PAR_ODI = SpO2_ValidPoints * SpO2_TimeStep;
            PAR_ODI /= 3600;
            PAR_ODI = PAR_NUM_DESAT / PAR_ODI;
            PAR_ODI *= 100;
            PAR_ODI = Math.Truncate(PAR_ODI);
            PAR_ODI /= 100;
            PAR_ODI = Math.Round(PAR_ODI, 1);
            PAR_MIN_SATUR = SATmin;
            PAR_AVG_MIN = MINsum / PAR_NUM_DESAT;
            PAR_AVG_DROPS = DROPaccum / PAR_NUM_DESAT;
            PAR_MAX_DROP = Convert.ToByte(MAXdrop);

            // INDEX
            if (TotalSupinePoints <= 0)
            {
                // With no supine points, all valid time counts as non-supine and the supine index
                // is zero.
                double TotalValidPointsInHours = SpO2_ValidPoints * SpO2_TimeStep / 3600d;
                PAR_ODI_SUPINE = 0;
                PAR_ODI_NON_SUPINE = NumOfNonSupine / TotalValidPointsInHours;
            }
            else
            {
                // Supine hours use supine-labelled points, and non-supine hours use the remaining
                // valid points, so the two together make up the valid recording time.
                double OximTimeHours_Supine = TotalSupinePoints * SpO2_TimeStep / 3600d;
                double OximTimeHours_NonSupine = (SpO2_ValidPoints - TotalSupinePoints) * SpO2_TimeStep / 3600d;

                PAR_ODI_SUPINE = NumOfSupine / OximTimeHours_Supine;
                PAR_ODI_NON_SUPINE = NumOfNonSupine / OximTimeHours_NonSupine;
            }

            // The supine index is rounded to two decimals before rounding to one, while the
            // non-supine index below is truncated to two decimals first, so the same raw value can
            // give slightly different results.
            PAR_ODI_SUPINE *= 100;
            PAR_ODI_SUPINE = Math.Round(PAR_ODI_SUPINE);
            PAR_ODI_SUPINE /= 100;
            PAR_ODI_SUPINE = Math.Round(PAR_ODI_SUPINE, 1);
            PAR_ODI_NON_SUPINE *= 100;
            PAR_ODI_NON_SUPINE = Math.Truncate(PAR_ODI_NON_SUPINE);
            PAR_ODI_NON_SUPINE /= 100;
            PAR_ODI_NON_SUPINE = Math.Round(PAR_ODI_NON_SUPINE, 1);
        }

        /// <summary>
        /// Initialize NOD parameters.
        /// </summary>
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
        /// Get Night Oximetry Desaturation parameters (NOD#).
        /// </summary>
        /// <param name="OxiPointsBuffer">O2 points.</param>
        /// <param name="SpO2_TimeStep">Time per point.</param>
        /// <param name="NodResearchTime_sec">Minimum time of desaturation.</param>
        /// <param name="BaselineResearchTime_sec">Baseline time.</param>
        public int Get_NOD(byte[] OxiPointsBuffer, byte SpO2_TimeStep, double NodResearchTime_sec, double BaselineResearchTime_sec)
        {
            int minNODpoints = 0
                , minSPO2points = 0
                , HighSatPoints = 0;
            double curAvg = 0;
            byte curBuff = 0;
            int MinCurrDesScore = 0
                , HighSatTot = 0
                , passCount = 0
                , cnt85 = 0
                , cnt85pts = 0
                , cnt89 = 0
                ;
            bool beginBase = false, count4 = false, count85 = false, count89 = false;
            double duration4_sec = 0, duration85_sec = 0, duration89_sec = 0;

            try
            {
                // Le 2 variabili mi servono per identificare la finestra di desaturazione
                initNodParams();
                double tmpvar = NodResearchTime_sec / SpO2_TimeStep;
                tmpvar = Math.Truncate(tmpvar);
                // At a 1-second step this is 301 points; at 4 seconds it is 76.
                minNODpoints = 1 + Convert.ToInt16(tmpvar); //the +1 is to be compliant with the detailed points numeration, start from 1

                // Prendo il parametro baseline
                tmpvar = BaselineResearchTime_sec / SpO2_TimeStep;
                tmpvar = Math.Truncate(tmpvar);
                // The baseline window is 181 points at a 1-second step.
                minSPO2points = 1 + Convert.ToInt16(tmpvar);

                //OxiPointsBuffer contiene la sequenza completa di punti SPO2
                if (OxiPointsBuffer.Length < minNODpoints)
                {
                    //se ho un buffer più corto di minNODpoints non ci sono nemmeno 
                    //punti sufficienti a identificare una desaturazione e restituisco 0.
                    return 0;
                }
                // Il parametro baseline deve essere dai primi punti...
                if (OxiPointsBuffer.Length < (minNODpoints + minSPO2points))
                {
                    // A recording too short for a baseline plus one full run skips NOD4 detection
                    // entirely, so NOD4 results stay zero while NOD85 and NOD89 are still
                    // computed.
                    beginBase = true;
                }
                // A) Identificazione desaturazioni
                for (int i = 0; i < OxiPointsBuffer.Length; i++)
                {
                    curBuff = OxiPointsBuffer[i];

                    // A zero reading ends every open run, adds any counted runs to their
                    // durations, and is tallied in passCount, which is taken out of the percentage
                    // denominators.
                    if (curBuff == 0)
                    {
                        if (count4)
                        {
                            duration4_sec += MinCurrDesScore;
                        }
                        count4 = false;
                        MinCurrDesScore = 0;

                        if (count85)
                        {
                            duration85_sec += cnt85pts;
                        }
                        count85 = false;
                        cnt85 = 0;
                        cnt85pts = 0;

                        if (count89)
                        {
                            duration89_sec += cnt89;
                        }
                        count89 = false;
                        cnt89 = 0;

                        passCount += 1;
                    }
                    else
                    {
                        if (beginBase == false)
                        {
                            // The first minSPO2points nonzero readings form the baseline as a
                            // running average rounded to a whole value; after that the baseline
                            // stays fixed and those readings are never tested for drops.
                            if (HighSatPoints < minSPO2points)
                            {
                                HighSatPoints += 1;
                                HighSatTot += curBuff;
                                curAvg = (double)HighSatTot / HighSatPoints;
                                curAvg = Math.Round(curAvg);
                            }
                            else if (curAvg - curBuff >= PERC_DROP)
                            {
                                // A run counts as an event once it reaches minNODpoints; its
                                // duration is added only when the run ends, and it covers every
                                // point of the run.
                                MinCurrDesScore += 1;
                                // uso minNODpoints per identificare una desaturazione oltre i parametri di soglia
                                if (MinCurrDesScore == minNODpoints)
                                {
                                    NOD4_Tot_Events += 1;
                                    count4 = true;
                                }
                            }
                            else
                            {
                                if (count4)
                                {
                                    duration4_sec += MinCurrDesScore;
                                }
                                count4 = false;
                                MinCurrDesScore = 0;
                            }
                        }
                        // 85%
                        if (curBuff < 90)
                        {
                            // A NOD85 run is any stretch below 90. It becomes an event once it is
                            // minNODpoints long and contains at least one reading at or below 85,
                            // and its whole length counts toward the duration.
                            cnt85pts += 1;
                            if (curBuff <= 85)
                            {
                                cnt85 += 1;
                            }
                            if (cnt85pts >= minNODpoints && cnt85 > 0 && count85 == false)
                            {
                                NOD85_Tot_Events += 1;
                                count85 = true;
                            }
                        }
                        else
                        {
                            if (count85)
                            {
                                duration85_sec += cnt85pts;
                            }
                            count85 = false;
                            cnt85pts = 0;
                            cnt85 = 0;
                        }
                        // 89%
                        if (curBuff < 89)
                        {
                            // NOD89 counts stretches below 89 that reach minNODpoints.
                            cnt89 += 1;
                            if (cnt89 >= minNODpoints && count89 == false)
                            {
                                NOD89_Tot_Events += 1;
                                count89 = true;
                            }
                        }
                        else
                        {
                            if (count89)
                            {
                                duration89_sec += cnt89;
                            }
                            count89 = false;
                            cnt89 = 0;
                        }
                    }
                }
                // End for..
                if (count4)
                {
                    // Closes runs still open at the end of the buffer.
                    duration4_sec += MinCurrDesScore;
                }
                if (count85)
                {
                    duration85_sec += cnt85pts;
                }
                if (count89)
                {
                    duration89_sec += cnt89;
                }
                if (duration4_sec > 0)
                {
                    // One point is subtracted from the summed duration once, not once per event:
                    // runs of 301 and 310 points at a 1-second step give 610 seconds.
                    NOD4_Duration_sec = Convert.ToInt32((duration4_sec-1) * SpO2_TimeStep);
                }
                if (duration85_sec > 0)
                {
                    NOD85_Duration_sec = Convert.ToInt32((duration85_sec-1) * SpO2_TimeStep);
                }
                if (duration89_sec > 0)
                {
                    NOD89_Duration_sec = Convert.ToInt32((duration89_sec-1) * SpO2_TimeStep);
                }
                if (NOD4_Tot_Events > 0)
                {
                    // Percent of readable points: 611 points in a 10000-point buffer with 200
                    // zeros gives 611 / 9801 * 100, about 6.23.
                    NOD4_PercTime = (duration4_sec / (OxiPointsBuffer.Length+1-passCount)) * 100;
                }
                else
                {
                    NOD4_PercTime = 0;
                }
                if (NOD85_Tot_Events > 0)
                {
                    NOD85_PercTime = (duration85_sec / (OxiPointsBuffer.Length+1-passCount)) * 100;
                }
                else
                {
                    NOD85_PercTime = 0;
                }
                if (NOD89_Tot_Events > 0)
                {
                    NOD89_PercTime = (duration89_sec / (OxiPointsBuffer.Length+1-passCount)) * 100;
                }
                else
                {
                    NOD89_PercTime = 0;
                }

                // Returns 0 on both return paths; exceptions reach the caller unchanged.
                return 0;
            }
            catch (Exception) { throw; }
        }
        #endregion
    }
}

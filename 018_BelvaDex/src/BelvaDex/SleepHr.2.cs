/*
 * Detects episodes in a heart-rate series where the rate rises by a set amount, peaks, falls back
 * and reaches a second low. It reports how many episodes were found and how many occur per hour of
 * valid signal. SleepHrAnalisys copies the rates out of an oximetry trial after marking points
 * inside artifact intervals, zeroes those points, and passes the buffer to VariationHrAnalisys.
 * For each episode that scan calls the helpers in a fixed order: first low (Min1), fall point,
 * peak, following rise, second low (Min2). Each step is bounded by thresholds the constructor
 * sets. A zero value is a gap that aborts or restarts the current search; results land in the
 * public Par properties, reset on each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace BelvaDex;

public class SleepHr
{
    public double ParAvgHrvLen { get; set; }

    public double ParMaxHrvLen { get; set; }

    /// <summary>
    /// Number of episodes found by the last run; reported as Pr_av_length_hr.
    /// </summary>
    public int ParNumHrv { get; set; }

    /// <summary>
    /// Episodes per hour of valid signal, rounded to one decimal; reported as Pr_av_len_hr_index.
    /// </summary>
    public double ParHrvIndex { get; set; }

    public double ParAvgHrv { get; set; }

    public byte ParMinHrv { get; set; }

    public byte ParMaxHrv { get; set; }

    /// <summary>
    /// Index of the first point whose rise above the start value reached HrRate in the current
    /// episode; both the Min1 and peak searches start here.
    /// </summary>
    private int _currHrVarpos;
    /// <summary>
    /// Size of that rise, stored as the last byte of each episode record.
    /// </summary>
    private long _currRise;

    private int TrHrMin { get; set; }

    private int TrHrMax { get; set; }

    private byte FiRate { get; set; }

    private byte HrRate { get; set; }

    private byte TrFi { get; set; }

    private byte TrMin1 { get; set; }

    private byte TrMin2 { get; set; }

    private int TrMax { get; set; }

    private int HrResearchTimeout { get; set; }

    private int DeltaIndexInterval { get; set; }

    private int HrValidPoints { get; set; }

    private int MaxStopWOffset { get; set; }

    private int Min2StopWOffset { get; set; }

    /// <summary>
    /// A new instance has every property at zero, so each default below is applied. The Tr values
    /// and HrResearchTimeout are durations in seconds that the analysis divides by the sample step
    /// to get point counts; FiRate and HrRate are minimum heart-rate differences.
    /// </summary>
    public SleepHr()
    {
        if (HrResearchTimeout == 0)
        {
            HrResearchTimeout = 150;
        }

        if (FiRate == 0)
        {
            FiRate = 8;
        }

        if (HrRate == 0)
        {
            HrRate = 10;
        }

        if (TrFi == 0)
        {
            TrFi = 12;
        }

        if (TrMin1 == 0)
        {
            TrMin1 = 12;
        }

        if (TrMin2 == 0)
        {
            TrMin2 = 12;
        }

        if (TrHrMax == 0)
        {
            TrHrMax = 40;
        }

        if (TrHrMin == 0)
        {
            TrHrMin = 8;
        }

        if (TrMax == 0)
        {
            TrMax = 32;
        }

        if (DeltaIndexInterval == 0)
        {
            DeltaIndexInterval = 12;
        }

        _currHrVarpos = 0;
    }

    /// <summary>
    /// Returns a new trial holding only the two result parameters, both 0 when no episode is found.
    /// The input trial's points are changed by the artifact marking.
    /// </summary>
    public TrialOxi SleepHrAnalisys(TrialOxi oximetryTrial)
    {
        var nPointsBuffer = new short[oximetryTrial.CurvePoints.Count];
        var artefactsBuffer = new byte[nPointsBuffer.Length];
        var timeStep = oximetryTrial.TimeStep_sec;
        var variationBuffer = new byte[nPointsBuffer.Length];
        var nDigitalBuffer = 0;
        // Marking must run before the copy loop, which reads ArtefactPoint.
        MarkArtifactsPoints(oximetryTrial);
        // Cast throws InvalidCastException if any curve point is not a CurvePointOxi.
        foreach (var point in oximetryTrial.CurvePoints.Cast<CurvePointOxi>())
        {
            nPointsBuffer[nDigitalBuffer] = point.HeartRate;
            artefactsBuffer[nDigitalBuffer] = Convert.ToByte(point.ArtefactPoint);
            nDigitalBuffer++;
        }
        var nRes = VariationHrAnalisys(nPointsBuffer, artefactsBuffer, timeStep, ref variationBuffer);
        var trialRes = new TrialOxi();
        if (nRes < 0)
        {
            trialRes.AddParameter(new ParameterOxi(ParameterCode.Pr_av_length_hr, 0));
            trialRes.AddParameter(new ParameterOxi(ParameterCode.Pr_av_len_hr_index, 0));
        }
        else
        {
            trialRes.AddParameter(new ParameterOxi(ParameterCode.Pr_av_length_hr, ParNumHrv));
            trialRes.AddParameter(new ParameterOxi(ParameterCode.Pr_av_len_hr_index, ParHrvIndex));
        }
        return trialRes;
    }

    /// <summary>
    /// Sets ArtefactPoint to 1 on every point whose timestamp lies within an artifact interval,
    /// both ends inclusive; a null Artifacts list leaves the points unchanged. Each artifact
    /// rescans the whole curve.
    /// </summary>
    void MarkArtifactsPoints(TrialOxi oximetryTrial)
    {
        var artifacts = oximetryTrial.Artifacts;
        if (artifacts == null) return;
        foreach (var artifact in artifacts)
        {
            var points = oximetryTrial.CurvePoints
                .Cast<CurvePointOxi>()
                .Where(p =>
                    p.TimeStamp >= artifact.StartTime &&
                    p.TimeStamp <= artifact.EndTime)
                .ToList();
            foreach (var point in points)
                point.ArtefactPoint = 1;
        }
    }

    /// <summary>
    /// Variation hr analisys (length calculation)
    /// </summary>
    /// <param name="hrPointsBuffer">Points array</param>
    /// <param name="hrTimeStep">Points array time step (frequency, sec)</param>
    /// <param name="variationBuffer">Variation buffer</param>
    /// <returns>Error code (-1 no data, 0 ok)</returns>
    private int VariationHrAnalisys(short[] hrPointsBuffer, byte hrTimeStep, ref byte[] variationBuffer)
    {
        int nCurr, nFi, nMax, nMin1, nCurrIndex;
        int nRes = -1;

        byte nMinTimeVarPoints, nMaxTimeVarPoints;
        var nMin2 = 0;
        bool bNotFound;
        int indexFromKnownPart;

        // Resets the results so a run that finds nothing leaves zeros instead of values from an
        // earlier call.
        InitParameters();
        double dMinHr = TrHrMin;
        double dMaxHr = TrHrMax;

        // Converts the 8 s and 40 s limits to points: with a 2 s step these become 4 and 20, so a
        // rise is looked for from 4 to 20 points after the start point.
        dMinHr = dMinHr / hrTimeStep;
        dMaxHr = dMaxHr / hrTimeStep;
        dMinHr = Math.Truncate(dMinHr);
        var dMaxHrTmp = Math.Truncate(dMaxHr);
        nMinTimeVarPoints = Convert.ToByte(dMinHr);
        nMaxTimeVarPoints = Convert.ToByte(dMaxHrTmp);
        // The first two bytes hold the episode count, filled in after the scan; each episode then
        // appends a 19-byte record.
        var calcList = new List<byte>();
        var calcArray = new byte[2];
        calcList.AddRange(calcArray);

        for (var i = 0; i < hrPointsBuffer.Length; i++)
        {
            // Zero or negative values are gaps or invalid readings and cannot start an episode.
            if (hrPointsBuffer[i] <= 0) continue;
            nCurr = hrPointsBuffer[i];

            // Stops once a full rise window no longer fits before the end, which also keeps the jj
            // index in range.
            if (i + nMaxTimeVarPoints > hrPointsBuffer.Length - 1)
                break;

            // Research next nMinTimeVarPoints
            indexFromKnownPart = SearchZero(hrPointsBuffer, i + 1, i + nMinTimeVarPoints - 1);
            // A gap inside the first window moves i to the gap, and the loop increment resumes
            // just after it.
            if (indexFromKnownPart > -1)
            {
                i = indexFromKnownPart;
            }
            else
            {
                // The rise must reach HrRate above the start value: a start of 60 needs a point of
                // at least 70 in the window. A gap ends the search for this start point.
                for (var jj = i + nMinTimeVarPoints; jj <= i + nMaxTimeVarPoints; jj++)
                {
                    if (hrPointsBuffer[jj] == 0) break;
                    nFi = hrPointsBuffer[jj] - nCurr;
                    if (nFi < HrRate) continue;

                    _currHrVarpos = jj;
                    _currRise = nFi;

                    bNotFound = false;
                    // Finds the lowest point shortly before the rise; nMin2 from the previous
                    // episode keeps this search out of that episode.
                    nMin1 = GetHrVarMin1(hrPointsBuffer, _currHrVarpos, nMin2, ref bNotFound, hrTimeStep);

                    // No lower point was found before the rise, so this start point is dropped.
                    if (nMin1 < 0)
                    {
                        break;
                    }
                    if (nMin1 == 0)
                    {
                        if (bNotFound)
                            break;
                    }

                    // With the 150 s default and a 2 s step, the rest of the episode must fall
                    // within 75 points of Min1, clamped to the last index.
                    var dHrResearchTimeout = (double)HrResearchTimeout / hrTimeStep;
                    dHrResearchTimeout = Math.Truncate(dHrResearchTimeout);
                    nCurrIndex = nMin1 + Convert.ToInt16(dHrResearchTimeout);

                    if (nCurrIndex >= hrPointsBuffer.Length)
                        nCurrIndex = hrPointsBuffer.Length - 1;

                    var nFi1 = GetFlowInversion(-1, hrPointsBuffer, _currHrVarpos, nCurrIndex, hrTimeStep);

                    // A negative result is minus a gap's index; the outer scan resumes just after
                    // that gap. Zero means no fall before the timeout.
                    if (nFi1 < 0)
                    {
                        i = Math.Abs(nFi1);
                        break;
                    }

                    if (nFi1 == 0)
                    {
                        break;
                    }

                    // The peak is searched between the rise point and just before the fall point.
                    nMax = GetHrVarMax(hrPointsBuffer, _currHrVarpos, nFi1, nCurrIndex, hrTimeStep);

                    if (nMax < 0)
                    {
                        i = Math.Abs(nMax);
                        break;
                    }

                    // The following rise only bounds the Min2 search; GetHrVarMin2 uses it only
                    // when it is positive.
                    nFi = GetFlowInversion(+1, hrPointsBuffer, nFi1, nCurrIndex, hrTimeStep);

                    nMin2 = GetHrVarMin2(hrPointsBuffer, nFi1, nFi, nCurrIndex, hrTimeStep);

                    if (nMin2 < 0)
                    {
                        i = Math.Abs(nMin2);
                        break;
                    }

                    // nRes starts at -1, so here it is the zero-based number of the episode being
                    // recorded.
                    nRes++;
                    if (variationBuffer == null)
                    {
                        Array.Resize(ref variationBuffer, hrPointsBuffer.Length);
                    }

                    // Record layout: episode number (2 bytes, high first), duration in seconds
                    // from Min1 to Min2, the rates at Min1, rise, peak, fall and Min2, those five
                    // indices as 2 bytes each, then the rise size. Convert.ToByte throws
                    // OverflowException above 255, so a duration or rise over 255 ends the run
                    // with an exception; the rate bytes are truncated by the cast instead.
                    var resultArray = new[]
                    {
                        Convert.ToByte(nRes >> 8),
                        Convert.ToByte(nRes & 255),
                        Convert.ToByte((nMin2 - nMin1) * hrTimeStep),//3
                        (byte)hrPointsBuffer[nMin1],
                        (byte)hrPointsBuffer[_currHrVarpos],
                        (byte)hrPointsBuffer[nMax],
                        (byte)hrPointsBuffer[nFi1],
                        (byte)hrPointsBuffer[nMin2],
                        Convert.ToByte(nMin1 >> 8),
                        Convert.ToByte(nMin1 & 255),
                        Convert.ToByte(_currHrVarpos >> 8),
                        Convert.ToByte(_currHrVarpos & 255),
                        Convert.ToByte(nMax >> 8),
                        Convert.ToByte(nMax & 255),
                        Convert.ToByte(nFi1 >> 8),
                        Convert.ToByte(nFi1 & 255),
                        Convert.ToByte(nMin2 >> 8),
                        Convert.ToByte(nMin2 & 255),
                        Convert.ToByte(_currRise),
                    };
                    calcList.AddRange(resultArray);

                    // The loop increment puts the next start at Min2, and Min2 also limits how far
                    // back the next Min1 search may go.
                    i = nMin2 - 1;
                    break;
                }
            }
        }

        // No episode found: the Par properties keep the zeros set by InitParameters.
        if (nRes == -1) return -1;
        // Writes the count big-endian into the header bytes, where CalculateVarParameters reads it
        // back.
        calcList[0] = Convert.ToByte((nRes + 1) >> 8);
        calcList[1] = Convert.ToByte((nRes + 1) & 255);

        // Valid points are counted on the masked buffer, so artifact points are left out of the
        // hours used for the index.
        HrValidPoints = GetValidPoints(hrPointsBuffer);
        CalculateVarParameters(calcList, hrTimeStep);
        return 0;
    }

    /// <summary>
    /// Hr variation analisys (oxi signal processing)
    /// </summary>
    /// <param name="oxiPointsBuffer">Points array</param>
    /// <param name="artefactsBuffer">Artefacts array</param>
    /// <param name="spO2TimeStep">Points array time step (frequency, sec)</param>
    /// <param name="variationBuffer">variation buffer</param>
    /// <returns>Error code (-1 no data, 0 ok)</returns>
    private int VariationHrAnalisys(short[] oxiPointsBuffer, byte[] artefactsBuffer, byte spO2TimeStep, ref byte[] variationBuffer) =>
        VariationHrAnalisys(MaskArtefacts(oxiPointsBuffer, artefactsBuffer), spO2TimeStep, ref variationBuffer);

    /// <summary>
    /// Returns a copy in which each point flagged in artefacts is zero, so the caller's array is
    /// untouched and artifacts look like gaps to the scan. artefacts must be at least as long as
    /// points.
    /// </summary>
    private short[] MaskArtefacts(short[] points, byte[] artefacts)
    {
        var res = (short[])points.Clone();
        for (var i = 0; i < res.Length; i++)
        {
            if (artefacts[i] != 0) res[i] = 0;
        }
        return res;
    }

    private void InitParameters()
    {
        ParNumHrv = 0;
        ParAvgHrvLen = 0.0;
        ParMaxHrvLen = 0.0;
        ParHrvIndex = 0.0;
        ParMinHrv = 0;
        ParAvgHrv = 0.0;
        ParMaxHrv = 0;
    }

    /// <summary>
    /// Returns the first index in the inclusive range that holds exactly zero, or -1; negative
    /// values do not count.
    /// </summary>
    private int SearchZero(short[] mainBuffer, int pStartIndex, int pEndIndex)
    {
        int nRes = -1;

        for (var i = pStartIndex; i <= pEndIndex; i++)
        {
            if (mainBuffer[i] != 0) continue;
            nRes = i;
            break;
        }

        return nRes;
    }

    /// <summary>
    /// Get hr variation min1
    /// </summary>
    /// <param name="pBuffer">Source buffer</param>
    /// <param name="pMdIndex">Start max index</param>
    /// <param name="pPrevMin2Pos">Prev Min2 position</param>
    /// <param name="bNotFound">No min</param>
    /// <param name="hrTimeStep">Time step in sec</param>
    /// <returns>Min value index</returns>
    private int GetHrVarMin1(short[] pBuffer, int pMdIndex, int pPrevMin2Pos, ref bool bNotFound, byte hrTimeStep)
    {
        // Walks back from the rise point over TrMin1/step points (6 at a 2 s step), never before
        // the previous Min2 or index 0, keeping the lowest positive value below the rise value.
        // Returns its index, or -1 if nothing is lower; bNotFound is set only when the tracked
        // minimum is 0.
        var iMin = pBuffer[pMdIndex];

        var nMinTimeVarPoints = Convert.ToByte(Math.Truncate((double)TrMin1 / hrTimeStep));
        var nMinIndex = pMdIndex - nMinTimeVarPoints;
        var nMin = -1;

        if (nMinIndex < pPrevMin2Pos)
        {
            nMinIndex = pPrevMin2Pos;
        }

        if (nMinIndex < 0)
        {
            nMinIndex = 0;
        }

        for (var j = pMdIndex; j >= nMinIndex; j--)
        {
            if (pBuffer[j] <= 0 || pBuffer[j] >= iMin) continue;
            iMin = pBuffer[j];
            nMin = j;
        }

        bNotFound = false;

        if (iMin == 0)
        {
            bNotFound = true;
        }

        return nMin;
    }

    /// <summary>
    /// Get Flow inversion
    /// </summary>
    /// <param name="pInversionType">Inversion type (1, 0, -1)</param>
    /// <param name="pBuffer">Source buffer</param>
    /// <param name="pStartIndex">Start index</param>
    /// <param name="pCurrResearchTimeoutIndex">Search timeout index</param>
    /// <param name="hrTimeStep">Time step (sec)</param>
    /// <returns>Flow index</returns>
    private int GetFlowInversion(int pInversionType, short[] pBuffer, int pStartIndex, int pCurrResearchTimeoutIndex, byte hrTimeStep)
    {
        // For each start i, checks the next TrFi/step points and returns the first j where the
        // value dropped (type -1) or climbed (type +1) by at least FiRate from pBuffer[i]; e.g. 80
        // then 71 is a drop of 9, enough. A zero returns minus its index, and a window reaching
        // past the timeout index returns 0. A start already past the timeout index is returned as
        // is.
        var nEndIndex = pCurrResearchTimeoutIndex;

        // TrFi/hrTimeStep is integer division, so 12 s at a 5 s step gives 2 points.
        var nFiStopOffset = Convert.ToInt16(Math.Truncate(Convert.ToDouble(TrFi/hrTimeStep)));

        var nFiIndex = pStartIndex;

        for (var i = pStartIndex; i <= nEndIndex; i++)
        {
            if (nFiIndex > pStartIndex)
            {
                break;
            }

            var nFlowBuff = pBuffer[i];

            if (nFlowBuff == 0)
            {
                return -i;
            }

            if (i + nFiStopOffset > nEndIndex)
            {
                return 0;
            }

            for (var j = i; j <= (i + nFiStopOffset); j++)//на 12 секунд вперед
            {
                if (pBuffer[j] == 0)
                {
                    return -j;
                }

                switch (pInversionType)
                {
                    case -1 when (nFlowBuff - pBuffer[j]) >= FiRate:
                    case 1 when (pBuffer[j] - nFlowBuff) >= FiRate:
                        return j;
                }
            }
        }

        return nFiIndex;
    }

    /// <summary>
    /// Get Hr variation max
    /// </summary>
    /// <param name="pBuffer">Source buffer</param>
    /// <param name="pMdIndex">Start Md index</param>
    /// <param name="pStartIndex">Start index</param>
    /// <param name="pCurrResearchTimeoutIndex">Search timeout index</param>
    /// <param name="hrTimeStep">Time step (sec)</param>
    /// <returns>Value index</returns>
    private int GetHrVarMax(short[] pBuffer, int pMdIndex, int pStartIndex, int pCurrResearchTimeoutIndex, byte hrTimeStep)
    {
        // The window runs from the rise point for TrMax/step points (16 at 2 s) but ends just
        // before the fall point: rise at 100 and fall at 108 give indices 100 to 107. Returns 0 if
        // the window passes the timeout index, minus the index of a zero, otherwise the index of
        // the first highest value.
        short lMax = 0;

        MaxStopWOffset = TrMax/hrTimeStep;

        if (pStartIndex < pMdIndex + MaxStopWOffset)
        {
            MaxStopWOffset = pStartIndex - pMdIndex - 1;
        }

        if (pMdIndex + MaxStopWOffset > pCurrResearchTimeoutIndex)
        {
            return 0;
        }

        var nMax = pMdIndex;

        for (var i = pMdIndex; i <= pMdIndex + MaxStopWOffset; i++)
        {
            if (pBuffer[i] == 0)
            {
                return -i;
            }

            if (pBuffer[i] <= lMax) continue;
            lMax = pBuffer[i];
            nMax = i;
        }

        return nMax;
    }

    /// <summary>
    ///  Get Hr variation Min2
    /// </summary>
    /// <param name="pBuffer">Source buffer</param>
    /// <param name="pFi1Pos">Fi1 point</param>
    /// <param name="pFi2Pos">Fi2 point</param>
    /// <param name="pCurrResearchTimeoutIndex">Current variation research time out index</param>
    /// <param name="hrTimeStep">Time step (sec)</param>
    /// <returns>Value index</returns>
    private int GetHrVarMin2(short[] pBuffer, int pFi1Pos, int pFi2Pos, int pCurrResearchTimeoutIndex, byte hrTimeStep)
    {
        // Searches from the fall point for TrMin2/step points (6 at 2 s), cut to stop before a
        // positive following-rise index and clamped at the timeout index. Returns the index of the
        // first lowest value, or the fall point if nothing is lower; a zero ends the search early,
        // and running past the buffer returns the last index.
        short lMin;
        var nMin = pFi1Pos;
        lMin = pBuffer[pFi1Pos];

        Min2StopWOffset = TrMin2 / hrTimeStep;

        if (pFi2Pos > 0 && pFi2Pos < pFi1Pos + Min2StopWOffset)
        {
            Min2StopWOffset = pFi2Pos - pFi1Pos - 1;
        }

        if (pFi1Pos + Min2StopWOffset > pCurrResearchTimeoutIndex)
        {
            Min2StopWOffset = pCurrResearchTimeoutIndex - pFi1Pos;
        }

        for (var i = pFi1Pos; i <= pFi1Pos + Min2StopWOffset; i++)
        {
            if (i > pBuffer.Length - 1)
            {
                nMin = pBuffer.Length - 1;
                break;
            }

            var iBuff = pBuffer[i];

            if (iBuff == 0)
            {
                break;
            }

            if (iBuff >= lMin) continue;
            lMin = iBuff;
            nMin = i;
        }

        return nMin;
    }

    /// <summary>
    /// Get valid points count
    /// </summary>
    /// <param name="pPointsArray">Points array</param>
    /// <returns>Count</returns>
    private int GetValidPoints(short[] pPointsArray)
    {
        // Counts strictly positive values; a C# array's lower bound is 0.
        var dataSize = pPointsArray.Length;
        var low = pPointsArray.GetLowerBound(0);
        var nRes = 0;

        for (var i = low; i <= (dataSize - 1); i++)
        {
            if (pPointsArray[i] > 0)
            {
                nRes++;
            }
        }

        return nRes;
    }

    /// <summary>
    /// Calculate variation parameters
    /// </summary>
    /// <param name="pMainArr">HR window</param>
    /// <param name="hrTimeStep">Time step (sec)</param>
    private void CalculateVarParameters(List<byte> pMainArr, byte hrTimeStep)
    {
        double lFl = 0;
        double lLength = 0;

        // Reads back the big-endian count from the first two bytes.
        ParNumHrv = (pMainArr[0] << 8) + pMainArr[1];

        ParAvgHrvLen = lLength / ParNumHrv;
        ParAvgHrvLen *= 10;
        ParAvgHrvLen = Math.Truncate(ParAvgHrvLen);
        ParAvgHrvLen /= 10;
        ParMaxHrvLen = lFl;

        // Episodes per hour of valid signal, truncated to two decimals, then rounded to one. With
        // 5 episodes over 4320 valid points at 2 s: 8640 s is 2.4 h, 5 / 2.4 = 2.0833, truncated
        // to 2.08, rounded to 2.1.
        double temp = HrValidPoints * hrTimeStep;
        temp /= 3600;
        temp = ParNumHrv / temp;
        temp = Math.Truncate(temp * 100);
        ParHrvIndex = temp / 100;

        ParHrvIndex = Math.Round(ParHrvIndex, 1);
    }
}

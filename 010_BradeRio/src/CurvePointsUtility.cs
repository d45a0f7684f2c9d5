/*
 * Turns stored curve byte blobs into lists of timed curve points, and encodes the oximetry and Hr
 * formats. DecompressCurvePoints branches on byte 0 and, for 0x01, on byte 1. It rebuilds
 * spirometry flow/volume/time points, or hands oximetry data to the lazy DecompressOxiCurvePoints,
 * which reads the 60-byte header that CompressCurvePointsOxi writes. CompressHrCurvePoints and
 * DecompressHrCurvePoints round-trip flow/volume/time triplets scaled by a factor stored at the
 * front of the blob. ShiftVolumeTimeCurveBasedOnExtrapolatedVolume inserts a point at the
 * extrapolated volume, using the same linear interpolation that the FVC branch uses to time VEXT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    public static class CurvePointsUtility
    {
        /// <summary>
        /// Decompresses the stored curve points of a test.
        /// Header 0x01 is followed by the compression type (FVC, VC/MVV, oximetry, FVC multi-loop);
        /// header 0xFF holds raw flow/volume/time triplets in hundredths.
        /// </summary>
        /// <param name="curvePointsCompressed"></param>
        /// <param name="dateAndTime"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static List<CurvePoint> DecompressCurvePoints(byte[] curvePointsCompressed, DateTime dateAndTime, IEnumerable<Parameter>? parameters = null)
        {
            // This list is returned unchanged for null or short input, for a header byte other
            // than 0x01 or 0xFF, and for an unhandled compression type, so those cases all give an
            // empty list.
            var curvePointsDecompressed = new List<CurvePoint>();
            if (curvePointsCompressed == null || curvePointsCompressed.Length < 10)
            {
                return curvePointsDecompressed;
            }

            if (curvePointsCompressed[0] == 0x01)
            {
                // Byte 1 selects the encoding. A value with no matching case reaches default and
                // leaves the list empty.
                switch ((CurveCompressionType)curvePointsCompressed[1])
                {
                    case CurveCompressionType.FVC:
                        {
                            double fvStepVolume = 0d;
                            List<CurvePointSpiro> vTpoints;

                            // FVC header layout: four 2-byte fields at bytes 2–9, four 1-byte
                            // scale selectors at 10–13, four 2-byte offsets at 14–21, and a
                            // length/offset pair for the extrapolated-volume section at 22–25.
                            int lengthFVC = Utils.GetIntFromBytes(curvePointsCompressed, 2, 2);
                            int lengthIVC = Utils.GetIntFromBytes(curvePointsCompressed, 4, 2);
                            int fvStep = Utils.GetIntFromBytes(curvePointsCompressed, 6, 2);
                            int lengthFlowIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 8, 2);

                            int typeFVC = Utils.GetIntFromBytes(curvePointsCompressed, 10, 1);
                            int typeFVStep = Utils.GetIntFromBytes(curvePointsCompressed, 11, 1);
                            int typeFET = Utils.GetIntFromBytes(curvePointsCompressed, 12, 1);
                            int typeFlowIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 13, 1);

                            int offsetFVC = Utils.GetIntFromBytes(curvePointsCompressed, 14, 2);
                            int offsetIVC = Utils.GetIntFromBytes(curvePointsCompressed, 16, 2);
                            int offsetFVStep = Utils.GetIntFromBytes(curvePointsCompressed, 18, 2);
                            int offsetFlowIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 20, 2);

                            int lengthVext = Utils.GetIntFromBytes(curvePointsCompressed, 22, 2);
                            int offSetVext = Utils.GetIntFromBytes(curvePointsCompressed, 24, 2);

                            // Each selector picks a divisor for its raw field. An unlisted
                            // selector leaves the factor at 0, which zeroes every value later
                            // scaled by it. For example, lengthFVC 250 with typeFVC 1 gives 0.0125
                            // per raw unit.
                            double ivcVolumeKTypeFactor = 0;
                            switch (typeFVC)
                            {
                                case 0:
                                    ivcVolumeKTypeFactor = lengthFVC / 10000.0;
                                    break;
                                case 1:
                                    ivcVolumeKTypeFactor = lengthFVC / 20000.0;
                                    break;
                            }
                            // fvStepVolume is the volume added per sample; fvStep 250 with
                            // typeFVStep 0 gives 0.025.
                            fvStepVolume = 0;
                            switch (typeFVStep)
                            {
                                case 0:
                                    fvStepVolume = fvStep / 10000.0;
                                    break;
                                case 1:
                                    fvStepVolume = fvStep / 20000.0;
                                    break;
                            }

                            // klFET scales the samples read in the lengthVext loop; only selector
                            // 0 sets it.
                            double klFET = 0.0;

                            switch (typeFET)
                            {
                                case 0:
                                    klFET = lengthIVC / 10000.0;
                                    break;
                            }

                            // The time between extrapolated-volume samples, in seconds:
                            // lengthFlowIncrement 10 with selector 0 gives 0.01 s.
                            double ivcTimeKTypeFactor = 0.0;
                            switch (typeFlowIncrement)
                            {
                                case 0:
                                    ivcTimeKTypeFactor = lengthFlowIncrement / 1000.0;
                                    break;
                            }

                            // vTpoints is an intermediate volume-time curve that is never
                            // returned. It only supplies timestamps to the output points. It
                            // always starts with the zero-volume point at dateAndTime.
                            vTpoints = new List<CurvePointSpiro>();
                            vTpoints.Add(new CurvePointSpiro(0, 0, dateAndTime));

                            // Seconds from dateAndTime until the curve reaches VEXT. It stays 0
                            // unless the VEXT interpolation below succeeds, and it delays the FET
                            // end point.
                            double extrapolatedFirstPointDuration = 0.0;

                            // vTpoints is built from the extrapolated-volume section when
                            // lengthVext is set. Otherwise it is built by integrating the flow
                            // samples, which needs offsetFVC.
                            if (lengthVext > 0)
                            {
                                double currVolume = 0;
                                double incrementVolume = 0;
                                double maximumVolumeFound = 0;
                                double fvcCentiliters = ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FVC, MeasureUnitCode.cL);
                                // lengthVext counts bytes, so this reads lengthVext/2 two-byte
                                // samples starting at offSetVext.
                                for (int i = 0; i < lengthVext; i += 2)
                                {
                                    // currVolume accumulates elapsed seconds, one
                                    // ivcTimeKTypeFactor per sample, and becomes whole
                                    // milliseconds below. At 0.01 s per sample, the third sample
                                    // lands 30 ms after dateAndTime.
                                    currVolume += ivcTimeKTypeFactor;
                                    incrementVolume = Utils.GetIntFromBytes(curvePointsCompressed, offSetVext + i, 2);
                                    // A sample becomes a point only if its raw value exceeds every
                                    // value kept so far and stays below FVC in centilitres. The
                                    // kept raw values therefore rise strictly, and plateaus or
                                    // dips are skipped.
                                    if (incrementVolume > maximumVolumeFound && incrementVolume < fvcCentiliters)
                                    {
                                        maximumVolumeFound = incrementVolume;
                                        int ms = (int)Math.Truncate(currVolume * 1000);
                                        DateTime newDate = dateAndTime.AddMilliseconds(ms);
                                        vTpoints.Add(new CurvePointSpiro(0, incrementVolume * klFET, newDate));
                                    }
                                }

                            }
                            else if (offsetFVC > 0)
                            {
                                double dblCorrection = 0.0;
                                // offsetFVC / 2 is integer division and yields the sample count,
                                // since offsetFVC is a byte length read in 2-byte steps. The
                                // correction spreads the gap between measured FVC and the nominal
                                // stepped volume over those samples. Example: FVC 3.0 L, offsetFVC
                                // 200 (100 samples), step 0.025 gives (3.0 − 2.5) / 100 = 0.005
                                // per sample.
                                dblCorrection = ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FVC, MeasureUnitCode.L) - offsetFVC / 2 * fvStepVolume;

                                dblCorrection /= offsetFVC / 2;
                                // A nominal volume above FVC would make the correction negative,
                                // so it is clamped to 0 rather than shrinking steps.
                                if (dblCorrection < 0)
                                    dblCorrection = 0;

                                List<double> vfcValues = new List<double>();
                                // Flow samples start at offsetIVC, while offsetFVC gives their
                                // length in bytes. Each raw word is scaled by
                                // ivcVolumeKTypeFactor.
                                for (int i = 0; i < offsetFVC; i += 2)
                                {
                                    vfcValues.Add(Utils.GetIntFromBytes(curvePointsCompressed, offsetIVC + i, 2) * ivcVolumeKTypeFactor);
                                }

                                double currVol = 0;
                                DateTime currDateTime = dateAndTime;
                                vfcValues.ForEach(fl =>
                                {
                                    // Zero or negative flow adds no point and advances neither
                                    // volume nor time, which also avoids dividing by a
                                    // non-positive flow.
                                    if (fl > 0.0)
                                    {
                                        // Each positive sample adds one step plus the correction.
                                        // Time advances by the seconds needed to pass one nominal
                                        // step at that flow: 0.025 / 2.5 gives 0.01 s.
                                        currVol += fvStepVolume + dblCorrection;
                                        currDateTime =
                                            currDateTime.AddSeconds(
                                                fvStepVolume / fl);
                                        vTpoints.Add(new CurvePointSpiro(0, currVol, currDateTime));
                                    }
                                });

                                // VEXT is located on the curve by linear interpolation between the
                                // two points that straddle it. The result feeds the FET end point
                                // below.
                                double vext = ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.VEXT, MeasureUnitCode.L);
                                if (vext != 0)
                                {
                                    int index = 0;
                                    // The search finds the first point above VEXT. index stays 0
                                    // when no point exceeds it, or when the origin already does,
                                    // and then nothing is interpolated.
                                    for (int i = 0; i < vTpoints.Count(); i++)
                                    {
                                        if (vTpoints[i].Volume_L > vext)
                                        {
                                            index = i;
                                            break;
                                        }
                                    }

                                    if (index > 0)
                                    {
                                        double curveVolumeDifference = vTpoints[index - 1].Volume_L;
                                        double deltaVolume = vTpoints[index].Volume_L - curveVolumeDifference;
                                        // Equal volumes on both sides would make the interpolation
                                        // divide by zero, so that case is skipped.
                                        if (deltaVolume > 0)
                                        {
                                            double deltaTimeSpan = (vTpoints[index].TimeStamp - vTpoints[index - 1].TimeStamp).TotalMilliseconds;
                                            // Example: points at 0.10 L / 100 ms and 0.20 L / 150
                                            // ms with VEXT 0.12 give (0.02 / 0.10) × 50 = 10 ms
                                            // past the lower point, so the duration becomes 0.11
                                            // s.
                                            double deltaTimeMilliseconds = (vext - curveVolumeDifference) / deltaVolume * deltaTimeSpan;
                                            extrapolatedFirstPointDuration = (vTpoints[index - 1].TimeStamp.AddMilliseconds(deltaTimeMilliseconds) - dateAndTime).TotalSeconds;
                                        }
                                    }

                                }
                            }

                            // If the curve ends before FET plus the extrapolated duration, a
                            // closing point at full FVC volume is appended at that time. The
                            // timestamp lookup below can then reach the end of the test.
                            if (vTpoints[vTpoints.Count - 1].TimeStamp
                                <
                                dateAndTime.AddSeconds(
                                    ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FET, MeasureUnitCode.sec) + extrapolatedFirstPointDuration)
                                )
                            {
                                vTpoints.Add(new CurvePointSpiro(0,
                                ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FVC, MeasureUnitCode.L),
                                dateAndTime.AddSeconds(
                                    ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FET, MeasureUnitCode.sec) + extrapolatedFirstPointDuration)
                                ));
                            }

                            // dblTmpCorrection repeats the per-sample correction for the output
                            // pass and stays 0 when there is no flow section. currStepVolume
                            // carries over from the first output loop into the second.
                            double dblTmpCorrection = 0.0;
                            double currStepVolume = 0;

                            if (offsetFVC > 0)
                            {
                                dblTmpCorrection = ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FVC, MeasureUnitCode.L) - offsetFVC / 2 * fvStepVolume;
                                dblTmpCorrection /= offsetFVC / 2;
                                if (dblTmpCorrection < 0)
                                    dblTmpCorrection = 0;

                                // Both branches that fill this list open it with the origin point.
                                curvePointsDecompressed.Add(new CurvePointSpiro(0, 0, dateAndTime));

                                // Each output volume is the running sum of step plus correction.
                                // Its timestamp is that of the vTpoints entry with the largest
                                // volume not above the volume rounded to two decimals. Example: a
                                // running volume of 1.004 rounds to 1.00, so a vTpoints point at
                                // 1.00 L matches and one at 1.01 L does not.
                                for (int i = 0; i < offsetFVC; i += 2)
                                {
                                    //STRAIGHT DECOMPRESSION
                                    currStepVolume =
                                        currStepVolume + (fvStepVolume + dblTmpCorrection);
                                    //Search from top to bottom to find volume to use for time calculation. 
                                    //rounding to 2 decimals to improve matching accuracy
                                    DateTime? currTimeStamp =
                                        vTpoints.Where(cp => cp.Volume_L <= Math.Round(currStepVolume, 2))
                                            .OrderByDescending(cp => cp.Volume_L)
                                            .FirstOrDefault()?.TimeStamp;

                                    // When no vTpoints entry is at or below the volume, the
                                    // timestamp of the highest-volume entry is used.
                                    if (currTimeStamp == null)
                                    {
                                        currTimeStamp = vTpoints
                                            .OrderByDescending(cp => cp.Volume_L)
                                            .ElementAt(0).TimeStamp;
                                    }

                                    double val = Utils.GetIntFromBytes(curvePointsCompressed,
                                        offsetIVC + i, 2) * ivcVolumeKTypeFactor;

                                    // Unlike vTpoints, every sample here produces a point,
                                    // including zero-flow ones, so output count equals offsetFVC /
                                    // 2 plus the origin.
                                    curvePointsDecompressed.Add(new CurvePointSpiro(val, currStepVolume, (DateTime)currTimeStamp));
                                }
                            }

                            // This section walks volume back down: each sample subtracts step plus
                            // correction from the running volume. With no first section, volumes
                            // start at 0 and go negative.
                            if (offsetFVStep > 0)
                            {
                                for (int i = 0; i < offsetFVStep; i += 2)
                                {

                                    //STRAIGHT DECOMPRESSION
                                    currStepVolume =
                                       currStepVolume - (fvStepVolume + dblTmpCorrection);

                                    // Raw words from offsetFlowIncrement are negated, so this part
                                    // carries only zero or opposite-sign flow.
                                    double val = (0 - Utils.GetIntFromBytes(curvePointsCompressed,
                                        offsetFlowIncrement + i, 2)) * ivcVolumeKTypeFactor;//outside is always negative
                                    // These points carry no time axis; each has dateAndTime as its
                                    // timestamp.
                                    curvePointsDecompressed.Add(new CurvePointSpiro(val, currStepVolume, dateAndTime));
                                }

                                double fivc = ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FIVC, MeasureUnitCode.L);
                                double fvc = ParametersUtility.GetParamaterMeasuredValue(parameters, ParameterCode.FVC, MeasureUnitCode.L);

                                // The closing point uses the smaller of FVC − FIVC and the last
                                // running volume. For example, FVC 3.0 and FIVC 2.8 give 0.2
                                // unless the curve already ended lower.
                                double f1 = Math.Min(fvc - fivc, currStepVolume);
                                curvePointsDecompressed.Add(new CurvePointSpiro(0, f1, dateAndTime));

                            }

                            return curvePointsDecompressed;
                        }

                    case CurveCompressionType.VC:
                    case CurveCompressionType.MVV:
                        {
                            // VC/MVV layout: time step in milliseconds at bytes 2–3, volume
                            // encoding at byte 6, data start at bytes 10–11. A step of 50 gives
                            // 0.05 s between samples.
                            int timeIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 2, 2);
                            int volumeType = Utils.GetIntFromBytes(curvePointsCompressed, 6, 1);
                            int dataOffset = Utils.GetIntFromBytes(curvePointsCompressed, 10, 2);
                            double timeStep = timeIncrement / 1000.0;
                            DateTime currTime = dateAndTime;
                            curvePointsDecompressed.Add(new CurvePointSpiro(0, 0, currTime));

                            // With volumeType 0, raw values are offset by 5000 and keep their
                            // sign, so 5250 becomes 2.50. Any other type negates the raw value, so
                            // 250 becomes −2.50. Flow is always 0.
                            int zeroOffset = volumeType == 0 ? 5000 : 0;
                            int sign = volumeType == 0 ? 1 : -1;
                            // Samples run from dataOffset to the end of the array, each one
                            // timeStep later than the previous.
                            for (int i = dataOffset; i < curvePointsCompressed.Length; i += 2)
                            {
                                currTime = currTime.AddSeconds(timeStep);
                                double volume = (Utils.GetIntFromBytes(curvePointsCompressed, i, 2) - zeroOffset) * sign / 100.0;
                                curvePointsDecompressed.Add(new CurvePointSpiro(0, volume, currTime));
                            }
                            return curvePointsDecompressed;
                        }

                    case CurveCompressionType.Oximetry:
                        // ToList forces the lazy iterator, so every oximetry point is read here.
                        return DecompressOxiCurvePoints(curvePointsCompressed, dateAndTime, parameters).ToList();

                    case CurveCompressionType.FVC_MultiLoop:
                        {/*for FVC_MultiloopCompression*/
                            // Multi-loop layout: flow increment at bytes 2–3, volume increment at
                            // 4–5, scale selector at byte 6, and samples from byte 10.
                            int flowIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 2, 2);
                            int volumeIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 4, 2);
                            byte type = curvePointsCompressed[6];
                            double flowIncrementKTypeFactor;

                            // Any selector other than 1 scales like 0, so the flow factor is never
                            // left at 0.
                            switch (type)
                            {
                                case 0:
                                    flowIncrementKTypeFactor = flowIncrement / 10000.0;
                                    break;
                                case 1:
                                    flowIncrementKTypeFactor = flowIncrement / 20000.0;
                                    break;
                                default:
                                    flowIncrementKTypeFactor = flowIncrement / 10000.0;
                                    break;
                            }
                            // volumeIncrement 25 gives a fixed 0.0025 volume step per sample.
                            double volumeKTypeFactor = volumeIncrement / 10000.0;

                            double currVol = 0;
                            curvePointsDecompressed.Add(new CurvePointSpiro(0, 0, dateAndTime));

                            // The bound stops at the last complete 2-byte word, so an odd trailing
                            // byte is ignored.
                            for (int i = 10; i < curvePointsCompressed.Length - 1; i += 2)
                            {
                                double val = Utils.GetIntFromBytes(curvePointsCompressed, i, 2) * flowIncrementKTypeFactor;

                                // Positive flow steps volume up by one increment. Zero or lower
                                // flow steps it down, so volume tracks each loop's direction
                                // without any time data.
                                if (val > 0)
                                {
                                    currVol += volumeKTypeFactor;
                                }
                                else
                                {
                                    currVol -= volumeKTypeFactor;
                                }

                                // Every point shares dateAndTime as its timestamp.
                                curvePointsDecompressed.Add(new CurvePointSpiro(val, currVol, dateAndTime));
                            }
                            return curvePointsDecompressed;
                        }/*end for FVC_MultiLoopCompression*/
                    // Unhandled types fall through to the final return with an empty list.
                    default: break;
                }
            }
            else if (curvePointsCompressed[0] == 0xFF)
            {
                // Raw triplets of 6 bytes start at byte 2. Flow and volume are in hundredths, and
                // time is milliseconds after dateAndTime: 250, 120 and 500 become 2.50, 1.20 and
                // +500 ms.
                for (int i = 2; i < curvePointsCompressed.Length; i += 6)
                {
                    double flow = (Utils.GetIntFromBytes(curvePointsCompressed, i, 2) / 100.0);
                    double volume = (Utils.GetIntFromBytes(curvePointsCompressed, (i + 2), 2) / 100.0);
                    int millis = Utils.GetIntFromBytes(curvePointsCompressed, (i + 4), 2);
                    DateTime time = dateAndTime.AddMilliseconds(millis);

                    var curvePoint = new CurvePointSpiro(flow, volume, time);
                    curvePointsDecompressed.Add(curvePoint);
                }
            }

            return curvePointsDecompressed;
        }

        #region Oxi methods

        /// <summary>
        /// Writes a 60-byte header of offsets, then each channel as its own block of one value per
        /// point (two bytes for heart rate). DecompressOxiCurvePoints reads the same layout back.
        /// </summary>
        internal static byte[] CompressCurvePointsOxi(List<CurvePointOxi> curvePointsOxi)
        {
            List<byte> compressedCurvePoints = new List<byte>();
            // Fewer than two points cannot give a time step, so null is returned instead of a
            // blob.
            if (curvePointsOxi != null && curvePointsOxi.Count() >= 2)
            {
                // header
                compressedCurvePoints.Add(1);

                // compression type (oximetry)
                compressedCurvePoints.Add(5);

                // time step between points in tenths of a second
                TimeSpan ts = curvePointsOxi[1].TimeStamp - curvePointsOxi[0].TimeStamp;
                // The time step is taken only from the first two points and assumes even spacing:
                // 1 s becomes 10.
                int timeStepScaled = (int)Math.Round(ts.TotalSeconds * 10);
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(timeStepScaled, 2));

                // device code on 2 bytes
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(10573, 2));

                // length for SpO2 on 3 bytes
                int lenSpO2 = curvePointsOxi.Count();
                // Point count n in a 3-byte field. Each channel below gets a 3-byte length and a
                // 3-byte start.
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenSpO2, 3));

                //offset to starting point, it is position of 1-st measurement for encoded SpO2. 3 bytes
                int startSpO2 = 60;
                // The header is 6 fixed bytes plus nine 6-byte length/start pairs, which equals
                // 60, so the SpO2 data begins right after it.
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startSpO2, 3));

                // write HR len and start offset
                compressedCurvePoints.AddRange(Utils.GetBytesForSize((lenSpO2) * 2, 3));
                // Heart rate uses two bytes per point, so its length is 2n and it starts after the
                // n SpO2 bytes. With n = 100, SpO2 fills 60–159 and heart rate fills 160–359.
                compressedCurvePoints.AddRange(Utils.GetBytesForSize((startSpO2 + lenSpO2), 3));

                // write Len and start offset for major beat error data
                int lenArtefact = lenSpO2;
                int startArtefact = startSpO2 + lenSpO2 + lenSpO2 * 2;
                // An optional channel whose value is 0 in every point gets length and start 0 and
                // is not written. Later starts add that zero length, so no gap is left.
                if (!curvePointsOxi.Any(c => c.ArtefactPoint != 0))
                {
                    lenArtefact = 0;
                    startArtefact = 0;
                }
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenArtefact, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startArtefact, 3));

                // write Len and start offset signal level data
                int lenSignal = lenSpO2;
                // The signal channel is always written, with no all-default check.
                int startSignal = startSpO2 + lenSpO2 + lenSpO2 * 2 + lenArtefact;
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenSignal, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startSignal, 3));

                // write Len and start offset for VMU data
                int lenVmu = lenSpO2;
                int startVmu = startSpO2 + lenSpO2 + lenSpO2 * 2 + lenArtefact + lenSignal;
                if (!curvePointsOxi.Any(c => c.VMU != 0))
                {
                    lenVmu = 0;
                    startVmu = 0;
                }
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenVmu, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startVmu, 3));

                // write Len and start offset for POSITION data
                int lenPosition = lenSpO2;
                int startPosition = startSpO2 + lenSpO2 + lenSpO2 * 2 + lenArtefact + lenSignal + lenVmu;
                // Position counts as present only if some point differs from
                // PositionCode.DontCare.
                if (!curvePointsOxi.Any(c => c.Position != PositionCode.DontCare))
                {
                    lenPosition = 0;
                    startPosition = 0;
                }
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenPosition, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startPosition, 3));

                // write Len and start offset for PEDO INCR data
                int lenWalkStepIncrement = lenSpO2;
                int startWalkStepIncrement = startSpO2 + lenSpO2 + lenSpO2 * 2 + lenArtefact + lenSignal + lenVmu + lenPosition;
                if (!curvePointsOxi.Any(c => c.WalkStepIncrement != 0))
                {
                    lenWalkStepIncrement = 0;
                    startWalkStepIncrement = 0;
                }
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenWalkStepIncrement, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startWalkStepIncrement, 3));

                // write Len and offset start for PHASE - ACTIVITY data
                int lenPhase = lenSpO2;
                int startPhase = startSpO2 + lenSpO2 + lenSpO2 * 2 + lenArtefact + lenSignal + lenVmu + lenPosition + lenWalkStepIncrement;
                // Phase counts as present only if some point differs from PhaseType.Noone.
                if (!curvePointsOxi.Any(c => c.PhaseType != PhaseType.Noone))
                {
                    lenPhase = 0;
                    startPhase = 0;
                }
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenPhase, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startPhase, 3));

                // write Len and offset start for OXYGEN data
                int lenOxygen = lenSpO2;
                int startOxygen = startSpO2 + lenSpO2 + lenSpO2 * 2 + lenArtefact + lenSignal + lenVmu + lenPosition + lenWalkStepIncrement + lenPhase;
                if (!curvePointsOxi.Any(c => c.Oxygen != 0))
                {
                    lenOxygen = 0;
                    startOxygen = 0;
                }

                compressedCurvePoints.AddRange(Utils.GetBytesForSize(lenOxygen, 3));
                compressedCurvePoints.AddRange(Utils.GetBytesForSize(startOxygen, 3));

                /* SpO2 uncompressed */
                foreach (CurvePointOxi point in curvePointsOxi)
                {
                    // Blocks are appended in the same order the start offsets were summed.
                    // Reordering them without changing those sums would misplace every later
                    // channel.
                    compressedCurvePoints.Add(point.SpO2);
                }

                /* Heart rate uncompressed */
                foreach (CurvePointOxi point in curvePointsOxi)
                {
                    compressedCurvePoints.AddRange(Utils.GetBytesForSize(point.HeartRate, 2));
                }

                /* MBE uncompressed */
                if (lenArtefact > 0)
                {
                    foreach (CurvePointOxi point in curvePointsOxi)
                    {
                        compressedCurvePoints.Add(point.ArtefactPoint);
                    }
                }

                /* Signal uncompressed */
                foreach (CurvePointOxi point in curvePointsOxi)
                {
                    compressedCurvePoints.Add(point.SignalLevel);
                }

                /* VMU uncompressed */
                if (lenVmu > 0)
                {
                    foreach (CurvePointOxi point in curvePointsOxi)
                    {
                        // VMU is divided by ACCELERATION_CONSTANT_DEFAULT and cast to a byte, so
                        // any fraction is lost. Decoding multiplies back only to a whole multiple
                        // of that constant.
                        compressedCurvePoints.Add((byte)(point.VMU / Utils.ACCELERATION_CONSTANT_DEFAULT));
                    }
                }

                /* Position uncompressed */
                if (lenPosition > 0)
                {
                    foreach (CurvePointOxi point in curvePointsOxi)
                    {
                        compressedCurvePoints.Add((byte)point.Position);
                    }
                }

                /* PedoIncr uncompressed */
                if (lenWalkStepIncrement > 0)
                {
                    foreach (CurvePointOxi point in curvePointsOxi)
                    {
                        compressedCurvePoints.Add(point.WalkStepIncrement);
                    }
                }

                /* Phase uncompressed */
                if (lenPhase > 0)
                {
                    foreach (CurvePointOxi point in curvePointsOxi)
                    {
                        compressedCurvePoints.Add((byte)point.PhaseType);
                    }
                }

                /* Oxyzene uncompressed */
                if (lenOxygen > 0)
                {
                    foreach (CurvePointOxi point in curvePointsOxi)
                    {
                        compressedCurvePoints.Add((byte)point.Oxygen);
                    }
                }

                return compressedCurvePoints.ToArray();
            }
            // This null is reached only when the list is null or has fewer than two points.
            return null!;
        }

        #region hcr
        /// <summary>
        /// Layout: a 2-byte factor (100), then 6 bytes per point holding flow, volume and time,
        /// each multiplied by the factor and truncated. A volume of 1.234 becomes 123 and decodes
        /// as 1.23.
        /// </summary>
        internal static byte[] CompressHrCurvePoints(List<HrCurvePointSpiro> hrCurvePoints)
        {
            List<byte> compressedHrCurvePoints = new List<byte>();
            int hrCurvePointsMultiplicationFactor = 100;
            compressedHrCurvePoints.AddRange(Utils.GetBytesForSize(hrCurvePointsMultiplicationFactor, 2));
            hrCurvePoints.ForEach((HrCurvePointSpiro p) =>
            {
                compressedHrCurvePoints.AddRange(
                    Utils.GetBytesForSize((int)(p.Flow_Ls * hrCurvePointsMultiplicationFactor), 2));
                compressedHrCurvePoints.AddRange(
                    Utils.GetBytesForSize((int)(p.Volume_L * hrCurvePointsMultiplicationFactor), 2));
                compressedHrCurvePoints.AddRange(
                    Utils.GetBytesForSize((int)(p.Time_s * hrCurvePointsMultiplicationFactor), 2));
            });

            return compressedHrCurvePoints.ToArray();
        }

        /// <summary>
        /// The factor is read from the blob, so decoding divides by whatever factor the blob was
        /// written with. An empty array gives an empty list.
        /// </summary>
        internal static List<HrCurvePointSpiro> DecompressHrCurvePoints(byte[] curvePointsCompressed)
        {
            var hrCurvePointsDecompressed = new List<HrCurvePointSpiro>();
            if (curvePointsCompressed.Any())
            {
                double hrCurvePointsMultiplicationFactor = Utils.GetIntFromBytes(curvePointsCompressed, 0, 2);
                for (var i = 2; i < curvePointsCompressed.Length; i += 6)
                {
                    double flow = Utils.GetIntFromBytes(curvePointsCompressed, i, 2) / hrCurvePointsMultiplicationFactor;
                    double volume = Utils.GetIntFromBytes(curvePointsCompressed, i + 2, 2) / hrCurvePointsMultiplicationFactor;
                    double time = Utils.GetIntFromBytes(curvePointsCompressed, i + 4, 2) / hrCurvePointsMultiplicationFactor;
                    hrCurvePointsDecompressed.Add(new HrCurvePointSpiro(flow, volume, time));
                }
            }

            return hrCurvePointsDecompressed;
        }

        #endregion

        #endregion

        /// <summary>
        /// Inserts a point at the extrapolated volume with an interpolated timestamp, and reports
        /// where it ended up after sorting. When no point is inserted, referencePointIndex is 0 and
        /// the list is returned as given.
        /// </summary>
        public static List<CurvePointSpiro> ShiftVolumeTimeCurveBasedOnExtrapolatedVolume(
            List<CurvePointSpiro> curvePointList,
            Parameter? parameterVext,
            out int referencePointIndex)
        {
            referencePointIndex = 0;

            // Find index of first point after Vext
            int index = 0;
            // MeasuredValue is divided by 1000 before it is compared with Volume_L. A null
            // parameter or a non-positive value skips the search.
            double extrapolatedVolume = parameterVext == null ? 0.0 : parameterVext.MeasuredValue / 1000.0;

            if (extrapolatedVolume > 0.0)
            {
                if (curvePointList.Any())
                {
                    for (int i = 0; i < curvePointList.Count; i++)
                    {
                        if (curvePointList[i].Volume_L > extrapolatedVolume)
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }

            // index 0 means no point exceeded the volume, or the first point already did, so no
            // earlier point is available to interpolate from.
            if (index > 0)
            {
                DateTime newTimeStamp;
                newTimeStamp = (default);
                double curveVolumeDifference = curvePointList[index - 1].Volume_L;

                double deltaVolume = curvePointList[index].Volume_L - curveVolumeDifference;
                if (deltaVolume > 0)
                {
                    double deltaTimeSpan =
                        (curvePointList[index].TimeStamp - curvePointList[index - 1].TimeStamp).TotalMilliseconds;
                    // Linear interpolation: with points at 0.10 L / 100 ms and 0.20 L / 150 ms and
                    // an extrapolated volume of 0.12 L, the new point lands at 110 ms.
                    double deltaTimeMilliseconds =
                        (extrapolatedVolume - curveVolumeDifference) /
                         deltaVolume * deltaTimeSpan;
                    newTimeStamp =
                        (curvePointList[index - 1].TimeStamp.AddMilliseconds(
                            deltaTimeMilliseconds));
                }
                // default(DateTime) marks that interpolation was skipped because the two volumes
                // were equal.
                if (newTimeStamp != default(DateTime))
                {
                    CurvePointSpiro curvePoint = new CurvePointSpiro(0, extrapolatedVolume, newTimeStamp);
                    // The point is added to the caller's list before sorting, so the list passed
                    // in also gains it, at its end.
                    curvePointList.Add(curvePoint);
                    curvePointList = curvePointList.OrderBy(p => p.TimeStamp).ToList();
                    // The new point's position in the time-sorted list becomes the reference
                    // index.
                    referencePointIndex = curvePointList.IndexOf(curvePoint);
                }
            }

            return curvePointList;
        }
        /// <summary>
        /// Uses an "as" cast, so any element that is not a CurvePointSpiro becomes a null entry and
        /// the count is kept.
        /// </summary>
        public static List<CurvePointSpiro> TransformCurveToCurveSpiro(this List<CurvePoint> curve)
        {
            List<CurvePointSpiro> tempCurvePoints = new List<CurvePointSpiro>();
            foreach (var point in curve)
            {
                tempCurvePoints.Add(point as CurvePointSpiro);

            }
            return tempCurvePoints;
        }

        /// <summary>
        /// Reads the 60-byte header written by CompressCurvePointsOxi and yields one point per SpO2
        /// sample. Points are produced lazily as the caller enumerates them.
        /// </summary>
        private static IEnumerable<CurvePoint> DecompressOxiCurvePoints(byte[] curvePointsCompressed, DateTime dateAndTime, IEnumerable<Parameter>? parameters)
        {
            int stepTime, lenSpO2, startSpO2, lenArtefact, startArtefact, lenSignal, startSignal;
            int lenVmu, startVmu, lenPosition, startPosition, lenWalkStepIncrement, startWalkStepIncrement, lenPhase, startPhase, lenOxygen, startOxygen, startHr;
            double accelerationK;

            stepTime = Utils.GetIntFromBytes(curvePointsCompressed, 2, 2);

            lenSpO2 = Utils.GetIntFromBytes(curvePointsCompressed, 6, 3);
            startSpO2 = Utils.GetIntFromBytes(curvePointsCompressed, 9, 3);
            // The heart-rate length field at byte 12 is not read; heart rate is read for lenSpO2
            // points, two bytes each.
            startHr = Utils.GetIntFromBytes(curvePointsCompressed, 15, 3);
            lenArtefact = Utils.GetIntFromBytes(curvePointsCompressed, 18, 3);
            startArtefact = Utils.GetIntFromBytes(curvePointsCompressed, 21, 3);
            lenSignal = Utils.GetIntFromBytes(curvePointsCompressed, 24, 3);
            startSignal = Utils.GetIntFromBytes(curvePointsCompressed, 27, 3);
            lenVmu = Utils.GetIntFromBytes(curvePointsCompressed, 30, 3);
            startVmu = Utils.GetIntFromBytes(curvePointsCompressed, 33, 3);
            lenPosition = Utils.GetIntFromBytes(curvePointsCompressed, 36, 3);
            startPosition = Utils.GetIntFromBytes(curvePointsCompressed, 39, 3);
            lenWalkStepIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 42, 3);
            startWalkStepIncrement = Utils.GetIntFromBytes(curvePointsCompressed, 45, 3);
            lenPhase = Utils.GetIntFromBytes(curvePointsCompressed, 48, 3);
            startPhase = Utils.GetIntFromBytes(curvePointsCompressed, 51, 3);
            lenOxygen = Utils.GetIntFromBytes(curvePointsCompressed, 54, 3);
            startOxygen = Utils.GetIntFromBytes(curvePointsCompressed, 57, 3);

            accelerationK = Utils.ACCELERATION_CONSTANT_DEFAULT;

            for (int i = 0; i < lenSpO2; i++)
            {
                byte spo2 = (byte)Utils.GetIntFromBytes(curvePointsCompressed, startSpO2 + i, 1);
                short hr = (short)Utils.GetIntFromBytes(curvePointsCompressed, startHr + i * 2, 2);

                // The time step is in tenths of a second: with stepTime 10, point i is i seconds
                // after dateAndTime, and with 5 it is i × 0.5 s.
                CurvePointOxi curvePointOxi = new CurvePointOxi(dateAndTime.AddSeconds(i * stepTime / 10.0), spo2, hr);
                // Each optional channel is read only when its length is non-zero. Otherwise the
                // point keeps whatever the constructor set.
                if (lenArtefact > 0)
                {
                    curvePointOxi.ArtefactPoint = (byte)Utils.GetIntFromBytes(curvePointsCompressed, startArtefact + i, 1);
                }
                if (lenSignal > 0)
                {
                    curvePointOxi.SignalLevel = (byte)Utils.GetIntFromBytes(curvePointsCompressed, startSignal + i, 1);
                }
                if (lenVmu > 0)
                {
                    float baseInt = Utils.GetIntFromBytes(curvePointsCompressed, startVmu + i, 1);
                    // Undoes the division done when encoding, multiplying the stored byte by the
                    // same constant.
                    curvePointOxi.VMU = baseInt * accelerationK;
                }
                if (lenPosition > 0)
                {
                    curvePointOxi.Position = (PositionCode)Utils.GetIntFromBytes(curvePointsCompressed, startPosition + i, 1);
                }
                if (lenWalkStepIncrement > 0)
                {
                    curvePointOxi.WalkStepIncrement = (byte)Utils.GetIntFromBytes(curvePointsCompressed, startWalkStepIncrement + i, 1);
                }
                if (lenPhase > 0)
                {
                    curvePointOxi.PhaseType = (PhaseType)Utils.GetIntFromBytes(curvePointsCompressed, startPhase + i, 1);
                }
                if (lenOxygen > 0)
                {
                    curvePointOxi.Oxygen = (byte)Utils.GetIntFromBytes(curvePointsCompressed, startOxygen + i, 1);
                }

                yield return curvePointOxi;
            }
        }
    }
}

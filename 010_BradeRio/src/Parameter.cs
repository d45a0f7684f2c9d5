/*
 * Stores one measured value together with the code that identifies it, and converts that value
 * between the device's integer form and a double in the code's standard unit. Every unit-dependent
 * behaviour starts from GetDefaultMeasureUnit: the raw-value constructor, GetValueFromRaw and
 * GetRawFromValue each pick a scale factor from the unit that method returns for the code.
 * GetStringForPresentation instead switches on the code itself to choose a text format. Name,
 * MeasureUnit and ParameterType are computed from Code on every read, so they follow any later
 * change to Code. Nothing is shared between instances; the static converters depend only on their
 * arguments.
 */
using System;

namespace BradeRio
{
    /// <summary>
    /// Holds a code and its value in standard units. Because the unit and display name are derived
    /// rather than stored, the only state an instance carries, and the only state Clone copies, is
    /// Code and MeasuredValue.
    /// </summary>
    [Serializable]
    public class Parameter : ICloneable
    {

        /// <summary>
        /// Leaves Code at the default value of ParameterCode and MeasuredValue at 0; callers set
        /// both properties afterwards.
        /// </summary>
        public Parameter() { }

        /// <summary>
        /// Stores the value as given, with no scaling. A caller passing an int argument binds to
        /// the raw overload below instead. For example, new Parameter(ParameterCode.FEV1, 3) yields
        /// 0.03, not 3.0, because FEV1 is in litres and raw litres are divided by 100.
        /// </summary>
        public Parameter(ParameterCode code, double valueInStandardMeasureUnit)
        {
            Code = code;
            MeasuredValue = valueInStandardMeasureUnit;
        }

        /// <summary>
        /// Takes the integer form used by the device and converts it once, at construction, into
        /// the standard unit.
        /// </summary>
        public Parameter(ParameterCode code, int rawValue)
        {
            Code = code;
            // Scaling depends on the unit GetDefaultMeasureUnit assigns to the code. For example,
            // FEV1 (litres) with raw 345 becomes 3.45, and FEV1FVC (percent) with raw 812 becomes
            // 81.2.
            MeasuredValue = GetValueFromRaw(code, rawValue);
        }

        /// <summary>
        /// Always held in the code's standard unit. A NaN value is displayed as "--" by
        /// GetStringForPresentation.
        /// </summary>
        public double MeasuredValue { get; set; }

        /// <summary>
        /// Changing this after construction does not rescale MeasuredValue; only the derived
        /// properties follow the new code.
        /// </summary>
        public ParameterCode Code { get; set; }

        /// <summary>
        /// Recomputed from Code on each read through the ToCustomString extension, so nothing is
        /// cached.
        /// </summary>
        public string Name => Code.ToCustomString();

        /// <summary>
        /// Derived from the same table that drives raw scaling. A code missing from that table
        /// reports Undefined.
        /// </summary>
        public MeasureUnitCode MeasureUnit => GetDefaultMeasureUnit(Code);

        /// <summary>
        /// returns the value of current parameter, correctly formatted and rounded by defined rules
        /// </summary>
        /// <returns>The selected output value</returns>
        public string GetStringForPresentation()
        {
            // Formats the stored value; the internal overload lets callers format another value
            // with this parameter's rules.
            return GetStringForPresentation(MeasuredValue);
        }

        /// <summary>
        /// Formats any value using the rules of this instance's Code. Format strings without an
        /// explicit culture use the current culture, so separators depend on the thread's culture;
        /// in en-US, 1234.5 formatted with "N2" gives "1,234.50".
        /// </summary>
        internal string GetStringForPresentation(double value)
        {
            // Checked before the switch, so every code, including the rounded ELA branch, shows
            // "--" for a missing value instead of the text "NaN".
            if (double.IsNaN(value))
            {
                return "--";
            }

            // Only two codes get their own format. Every other code, whether or not it is listed
            // below, ends in the shared two-decimal branch.
            switch (Code)
            {
                // One decimal place. For example, 81.234 is shown as "81.2".
                case ParameterCode.FEV1FVC:
                    return value.ToString("N1");

                // Math.Round with no mode rounds midpoints to the even neighbour, so 47.6 becomes
                // "48" and 2.5 becomes "2". The result has no decimals and no group separator.
                case ParameterCode.ELA:
                    return Math.Round(value).ToString();

                // These labels lead to the same return as default, so adding or removing a code
                // here does not change its output. A code such as FVC, which is not listed, still
                // gets two decimals through default.
                case ParameterCode.FREE:
                case ParameterCode.FEV1:
                case ParameterCode.PEF:
                case ParameterCode.FEF75:
                case ParameterCode.FEF2575:
                case ParameterCode.FET:
                case ParameterCode.PEFF:
                case ParameterCode.FVVC:
                case ParameterCode.FVV1:
                case ParameterCode.FEV6:
                case ParameterCode.FEV1FEV6:
                case ParameterCode.FEF25:
                case ParameterCode.FEF50:
                case ParameterCode.VEXT:
                case ParameterCode.FIVC:
                case ParameterCode.FIV1:
                case ParameterCode.FIV1FIVC:
                case ParameterCode.PIF:
                case ParameterCode.FEV1VC:
                case ParameterCode.FEV3FVC:
                case ParameterCode.EVC:
                case ParameterCode.IVC:
                case ParameterCode.IC:
                case ParameterCode.VC:
                case ParameterCode.ERV:
                case ParameterCode.TV:
                case ParameterCode.VTOT:
                case ParameterCode.RR:
                case ParameterCode.TI:
                case ParameterCode.TE:
                case ParameterCode.TVTI:
                case ParameterCode.TITTOT:
                case ParameterCode.MVV:
                case ParameterCode.PEF_Lm:
                case ParameterCode.PIF_Lm:
                case ParameterCode.MVVCALC:
                case ParameterCode.OXI_GENERIC_SPO2MIN:
                case ParameterCode.OXI_GENERIC_SPO2AVG:
                case ParameterCode.OXI_GENERIC_HRMAX:
                case ParameterCode.OXI_GENERIC_HRMIN:
                case ParameterCode.OXI_GENERIC_HRAVG:
                case ParameterCode.OXI_GENERIC_T90:
                case ParameterCode.OXI_GENERIC_T89:
                case ParameterCode.OXI_GENERIC_T40:
                case ParameterCode.OXI_GENERIC_T120:
                case ParameterCode.OXI_GENERIC_BASE:
                case ParameterCode.OXI_GENERIC_DELTAINDEX:
                case ParameterCode.OXI_SLEEP_NUMDESAT:
                case ParameterCode.OXI_SLEEP_AVGDESATLEN:
                case ParameterCode.OXI_SLEEP_MAXDESATLEN:
                case ParameterCode.OXI_SLEEP_ODI:
                case ParameterCode.OXI_SLEEP_MINSATUR:
                case ParameterCode.OXI_SLEEP_AVGDROPS:
                case ParameterCode.OXI_SLEEP_MAXDROP:
                case ParameterCode.OXI_GENERIC_T88:
                case ParameterCode.OXI_GENERIC_T87:
                case ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS:
                case ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS:
                case ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS:
                case ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS:
                case ParameterCode.OXI_GENERIC_LOWSPO2EVENTS:
                case ParameterCode.OXI_GENERIC_SPO2MAX:
                case ParameterCode.OXI_GENERIC_BASEBPM:
                case ParameterCode.OXI_GENERIC_T5:
                case ParameterCode.PEFTIME:
                case ParameterCode.FEV05:
                case ParameterCode.FEV05PERCENT:
                case ParameterCode.FEV075:
                case ParameterCode.FEV075PERCENT:
                case ParameterCode.FEV2:
                case ParameterCode.FEV2PERCENT:
                case ParameterCode.FEF7585:
                case ParameterCode.FIF25:
                case ParameterCode.FIF50:
                case ParameterCode.FIF75:
                case ParameterCode.R50:
                case ParameterCode.IRV:
                case ParameterCode.FEV1PEF:
                case ParameterCode.FEV1FEV05:
                case ParameterCode.OXI_SLEEP_NOD89EVENTS:
                case ParameterCode.OXI_SLEEP_NOD89DURATION:
                case ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME:
                case ParameterCode.OXI_SLEEP_NOD85EVENTS:
                case ParameterCode.OXI_SLEEP_NOD85DURATION:
                case ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME:
                case ParameterCode.OXI_SLEEP_NOD4EVENTS:
                case ParameterCode.OXI_SLEEP_NOD4DURATION:
                case ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME:
                case ParameterCode.FEV6FVC:
                case ParameterCode.FEV6VC:
                case ParameterCode.IT:
                case ParameterCode.FVVC2:
                case ParameterCode.FVV12:
                case ParameterCode.PEFF2:
                case ParameterCode.FVV6:
                case ParameterCode.FVV62:
                case ParameterCode.VCC2:
                case ParameterCode.TPEF:
                case ParameterCode.FEV7585:
                case ParameterCode.EI:
                case ParameterCode.RFEV:
                case ParameterCode.RSI:
                case ParameterCode.VE:
                case ParameterCode.VTTI:
                case ParameterCode.TETI:
                case ParameterCode.OXI_6MWT_AUC:
                case ParameterCode.PATIENT_HEIGHT:
                case ParameterCode.PATIENT_WEIGHT:
                case ParameterCode.PATIENT_POSITION:
                case ParameterCode.OXI_GENERIC_STEPS:
                case ParameterCode.OXI_GENERIC_VMU:
                case ParameterCode.SET:
                case ParameterCode.SIT:
                case ParameterCode.DTPEF:
                case ParameterCode.T0_EXP:
                case ParameterCode.OXI_6WT_BASELINE_SPO2MAX:
                case ParameterCode.OXI_6WT_BASELINE_SPO2MIN:
                case ParameterCode.OXI_6WT_BASELINE_SPO2AVG:
                case ParameterCode.OXI_6WT_BASELINE_HRMAX:
                case ParameterCode.OXI_6WT_BASELINE_HRMIN:
                case ParameterCode.OXI_6WT_BASELINE_HRAVG:
                case ParameterCode.OXI_6WT_BASELINE_T90:
                case ParameterCode.OXI_6WT_BASELINE_T89:
                case ParameterCode.OXI_6WT_BASELINE_T40:
                case ParameterCode.OXI_6WT_BASELINE_T120:
                case ParameterCode.OXI_6WT_BASELINE_DELTAINDEX:
                case ParameterCode.OXI_6WT_BASELINE_T88:
                case ParameterCode.OXI_6WT_BASELINE_T87:
                case ParameterCode.OXI_6WT_BASELINE_TACHYCARDIAEVENTS:
                case ParameterCode.OXI_6WT_BASELINE_BRADYCARDIAEVENTS:
                case ParameterCode.OXI_6WT_BASELINE_TACHY_TIME_SECONDS:
                case ParameterCode.OXI_6WT_BASELINE_BRADY_TIME_SECONDS:
                case ParameterCode.OXI_6WT_BASELINE_T5:
                case ParameterCode.OXI_6WT_WALK_SPO2MAX:
                case ParameterCode.OXI_6WT_WALK_SPO2MIN:
                case ParameterCode.OXI_6WT_WALK_SPO2AVG:
                case ParameterCode.OXI_6WT_WALK_HRMAX:
                case ParameterCode.OXI_6WT_WALK_HRMIN:
                case ParameterCode.OXI_6WT_WALK_HRAVG:
                case ParameterCode.OXI_6WT_WALK_T90:
                case ParameterCode.OXI_6WT_WALK_T89:
                case ParameterCode.OXI_6WT_WALK_T40:
                case ParameterCode.OXI_6WT_WALK_T120:
                case ParameterCode.OXI_6WT_WALK_DELTAINDEX:
                case ParameterCode.OXI_6WT_WALK_T88:
                case ParameterCode.OXI_6WT_WALK_T87:
                case ParameterCode.OXI_6WT_WALK_TACHYCARDIAEVENTS:
                case ParameterCode.OXI_6WT_WALK_BRADYCARDIAEVENTS:
                case ParameterCode.OXI_6WT_WALK_TACHY_TIME_SECONDS:
                case ParameterCode.OXI_6WT_WALK_BRADY_TIME_SECONDS:
                case ParameterCode.OXI_6WT_WALK_T5:
                case ParameterCode.OXI_6WT_POSTWALK_SPO2MAX:
                case ParameterCode.OXI_6WT_POSTWALK_SPO2MIN:
                case ParameterCode.OXI_6WT_POSTWALK_SPO2AVG:
                case ParameterCode.OXI_6WT_POSTWALK_HRMAX:
                case ParameterCode.OXI_6WT_POSTWALK_HRMIN:
                case ParameterCode.OXI_6WT_POSTWALK_HRAVG:
                case ParameterCode.OXI_6WT_POSTWALK_T90:
                case ParameterCode.OXI_6WT_POSTWALK_T89:
                case ParameterCode.OXI_6WT_POSTWALK_T40:
                case ParameterCode.OXI_6WT_POSTWALK_T120:
                case ParameterCode.OXI_6WT_POSTWALK_DELTAINDEX:
                case ParameterCode.OXI_6WT_POSTWALK_T88:
                case ParameterCode.OXI_6WT_POSTWALK_T87:
                case ParameterCode.OXI_6WT_POSTWALK_TACHYCARDIAEVENTS:
                case ParameterCode.OXI_6WT_POSTWALK_BRADYCARDIAEVENTS:
                case ParameterCode.OXI_6WT_POSTWALK_TACHY_TIME_SECONDS:
                case ParameterCode.OXI_6WT_POSTWALK_BRADY_TIME_SECONDS:
                case ParameterCode.OXI_6WT_POSTWALK_T5:
                case ParameterCode.OXI_6WT_BASELINE_TIME:
                case ParameterCode.OXI_6WT_WALK_TIME:
                case ParameterCode.OXI_6WT_POSTWALK_TIME:
                case ParameterCode.OXI_6WT_T2_PERCENT:
                case ParameterCode.OXI_6WT_T2_TIMESEC:
                case ParameterCode.OXI_6WT_T4_PERCENT:
                case ParameterCode.OXI_6WT_T4_TIMESEC:
                case ParameterCode.OXI_6WT_DISTANCE_PREDICTED:
                case ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN:
                case ParameterCode.OXI_6WT_AUC:
                case ParameterCode.OXI_6WT_O2GAP:
                case ParameterCode.OXI_BASELINE_LOWSPO2EVENTS:
                case ParameterCode.OXI_WALK_LOWSPO2EVENTS:
                case ParameterCode.OXI_POSTWALK_LOWSPO2EVENTS:
                case ParameterCode.OXI_WALK_SPO2_START:
                case ParameterCode.OXI_WALK_SPO2_END:
                case ParameterCode.OXI_WALK_BPM_START:
                case ParameterCode.OXI_WALK_BPM_END:
                case ParameterCode.OXI_WALK_STEPS:
                case ParameterCode.OXI_SLEEP_SUPINE_ODI:
                case ParameterCode.OXI_SLEEP_NON_SUPINE_ODI:
                case ParameterCode.OXI_SLEEP_DESAT_AVG:
                case ParameterCode.OXI_SLEEP_HR_VAR_NUM:
                case ParameterCode.OXI_SLEEP_HR_INDEX:
                case ParameterCode.ESI:
                case ParameterCode.VEXT_P:
                case ParameterCode.FEF0212:
                // Two decimals with group separators. For example, 3.456 is shown as "3.46".
                default:
                    return value.ToString("N2");
            }
        }

        /// <summary>
        /// MemberwiseClone copies both backing fields, so later assignments to the copy's Code or
        /// MeasuredValue leave the original unchanged.
        /// </summary>
        public object Clone() { return this.MemberwiseClone(); }

        /// <summary>
        /// converts the integer rounded value used by device and basic layer into a double value
        /// </summary>
        /// <returns>The standard measure unit equivalent value</returns>
        public static double GetValueFromRaw(ParameterCode parameterCode, int rawValue)
        {
            // The scale factor is chosen by unit, not by code. Changing a code's unit in
            // GetDefaultMeasureUnit therefore changes how its raw values are read and written. The
            // inverse conversion in GetRawFromValue has to keep the same factors.
            switch (GetDefaultMeasureUnit(parameterCode))
            {
                // Raw values carry two implied decimals. Undefined is included, so every code
                // absent from the unit table, and counts such as OXI_SLEEP_NUMDESAT, are also
                // divided by 100. For example, raw 7 becomes 0.07.
                case MeasureUnitCode.L:
                case MeasureUnitCode.Lsec:
                case MeasureUnitCode.sec:
                case MeasureUnitCode.BreathsMin:
                case MeasureUnitCode.Undefined:
                    return (double)rawValue / 100;                    

                // One implied decimal. For example, heart rate raw 723 becomes 72.3. This also
                // covers the 6WT time codes and the baseline, walk and post-walk low-SpO2 event
                // codes, because the unit table marks them as Percent.
                case MeasureUnitCode.Percent:
                case MeasureUnitCode.bpm:
                    return (double)rawValue / 10;                   
                // Only MVV, MVVCALC and VE are scaled. For example, MVV raw 1234 gives 123.4. VE
                // raw 126 gives 12.6, which rounds to 13; VE raw 125 gives 12.5, which rounds to
                // 12 under round-half-to-even.
                case MeasureUnitCode.Lmin:
                    if(parameterCode == ParameterCode.MVV || parameterCode == ParameterCode.MVVCALC)
                        return (double)rawValue / 10; // devices sends maximum three digits, Lmin max value is 999 and not 9999.
                    else if(parameterCode == ParameterCode.VE)
                        return (int)Math.Round(((double)rawValue / 10), 0); // Host Software display VE in l/min with 0 digits only
                    // Other Lmin codes, such as PEF_Lm and PIF_Lm, leave the switch here and reach
                    // the final return unscaled.
                    break;
                // Units not listed above (mL, Years, msec, cm, kg) pass through unchanged. For
                // example, VEXT raw 150 stays 150.
                default:
                    return(double)rawValue;
            }
            // Reached only from the Lmin break, so PEF_Lm raw 300 returns 300.0.
            return rawValue;
        }

        /// <summary>
        /// converts the double value (double has decimals) into integer value
        /// </summary>
        /// <returns>The integer value rounded and comma-shifted by the right amount of positions</returns>
        public static int GetRawFromValue(ParameterCode parameterCode, double value)
        {
            // Mirrors the unit cases of GetValueFromRaw. Each scaled branch multiplies by the same
            // factor, passes the product to ParametersUtility.TruncateAndRound with 0 as its
            // second argument, and casts the result to int.
            switch (GetDefaultMeasureUnit(parameterCode))
            {
                // Two implied decimals, matching the division by 100 on the way in. For example,
                // 3.45 litres is passed on as 345.0 before rounding.
                case MeasureUnitCode.L:
                case MeasureUnitCode.Lsec:
                case MeasureUnitCode.sec:
                case MeasureUnitCode.BreathsMin:
                case MeasureUnitCode.Undefined:
                    return (int)ParametersUtility.TruncateAndRound(value * 100, 0);  
                // One implied decimal. For example, 81.2 percent is passed on as 812.0.
                case MeasureUnitCode.Percent:
                case MeasureUnitCode.bpm:
                    return (int)ParametersUtility.TruncateAndRound(value * 10, 0);                  
                // MVV, MVVCALC and VE are multiplied by 10. Because GetValueFromRaw rounds VE to a
                // whole number, a raw VE of 125 read in as 12 is written back as 120, not 125.
                case MeasureUnitCode.Lmin:
                    if (parameterCode == ParameterCode.MVV || parameterCode == ParameterCode.MVVCALC)
                        return (int)ParametersUtility.TruncateAndRound(value * 10, 0); // devices sends maximum three digits, Lmin max value is 999 and not 9999.
                    else if (parameterCode == ParameterCode.VE)
                        return (int)ParametersUtility.TruncateAndRound(value * 10, 0);
                    // Any other Lmin code leaves the switch and is truncated by the final cast,
                    // matching the unscaled read in GetValueFromRaw.
                    break;
                // The cast truncates toward zero without rounding. For example, a height of 172.9
                // cm becomes 172.
                default:
                    return (int)value;
            }
            // Reached only from the Lmin break above.
            return (int)value;
        }

        /// <summary>
        /// Derived from Code on every read through ParameterEnumExtension, like Name.
        /// </summary>
        public ParameterType ParameterType => ParameterEnumExtension.GetParameterType(Code);

        /// <summary>
        /// This table is the single source of each code's unit. Both raw converters, the raw
        /// constructor and the MeasureUnit property rely on it, so an edit here changes scaling as
        /// well as the reported unit.
        /// </summary>
        public static MeasureUnitCode GetDefaultMeasureUnit(ParameterCode ParamCode)
        {
            // Each case returns directly. Codes without a case, for example FVVC, PEFF, TPEF or
            // FEV6FVC, fall to default and get Undefined, which the raw converters scale by 100.
            switch (ParamCode)
            {
                case ParameterCode.FVC:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV1:
                    return MeasureUnitCode.L;
                case ParameterCode.PEF:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FEF75:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FEF2575:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FET:
                    return MeasureUnitCode.sec;
                case ParameterCode.FEV1FVC:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FEV6:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV3:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV1FEV6:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FEF25:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FEF50:
                    return MeasureUnitCode.Lsec;
                // Millilitres have no case in the raw converters, so VEXT values pass through
                // unscaled, while VEXT_P is a percentage with one implied decimal.
                case ParameterCode.VEXT:
                    return MeasureUnitCode.mL;
                case ParameterCode.VEXT_P:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FIVC:
                    return MeasureUnitCode.L;
                case ParameterCode.FIV1:
                    return MeasureUnitCode.L;
                case ParameterCode.FIV1FIVC:
                    return MeasureUnitCode.Percent;
                case ParameterCode.PIF:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FEV1VC:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FEV3FVC:
                    return MeasureUnitCode.Percent;
                case ParameterCode.EVC:
                    return MeasureUnitCode.L;
                case ParameterCode.IVC:
                    return MeasureUnitCode.L;
                case ParameterCode.IC:
                    return MeasureUnitCode.L;
                case ParameterCode.VC:
                    return MeasureUnitCode.L;
                case ParameterCode.ERV:
                    return MeasureUnitCode.L;
                case ParameterCode.TV:
                    return MeasureUnitCode.L;
                case ParameterCode.VE:
                    return MeasureUnitCode.Lmin;
                case ParameterCode.RR:
                    return MeasureUnitCode.BreathsMin;
                case ParameterCode.TI:
                    return MeasureUnitCode.sec;
                case ParameterCode.TE:
                    return MeasureUnitCode.sec;
                case ParameterCode.TVTI:
                    return MeasureUnitCode.Lsec;
                // Undefined here still carries a meaning downstream: it selects the divide-by-100
                // branch in GetValueFromRaw.
                case ParameterCode.TITTOT:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.MVV:
                    return MeasureUnitCode.Lmin;
                case ParameterCode.PEF_Lm:
                    return MeasureUnitCode.Lmin;
                case ParameterCode.PIF_Lm:
                    return MeasureUnitCode.Lmin;
                // Years is not scaled by the raw converters. ELA is also the one code whose
                // display is rounded to a whole number.
                case ParameterCode.ELA:
                    return MeasureUnitCode.Years;
                case ParameterCode.MVVCALC:
                    return MeasureUnitCode.Lmin;
                case ParameterCode.OXI_GENERIC_SPO2MAX:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_SPO2MIN:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_SPO2AVG:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_HRMAX:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_GENERIC_HRMIN:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_GENERIC_HRAVG:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_GENERIC_T90:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_T89:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_T40:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_T120:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_BASE:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_DELTAINDEX:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_SLEEP_NUMDESAT:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_SLEEP_AVGDESATLEN:
                    return MeasureUnitCode.sec;
                case ParameterCode.OXI_SLEEP_MAXDESATLEN:
                    return MeasureUnitCode.sec;
                case ParameterCode.OXI_SLEEP_ODI:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_SLEEP_MINSATUR:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_SLEEP_AVGDROPS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_SLEEP_MAXDROP:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_T88:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_T87:
                    return MeasureUnitCode.Percent;
                // Event counts are Undefined and so are read with two implied decimals, whereas
                // the three phase-specific low-SpO2 event codes further down are Percent and use
                // one.
                case ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_GENERIC_LOWSPO2EVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_GENERIC_BASEBPM:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_GENERIC_T5:
                    return MeasureUnitCode.Percent;
                // Milliseconds are not scaled, so PEFTIME raw values pass through as whole
                // numbers.
                case ParameterCode.PEFTIME:
                    return MeasureUnitCode.msec;
                case ParameterCode.FEV05:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV05PERCENT:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FEV075:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV075PERCENT:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FEV2:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV2PERCENT:
                    return MeasureUnitCode.Percent;
                case ParameterCode.FEF7585:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FIF25:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FIF50:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.FIF75:
                    return MeasureUnitCode.Lsec;
                case ParameterCode.R50:
                    return MeasureUnitCode.Percent;
                case ParameterCode.IRV:
                    return MeasureUnitCode.L;
                case ParameterCode.FEV1PEF:
                    return MeasureUnitCode.sec;
                case ParameterCode.FEV1FEV05:
                    return MeasureUnitCode.Percent;
                // Height and weight fall to the default branch of both converters, so they are
                // read unscaled and written back truncated.
                case ParameterCode.PATIENT_HEIGHT:
                    return MeasureUnitCode.cm;
                case ParameterCode.PATIENT_WEIGHT:
                    return MeasureUnitCode.kg;
                case ParameterCode.OXI_6WT_BASELINE_SPO2MAX:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_SPO2MIN:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_SPO2AVG:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_HRMAX:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_BASELINE_HRMIN:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_BASELINE_HRAVG:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_BASELINE_T87:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_T88:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_T89:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_T90:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_T40:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_T120:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_DELTAINDEX:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_BASELINE_BRADYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_BASELINE_TACHYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_BASELINE_BRADY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_TACHY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_BASELINE_T5:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_SPO2MAX:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_SPO2MIN:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_SPO2AVG:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_HRMAX:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_WALK_HRMIN:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_WALK_HRAVG:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_WALK_T87:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_T88:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_T89:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_T90:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_T40:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_T120:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_DELTAINDEX:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_WALK_BRADYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_WALK_TACHYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_WALK_BRADY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_TACHY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_T5:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_SPO2MAX:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_SPO2MIN:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_SPO2AVG:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_HRMAX:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_POSTWALK_HRMIN:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_POSTWALK_HRAVG:
                    return MeasureUnitCode.bpm;
                case ParameterCode.OXI_6WT_POSTWALK_T87:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_T88:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_T89:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_T90:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_T40:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_T120:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_DELTAINDEX:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_POSTWALK_BRADYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_POSTWALK_TACHYCARDIAEVENTS:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_POSTWALK_BRADY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_TACHY_TIME_SECONDS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_T5:
                    return MeasureUnitCode.Percent;
                // The three phase time codes and the T2/T4 time codes are marked Percent, so their
                // raw values are divided by 10.
                case ParameterCode.OXI_6WT_BASELINE_TIME:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_WALK_TIME:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_POSTWALK_TIME:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_T2_PERCENT:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_T2_TIMESEC:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_T4_PERCENT:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_T4_TIMESEC:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_6WT_DISTANCE_PREDICTED:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_AUC:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_6WT_O2GAP:
                    return MeasureUnitCode.Undefined;
                case ParameterCode.OXI_BASELINE_LOWSPO2EVENTS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_WALK_LOWSPO2EVENTS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.OXI_POSTWALK_LOWSPO2EVENTS:
                    return MeasureUnitCode.Percent;
                case ParameterCode.SET:
                    return MeasureUnitCode.sec;
                case ParameterCode.SIT:
                    return MeasureUnitCode.sec;
                case ParameterCode.FEF0212:
                    return MeasureUnitCode.Lsec;
                // Any code not listed reports Undefined, which is both what MeasureUnit returns
                // and what selects the two-implied-decimal scaling.
                default:
                    return MeasureUnitCode.Undefined;
            }
        }
    }
}

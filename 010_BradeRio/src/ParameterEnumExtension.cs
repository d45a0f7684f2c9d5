/*
 * Sorts each ParameterCode into a test category and an oximetry sub-type, turns parameter codes
 * into display labels, and turns MeasureUnitCode values into unit labels. All four members are
 * extension methods, each made of one switch over its argument. They keep no state, so they can be
 * called in any order. GetParameterType and GetOxiParameterType list the same OXI_SLEEP and
 * six-minute-walk codes, and every code the second puts in OxiSleep or Oxi6MWT is reported as
 * TestOxi by the first. Parameter labels mostly come from resParameters, unit labels are string
 * literals, and both ToCustomString overloads fall back to the enum name when no case matches.
 */
using BradeRio.Properties;
namespace BradeRio;

/// <summary>
/// Has no fields, only static extension methods, so callers write code.GetParameterType() or
/// unit.ToCustomString() directly on an enum value. The compiler picks the ToCustomString overload
/// from the static type of the receiver.
/// </summary>
public static class ParameterEnumExtension
{
    /// <summary>
    /// ParameterType
    /// </summary>
    public static ParameterType GetParameterType(this ParameterCode parameterCode)
    {
        // The result depends only on which case list holds the code. Blocks of the same type are
        // split and interleaved, so TestFvc, for example, is returned from several places. Moving
        // a label between blocks of the same type changes nothing. C# rejects duplicate case
        // labels, so a code can appear in at most one block. Example: FEF0212 near the bottom
        // yields TestFvc, the same as FVC at the top.
        switch (parameterCode)
        {
            // FREE gets the same NotDefined that the default would give. This case only makes
            // FREE's category explicit, and removing it would not change the result.
            case ParameterCode.FREE:
                return ParameterType.NotDefined;
            /////////////////////////////
            //PARAMETRI DI TIPO TestFvc
            /////////////////////////////
            case ParameterCode.FVC:
            // Every stacked label from FVC down to VEXT_P falls through to one return. A new code
            // joins this category by adding a label above that return, and its position in the
            // stack does not matter.
            case ParameterCode.FEV1:
            case ParameterCode.PEF:
            case ParameterCode.FEF75:
            case ParameterCode.FEF2575:
            case ParameterCode.FET:
            case ParameterCode.PEFF:
            case ParameterCode.FVVC:
            case ParameterCode.FVV1:
            case ParameterCode.FEV1FVC:
            case ParameterCode.FEV6:
            case ParameterCode.FEV3:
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
            case ParameterCode.VEXT_P:
                return ParameterType.TestFvc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestVc
            /////////////////////////////
            case ParameterCode.EVC:
            // SET and SIT are classed as TestVc here. ToCustomString has no case for them, so
            // their display label is the bare enum name from its default branch.
            case ParameterCode.IVC:
            case ParameterCode.IC:
            case ParameterCode.VC:
            case ParameterCode.ERV:
            case ParameterCode.TV:
            case ParameterCode.RR:
            case ParameterCode.TI:
            case ParameterCode.TE:
            case ParameterCode.TVTI:
            case ParameterCode.TITTOT:
            case ParameterCode.VE:
            case ParameterCode.VTTI:
            case ParameterCode.TETI:
            case ParameterCode.SET:
            case ParameterCode.SIT:
                return ParameterType.TestVc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestMvv
            /////////////////////////////
            case ParameterCode.MVV:
                // MVV is the only code that yields TestMvv. Code filtering for that type sees
                // exactly one parameter.
                return ParameterType.TestMvv;
            /////////////////////////////
            //PARAMETRI DI TIPO TestFvc
            /////////////////////////////
            case ParameterCode.PEF_Lm:
            // MVVCALC is classed as TestFvc, not TestMvv, so a TestMvv filter never includes it.
            // PEF_Lm, PIF_Lm and ELA share this return.
            case ParameterCode.PIF_Lm:
            case ParameterCode.ELA:
            case ParameterCode.MVVCALC:
                return ParameterType.TestFvc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestOxi
            /////////////////////////////
            case ParameterCode.OXI_GENERIC_SPO2MAX:
            // None of these generic oximetry codes has a case in GetOxiParameterType. They reach
            // its default there and come back as OxiMonitor.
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
            case ParameterCode.OXI_GENERIC_T88:
            case ParameterCode.OXI_GENERIC_T87:
            case ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS:
            case ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS:
            case ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS:
            case ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS:
            case ParameterCode.OXI_GENERIC_LOWSPO2EVENTS:
            case ParameterCode.OXI_GENERIC_BASEBPM:
            case ParameterCode.OXI_GENERIC_T5:
                return ParameterType.TestOxi;
            /////////////////////////////
            //PARAMETRI DI TIPO TestFvc
            /////////////////////////////
            case ParameterCode.PEFTIME:
            // A further set of spirometry codes, including the FEV05, FEV075 and FEV2 pairs, which
            // GetParameterType places in the same TestFvc category as the first block.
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
                return ParameterType.TestFvc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestVc
            /////////////////////////////
            case ParameterCode.IRV:
                // IRV is the only code in this block and joins the earlier TestVc group through
                // its own return.
                return ParameterType.TestVc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestFvc
            /////////////////////////////
            case ParameterCode.FEV1PEF:
            // FEV1PEF and FEV1FEV05 are TestFvc here. Each has its own label case in
            // ToCustomString.
            case ParameterCode.FEV1FEV05:
                return ParameterType.TestFvc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestOxi
            /////////////////////////////
            case ParameterCode.OXI_SLEEP_NUMDESAT:
            // This list holds the same OXI_SLEEP codes as the OxiSleep group in
            // GetOxiParameterType. A new sleep code added here but not there would be TestOxi yet
            // sub-typed OxiMonitor.
            case ParameterCode.OXI_SLEEP_AVGDESATLEN:
            case ParameterCode.OXI_SLEEP_MAXDESATLEN:
            case ParameterCode.OXI_SLEEP_ODI:
            case ParameterCode.OXI_SLEEP_MINSATUR:
            case ParameterCode.OXI_SLEEP_AVGDROPS:
            case ParameterCode.OXI_SLEEP_MAXDROP:
            case ParameterCode.OXI_SLEEP_NOD89EVENTS:
            case ParameterCode.OXI_SLEEP_NOD89DURATION:
            case ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME:
            case ParameterCode.OXI_SLEEP_NOD85EVENTS:
            case ParameterCode.OXI_SLEEP_NOD85DURATION:
            case ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME:
            case ParameterCode.OXI_SLEEP_NOD4EVENTS:
            case ParameterCode.OXI_SLEEP_NOD4DURATION:
            case ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME:
            case ParameterCode.OXI_SLEEP_SUPINE_ODI:
            case ParameterCode.OXI_SLEEP_NON_SUPINE_ODI:
            case ParameterCode.OXI_SLEEP_DESAT_AVG:
            case ParameterCode.OXI_SLEEP_HR_VAR_NUM:
            case ParameterCode.OXI_SLEEP_HR_INDEX:
                return ParameterType.TestOxi;
            /////////////////////////////
            //OXI_6WT_*
            /////////////////////////////
            case ParameterCode.OXI_6WT_BASELINE_SPO2MAX:
            // The BASELINE, WALK and POSTWALK lists below mirror the Oxi6MWT group in
            // GetOxiParameterType code for code. Both switches need the same edit when a walk-test
            // code is added.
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

            // Walk-phase codes have the same eighteen measures as the baseline list above, with
            // the phase in the name.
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

            // Post-walk codes repeat the same measures for the third phase. They share the single
            // TestOxi return at the end of this block.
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
            // The phase durations, T2 and T4 figures, predicted distances, AUC and O2GAP also
            // belong to this block. They are therefore treated as six-minute-walk codes in
            // GetOxiParameterType.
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
            // Codes from OXI_BASELINE_LOWSPO2EVENTS to OXI_WALK_STEPS lack the 6WT prefix but sit
            // in this block and in the Oxi6MWT list. Grouping follows these lists, not the name
            // prefix.
            case ParameterCode.OXI_BASELINE_LOWSPO2EVENTS:
            case ParameterCode.OXI_WALK_LOWSPO2EVENTS:
            case ParameterCode.OXI_POSTWALK_LOWSPO2EVENTS:
            case ParameterCode.OXI_WALK_SPO2_START:
            case ParameterCode.OXI_WALK_SPO2_END:
            case ParameterCode.OXI_WALK_BPM_START:
            case ParameterCode.OXI_WALK_BPM_END:
            case ParameterCode.OXI_WALK_STEPS:
                return ParameterType.TestOxi;
            /////////////////////////////
            //PARAMETRI DI TIPO TestFvc
            /////////////////////////////
            case ParameterCode.FEV6FVC:
            // Adds more spirometry codes, including IT, EI and RFEV, to TestFvc. Their labels come
            // from the block that ToCustomString heads as v2.0.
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
                return ParameterType.TestFvc;
            /////////////////////////////
            //PARAMETRI DI TIPO TestOxi
            /////////////////////////////
            case ParameterCode.OXI_6MWT_AUC:
                // OXI_6MWT_AUC is TestOxi here but absent from the Oxi6MWT list.
                // GetOxiParameterType therefore returns OxiMonitor for it, while OXI_6WT_AUC
                // returns Oxi6MWT.
                return ParameterType.TestOxi;

            // The three patient codes are the only ones that yield Antropomethric. That spelling
            // is the enum member as defined.
            case ParameterCode.PATIENT_HEIGHT:
            case ParameterCode.PATIENT_WEIGHT:
            case ParameterCode.PATIENT_POSITION:
                return ParameterType.Antropomethric;

            case ParameterCode.FEF0212:
                // FEF0212 stands alone but shares the TestFvc result of the other spirometry
                // blocks.
                return ParameterType.TestFvc;
            // Catches any member without a label above and any number cast to ParameterCode that
            // matches no member. No exception is thrown; the caller gets NotDefined.
            default:
                return ParameterType.NotDefined;
        }
    }
    /// <summary>
    /// GetOxiParameterType
    /// </summary>
    public static TrialSubTypeCode GetOxiParameterType(this ParameterCode parameterCode)
    {
        // Only two groups are listed, and everything else reaches the default. So FVC, FREE and
        // the anthropometric codes also return OxiMonitor. The result only separates sleep and
        // walk codes from all others, and telling an oximetry code from a non-oximetry one needs
        // GetParameterType. Example: FVC gives OxiMonitor, OXI_SLEEP_ODI gives OxiSleep.
        switch (parameterCode)
        {
            /////////////////////////////
            //OXI_SLEEP
            /////////////////////////////
            case ParameterCode.OXI_SLEEP_NUMDESAT:
            // Same sleep codes as the matching TestOxi block in GetParameterType. The two lists
            // must stay identical for the sub-type to agree with the type.
            case ParameterCode.OXI_SLEEP_AVGDESATLEN:
            case ParameterCode.OXI_SLEEP_MAXDESATLEN:
            case ParameterCode.OXI_SLEEP_ODI:
            case ParameterCode.OXI_SLEEP_MINSATUR:
            case ParameterCode.OXI_SLEEP_AVGDROPS:
            case ParameterCode.OXI_SLEEP_MAXDROP:
            case ParameterCode.OXI_SLEEP_NOD89EVENTS:
            case ParameterCode.OXI_SLEEP_NOD89DURATION:
            case ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME:
            case ParameterCode.OXI_SLEEP_NOD85EVENTS:
            case ParameterCode.OXI_SLEEP_NOD85DURATION:
            case ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME:
            case ParameterCode.OXI_SLEEP_NOD4EVENTS:
            case ParameterCode.OXI_SLEEP_NOD4DURATION:
            case ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME:
            case ParameterCode.OXI_SLEEP_SUPINE_ODI:
            case ParameterCode.OXI_SLEEP_NON_SUPINE_ODI:
            case ParameterCode.OXI_SLEEP_DESAT_AVG:
            case ParameterCode.OXI_SLEEP_HR_VAR_NUM:
            case ParameterCode.OXI_SLEEP_HR_INDEX:
                return TrialSubTypeCode.OxiSleep;
            /////////////////////////////
            //OXI_6WT_*
            /////////////////////////////
            case ParameterCode.OXI_6WT_BASELINE_SPO2MAX:
            // Baseline, walk and post-walk lists match those in GetParameterType label for label.
            // They all fall through to the one Oxi6MWT return below.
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
            // The phase times, T2 and T4 values, predicted distance pair, AUC and O2GAP share the
            // Oxi6MWT result with the per-phase measures.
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
            // These unprefixed low-SpO2 and walk start/end codes are sorted as Oxi6MWT only
            // because they are listed here.
            case ParameterCode.OXI_BASELINE_LOWSPO2EVENTS:
            case ParameterCode.OXI_WALK_LOWSPO2EVENTS:
            case ParameterCode.OXI_POSTWALK_LOWSPO2EVENTS:
            case ParameterCode.OXI_WALK_SPO2_START:
            case ParameterCode.OXI_WALK_SPO2_END:
            case ParameterCode.OXI_WALK_BPM_START:
            case ParameterCode.OXI_WALK_BPM_END:
            case ParameterCode.OXI_WALK_STEPS:
                return TrialSubTypeCode.Oxi6MWT;
            /////////////////////////////
            //OXI_GENERIC
            /////////////////////////////
            default:
                // The OXI_GENERIC codes and OXI_6MWT_AUC have no case and arrive here. So does
                // every non-oximetry code, since the default does not check the category.
                return TrialSubTypeCode.OxiMonitor;
        }
    }

    /// <summary>
    /// ToCustomString
    /// </summary>
    public static string ToCustomString(this ParameterCode parameterCode)
    {
        // Most cases return the same-named property of resParameters, so the label text comes from
        // there and can differ from the enum name. The block headings are out of step with
        // GetParameterType, for example VTTI and TETI sit in the v2.0 block, but headings and
        // order have no effect on the result.
        switch (parameterCode)
        {
            // FREE returns a literal rather than a resParameters property, so its label stays
            // "FREE" whatever the other labels are.
            case ParameterCode.FREE:
                return "FREE";
            case ParameterCode.FVC:
                return resParameters.FVC;
            case ParameterCode.FEV1:
                return resParameters.FEV1;
            case ParameterCode.PEF:
                return resParameters.PEF;
            case ParameterCode.FEF75:
                return resParameters.FEF75;
            case ParameterCode.FEF2575:
                return resParameters.FEF2575;
            case ParameterCode.FET:
                return resParameters.FET;
            case ParameterCode.PEFF:
                return resParameters.PEFF;
            case ParameterCode.FVVC:
                return resParameters.FVVC;
            case ParameterCode.FVV1:
                return resParameters.FVV1;
            case ParameterCode.FEV1FVC:
                return resParameters.FEV1FVC;
            case ParameterCode.FEV6:
                return resParameters.FEV6;
            case ParameterCode.FEV3:
                return resParameters.FEV3;
            case ParameterCode.FEV1FEV6:
                return resParameters.FEV1FEV6;
            case ParameterCode.FEF25:
                return resParameters.FEF25;
            case ParameterCode.FEF50:
                return resParameters.FEF50;
            case ParameterCode.VEXT:
                return resParameters.VEXT;
            // VEXT_P has its own property, separate from VEXT, so the two codes can carry
            // different text.
            case ParameterCode.VEXT_P:
                return resParameters.VEXT_P;
            case ParameterCode.FIVC:
                return resParameters.FIVC;
            case ParameterCode.FIV1:
                return resParameters.FIV1;
            case ParameterCode.FIV1FIVC:
                return resParameters.FIV1FIVC;
            case ParameterCode.PIF:
                return resParameters.PIF;
            case ParameterCode.FEV1VC:
                return resParameters.FEV1VC;
            case ParameterCode.FEV3FVC:
                return resParameters.FEV3FVC;
            /////////////////////////
            //PARAMETRI DI TIPO TestVC
            /////////////////////////
            case ParameterCode.EVC:
                // The TestVc codes from EVC to TITTOT each return their own property. SET and SIT
                // have no case here.
                return resParameters.EVC;
            case ParameterCode.IVC:
                return resParameters.IVC;
            case ParameterCode.IC:
                return resParameters.IC;
            case ParameterCode.VC:
                return resParameters.VC;
            case ParameterCode.ERV:
                return resParameters.ERV;
            case ParameterCode.TV:
                return resParameters.TV;
            case ParameterCode.VE:
                return resParameters.VE;
            case ParameterCode.RR:
                return resParameters.RR;
            case ParameterCode.TI:
                return resParameters.TI;
            case ParameterCode.TE:
                return resParameters.TE;
            case ParameterCode.TVTI:
                return resParameters.TVTI;
            case ParameterCode.TITTOT:
                return resParameters.TITTOT;
            /////////////////////////
            //PARAMETRI DI TIPO TestMvv
            /////////////////////////
            case ParameterCode.MVV:
                // MVV and, below, MVVCALC each map to their own property, so they show distinct
                // labels.
                return resParameters.MVV;
            /////////////////////////
            //PARAMETRI DI TIPO TestFvc
            /////////////////////////
            case ParameterCode.PEF_Lm:
                return resParameters.PEF_Lm;
            case ParameterCode.PIF_Lm:
                return resParameters.PIF_Lm;
            case ParameterCode.ELA:
                return resParameters.ELA;
            case ParameterCode.MVVCALC:
                return resParameters.MVVCALC;
            ///////////////////////////
            //PARAMETRI DI TIPO TestOxi
            ///////////////////////////
            case ParameterCode.OXI_GENERIC_SPO2MAX:
                // The generic oximetry labels are interleaved with the OXI_SLEEP labels that
                // follow. Switch order does not matter because each label matches only its own
                // code.
                return resParameters.OXI_GENERIC_SPO2MAX;
            case ParameterCode.OXI_GENERIC_SPO2MIN:
                return resParameters.OXI_GENERIC_SPO2MIN;
            case ParameterCode.OXI_GENERIC_SPO2AVG:
                return resParameters.OXI_GENERIC_SPO2AVG;
            case ParameterCode.OXI_GENERIC_HRMAX:
                return resParameters.OXI_GENERIC_HRMAX;
            case ParameterCode.OXI_GENERIC_HRMIN:
                return resParameters.OXI_GENERIC_HRMIN;
            case ParameterCode.OXI_GENERIC_HRAVG:
                return resParameters.OXI_GENERIC_HRAVG;
            case ParameterCode.OXI_GENERIC_T90:
                return resParameters.OXI_GENERIC_T90;
            case ParameterCode.OXI_GENERIC_T89:
                return resParameters.OXI_GENERIC_T89;
            case ParameterCode.OXI_GENERIC_T40:
                return resParameters.OXI_GENERIC_T40;
            case ParameterCode.OXI_GENERIC_T120:
                return resParameters.OXI_GENERIC_T120;
            case ParameterCode.OXI_GENERIC_BASE:
                return resParameters.OXI_GENERIC_BASE;
            case ParameterCode.OXI_GENERIC_DELTAINDEX:
                return resParameters.OXI_GENERIC_DELTAINDEX;
            // Only the first seven sleep codes have labels here, and the NOD groups appear further
            // down. OXI_SLEEP_SUPINE_ODI, NON_SUPINE_ODI, DESAT_AVG, HR_VAR_NUM and HR_INDEX have
            // no case and fall to the default.
            case ParameterCode.OXI_SLEEP_NUMDESAT:
                return resParameters.OXI_SLEEP_NUMDESAT;
            case ParameterCode.OXI_SLEEP_AVGDESATLEN:
                return resParameters.OXI_SLEEP_AVGDESATLEN;
            case ParameterCode.OXI_SLEEP_MAXDESATLEN:
                return resParameters.OXI_SLEEP_MAXDESATLEN;
            case ParameterCode.OXI_SLEEP_ODI:
                return resParameters.OXI_SLEEP_ODI;
            case ParameterCode.OXI_SLEEP_MINSATUR:
                return resParameters.OXI_SLEEP_MINSATUR;
            case ParameterCode.OXI_SLEEP_AVGDROPS:
                return resParameters.OXI_SLEEP_AVGDROPS;
            case ParameterCode.OXI_SLEEP_MAXDROP:
                return resParameters.OXI_SLEEP_MAXDROP;
            case ParameterCode.OXI_GENERIC_T88:
                return resParameters.OXI_GENERIC_T88;
            case ParameterCode.OXI_GENERIC_T87:
                return resParameters.OXI_GENERIC_T87;
            case ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS:
                return resParameters.OXI_GENERIC_TACHYCARDIAEVENTS;
            case ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS:
                return resParameters.OXI_GENERIC_BRADYCARDIAEVENTS;
            case ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS:
                return resParameters.OXI_GENERIC_TACHYPERCENTOFTIME;
            case ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS:
                return resParameters.OXI_GENERIC_BRADY_PERCENTOFTIME;
            case ParameterCode.OXI_GENERIC_LOWSPO2EVENTS:
                return resParameters.OXI_GENERIC_LOWSPO2EVENTS;
            case ParameterCode.OXI_GENERIC_BASEBPM:
                return resParameters.OXI_GENERIC_BASEBPM;
            case ParameterCode.OXI_GENERIC_T5:
                return resParameters.OXI_GENERIC_T5;
            // PEFTIME through R50 return same-named properties. These codes are classed as TestFvc
            // by GetParameterType.
            case ParameterCode.PEFTIME:
                return resParameters.PEFTIME;
            case ParameterCode.FEV05:
                return resParameters.FEV05;
            case ParameterCode.FEV05PERCENT:
                return resParameters.FEV05PERCENT;
            case ParameterCode.FEV075:
                return resParameters.FEV075;
            case ParameterCode.FEV075PERCENT:
                return resParameters.FEV075PERCENT;
            case ParameterCode.FEV2:
                return resParameters.FEV2;
            case ParameterCode.FEV2PERCENT:
                return resParameters.FEV2PERCENT;
            case ParameterCode.FEF7585:
                return resParameters.FEF7585;
            case ParameterCode.FIF25:
                return resParameters.FIF25;
            case ParameterCode.FIF50:
                return resParameters.FIF50;
            case ParameterCode.FIF75:
                return resParameters.FIF75;
            case ParameterCode.R50:
                return resParameters.R50;
            case ParameterCode.IRV:
                return resParameters.IRV;
            case ParameterCode.FEV1PEF:
                return resParameters.FEV1PEF;
            case ParameterCode.FEV1FEV05:
                return resParameters.FEV1FEV05;
            // The NOD89, NOD85 and NOD4 event, duration and percent-of-time codes each have their
            // own property. Every one is OxiSleep in GetOxiParameterType.
            case ParameterCode.OXI_SLEEP_NOD89EVENTS:
                return resParameters.OXI_SLEEP_NOD89EVENTS;
            case ParameterCode.OXI_SLEEP_NOD89DURATION:
                return resParameters.OXI_SLEEP_NOD89DURATION;
            case ParameterCode.OXI_SLEEP_NOD89PERCENTOFTIME:
                return resParameters.OXI_SLEEP_NOD89PERCENTOFTIME;
            case ParameterCode.OXI_SLEEP_NOD85EVENTS:
                return resParameters.OXI_SLEEP_NOD85EVENTS;
            case ParameterCode.OXI_SLEEP_NOD85DURATION:
                return resParameters.OXI_SLEEP_NOD85DURATION;
            case ParameterCode.OXI_SLEEP_NOD85PERCENTOFTIME:
                return resParameters.OXI_SLEEP_NOD85PERCENTOFTIME;
            case ParameterCode.OXI_SLEEP_NOD4EVENTS:
                return resParameters.OXI_SLEEP_NOD4EVENTS;
            case ParameterCode.OXI_SLEEP_NOD4DURATION:
                return resParameters.OXI_SLEEP_NOD4DURATION;
            case ParameterCode.OXI_SLEEP_NOD4PERCENTOFTIME:
                return resParameters.OXI_SLEEP_NOD4PERCENTOFTIME;
            ////////////////////////
            //NUOVI PARAMETRI  v2.0
            ////////////////////////
            case ParameterCode.FEV6FVC:
                // Labels for the codes added in this block. Each code maps to the property of the
                // same name.
                return resParameters.FEV6FVC;
            case ParameterCode.IT:
                return resParameters.IT;
            case ParameterCode.FVVC2:
                return resParameters.FVVC2;
            case ParameterCode.FVV12:
                return resParameters.FVV12;
            case ParameterCode.PEFF2:
                return resParameters.PEFF2;
            case ParameterCode.FVV6:
                return resParameters.FVV6;
            case ParameterCode.FVV62:
                return resParameters.FVV62;
            case ParameterCode.VCC2:
                return resParameters.VCC2;
            case ParameterCode.TPEF:
                return resParameters.TPEF;
            case ParameterCode.FEV7585:
                return resParameters.FEV7585;
            case ParameterCode.EI:
                return resParameters.EI;
            case ParameterCode.RFEV:
                return resParameters.RFEV;
            case ParameterCode.VTTI:
                // VTTI and TETI are listed in this block, though GetParameterType files them under
                // TestVc. The heading does not affect the category.
                return resParameters.VTTI;
            case ParameterCode.TETI:
                return resParameters.TETI;
            ////////////////////////
            //NUOVO CODICE PARAMETRO OXI_6MWT_AUC         v3.0
            ////////////////////////
            case ParameterCode.OXI_6MWT_AUC:
                // Only OXI_6MWT_AUC gets a resource label. OXI_6WT_AUC and every other OXI_6WT_
                // code have no case and display their enum name.
                return resParameters.OXI_6MWT_AUC;
            /////////////////////////
            //E-Questionary parameters
            /////////////////////////
            case ParameterCode.PATIENT_HEIGHT:
                // The patient codes return the same-named properties, matching the Antropomethric
                // group in GetParameterType.
                return resParameters.PATIENT_HEIGHT;
            case ParameterCode.PATIENT_WEIGHT:
                return resParameters.PATIENT_WEIGHT;
            case ParameterCode.PATIENT_POSITION:
                return resParameters.PATIENT_POSITION;

            /////////////////////////
            //New parameters, not existing in MIRS  v3.0
            /////////////////////////
            case ParameterCode.FEF0212:
                // FEF0212 has its own label, so it is not shown through the default name fallback.
                return resParameters.FEF0212;
            /////////////////////////
            //Default
            /////////////////////////
            default:
                // Returns the enum name for any code without a case above. Example:
                // ParameterCode.SET gives "SET". The same applies to all OXI_6WT_ codes, the
                // unprefixed OXI_BASELINE, OXI_WALK and OXI_POSTWALK codes, and the five sleep
                // codes noted above.
                return parameterCode.ToString();
        }
    }

    /// <summary>
    /// ToCustomString
    /// </summary>
    public static string ToCustomString(this MeasureUnitCode measureUnitCode)
    {
        // All unit labels are string literals, not resParameters properties, so they are the same
        // text in every case. Several differ from the member name: Lsec gives "L/s", inch gives
        // "in", cbu gives "C.B.U." and nd gives "n.d.".
        switch (measureUnitCode)
        {
            case MeasureUnitCode.L:
                return "L";
            // The label for Lsec inserts a slash, so the shown unit is not the member name. Code
            // comparing labels against names would not match it.
            case MeasureUnitCode.Lsec:
                return "L/s";
            case MeasureUnitCode.sec:
                return "s";
            case MeasureUnitCode.Percent:
                return "%";
            case MeasureUnitCode.Level:
                return "Level";
            case MeasureUnitCode.YesNo:
                return "Yes/No";
            case MeasureUnitCode.mcg:
                return "mcg";
            case MeasureUnitCode.mL:
                return "mL";
            case MeasureUnitCode.cm:
                return "cm";
            case MeasureUnitCode.kg:
                return "kg";
            case MeasureUnitCode.lb:
                return "lb";
            // The label is shortened: inch shows as "in", unlike cm, kg and lb, whose labels equal
            // their member names.
            case MeasureUnitCode.inch:
                return "in";
            case MeasureUnitCode.Years:
                return "Years";
            /////////////////////////
            //NUOVI PARAMETRI  v2.0
            /////////////////////////
            case MeasureUnitCode.cLsec:
                return "cL/s";
            case MeasureUnitCode.cL:
                return "cL";
            case MeasureUnitCode.cLm:
                return "cL/m";
            /////////////////////////
            //   v2.1
            /////////////////////////
            case MeasureUnitCode.BreathsMin:
                return "Breaths/min";
            /////////////////////////
            //   v2.3
            /////////////////////////
            case MeasureUnitCode.csec:
                // The csec label is "s x 100", a phrase rather than a unit symbol, and shares
                // nothing with the member name beyond "s".
                return "s x 100";
            //////////////////////////
            ////////// v2.5
            //////////////////////////
            case MeasureUnitCode.Lmin:
                return "L/min";
            //////////////////////////
            ////////// v2.6
            //////////////////////////
            case MeasureUnitCode.nd:
                // nd gives "n.d." with dots, while Other gives the word as written.
                return "n.d.";
            case MeasureUnitCode.Other:
                return "Other";
            case MeasureUnitCode.mgmL:
                return "mg/mL";
            case MeasureUnitCode.Undefined:
                // Undefined shows "-", while a value with no case shows its enum name through the
                // default. So Undefined and an unlisted unit display differently.
                return "-";
            // Both the member name and the label contain the micro sign, a non-ASCII character, so
            // any output of this label needs an encoding that can carry it.
            case MeasureUnitCode.µmol:
                return "µmol";
            case MeasureUnitCode.qtydose:
                return "qty/dose";
                // cbu, mg and Psec return "C.B.U.", "mg" and "P/s". Their different indentation
                // has no effect on matching.
                case MeasureUnitCode.cbu:
                return "C.B.U.";
                case MeasureUnitCode.mg:
                return "mg";
                case MeasureUnitCode.Psec:
                return "P/s";
            default:
                // Unlisted units and numbers cast to MeasureUnitCode come back as their enum name.
                // Example: a unit added to the enum without a case here would show its member
                // name, not "-".
                return measureUnitCode.ToString();

        }
    }
}

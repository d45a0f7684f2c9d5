/*
 * Gives each test parameter a fixed integer code and, for most members, a display label through
 * System.ComponentModel's DescriptionAttribute. Every value is written out, so a member's code
 * does not depend on its position in the list. The codes are not contiguous: 66 has no member, and
 * after 334 they jump to 1000. Members from 201 onward carry no Description attribute. Several
 * labels repeat or differ from the member name, so a label cannot be used as a unique key back to
 * a member.
 */
using System.ComponentModel;

namespace BradeRio;

/// <summary>
/// Because each value is explicit, adding or reordering members leaves the other codes unchanged.
/// Changing a value changes which member a given integer converts to.
/// </summary>
public enum ParameterCode
{
    /// <summary>
    /// FREE = 0 is the enum's default value, so an unassigned ParameterCode field or a
    /// default(ParameterCode) reads as FREE.
    /// </summary>
    [Description("FREE")]
    FREE = 0,

    [Description("FVC")]
    FVC = 1,

    [Description("FEV1")]
    FEV1 = 2,

    [Description("PEF")]
    PEF = 3,

    [Description("FEF75")]
    FEF75 = 4,

    /// <summary>
    /// Labels keep characters that an identifier cannot hold, such as '-' here and '/' in the ratio
    /// codes. Name text and label text therefore differ.
    /// </summary>
    [Description("FEF25-75")]
    FEF2575 = 5,

    [Description("FET")]
    FET = 6,

    [Description("PEFF")]
    PEFF = 7,

    /// <summary>
    /// The label "FVCc" differs from the name FVVC, so code that prints ToString() and code that
    /// prints the Description show different text.
    /// </summary>
    [Description("FVCc")]
    FVVC = 8,

    /// <summary>
    /// The label "FEV1c" is also used by FVV12 = 97, so a search by label cannot tell these two
    /// members apart.
    /// </summary>
    [Description("FEV1c")]
    FVV1 = 9,

    [Description("FEV1/FVC")]
    FEV1FVC = 10,

    [Description("FEV6")]
    FEV6 = 11,

    [Description("FEV3")]
    FEV3 = 12,

    [Description("FEV1/FEV6")]
    FEV1FEV6 = 13,

    [Description("FEF25")]
    FEF25 = 14,

    [Description("FEF50")]
    FEF50 = 15,

    /// <summary>
    /// PostFVC.VEXT 
    /// </summary>
    [Description("VExt")]
    VEXT = 16,

    [Description("FIVC")]
    FIVC = 17,

    [Description("FIV1")]
    FIV1 = 18,

    [Description("FIV1/FIVC")]
    FIV1FIVC = 19,

    [Description("PIF")]
    PIF = 20,

    [Description("FEV1/VC")]
    FEV1VC = 21,

    [Description("FEV3/FVC")]
    FEV3FVC = 22,

    [Description("EVC")]
    EVC = 23,

    [Description("IVC")]
    IVC = 24,

    [Description("IC")]
    IC = 25,

    [Description("VC")]
    VC = 26,

    [Description("ERV")]
    ERV = 27,

    [Description("TV")]
    TV = 28,

    [Description("VTOT")]
    VTOT = 29,

    [Description("RR")]
    RR = 30,

    [Description("TI")]
    TI = 31,

    [Description("TE")]
    TE = 32,

    [Description("TV/TI")]
    TVTI = 33,

    [Description("TI/TTOT")]
    TITTOT = 34,

    [Description("MVV")]
    MVV = 35,

    /// <summary>
    /// This is a separate code from PEF = 3, with the unit in its label. PIF_Lm = 37 pairs with PIF
    /// = 20 in the same way.
    /// </summary>
    [Description("PEF (l/m)")]
    PEF_Lm = 36,

    [Description("PIF (l/m)")]
    PIF_Lm = 37,

    [Description("ELA")]
    ELA = 38,

    [Description("MVV-calc")]
    MVVCALC = 39,

    /// <summary>
    /// The OXI_GENERIC prefix spans 40–51, 59–65, 67–68 and 114–115, so a prefix does not mark one
    /// contiguous range of values.
    /// </summary>
    [Description("SpO2max")]
    OXI_GENERIC_SPO2MAX = 40,

    [Description("SpO2min")]
    OXI_GENERIC_SPO2MIN = 41,

    [Description("SpO2avg")]
    OXI_GENERIC_SPO2AVG = 42,

    [Description("pRmax")]
    OXI_GENERIC_HRMAX = 43,

    [Description("pRmin")]
    OXI_GENERIC_HRMIN = 44,

    [Description("pRavg")]
    OXI_GENERIC_HRAVG = 45,

    [Description("T90")]
    OXI_GENERIC_T90 = 46,

    [Description("T89")]
    OXI_GENERIC_T89 = 47,

    [Description("T40")]
    OXI_GENERIC_T40 = 48,

    [Description("T120")]
    OXI_GENERIC_T120 = 49,

    [Description("Base Line")]
    OXI_GENERIC_BASE = 50,

    [Description("Delta Index")]
    OXI_GENERIC_DELTAINDEX = 51,

    /// <summary>
    /// Sleep, sin significado
    /// </summary>
    [Description("# of Desat Events")]
    OXI_SLEEP_NUMDESAT = 52,

    /// <summary>
    /// The OXI_SLEEP members are also split: 52–58 here, 84–92 and 193–197 further down.
    /// </summary>
    [Description("Avg Desat Length")]
    OXI_SLEEP_AVGDESATLEN = 53,

    [Description("Max Desat Length")]
    OXI_SLEEP_MAXDESATLEN = 54,

    [Description("ODI 3%")]
    OXI_SLEEP_ODI = 55,

    [Description("Max min Sat")]
    OXI_SLEEP_MINSATUR = 56,

    [Description("Avg of Drops")]
    OXI_SLEEP_AVGDROPS = 57,

    [Description("Max Drop")]
    OXI_SLEEP_MAXDROP = 58,

    /// <summary>
    /// This member resumes the OXI_GENERIC run after the OXI_SLEEP block of 52–58.
    /// </summary>
    [Description("T88")]
    OXI_GENERIC_T88 = 59,

    [Description("T87")]
    OXI_GENERIC_T87 = 60,

    [Description("Pulse Tachycardia Events")]
    OXI_GENERIC_TACHYCARDIAEVENTS = 61,

    [Description("Pulse Bradycardia Events")]
    OXI_GENERIC_BRADYCARDIAEVENTS = 62,

    [Description("Pulse tachycardia seconds")]
    OXI_GENERIC_TACHY_TIME_SECONDS = 63,

    [Description("Pulse bradycardia seconds")]
    OXI_GENERIC_BRADY_TIME_SECONDS = 64,

    /// <summary>
    /// Count of falls of SpO2 to the percentages less than 94, 90, and 88 on at least 2% of the test time.
    /// http://www.continued-improvement.org/MIPS_8181/documents/practice_improvement/100417_peripheral_o2_schematic.pdf
    /// </summary>
    [Description("Low SpO2 events")]
    OXI_GENERIC_LOWSPO2EVENTS = 65,



    /// <summary>
    /// Value 66 has no member. Casting 66 to ParameterCode still compiles, but it gives an unnamed
    /// value for which Enum.IsDefined returns false.
    /// </summary>
    [Description("Base bpm")]
    OXI_GENERIC_BASEBPM = 67,

    [Description("T5")]
    OXI_GENERIC_T5 = 68,

    [Description("PEF time")]
    PEFTIME = 69,

    [Description("FEV0.5")]
    FEV05 = 70,

    [Description("FEV0.5%FVC")]
    FEV05PERCENT = 71,

    [Description("FEV0.75")]
    FEV075 = 72,

    [Description("FEV0.75%FVC")]
    FEV075PERCENT = 73,

    [Description("FEV2")]
    FEV2 = 74,

    [Description("FEV2%FVC")]
    FEV2PERCENT = 75,

    [Description("FEF75_85")]
    FEF7585 = 76,

    [Description("FIF25")]
    FIF25 = 77,

    [Description("FIF50")]
    FIF50 = 78,

    [Description("FIF75")]
    FIF75 = 79,

    [Description("R50")]
    R50 = 80,

    [Description("IRV")]
    IRV = 81,

    [Description("FEV1/PEF")]
    FEV1PEF = 82,

    [Description("FEV1/FEV0.5")]
    FEV1FEV05 = 83,

    /// <summary>
    /// Values 84–92 form three triples (events, duration, percent of time), one triple per label
    /// threshold, in the same order each time.
    /// </summary>
    [Description("Events < 89% SaO2")]
    OXI_SLEEP_NOD89EVENTS = 84,

    [Description("Duration of events < 89% SaO2")]
    OXI_SLEEP_NOD89DURATION = 85,

    [Description("% of time < 89% SaO2")]
    OXI_SLEEP_NOD89PERCENTOFTIME = 86,

    [Description("Events < 85% SaO2")]
    OXI_SLEEP_NOD85EVENTS = 87,

    [Description("Duration of events < 85% SaO2")]
    OXI_SLEEP_NOD85DURATION = 88,

    [Description("% of time < 85% SaO2")]
    OXI_SLEEP_NOD85PERCENTOFTIME = 89,

    [Description("Events <= 4% SaO2")]
    OXI_SLEEP_NOD4EVENTS = 90,

    [Description("Duration of events <=4% SaO2")]
    OXI_SLEEP_NOD4DURATION = 91,

    [Description("% of time < =4% SaO2")]
    OXI_SLEEP_NOD4PERCENTOFTIME = 92,

    [Description("FEV6/FVC")]
    FEV6FVC = 93,

    [Description("FEV6/VC")]
    FEV6VC = 94,

    [Description("IT")]
    IT = 95,

    /// <summary>
    /// FVVC2's label "FVVCc" is not FVVC's label "FVCc", even though the names differ only by the
    /// trailing digit.
    /// </summary>
    [Description("FVVCc")]
    FVVC2 = 96,

    /// <summary>
    /// FVV12 repeats FVV1's label "FEV1c".
    /// </summary>
    [Description("FEV1c")]
    FVV12 = 97,

    [Description("PEFFc")]
    PEFF2 = 98,

    [Description("FEV6c")]
    FVV6 = 99,

    [Description("FEV6c vs FEV6")]
    FVV62 = 100,

    [Description("VCc vs VC")]
    VCC2 = 101,

    [Description("tPEF")]
    TPEF = 102,

    /// <summary>
    /// FEV7585 = 103 is labelled "FEF75-85", while FEF7585 = 76 is labelled "FEF75_85". These are
    /// two codes whose labels differ only in the separator.
    /// </summary>
    [Description("FEF75-85")]
    FEV7585 = 103,

    [Description("EI")]
    EI = 104,

    [Description("RFEV")]
    RFEV = 105,

    [Description("RSI")]
    RSI = 106,

    [Description("VE")]
    VE = 107,

    [Description("VT/TI")]
    VTTI = 108,

    [Description("TE/TI")]
    TETI = 109,

    [Description("6MWT AUC")]
    OXI_6MWT_AUC = 110,

    [Description("Height")]
    PATIENT_HEIGHT = 111,

    [Description("Weight")]
    PATIENT_WEIGHT = 112,

    [Description("Patient position")]
    PATIENT_POSITION = 113,

    /// <summary>
    /// OXI_WALK_STEPS = 192 shares the label "Steps".
    /// </summary>
    [Description("Steps")]
    OXI_GENERIC_STEPS = 114,

    [Description("VMU")]
    OXI_GENERIC_VMU = 115,

    [Description("SET")]
    SET = 116,

    [Description("SIT")]
    SIT = 117,

    [Description("Dif PEF")]
    DTPEF = 118,

    [Description("CalibInicio_exp")]
    T0_EXP = 119,

    /// <summary>
    /// The baseline block 120–137 holds 18 measures whose labels equal their names. The walk block
    /// 138–155 and the post-walk block 156–173 repeat them in the same order, so walk = baseline +
    /// 18 and post-walk = baseline + 36. For example, BASELINE_T90 = 126, WALK_T90 = 144 and
    /// POSTWALK_T90 = 162.
    /// </summary>
    [Description("OXI_6WT_BASELINE_SPO2MAX")]
    OXI_6WT_BASELINE_SPO2MAX = 120,

    [Description("OXI_6WT_BASELINE_SPO2MIN")]
    OXI_6WT_BASELINE_SPO2MIN = 121,

    [Description("OXI_6WT_BASELINE_SPO2AVG")]
    OXI_6WT_BASELINE_SPO2AVG = 122,

    [Description("OXI_6WT_BASELINE_HRMAX")]
    OXI_6WT_BASELINE_HRMAX = 123,

    [Description("OXI_6WT_BASELINE_HRMIN")]
    OXI_6WT_BASELINE_HRMIN = 124,

    [Description("OXI_6WT_BASELINE_HRAVG")]
    OXI_6WT_BASELINE_HRAVG = 125,

    [Description("OXI_6WT_BASELINE_T90")]
    OXI_6WT_BASELINE_T90 = 126,

    [Description("OXI_6WT_BASELINE_T89")]
    OXI_6WT_BASELINE_T89 = 127,

    [Description("OXI_6WT_BASELINE_T40")]
    OXI_6WT_BASELINE_T40 = 128,

    [Description("OXI_6WT_BASELINE_T120")]
    OXI_6WT_BASELINE_T120 = 129,

    [Description("OXI_6WT_BASELINE_DELTAINDEX")]
    OXI_6WT_BASELINE_DELTAINDEX = 130,

    [Description("OXI_6WT_BASELINE_T88")]
    OXI_6WT_BASELINE_T88 = 131,

    [Description("OXI_6WT_BASELINE_T87")]
    OXI_6WT_BASELINE_T87 = 132,

    [Description("OXI_6WT_BASELINE_TACHYCARDIAEVENTS")]
    OXI_6WT_BASELINE_TACHYCARDIAEVENTS = 133,

    [Description("OXI_6WT_BASELINE_BRADYCARDIAEVENTS")]
    OXI_6WT_BASELINE_BRADYCARDIAEVENTS = 134,

    [Description("OXI_6WT_BASELINE_TACHY_TIME_SECONDS")]
    OXI_6WT_BASELINE_TACHY_TIME_SECONDS = 135,

    [Description("OXI_6WT_BASELINE_BRADY_TIME_SECONDS")]
    OXI_6WT_BASELINE_BRADY_TIME_SECONDS = 136,

    [Description("OXI_6WT_BASELINE_T5")]
    OXI_6WT_BASELINE_T5 = 137,

    /// <summary>
    /// This is the first walk member. It sits 18 after OXI_6WT_BASELINE_SPO2MAX, matching the order
    /// of the baseline block.
    /// </summary>
    [Description("OXI_6WT_WALK_SPO2MAX")]
    OXI_6WT_WALK_SPO2MAX = 138,

    [Description("OXI_6WT_WALK_SPO2MIN")]
    OXI_6WT_WALK_SPO2MIN = 139,

    [Description("OXI_6WT_WALK_SPO2AVG")]
    OXI_6WT_WALK_SPO2AVG = 140,

    [Description("OXI_6WT_WALK_HRMAX")]
    OXI_6WT_WALK_HRMAX = 141,

    [Description("OXI_6WT_WALK_HRMIN")]
    OXI_6WT_WALK_HRMIN = 142,

    [Description("OXI_6WT_WALK_HRAVG")]
    OXI_6WT_WALK_HRAVG = 143,

    [Description("OXI_6WT_WALK_T90")]
    OXI_6WT_WALK_T90 = 144,

    [Description("OXI_6WT_WALK_T89")]
    OXI_6WT_WALK_T89 = 145,

    [Description("OXI_6WT_WALK_T40")]
    OXI_6WT_WALK_T40 = 146,

    [Description("OXI_6WT_WALK_T120")]
    OXI_6WT_WALK_T120 = 147,

    [Description("OXI_6WT_WALK_DELTAINDEX")]
    OXI_6WT_WALK_DELTAINDEX = 148,

    [Description("OXI_6WT_WALK_T88")]
    OXI_6WT_WALK_T88 = 149,

    [Description("OXI_6WT_WALK_T87")]
    OXI_6WT_WALK_T87 = 150,

    [Description("OXI_6WT_WALK_TACHYCARDIAEVENTS")]
    OXI_6WT_WALK_TACHYCARDIAEVENTS = 151,

    [Description("OXI_6WT_WALK_BRADYCARDIAEVENTS")]
    OXI_6WT_WALK_BRADYCARDIAEVENTS = 152,

    [Description("OXI_6WT_WALK_TACHY_TIME_SECONDS")]
    OXI_6WT_WALK_TACHY_TIME_SECONDS = 153,

    [Description("OXI_6WT_WALK_BRADY_TIME_SECONDS")]
    OXI_6WT_WALK_BRADY_TIME_SECONDS = 154,

    [Description("OXI_6WT_WALK_T5")]
    OXI_6WT_WALK_T5 = 155,

    /// <summary>
    /// This is the first post-walk member. It sits 36 after OXI_6WT_BASELINE_SPO2MAX.
    /// </summary>
    [Description("OXI_6WT_POSTWALK_SPO2MAX")]
    OXI_6WT_POSTWALK_SPO2MAX = 156,

    [Description("OXI_6WT_POSTWALK_SPO2MIN")]
    OXI_6WT_POSTWALK_SPO2MIN = 157,

    [Description("OXI_6WT_POSTWALK_SPO2AVG")]
    OXI_6WT_POSTWALK_SPO2AVG = 158,

    [Description("OXI_6WT_POSTWALK_HRMAX")]
    OXI_6WT_POSTWALK_HRMAX = 159,

    [Description("OXI_6WT_POSTWALK_HRMIN")]
    OXI_6WT_POSTWALK_HRMIN = 160,

    [Description("OXI_6WT_POSTWALK_HRAVG")]
    OXI_6WT_POSTWALK_HRAVG = 161,

    [Description("OXI_6WT_POSTWALK_T90")]
    OXI_6WT_POSTWALK_T90 = 162,

    [Description("OXI_6WT_POSTWALK_T89")]
    OXI_6WT_POSTWALK_T89 = 163,

    [Description("OXI_6WT_POSTWALK_T40")]
    OXI_6WT_POSTWALK_T40 = 164,

    [Description("OXI_6WT_POSTWALK_T120")]
    OXI_6WT_POSTWALK_T120 = 165,

    [Description("OXI_6WT_POSTWALK_DELTAINDEX")]
    OXI_6WT_POSTWALK_DELTAINDEX = 166,

    [Description("OXI_6WT_POSTWALK_T88")]
    OXI_6WT_POSTWALK_T88 = 167,

    [Description("OXI_6WT_POSTWALK_T87")]
    OXI_6WT_POSTWALK_T87 = 168,

    [Description("OXI_6WT_POSTWALK_TACHYCARDIAEVENTS")]
    OXI_6WT_POSTWALK_TACHYCARDIAEVENTS = 169,

    [Description("OXI_6WT_POSTWALK_BRADYCARDIAEVENTS")]
    OXI_6WT_POSTWALK_BRADYCARDIAEVENTS = 170,

    [Description("OXI_6WT_POSTWALK_TACHY_TIME_SECONDS")]
    OXI_6WT_POSTWALK_TACHY_TIME_SECONDS = 171,

    [Description("OXI_6WT_POSTWALK_BRADY_TIME_SECONDS")]
    OXI_6WT_POSTWALK_BRADY_TIME_SECONDS = 172,

    [Description("OXI_6WT_POSTWALK_T5")]
    OXI_6WT_POSTWALK_T5 = 173,

    /// <summary>
    /// The values 174–176 give one time code per phase, in the order baseline, walk, post-walk.
    /// </summary>
    [Description("OXI_6WT_BASELINE_TIME")]
    OXI_6WT_BASELINE_TIME = 174,

    [Description("OXI_6WT_WALK_TIME")]
    OXI_6WT_WALK_TIME = 175,

    [Description("OXI_6WT_POSTWALK_TIME")]
    OXI_6WT_POSTWALK_TIME = 176,

    /// <summary>
    /// The T2 and T4 codes come in percent/seconds pairs. Their labels end in a space, so an exact
    /// string match on a label has to include that space.
    /// </summary>
    [Description("6MWT T2% ")]
    OXI_6WT_T2_PERCENT = 177,

    [Description("6MWT T2 ")]
    OXI_6WT_T2_TIMESEC = 178,

    [Description("6MWT T4% ")]
    OXI_6WT_T4_PERCENT = 179,

    [Description("6MWT T4 ")]
    OXI_6WT_T4_TIMESEC = 180,

    [Description("6MWT Predicted")]
    OXI_6WT_DISTANCE_PREDICTED = 181,

    [Description("6MWT Predicted LLN")]
    OXI_6WT_DISTANCE_PREDICTED_LLN = 182,

    [Description("6MWT AUC-90 ")]
    OXI_6WT_AUC = 183,

    [Description("RestO2 - ExO2")]
    OXI_6WT_O2GAP = 184,

    /// <summary>
    /// The values 185–187 give one low-SpO2 event count per phase, again in the order baseline,
    /// walk, post-walk.
    /// </summary>
    [Description("OXI_BASELINE_LOWSPO2EVENTS")]
    OXI_BASELINE_LOWSPO2EVENTS = 185,

    [Description("OXI_WALK_LOWSPO2EVENTS")]
    OXI_WALK_LOWSPO2EVENTS = 186,

    [Description("OXI_POSTWALK_LOWSPO2EVENTS")]
    OXI_POSTWALK_LOWSPO2EVENTS = 187,

    /// <summary>
    /// The values 188–191 are start and end pairs, SpO2 first and then BPM.
    /// </summary>
    [Description("OXI_WALK_SPO2_START")]
    OXI_WALK_SPO2_START = 188,

    [Description("OXI_WALK_SPO2_END")]
    OXI_WALK_SPO2_END = 189,

    [Description("OXI_WALK_BPM_START")]
    OXI_WALK_BPM_START = 190,

    [Description("OXI_WALK_BPM_END")]
    OXI_WALK_BPM_END = 191,

    [Description("Steps")]
    OXI_WALK_STEPS = 192,

    [Description("Supine ODI")]
    OXI_SLEEP_SUPINE_ODI = 193,
    
    [Description("Non-Supine ODI")]
    OXI_SLEEP_NON_SUPINE_ODI = 194,
    
    [Description("Desaturation Average")]
    OXI_SLEEP_DESAT_AVG = 195,
    
    [Description("HR Variability NUM")]
    OXI_SLEEP_HR_VAR_NUM = 196,
    
    [Description("HR Index")]
    OXI_SLEEP_HR_INDEX = 197,

    [Description("Elastance")]
    ESI = 198,
    
    [Description("VExt %")]
    VEXT_P = 199,
    
    /// <summary>
    /// This is the last member with a Description attribute. From 201 on, members have only their
    /// name as text.
    /// </summary>
    [Description("FEF20-12")]
    FEF0212 = 200,
    // names the device parsers (SymeTro) use
    EV025 = 201,
    EV075 = 202,
    EV100 = 203,
    MEF75 = 204,
    ERRORCODE = 205,
    VOLUMEPIF = 206,
    TIMEPIF = 207,
    MEP = 208,
    PESOPREDETTO = 209,
    FEF05 = 210,
    FEF200 = 211,
    FEF2575vsFVC = 212,
    FEF50vsERVFET = 213,
    FEF25vsERV = 214,
    tdPEFFEF2575 = 215,
    tENDFEV6 = 216,
    tmEV050_200 = 217,
    tmEV_50_95 = 218,
    PEFVisualCheck = 219,
    FEF25_75_1secafterPEF = 220,
    tPEFFET = 221,
    MEF05 = 222,
    MEF10 = 223,
    MEF15 = 224,
    MEF20 = 225,
    MEF25 = 226,
    MEF30 = 227,
    MEF40 = 228,
    MEF50 = 229,
    MEF60 = 230,
    MEF65 = 231,
    MEF70 = 232,
    MEF80 = 233,
    EV050 = 234,
    tmEV050 = 235,
    VALNEVIA_TWELVE_REPRODUCE_QUALITY_VALUE = 236,
    FET_CONFIRM = 237,
    /// <summary>
    /// UNKNOWN sits at 238, not at 0, so default(ParameterCode) is FREE and not UNKNOWN. NoParam =
    /// 248 and Invalid = 295 are further separate codes.
    /// </summary>
    UNKNOWN = 238,
    ETV = 239,
    TIMEIN = 240,
    TIMEOUT = 241,
    PESOPREDETTO_VC = 242,
    qIN10 = 243,
    vIN10 = 244,
    qOUT10 = 245,
    vOUT10 = 246,
    TvEv = 247,
    NoParam = 248,
    VCex = 249,
    VCFV1 = 250,
    FET2 = 251,
    FEV1APEF = 252,
    PIFVEXT = 253,
    FEF5075 = 254,
    PER = 255,
    /// <summary>
    /// The values 256–263 form two runs of four (LLN, then ULN), each in the order FEV1, FVC,
    /// FEV1FVC, R50.
    /// </summary>
    FEV1_LLN = 256,
    FVC_LLN = 257,
    FEV1FVC_LLN = 258,
    R50_LLN = 259,
    FEV1_ULN = 260,
    FVC_ULN = 261,
    FEV1FVC_ULN = 262,
    R50_ULN = 263,
    FEV1V = 264,
    FEV1VP = 265,
    FEV1FVCV = 266,
    R50_V = 267,
    AVEBEV = 268,
    VCFVC = 269,
    MaxVolX = 270,
    AvTidalX = 271,
    VRVol = 272,
    VRVolPred = 273,
    VRPred = 274,
    VEPred = 275,
    VEPredP = 276,
    VCLLN = 277,
    VCP = 278,
    VCULN = 279,
    VCAVEBEV = 280,
    O2satPerc = 281,
    Ox_HRmax = 282,
    PaO2_max = 283,
    PaO2res_max = 284,
    CO2_max = 285,
    CO2res_max = 286,
    Ox_HRmedia = 287,
    Ox_HRmin = 288,
    max_HR = 289,
    O2satPerc_76 = 290,
    ValTest = 291,
    HGT = 292,
    BEH = 293,
    BEHTYP = 294,
    Invalid = 295,
    TYPE = 296,
    UNITS = 297,
    DIR = 298,
    QC = 299,
    REPRO = 300,
    IER = 301,
    BF = 302,
    NBMNV = 303,
    PEO = 304,
    PIF_EEV = 305,
    M75pREF = 306,
    M25pREF = 307,
    PIF_REF = 308,
    VPEFREF = 309,
    EEFVC = 310,
    NUM_CONVALIDATI = 311,
    FEF_0200 = 312,
    EEV1050 = 313,
    FEF_025ZERO = 314,
    PEF_SOTTO_1_SEC = 315,
    DVMAX_EA = 316,
    NU_EEP75 = 317,
    EXP_RESERVE = 318,
    INSP_RESERVE = 319,
    EEF_25 = 320,
    EEVEXTRA = 321,
    NU_EEPEF = 322,
    EEV_MAX = 323,
    EEV_ULTIMO = 324,
    NUM_OSSIMETRIE = 325,
    FV = 326,
    SpO2min = 327,
    Pre_Post_Test_SpO2 = 328,
    ODI = 329,
    CT90 = 330,
    CT95 = 331,
    FC_data = 332,
    FC_num = 333,
    FC_analysis = 334,
    // names the MileLix report code uses
    ODIRegularity = 1000,
    /// <summary>
    /// Integers from 335 to 999 have no member.
    /// </summary>
    TotalDesaturationEventLength = 1001,
    // codes DrataRa's parameter formatting names
    MOTERR = 1002,
    /// <summary>
    /// OXI_CUSTOM = 1004, after this member, is the highest code.
    /// </summary>
    MEE_FEES = 1003,
    // the oximetry print customizer's custom parameter (DrataRa)
    OXI_CUSTOM = 1004

}

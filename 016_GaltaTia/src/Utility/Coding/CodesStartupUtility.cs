/*
 * Builds a lookup of codeable concepts, keyed by each concept's Name, for use at startup.
 * FillDictionary first asks CodeableConceptClient for the full set of concepts. If that call
 * throws a WebException, it switches to the built-in sequence from FillCodingConceptList. Either
 * source is then walked once and copied into a new dictionary, which is returned to the caller. No
 * state is kept between calls, so each call queries the client again and builds a fresh
 * dictionary.
 */
using GaltaTia.Models.Coding;
using System.Collections.Generic;
using System.Net;

namespace GaltaTia.Utility.Coding
{
    /// <summary>
    /// Has only static members, so callers use FillDictionary directly, without an instance. The
    /// fallback list stays private and can only be reached through that method.
    /// </summary>
    public class CodesStartupUtility
    {
        /// <summary>
        /// Returns a new dictionary on every call, so callers that need one shared lookup must keep
        /// the result themselves. It throws when a Name repeats or is null, and when an exception
        /// other than WebException comes out of the client. An empty source gives an empty
        /// dictionary rather than null. Example: if the client throws WebException, the 184
        /// built-in concepts are yielded, and with distinct names the result holds 184 entries.
        /// </summary>
        public static Dictionary<string, ValneviaCodeableConcept> FillDictionary()
        {
            // Has no initializer because both the try body and the catch assign it. The compiler's
            // definite-assignment check accepts the foreach below only because of that.
            IEnumerable<ValneviaCodeableConcept> codingList;
            // Only exceptions thrown by the GetAllCodeableConcepts call itself are caught here. If
            // the returned sequence is lazy and throws while it is enumerated, that happens in the
            // foreach, outside this try, and nothing here handles it.
            try
            {
                // Whatever the client returns is used as is. If it returns null instead of
                // throwing, the foreach below throws NullReferenceException, and the fallback list
                // is not used.
                codingList = CodeableConceptClient.GetAllCodeableConcepts();
            }
            catch (WebException ex)
            {
                //if backend is switched off
                codingList = FillCodingConceptList();
            }
            // Uses the default string comparer, which is case-sensitive and ordinal. A lookup must
            // match Name exactly: "FEV1" is found, but "fev1" is not.
            Dictionary<string, ValneviaCodeableConcept> codingLinkDictionary = new Dictionary<string, ValneviaCodeableConcept>();
            // When the fallback is in use, this loop is what actually runs FillCodingConceptList.
            // Each concept is constructed only as the loop asks for it.
            foreach (ValneviaCodeableConcept item in codingList)
            {
                // Add, unlike the indexer setter, throws ArgumentException on a repeated key and
                // ArgumentNullException on a null Name. In either case the whole fill stops, with
                // no partial dictionary returned. If a later entry should replace an earlier one
                // instead, the indexer setter would have to be used.
                codingLinkDictionary.Add(item.Name, item);
            }
            // Returned as a mutable Dictionary. Any change a caller makes affects only this
            // instance; a new call to FillDictionary starts over from its source.
            return codingLinkDictionary;
        }

        /// <summary>
        /// An iterator method: none of its body runs until the sequence is enumerated. Each new
        /// enumeration runs it again from the start and builds new ValneviaCodeableConcept objects.
        /// It yields 184 concepts, one per statement. The first constructor argument is distinct
        /// across all of them, while the third repeats in a few entries. The order of the
        /// statements has no effect on the dictionary built from them.
        /// </summary>
        private static IEnumerable<ValneviaCodeableConcept> FillCodingConceptList()
        {
			// The ACTION_PLAN entries share the SP- prefix and -OTH suffix in their third
			// argument, and only this first one has a non-empty fourth argument. Each call passes
			// four strings; ValneviaCodeableConcept decides which of them becomes Name.
			yield return new ValneviaCodeableConcept("ACTION_PLAN", "Asthma Action Plan", "SP-00084-OTH", "69981-9");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_CONTROL_MEDICINES", "Action plan - Control medicines", "SP-00088-OTH", "");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_EXTRA_MEDICINES", "Action plan - Extra medicines", "SP-00091-OTH", "");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_GREEN_ZONE", "Green zone of asthma action plan", "SP-00085-OTH", "");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_PREMED_MEDICINE", "Action plan - Premedication medicines", "SP-00089-OTH", "");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_QUICK_RELIEF_MEDICINES", "Action plan - Quick relief medicines", "SP-00090-OTH", "");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_RED_ZONE", "Red zone of asthma action plan", "SP-00087-OTH", "");
			yield return new ValneviaCodeableConcept("ACTION_PLAN_YELLOW_ZONE", "Yellow zone of asthma action plan", "SP-00086-OTH", "");
			yield return new ValneviaCodeableConcept("ASTHMA_SYMPTOM", "Generic category for asthma symptoms", "SP-00124-OTH", "75325-1");
			// Entries whose third argument starts with OX- sit in the same list as the SP-
			// entries, mixed in by name order. A single dictionary therefore covers both kinds,
			// with no separate table per prefix.
			yield return new ValneviaCodeableConcept("AVG_DES_LEN", "Average event duration", "OX-00054-MSR", "");
			yield return new ValneviaCodeableConcept("AVG_DROPS", "Average saturation drop", "OX-00058-MSR", "");
			yield return new ValneviaCodeableConcept("BAROMETRIC_PRESSURE", "Atmospheric pressure", "SP-00153-MSR", "20053-5");
			yield return new ValneviaCodeableConcept("BODY_POSITION", "Body position with respect to gravity", "SP-00152-OTH", "8361-8");
			yield return new ValneviaCodeableConcept("BPM_BASE", "BPM Base", "OX-00068-MSR", "");
			yield return new ValneviaCodeableConcept("BRADYCARDIA_EVENTS", "Number of Bradycardia Events", "OX-00063-MSR", "");
			yield return new ValneviaCodeableConcept("BRADYCARDIA_PERC_TOT_TIME", "Bradycardia % of Total Time", "OX-00065-MSR", "");
			// The CEI entries run from SP-00092 to SP-00136 in their third argument. They mix the
			// -OTH suffix, used for weight factors and thresholds, with a single -MSR entry for
			// the value itself.
			yield return new ValneviaCodeableConcept("CEI", "Cardiorespiratory Efficiency Index", "SP-00092-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_SPIRO_THR_VAR", "Spirometry parameter variability threshold", "SP-00102-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_SPO2_LOW_THR", "SpO2 lower threshold", "SP-00104-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_SPO2_REF_VALUE", "SpO2 reference value", "SP-00103-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_VALUE", "CEI value (0 - 100)", "SP-00093-MSR", "");
			yield return new ValneviaCodeableConcept("CEI_WF_AWAKENINGS", "CEI's Night awakenings with asthma symptom weight factor", "SP-00135-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_CHEST_TIGHTNESS", "CEI's Chest tightness symptom weight factor", "SP-00133-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_CONFUSION", "CEI's Disability to do usual activities symptom weight factor", "SP-00136-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_COUGH", "CEI's Dry cough symptom weight factor", "SP-00131-OTH", "");
			// CEI_WF_COUGH_HR and its numbered variants _1 to _4 each take their own third
			// argument, SP-00096 through SP-00100. The variants differ only in the description
			// passed second.
			yield return new ValneviaCodeableConcept("CEI_WF_COUGH_HR", "CEI's Heart Rate weight factor", "SP-00096-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_COUGH_HR_1", "CEI's Heart Rate bradycardia weight factor", "SP-00097-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_COUGH_HR_2", "CEI's Heart Rate tachycardia weight factor", "SP-00098-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_COUGH_HR_3", "CEI's Heart Rate normal range weight factor", "SP-00099-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_COUGH_HR_4", "CEI's Heart Rate arrhythmia weight factor", "SP-00100-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_SHORTNESS_BREATH", "CEI's Shortness of breath symptom weight factor", "SP-00134-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_SPIRO", "CEI's Spirometry weight factor", "SP-00094-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_SPO2", "CEI's Spo2 weight factor", "SP-00095-OTH", "");
			yield return new ValneviaCodeableConcept("CEI_WF_WHEEZING", "CEI's Wheezing symptom weight factor", "SP-00132-OTH", "");
			yield return new ValneviaCodeableConcept("DELTA_INDEX", "Delta Index", "OX-00052-MSR", "");
			yield return new ValneviaCodeableConcept("DESATURATION_INDEX", "Desaturation Index", "OX-00056-MSR", "");
			yield return new ValneviaCodeableConcept("DEVICE_FIRMWARE_VERSION", "Device's firmware version", "SP-00149-OTH", "74716-2");
			yield return new ValneviaCodeableConcept("DEVICE_MANUFACTURER", "Device's manufacturer / producer's name", "SP-00148-OTH", "74719-6");
			yield return new ValneviaCodeableConcept("DEVICE_NAME", "Device's name (brand or generic)", "SP-00147-OTH", "74720-4");
			// DEVICE_PEAK_FLOW_AND_PULSE_OXIMETER and DEVICE_SPIROMETER_AND_PULSE_OXIMETER pass
			// the same third argument, SP-00146-OTH. They stay separate in the dictionary only
			// because their first arguments differ.
			yield return new ValneviaCodeableConcept("DEVICE_PEAK_FLOW_AND_PULSE_OXIMETER", "Device type: peak flow meter and pulse oximeter", "SP-00146-OTH", "");
			yield return new ValneviaCodeableConcept("DEVICE_PEAK_FLOW_METER", "Device type: peak flow meter", "SP-00139-OTH", "43145-2");
			yield return new ValneviaCodeableConcept("DEVICE_PULSE_OXIMETER", "Device type: pulse oximeter", "SP-00140-OTH", "74719-6");
			yield return new ValneviaCodeableConcept("DEVICE_SERIAL_NUMBER", "Device's vendor serial number", "SP-00138-OTH", "74715-4");
			yield return new ValneviaCodeableConcept("DEVICE_SMART_ONE", "VALNEVIA device: Smart One", "SP-00142-OTH", "");
			yield return new ValneviaCodeableConcept("DEVICE_SMART_ONE_OXI", "VALNEVIA device: Smart One Oxi", "SP-00143-OTH", "");
			yield return new ValneviaCodeableConcept("DEVICE_SPIROBANK_SMART", "VALNEVIA device: Spirobank Smart", "SP-00144-OTH", "");
			yield return new ValneviaCodeableConcept("DEVICE_SPIROBANK_SMART_OXI", "VALNEVIA device: Spirobank Smart Oxi", "SP-00145-OTH", "");
			yield return new ValneviaCodeableConcept("DEVICE_SPIROMETER", "Device type: spirometer", "SP-00141-OTH", "74716-2");
			yield return new ValneviaCodeableConcept("DEVICE_SPIROMETER_AND_PULSE_OXIMETER", "Device type: spirometer and pulse oximeter", "SP-00146-OTH", "");
			// EI and FEV1_PEF, at its later statement, pass the same description and the same
			// third argument, SP-00083-MSR. Both still get their own key, because only the first
			// argument differs.
			yield return new ValneviaCodeableConcept("EI", "EI (Empey's Index)", "SP-00083-MSR", "");
			yield return new ValneviaCodeableConcept("EXP_RESERVE_VOLUME", "Expiratory reserve volume", "SP-00027-MSR", "");
			yield return new ValneviaCodeableConcept("EXP_TIME", "Expiratory Time", "SP-00032-MSR", "");
			yield return new ValneviaCodeableConcept("EXP_VITAL_CAPACITY", "Expiratory vital capacity", "SP-00023-MSR", "");
			yield return new ValneviaCodeableConcept("EXTR_VOLUME", "Extrapolated volume", "SP-00016-MSR", "65654-6");
			yield return new ValneviaCodeableConcept("FEF25", "FEF 25", "SP-00014-MSR", "");
			yield return new ValneviaCodeableConcept("FEF2575", "FEF 25-75", "SP-00005-MSR", "19927-3");
			// Measured, predicted and personal-best variants share one number and differ only in
			// suffix: FEF2575 uses SP-00005-MSR, FEF2575_PRD uses SP-00005-PRD and FEF2575_PSB
			// uses SP-00005-PSB. The same pattern recurs for FEV1, FEV6, FVC, PEF and PEF_TIME.
			yield return new ValneviaCodeableConcept("FEF2575_PRD", "Predicted FEF25-75", "SP-00005-PRD", "69971-0");
			yield return new ValneviaCodeableConcept("FEF2575_PSB", "Personal best FEF25-75", "SP-00005-PSB", "");
			yield return new ValneviaCodeableConcept("FEF50", "FEF 50", "SP-00015-MSR", "");
			yield return new ValneviaCodeableConcept("FEF50_FIF50", "FEF50 / FIF50", "SP-00081-MSR", "");
			yield return new ValneviaCodeableConcept("FEF75", "FEF75", "SP-00004-MSR", "");
			yield return new ValneviaCodeableConcept("FEF7585", "FEF7585", "SP-00077-MSR", "");
			yield return new ValneviaCodeableConcept("FET", "Forced Expiratory Time", "SP-00150-MSR", "65819-5");
			yield return new ValneviaCodeableConcept("FEV05", "Expiratory volume after 0.5 second", "SP-00071-MSR", "");
			yield return new ValneviaCodeableConcept("FEV05_PERC", "[FEV05/FVC * 100]", "SP-00072-MSR", "");
			yield return new ValneviaCodeableConcept("FEV075", "Expiratory volume after 0.75 second", "SP-00073-MSR", "");
			yield return new ValneviaCodeableConcept("FEV075_PERC", "[FEV075/FVC * 100]", "SP-00074-MSR", "");
			yield return new ValneviaCodeableConcept("FEV1", "Expiratory volume after 1 second", "SP-00002-MSR", "20150-9");
			yield return new ValneviaCodeableConcept("FEV1_FEV05", "RFEV10-5", "SP-00084-MSR", "");
			yield return new ValneviaCodeableConcept("FEV1_FEV6", "FEV1 / FEV6 x 100", "SP-00013-MSR", "");
			yield return new ValneviaCodeableConcept("FEV1_FVC", "FEV1/FVC x 100", "SP-00010-MSR", "19926-5");
			yield return new ValneviaCodeableConcept("FEV1_FVC_PRD", "Predicted FEV1/FVC x 100", "SP-00010-PRD", "19925-7");
			yield return new ValneviaCodeableConcept("FEV1_PEF", "EI (Empey's Index)", "SP-00083-MSR", "");
			yield return new ValneviaCodeableConcept("FEV1_PRD", "Predicted expiratory volume after 1 second", "SP-00002-PRD", "20149-1");
			yield return new ValneviaCodeableConcept("FEV1_PSB", "Personal best expiratory volume after 1 second", "SP-00002-PSB", "");
			yield return new ValneviaCodeableConcept("FEV1_VC", "FEV1%VC", "SP-00021-MSR", "");
			yield return new ValneviaCodeableConcept("FEV2", "Expiratory volume after 2 seconds", "SP-00075-MSR", "");
			yield return new ValneviaCodeableConcept("FEV2_PERC", "[FEV2/FVC * 100]", "SP-00076-MSR", "");
			yield return new ValneviaCodeableConcept("FEV3", "FEV after 3 second", "SP-00012-MSR", "");
			yield return new ValneviaCodeableConcept("FEV3_FVC", "FEV3/FVC x 100", "SP-00022-MSR", "");
			yield return new ValneviaCodeableConcept("FEV6", "FEV after 6 seconds", "SP-00011-MSR", "65655-3");
			yield return new ValneviaCodeableConcept("FEV6_FVC", "Fev 6 / FVC", "SP-00151-MSR", "");
			yield return new ValneviaCodeableConcept("FEV6_PRD", "Predicted FEV after 6 seconds", "SP-00011-PRD", "65656-1");
			yield return new ValneviaCodeableConcept("FEV6_PSB", "Personal best FEV after 6 seconds", "SP-00011-PSB", "");
			// FEV7585 is one of several entries that pass an empty string as the second argument.
			// Others in this list do the same: FVV12, FVV6, FVV62, FVVC2, PEFF2, RFEV, TPEF and
			// VCC2.
			yield return new ValneviaCodeableConcept("FEV7585", "", "SP-00161-MSR", "");
			yield return new ValneviaCodeableConcept("FIF25", "FIF25", "SP-00078-MSR", "");
			yield return new ValneviaCodeableConcept("FIF50", "FIF50", "SP-00079-MSR", "");
			yield return new ValneviaCodeableConcept("FIF75", "FIF75", "SP-00080-MSR", "");
			yield return new ValneviaCodeableConcept("FIV1", "FIV1", "SP-00018-MSR", "");
			yield return new ValneviaCodeableConcept("FIV1_FIVC", "FIV1/FIVC x 100", "SP-00019-MSR", "");
			yield return new ValneviaCodeableConcept("FIVC", "Inspiratory forced vital capacity", "SP-00017-MSR", "");
			yield return new ValneviaCodeableConcept("FLOW_EXP_TIME", "Flow Expiratory Time", "SP-00006-MSR", "");
			yield return new ValneviaCodeableConcept("FLOW_POINTS", "Spirometry flow single measure", "SP-00120-MSR", "");
			yield return new ValneviaCodeableConcept("FVC", "Expiratory forced vital capacity", "SP-00001-MSR", "19868-9");
			yield return new ValneviaCodeableConcept("FVC_PRD", "Predicted expiratory forced vital capacity", "SP-00001-PRD", "19869-7");
			yield return new ValneviaCodeableConcept("FVC_PSB", "Personal best expiratory forced vital capacity", "SP-00001-PSB", "");
			yield return new ValneviaCodeableConcept("FVV1", "Best FVV1", "SP-00009-MSR", "");
			// FVV12 through FVVC2 and the other entries with an empty second argument use
			// third-argument numbers from SP-00155 upward. The numbers are not in the same order
			// as the names.
			yield return new ValneviaCodeableConcept("FVV12", "", "SP-00156-MSR", "");
			yield return new ValneviaCodeableConcept("FVV6", "", "SP-00158-MSR", "");
			yield return new ValneviaCodeableConcept("FVV62", "", "SP-00159-MSR", "");
			yield return new ValneviaCodeableConcept("FVVC", "Best FVC", "SP-00008-MSR", "");
			yield return new ValneviaCodeableConcept("FVVC2", "", "SP-00155-MSR", "");
			yield return new ValneviaCodeableConcept("HR_AVG", "Avg Heart Rate", "OX-00046-MSR", "");
			yield return new ValneviaCodeableConcept("HR_MAX", "Max Heart Rate", "OX-00044-MSR", "");
			yield return new ValneviaCodeableConcept("HR_MEASURED_VALUES", "All heart rate values recorded during the test", "OX-00123-MSR", "");
			yield return new ValneviaCodeableConcept("HR_MIN", "Min HR", "OX-00045-MSR", "8889-8");
			yield return new ValneviaCodeableConcept("INSP_CAPACITY", "Inspiratory capacity", "SP-00025-MSR", "");
			yield return new ValneviaCodeableConcept("INSP_RESERVE_VOLUME", "Inspiratory reserve volume", "SP-00082-MSR", "");
			yield return new ValneviaCodeableConcept("INSP_TIME", "Inspiratory Time", "SP-00031-MSR", "");
			yield return new ValneviaCodeableConcept("INSP_VITAL_CAPACITY", "Inspiratory vital capacity", "SP-00024-MSR", "");
			// IT passes the same third argument, SP-00153-MSR, as the earlier BAROMETRIC_PRESSURE
			// entry, even though the two descriptions differ.
			yield return new ValneviaCodeableConcept("IT", "Fev1 / Vc", "SP-00153-MSR", "");
			yield return new ValneviaCodeableConcept("LUNG_AGE_EST", "Estimated Lung Age", "SP-00039-MSR", "");
			yield return new ValneviaCodeableConcept("MAX_DES_LEN", "Longest evtionent duration", "OX-00055-MSR", "");
			yield return new ValneviaCodeableConcept("MAX_DROP", "Maximum saturation drop", "OX-00059-MSR", "");
			// MEASURED_VALUE shares SP-00120-MSR with FLOW_POINTS. Later, SPO2_MEASURED_VALUES
			// shares SP-00122-MSR with PREDICTED_RANGE_VALUE, and VOLUME_STEP shares SP-00121-MSR
			// with PREDICTED_VALUE. Keys stay unique regardless, because only the first argument
			// must differ.
			yield return new ValneviaCodeableConcept("MEASURED_VALUE", "Category of a measured value", "SP-00120-MSR", "");
			yield return new ValneviaCodeableConcept("MIN_SATURATION", "Minimum saturation", "OX-00057-MSR", "");
			yield return new ValneviaCodeableConcept("MVV", "Maximal voluntary ventilation", "SP-00036-MSR", "");
			yield return new ValneviaCodeableConcept("MVV_CALCULATED", "MVV Calculated", "SP-00040-MSR", "");
			yield return new ValneviaCodeableConcept("NUM_DESAT", "Total number of desaturation events", "OX-00053-MSR", "");
			yield return new ValneviaCodeableConcept("PATIENT_HEIGHT", "Patient's height", "SP-00106-MSR", "8302-2");
			// PATIENT_MEDICAL_INFO and PATIENT_PERSONAL_INFO reuse SP-00131-OTH and SP-00132-OTH.
			// Those same third arguments are also passed by CEI_WF_COUGH and CEI_WF_WHEEZING
			// earlier in the list.
			yield return new ValneviaCodeableConcept("PATIENT_MEDICAL_INFO", "Patient's medical info (height, weight, ...)", "SP-00131-OTH", "34565-2");
			yield return new ValneviaCodeableConcept("PATIENT_PERSONAL_INFO", "Patient's personal info (name, surname, ....)", "SP-00132-OTH", "79191-3");
			yield return new ValneviaCodeableConcept("PATIENT_WEIGHT", "Patient's weight", "SP-00107-MSR", "3141-9");
			yield return new ValneviaCodeableConcept("PEF_MSR", "Peak of expiratory flow (L/s)", "SP-00003-MSR", "33452-4");
			yield return new ValneviaCodeableConcept("PEF_PRD", "Predicted peak of expiratory flow (L/s)", "SP-00003-PRD", "69974-4");
			yield return new ValneviaCodeableConcept("PEF_PSB", "Personal best peak of expiratory flow (L/s)", "SP-00003-PSB", "83368-1");
			yield return new ValneviaCodeableConcept("PEF_TIME", "90% of time PEF", "SP-00070-MSR", "65820-3");
			yield return new ValneviaCodeableConcept("PEF_TIME_PRD", "Predicted 90% of time PEF", "SP-00070-PRD", "");
			yield return new ValneviaCodeableConcept("PEF_TIME_PSB", "Personal best 90% of time PEF", "SP-00070-PSB", "");
			yield return new ValneviaCodeableConcept("PEFF", "Best PEF", "SP-00007-MSR", "");
			yield return new ValneviaCodeableConcept("PEFF2", "", "SP-00157-MSR", "");
			yield return new ValneviaCodeableConcept("PERSONAL_BEST_VALUE", "Category of a personal best value", "SP-00123-MSR", "");
			yield return new ValneviaCodeableConcept("PIF_L_M", "Peak of inspiratory flow (L/m)", "SP-00038-MSR", "");
			yield return new ValneviaCodeableConcept("PIF_L_S", "Peak of inspiratory flow (L/s)", "SP-00020-MSR", "");
			yield return new ValneviaCodeableConcept("PREDICTED_RANGE_VALUE", "Category of a predicted range of values", "SP-00122-MSR", "");
			yield return new ValneviaCodeableConcept("PREDICTED_VALUE", "Category of a predicted value", "SP-00121-MSR", "");
			// The QUALITY_CODE entries take consecutive third-argument numbers from SP-00109 to
			// SP-00115. Their statements follow name order, not number order.
			yield return new ValneviaCodeableConcept("QUALITY_CODE_ABRUPT_END", "Spirometry test quality code: abrupt end", "SP-00112-MSR", "");
			yield return new ValneviaCodeableConcept("QUALITY_CODE_AVOID_COUGHING", "Spirometry test quality code: avoid coughing", "SP-00115-MSR", "");
			yield return new ValneviaCodeableConcept("QUALITY_CODE_BLOW_OUT_FASTER", "Spirometry test quality code: blow out faster", "SP-00110-MSR", "");
			yield return new ValneviaCodeableConcept("QUALITY_CODE_BLOW_OUT_LONGER", "Spirometry test quality code: blow out longer", "SP-00111-MSR", "");
			yield return new ValneviaCodeableConcept("QUALITY_CODE_DO_NOT_HESITATE", "Spirometry test quality code: do not hesitate", "SP-00109-MSR", "");
			yield return new ValneviaCodeableConcept("QUALITY_CODE_DO_NOT_START_TOO_EARLY", "Spirometry test quality code: don't start too early", "SP-00114-MSR", "");
			yield return new ValneviaCodeableConcept("QUALITY_CODE_GOOD_BLOW", "Spirometry test quality code: good blow", "SP-00113-MSR", "");
			yield return new ValneviaCodeableConcept("RESP_RATE", "Respiratory rate", "SP-00030-MSR", "");
			yield return new ValneviaCodeableConcept("RFEV", "", "SP-00162-MSR", "");
			yield return new ValneviaCodeableConcept("SPO2_AVG", "Average SpO2", "OX-00043-MSR", "59408-5");
			yield return new ValneviaCodeableConcept("SPO2_BASE", "SpO2 Base", "OX-00051-MSR", "");
			yield return new ValneviaCodeableConcept("SPO2_LOW_EVENTS", "Number of LowSpO2 Events", "OX-00066-MSR", "");
			yield return new ValneviaCodeableConcept("SPO2_LOW_PERC_TOT_TIME", "LowSpO2 % of Total Time", "OX-00067-MSR", "");
			yield return new ValneviaCodeableConcept("SPO2_MAX", "Max SpO2", "OX-00041-MSR", "");
			yield return new ValneviaCodeableConcept("SPO2_MEASURED_VALUES", "All spo2 values recorded during the test", "SP-00122-MSR", "");
			yield return new ValneviaCodeableConcept("SPO2_MIN", "Min SpO2", "OX-00042-MSR", "");
			yield return new ValneviaCodeableConcept("SYMPTOM_AWAKENINGS", "Night awakenings with asthma symptoms (symptom severity)", "SP-00129-MSR", "82671-9");
			yield return new ValneviaCodeableConcept("SYMPTOM_CHEST_TIGHTNESS", "Chest tightness (symptom severity)", "SP-00127-MSR", "45714-3");
			yield return new ValneviaCodeableConcept("SYMPTOM_CONFUSION", "Disability to do usual activities (symptom severity)", "SP-00130-MSR", "42849-0");
			yield return new ValneviaCodeableConcept("SYMPTOM_DRY_COUGH", "Dry cough (symptom severity)", "SP-00125-MSR", "70442-9");
			yield return new ValneviaCodeableConcept("SYMPTOM_SHORTNESS_BREATH", "Shortness of breath (symptom severity)", "SP-00128-MSR", "54564-0");
			yield return new ValneviaCodeableConcept("SYMPTOM_WHEEZING", "Wheezing and whistles (symptom severity)", "SP-00126-MSR", "28399-4");
			// The T-prefixed oximetry entries have short first arguments such as T120 and T40. A
			// lookup must use these strings exactly, because the dictionary's key comparison is
			// case-sensitive and ordinal.
			yield return new ValneviaCodeableConcept("T120", "BPM  % > 120", "OX-00050-MSR", "");
			yield return new ValneviaCodeableConcept("T40", "BPM  % < 40", "OX-00049-MSR", "");
			yield return new ValneviaCodeableConcept("T5", "Time(s)with SpO2 < 5% of Means SpO2", "OX-00069-MSR", "");
			yield return new ValneviaCodeableConcept("T87", "SpO2 % < 87", "OX-00061-MSR", "");
			yield return new ValneviaCodeableConcept("T88", "SpO2 % < 88", "OX-00060-MSR", "");
			yield return new ValneviaCodeableConcept("T89", "SpO2 % < 89", "OX-00048-MSR", "");
			yield return new ValneviaCodeableConcept("T90", "SpO2 % < 90", "OX-00047-MSR", "");
			yield return new ValneviaCodeableConcept("TACHYCARDIA_EVENTS", "Number of Tachycardia Events", "OX-00062-MSR", "");
			yield return new ValneviaCodeableConcept("TACHYCARDIA_PERC_TOT_TIME", "Tachycardia % of Total Time", "OX-00064-MSR", "");
			// The TEST_TYPE entries mix the SP- and OX- prefixes, all with the -OTH suffix.
			// TEST_TYPE_HR and TEST_TYPE_SPO2 pass the same fourth argument as HR_MIN and SPO2_AVG
			// respectively.
			yield return new ValneviaCodeableConcept("TEST_TYPE_FVC", "Spirometry test: Forced Vital Capacity type", "SP-00116-OTH", "");
			yield return new ValneviaCodeableConcept("TEST_TYPE_HR", "Oximetry test: Heart rate type", "OX-00119-OTH", "8889-8");
			yield return new ValneviaCodeableConcept("TEST_TYPE_MVV", "Spirometry test: Maximum voluntary ventilation test type", "SP-00164-OTH", "");
			yield return new ValneviaCodeableConcept("TEST_TYPE_PEAK_FLOW", "Spirometry test: Peak Flow type", "SP-00117-OTH", "");
			yield return new ValneviaCodeableConcept("TEST_TYPE_PULSE_OXIMETRY", "Oximetry test: Pulse Oximetry type", "OX-00137-OTH", "");
			yield return new ValneviaCodeableConcept("TEST_TYPE_SPO2", "Oximetry test: Oxygen saturation type", "OX-00118-OTH", "59408-5");
			yield return new ValneviaCodeableConcept("TEST_TYPE_VC", "Spirometry test: Vital capacity type", "SP-00163-OTH", "");
			yield return new ValneviaCodeableConcept("TI_THR", "Time intervals threshold", "SP-00105-OTH", "");
			yield return new ValneviaCodeableConcept("TI_TTOT", "tI/ttot", "SP-00035-MSR", "");
			yield return new ValneviaCodeableConcept("TIDAL_VOLUME", "Tidal volume", "SP-00028-MSR", "");
			yield return new ValneviaCodeableConcept("TPEF", "", "SP-00160-MSR", "");
			yield return new ValneviaCodeableConcept("TRIGGERING_FACTOR", "Asthma triggering factor", "SP-00108-OTH", "");
			yield return new ValneviaCodeableConcept("TV_TI", "TV/tI", "SP-00034-MSR", "");
			yield return new ValneviaCodeableConcept("VC", "MAX between EVC E IVC", "SP-00026-MSR", "");
			// VCC2 passes SP-00159-MSR, which FVV62 also passes. It is one more repeated third
			// argument that the dictionary ignores, since keys come from Name alone.
			yield return new ValneviaCodeableConcept("VCC2", "", "SP-00159-MSR", "");
			yield return new ValneviaCodeableConcept("VE", "Minute Ventilation", "SP-00029-MSR", "");
			// This last yield ends the sequence, and the foreach in FillDictionary then stops.
			// Adding a concept means adding one more yield statement here with a first argument no
			// other entry uses. Otherwise Add in FillDictionary throws as soon as the fallback is
			// used.
			yield return new ValneviaCodeableConcept("VOLUME_STEP", "Single step of volume from a flow point to another", "SP-00121-MSR", "");
        }
    }
}

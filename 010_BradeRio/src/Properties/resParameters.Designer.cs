namespace BradeRio.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class resParameters {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resParameters() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BradeRio.Properties.resParameters", typeof(resParameters).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string BAROMETRIC_PRESSURE {
            get {
                return ResourceManager.GetString("BAROMETRIC_PRESSURE", resourceCulture);
            }
        }
        
        public static string BC {
            get {
                return ResourceManager.GetString("BC", resourceCulture);
            }
        }
        
        public static string EI {
            get {
                return ResourceManager.GetString("EI", resourceCulture);
            }
        }
        
        public static string ELA {
            get {
                return ResourceManager.GetString("ELA", resourceCulture);
            }
        }
        
        public static string ERV {
            get {
                return ResourceManager.GetString("ERV", resourceCulture);
            }
        }
        
        public static string EVC {
            get {
                return ResourceManager.GetString("EVC", resourceCulture);
            }
        }
        
        public static string FEF0212 {
            get {
                return ResourceManager.GetString("FEF0212", resourceCulture);
            }
        }
        
        public static string FEF25 {
            get {
                return ResourceManager.GetString("FEF25", resourceCulture);
            }
        }
        
        public static string FEF2575 {
            get {
                return ResourceManager.GetString("FEF2575", resourceCulture);
            }
        }
        
        public static string FEF50 {
            get {
                return ResourceManager.GetString("FEF50", resourceCulture);
            }
        }
        
        public static string FEF75 {
            get {
                return ResourceManager.GetString("FEF75", resourceCulture);
            }
        }
        
        public static string FEF7585 {
            get {
                return ResourceManager.GetString("FEF7585", resourceCulture);
            }
        }
        
        public static string FET {
            get {
                return ResourceManager.GetString("FET", resourceCulture);
            }
        }
        
        public static string FEV05 {
            get {
                return ResourceManager.GetString("FEV05", resourceCulture);
            }
        }
        
        public static string FEV05PERCENT {
            get {
                return ResourceManager.GetString("FEV05PERCENT", resourceCulture);
            }
        }
        
        public static string FEV075 {
            get {
                return ResourceManager.GetString("FEV075", resourceCulture);
            }
        }
        
        public static string FEV075PERCENT {
            get {
                return ResourceManager.GetString("FEV075PERCENT", resourceCulture);
            }
        }
        
        public static string FEV1 {
            get {
                return ResourceManager.GetString("FEV1", resourceCulture);
            }
        }
        
        public static string FEV1FEV05 {
            get {
                return ResourceManager.GetString("FEV1FEV05", resourceCulture);
            }
        }

        public static string FEV1FEV6 {
            get {
                return ResourceManager.GetString("FEV1FEV6", resourceCulture);
            }
        }
        
        public static string FEV1FVC {
            get {
                return ResourceManager.GetString("FEV1FVC", resourceCulture);
            }
        }
        
        public static string FEV1PEF {
            get {
                return ResourceManager.GetString("FEV1PEF", resourceCulture);
            }
        }
        
        public static string FEV1VC {
            get {
                return ResourceManager.GetString("FEV1VC", resourceCulture);
            }
        }
        
        public static string FEV2 {
            get {
                return ResourceManager.GetString("FEV2", resourceCulture);
            }
        }
        
        public static string FEV2PERCENT {
            get {
                return ResourceManager.GetString("FEV2PERCENT", resourceCulture);
            }
        }
        
        public static string FEV3 {
            get {
                return ResourceManager.GetString("FEV3", resourceCulture);
            }
        }
        
        public static string FEV3FVC {
            get {
                return ResourceManager.GetString("FEV3FVC", resourceCulture);
            }
        }
        
        public static string FEV6 {
            get {
                return ResourceManager.GetString("FEV6", resourceCulture);
            }
        }
        
        public static string FEV6FVC {
            get {
                return ResourceManager.GetString("FEV6FVC", resourceCulture);
            }
        }
        
        public static string FEV7585 {
            get {
                return ResourceManager.GetString("FEV7585", resourceCulture);
            }
        }
        
        public static string FIF25 {
            get {
                return ResourceManager.GetString("FIF25", resourceCulture);
            }
        }
        
        public static string FIF50 {
            get {
                return ResourceManager.GetString("FIF50", resourceCulture);
            }
        }
        
        public static string FIF75 {
            get {
                return ResourceManager.GetString("FIF75", resourceCulture);
            }
        }
        
        public static string FIV1 {
            get {
                return ResourceManager.GetString("FIV1", resourceCulture);
            }
        }
        
        public static string FIV1FIVC {
            get {
                return ResourceManager.GetString("FIV1FIVC", resourceCulture);
            }
        }
        
        public static string FIVC {
            get {
                return ResourceManager.GetString("FIVC", resourceCulture);
            }
        }
        
        public static string FVC {
            get {
                return ResourceManager.GetString("FVC", resourceCulture);
            }
        }
        
        public static string FVV1 {
            get {
                return ResourceManager.GetString("FVV1", resourceCulture);
            }
        }
        
        public static string FVV12 {
            get {
                return ResourceManager.GetString("FVV12", resourceCulture);
            }
        }
        
        public static string FVV6 {
            get {
                return ResourceManager.GetString("FVV6", resourceCulture);
            }
        }
        
        public static string FVV62 {
            get {
                return ResourceManager.GetString("FVV62", resourceCulture);
            }
        }
        
        public static string FVVC {
            get {
                return ResourceManager.GetString("FVVC", resourceCulture);
            }
        }
        
        public static string FVVC2 {
            get {
                return ResourceManager.GetString("FVVC2", resourceCulture);
            }
        }
        
        public static string IC {
            get {
                return ResourceManager.GetString("IC", resourceCulture);
            }
        }
        
        public static string IRV {
            get {
                return ResourceManager.GetString("IRV", resourceCulture);
            }
        }
        
        public static string IT {
            get {
                return ResourceManager.GetString("IT", resourceCulture);
            }
        }
        
        public static string IVC {
            get {
                return ResourceManager.GetString("IVC", resourceCulture);
            }
        }
        
        public static string MV {
            get {
                return ResourceManager.GetString("MV", resourceCulture);
            }
        }
        
        public static string MVV {
            get {
                return ResourceManager.GetString("MVV", resourceCulture);
            }
        }
        
        public static string MVVCALC {
            get {
                return ResourceManager.GetString("MVVCALC", resourceCulture);
            }
        }
        
        public static string OXI_6MWT_AUC {
            get {
                return ResourceManager.GetString("OXI_6MWT_AUC", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_BASE {
            get {
                return ResourceManager.GetString("OXI_GENERIC_BASE", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_BASEBPM {
            get {
                return ResourceManager.GetString("OXI_GENERIC_BASEBPM", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_BRADY_PERCENTOFTIME {
            get {
                return ResourceManager.GetString("OXI_GENERIC_BRADY_PERCENTOFTIME", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_BRADYCARDIAEVENTS {
            get {
                return ResourceManager.GetString("OXI_GENERIC_BRADYCARDIAEVENTS", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_DELTAINDEX {
            get {
                return ResourceManager.GetString("OXI_GENERIC_DELTAINDEX", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_HRAVG {
            get {
                return ResourceManager.GetString("OXI_GENERIC_HRAVG", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_HRMAX {
            get {
                return ResourceManager.GetString("OXI_GENERIC_HRMAX", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_HRMIN {
            get {
                return ResourceManager.GetString("OXI_GENERIC_HRMIN", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_LOWSPO2EVENTS {
            get {
                return ResourceManager.GetString("OXI_GENERIC_LOWSPO2EVENTS", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_LOWSPO2PERCENTOFTIME {
            get {
                return ResourceManager.GetString("OXI_GENERIC_LOWSPO2PERCENTOFTIME", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_SPO2AVG {
            get {
                return ResourceManager.GetString("OXI_GENERIC_SPO2AVG", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_SPO2MAX {
            get {
                return ResourceManager.GetString("OXI_GENERIC_SPO2MAX", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_SPO2MIN {
            get {
                return ResourceManager.GetString("OXI_GENERIC_SPO2MIN", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T120 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T120", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T40 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T40", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T5 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T5", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T87 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T87", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T88 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T88", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T89 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T89", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_T90 {
            get {
                return ResourceManager.GetString("OXI_GENERIC_T90", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_TACHYCARDIAEVENTS {
            get {
                return ResourceManager.GetString("OXI_GENERIC_TACHYCARDIAEVENTS", resourceCulture);
            }
        }
        
        public static string OXI_GENERIC_TACHYPERCENTOFTIME {
            get {
                return ResourceManager.GetString("OXI_GENERIC_TACHYPERCENTOFTIME", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_AVGDESATLEN {
            get {
                return ResourceManager.GetString("OXI_SLEEP_AVGDESATLEN", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_AVGDROPS {
            get {
                return ResourceManager.GetString("OXI_SLEEP_AVGDROPS", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_MAXDESATLEN {
            get {
                return ResourceManager.GetString("OXI_SLEEP_MAXDESATLEN", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_MAXDROP {
            get {
                return ResourceManager.GetString("OXI_SLEEP_MAXDROP", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_MINSATUR {
            get {
                return ResourceManager.GetString("OXI_SLEEP_MINSATUR", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD4DURATION {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD4DURATION", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD4EVENTS {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD4EVENTS", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD4PERCENTOFTIME {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD4PERCENTOFTIME", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD85DURATION {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD85DURATION", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD85EVENTS {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD85EVENTS", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD85PERCENTOFTIME {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD85PERCENTOFTIME", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD89DURATION {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD89DURATION", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD89EVENTS {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD89EVENTS", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NOD89PERCENTOFTIME {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NOD89PERCENTOFTIME", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_NUMDESAT {
            get {
                return ResourceManager.GetString("OXI_SLEEP_NUMDESAT", resourceCulture);
            }
        }
        
        public static string OXI_SLEEP_ODI {
            get {
                return ResourceManager.GetString("OXI_SLEEP_ODI", resourceCulture);
            }
        }
        
        public static string PATIENT_HEIGHT {
            get {
                return ResourceManager.GetString("PATIENT_HEIGHT", resourceCulture);
            }
        }
        
        public static string PATIENT_POSITION {
            get {
                return ResourceManager.GetString("PATIENT_POSITION", resourceCulture);
            }
        }
        
        public static string PATIENT_WEIGHT {
            get {
                return ResourceManager.GetString("PATIENT_WEIGHT", resourceCulture);
            }
        }
        
        public static string PEF {
            get {
                return ResourceManager.GetString("PEF", resourceCulture);
            }
        }
        
        public static string PEF_Lm {
            get {
                return ResourceManager.GetString("PEF_Lm", resourceCulture);
            }
        }
        
        public static string PEFF {
            get {
                return ResourceManager.GetString("PEFF", resourceCulture);
            }
        }
        
        public static string PEFF2 {
            get {
                return ResourceManager.GetString("PEFF2", resourceCulture);
            }
        }
        
        public static string PEFTIME {
            get {
                return ResourceManager.GetString("PEFTIME", resourceCulture);
            }
        }
        
        public static string PIF {
            get {
                return ResourceManager.GetString("PIF", resourceCulture);
            }
        }
        
        public static string PIF_Lm {
            get {
                return ResourceManager.GetString("PIF_Lm", resourceCulture);
            }
        }
        
        public static string R50 {
            get {
                return ResourceManager.GetString("R50", resourceCulture);
            }
        }
        
        public static string RFEV {
            get {
                return ResourceManager.GetString("RFEV", resourceCulture);
            }
        }
        
        public static string RR {
            get {
                return ResourceManager.GetString("RR", resourceCulture);
            }
        }
        
        public static string SET {
            get {
                return ResourceManager.GetString("SET", resourceCulture);
            }
        }
        
        public static string SIT {
            get {
                return ResourceManager.GetString("SIT", resourceCulture);
            }
        }
        
        public static string SVC {
            get {
                return ResourceManager.GetString("SVC", resourceCulture);
            }
        }
        
        public static string TE {
            get {
                return ResourceManager.GetString("TE", resourceCulture);
            }
        }
        
        public static string TETI {
            get {
                return ResourceManager.GetString("TETI", resourceCulture);
            }
        }
        
        public static string TI {
            get {
                return ResourceManager.GetString("TI", resourceCulture);
            }
        }
        
        public static string TITTOT {
            get {
                return ResourceManager.GetString("TITTOT", resourceCulture);
            }
        }
        
        public static string TPEF {
            get {
                return ResourceManager.GetString("TPEF", resourceCulture);
            }
        }
        
        public static string TV {
            get {
                return ResourceManager.GetString("TV", resourceCulture);
            }
        }
        
        public static string TVTI {
            get {
                return ResourceManager.GetString("TVTI", resourceCulture);
            }
        }
        
        public static string VC {
            get {
                return ResourceManager.GetString("VC", resourceCulture);
            }
        }
        
        public static string VCC {
            get {
                return ResourceManager.GetString("VCC", resourceCulture);
            }
        }
        
        public static string VCC2 {
            get {
                return ResourceManager.GetString("VCC2", resourceCulture);
            }
        }
        
        public static string VE {
            get {
                return ResourceManager.GetString("VE", resourceCulture);
            }
        }
        
        public static string VEXT {
            get {
                return ResourceManager.GetString("VEXT", resourceCulture);
            }
        }
        
        public static string VEXT_P {
            get {
                return ResourceManager.GetString("VEXT_P", resourceCulture);
            }
        }
        
        public static string VTTI {
            get {
                return ResourceManager.GetString("VTTI", resourceCulture);
            }
        }
    }
}

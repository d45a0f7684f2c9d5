namespace JalbeRo.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalbeRo.Properties.strings", typeof(strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Awake {
            get {
                return ResourceManager.GetString("Awake", resourceCulture);
            }
        }
        
        public static string BpmSeries {
            get {
                return ResourceManager.GetString("BpmSeries", resourceCulture);
            }
        }
        
        public static string Dosage {
            get {
                return ResourceManager.GetString("Dosage", resourceCulture);
            }
        }
        
        public static string Exercise {
            get {
                return ResourceManager.GetString("Exercise", resourceCulture);
            }
        }
        
        public static string Flow {
            get {
                return ResourceManager.GetString("Flow", resourceCulture);
            }
        }

        public static string PercentFallFev1 {
            get {
                return ResourceManager.GetString("PercentFallFev1", resourceCulture);
            }
        }

        public static string PulseRate {
            get {
                return ResourceManager.GetString("PulseRate", resourceCulture);
            }
        }

        public static string QuadrantMatrixAxisXTitle {
            get {
                return ResourceManager.GetString("QuadrantMatrixAxisXTitle", resourceCulture);
            }
        }

        public static string QuadrantMatrixAxisYTitle {
            get {
                return ResourceManager.GetString("QuadrantMatrixAxisYTitle", resourceCulture);
            }
        }

        public static string QuadrantMatrixMixedZoneTitle {
            get {
                return ResourceManager.GetString("QuadrantMatrixMixedZoneTitle", resourceCulture);
            }
        }

        public static string QuadrantMatrixNormalZoneTitle {
            get {
                return ResourceManager.GetString("QuadrantMatrixNormalZoneTitle", resourceCulture);
            }
        }

        public static string QuadrantMatrixObstructiveZoneTitle {
            get {
                return ResourceManager.GetString("QuadrantMatrixObstructiveZoneTitle", resourceCulture);
            }
        }

        public static string QuadrantMatrixRestrictiveZoneTitle {
            get {
                return ResourceManager.GetString("QuadrantMatrixRestrictiveZoneTitle", resourceCulture);
            }
        }
        
        public static string Rest {
            get {
                return ResourceManager.GetString("Rest", resourceCulture);
            }
        }
        
        public static string Sleep {
            get {
                return ResourceManager.GetString("Sleep", resourceCulture);
            }
        }

        public static string Spo2Series {
            get {
                return ResourceManager.GetString("Spo2Series", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimePerc {
            get {
                return ResourceManager.GetString("TimePerc", resourceCulture);
            }
        }
        
        public static string TrialPerformedAt {
            get {
                return ResourceManager.GetString("TrialPerformedAt", resourceCulture);
            }
        }
        
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
    }
}

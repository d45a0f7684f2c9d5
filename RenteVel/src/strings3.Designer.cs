namespace RenteVel
{
    /// <summary>Report texts (strongly typed resource class over strings3.resx).</summary>
    public class strings3
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("RenteVel.strings3", typeof(strings3).Assembly);

        public static global::System.Globalization.CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string Correction => ResourceManager.GetString("Correction", resourceCulture);

        public static string Humidity => ResourceManager.GetString("Humidity", resourceCulture);

        public static string LastCalibrationApplied => ResourceManager.GetString("LastCalibrationApplied", resourceCulture);

        public static string PerformedBy => ResourceManager.GetString("PerformedBy", resourceCulture);

        public static string Pressure => ResourceManager.GetString("Pressure", resourceCulture);

        public static string Repeatability => ResourceManager.GetString("Repeatability", resourceCulture);

        public static string ReportedBy => ResourceManager.GetString("ReportedBy", resourceCulture);

        public static string SignatureLine => ResourceManager.GetString("SignatureLine", resourceCulture);

        public static string Temperature => ResourceManager.GetString("Temperature", resourceCulture);

        public static string TestConditions => ResourceManager.GetString("TestConditions", resourceCulture);
    }
}

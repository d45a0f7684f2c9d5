namespace RenteVel
{
    /// <summary>Report texts (strongly typed resource class over strings2.resx).</summary>
    public class strings2
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("RenteVel.strings2", typeof(strings2).Assembly);

        public static global::System.Globalization.CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string DesaturationPeakSleep => ResourceManager.GetString("DesaturationPeakSleep", resourceCulture);

        public static string HolterOxi => ResourceManager.GetString("HolterOxi", resourceCulture);

        public static string LongestDurationSleep => ResourceManager.GetString("LongestDurationSleep", resourceCulture);

        public static string MeanDesaturationSleep => ResourceManager.GetString("MeanDesaturationSleep", resourceCulture);

        public static string MeanDurationSleep => ResourceManager.GetString("MeanDurationSleep", resourceCulture);

        public static string NonSupinePositionODISlepp => ResourceManager.GetString("NonSupinePositionODISlepp", resourceCulture);

        public static string ODIDesaturationIndexSleep => ResourceManager.GetString("ODIDesaturationIndexSleep", resourceCulture);

        public static string RecordingIntervalSleep => ResourceManager.GetString("RecordingIntervalSleep", resourceCulture);

        public static string SleepOxi => ResourceManager.GetString("SleepOxi", resourceCulture);

        public static string SupinePositionODISleep => ResourceManager.GetString("SupinePositionODISleep", resourceCulture);

        public static string TotalDesaturationEventSleep => ResourceManager.GetString("TotalDesaturationEventSleep", resourceCulture);
    }
}

// Strongly typed access to ConvertersResource.resx: the texts the converters and the Decimals formatter show.
// (Named ConvertersResource.cs so that the SDK names the embedded .resx after this class.)
namespace DrataRa.Views.Converters
{
    public class ConvertersResource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal ConvertersResource() { }

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("DrataRa.Views.Converters.ConvertersResource", typeof(ConvertersResource).Assembly);

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string NullNumericValue => ResourceManager.GetString("NullNumericValue", Culture);
        public static string DecimalsAverage => ResourceManager.GetString("DecimalsAverage", Culture);
        public static string DecimalsMin => ResourceManager.GetString("DecimalsMin", Culture);
        public static string DecimalsMax => ResourceManager.GetString("DecimalsMax", Culture);
        public static string PercentageText => ResourceManager.GetString("PercentageText", Culture);
        public static string Bpm => ResourceManager.GetString("Bpm", Culture);
    }
}

namespace SymeTro
{
    /// <summary>
    /// Strongly typed access to the exception messages (exeptionStrings.resx).
    /// </summary>
    internal class exeptionStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("SymeTro.exeptionStrings", typeof(exeptionStrings).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string BadValneviaFileName => ResourceManager.GetString("BadValneviaFileName", Culture);
        internal static string DeviceNotRecognized => ResourceManager.GetString("DeviceNotRecognized", Culture);
        internal static string DeviceNotSupported => ResourceManager.GetString("DeviceNotSupported", Culture);
    }
}

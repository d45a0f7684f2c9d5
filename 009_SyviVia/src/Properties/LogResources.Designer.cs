namespace SyviVia.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class LogResources
    {
        private static ResourceManager resourceMan;

        internal LogResources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan is null)
                {
                    resourceMan = new ResourceManager("SyviVia.Properties.LogResources", typeof(LogResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string SessionDate => ResourceManager.GetString("SessionDate", Culture);

        internal static string SessionPatient => ResourceManager.GetString("SessionPatient", Culture);

        internal static string TrialDate => ResourceManager.GetString("TrialDate", Culture);

        internal static string TrialType => ResourceManager.GetString("TrialType", Culture);
    }
}

namespace SyviVia.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class LogActionResources
    {
        private static ResourceManager resourceMan;

        internal LogActionResources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan is null)
                {
                    resourceMan = new ResourceManager("SyviVia.Properties.LogActionResources", typeof(LogActionResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }
    }
}

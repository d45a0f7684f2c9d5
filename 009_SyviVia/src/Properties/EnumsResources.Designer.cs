namespace SyviVia.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class EnumsResources
    {
        private static ResourceManager resourceMan;

        internal EnumsResources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan is null)
                {
                    resourceMan = new ResourceManager("SyviVia.Properties.EnumsResources", typeof(EnumsResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }
    }
}

using System.Drawing;

namespace RenteVel.Properties
{
    /// <summary>Images the reports draw.</summary>
    public static class Resources
    {
        /// <summary>Default manufacturer logo of the report footer.</summary>
        public static Bitmap ValneviaLogo
        {
            get
            {
                using var stream = typeof(Resources).Assembly.GetManifestResourceStream("RenteVel.Properties.ValneviaLogo.png");
                return new Bitmap(stream);
            }
        }
    }
}

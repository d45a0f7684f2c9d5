using System.Drawing;

namespace RenteVel
{
    /// <summary>Logo printed in the report footer, with its size on the page in centimetres.</summary>
    public class ReportManufacturerLogo
    {
        public Image Image { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}

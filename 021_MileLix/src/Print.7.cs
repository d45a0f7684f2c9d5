using Color = System.Drawing.Color;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using XGraphics = PdfSharp.Drawing.XGraphics;
using XSolidBrush = PdfSharp.Drawing.XSolidBrush;
using BradeRio;
using SymeTro;
using BelvaDex.Gas;
using System.Windows.Media.Media3D;
using RenteVel;
using System.Net.Mime;

namespace MileLix
{
    public partial class Print
    {



    }
}

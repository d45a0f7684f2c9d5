/*
 * Builds PDF reports with PdfSharp through an abstract base class. The base creates a document
 * with one first page sized Letter or A4, prepares fonts, and offers drawing helpers that take
 * centimetres and scale them by the points-per-centimetre factor cf. Every helper draws through
 * the shared gfx and tf fields, so it draws on whichever page gfx was last opened for. Subclasses
 * implement CreatePdf. FinalizePdfDocument stamps the header and the instrument text, then the
 * logo, printed-by line, page counter and footer rule on each page, and saves the document to a
 * memory stream.
 */
using System.Drawing;
using System.Drawing.Imaging;
using BradeRio;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace MileLix;

abstract class Report
{
    public double CorrectionValue { get; set; } = 1;

    /// <summary>
    /// A static constructor runs before the first instance constructor, so the global font resolver
    /// is in place before the constructor below creates any XFont.
    /// </summary>
    static Report()
    {
        GlobalFontSettings.FontResolver = new RenteVel.ValneviaFontResolver();
    }

    /// <summary>
    /// Creates only the first page. Its size is Letter for PaperSize.Letter and A4 for every other
    /// value, and it takes the given orientation. Any further pages in pages are outside this
    /// constructor.
    /// </summary>
    public Report(PaperSize paperSize, PageOrientation pageOrientation = PageOrientation.Portrait)
    {
        Document = new PdfDocument();
        Document.Info.Title = "Created by VALNEVIA software";

        pages = new List<PdfPage>();
        pages.Add(Document.AddPage());

        this.paperSize = paperSize;
        this.pageOrientation = pageOrientation;

        if (paperSize == PaperSize.Letter)
        {
            pages[0].Size = PdfSharp.PageSize.Letter;
        }
        else
        {
            pages[0].Size = PdfSharp.PageSize.A4;
        }
        
        pages[0].Orientation = this.pageOrientation;

        // This is read after both size and orientation are applied, so a landscape page stores its
        // shorter side as the height.
        PageHeightCm = pages[0].Height.Centimeter;
        
        XPdfFontOptions options = XPdfFontOptions.UnicodeDefault;

       //fonts //
        fontHeader10 = new XFont("Arial Unicode MS", 10, XFontStyleEx.Bold, options);
        // Many of these fonts share family, size and style but are still separate instances.
        // PutText chooses the brush by comparing font references, so each instance stands for one
        // text colour rather than one typeface setting.
        fontHeaderGray8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontCompany14 = new XFont("Arial Unicode MS", 14, XFontStyleEx.Bold, options);
        fontNormal10 = new XFont("Arial Unicode MS", 10, XFontStyleEx.Regular, options);
        fontNormalGray10 = new XFont("Arial Unicode MS", 10, XFontStyleEx.Regular, options);
        fontNormalRed10 = new XFont("Arial Unicode MS", 10, XFontStyleEx.Regular, options);
        fontSmall9 = new XFont("Arial Unicode MS", 9, XFontStyleEx.Regular, options);
        fontSmallRed9 = new XFont("Arial Unicode MS", 9, XFontStyleEx.Regular, options);
        fontExtraSmall5 = new XFont("Arial Unicode MS", 5, XFontStyleEx.Bold, options);
        fontExtraSmall7 = new XFont("Arial Unicode MS", 7, XFontStyleEx.Regular, options);
        fontExtraSmallGray6 = new XFont("Arial Unicode MS", 6, XFontStyleEx.Regular, options);
        fontExtraSmallGray7 = new XFont("Arial Unicode MS", 7, XFontStyleEx.Regular, options);
        fontSmallGreen8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallAquamarine8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallBlue8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallRed8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallOrange8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallCyan8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallMediumVioletRed8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallSlateBlue8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallMagenta8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallHotPink8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallGold8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallTeal8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallPurple8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallSienna8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallDarkRed8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontSmallDarkSeaGreen8 = new XFont("Arial Unicode MS", 8, XFontStyleEx.Bold, options);
        fontHeaderBlue10 = new XFont("Arial Unicode MS", 10, XFontStyleEx.Bold, options);
        fontHeaderGreen10 = new XFont("Helvetica", 10, XFontStyleEx.Bold, options);
        fontNormalBlackBold10 = new XFont("Helvetica", 10, XFontStyleEx.Bold, options);

        alignLeft = XParagraphAlignment.Left;
        alignRight = XParagraphAlignment.Right;
        alignCenter = XParagraphAlignment.Center;


        // Calcular canvas (lienzo) //
        {
            // Avisos: 

            //Height: devuelve altura en points. Esto es, en vez de devolver 5.5x210/72 devuelve (simplificando) 5.5x210
            //Height.Centimeter: convierte points a cms haciendo la operacion (simplificando) Height/210x5.5
            //Height.Millimeter: convierte points a mms haciendo la operacion (simplificando) Height/210x55, a diferencia de Centimeter, el resultado sera 54.999999

            // Ahora siguiendo con el ejemplo anterior, con la operacion pages.[0].Height (5.5x210) / pages.[0].Height.Centimeter (Height/210x5.5) 
            // obtendremos una buena aproximacion al factor de conversion 210 para cms y 72 para pulgadas

            cf = pages[0].Height / pages[0].Height.Centimeter;
        }
 
        // gfx and tf start on the first page. Moving to another page means disposing gfx and
        // creating both again, as FinalizePdfDocument does.
        gfx = XGraphics.FromPdfPage(pages[0]);

        tf = new XTextFormatter(gfx);
    }

    public string DateTime { get; set; }
    public string InstrumentUsed { get; set; }

    public string SoftwareName { get; set; }
    public string SoftwareVersion { get; set; }
    /// <summary>
    /// Pages are indexed from zero here, while FinalizePdfDocument receives pageInstrumentUsed
    /// counted from one.
    /// </summary>
    protected List<PdfPage> pages;
    protected PdfDocument Document { get; }
    protected double PageHeightCm { get; set; }
    protected string Header { get; set; }

    public bool LogoStretch { get; set; }

    public bool ShowLastCalibrationDate { get; set; } = false;

    public string SubHeader1 { get; set; }

    public string SubHeader2 { get; set; }

    public string SubHeader3 { get; set; }

    /// <summary>
    /// When this is null, FinalizePdfDocument falls back to the built-in logo resource and a
    /// default logo width and height in centimetres.
    /// </summary>
    public RenteVel.ReportManufacturerLogo ManufacturerLogo { get;  set; }

    /// <summary>
    /// Points per centimetre, computed in the constructor from the first page's height in points
    /// and in centimetres. Every cm-based helper except PutHeaderText multiplies its coordinates by
    /// this value.
    /// </summary>
    protected double cf;
    /// <summary>
    /// Shared drawing surface for all helpers. It points at one page at a time and is replaced
    /// whenever another page is drawn on.
    /// </summary>
    protected XGraphics gfx;
    protected XTextFormatter tf;
    protected XFont fontHeader10;
    protected XFont fontHeaderGray8;
    protected XFont fontCompany14;
    protected XFont fontNormal10;
    protected XFont fontNormalGray10;

    protected XFont fontNormalRed10;
    protected XFont fontSmall9;
    protected XFont fontSmallRed9;
    protected XFont fontExtraSmall5;
    protected XFont fontExtraSmall7;
    protected XFont fontExtraSmallGray6;
    protected XFont fontExtraSmallGray7;
    protected XFont fontSmallGreen8;
    protected XFont fontHeaderGreen10;
    protected XFont fontNormalBlackBold10;
    protected XFont fontSmallAquamarine8;
    protected XFont fontSmallBlue8;
    protected XFont fontSmallPurple8;
    protected XFont fontSmallSienna8;
    protected XFont fontSmallDarkRed8;
    protected XFont fontSmallDarkSeaGreen8;
    protected XFont fontHeaderBlue10;
    protected XFont fontSmallRed8;
    protected XFont fontSmallOrange8;
    protected XFont fontSmallCyan8;
    protected XFont fontSmallMagenta8;
    protected XFont fontSmallMediumVioletRed8;
    protected XFont fontSmallSlateBlue8;
    protected XFont fontSmallGold8;
    protected XFont fontSmallTeal8;
    protected XFont fontSmallHotPink8;

    protected XParagraphAlignment alignLeft;
    protected XParagraphAlignment alignRight;
    protected XParagraphAlignment alignCenter;

    protected PaperSize paperSize;

    protected PageOrientation pageOrientation;



    /// <summary>
    /// Implemented by each concrete report to lay out its content and return the finished PDF as a
    /// stream.
    /// </summary>
    public abstract Stream CreatePdf();



    /// <summary>
    /// Reopens the graphics on several pages in turn and leaves gfx attached to the last page.
    /// pageInstrumentUsed is one-based. A non-zero numberPageIndex replaces the per-page numbering
    /// in the footer counter.
    /// </summary>
    protected virtual Stream FinalizePdfDocument(double yOffsetInstrumentUsed, int pageInstrumentUsed, int numberPageIndex = 0)
    {
        

        // Nombre del equipo //
        this.gfx.Dispose();
        this.gfx = XGraphics.FromPdfPage(this.pages[0]);
        this.tf = new XTextFormatter(this.gfx);
        // The header goes on the first page only, at 1 cm by 0.85 cm, in the blue header font.
        PutText(this.Header, 1, 0.85, 7, 0.5, this.fontHeaderBlue10, this.alignLeft);

        gfx.Dispose();
        // pageInstrumentUsed counts from one, so 1 selects pages[0]. A value of 0 or one above the
        // page count would index outside the list.
        gfx = XGraphics.FromPdfPage(pages[pageInstrumentUsed - 1]);
        tf = new XTextFormatter(gfx);
        PutText(RenteVel.strings.InstrumentUsed + Environment.NewLine + InstrumentUsed, 11.5, yOffsetInstrumentUsed, 8.6, 1.5, fontSmall9, alignRight);

        using Bitmap logoImage = new Bitmap(ManufacturerLogo?.Image ?? RenteVel.Properties.Resources.ValneviaLogo);
        using Stream streamLogo = new MemoryStream();
        // The logo is encoded to PNG once, and that single stream is handed to drawImage for every
        // page in the loop.
        logoImage.Save(streamLogo, ImageFormat.Png);


        // For each page, disposing the previous gfx before opening a new one keeps a single live
        // graphics object, which all helpers share.
        for (int pageIndex = 0; pageIndex < pages.Count; pageIndex++)
        {
            gfx.Dispose();
            gfx = XGraphics.FromPdfPage(pages[pageIndex]);
            tf = new XTextFormatter(gfx);

            double xlogo = 1;
            // The footer position comes from the first page's height, so every page gets its
            // footer at the same distance from that height.
            double ylogo = pages[0].Height.Centimeter - 1.45;
            
            // The default width of 2.208 cm and height of 0.401 cm apply only when no
            // ManufacturerLogo is set.
            this.drawImage(streamLogo, xlogo, ylogo, ManufacturerLogo?.Width ?? 2.208, ManufacturerLogo?.Height ??0.401);

            //Versión SW properties//
            PutText(RenteVel.strings.PrintedBy + " " + SoftwareName + " " + SoftwareVersion, 3.4, pages[0].Height.Centimeter - 1.3, 6, 0.5, fontExtraSmall7, alignLeft);

            // X Of Y Pages
            if (numberPageIndex != 0)
            {
                // With numberPageIndex set, every page shows that number with a fixed total of 2,
                // whatever pages.Count is.
                PutText(string.Format(RenteVel.strings.PageOfPages, numberPageIndex, 2), 11.1, PageHeightCm - 1.3, 9, 0.5, fontExtraSmall7, alignRight);
            }
            else
            {
                // Page numbers shown are one-based. For example, the third of five pages gets the
                // arguments 3 and 5 for the PageOfPages format.
                PutText(string.Format(RenteVel.strings.PageOfPages, pageIndex + 1, pages.Count), 11.1, PageHeightCm - 1.3, 9, 0.5, fontExtraSmall7, alignRight);
            }

            // The light-gray rule runs from x = 1 cm across 19.1 cm, placed 0.95 cm above the
            // height of the first page.
            DrawLineHorizontal(1, pages[0].Height.Centimeter - 0.95, 19.1);
        }

        // The stream is returned to the caller without being disposed, so the caller owns it.
        MemoryStream ms = new MemoryStream();
        Document.Save(ms);
        return ms;
    }

    /// <summary>
    /// Draws text in a box given in centimetres, scaled by cf. A null text draws nothing, while an
    /// empty string still reaches the formatter. The text colour depends only on which font
    /// instance is passed.
    /// </summary>
    protected void PutText(string text, double x_cm, double y_cm, double width_cm, double height_cm, XFont font, XParagraphAlignment format)
    {
        if (text == null) return;

        // Strings with any Hebrew or Arabic character are reordered, because the formatter lays
        // glyphs out left to right.
        if(IsRightToLeftText(text))
        {
            text = ReverseRtlText(text);
        }

        XRect rectangle = new XRect(x_cm * cf, y_cm * cf, width_cm * cf, height_cm * cf);
        gfx.DrawRectangle(XBrushes.Transparent, rectangle);
        // Alignment is set on the shared tf, so it stays in effect for later uses of tf until
        // changed again.
        tf.Alignment = format;

        // Reference comparison: a different XFont built with the same settings would not match
        // here and would fall through to black.
        if (font == fontHeaderGray8 || font == fontExtraSmallGray6 || font == fontExtraSmallGray7)
        {
            tf.DrawString(text, font, XBrushes.Gray, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallAquamarine8)
        {
            tf.DrawString(text, font, XBrushes.Aquamarine, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallBlue8)
        {
            tf.DrawString(text, font, XBrushes.Blue, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallRed8)
        {
            tf.DrawString(text, font, XBrushes.Red, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallOrange8)
        {
            tf.DrawString(text, font, XBrushes.Orange, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallCyan8)
        {
            tf.DrawString(text, font, XBrushes.Cyan, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallMediumVioletRed8)
        {
            tf.DrawString(text, font, XBrushes.MediumVioletRed, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallSlateBlue8)
        {
            tf.DrawString(text, font, XBrushes.SlateBlue, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallMagenta8)
        {
            tf.DrawString(text, font, XBrushes.Magenta, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallHotPink8)
        {
            tf.DrawString(text, font, XBrushes.HotPink, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallGold8)
        {
            tf.DrawString(text, font, XBrushes.Gold, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallTeal8)
        {
            tf.DrawString(text, font, XBrushes.Teal, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallPurple8)
        {
            tf.DrawString(text, font, XBrushes.Purple, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallSienna8)
        {
            tf.DrawString(text, font, XBrushes.Sienna, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallDarkRed8)
        {
            tf.DrawString(text, font, XBrushes.DarkRed, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallDarkSeaGreen8)
        {
            tf.DrawString(text, font, XBrushes.DarkSeaGreen, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallGreen8)
        {
            tf.DrawString(text, font, XBrushes.Green, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontHeaderGreen10)
        {
            tf.DrawString(text, font, XBrushes.DarkGreen, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontNormalBlackBold10)
        {
            tf.DrawString(text, font, XBrushes.Black, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontSmallRed9)
        {
            tf.DrawString(text, font, XBrushes.Red, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontHeaderBlue10)
        {
            tf.DrawString(text, font, XBrushes.Blue, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontNormalGray10)
        {
            tf.DrawString(text, font, XBrushes.SlateGray, rectangle, XStringFormats.TopLeft);
        }
        else if (font == fontNormalRed10)
        {
            tf.DrawString(text, font, XBrushes.Red, rectangle, XStringFormats.TopLeft);
        }
        else
        {
            // Every font not matched above is drawn in black, for example fontHeader10,
            // fontNormal10, fontSmall9, fontCompany14 and fontExtraSmall5.
            tf.DrawString(text, font, XBrushes.Black, rectangle, XStringFormats.TopLeft);
        }
    }

    /// <summary>
    /// Returns true if at least one character lies in the Hebrew, Arabic, Arabic Supplement or
    /// Arabic presentation-form blocks. Null and empty strings return false.
    /// </summary>
    private static bool IsRightToLeftText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;

        return text.Any(c => 
            (c >= 0x0590 && c <= 0x05FF) || // Hebreo
            (c >= 0x0600 && c <= 0x06FF) || // Árabe
            (c >= 0x0750 && c <= 0x077F) || // Árabe suplementario
            (c >= 0xFB50 && c <= 0xFDFF) || // Presentación Árabe A
            (c >= 0xFE70 && c <= 0xFEFF)    // Presentación Árabe B
        );
    }

    /// <summary>
    /// Reverses each line so right-to-left text reads correctly when drawn left to right, then
    /// re-reverses the runs of other letters and digits so numbers and Latin words keep their
    /// order. Example: a line with two Hebrew letters, a space and "12" reverses to "21", a space
    /// and the letters, and the run "21" is then flipped back to "12".
    /// </summary>
    private static string ReverseRtlText(string text)
    {
        string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        for (int l = 0; l < lines.Length; l++)
        {
            char[] charArray = lines[l].ToCharArray();
            Array.Reverse(charArray);
            int i = 0;
            while (i < charArray.Length)
            {
                // Punctuation, spaces and right-to-left characters stay in their reversed
                // position. Only a letter or digit outside the scanned scripts starts a run.
                if (!char.IsLetterOrDigit(charArray[i]) || IsRightToLeftText(charArray[i].ToString()))
                {
                    i++;
                    continue;
                }
                int end = i;
                // The scan continues past spaces and punctuation until it meets a right-to-left
                // character, but end only moves on letters or digits. For example, "dc ba"
                // (reversed "ab cd") is flipped as one block back to "ab cd", and trailing
                // punctuation is left outside the run.
                for (int j = i; j < charArray.Length && !IsRightToLeftText(charArray[j].ToString()); j++)
                {
                    if (char.IsLetterOrDigit(charArray[j])) end = j;
                }
                Array.Reverse(charArray, i, end - i + 1);
                i = end + 1;
            }
            lines[l] = new string(charArray);
        }
        // Lines are rejoined with Environment.NewLine, whatever line ending the input used.
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Draws header text black when isHeader1 is true and slate gray otherwise. Box sizes use a
    /// fixed 28.35 points per centimetre rather than cf, and a local formatter rather than tf. Null
    /// or empty text draws nothing.
    /// </summary>
    protected void PutHeaderText(string text, double xCm, double yCm, double widthCm, double heightCm, 
        XFont font, XParagraphAlignment format, bool isHeader1)
    {
        if (string.IsNullOrEmpty(text)) return;

        double pointsPerCm = 28.35;
        double widthPt = widthCm * pointsPerCm;
        double heightPt = heightCm * pointsPerCm;
        
        var rectangle = new XRect(xCm * pointsPerCm, yCm * pointsPerCm, widthPt, heightPt);
        gfx.DrawRectangle(XBrushes.Transparent, rectangle);
        
        var textFormatter = new XTextFormatter(gfx);
        textFormatter.Alignment = format;

        XBrush brush = isHeader1 ? XBrushes.Black : XBrushes.SlateGray;

        // Calcular ancho medio de caracteres
        string testString = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%^&*()-_=+[]{};:'\",.<>/?\\|`~";
        // The average glyph width of the font comes from measuring a mixed sample string and
        // dividing by its length.
        double totalTestWidth = gfx.MeasureString(testString, font).Width;
        double averageCharWidth = totalTestWidth / testString.Length;
        
        // Usar simplemente averageCharWidth - sin factor de seguridad
        int maxCharsPerLine = (int)(widthPt / averageCharWidth);
        
        // The line capacity is the box width divided by the average width, truncated. For example,
        // a 10 cm box is 283.5 points, and with an average of 5.5 points per character that gives
        // 51 characters.
        string forcedBreakText = ForceLineBreaks(text, maxCharsPerLine);
        
        textFormatter.DrawString(forcedBreakText, font, brush, rectangle, XStringFormats.TopLeft);
    }

    /// <summary>
    /// Splits any word longer than maxCharsPerLine into chunks of that length, so the formatter can
    /// wrap it. For example, with a limit of 4, "abcdefghij" becomes "abcd efgh ij". Words within
    /// the limit pass through unchanged, and null or empty text is returned as is.
    /// </summary>
    private string ForceLineBreaks(string text, int maxCharsPerLine)
    {
        if (string.IsNullOrEmpty(text)) return text;
        
        // Dividir por palabras
        string[] words = text.Split(' ');
        List<string> lines = new List<string>();
        
        foreach (string word in words)
        {
            if (word.Length <= maxCharsPerLine)
            {
                lines.Add(word);
            }
            else
            {
                // Palabra muy larga: dividir por caracteres
                for (int i = 0; i < word.Length; i += maxCharsPerLine)
                {
                    int length = Math.Min(maxCharsPerLine, word.Length - i);
                    string chunk = word.Substring(i, length);
                    lines.Add(chunk);
                }
            }
        }
        
        // The spaces between chunks give XTextFormatter break points. Consecutive spaces in the
        // input produce empty entries, which come back as the same spaces.
        return string.Join(" ", lines); // Unir con espacios para que XTextFormatter las divida
    }

    /// <summary>
    /// The line helpers take centimetres scaled by cf. The plain versions use a light-gray pen and
    /// the Black versions a black pen.
    /// </summary>
    protected void DrawLineHorizontal(double x, double y, double width)
    {
        gfx.DrawLine(XPens.LightGray, (x) * cf, (y) * cf, (x + width) * cf, (y) * cf);
    }

    protected void DrawLineHorizontalBlack(double x, double y, double width)
    {
        gfx.DrawLine(XPens.Black, (x) * cf, (y) * cf, (x + width) * cf, (y) * cf);
    }

    protected void DrawLineVertical(double x, double y, double height)
    {
        gfx.DrawLine(XPens.LightGray, (x) * cf, (y) * cf, (x) * cf, (y + height) *cf);
    }

    protected void DrawLineVerticalBlack(double x, double y, double height)
    {
        gfx.DrawLine(XPens.Black, (x) * cf, (y) * cf, (x) * cf, (y + height) * cf);
    }

    /// <summary>
    /// Draws the image stretched to the given box, whatever its aspect ratio. A null stream draws
    /// nothing.
    /// </summary>
    protected void drawImage(Stream imgStream, double x_cm, double y_cm, double width_cm, double height_cm)
    {
        if (imgStream == null)
        {
            return;
        }

        using(XImage img = XImage.FromStream(imgStream))
        {
            gfx.DrawImage(img, x_cm * cf, y_cm * cf, width_cm * cf, height_cm * cf);
        }

    }

    /// <summary>
    /// Fits the image inside the box anchored at its top-left corner, shrinking one side. Example:
    /// a 400 by 200 pixel image (ratio 2) in a 4 by 4 cm box (ratio 1) keeps a width of 4 cm and
    /// gets a height of 4 / 2 = 2 cm.
    /// </summary>
    protected void DrawImageKeepingRatio(Stream imgStream, double x_cm, double y_cm, double width_cm, double height_cm)
    {
        if (imgStream == null)
        {
            return;
        }

        using (XImage img = XImage.FromStream(imgStream))
        {
            var imgAspectRatio = ((double)img.PixelWidth) / ((double)img.PixelHeight);
            var wantedAspectRatio = width_cm / height_cm;

            var imgWidth = width_cm;
            var imgHeight = height_cm;

            if (imgAspectRatio > wantedAspectRatio)
            {
                imgHeight = imgWidth / imgAspectRatio;
            }
            else
            {
                imgWidth = imgHeight * imgAspectRatio;
            }

            
            gfx.DrawImage(img, x_cm * cf, y_cm * cf, imgWidth * cf, imgHeight * cf);
        }
        
    }

    /// <summary>
    /// Color here is the nested Report.Color enum, not System.Drawing.Color. The box has a
    /// 0.5-point gray border unless border is false.
    /// </summary>
    protected void Drawbox(double x, double y, double width, double height, Color color, bool border = true)
    {
        XBrush brush = getBrushColor(color);
        if (border)
        {
            gfx.DrawRectangle(new XPen(XColors.Gray, 0.5), brush, (x) * cf, (y) * cf, width * cf, height * cf);
        }
        else
        {
            gfx.DrawRectangle(brush, (x) * cf, (y) * cf, width * cf, height * cf);
        }
    }

    /// <summary>
    /// The overload for System.Drawing.Color keeps the colour's alpha and channels through
    /// GetBrushColor.
    /// </summary>
    protected void Drawbox(double x, double y, double width, double height, System.Drawing.Color color, bool border = true)
    {
        XBrush brush = GetBrushColor(color);
        if (border)
        {
            gfx.DrawRectangle(new XPen(XColors.Gray, 0.5), brush, (x) * cf, (y) * cf, width * cf, height * cf);
        }
        else
        {
            gfx.DrawRectangle(brush, (x) * cf, (y) * cf, width * cf, height * cf);
        }
    }

    /// <summary>
    /// The box position and size are in centimetres, but radius is used as points without cf. Each
    /// corner arc is drawn in a square of that size, so the visible corner radius is half the
    /// value. The fill is transparent and the outline gray.
    /// </summary>
    protected void DrawboxRadius(double x, double y, double width, double height, int radius)
    {
        XGraphicsPath path = new XGraphicsPath();

        path.AddArc((x) * cf, (y) * cf, radius, radius, 180, 90);
        path.AddArc((x) * cf + width * cf - radius, (y) * cf, radius, radius, 270, 90);
        path.AddArc((x) * cf + width * cf - radius, (y) * cf + height * cf - radius, radius, radius, 0, 90);
        path.AddArc((x) * cf, (y) * cf + height * cf - radius, radius, radius, 90, 90);
        path.CloseFigure();
        XSolidBrush brush = new XSolidBrush(XColor.FromKnownColor(XKnownColor.Transparent));

        gfx.DrawPath(new XPen(XColors.Gray, 0.5), brush, path);
    }

    /// <summary>
    /// Same rounded outline as DrawboxRadius, but drawn with a black pen.
    /// </summary>
    protected void DrawboxRadiusBlack(double x, double y, double width, double height, int radius)
    {
        XGraphicsPath path = new XGraphicsPath();

        path.AddArc((x) * cf, (y) * cf, radius, radius, 180, 90);
        path.AddArc((x) * cf + width * cf - radius, (y) * cf, radius, radius, 270, 90);
        path.AddArc((x) * cf + width * cf - radius, (y) * cf + height * cf - radius, radius, radius, 0, 90);
        path.AddArc((x) * cf, (y) * cf + height * cf - radius, radius, radius, 90, 90);
        path.CloseFigure();
        XSolidBrush brush = new XSolidBrush(XColor.FromKnownColor(XKnownColor.Transparent));

        gfx.DrawPath(new XPen(XColors.Black, 0.5), brush, path);
    }

    /// <summary>
    /// Maps the enum to fixed brushes. Blue, Purple and LightBlue give LightBlue, LightPink and
    /// LightSteelBlue, and any value outside the enum gives gray.
    /// </summary>
    protected XBrush getBrushColor(Color color)
    {
        switch (color)
        {
            case Color.LightGray:
                return XBrushes.LightGray;
            case Color.WhiteSmoke:
                return XBrushes.WhiteSmoke;
            case Color.Green:
                return XBrushes.Green;
            case Color.Red:
                return XBrushes.Red;
            case Color.Orange:
                return XBrushes.Orange;
            case Color.Gray:
                return XBrushes.Gray;
            case Color.Black:
                return XBrushes.Black;
            case Color.Yellow:
                return XBrushes.Yellow;
            case Color.LightGreen:
                return XBrushes.LightGreen;
            case Color.Blue:
                return XBrushes.LightBlue;
            case Color.Purple:
                return XBrushes.LightPink;
            case Color.LightBlue:
                return XBrushes.LightSteelBlue;
            default:
                return XBrushes.Gray;
        }
    }

    /// <summary>
    /// Creates a new solid brush each call from the colour's ARGB values, so transparency is kept.
    /// </summary>
    protected XBrush GetBrushColor(System.Drawing.Color color)
    {
        XColor xColor = XColor.FromArgb(color.A, color.R, color.G, color.B);
        return new XSolidBrush(xColor);
    }

    /// <summary>
    /// The named colours accepted by the enum overload of Drawbox.
    /// </summary>
    public enum Color
    {
        LightGray,
        WhiteSmoke,
        Green,
        Orange,
        Red,
        Gray,
        Black,            
        Yellow,
        LightGreen,
        Blue,
        Purple,
        LightBlue
    }
}

/// <summary>
/// Holds one row of values as ready-to-print strings. Nothing here parses or formats numbers, and
/// no constructor sets any property.
/// </summary>
class ReportBronchoChallengeRow
{
    public ReportBronchoChallengeRow()
    {
        
    }

    public string TestDate { get; set; }

    public string Phase { get; set; }

    public string Dosage { get; set; }

    public string FEV1 { get; set; }

    public string PercentDelta { get; set; }

    public string PercentChangeFEV1 { get; set; }

    public string FVC { get; set; }

    public string PercentChangeFVC { get; set; }

    public string PEF { get; set; }

    public string PercentChangePEF { get; set; }
    public string FEF2575 { get; set; }
    
    public string PercentChangeFEF2575 { get; set; }
}

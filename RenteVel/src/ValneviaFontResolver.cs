using PdfSharp.Fonts;

namespace RenteVel
{
    /// <summary>
    /// Font resolver of the PDF reports: every family the reports name is drawn with the first sans-serif
    /// font found among the system's font folders (Arial Unicode / Arial on Windows, DejaVu Sans or Liberation Sans elsewhere).
    /// </summary>
    public class ValneviaFontResolver : IFontResolver
    {
        private static readonly string[] FontFolders =
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            "/usr/share/fonts/truetype/dejavu",
            "/usr/share/fonts/truetype/liberation",
            "/usr/share/fonts/truetype/liberation2",
            "/usr/share/fonts/TTF",
            "/Library/Fonts"
        };

        // regular, bold, italic, bold italic
        private static readonly string[][] Candidates =
        {
            new[] { "ARIALUNI.TTF", "arial.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf" },
            new[] { "arialbd.ttf", "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "ARIALUNI.TTF", "DejaVuSans.ttf" },
            new[] { "ariali.ttf", "DejaVuSans-Oblique.ttf", "LiberationSans-Italic.ttf", "ARIALUNI.TTF", "DejaVuSans.ttf" },
            new[] { "arialbi.ttf", "DejaVuSans-BoldOblique.ttf", "LiberationSans-BoldItalic.ttf", "ARIALUNI.TTF", "DejaVuSans.ttf" }
        };

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var style = (bold ? 1 : 0) + (italic ? 2 : 0);
            var path = FindFont(Candidates[style]);
            if (path == null)
                return null;
            return new FontResolverInfo(path);
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);

        private static string FindFont(IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                foreach (var folder in FontFolders)
                {
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                        continue;
                    var path = Path.Combine(folder, fileName);
                    if (File.Exists(path))
                        return path;
                }
            }
            return null;
        }
    }
}

// The report PDF as the HL7 segment that follows a result message: an OBX of encapsulated data (base64).
using System.IO;
using ZalvaZa.Services;

namespace DrataRa.Services.HL7
{
    public static class HL7ExporterExtensions
    {
        public static async Task<string> GetForPdfStream(this HL7Exporter exporter, Stream pdfStream)
        {
            using var memory = new MemoryStream();
            await pdfStream.CopyToAsync(memory);
            return $"OBX|1|ED|PDF^Report||^application^pdf^Base64^{Convert.ToBase64String(memory.ToArray())}|\n";
        }
    }
}

// Stand-in for the maker's ArtiQ quality-control and interpretation (not the real AI): it computes nothing clinical.
// Its grades and report are plain results derived from the request so that the program's code runs: a grade from the
// spread of the two largest FVC (or FEV1) values of the trials sent, a report that restates the FEV1/FVC sent against
// 0.70, and a one-page PDF (base 64) that prints them.
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ValneviaWebApi;

public static class Artiq
{
    /// <summary>Answer to artiq/quality-control: {session_result: {fvc_grade, fev1_grade}, pdf, errors: {data: []}}</summary>
    public static JObject Quality(JObject request)
    {
        var trials = request["data"]?["trials"] as JArray ?? new JArray();
        var sessionId = (string)request["data"]?["metadata"]?["session_id"];
        var fvc = Grade(trials, "FVC");
        var fev1 = Grade(trials, "FEV1");
        return new JObject
        {
            ["session_result"] = new JObject { ["fvc_grade"] = fvc, ["fev1_grade"] = fev1 },
            ["pdf"] = Pdf("ArtiQ quality control (stand-in)", $"Session {sessionId}", $"Trials: {trials.Count}", $"FVC grade: {fvc}", $"FEV1 grade: {fev1}"),
            ["errors"] = new JObject { ["data"] = new JArray() }
        };
    }

    /// <summary>Answer to artiq/pft-report: {pdf, report, errors: {data: []}}</summary>
    public static JObject Interpretation(JObject request)
    {
        var data = request["data"] as JObject ?? new JObject();
        var lines = new List<string> { $"Request {(string)data["pid"]}" };
        foreach (var phase in new[] { "pre", "post" })
        {
            var ratio = Number(data[phase + "_fev1_fvc"]);
            if (ratio == null)
            {
                continue;
            }

            var r = ratio > 1.5 ? ratio.Value / 100 : ratio.Value;
            lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}: FEV1/FVC {1:0.00} {2} 0.70 (FVC grade {3}, FEV1 grade {4})", phase.ToUpperInvariant(), r,
                r < 0.7 ? "below" : "not below", (string)data[phase + "_fvc_grade"] ?? "NA", (string)data[phase + "_fev1_grade"] ?? "NA"));
        }

        if (lines.Count == 1)
        {
            lines.Add("No FEV1/FVC in the request");
        }

        var report = string.Join("\n", lines);
        return new JObject
        {
            ["report"] = report,
            ["pdf"] = Pdf(["ArtiQ interpretation (stand-in)", .. lines]),
            ["errors"] = new JObject { ["data"] = new JArray() }
        };
    }

    /// <summary>A (best two within 0.150 L, 3+ trials), B (within 0.150 L), C (0.200 L), D (0.250 L), E (more, or one trial), F (none)</summary>
    public static string Grade(JArray trials, string parameter)
    {
        var values = trials.Select(t => (t["parameters"] as JArray)?.FirstOrDefault(p => string.Equals((string)p["name"], parameter, StringComparison.OrdinalIgnoreCase)))
            .Select(p => Number(p?["value"])).Where(v => v > 0).Select(v => v.Value).OrderDescending().ToList();
        if (values.Count == 0) return "F";
        if (values.Count == 1) return "E";
        var spread = Math.Round(values[0] - values[1], 3);
        return spread <= 0.150 ? values.Count >= 3 ? "A" : "B" : spread <= 0.200 ? "C" : spread <= 0.250 ? "D" : "E";
    }

    private static double? Number(JToken token) =>
        token is JValue { Value: not null } v && double.TryParse(v.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

    /// <summary>One A4 page printing the lines in Helvetica, as base 64</summary>
    private static string Pdf(params string[] lines)
    {
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var text = "BT /F1 12 Tf 50 790 Td 16 TL " + string.Concat(lines.Select(l => $"({Escape(l)}) Tj T* ")) + "ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Convert.ToBase64String(Encoding.Latin1.GetBytes(pdf.ToString()));
    }
}

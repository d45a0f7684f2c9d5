/*
 * Immutable record of an interpretation answer: three strings, compared by value so equal fields
 * mean equal records.
 */
namespace DrataRa.Services.ArtiQ01.Responses
{
    public record ArtiqInterpretationResponse(
      string Pdf,
      string report,
      string Errors
    );
}

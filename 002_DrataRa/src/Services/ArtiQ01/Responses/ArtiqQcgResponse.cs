/*
 * Immutable record of a quality-control answer, keeping the raw JSON text next to the PDF and
 * errors.
 */
namespace DrataRa.Services.ArtiQ01.Responses
{
    public record ArtiqQcgResponse(
        string Pdf,
        string JsonResponse,
        string Errors
    );
}

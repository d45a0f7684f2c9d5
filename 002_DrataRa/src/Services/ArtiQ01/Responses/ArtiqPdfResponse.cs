namespace DrataRa.Services.ArtiQ01.Responses;

/// <summary>
/// Representa la respuesta del servidor de ArtiQ01.
/// </summary>
public record ArtiqPdfResponse(string Pdf, string Errors);

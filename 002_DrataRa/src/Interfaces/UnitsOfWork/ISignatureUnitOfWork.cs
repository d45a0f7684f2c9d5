/*
 * Async contract for user signatures, kept per user and SignatureTarget, with one marked current.
 */
using BradeRio;
using System.Threading.Tasks;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface ISignatureUnitOfWork
{
    Task<Signature> GetByIdAsync(int signatureId);
    
    Task<Signature> GetCurrentSignatureByUserIdAsync(int userId, SignatureTarget signatureTarget);
    
    /// <summary>
    /// Looks up an existing signature by its hash for the same user and target.
    /// </summary>
    Task<Signature> FindExistingSignatureAsync(int userId, SignatureTarget signatureTarget, string hash);
    
    Task<Signature> SetCurrentSignatureAsync(int userId, SignatureTarget signatureTarget, byte[] signatureBytes);

    /// <summary>
    /// exceptId, when given, names one signature to leave out of the reset.
    /// </summary>
    Task SetAllSignaturesAsNotCurrentAsync(int userId, SignatureTarget signatureTarget, int? exceptId = null);
    
    Task EnsureSignaturesLoadedForSessionAsync(Session session);
}

/*
 * Stores and fetches user signatures per target, with a Current flag marking the one in use. Each
 * method resolves and disposes its own database context, so returned entities are not tracked
 * afterwards. When SetCurrentSignatureAsync calls FindExistingSignatureAsync and
 * SetAllSignaturesAsNotCurrentAsync, each of these saves in a separate context. Signatures are
 * recognised by a hash of their image bytes, so re-submitting the same image reuses the stored
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using SyviVia;
using BradeRio;
using DrataRa.Interfaces;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork;

public class SignatureUnitOfWork : ISignatureUnitOfWork
{
    public async Task<Signature?> GetByIdAsync(int signatureId)
    {
        await using ValneviaDbContext dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        return await dbContext.Set<Signature>().FindAsync(signatureId);
    }

    public async Task<Signature?> GetCurrentSignatureByUserIdAsync(int userId, SignatureTarget signatureTarget)
    {
        // A user id of 0 is treated as no user and yields null without a query.
        if (userId == 0) return null;

        await using ValneviaDbContext dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        return await dbContext.Set<Signature>()
            .FirstOrDefaultAsync(s => s.UserId == userId && s.Target == signatureTarget && s.Current);
    }

    public async Task<Signature?> FindExistingSignatureAsync(int userId, SignatureTarget signatureTarget, string hash)
    {
        await using ValneviaDbContext dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        // Matches on hash regardless of the Current flag, so a signature that is no longer current
        // but has identical bytes can be found and reused.
        return await dbContext.Set<Signature>()
            .FirstOrDefaultAsync(s => s.UserId == userId && s.Target == signatureTarget && s.SignatureHash == hash);
    }

    public async Task<Signature?> SetCurrentSignatureAsync(int userId, SignatureTarget signatureTarget, byte[]? signatureBytes)
    {
        // A missing user id or null or empty bytes return null and change nothing.
        if (userId == 0 || signatureBytes == null || signatureBytes.Length == 0)
            return null;

        using SHA256 sha256 = SHA256.Create();
        // Identical image bytes give the same SHA-256 hash, stored as Base64, which is how a
        // re-submitted signature is found instead of duplicated.
        byte[] hashBytes = sha256.ComputeHash(signatureBytes);
        string hash = Convert.ToBase64String(hashBytes);

        Signature? existingSignature = await FindExistingSignatureAsync(userId, signatureTarget, hash);

        await using ValneviaDbContext dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        
        if (existingSignature != null)
        {
            // The reused signature is excluded, so demoting the others cannot delete or unflag it;
            // that demotion is saved in its own context before this one is marked current.
            await SetAllSignaturesAsNotCurrentAsync(userId, signatureTarget, existingSignature.Id);
            
            // existingSignature came from a disposed context, so it is looked up again to be
            // tracked here; if the row is gone, the untracked copy is returned unchanged.
            Signature? tracked = await dbContext.Set<Signature>().FindAsync(existingSignature.Id);
            if (tracked != null)
            {
                tracked.Current = true;
                await dbContext.SaveChangesAsync();
                return tracked;
            }
            return existingSignature;
        }
        
        // Every current signature is demoted and saved in a separate context before the new one is
        // added.
        await SetAllSignaturesAsNotCurrentAsync(userId, signatureTarget);
        
        Signature newSignature = new()
        {
            UserId = userId,
            Target = signatureTarget,
            SignatureImageBytes = signatureBytes,
            SignatureHash = hash,
            Current = true
        };
        await dbContext.Set<Signature>().AddAsync(newSignature);
        await dbContext.SaveChangesAsync();
        
        return newSignature;
    }

    public async Task SetAllSignaturesAsNotCurrentAsync(int userId, SignatureTarget signatureTarget, int? exceptId = null)
    {
        if (userId == 0) return;

        await using ValneviaDbContext dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        
        // The includes load the sessions referencing each signature, which decide below between
        // removing it and keeping it.
        List<Signature> existingSignatures = await dbContext.Set<Signature>()
            .Include(s => s.SessionsAsDoctor)
            .Include(s => s.SessionsAsTechnician)
            .Where(s => s.UserId == userId && s.Target == signatureTarget && s.Current && (!exceptId.HasValue || s.Id != exceptId.Value))
            .ToListAsync();

        foreach (Signature signature in existingSignatures)
        {
            bool hasSessionsAsDoctor = signature.SessionsAsDoctor != null && signature.SessionsAsDoctor.Count > 0;
            bool hasSessionsAsTechnician = signature.SessionsAsTechnician != null && signature.SessionsAsTechnician.Count > 0;

            // A current signature that no session references is deleted outright; one referenced
            // as doctor or technician is kept but unflagged, so those sessions keep their
            // signature.
            if (!hasSessionsAsDoctor && !hasSessionsAsTechnician)
            {
                dbContext.Remove(signature);
            }
            else
            {
                signature.Current = false;
            }
        }

        // Saves only when something was deleted or unflagged.
        if (existingSignatures.Any())
        {
            await dbContext.SaveChangesAsync();
        }
    }

    public async Task EnsureSignaturesLoadedForSessionAsync(Session session)
    {
        if (session == null) throw new ArgumentNullException(nameof(session));

        // Only navigation properties with an id but no loaded entity are fetched; if the id
        // matches no row, the property stays null.
        bool needDoctorSignature = session.DoctorSignatureId.HasValue && session.DoctorSignature == null;
        bool needTechnicianSignature = session.TechnicianSignatureId.HasValue && session.TechnicianSignature == null;

        if (!needDoctorSignature && !needTechnicianSignature)
            return;

        if (needDoctorSignature && session.DoctorSignatureId.HasValue)
        {
            Signature? doctorSignature = await GetByIdAsync(session.DoctorSignatureId.Value);
            if (doctorSignature != null)
            {
                session.DoctorSignature = doctorSignature;
            }
        }

        if (needTechnicianSignature && session.TechnicianSignatureId.HasValue)
        {
            Signature? technicianSignature = await GetByIdAsync(session.TechnicianSignatureId.Value);
            if (technicianSignature != null)
            {
                session.TechnicianSignature = technicianSignature;
            }
        }
    }
}

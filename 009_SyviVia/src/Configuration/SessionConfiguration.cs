/*
 * Maps Session with the shared base setup plus two optional links to Signature, one as doctor and
 * one as technician. Each link has its own foreign key and its own session collection on
 * Signature. Deleting a signature clears the matching key on its sessions instead of deleting
 * them, and a session may exist with neither signature.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SyviVia.Interfaces;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SessionConfiguration : BaseModelConfiguration<BradeRio.Session>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.Session> builder)
        {
            base.Configure(builder);

            // One-to-Many: DoctorSignature
            builder
                .HasOne(s => s.DoctorSignature)
                .WithMany(sig => sig.SessionsAsDoctor)
                .HasForeignKey(s => s.DoctorSignatureId)
                .OnDelete(DeleteBehavior.SetNull)
                .IsRequired(false);

            // One-to-Many: TechnicianSignature
            builder
                .HasOne(s => s.TechnicianSignature)
                .WithMany(sig => sig.SessionsAsTechnician)
                .HasForeignKey(s => s.TechnicianSignatureId)
                .OnDelete(DeleteBehavior.SetNull)
                .IsRequired(false);
        }
    }
}

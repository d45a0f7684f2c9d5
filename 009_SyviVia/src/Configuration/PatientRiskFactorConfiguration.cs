/*
 * Maps PatientRiskFactor as the join between patients and risk factors: the key is the pair
 * PatientId and RiskFactorId, so each pair exists once, and both sides reach their links through
 * PatientRiskFactor. It skips the base class, so no Deleted default.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class PatientRiskFactorConfiguration : IEntityTypeConfiguration<PatientRiskFactor>
    {
        public void Configure(EntityTypeBuilder<PatientRiskFactor> builder)
        {
            builder.HasKey(t => new { t.PatientId, t.RiskFactorId });

            builder.HasOne(pr => pr.Patient)
                .WithMany(p => p.PatientRiskFactor)
                .HasForeignKey(pg => pg.PatientId);

            builder.HasOne(pr => pr.RiskFactor)
                .WithMany(r => r.PatientRiskFactor)
                .HasForeignKey(pr => pr.RiskFactorId);
        }
    }
}

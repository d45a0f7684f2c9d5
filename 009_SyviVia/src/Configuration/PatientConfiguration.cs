/*
 * Applies the shared entity setup to Patient and keeps its Age property out of the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class PatientConfiguration : BaseModelConfiguration<BradeRio.Patient>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.Patient> builder)
        {
            base.Configure(builder);

            builder.Ignore(p => p.Age);
        }
    }
}

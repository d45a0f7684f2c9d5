/*
 * Adds nothing beyond the shared Deleted default for PatientDetails; no keys, relations or seed
 * data are set here.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class PatientDetailsConfiguration : BaseModelConfiguration<PatientDetails>
    {
        public override void Configure(EntityTypeBuilder<PatientDetails> builder)
        {
            base.Configure(builder);
        }
    }
}

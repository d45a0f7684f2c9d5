/*
 * Maps Symptom with the shared base entity setup alone and adds no rules of its own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SymptomConfiguration : BaseModelConfiguration<BradeRio.Symptom>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.Symptom> builder)
        {
            base.Configure(builder);
        }
    }
}

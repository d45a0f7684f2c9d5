/*
 * Maps SpirometryDetails so that the compressed forms of the best values are stored and the
 * uncompressed lists are left out of the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SpirometryDetailsConfiguration : BaseModelConfiguration<BradeRio.SpirometryDetails>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.SpirometryDetails> builder)
        {
            base.Configure(builder);
            builder.Ignore(s => s.BestAndPredictedValues);
            builder.Ignore(s => s.BestPostValues);
            // EF reads and writes these two columns through their getters and setters rather than
            // through backing fields, so any logic in those accessors runs on save and load.
            builder.Property(s => s.BestAndPredictedValuesCompressed).UsePropertyAccessMode(PropertyAccessMode.Property);
            builder.Property(s => s.BestPostValuesCompressed).UsePropertyAccessMode(PropertyAccessMode.Property);
        }
    }
}

/*
 * Maps Signature with indexes for hash lookups and for a user's current signature, a 64-character
 * hash limit, an optional image and Target stored as int, and hides deleted rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SignatureConfiguration : BaseModelConfiguration<BradeRio.Signature>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.Signature> builder)
        {
            base.Configure(builder);

            builder.HasIndex(s => s.SignatureHash).HasFilter("[SignatureHash] IS NOT NULL");
            builder.HasIndex(s => new { s.UserId, s.Current }).HasFilter("[Current] = 1");
            builder.Property(s => s.SignatureHash).HasMaxLength(64);
            builder.Property(s => s.SignatureImageBytes).IsRequired(false);
            builder.Property(s => s.Target).HasConversion<int>();
            // Queries on signatures skip rows with Deleted set, unless the query calls
            // IgnoreQueryFilters.
            builder.HasQueryFilter(s => !s.Deleted);
        }
    }
}

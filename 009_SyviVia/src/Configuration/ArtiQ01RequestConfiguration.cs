/*
 * Applies the shared Deleted default, then makes SessionId a foreign key to Session in a
 * one-to-many link that has no navigation property on either side.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class ArtiQ01RequestConfiguration : BaseModelConfiguration<ArtiQ01Request>
    {
        public override void Configure(EntityTypeBuilder<ArtiQ01Request> builder)
        {
            base.Configure(builder);

            builder.HasOne<Session>().WithMany().HasForeignKey(request => request.SessionId);
        }
    }
}

/*
 * Maps SessionSpiro with a one-to-one link to its SpirometryDetails and a one-to-many link to
 * second opinions, and keeps SpiroTrials out of the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SessionSpiroConfiguration : BaseModelConfiguration<BradeRio.SessionSpiro>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.SessionSpiro> builder)
        {
            base.Configure(builder);
            
            builder.HasOne<SpirometryDetails>(t => t.SpirometryDetails).WithOne(to => to.Session).HasForeignKey<SpirometryDetails>(to => to.SessionId);
            
            // Neither side has a navigation property, so this relationship exists only through
            // SecondOpinion.SessionId.
            builder.HasMany<SyviVia.AdditionalModels.SecondOpinion>().WithOne().HasForeignKey(so => so.SessionId);
            
            builder.Ignore(s => s.SpiroTrials);

        }
    }
}

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class TrialConfiguration : BaseModelConfiguration<BradeRio.Trial>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.Trial> builder)
        {
            base.Configure(builder);
            builder.Ignore(s => s.CurvePoints).Ignore(s => s.Parameters);
        }
    }
}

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
            // the compressed columns are filled by their getters from the lists the program sets
            builder.Property(s => s.ParametersCompressed).UsePropertyAccessMode(PropertyAccessMode.Property);
            builder.Property(s => s.CurvePointsCompressed).UsePropertyAccessMode(PropertyAccessMode.Property);
        }
    }
}

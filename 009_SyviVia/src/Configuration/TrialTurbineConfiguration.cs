/*
 * Maps TrialTurbine with the shared base entity setup alone. Its link to TrialSpiro is configured
 * from the trial side.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class TrialTurbineConfiguration : BaseModelConfiguration<BradeRio.TrialTurbine>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.TrialTurbine> builder)
        {
            base.Configure(builder);

        }
    }
}

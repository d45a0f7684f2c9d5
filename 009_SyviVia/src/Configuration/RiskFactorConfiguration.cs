/*
 * Maps RiskFactor with the shared base entity setup alone and adds no relationships or column
 * rules.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class RiskFactorConfiguration : BaseModelConfiguration<BradeRio.RiskFactor>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.RiskFactor> builder)
        {
            base.Configure(builder);
        }
    }
}

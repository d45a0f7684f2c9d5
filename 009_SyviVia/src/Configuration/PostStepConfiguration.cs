/*
 * Maps PostStep with the shared base entity setup alone and adds no rules of its own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class PostStepConfiguration : BaseModelConfiguration<BradeRio.PostStep>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.PostStep> builder)
        {
            base.Configure(builder);
        }
    }
}

/*
 * Maps SessionOxi with the shared base entity setup alone and adds no rules of its own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SyviVia.Interfaces;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SessionOxiConfiguration : BaseModelConfiguration<BradeRio.SessionOxi>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.SessionOxi> builder)
        {
            base.Configure(builder);
        }
    }
}

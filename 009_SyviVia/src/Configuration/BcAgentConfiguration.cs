/*
 * Applies the shared Deleted default and seeds one BcAgent row (Id 1, Methacoline, IsMethacoline,
 * DosageLimit 16, fixed creation date). HasData needs the explicit Id, and editing these values
 * changes the seed.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace SyviVia.Configuration
{
    public class BcAgentConfiguration : BaseModelConfiguration<BcAgent>
    {
        public override void Configure(EntityTypeBuilder<BcAgent> builder)
        {
            base.Configure(builder);

            builder.HasData(new[]
             {
                new BcAgent() {Id = 1, Description = "Methacoline", IsMethacoline = true, DosageLimit = 16, CreationDate = new DateTime(2025, 1, 1) }
            });
        }
    }
}

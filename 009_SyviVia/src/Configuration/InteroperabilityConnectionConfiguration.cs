/*
 * Seeds one InteroperabilityConnection row per ValneviaSupportedProvider member for which
 * IsUntill206Version returns true, after the shared Deleted default. GetEhrProviders is a lazy
 * iterator that HasData enumerates; each row takes the provider's integer value as its Id, so
 * seeded ids follow the enum numbering and renumbering a member changes its seeded key. Members
 * that fail the check get no row.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using BradeRio.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using GaltaTia.Enums;
using System;
using System.Collections.Generic;

namespace SyviVia.Configuration
{
    public class InteroperabilityConnectionConfiguration : BaseModelConfiguration<InteroperabilityConnection>
    {
        public override void Configure(EntityTypeBuilder<InteroperabilityConnection> builder)
        {
            base.Configure(builder);

            builder.HasData(GetEhrProviders());
        }

        private IEnumerable<InteroperabilityConnection> GetEhrProviders()
        {
            foreach (ValneviaSupportedProvider provider in EnumUtility<ValneviaSupportedProvider>.GetEnumerable())
            {
                if (provider.IsUntill206Version())
                {
                    yield return new InteroperabilityConnection()
                    {
                        CreationDate = new DateTime(2019, 10, 10),
                        Id = (int)provider,
                        Provider = provider,
                        Name = provider.ToCustomString()
                    };
                }
            }
        }
    }
}

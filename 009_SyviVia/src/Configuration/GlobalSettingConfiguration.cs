/*
 * Applies the shared Deleted default and excludes IsDefault from the mapping, so that property
 * gets no column and is never persisted.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class GlobalSettingConfiguration : BaseModelConfiguration<GlobalSetting>
    {
        public override void Configure(EntityTypeBuilder<GlobalSetting> builder)
        {
            base.Configure(builder);

            builder.Ignore(b => b.IsDefault);
        }
    }
}

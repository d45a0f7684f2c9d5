/*
 * Maps UserSetting, a GlobalSetting subtype with a User navigation, using only the shared base
 * entity setup and no extra rules.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SyviVia.AdditionalModels;
using BradeRio;
using System.Collections.Concurrent;

namespace SyviVia.Configuration
{
    public class UserSettingConfiguration : BaseModelConfiguration<SyviVia.AdditionalModels.UserSetting>
    {
        public override void Configure(EntityTypeBuilder<SyviVia.AdditionalModels.UserSetting> builder)
        {
            base.Configure(builder);

        }
    }
}

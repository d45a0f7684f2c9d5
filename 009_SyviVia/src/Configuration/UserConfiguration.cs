/*
 * Maps User and gives its super-user and must-change-password flags a database default of false.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SyviVia.AdditionalModels;
using BradeRio;
using System.Collections.Concurrent;

namespace SyviVia.Configuration
{
    public class UserConfiguration : BaseModelConfiguration<SyviVia.AdditionalModels.User>
    {
        public override void Configure(EntityTypeBuilder<SyviVia.AdditionalModels.User> builder)
        {
            base.Configure(builder);

            // When a flag holds false, which is the CLR default, Entity Framework leaves it out of
            // the insert and the database default applies, giving the same value.
            builder.Property(u => u.IsSuperUser).HasDefaultValue(
false
                );
            builder.Property(u => u.MustChangePassword).HasDefaultValue(
false
                );
        }
    }
}

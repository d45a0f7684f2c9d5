/*
 * Adds nothing beyond the shared Deleted default for Notification; no keys, relations or seed data
 * are set here.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class NotificationConfiguration : BaseModelConfiguration<Notification>
    {
        public override void Configure(EntityTypeBuilder<Notification> builder)
        {
            base.Configure(builder);
        }
    }
}

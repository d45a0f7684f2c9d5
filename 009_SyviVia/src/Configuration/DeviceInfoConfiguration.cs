/*
 * Adds nothing beyond the shared Deleted default; no keys, relations or seed data for DeviceInfo
 * are set here.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class DeviceInfoConfiguration : BaseModelConfiguration<DeviceInfo>
    {
        public override void Configure(EntityTypeBuilder<DeviceInfo> builder)
        {
            base.Configure(builder);
        }
    }
}

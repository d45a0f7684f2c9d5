/*
 * Applies the shared Deleted default and sets the table name explicitly to Groups instead of the
 * name EF Core conventions would choose.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class GroupConfiguration : BaseModelConfiguration<Group>
    {

        public override void Configure(EntityTypeBuilder<Group> builder)
        {
            base.Configure(builder);

            builder.ToTable("Groups");
        }
    }
}

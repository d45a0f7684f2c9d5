/*
 * Base configuration for BaseModel entities: it gives the Deleted column a database default of
 * false. Overrides must call base.Configure to keep that default.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class BaseModelConfiguration<TEntity> : IEntityTypeConfiguration<TEntity> where TEntity : BaseModel
    {
        public virtual void Configure(EntityTypeBuilder<TEntity> builder)
        {
            builder.Property(b => b.Deleted).HasDefaultValue(false); ;
        }
    }
}

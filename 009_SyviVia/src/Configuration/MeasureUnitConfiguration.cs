/*
 * Links MeasureUnit to trials through two separate one-to-many relations, one for concentration
 * units and one for dosage units; two relations between the same pair of types must be paired
 * explicitly like this, or EF Core cannot tell which navigations belong together. It also seeds
 * six units with fixed ids: one IsDefault unit per MeasureUnitType, Id 1 for dosage and Id 6 for
 * concentration, while the other four set neither flag nor type.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace SyviVia.Configuration
{
    public class MeasureUnitConfiguration : BaseModelConfiguration<MeasureUnit>
    {

        public override void Configure(EntityTypeBuilder<MeasureUnit> builder)
        {
            base.Configure(builder);

            builder.HasMany(u => u.ConcentrationTrials).WithOne(t => t.ConcentrationMeasureUnit);
            builder.HasMany(u => u.DosageTrials).WithOne(t => t.DosageMeasureUnit);

            builder.HasData(new[]
             {
                new MeasureUnit() {Id = 1, Description = "micro-g", IsDefault = true,  MeasureUnitType = MeasureUnitType.Dosage, CreationDate = new DateTime(2024, 1, 1) },
                new MeasureUnit() {Id = 2, Description = "mg", CreationDate = new DateTime(2024, 1, 1) },
                new MeasureUnit() {Id = 3, Description = "mcl", CreationDate = new DateTime(2024, 1, 1) },
                new MeasureUnit() {Id = 4, Description = "ml", CreationDate = new DateTime(2024, 1, 1) },
                new MeasureUnit() {Id = 5, Description = "ml/min", CreationDate = new DateTime(2024, 1, 1) },
                new MeasureUnit() {Id = 6, Description = "mg/ml", IsDefault = true, MeasureUnitType = MeasureUnitType.Concentration, CreationDate = new DateTime(2024, 1, 1) }
            });
        }
    }
}

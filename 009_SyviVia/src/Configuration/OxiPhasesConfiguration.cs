/*
 * Applies the shared entity setup to OxiPhase and seeds the table with eight built-in phases
 * through Entity Framework Core model data.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;
using System;

namespace SyviVia.Configuration
{
    public class OxiPhasesConfiguration : BaseModelConfiguration<BradeRio.OxiPhase>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.OxiPhase> builder)
        {
            base.Configure(builder);
            
            // Seed rows need fixed keys and constant values, so ids 1 to 8 and one fixed
            // CreationDate are used, and editing any of them changes the model and needs a new
            // migration. Seven rows are flagged IsDefault and Generic is not. Rest and Generic set
            // no PhaseType, so they take that enum's default value.
            builder.HasData(
            new OxiPhase() { Id = 1, Description = "Baseline", IsDefault = true, PhaseType = PhaseType.Baseline, Color="#FF2976E5", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 2, Description = "Walk", IsDefault = true, PhaseType = PhaseType.Walk, Color = "#00FFFFFF", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 3, Description = "Recovery", IsDefault = true, PhaseType = PhaseType.Recovery, Color = "#FFCE5DCE", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 4, Description = "Exercise", PhaseType = PhaseType.Exercise, IsDefault = true, Color = "#FAAA32", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 5, Description = "Awake",PhaseType = PhaseType.Awake, IsDefault = true, Color = "#32FF00", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 6, Description = "Sleep",PhaseType = PhaseType.Sleep, IsDefault = true, Color = "#FF0000", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 7, Description = "Rest", IsDefault = true, Color = "#00FAFA", CreationDate = new DateTime(2025,9,1) },
            new OxiPhase() { Id = 8, Description = "Generic", IsDefault = false, Color = "#00FAFA", CreationDate = new DateTime(2025,9,1) }
            );
        }
    }
}

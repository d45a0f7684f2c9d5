/*
 * Rolls the database back from this migration by dropping twenty tables, one DropTable operation
 * each, which EF Core runs in the order they are added when the migration is reverted.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace PelnoRia.Migrations;

/// <inheritdoc />
public partial class InitialMigration : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Order matters wherever one table holds a foreign key to another: the referencing table
        // must be dropped before the table it points to, or the database rejects the drop.
        migrationBuilder.DropTable(
            name: "Calibrations");

        migrationBuilder.DropTable(
            name: "GlobalSettings");

        migrationBuilder.DropTable(
            name: "InteroperabilityConfigurations");

        migrationBuilder.DropTable(
            name: "LogEntries");

        migrationBuilder.DropTable(
            name: "PatientGroup");

        migrationBuilder.DropTable(
            name: "PatientRiskFactor");

        migrationBuilder.DropTable(
            name: "PatientSymptom");

        migrationBuilder.DropTable(
            name: "SpirometryDetails");

        migrationBuilder.DropTable(
            name: "Trials");

        migrationBuilder.DropTable(
            name: "InteroperabilityConnections");

        migrationBuilder.DropTable(
            name: "Users");

        migrationBuilder.DropTable(
            name: "Groups");

        migrationBuilder.DropTable(
            name: "RiskFactor");

        migrationBuilder.DropTable(
            name: "Symptom");

        migrationBuilder.DropTable(
            name: "DeviceInfo");

        migrationBuilder.DropTable(
            name: "Sessions");

        migrationBuilder.DropTable(
            name: "TrialOrigin");

        migrationBuilder.DropTable(
            name: "PostSteps");

        migrationBuilder.DropTable(
            name: "PatientDetails");

        // Dropped last, so any table above that references it is already gone; moving it earlier
        // could fail on such a constraint.
        migrationBuilder.DropTable(
            name: "Patients");
    }
}

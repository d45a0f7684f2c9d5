/*
 * Rolls back the initial database schema by dropping its tables one at a time through
 * MigrationBuilder. EF Core runs Down when the database is migrated back past this migration, and
 * the tables are dropped in the order listed.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
    public partial class Init : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable call becomes its own DROP TABLE operation. MySQL refuses to drop a
            // table that another table still references through a foreign key, so referencing
            // tables must be dropped before the tables they point to. Reordering these calls can
            // therefore make the rollback fail.
            migrationBuilder.DropTable(
                name: "ArtiQ01Requests");

            migrationBuilder.DropTable(
                name: "Calibrations");

            migrationBuilder.DropTable(
                name: "GlobalSettings");

            migrationBuilder.DropTable(
                name: "InteroperabilityConfigurations");

            migrationBuilder.DropTable(
                name: "LogEntries");

            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "PatientGroup");

            migrationBuilder.DropTable(
                name: "PatientRiskFactor");

            migrationBuilder.DropTable(
                name: "PatientSymptom");

            migrationBuilder.DropTable(
                name: "SecondOpinions");

            migrationBuilder.DropTable(
                name: "SpirometryDetails");

            migrationBuilder.DropTable(
                name: "TrialTurbines");

            migrationBuilder.DropTable(
                name: "WorklistPatients");

            // InteroperabilityConnections, Users and the tables after them are dropped only once
            // everything above is gone, so any reference held by those earlier tables can no
            // longer block these drops.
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
                name: "Trials");

            migrationBuilder.DropTable(
                name: "Worklists");

            migrationBuilder.DropTable(
                name: "BcAgents");

            migrationBuilder.DropTable(
                name: "DeviceInfo");

            migrationBuilder.DropTable(
                name: "MeasureUnits");

            migrationBuilder.DropTable(
                name: "PostSteps");

            migrationBuilder.DropTable(
                name: "Sessions");

            migrationBuilder.DropTable(
                name: "TrialOrigin");

            migrationBuilder.DropTable(
                name: "PatientDetails");

            // Patients comes last, after PatientDetails and every table whose name starts with
            // Patient, so any of them that refers to it has already been removed.
            migrationBuilder.DropTable(
                name: "Patients");
        }
    }
}

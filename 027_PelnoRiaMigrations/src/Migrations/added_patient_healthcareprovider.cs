/*
 * Adds a nullable HealthCareProvider text column to the existing Patients table, and on rollback
 * drops it again with every value written into it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PelnoRia.DbContexts;

#nullable disable

namespace PelnoRia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PelnoRiaDbContext))]
    [Migration("20251201000000_added_patient_healthcareprovider")]
    public partial class added_patient_healthcareprovider : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so it needs no default and rows already in Patients read
            // NULL after the upgrade.
            migrationBuilder.AddColumn<string>(name: "HealthCareProvider", table: "Patients", type: "TEXT", nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "HealthCareProvider", table: "Patients");
        }
    }
}

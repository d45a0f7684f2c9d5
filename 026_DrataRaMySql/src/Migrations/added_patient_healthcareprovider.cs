/*
 * Adds a nullable HealthCareProvider text column to Patients on upgrade and drops it on rollback,
 * which discards any values stored in it.
 */
using DrataRaMySql.DbContexts;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DrataRaMySqlDbContext))]
    [Migration("20251201000000_added_patient_healthcareprovider")]
    public partial class added_patient_healthcareprovider : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing Patients rows stay valid and read back null until a value is
            // written.
            migrationBuilder.AddColumn<string>(name: "HealthCareProvider", table: "Patients", type: "longtext", nullable: true)
                .Annotation("MySql:CharSet", "utf8mb4");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "HealthCareProvider", table: "Patients");
        }
    }
}

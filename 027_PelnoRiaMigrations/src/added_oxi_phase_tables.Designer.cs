using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using PelnoRia.DbContexts;

#nullable disable

namespace PelnoRia.Migrations
{
    public partial class added_oxi_phase_tables : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "TrialOxiArtifacts");

            migrationBuilder.DropTable(
                name: "TrialOxiO2Steps");

            migrationBuilder.DropTable(
                name: "TrialOxiPhases");

            migrationBuilder.DropTable(
                name: "OxiPhases");

            migrationBuilder.UpdateData(
                table: "BcAgents",
                keyColumn: "Id",
                keyValue: 1,
                column: "CreationDate",
                value: new DateTime(2025, 4, 2, 8, 15, 30, 43, DateTimeKind.Local).AddTicks(4941));
        }
    }
}

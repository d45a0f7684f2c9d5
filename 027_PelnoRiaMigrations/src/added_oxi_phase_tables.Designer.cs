using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using PelnoRia.DbContexts;

#nullable disable

namespace PelnoRia.Migrations
{
    [DbContext(typeof(PelnoRiaDbContext))]
    [Migration("20250901000000_added_oxi_phase_tables")]
    public partial class added_oxi_phase_tables : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "OxiPhases",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    Color = table.Column<string>(type: "TEXT", nullable: true),
                    PhaseType = table.Column<int>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OxiPhases", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "TrialOxiArtifacts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    TrialId = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOxiArtifacts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TrialOxiArtifacts_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TrialOxiO2Steps",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    OxygenPhaseType = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<float>(type: "REAL", nullable: false),
                    TrialId = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOxiO2Steps", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TrialOxiO2Steps_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TrialOxiPhases",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    TrialId = table.Column<int>(type: "INTEGER", nullable: false),
                    OxiPhaseId = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOxiPhases", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TrialOxiPhases_OxiPhases_OxiPhaseId",
                        column: x => x.OxiPhaseId,
                        principalTable: "OxiPhases",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TrialOxiPhases_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.InsertData(
                table: "OxiPhases",
                columns: new[] { "Id", "Color", "CreationDate", "CreatorId", "Description", "IsDefault", "LastEditorId", "PhaseType", "RemoverId" },
                columnTypes: new[] { "INTEGER", "TEXT", "TEXT", "INTEGER", "TEXT", "INTEGER", "INTEGER", "INTEGER", "INTEGER" },
                values: new object[,]
                {
                    { 1, "#FF2976E5", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Baseline", true, 0, 1, 0 },
                    { 2, "#00FFFFFF", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Walk", true, 0, 2, 0 },
                    { 3, "#FFCE5DCE", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Recovery", true, 0, 3, 0 },
                    { 4, "#FAAA32", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Exercise", true, 0, 4, 0 },
                    { 5, "#32FF00", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Awake", true, 0, 5, 0 },
                    { 6, "#FF0000", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Sleep", true, 0, 6, 0 },
                    { 7, "#00FAFA", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Rest", true, 0, null, 0 },
                    { 8, "#00FAFA", new DateTime(2025, 9, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Generic", false, 0, null, 0 }
                });

            migrationBuilder.CreateIndex(
                name: "IX_TrialOxiArtifacts_TrialId",
                table: "TrialOxiArtifacts",
                column: "TrialId");

            migrationBuilder.CreateIndex(
                name: "IX_TrialOxiO2Steps_TrialId",
                table: "TrialOxiO2Steps",
                column: "TrialId");

            migrationBuilder.CreateIndex(
                name: "IX_TrialOxiPhases_OxiPhaseId",
                table: "TrialOxiPhases",
                column: "OxiPhaseId");

            migrationBuilder.CreateIndex(
                name: "IX_TrialOxiPhases_TrialId",
                table: "TrialOxiPhases",
                column: "TrialId");
            migrationBuilder.UpdateData(
                table: "BcAgents",
                keyColumns: new[] { "Id" },
                keyColumnTypes: new[] { "INTEGER" },
                keyValues: new object[] { 1 },
                columns: new[] { "CreationDate" },
                columnTypes: new[] { "TEXT" },
                values: new object[] { new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified) });
        }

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

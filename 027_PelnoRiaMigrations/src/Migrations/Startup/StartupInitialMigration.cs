/*
 * Builds and removes the StartupSettings table for StartupDbContext. EF Core records it in that
 * context's own history table, __StartupMigrationsHistory, so it is tracked apart from the main
 * database's migrations.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PelnoRia.DbContexts;

#nullable disable

namespace PelnoRia.Migrations.Startup
{
    /// <inheritdoc />
    [DbContext(typeof(StartupDbContext))]
    [Migration("20211129080700_StartupInitialMigration")]
    public partial class StartupInitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Ten columns in all. IsNetVersion and AllowPublicKeyRetrieval are stored as SQLite
            // INTEGER 0 or 1 and may not be null, while every text column may be null.
            migrationBuilder.CreateTable(
                name: "StartupSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IsNetVersion = table.Column<bool>(type: "INTEGER", nullable: false),
                    Host = table.Column<string>(type: "TEXT", nullable: true),
                    Port = table.Column<string>(type: "TEXT", nullable: true),
                    DataBaseName = table.Column<string>(type: "TEXT", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", nullable: true),
                    Password = table.Column<string>(type: "TEXT", nullable: true),
                    AllowPublicKeyRetrieval = table.Column<bool>(type: "INTEGER", nullable: false),
                    Pid = table.Column<string>(type: "TEXT", nullable: true),
                    ValneviaSpiroUserName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key, and AUTOINCREMENT means SQLite never hands out the Id of
                    // a deleted row again.
                    table.PrimaryKey("PK_StartupSettings", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Every stored start-up setting is lost, while the GlobalSettings table is not
            // touched.
            migrationBuilder.DropTable(
                name: "StartupSettings");
        }
    }
}

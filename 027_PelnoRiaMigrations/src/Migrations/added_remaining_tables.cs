/*
 * Up creates eleven tables in the main database, seeds BcAgents and MeasureUnits, then adds the
 * indexes, and Down drops the same eleven tables again, children before parents. Every table
 * carries the same Deleted flag and the CreationDate, LastEditorId, CreatorId and RemoverId
 * columns, none of which is a foreign key. Five of the new tables point by foreign key at
 * Patients, Calibrations, Sessions or Trials, which must already exist when this runs.
 * WorklistPatients also points at Worklists, so Worklists is created first.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PelnoRia.DbContexts;

#nullable disable

namespace PelnoRia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PelnoRiaDbContext))]
    [Migration("20250402081530_added_remaining_tables")]
    public partial class added_remaining_tables : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // DosageLimit is a REAL float and IsMethacoline a 0 or 1 INTEGER. Deleted defaults to
            // false in the table itself, so an insert that leaves it out, like the seed row
            // further down, stores 0.
            migrationBuilder.CreateTable(
                name: "BcAgents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsMethacoline = table.Column<bool>(type: "INTEGER", nullable: false),
                    DosageLimit = table.Column<float>(type: "REAL", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // As in every table here, Id is an AUTOINCREMENT key, so SQLite never reuses
                    // the Id of a deleted row.
                    table.PrimaryKey("PK_BcAgents", x => x.Id);
                });

            // Each row has a MeasureUnitType integer and an IsDefault flag, and the seed below
            // marks one default per type value.
            migrationBuilder.CreateTable(
                name: "MeasureUnits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    MeasureUnitType = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MeasureUnits", x => x.Id);
                });

            // A notification refers to another row only through LinkedObjectId and
            // LinkedObjectType, with no foreign key. The database therefore neither checks that
            // the linked row exists nor deletes the notification along with it.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    LinkedObjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    LinkedObjectType = table.Column<int>(type: "INTEGER", nullable: false),
                    NotificationType = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                });

            // SessionId is a plain integer here, not a foreign key to Sessions. The Deleted column
            // has no default, so every insert must supply a value.
            migrationBuilder.CreateTable(
                name: "OmnidocSessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    SessionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OmnidocSessions", x => x.Id);
                });

            // The image is kept as a BLOB. SQLite does not enforce the 64-character limit on
            // SignatureHash, so it stays as EF Core model metadata only.
            migrationBuilder.CreateTable(
                name: "Signatures",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SignatureImageBytes = table.Column<byte[]>(type: "BLOB", nullable: true),
                    SignatureHash = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    Current = table.Column<bool>(type: "INTEGER", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    Target = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false),
                    InteroperabilityId = table.Column<string>(type: "TEXT", nullable: true),
                    SharingDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // No foreign key here: UserId and Target are plain integers the database does
                    // not check.
                    table.PrimaryKey("PK_Signatures", x => x.Id);
                });

            // Worklists must exist before WorklistPatients, whose foreign key points at it. As in
            // OmnidocSessions, Deleted has no default here, and ExpirationDate is an optional TEXT
            // date.
            migrationBuilder.CreateTable(
                name: "Worklists",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ExpirationDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Origin = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false),
                    InteroperabilityId = table.Column<string>(type: "TEXT", nullable: true),
                    SharingDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Worklists", x => x.Id);
                });

            // Each row links a worklist to a patient and keeps its position in the plain integer
            // Order. Both link columns are nullable, so a row may exist with either side unset.
            migrationBuilder.CreateTable(
                name: "WorklistPatients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    WorklistId = table.Column<int>(type: "INTEGER", nullable: true),
                    PatientId = table.Column<int>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false),
                    InteroperabilityId = table.Column<string>(type: "TEXT", nullable: true),
                    SharingDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorklistPatients", x => x.Id);
                    // No onDelete is given, so these foreign keys neither cascade nor set null.
                    // While SQLite enforces foreign keys, deleting a Patients row that rows here
                    // still point at is refused.
                    table.ForeignKey(
                        name: "FK_WorklistPatients_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id");
                    // The Worklists link works the same way: a worklist that rows here still
                    // reference cannot be deleted.
                    table.ForeignKey(
                        name: "FK_WorklistPatients_Worklists_WorklistId",
                        column: x => x.WorklistId,
                        principalTable: "Worklists",
                        principalColumn: "Id");
                });

            // SerialRFID may not be null here, while the same column in TrialTurbines may.
            migrationBuilder.CreateTable(
                name: "CalibrationTurbines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SerialRFID = table.Column<string>(type: "TEXT", nullable: false),
                    CalibrationId = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CalibrationTurbines", x => x.Id);
                    // Cascade: deleting a Calibrations row deletes the CalibrationTurbines row
                    // that points at it.
                    table.ForeignKey(
                        name: "FK_CalibrationTurbines_Calibrations_CalibrationId",
                        column: x => x.CalibrationId,
                        principalTable: "Calibrations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Type is a byte column stored as INTEGER. RequestDate is a separate, required TEXT
            // date alongside the CreationDate audit column.
            migrationBuilder.CreateTable(
                name: "ArtiQ01Requests",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Pid = table.Column<string>(type: "TEXT", nullable: true),
                    Report = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false),
                    RequestDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ArtiQ01Requests", x => x.Id);
                    // Cascade: deleting a Sessions row deletes all of its ArtiQ01Requests, and a
                    // session may have many because the index on SessionId is not unique.
                    table.ForeignKey(
                        name: "FK_ArtiQ01Requests_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Only SessionId is a foreign key, while RequestId is a plain integer the database
            // does not check. Status and LastStateTransitionDate are both required.
            migrationBuilder.CreateTable(
                name: "SecondOpinions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<int>(type: "INTEGER", nullable: false),
                    RequestId = table.Column<int>(type: "INTEGER", nullable: false),
                    SecondOpinionText = table.Column<string>(type: "TEXT", nullable: true),
                    ConsentRequested = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastStateTransitionDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SecondOpinions", x => x.Id);
                    // As with ArtiQ01Requests, a session's second opinions are deleted along with
                    // it through this cascade.
                    table.ForeignKey(
                        name: "FK_SecondOpinions_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The two error values are REAL floats, and Delta and Flow are plain integers. TrialId
            // ties each row to one trial.
            migrationBuilder.CreateTable(
                name: "TrialTurbines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SerialRFID = table.Column<string>(type: "TEXT", nullable: true),
                    ExpirationError = table.Column<float>(type: "REAL", nullable: false),
                    InspirationError = table.Column<float>(type: "REAL", nullable: false),
                    Delta = table.Column<int>(type: "INTEGER", nullable: false),
                    Flow = table.Column<int>(type: "INTEGER", nullable: false),
                    TrialId = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialTurbines", x => x.Id);
                    // Cascade: deleting a Trials row deletes its TrialTurbines row too.
                    table.ForeignKey(
                        name: "FK_TrialTurbines_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seeds a single agent with the explicit Id 1. Deleted is left out of the column list,
            // so it takes the table default 0. CreationDate is a constant in the code plus extra
            // ticks, so every database gets the same value. Because an explicit Id goes through
            // AUTOINCREMENT, SQLite records it, and the next generated Id is 2.
            migrationBuilder.InsertData(
                table: "BcAgents",
                columns: new[] { "Id", "CreationDate", "CreatorId", "Description", "DosageLimit", "IsMethacoline", "LastEditorId", "RemoverId" },
                columnTypes: new[] { "INTEGER", "TEXT", "INTEGER", "TEXT", "REAL", "INTEGER", "INTEGER", "INTEGER" },
                values: new object[] { 1, new DateTime(2025, 4, 2, 8, 15, 30, 43, DateTimeKind.Local).AddTicks(4941), 0, "Methacoline", 16f, true, 0, 0 });

            // Seeds six units, Ids 1 to 6, all with the same fixed CreationDate and with Deleted
            // left at its default 0. Unit 1 is the only row with MeasureUnitType 1 and is its
            // default. Units 2 to 6 all have type 0, and unit 6 is the one default among them. The
            // next generated Id is 7.
            migrationBuilder.InsertData(
                table: "MeasureUnits",
                columns: new[] { "Id", "CreationDate", "CreatorId", "Description", "IsDefault", "LastEditorId", "MeasureUnitType", "RemoverId" },
                columnTypes: new[] { "INTEGER", "TEXT", "INTEGER", "TEXT", "INTEGER", "INTEGER", "INTEGER", "INTEGER" },
                values: new object[,]
                {
                    { 1, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "micro-g", true, 0, 1, 0 },
                    { 2, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "mg", false, 0, 0, 0 },
                    { 3, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "mcl", false, 0, 0, 0 },
                    { 4, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "ml", false, 0, 0, 0 },
                    { 5, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "ml/min", false, 0, 0, 0 },
                    { 6, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "mg/ml", true, 0, 0, 0 }
                });

            // The indexes are added only after all tables exist. SQLite does not index foreign key
            // columns on its own, so this one on SessionId speeds up finding a session's requests
            // and the cascade when a session is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ArtiQ01Requests_SessionId",
                table: "ArtiQ01Requests",
                column: "SessionId");

            // Unique: a second CalibrationTurbines row with the same CalibrationId is rejected,
            // which makes the link one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_CalibrationTurbines_CalibrationId",
                table: "CalibrationTurbines",
                column: "CalibrationId",
                unique: true);

            // Not unique, so one session may have many second opinions.
            migrationBuilder.CreateIndex(
                name: "IX_SecondOpinions_SessionId",
                table: "SecondOpinions",
                column: "SessionId");

            // A partial index: only rows whose SignatureHash is not null are in it. It is not
            // unique, so equal hashes are allowed.
            migrationBuilder.CreateIndex(
                name: "IX_Signatures_SignatureHash",
                table: "Signatures",
                column: "SignatureHash",
                filter: "[SignatureHash] IS NOT NULL");

            // Also partial: it holds only rows with Current = 1, keyed by UserId, so finding a
            // user's current signature reads only those rows. It is not unique, so it does not
            // limit how many current rows one user can have.
            migrationBuilder.CreateIndex(
                name: "IX_Signatures_UserId_Current",
                table: "Signatures",
                columns: new[] { "UserId", "Current" },
                filter: "[Current] = 1");

            // Unique, as on CalibrationId: at most one TrialTurbines row per trial.
            migrationBuilder.CreateIndex(
                name: "IX_TrialTurbines_TrialId",
                table: "TrialTurbines",
                column: "TrialId",
                unique: true);

            // Non-unique indexes on both link columns, so many rows may share a patient and many
            // may share a worklist.
            migrationBuilder.CreateIndex(
                name: "IX_WorklistPatients_PatientId",
                table: "WorklistPatients",
                column: "PatientId");

            migrationBuilder.CreateIndex(
                name: "IX_WorklistPatients_WorklistId",
                table: "WorklistPatients",
                column: "WorklistId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops tables that hold foreign keys before the tables they point at. Dropping a
            // table also drops its indexes and any rows in it.
            migrationBuilder.DropTable(
                name: "TrialTurbines");

            migrationBuilder.DropTable(
                name: "SecondOpinions");

            migrationBuilder.DropTable(
                name: "ArtiQ01Requests");

            migrationBuilder.DropTable(
                name: "CalibrationTurbines");

            // WorklistPatients goes before Worklists, so no row still references Worklists when
            // that table is dropped.
            migrationBuilder.DropTable(
                name: "WorklistPatients");

            migrationBuilder.DropTable(
                name: "Worklists");

            migrationBuilder.DropTable(
                name: "Signatures");

            migrationBuilder.DropTable(
                name: "OmnidocSessions");

            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "MeasureUnits");

            // Dropping MeasureUnits and BcAgents also removes their seed rows. Patients,
            // Calibrations, Sessions and Trials, which the new tables pointed at, are left as they
            // were.
            migrationBuilder.DropTable(
                name: "BcAgents");
        }
    }
}

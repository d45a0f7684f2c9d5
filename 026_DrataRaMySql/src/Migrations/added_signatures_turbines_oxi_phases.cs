/*
 * Creates seven tables for OxiPhases, trial oxi data, signatures, calibration turbines and Omnidoc
 * sessions, seeds eight OxiPhases rows, indexes the foreign-key and lookup columns, and links two
 * Sessions columns to Signatures. Up builds each referenced table before any table pointing at it,
 * so OxiPhases exists before TrialOxiPhases and Signatures exists before the Sessions foreign
 * keys. Down reverses this, dropping the Sessions foreign keys and the dependent tables first so
 * no table is dropped while another still references it. Every created table carries the same
 * bookkeeping columns: Deleted, CreationDate and the creator, editor and remover ids.
 */
using System;
using DrataRaMySql.DbContexts;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DrataRaMySqlDbContext))]
    [Migration("20250901000000_added_signatures_turbines_oxi_phases")]
    public partial class added_signatures_turbines_oxi_phases : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SessionId is a plain int with no foreign key, so the database does not check that it
            // matches any row; Deleted has no default here, so an insert must supply it.
            migrationBuilder.CreateTable(
                name: "OmnidocSessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SessionId = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Id is an identity column, so the database assigns it on insert and callers
                    // leave it unset.
                    table.PrimaryKey("PK_OmnidocSessions", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // OxiPhases must exist before TrialOxiPhases references it below; its Deleted default
            // of false is what lets the seed insert further down leave that column out, and
            // PhaseType is nullable because two seeded rows store null there.
            migrationBuilder.CreateTable(
                name: "OxiPhases",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsDefault = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Color = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PhaseType = table.Column<int>(type: "int", nullable: true),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on Id is the target of
                    // FK_TrialOxiPhases_OxiPhases_OxiPhaseId, so this table cannot be dropped
                    // while TrialOxiPhases still exists.
                    table.PrimaryKey("PK_OxiPhases", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // SignatureHash gets a bounded varchar(64) instead of longtext because MySQL cannot
            // index an unbounded text column without a prefix length, and it is indexed below; the
            // image itself lives in a longblob, and SharingDate stays null until set.
            migrationBuilder.CreateTable(
                name: "Signatures",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SignatureImageBytes = table.Column<byte[]>(type: "longblob", nullable: true),
                    SignatureHash = table.Column<string>(type: "varchar(64)", maxLength: 64, nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Current = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    UserId = table.Column<int>(type: "int", nullable: false),
                    Target = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false),
                    InteroperabilityId = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SharingDate = table.Column<DateTime>(type: "datetime(6)", nullable: true)
                },
                constraints: table =>
                {
                    // Signatures has to be created before the two Sessions foreign keys at the end
                    // of Up, since a foreign key needs its principal table to exist.
                    table.PrimaryKey("PK_Signatures", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // SerialRFID is the only non-nullable text column in this migration, so every turbine
            // row needs a serial; the Calibrations table must already exist when this runs.
            migrationBuilder.CreateTable(
                name: "CalibrationTurbines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SerialRFID = table.Column<string>(type: "longtext", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CalibrationId = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is separate from CalibrationId, which the unique index below
                    // restricts to one turbine row per calibration.
                    table.PrimaryKey("PK_CalibrationTurbines", x => x.Id);
                    // Cascade means deleting a Calibrations row physically deletes its turbine row
                    // too; setting the Deleted flag is an ordinary update and triggers nothing.
                    table.ForeignKey(
                        name: "FK_CalibrationTurbines_Calibrations_CalibrationId",
                        column: x => x.CalibrationId,
                        principalTable: "Calibrations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // StartTime and EndTime are both required, but the schema does not check that
            // StartTime comes before EndTime.
            migrationBuilder.CreateTable(
                name: "TrialOxiArtifacts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    TrialId = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOxiArtifacts", x => x.Id);
                    // Deleting a Trials row removes its artifacts here, as it also does for the O2
                    // steps and oxi phases below, so one trial delete reaches three tables.
                    table.ForeignKey(
                        name: "FK_TrialOxiArtifacts_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Amount is a MySQL float, which is single precision, so stored values round to about
            // seven significant digits; OxygenPhaseType is a required int with no foreign key,
            // unlike TrialOxiPhases.OxiPhaseId.
            migrationBuilder.CreateTable(
                name: "TrialOxiO2Steps",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    OxygenPhaseType = table.Column<int>(type: "int", nullable: false),
                    Amount = table.Column<float>(type: "float", nullable: false),
                    TrialId = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOxiO2Steps", x => x.Id);
                    // Same cascade rule as the artifacts: the steps live and die with their trial
                    // row.
                    table.ForeignKey(
                        name: "FK_TrialOxiO2Steps_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each row ties one trial to one OxiPhases row over a time span, so both parents must
            // exist before a row can be inserted.
            migrationBuilder.CreateTable(
                name: "TrialOxiPhases",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    StartTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    TrialId = table.Column<int>(type: "int", nullable: false),
                    OxiPhaseId = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOxiPhases", x => x.Id);
                    // Cascade here means physically deleting a seeded OxiPhases row, for example
                    // Id 2, removes every TrialOxiPhases row that points at it across all trials.
                    table.ForeignKey(
                        name: "FK_TrialOxiPhases_OxiPhases_OxiPhaseId",
                        column: x => x.OxiPhaseId,
                        principalTable: "OxiPhases",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A trial can reach these rows through two cascade paths only if its phases
                    // are deleted too; deleting the trial removes its rows here directly.
                    table.ForeignKey(
                        name: "FK_TrialOxiPhases_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Ids 1 to 8 are written explicitly into the identity column; MySQL then continues
            // auto-increment above the largest value, so the next generated OxiPhases Id is 9.
            // Deleted is left out and takes its default of false, and the three user-id columns
            // are 0. Rows 1 to 6 carry PhaseType equal to their Id, rows 7 and 8 have null
            // PhaseType, and only row 8 has IsDefault false.
            migrationBuilder.InsertData(
                table: "OxiPhases",
                columns: new[] { "Id", "Color", "CreationDate", "CreatorId", "Description", "IsDefault", "LastEditorId", "PhaseType", "RemoverId" },
                columnTypes: new[] { "int", "longtext", "datetime(6)", "int", "longtext", "tinyint(1)", "int", "int", "int" },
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

            // Unique, so a second turbine row with the same CalibrationId is rejected, which
            // together with the cascade above makes turbine to calibration one to one.
            migrationBuilder.CreateIndex(
                name: "IX_CalibrationTurbines_CalibrationId",
                table: "CalibrationTurbines",
                column: "CalibrationId",
                unique: true);

            // Not unique, so several signature rows may share one SignatureHash; the index only
            // speeds lookups by hash.
            migrationBuilder.CreateIndex(
                name: "IX_Signatures_SignatureHash",
                table: "Signatures",
                column: "SignatureHash",
                filter: "[SignatureHash] IS NOT NULL");

            // UserId leads the key, so lookups by user alone can use this index too; it is not
            // unique, so the schema itself does not stop a user having several rows with Current
            // set.
            migrationBuilder.CreateIndex(
                name: "IX_Signatures_UserId_Current",
                table: "Signatures",
                columns: new[] { "UserId", "Current" },
                filter: "[Current] = 1");

            // MySQL needs an index on every foreign-key column and would otherwise create one
            // itself; declaring them here gives each the name the model expects, so later
            // migrations can drop it by name.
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

            // Sessions.DoctorSignatureId must already exist and be nullable, because SetNull
            // clears it when the referenced signature is deleted instead of deleting the session.
            migrationBuilder.AddForeignKey(
                name: "FK_Sessions_Signatures_DoctorSignatureId",
                table: "Sessions",
                column: "DoctorSignatureId",
                principalTable: "Signatures",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            // Same rule as the doctor column: removing a signature leaves the session row and only
            // blanks TechnicianSignatureId.
            migrationBuilder.AddForeignKey(
                name: "FK_Sessions_Signatures_TechnicianSignatureId",
                table: "Sessions",
                column: "TechnicianSignatureId",
                principalTable: "Signatures",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The Sessions foreign keys go first because MySQL refuses to drop Signatures while
            // constraints still reference it; the Sessions columns themselves are left in place.
            migrationBuilder.DropForeignKey(
                name: "FK_Sessions_Signatures_DoctorSignatureId",
                table: "Sessions");

            migrationBuilder.DropForeignKey(
                name: "FK_Sessions_Signatures_TechnicianSignatureId",
                table: "Sessions");

            // TrialOxiPhases is dropped before OxiPhases because its foreign key points at that
            // table.
            migrationBuilder.DropTable(
                name: "TrialOxiPhases");

            migrationBuilder.DropTable(
                name: "TrialOxiO2Steps");

            // These three trial tables only reference Trials, which this migration does not touch,
            // so Trials survives the rollback.
            migrationBuilder.DropTable(
                name: "TrialOxiArtifacts");

            // Dropping the turbines leaves Calibrations and its rows intact.
            migrationBuilder.DropTable(
                name: "CalibrationTurbines");

            migrationBuilder.DropTable(
                name: "Signatures");

            // The eight seeded phases vanish with the table, so no separate data deletion is
            // needed before the drop.
            migrationBuilder.DropTable(
                name: "OxiPhases");

            // OmnidocSessions has no foreign keys in either direction, so dropping it last is not
            // forced by any dependency.
            migrationBuilder.DropTable(
                name: "OmnidocSessions");
        }
    }
}

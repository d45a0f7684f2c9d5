/*
 * Builds the starting schema on MySQL in one pass. Up sets utf8mb4 as the database character set,
 * creates all 28 tables, inserts fixed rows into three lookup tables, and then adds the secondary
 * indexes. The tables come in dependency order, so every foreign key names a principal table that
 * already exists: tables with no foreign keys come first, then the tables that point at them, and
 * TrialTurbines, which depends on Trials, comes last. Every table carries the same bookkeeping
 * columns: Id, a Deleted flag, CreationDate, and creator, editor and remover ids that reference no
 * table. EF Core records the Migration attribute's id in its history table to tell whether Up has
 * already run against a database.
 */
using System;
using DrataRaMySql.DbContexts;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DrataRaMySqlDbContext))]
    [Migration("20250101000000_Init")]
    public partial class Init : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Sets utf8mb4 as the database default before any table exists. Each table below also
            // carries its own utf8mb4 annotation, and so does every text column, so the schema
            // keeps that character set even if the database default later changes. MySQL commits
            // each DDL statement on its own. If a later step fails, the tables created before it
            // stay in place, and a second run of Up fails on the first CREATE TABLE until they are
            // dropped.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Agent lookup table, referenced by Trials.BcAgentId. It has no foreign keys of its
            // own, so it can be created first. Id is AUTO_INCREMENT. The seed row inserted further
            // down sets Id 1 explicitly, so the first Id MySQL generates afterwards is 2. Deleted
            // defaults to false in the database, and the seed insert relies on that because it
            // leaves the column out. DosageLimit is a single-precision float with about seven
            // significant digits.
            migrationBuilder.CreateTable(
                name: "BcAgents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsMethacoline = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DosageLimit = table.Column<float>(type: "float", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Single-column key on Id. The Trials foreign key needs an index on the column
                    // it targets, and this primary key provides it.
                    table.PrimaryKey("PK_BcAgents", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Device records, referenced by both Calibrations.DeviceId and Trials.DeviceId. The
            // unsigned columns bound their values: Protocol and HwVersion take 0 to 255 and Pid
            // takes 0 to 65535. These ranges match the byte and ushort CLR types, so a stored
            // value always fits on read. LastCalibrationCheck and SharingDate are the only
            // optional dates. datetime(6) keeps microseconds, so any finer part of a .NET DateTime
            // tick value does not survive the round trip.
            migrationBuilder.CreateTable(
                name: "DeviceInfo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    TypeId = table.Column<int>(type: "int", nullable: false),
                    Protocol = table.Column<byte>(type: "tinyint unsigned", nullable: false),
                    Family = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Pid = table.Column<ushort>(type: "smallint unsigned", nullable: false),
                    SerialNumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FirmwareVersion = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Endianness = table.Column<int>(type: "int", nullable: false),
                    CodProt = table.Column<int>(type: "int", nullable: false),
                    HwVersion = table.Column<byte>(type: "tinyint unsigned", nullable: false),
                    GraphicVersion = table.Column<int>(type: "int", nullable: false),
                    MacAddress = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HasBluetooth = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BluetoothAddress = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BluetoothModuleVersion = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LastCalibrationCheck = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    LastPinEntered = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AtsStandardSupported = table.Column<int>(type: "int", nullable: false),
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
                    // Deleting a DeviceInfo row fails while any Calibrations or Trials row still
                    // points at it, because both of those foreign keys are declared without a
                    // delete action.
                    table.PrimaryKey("PK_DeviceInfo", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Groups are linked to patients only through the PatientGroup join table created
            // further down, and no other table references them. The text column named Groups on
            // PatientDetails has no link to this table.
            migrationBuilder.CreateTable(
                name: "Groups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a group cascades to its PatientGroup rows. The patients lose that
                    // membership but are not otherwise changed.
                    table.PrimaryKey("PK_Groups", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Connection lookup table, seeded with fixed rows later in Up and referenced by
            // InteroperabilityConfigurations. Provider is a nullable int, and in every seeded row
            // it holds the same number as the row's Id. Deleted defaults to false, so the seed
            // rows and any insert that omits the flag start out not deleted.
            migrationBuilder.CreateTable(
                name: "InteroperabilityConnections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Provider = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a connection fails while any configuration row references it,
                    // because the foreign key from InteroperabilityConfigurations has no delete
                    // action.
                    table.PrimaryKey("PK_InteroperabilityConnections", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Unit lookup table, seeded with six rows. Trials references it twice, once for the
            // dosage unit and once for the concentration unit. MeasureUnitType groups the units
            // and IsDefault marks one unit as preferred. No constraint here limits a type to a
            // single default; the seed rows simply keep to one per type.
            migrationBuilder.CreateTable(
                name: "MeasureUnits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsDefault = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    MeasureUnitType = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Two Trials foreign keys target this key. A unit therefore cannot be deleted
                    // while any trial uses it, whether as its dosage unit or as its concentration
                    // unit.
                    table.PrimaryKey("PK_MeasureUnits", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Stands alone with no foreign keys. LinkedObjectId together with LinkedObjectType
            // identifies the related row, but the database does not check that pair, so it can
            // name a row that was deleted or never existed. LinkedObjectId is required, so a
            // notification with nothing linked still has to store some integer there.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Title = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LinkedObjectId = table.Column<int>(type: "int", nullable: false),
                    LinkedObjectType = table.Column<int>(type: "int", nullable: false),
                    NotificationType = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Only the Id key is created. A query by LinkedObjectId, LinkedObjectType or
                    // NotificationType has no index to use and scans the table.
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Snapshot-style patient data referenced by Sessions.PatientDetailsId. RiskFactors,
            // Groups and Symptoms are free-text columns with no link to the RiskFactor, Groups or
            // Symptom tables, unlike the join tables attached to Patients. PacketYears is the only
            // nullable numeric column. Height, Weight and the smoking counts are required, so an
            // insert must supply them.
            migrationBuilder.CreateTable(
                name: "PatientDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    RiskFactors = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Groups = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Symptoms = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Position = table.Column<int>(type: "int", nullable: false),
                    SmokingStatus = table.Column<int>(type: "int", nullable: false),
                    CigarettesPerDay = table.Column<int>(type: "int", nullable: false),
                    SmokerYears = table.Column<int>(type: "int", nullable: false),
                    SmokerMonths = table.Column<int>(type: "int", nullable: false),
                    PacketYears = table.Column<double>(type: "double", nullable: true),
                    Height = table.Column<double>(type: "double", nullable: false),
                    Weight = table.Column<double>(type: "double", nullable: false),
                    AdditionalNotes = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a PatientDetails row fails while any session still refers to it,
                    // because the Sessions foreign key has no delete action.
                    table.PrimaryKey("PK_PatientDetails", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Central patient table, referenced by PatientGroup, PatientRiskFactor,
            // PatientSymptom, Sessions and WorklistPatients. DateOfBirth, Height, Weight, Gender,
            // Ethnicity, OriginType and IsFakePatient are required, so every row needs values for
            // them. The smoking block mixes required ints (CigarettesPerDay, SmokerYears,
            // SmokerMonths) with optional SmokeType, SmokingBeginDate, SmokingEndDate and
            // PacketYears. Code and CodIdFromDevice are nullable longtext with no unique index, so
            // the database accepts duplicates of both.
            migrationBuilder.CreateTable(
                name: "Patients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Code = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CodIdFromDevice = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FirstName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LastName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DateOfBirth = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Gender = table.Column<int>(type: "int", nullable: false),
                    Ethnicity = table.Column<int>(type: "int", nullable: false),
                    Height = table.Column<double>(type: "double", nullable: false),
                    Weight = table.Column<double>(type: "double", nullable: false),
                    BirthPlace = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Address = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EmailAddress = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PhoneNumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Company = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    StudyID = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AdditionalNotes = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    NextSessionScheduledAt = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    OriginType = table.Column<int>(type: "int", nullable: false),
                    IsFakePatient = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SmokingStatus = table.Column<int>(type: "int", nullable: false),
                    SmokeType = table.Column<int>(type: "int", nullable: true),
                    SmokingBeginDate = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    SmokingEndDate = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    CigarettesPerDay = table.Column<int>(type: "int", nullable: false),
                    SmokerYears = table.Column<int>(type: "int", nullable: false),
                    SmokerMonths = table.Column<int>(type: "int", nullable: false),
                    PacketYears = table.Column<double>(type: "double", nullable: true),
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
                    // Deleting a patient follows two rules. PatientGroup, PatientRiskFactor and
                    // PatientSymptom rows cascade away with the patient. Sessions and
                    // WorklistPatients have no delete action, so one session or worklist entry
                    // blocks the delete. Example: a patient in two groups with one session cannot
                    // be deleted, and the statement rolls back, so both group rows stay. The same
                    // patient with no sessions and no worklist entries is removed together with
                    // both PatientGroup rows.
                    table.PrimaryKey("PK_Patients", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Steps referenced by Trials.PostStepId. StepNumber is a plain required int with no
            // unique index, so two rows may share a number. No seed rows are inserted.
            migrationBuilder.CreateTable(
                name: "PostSteps",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    StepNumber = table.Column<int>(type: "int", nullable: false),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a step fails while any trial still references it.
                    table.PrimaryKey("PK_PostSteps", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Risk-factor lookup that patients reach through PatientRiskFactor. The table name is
            // singular, and the foreign key and index names below spell it that way, so later
            // migrations must use the same spelling.
            migrationBuilder.CreateTable(
                name: "RiskFactor",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a risk factor cascades to every PatientRiskFactor row that uses it,
                    // for all patients at once.
                    table.PrimaryKey("PK_RiskFactor", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Symptom lookup, linked to patients only through PatientSymptom. It has the same
            // columns as Groups and RiskFactor, and deleting a symptom cascades to those join
            // rows.
            migrationBuilder.CreateTable(
                name: "Symptom",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id, which the PatientSymptom foreign key on SymptomId targets.
                    table.PrimaryKey("PK_Symptom", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Origin records referenced by Trials.TrialOriginId. Unlike most tables here, Deleted
            // has no database default, so every insert must supply the flag. ImportDateAndTime is
            // optional and OriginType is required.
            migrationBuilder.CreateTable(
                name: "TrialOrigin",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    ImportDateAndTime = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    OriginType = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting an origin fails while any trial still points at it.
                    table.PrimaryKey("PK_TrialOrigin", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Account table referenced by GlobalSettings.UserId and LogEntries.UserId. IsSuperUser
            // and MustChangePassword default to false, so an insert that leaves them out stores
            // false for both. Pid here is longtext, unlike the unsigned smallint Pid in
            // DeviceInfo. The creator, editor and remover columns on every table are plain ints
            // with no foreign key to this table, so the database never checks them against Users.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    UserType = table.Column<int>(type: "int", nullable: false),
                    Username = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Password = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PasswordHint = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsSuperUser = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    MustChangePassword = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    Pid = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LastLoginDate = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    PcName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a user fails while any GlobalSettings or LogEntries row names that
                    // user, because both foreign keys lack a delete action. Rows whose UserId is
                    // null do not block the delete.
                    table.PrimaryKey("PK_Users", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Worklists hold patient entries through WorklistPatients. Deleted has no database
            // default here, so inserts must set it. ExpirationDate is optional. InteroperabilityId
            // and SharingDate form the same optional pair found on DeviceInfo, Patients, Sessions
            // and WorklistPatients.
            migrationBuilder.CreateTable(
                name: "Worklists",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ExpirationDate = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Origin = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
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
                    // Deleting a worklist fails while any WorklistPatients row still references
                    // it.
                    table.PrimaryKey("PK_Worklists", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Calibration results, each optionally tied to a device. DeviceId is nullable, so a
            // calibration can be stored without a device row. The Slow, Medium and Fast columns
            // form four triples, twelve required doubles in all. The four error columns are
            // single-precision floats. CurvePointsCompressed is a longblob that the database
            // stores as raw bytes without reading them.
            migrationBuilder.CreateTable(
                name: "Calibrations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    DeviceId = table.Column<int>(type: "int", nullable: true),
                    DateAndTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Outcome = table.Column<int>(type: "int", nullable: false),
                    TurbineType = table.Column<int>(type: "int", nullable: false),
                    TempCelsius = table.Column<int>(type: "int", nullable: false),
                    Humidity = table.Column<int>(type: "int", nullable: false),
                    FormerDeviceExpirationError = table.Column<float>(type: "float", nullable: false),
                    FormerDeviceInspirationError = table.Column<float>(type: "float", nullable: false),
                    ExpirationError = table.Column<float>(type: "float", nullable: false),
                    InspirationError = table.Column<float>(type: "float", nullable: false),
                    SyringeVolume = table.Column<int>(type: "int", nullable: false),
                    SlowFvc_L = table.Column<double>(type: "double", nullable: false),
                    MediumFvc_L = table.Column<double>(type: "double", nullable: false),
                    FastFvc_L = table.Column<double>(type: "double", nullable: false),
                    SlowPef_Ls = table.Column<double>(type: "double", nullable: false),
                    MediumPef_Ls = table.Column<double>(type: "double", nullable: false),
                    FastPef_Ls = table.Column<double>(type: "double", nullable: false),
                    FastPif_Ls = table.Column<double>(type: "double", nullable: false),
                    SlowPif_Ls = table.Column<double>(type: "double", nullable: false),
                    MediumPif_Ls = table.Column<double>(type: "double", nullable: false),
                    SlowFivc_L = table.Column<double>(type: "double", nullable: false),
                    MediumFivc_L = table.Column<double>(type: "double", nullable: false),
                    FastFivc_L = table.Column<double>(type: "double", nullable: false),
                    Technician = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CalibrationMode = table.Column<int>(type: "int", nullable: false),
                    BarometricPressureMmhg = table.Column<double>(type: "double", nullable: false),
                    CurvePointsCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    AreAdditionalCalibrationInfoManaged = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. No other table in this schema references calibrations, so a
                    // calibration row can always be deleted.
                    table.PrimaryKey("PK_Calibrations", x => x.Id);
                    // A null DeviceId passes this check. A non-null value must match an existing
                    // DeviceInfo.Id, or the insert or update fails.
                    table.ForeignKey(
                        name: "FK_Calibrations_DeviceInfo_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "DeviceInfo",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // One table holds several configuration subtypes, told apart by the Discriminator
            // column, following EF Core's table-per-hierarchy convention. Discriminator is a
            // required varchar(55), so a subtype name longer than 55 characters is rejected or cut
            // off, depending on the server's SQL mode. BridgeConfigurationId is a nullable int
            // with no foreign key or index. InteroperabilityStandard is tinyint unsigned, so it
            // ranges from 0 to 255.
            migrationBuilder.CreateTable(
                name: "InteroperabilityConfigurations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    BridgeConfigurationId = table.Column<int>(type: "int", nullable: true),
                    InteroperabilityStandard = table.Column<byte>(type: "tinyint unsigned", nullable: false),
                    OperationTypesString = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InteroperabilityConnectionId = table.Column<int>(type: "int", nullable: true),
                    Discriminator = table.Column<string>(type: "varchar(55)", maxLength: 55, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EndpointUrl = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EndpointUsername = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EndpointPassword = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InteroperabilitySettings = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. No other table references configuration rows.
                    table.PrimaryKey("PK_InteroperabilityConfigurations", x => x.Id);
                    // The constraint name ends in a tilde because MySQL identifiers are capped at
                    // 64 characters. FK_ plus both table names plus _InteroperabilityConnectionId
                    // comes to 90 characters, so the name is cut to 63 and ends in ~, exactly 64.
                    // A later migration that drops or renames this key must use the shortened
                    // name.
                    table.ForeignKey(
                        name: "FK_InteroperabilityConfigurations_InteroperabilityConnections_I~",
                        column: x => x.InteroperabilityConnectionId,
                        principalTable: "InteroperabilityConnections",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Many-to-many link between Patients and Groups. Id is an ordinary required int with
            // no identity strategy and no key or index, so the inserter must supply it and the
            // database accepts repeated values. Deleted has no default either.
            migrationBuilder.CreateTable(
                name: "PatientGroup",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "int", nullable: false),
                    GroupId = table.Column<int>(type: "int", nullable: false),
                    Id = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (PatientId, GroupId) allows each patient-group pair once.
                    // Inserting the same pair again fails with a duplicate-key error, even if the
                    // earlier row is flagged Deleted. PatientId leads the key, so lookups by
                    // patient use it. IX_PatientGroup_GroupId, created later, covers lookups by
                    // group.
                    table.PrimaryKey("PK_PatientGroup", x => new { x.PatientId, x.GroupId });
                    // Deleting a group removes its membership rows automatically.
                    table.ForeignKey(
                        name: "FK_PatientGroup_Groups_GroupId",
                        column: x => x.GroupId,
                        principalTable: "Groups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a patient removes that patient's membership rows automatically,
                    // although the patient delete itself can still be blocked by sessions or
                    // worklist entries.
                    table.ForeignKey(
                        name: "FK_PatientGroup_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Same layout and rules as PatientGroup, linking Patients to RiskFactor: a
            // caller-supplied non-key Id, no default on Deleted, and a composite key on the pair.
            migrationBuilder.CreateTable(
                name: "PatientRiskFactor",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "int", nullable: false),
                    RiskFactorId = table.Column<int>(type: "int", nullable: false),
                    Id = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Each patient-risk factor pair may appear once. The key starts with
                    // PatientId, so it cannot serve lookups from the risk-factor side; the index
                    // on RiskFactorId created later does that.
                    table.PrimaryKey("PK_PatientRiskFactor", x => new { x.PatientId, x.RiskFactorId });
                    // Cascade: deleting the patient removes that patient's risk-factor links.
                    table.ForeignKey(
                        name: "FK_PatientRiskFactor_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a risk factor removes its links for every patient.
                    table.ForeignKey(
                        name: "FK_PatientRiskFactor_RiskFactor_RiskFactorId",
                        column: x => x.RiskFactorId,
                        principalTable: "RiskFactor",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Test sessions of several types in one table, distinguished by a required varchar(13)
            // Discriminator, so subtype names can be at most 13 characters. PatientId and
            // PatientDetailsId are both optional links. DoctorSignatureId and
            // TechnicianSignatureId get indexes later but no foreign key, so the database does not
            // check them against any table. The JSON and report text columns and
            // PhysiopatologicalCondition are nullable, so a row of one type can leave them empty.
            migrationBuilder.CreateTable(
                name: "Sessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    PatientId = table.Column<int>(type: "int", nullable: true),
                    PatientDetailsId = table.Column<int>(type: "int", nullable: true),
                    DateAndTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    SessionType = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Technician = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TechnicianComment = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Doctor = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MedicalReport = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TestConditions = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BarometricPressureMmhg = table.Column<double>(type: "double", nullable: false),
                    DoctorSignatureId = table.Column<int>(type: "int", nullable: true),
                    TechnicianSignatureId = table.Column<int>(type: "int", nullable: true),
                    Discriminator = table.Column<string>(type: "varchar(13)", maxLength: 13, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ArtiQPreQcgJson = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ArtiQPostQcgJson = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ArtiQInterpretationReport = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PhysiopatologicalCondition = table.Column<int>(type: "int", nullable: true),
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
                    // Four tables depend on Sessions. The request table and SecondOpinions cascade
                    // on delete. SpirometryDetails and Trials have no delete action, so a session
                    // with any trial or details row cannot be deleted until those are removed.
                    // Example: a session with two second opinions and no trials deletes cleanly,
                    // taking both opinions with it.
                    table.PrimaryKey("PK_Sessions", x => x.Id);
                    // Optional link to a PatientDetails row. A null PatientDetailsId skips the
                    // check.
                    table.ForeignKey(
                        name: "FK_Sessions_PatientDetails_PatientDetailsId",
                        column: x => x.PatientDetailsId,
                        principalTable: "PatientDetails",
                        principalColumn: "Id");
                    // Optional link to the patient. Because it has no delete action, this key is
                    // what blocks deleting a patient who has sessions.
                    table.ForeignKey(
                        name: "FK_Sessions_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The third patient join table, built like PatientGroup and PatientRiskFactor, pairing
            // Patients with Symptom. Its Id is caller-supplied and not unique, and Deleted has no
            // default.
            migrationBuilder.CreateTable(
                name: "PatientSymptom",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "int", nullable: false),
                    SymptomId = table.Column<int>(type: "int", nullable: false),
                    Id = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // One row per patient-symptom pair. PatientId leads the key, and
                    // IX_PatientSymptom_SymptomId, created later, handles lookups from the symptom
                    // side.
                    table.PrimaryKey("PK_PatientSymptom", x => new { x.PatientId, x.SymptomId });
                    // Cascade: deleting a patient removes that patient's symptom links.
                    table.ForeignKey(
                        name: "FK_PatientSymptom_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a symptom removes its links for every patient.
                    table.ForeignKey(
                        name: "FK_PatientSymptom_Symptom_SymptomId",
                        column: x => x.SymptomId,
                        principalTable: "Symptom",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Key-value settings table: SettingKey is an int and Value is free text.
            // Discriminator, a varchar(13), splits the rows into subtypes within one table, and
            // UserId optionally ties a row to a user. No unique index covers SettingKey, alone or
            // together with UserId, so the database accepts the same key more than once.
            migrationBuilder.CreateTable(
                name: "GlobalSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SettingKey = table.Column<int>(type: "int", nullable: false),
                    Value = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserId = table.Column<int>(type: "int", nullable: true),
                    Discriminator = table.Column<string>(type: "varchar(13)", maxLength: 13, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. No other table references settings rows.
                    table.PrimaryKey("PK_GlobalSettings", x => x.Id);
                    // A row with a null UserId belongs to no user. A non-null UserId must match a
                    // Users.Id, and while such a row exists, that user cannot be deleted.
                    table.ForeignKey(
                        name: "FK_GlobalSettings_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Log table with required Category and SubCategory ints, an optional LogAction, and
            // free-text Values and Description. Deleted has no database default, so every insert
            // must supply it. UserId is optional, so entries can be written with no user attached.
            migrationBuilder.CreateTable(
                name: "LogEntries",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Category = table.Column<int>(type: "int", nullable: false),
                    SubCategory = table.Column<int>(type: "int", nullable: false),
                    LogAction = table.Column<int>(type: "int", nullable: true),
                    Values = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserId = table.Column<int>(type: "int", nullable: true),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Rows can be found quickly only by Id or through the UserId index created
                    // later. Filtering by Category, SubCategory or CreationDate scans the table.
                    table.PrimaryKey("PK_LogEntries", x => x.Id);
                    // A log row that names a user blocks deleting that user, because this key has
                    // no delete action.
                    table.ForeignKey(
                        name: "FK_LogEntries_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Entries placing patients on worklists. Order is a required int with no unique index,
            // so two entries in one worklist can share a position. No unique index covers
            // WorklistId with PatientId either, so a patient can appear on the same list twice.
            // Order is a reserved word in MySQL, so hand-written SQL must quote it in backticks.
            // Both links are nullable and Deleted has no default.
            migrationBuilder.CreateTable(
                name: "WorklistPatients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Order = table.Column<int>(type: "int", nullable: false),
                    WorklistId = table.Column<int>(type: "int", nullable: true),
                    PatientId = table.Column<int>(type: "int", nullable: true),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false),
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
                    // Auto-increment Id key, unlike the composite keys of the patient join tables,
                    // which is why a patient can appear more than once here.
                    table.PrimaryKey("PK_WorklistPatients", x => x.Id);
                    // Optional patient link. A patient with any worklist entry cannot be deleted.
                    table.ForeignKey(
                        name: "FK_WorklistPatients_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id");
                    // Optional worklist link. The entries must be deleted, or their WorklistId
                    // cleared, before their worklist can be deleted.
                    table.ForeignKey(
                        name: "FK_WorklistPatients_Worklists_WorklistId",
                        column: x => x.WorklistId,
                        principalTable: "Worklists",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Request rows, each belonging to a session, since SessionId is required. Type is
            // tinyint unsigned, so it ranges from 0 to 255. RequestDate is required, while Pid and
            // Report are optional text.
            migrationBuilder.CreateTable(
                name: "ArtiQ01Requests",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<int>(type: "int", nullable: false),
                    Pid = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Report = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Type = table.Column<byte>(type: "tinyint unsigned", nullable: false),
                    RequestDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. SecondOpinions.RequestId is a plain int with no foreign key, so
                    // the database does not tie it to this key.
                    table.PrimaryKey("PK_ArtiQ01Requests", x => x.Id);
                    // Cascade: deleting a session also deletes its requests.
                    table.ForeignKey(
                        name: "FK_ArtiQ01Requests_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Second-opinion records per session. Status, LastStateTransitionDate and
            // ConsentRequested are required, so a row cannot be saved without them. RequestId is
            // required but not linked to any table, and SecondOpinionText is optional.
            migrationBuilder.CreateTable(
                name: "SecondOpinions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<int>(type: "int", nullable: false),
                    RequestId = table.Column<int>(type: "int", nullable: false),
                    SecondOpinionText = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ConsentRequested = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    LastStateTransitionDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. IX_SecondOpinions_SessionId is not unique, so a session can have
                    // several second opinions.
                    table.PrimaryKey("PK_SecondOpinions", x => x.Id);
                    // Cascade: deleting a session also deletes its second opinions.
                    table.ForeignKey(
                        name: "FK_SecondOpinions_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Per-session summary values. The eight repeatability flags are nullable booleans, so
            // each can be true, false or unset. The two Compressed columns are longblobs stored as
            // raw bytes. The four Variability values are required doubles. All other int columns
            // are required, except SessionId, SecondaryPredictedProvider and
            // DevicePredictedProvider.
            migrationBuilder.CreateTable(
                name: "SpirometryDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    FvcPreRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    Fev1PreRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    VcPreRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    PefPreRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    FvcPostRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    Fev1PostRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    VcPostRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    PefPostRepeatability = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    InterpretationPre = table.Column<int>(type: "int", nullable: false),
                    InterpretationPostBd = table.Column<int>(type: "int", nullable: false),
                    SessionId = table.Column<int>(type: "int", nullable: true),
                    BestAndPredictedValuesCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    BestPostValuesCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    VariabilityFev1 = table.Column<double>(type: "double", nullable: false),
                    VariabilityFvc = table.Column<double>(type: "double", nullable: false),
                    VariabilityFev1Perc = table.Column<double>(type: "double", nullable: false),
                    VariabilityFvcPerc = table.Column<double>(type: "double", nullable: false),
                    QualityControlGradeVersion = table.Column<int>(type: "int", nullable: false),
                    ATS2005QualityControlGradePRE = table.Column<int>(type: "int", nullable: false),
                    ATS2005QualityControlGradePOST = table.Column<int>(type: "int", nullable: false),
                    FvcQualityControlGrade = table.Column<int>(type: "int", nullable: false),
                    Fev1QualityControlGrade = table.Column<int>(type: "int", nullable: false),
                    FvcQualityControlGradePOST = table.Column<int>(type: "int", nullable: false),
                    Fev1QualityControlGradePOST = table.Column<int>(type: "int", nullable: false),
                    PrimaryPredictedProvider = table.Column<int>(type: "int", nullable: false),
                    SecondaryPredictedProvider = table.Column<int>(type: "int", nullable: true),
                    DevicePredictedProvider = table.Column<int>(type: "int", nullable: true),
                    BronchoDilatationAnalysis = table.Column<int>(type: "int", nullable: false),
                    SessionLocationType = table.Column<int>(type: "int", nullable: false),
                    PhysiopatologicalCondition = table.Column<int>(type: "int", nullable: false),
                    CalibrationTemperature = table.Column<int>(type: "int", nullable: false),
                    CalibrationPressure = table.Column<int>(type: "int", nullable: false),
                    CalibrationHumidity = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. The unique index on SessionId created later limits each session
                    // to one details row. Rows with a null SessionId are not limited, because
                    // MySQL unique indexes allow many nulls.
                    table.PrimaryKey("PK_SpirometryDetails", x => x.Id);
                    // No delete action: a session with a details row cannot be deleted until that
                    // row is removed or its SessionId cleared.
                    table.ForeignKey(
                        name: "FK_SpirometryDetails_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Trials of several kinds in one table, told apart by the varchar(13) Discriminator.
            // Most columns after it are nullable, so a row of one kind can leave another kind's
            // columns null. Duration and AnalysisTime use MySQL TIME, which holds at most
            // 838:59:59, so a TimeSpan of 35 days (840 hours) cannot be stored. TimeStep_sec is
            // tinyint unsigned, capped at 255. Disabled is nullable but defaults to false, so an
            // omitted value stores false while an explicit null stays null. The five longblob
            // columns hold raw bytes.
            migrationBuilder.CreateTable(
                name: "Trials",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SessionId = table.Column<int>(type: "int", nullable: true),
                    DeviceId = table.Column<int>(type: "int", nullable: true),
                    TrialOriginId = table.Column<int>(type: "int", nullable: true),
                    DateAndTime = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    TrialType = table.Column<int>(type: "int", nullable: false),
                    TrialSubType = table.Column<int>(type: "int", nullable: false),
                    TempCelsius = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: true),
                    Notes = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CurvePointsCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    ParametersCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    Discriminator = table.Column<string>(type: "varchar(13)", maxLength: 13, nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    TimeStep_sec = table.Column<byte>(type: "tinyint unsigned", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    AnalysisTime = table.Column<TimeSpan>(type: "time(6)", nullable: true),
                    TotalPoints = table.Column<int>(type: "int", nullable: true),
                    Analysis_Points = table.Column<int>(type: "int", nullable: true),
                    Distance = table.Column<int>(type: "int", nullable: true),
                    DyspneaStart = table.Column<int>(type: "int", nullable: true),
                    DyspneaEnd = table.Column<int>(type: "int", nullable: true),
                    FatigueStart = table.Column<int>(type: "int", nullable: true),
                    FatigueEnd = table.Column<int>(type: "int", nullable: true),
                    BloodPress_MIN_ini = table.Column<int>(type: "int", nullable: true),
                    BloodPress_MIN_end = table.Column<int>(type: "int", nullable: true),
                    BloodPress_MAX_ini = table.Column<int>(type: "int", nullable: true),
                    BloodPress_MAX_end = table.Column<int>(type: "int", nullable: true),
                    EstimatedDistance = table.Column<int>(type: "int", nullable: true),
                    Oxygen = table.Column<int>(type: "int", nullable: true),
                    PostStepId = table.Column<int>(type: "int", nullable: true),
                    QualityMessageCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    QualityInstructionCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    PrePostTrial = table.Column<int>(type: "int", nullable: true),
                    TypeOfPost = table.Column<int>(type: "int", nullable: true),
                    IsAcceptable = table.Column<bool>(type: "tinyint(1)", nullable: true),
                    BestOrder = table.Column<int>(type: "int", nullable: true),
                    Disabled = table.Column<bool>(type: "tinyint(1)", nullable: true, defaultValue: false),
                    QualityIndex = table.Column<int>(type: "int", nullable: true),
                    LastCalibrationCheck = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    TrialAcceptability = table.Column<int>(type: "int", nullable: true),
                    FvcAcceptability = table.Column<int>(type: "int", nullable: true),
                    Fev1Acceptability = table.Column<int>(type: "int", nullable: true),
                    Fev075Acceptability = table.Column<int>(type: "int", nullable: true),
                    BcAgentId = table.Column<int>(type: "int", nullable: true),
                    BcAgentDosage = table.Column<float>(type: "float", nullable: true),
                    BcAgentConcentration = table.Column<float>(type: "float", nullable: true),
                    DosageMeasureUnitId = table.Column<int>(type: "int", nullable: true),
                    ConcentrationMeasureUnitId = table.Column<int>(type: "int", nullable: true),
                    HrCurvePointsCompressed = table.Column<byte[]>(type: "longblob", nullable: true),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. TrialTurbines is the only table that references trials.
                    table.PrimaryKey("PK_Trials", x => x.Id);
                    // Optional agent link. The seeded BcAgents row has Id 1, so BcAgentId 1 is
                    // valid as soon as Up finishes.
                    table.ForeignKey(
                        name: "FK_Trials_BcAgents_BcAgentId",
                        column: x => x.BcAgentId,
                        principalTable: "BcAgents",
                        principalColumn: "Id");
                    // Optional device link. Together with Calibrations, it is one of the two
                    // references that keep a DeviceInfo row from being deleted.
                    table.ForeignKey(
                        name: "FK_Trials_DeviceInfo_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "DeviceInfo",
                        principalColumn: "Id");
                    // Trials references MeasureUnits twice, so each constraint takes its name from
                    // its own column while both target the same Id. Right after Up, any value from
                    // 1 to 6 passes this check.
                    table.ForeignKey(
                        name: "FK_Trials_MeasureUnits_ConcentrationMeasureUnitId",
                        column: x => x.ConcentrationMeasureUnitId,
                        principalTable: "MeasureUnits",
                        principalColumn: "Id");
                    // Dosage unit link to the same MeasureUnits key. A value that matches neither
                    // a seeded unit nor a unit inserted later fails the insert or update.
                    table.ForeignKey(
                        name: "FK_Trials_MeasureUnits_DosageMeasureUnitId",
                        column: x => x.DosageMeasureUnitId,
                        principalTable: "MeasureUnits",
                        principalColumn: "Id");
                    // Optional post-step link. PostSteps has no seed rows, so any non-null
                    // PostStepId fails until steps are inserted.
                    table.ForeignKey(
                        name: "FK_Trials_PostSteps_PostStepId",
                        column: x => x.PostStepId,
                        principalTable: "PostSteps",
                        principalColumn: "Id");
                    // Optional session link with no delete action, so trials must be deleted
                    // before their session.
                    table.ForeignKey(
                        name: "FK_Trials_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id");
                    // Optional origin link. Like the other references here, it blocks deleting the
                    // TrialOrigin row it names.
                    table.ForeignKey(
                        name: "FK_Trials_TrialOrigin_TrialOriginId",
                        column: x => x.TrialOriginId,
                        principalTable: "TrialOrigin",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Turbine data attached to a trial. TrialId is required, so every turbine row belongs
            // to exactly one trial. Delta and Flow are required ints, the two error values are
            // single-precision floats, and SerialRFID is optional text.
            migrationBuilder.CreateTable(
                name: "TrialTurbines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    SerialRFID = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ExpirationError = table.Column<float>(type: "float", nullable: false),
                    InspirationError = table.Column<float>(type: "float", nullable: false),
                    Delta = table.Column<int>(type: "int", nullable: false),
                    Flow = table.Column<int>(type: "int", nullable: false),
                    TrialId = table.Column<int>(type: "int", nullable: false),
                    Deleted = table.Column<bool>(type: "tinyint(1)", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LastEditorId = table.Column<int>(type: "int", nullable: false),
                    CreatorId = table.Column<int>(type: "int", nullable: false),
                    RemoverId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // Key on Id. The unique index on TrialId added later allows at most one
                    // turbine row per trial, which makes this table a one-to-one extension of
                    // Trials.
                    table.PrimaryKey("PK_TrialTurbines", x => x.Id);
                    // This is the only foreign key into Trials, and it cascades, so deleting a
                    // trial never fails because of a dependent row: its turbine row is deleted
                    // with it.
                    table.ForeignKey(
                        name: "FK_TrialTurbines_Trials_TrialId",
                        column: x => x.TrialId,
                        principalTable: "Trials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Seeds one agent with IsMethacoline true and DosageLimit 16. The column list leaves
            // out Deleted, so the row gets the database default, false. columnTypes gives each
            // literal its SQL type without consulting the model. The creator, editor and remover
            // ids are 0, and no matching Users row is needed because those columns have no foreign
            // key.
            migrationBuilder.InsertData(
                table: "BcAgents",
                columns: new[] { "Id", "CreationDate", "CreatorId", "Description", "DosageLimit", "IsMethacoline", "LastEditorId", "RemoverId" },
                columnTypes: new[] { "int", "datetime(6)", "int", "longtext", "float", "tinyint(1)", "int", "int" },
                values: new object[] { 1, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "Methacoline", 16f, true, 0, 0 });

            // Seeds nine connection rows whose Provider equals their Id. Id 5 is skipped, so a
            // lookup for Id 5 finds nothing. With explicit Ids up to 10, MySQL's auto-increment
            // gives the next inserted connection Id 11. Deleted is left out and defaults to false,
            // and each row uses 0 for the creator, editor and remover ids.
            migrationBuilder.InsertData(
                table: "InteroperabilityConnections",
                columns: new[] { "Id", "CreationDate", "CreatorId", "LastEditorId", "Name", "Provider", "RemoverId" },
                columnTypes: new[] { "int", "datetime(6)", "int", "int", "longtext", "int", "int" },
                values: new object[,]
                {
                    { 1, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "ATHENA HEALTH", 1, 0 },
                    { 2, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "CERNER", 2, 0 },
                    { 3, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "EPIC", 3, 0 },
                    { 4, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "GENERAL ELECTRIC HEALTH", 4, 0 },
                    { 6, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "ALL SCRIPTS", 6, 0 },
                    { 7, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "ECLINICALWORKS", 7, 0 },
                    { 8, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "OMRON_CHINA", 8, 0 },
                    { 9, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "VALNEVIA_HL7", 9, 0 },
                    { 10, new DateTime(2019, 10, 10, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, 0, "DDS", 10, 0 }
                });

            // Seeds six units. Id 1 has MeasureUnitType 1 and Ids 2 through 6 have type 0.
            // IsDefault is true on Id 1 and Id 6, which gives exactly one default per type. The
            // next unit MySQL generates gets Id 7, and Deleted falls back to false as in the other
            // seeds.
            migrationBuilder.InsertData(
                table: "MeasureUnits",
                columns: new[] { "Id", "CreationDate", "CreatorId", "Description", "IsDefault", "LastEditorId", "MeasureUnitType", "RemoverId" },
                columnTypes: new[] { "int", "datetime(6)", "int", "longtext", "tinyint(1)", "int", "int", "int" },
                values: new object[,]
                {
                    { 1, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "micro-g", true, 0, 1, 0 },
                    { 2, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "mg", false, 0, 0, 0 },
                    { 3, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "mcl", false, 0, 0, 0 },
                    { 4, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "ml", false, 0, 0, 0 },
                    { 5, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "ml/min", false, 0, 0, 0 },
                    { 6, new DateTime(2024, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), 0, "mg/ml", true, 0, 0, 0 }
                });

            // Secondary indexes come after all tables and seed rows. Each foreign-key column gets
            // an explicitly named index. InnoDB requires an index on foreign-key columns and
            // creates one itself if none exists, so naming them here keeps the index names
            // predictable for later migrations. This index serves request lookups by session and
            // the cascade from Sessions.
            migrationBuilder.CreateIndex(
                name: "IX_ArtiQ01Requests_SessionId",
                table: "ArtiQ01Requests",
                column: "SessionId");

            // Speeds up finding a device's calibrations, and the check on device delete for any
            // calibration that still refers to the device.
            migrationBuilder.CreateIndex(
                name: "IX_Calibrations_DeviceId",
                table: "Calibrations",
                column: "DeviceId");

            // Supports finding a user's settings. It is not unique, so one user can have many
            // settings rows.
            migrationBuilder.CreateIndex(
                name: "IX_GlobalSettings_UserId",
                table: "GlobalSettings",
                column: "UserId");

            // This index name is 62 characters, within the 64-character limit, so unlike the
            // matching foreign key it is not shortened.
            migrationBuilder.CreateIndex(
                name: "IX_InteroperabilityConfigurations_InteroperabilityConnectionId",
                table: "InteroperabilityConfigurations",
                column: "InteroperabilityConnectionId");

            // Lets the database find a user's log rows, both for queries and for the delete check
            // on Users.
            migrationBuilder.CreateIndex(
                name: "IX_LogEntries_UserId",
                table: "LogEntries",
                column: "UserId");

            // Covers lookups by group, which the (PatientId, GroupId) key cannot serve because
            // GroupId is its second column. No index on PatientId is needed, because the key
            // already starts with it.
            migrationBuilder.CreateIndex(
                name: "IX_PatientGroup_GroupId",
                table: "PatientGroup",
                column: "GroupId");

            // Same reasoning as the group index: RiskFactorId is the second column of the
            // composite key, so it needs its own index.
            migrationBuilder.CreateIndex(
                name: "IX_PatientRiskFactor_RiskFactorId",
                table: "PatientRiskFactor",
                column: "RiskFactorId");

            // Same pattern for symptoms: SymptomId gets its own index, and lookups by PatientId
            // use the primary key.
            migrationBuilder.CreateIndex(
                name: "IX_PatientSymptom_SymptomId",
                table: "PatientSymptom",
                column: "SymptomId");

            // Not unique, so a session may have several second opinions. It also serves the
            // cascade when a session is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_SecondOpinions_SessionId",
                table: "SecondOpinions",
                column: "SessionId");

            // Indexes DoctorSignatureId for lookups only. No foreign key is declared on this
            // column, so the index puts no limit on which values can be stored.
            migrationBuilder.CreateIndex(
                name: "IX_Sessions_DoctorSignatureId",
                table: "Sessions",
                column: "DoctorSignatureId");

            // Supports the PatientDetails foreign key and lookups of sessions by their details
            // row.
            migrationBuilder.CreateIndex(
                name: "IX_Sessions_PatientDetailsId",
                table: "Sessions",
                column: "PatientDetailsId");

            // Used to list a patient's sessions and to check the delete restriction on Patients.
            migrationBuilder.CreateIndex(
                name: "IX_Sessions_PatientId",
                table: "Sessions",
                column: "PatientId");

            // Like the doctor signature index, this serves lookups only and checks no reference.
            migrationBuilder.CreateIndex(
                name: "IX_Sessions_TechnicianSignatureId",
                table: "Sessions",
                column: "TechnicianSignatureId");

            // Unique: at most one SpirometryDetails row per non-null SessionId. A second row for
            // session 7, for example, fails with a duplicate-key error, while any number of rows
            // with a null SessionId are accepted.
            migrationBuilder.CreateIndex(
                name: "IX_SpirometryDetails_SessionId",
                table: "SpirometryDetails",
                column: "SessionId",
                unique: true);

            // Backs the BcAgents foreign key on Trials and lookups of trials by agent.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_BcAgentId",
                table: "Trials",
                column: "BcAgentId");

            // Each unit column gets its own index because each foreign key is checked separately;
            // one index over both columns would serve only the column it starts with.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_ConcentrationMeasureUnitId",
                table: "Trials",
                column: "ConcentrationMeasureUnitId");

            // Finds a device's trials. Together with IX_Calibrations_DeviceId, it backs the delete
            // check on DeviceInfo.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_DeviceId",
                table: "Trials",
                column: "DeviceId");

            // Dosage-unit counterpart of the concentration index, used by its own foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_DosageMeasureUnitId",
                table: "Trials",
                column: "DosageMeasureUnitId");

            // Backs the PostSteps foreign key and the delete check on PostSteps.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_PostStepId",
                table: "Trials",
                column: "PostStepId");

            // Not unique, since a session holds many trials. It is also used when a session delete
            // is checked against its trials.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_SessionId",
                table: "Trials",
                column: "SessionId");

            // Backs the TrialOrigin foreign key and the delete check on TrialOrigin.
            migrationBuilder.CreateIndex(
                name: "IX_Trials_TrialOriginId",
                table: "Trials",
                column: "TrialOriginId");

            // Unique on a required column, so each trial has zero or one turbine row. Inserting a
            // second turbine for the same trial fails, so replacing one means updating or deleting
            // the existing row first.
            migrationBuilder.CreateIndex(
                name: "IX_TrialTurbines_TrialId",
                table: "TrialTurbines",
                column: "TrialId",
                unique: true);

            // Not unique, so the same patient can be on several worklists, or twice on one.
            migrationBuilder.CreateIndex(
                name: "IX_WorklistPatients_PatientId",
                table: "WorklistPatients",
                column: "PatientId");

            // Last step of Up: lists worklist entries by worklist. The index does not include
            // Order, so returning a worklist's entries in Order sequence needs a separate sort
            // after the lookup.
            migrationBuilder.CreateIndex(
                name: "IX_WorklistPatients_WorklistId",
                table: "WorklistPatients",
                column: "WorklistId");
        }
    }
}

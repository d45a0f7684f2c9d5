using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PelnoRia.DbContexts;

#nullable disable

namespace PelnoRia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PelnoRiaDbContext))]
    [Migration("20211129080728_InitialMigration")]
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DeviceInfo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TypeId = table.Column<int>(type: "INTEGER", nullable: false),
                    Protocol = table.Column<byte>(type: "INTEGER", nullable: false),
                    Family = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Pid = table.Column<ushort>(type: "INTEGER", nullable: false),
                    SerialNumber = table.Column<string>(type: "TEXT", nullable: true),
                    FirmwareVersion = table.Column<string>(type: "TEXT", nullable: true),
                    Endianness = table.Column<int>(type: "INTEGER", nullable: false),
                    CodProt = table.Column<int>(type: "INTEGER", nullable: false),
                    HwVersion = table.Column<byte>(type: "INTEGER", nullable: false),
                    GraphicVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    MacAddress = table.Column<string>(type: "TEXT", nullable: true),
                    HasBluetooth = table.Column<bool>(type: "INTEGER", nullable: false),
                    BluetoothAddress = table.Column<string>(type: "TEXT", nullable: true),
                    BluetoothModuleVersion = table.Column<string>(type: "TEXT", nullable: true),
                    LastCalibrationCheck = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastPinEntered = table.Column<string>(type: "TEXT", nullable: true),
                    AtsStandardSupported = table.Column<int>(type: "INTEGER", nullable: false),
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
                    table.PrimaryKey("PK_DeviceInfo", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Groups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Groups", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "InteroperabilityConnections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Provider = table.Column<int>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InteroperabilityConnections", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PatientDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RiskFactors = table.Column<string>(type: "TEXT", nullable: true),
                    Groups = table.Column<string>(type: "TEXT", nullable: true),
                    Symptoms = table.Column<string>(type: "TEXT", nullable: true),
                    Position = table.Column<int>(type: "INTEGER", nullable: false),
                    SmokingStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    CigarettesPerDay = table.Column<int>(type: "INTEGER", nullable: false),
                    SmokerYears = table.Column<int>(type: "INTEGER", nullable: false),
                    SmokerMonths = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketYears = table.Column<double>(type: "REAL", nullable: true),
                    Height = table.Column<double>(type: "REAL", nullable: false),
                    Weight = table.Column<double>(type: "REAL", nullable: false),
                    AdditionalNotes = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientDetails", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Patients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Code = table.Column<string>(type: "TEXT", nullable: true),
                    CodIdFromDevice = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    DateOfBirth = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Gender = table.Column<int>(type: "INTEGER", nullable: false),
                    Ethnicity = table.Column<int>(type: "INTEGER", nullable: false),
                    Height = table.Column<double>(type: "REAL", nullable: false),
                    Weight = table.Column<double>(type: "REAL", nullable: false),
                    BirthPlace = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    EmailAddress = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Company = table.Column<string>(type: "TEXT", nullable: true),
                    StudyID = table.Column<string>(type: "TEXT", nullable: true),
                    AdditionalNotes = table.Column<string>(type: "TEXT", nullable: true),
                    NextSessionScheduledAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    OriginType = table.Column<int>(type: "INTEGER", nullable: false),
                    IsFakePatient = table.Column<bool>(type: "INTEGER", nullable: false),
                    SmokingStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    SmokeType = table.Column<int>(type: "INTEGER", nullable: true),
                    SmokingBeginDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SmokingEndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CigarettesPerDay = table.Column<int>(type: "INTEGER", nullable: false),
                    SmokerYears = table.Column<int>(type: "INTEGER", nullable: false),
                    SmokerMonths = table.Column<int>(type: "INTEGER", nullable: false),
                    PacketYears = table.Column<double>(type: "REAL", nullable: true),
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
                    table.PrimaryKey("PK_Patients", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PostSteps",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StepNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PostSteps", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "RiskFactor",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RiskFactor", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Symptom",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Symptom", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "TrialOrigin",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ImportDateAndTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    OriginType = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrialOrigin", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserType = table.Column<int>(type: "INTEGER", nullable: false),
                    Username = table.Column<string>(type: "TEXT", nullable: true),
                    Password = table.Column<string>(type: "TEXT", nullable: true),
                    PasswordHint = table.Column<string>(type: "TEXT", nullable: true),
                    IsSuperUser = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    MustChangePassword = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Pid = table.Column<string>(type: "TEXT", nullable: true),
                    LastLoginDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PcName = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Calibrations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: true),
                    DateAndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Outcome = table.Column<int>(type: "INTEGER", nullable: false),
                    TurbineType = table.Column<int>(type: "INTEGER", nullable: false),
                    TempCelsius = table.Column<int>(type: "INTEGER", nullable: false),
                    Humidity = table.Column<int>(type: "INTEGER", nullable: false),
                    FormerDeviceExpirationError = table.Column<float>(type: "REAL", nullable: false),
                    FormerDeviceInspirationError = table.Column<float>(type: "REAL", nullable: false),
                    ExpirationError = table.Column<float>(type: "REAL", nullable: false),
                    InspirationError = table.Column<float>(type: "REAL", nullable: false),
                    SyringeVolume = table.Column<int>(type: "INTEGER", nullable: false),
                    SlowFvc_L = table.Column<double>(type: "REAL", nullable: false),
                    MediumFvc_L = table.Column<double>(type: "REAL", nullable: false),
                    FastFvc_L = table.Column<double>(type: "REAL", nullable: false),
                    SlowPef_Ls = table.Column<double>(type: "REAL", nullable: false),
                    MediumPef_Ls = table.Column<double>(type: "REAL", nullable: false),
                    FastPef_Ls = table.Column<double>(type: "REAL", nullable: false),
                    FastPif_Ls = table.Column<double>(type: "REAL", nullable: false),
                    SlowPif_Ls = table.Column<double>(type: "REAL", nullable: false),
                    MediumPif_Ls = table.Column<double>(type: "REAL", nullable: false),
                    SlowFivc_L = table.Column<double>(type: "REAL", nullable: false),
                    MediumFivc_L = table.Column<double>(type: "REAL", nullable: false),
                    FastFivc_L = table.Column<double>(type: "REAL", nullable: false),
                    Technician = table.Column<string>(type: "TEXT", nullable: true),
                    CalibrationMode = table.Column<int>(type: "INTEGER", nullable: false),
                    BarometricPressureMmhg = table.Column<double>(type: "REAL", nullable: false),
                    CurvePointsCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    AreAdditionalCalibrationInfoManaged = table.Column<bool>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Calibrations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Calibrations_DeviceInfo_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "DeviceInfo",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "InteroperabilityConfigurations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BridgeConfigurationId = table.Column<int>(type: "INTEGER", nullable: true),
                    InteroperabilityStandard = table.Column<byte>(type: "INTEGER", nullable: false),
                    OperationTypesString = table.Column<string>(type: "TEXT", nullable: true),
                    InteroperabilityConnectionId = table.Column<int>(type: "INTEGER", nullable: true),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 55, nullable: false),
                    EndpointUrl = table.Column<string>(type: "TEXT", nullable: true),
                    EndpointUsername = table.Column<string>(type: "TEXT", nullable: true),
                    EndpointPassword = table.Column<string>(type: "TEXT", nullable: true),
                    InteroperabilitySettings = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InteroperabilityConfigurations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InteroperabilityConfigurations_InteroperabilityConnections_InteroperabilityConnectionId",
                        column: x => x.InteroperabilityConnectionId,
                        principalTable: "InteroperabilityConnections",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PatientGroup",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupId = table.Column<int>(type: "INTEGER", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientGroup", x => new { x.PatientId, x.GroupId });
                    table.ForeignKey(
                        name: "FK_PatientGroup_Groups_GroupId",
                        column: x => x.GroupId,
                        principalTable: "Groups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PatientGroup_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PatientRiskFactor",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false),
                    RiskFactorId = table.Column<int>(type: "INTEGER", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientRiskFactor", x => new { x.PatientId, x.RiskFactorId });
                    table.ForeignKey(
                        name: "FK_PatientRiskFactor_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PatientRiskFactor_RiskFactor_RiskFactorId",
                        column: x => x.RiskFactorId,
                        principalTable: "RiskFactor",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Sessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PatientId = table.Column<int>(type: "INTEGER", nullable: true),
                    PatientDetailsId = table.Column<int>(type: "INTEGER", nullable: true),
                    DateAndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    SessionType = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Technician = table.Column<string>(type: "TEXT", nullable: true),
                    TechnicianComment = table.Column<string>(type: "TEXT", nullable: true),
                    Doctor = table.Column<string>(type: "TEXT", nullable: true),
                    MedicalReport = table.Column<string>(type: "TEXT", nullable: true),
                    TestConditions = table.Column<string>(type: "TEXT", nullable: true),
                    BarometricPressureMmhg = table.Column<double>(type: "REAL", nullable: false),
                    DoctorSignatureId = table.Column<int>(type: "INTEGER", nullable: true),
                    TechnicianSignatureId = table.Column<int>(type: "INTEGER", nullable: true),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 13, nullable: false),
                    ArtiQPreQcgJson = table.Column<string>(type: "TEXT", nullable: true),
                    ArtiQPostQcgJson = table.Column<string>(type: "TEXT", nullable: true),
                    ArtiQInterpretationReport = table.Column<string>(type: "TEXT", nullable: true),
                    PhysiopatologicalCondition = table.Column<int>(type: "INTEGER", nullable: true),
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
                    table.PrimaryKey("PK_Sessions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Sessions_PatientDetails_PatientDetailsId",
                        column: x => x.PatientDetailsId,
                        principalTable: "PatientDetails",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Sessions_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Sessions_Signatures_DoctorSignatureId",
                        column: x => x.DoctorSignatureId,
                        principalTable: "Signatures",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    table.ForeignKey(
                        name: "FK_Sessions_Signatures_TechnicianSignatureId",
                        column: x => x.TechnicianSignatureId,
                        principalTable: "Signatures",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            migrationBuilder.CreateTable(
                name: "PatientSymptom",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false),
                    SymptomId = table.Column<int>(type: "INTEGER", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientSymptom", x => new { x.PatientId, x.SymptomId });
                    table.ForeignKey(
                        name: "FK_PatientSymptom_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PatientSymptom_Symptom_SymptomId",
                        column: x => x.SymptomId,
                        principalTable: "Symptom",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "GlobalSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SettingKey = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 13, nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GlobalSettings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GlobalSettings_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "LogEntries",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Category = table.Column<int>(type: "INTEGER", nullable: false),
                    SubCategory = table.Column<int>(type: "INTEGER", nullable: false),
                    LogAction = table.Column<int>(type: "INTEGER", nullable: true),
                    Values = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LogEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LogEntries_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "SpirometryDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FvcPreRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    Fev1PreRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    VcPreRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    PefPreRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    FvcPostRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    Fev1PostRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    VcPostRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    PefPostRepeatability = table.Column<bool>(type: "INTEGER", nullable: true),
                    InterpretationPre = table.Column<int>(type: "INTEGER", nullable: false),
                    InterpretationPostBd = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionId = table.Column<int>(type: "INTEGER", nullable: true),
                    BestAndPredictedValuesCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    BestPostValuesCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    VariabilityFev1 = table.Column<double>(type: "REAL", nullable: false),
                    VariabilityFvc = table.Column<double>(type: "REAL", nullable: false),
                    VariabilityFev1Perc = table.Column<double>(type: "REAL", nullable: false),
                    VariabilityFvcPerc = table.Column<double>(type: "REAL", nullable: false),
                    QualityControlGradeVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    ATS2005QualityControlGradePRE = table.Column<int>(type: "INTEGER", nullable: false),
                    ATS2005QualityControlGradePOST = table.Column<int>(type: "INTEGER", nullable: false),
                    FvcQualityControlGrade = table.Column<int>(type: "INTEGER", nullable: false),
                    Fev1QualityControlGrade = table.Column<int>(type: "INTEGER", nullable: false),
                    FvcQualityControlGradePOST = table.Column<int>(type: "INTEGER", nullable: false),
                    Fev1QualityControlGradePOST = table.Column<int>(type: "INTEGER", nullable: false),
                    PrimaryPredictedProvider = table.Column<int>(type: "INTEGER", nullable: false),
                    SecondaryPredictedProvider = table.Column<int>(type: "INTEGER", nullable: true),
                    DevicePredictedProvider = table.Column<int>(type: "INTEGER", nullable: true),
                    BronchoDilatationAnalysis = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionLocationType = table.Column<int>(type: "INTEGER", nullable: false),
                    PhysiopatologicalCondition = table.Column<int>(type: "INTEGER", nullable: false),
                    CalibrationTemperature = table.Column<int>(type: "INTEGER", nullable: false),
                    CalibrationPressure = table.Column<int>(type: "INTEGER", nullable: false),
                    CalibrationHumidity = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpirometryDetails", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SpirometryDetails_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Trials",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SessionId = table.Column<int>(type: "INTEGER", nullable: true),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: true),
                    TrialOriginId = table.Column<int>(type: "INTEGER", nullable: true),
                    DateAndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    TrialType = table.Column<int>(type: "INTEGER", nullable: false),
                    TrialSubType = table.Column<int>(type: "INTEGER", nullable: false),
                    TempCelsius = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    CurvePointsCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    ParametersCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 13, nullable: false),
                    TimeStep_sec = table.Column<byte>(type: "INTEGER", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    AnalysisTime = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    TotalPoints = table.Column<int>(type: "INTEGER", nullable: true),
                    Analysis_Points = table.Column<int>(type: "INTEGER", nullable: true),
                    Distance = table.Column<int>(type: "INTEGER", nullable: true),
                    DyspneaStart = table.Column<int>(type: "INTEGER", nullable: true),
                    DyspneaEnd = table.Column<int>(type: "INTEGER", nullable: true),
                    FatigueStart = table.Column<int>(type: "INTEGER", nullable: true),
                    FatigueEnd = table.Column<int>(type: "INTEGER", nullable: true),
                    BloodPress_MIN_ini = table.Column<int>(type: "INTEGER", nullable: true),
                    BloodPress_MIN_end = table.Column<int>(type: "INTEGER", nullable: true),
                    BloodPress_MAX_ini = table.Column<int>(type: "INTEGER", nullable: true),
                    BloodPress_MAX_end = table.Column<int>(type: "INTEGER", nullable: true),
                    EstimatedDistance = table.Column<int>(type: "INTEGER", nullable: true),
                    Oxygen = table.Column<int>(type: "INTEGER", nullable: true),
                    PostStepId = table.Column<int>(type: "INTEGER", nullable: true),
                    QualityMessageCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    QualityInstructionCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    PrePostTrial = table.Column<int>(type: "INTEGER", nullable: true),
                    TypeOfPost = table.Column<int>(type: "INTEGER", nullable: true),
                    IsAcceptable = table.Column<bool>(type: "INTEGER", nullable: true),
                    BestOrder = table.Column<int>(type: "INTEGER", nullable: true),
                    Disabled = table.Column<bool>(type: "INTEGER", nullable: true, defaultValue: false),
                    QualityIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    LastCalibrationCheck = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TrialAcceptability = table.Column<int>(type: "INTEGER", nullable: true),
                    FvcAcceptability = table.Column<int>(type: "INTEGER", nullable: true),
                    Fev1Acceptability = table.Column<int>(type: "INTEGER", nullable: true),
                    Fev075Acceptability = table.Column<int>(type: "INTEGER", nullable: true),
                    BcAgentId = table.Column<int>(type: "INTEGER", nullable: true),
                    BcAgentDosage = table.Column<float>(type: "REAL", nullable: true),
                    BcAgentConcentration = table.Column<float>(type: "REAL", nullable: true),
                    DosageMeasureUnitId = table.Column<int>(type: "INTEGER", nullable: true),
                    ConcentrationMeasureUnitId = table.Column<int>(type: "INTEGER", nullable: true),
                    HrCurvePointsCompressed = table.Column<byte[]>(type: "BLOB", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastEditorId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    RemoverId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Trials", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Trials_BcAgents_BcAgentId",
                        column: x => x.BcAgentId,
                        principalTable: "BcAgents",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Trials_DeviceInfo_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "DeviceInfo",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Trials_MeasureUnits_ConcentrationMeasureUnitId",
                        column: x => x.ConcentrationMeasureUnitId,
                        principalTable: "MeasureUnits",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Trials_MeasureUnits_DosageMeasureUnitId",
                        column: x => x.DosageMeasureUnitId,
                        principalTable: "MeasureUnits",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Trials_PostSteps_PostStepId",
                        column: x => x.PostStepId,
                        principalTable: "PostSteps",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Trials_Sessions_SessionId",
                        column: x => x.SessionId,
                        principalTable: "Sessions",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Trials_TrialOrigin_TrialOriginId",
                        column: x => x.TrialOriginId,
                        principalTable: "TrialOrigin",
                        principalColumn: "Id");
                });

            migrationBuilder.InsertData(
                table: "InteroperabilityConnections",
                columns: new[] { "Id", "CreationDate", "CreatorId", "LastEditorId", "Name", "Provider", "RemoverId" },
                columnTypes: new[] { "INTEGER", "TEXT", "INTEGER", "INTEGER", "TEXT", "INTEGER", "INTEGER" },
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

            migrationBuilder.CreateIndex(
                name: "IX_Calibrations_DeviceId",
                table: "Calibrations",
                column: "DeviceId");

            migrationBuilder.CreateIndex(
                name: "IX_GlobalSettings_UserId",
                table: "GlobalSettings",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_InteroperabilityConfigurations_InteroperabilityConnectionId",
                table: "InteroperabilityConfigurations",
                column: "InteroperabilityConnectionId");

            migrationBuilder.CreateIndex(
                name: "IX_LogEntries_UserId",
                table: "LogEntries",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_PatientGroup_GroupId",
                table: "PatientGroup",
                column: "GroupId");

            migrationBuilder.CreateIndex(
                name: "IX_PatientRiskFactor_RiskFactorId",
                table: "PatientRiskFactor",
                column: "RiskFactorId");

            migrationBuilder.CreateIndex(
                name: "IX_PatientSymptom_SymptomId",
                table: "PatientSymptom",
                column: "SymptomId");

            migrationBuilder.CreateIndex(
                name: "IX_Sessions_DoctorSignatureId",
                table: "Sessions",
                column: "DoctorSignatureId");

            migrationBuilder.CreateIndex(
                name: "IX_Sessions_PatientDetailsId",
                table: "Sessions",
                column: "PatientDetailsId");

            migrationBuilder.CreateIndex(
                name: "IX_Sessions_PatientId",
                table: "Sessions",
                column: "PatientId");

            migrationBuilder.CreateIndex(
                name: "IX_Sessions_TechnicianSignatureId",
                table: "Sessions",
                column: "TechnicianSignatureId");

            migrationBuilder.CreateIndex(
                name: "IX_SpirometryDetails_SessionId",
                table: "SpirometryDetails",
                column: "SessionId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Trials_BcAgentId",
                table: "Trials",
                column: "BcAgentId");

            migrationBuilder.CreateIndex(
                name: "IX_Trials_ConcentrationMeasureUnitId",
                table: "Trials",
                column: "ConcentrationMeasureUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_Trials_DeviceId",
                table: "Trials",
                column: "DeviceId");

            migrationBuilder.CreateIndex(
                name: "IX_Trials_DosageMeasureUnitId",
                table: "Trials",
                column: "DosageMeasureUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_Trials_PostStepId",
                table: "Trials",
                column: "PostStepId");

            migrationBuilder.CreateIndex(
                name: "IX_Trials_SessionId",
                table: "Trials",
                column: "SessionId");

            migrationBuilder.CreateIndex(
                name: "IX_Trials_TrialOriginId",
                table: "Trials",
                column: "TrialOriginId");
        }
    }
}

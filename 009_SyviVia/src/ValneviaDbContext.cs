/*
 * Entity Framework Core context for the application's SQLite database, with one DbSet per stored
 * entity type and a model built from one configuration class per type. When DatabasePath is set,
 * through the constructor or afterwards before first use, OnConfiguring connects to that file;
 * otherwise the provider must come from injected options. GetSqliteConnectionString opens the file
 * through a URI built by ToKeyedUri, which carries the key that GetEncryptedPwd assembles.
 * Lazy-loading proxies are switched on in every case.
 */
#region Using Directives

using SyviVia.AdditionalModels;
using SyviVia.Configuration;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Group = BradeRio.Group;

#endregion

namespace SyviVia
{
    public class ValneviaDbContext : DbContext
    {
        /// <summary>
        /// Default file used when GetSqliteConnectionString receives no usable path.
        /// </summary>
        public const string DbFileNameAndPath = @"C:\\VALNEVIA\\ValneviaSpiro\\2x\\mirspiro2x.mirdb";
        /// <summary>
        /// Read by OnConfiguring, which runs when the context is first used, so a value set after
        /// that point does not change the connection.
        /// </summary>
        public string DatabasePath { get; set; }
        #region Constructors

        /// <summary>
        /// Leaves DatabasePath null, so OnConfiguring sets no provider.
        /// </summary>
        public ValneviaDbContext()
        {
        }

        public ValneviaDbContext(string databasePath) : base()
        {
            this.DatabasePath = databasePath;
        }

        /// <summary>
        /// OnConfiguring still runs with these options and adds SQLite only if DatabasePath is also
        /// set.
        /// </summary>
        public ValneviaDbContext(DbContextOptions<ValneviaDbContext> options)
            : base(options)
        {
        }

        #endregion
        #region DbSets

        /// <summary>
        /// DbContext assigns each DbSet property when it is constructed; null! only quiets nullable
        /// warnings.
        /// </summary>
        public virtual DbSet<Patient> Patients { get; set; } = null!;
        public virtual DbSet<PatientGroup> PatientGroup { get; set; } = null!;
        public virtual DbSet<PatientRiskFactor> PatientRiskFactor { get; set; } = null!;
        public virtual DbSet<PatientSymptom> PatientSymptom { get; set; } = null!;
        public virtual DbSet<Group> Groups { get; set; } = null!;
        public virtual DbSet<RiskFactor> RiskFactor { get; set; } = null!;
        public virtual DbSet<Symptom> Symptom { get; set; } = null!;
        public virtual DbSet<Session> Sessions { get; set; } = null!;
        public virtual DbSet<SessionSpiro> SessionsSpiro { get; set; } = null!;
        public virtual DbSet<SessionOxi> SessionsOxi { get; set; } = null!;
        public virtual DbSet<Signature> Signatures { get; set; } = null!;
        public virtual DbSet<PatientDetails> PatientDetails { get; set; } = null!;
        public virtual DbSet<SpirometryDetails> SpirometryDetails { get; set; } = null!;
        public virtual DbSet<PostStep> PostSteps { get; set; } = null!;

        #region Multiple maneuvers

        public virtual DbSet<Trial> Trials { get; set; } = null!;
        public virtual DbSet<TrialSpiro> TrialsSpiro { get; set; } = null!;
        public virtual DbSet<TrialOxi> TrialsOxi { get; set; } = null!;

        #endregion

        #region Single maneuvers

        public virtual DbSet<BcAgent> BcAgents { get; set; } = null!;
        public virtual DbSet<MeasureUnit> MeasureUnits { get; set; } = null!;

        #endregion

        #region User and Settings

        public virtual DbSet<User> Users { get; set; } = null!;
        public virtual DbSet<GlobalSetting> GlobalSettings { get; set; } = null!;
        public virtual DbSet<UserSetting> UserSettings { get; set; } = null!;
        public virtual DbSet<LogEntry> LogEntries { get; set; } = null!;


        #endregion

        #region Interoperability

        public virtual DbSet<InteroperabilityConnection> InteroperabilityConnections { get; set; } = null!;
        public virtual DbSet<InteroperabilityConfiguration> InteroperabilityConfigurations { get; set; } = null!;
        public virtual DbSet<ValneviaSupportedProviderInteroperabilityConfiguration> SupportedProvidersInteroperabilityConfigurations { get; set; } = null!;

        #endregion
        public virtual DbSet<Calibration> Calibrations { get; set; } = null!;
        public virtual DbSet<CalibrationTurbine> CalibrationTurbines { get; set; } = null!;
        public virtual DbSet<Worklist> Worklists { get; set; } = null!;
        public virtual DbSet<Notification> Notifications { get; set; } = null!;
        public virtual DbSet<SecondOpinion> SecondOpinions { get; set; } = null!;
        public virtual DbSet<ArtiQ01Request> ArtiQ01Requests { get; set; } = null!;
        public virtual DbSet<TrialTurbine> TrialTurbines { get; set; } = null!;
        public virtual DbSet<OmnidocSession> OmnidocSessions { get; set; } = null!;

        #endregion
        #region Configurations

        /// <summary>
        /// DeviceInfo has no DbSet here and enters the model only through its configuration, which
        /// is what lets SanitizerUnitOfWork call Set&lt;DeviceInfo&gt;().
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new PatientConfiguration());
            modelBuilder.ApplyConfiguration(new RiskFactorConfiguration());
            modelBuilder.ApplyConfiguration(new SymptomConfiguration());

            modelBuilder.ApplyConfiguration(new SessionConfiguration());
            modelBuilder.ApplyConfiguration(new SessionSpiroConfiguration());
            modelBuilder.ApplyConfiguration(new SessionOxiConfiguration());

            modelBuilder.ApplyConfiguration(new SignatureConfiguration());
            modelBuilder.ApplyConfiguration(new PatientDetailsConfiguration());
            modelBuilder.ApplyConfiguration(new SpirometryDetailsConfiguration());
            modelBuilder.ApplyConfiguration(new DeviceInfoConfiguration());
            modelBuilder.ApplyConfiguration(new PostStepConfiguration());

            #region multiple maneuvers
            modelBuilder.ApplyConfiguration(new TrialConfiguration());
            modelBuilder.ApplyConfiguration(new TrialSpiroConfiguration());
            modelBuilder.ApplyConfiguration(new TrialOxiConfiguration());

            #endregion

            #region single maneuvers
            modelBuilder.ApplyConfiguration(new BcAgentConfiguration());
            modelBuilder.ApplyConfiguration(new MeasureUnitConfiguration());
            #endregion

            #region User / Settings

            modelBuilder.ApplyConfiguration(new UserConfiguration());
            modelBuilder.ApplyConfiguration(new UserSettingConfiguration());
            modelBuilder.ApplyConfiguration(new GlobalSettingConfiguration());

            #endregion

            modelBuilder.ApplyConfiguration(new PatientGroupConfiguration());
            modelBuilder.ApplyConfiguration(new PatientRiskFactorConfiguration());
            modelBuilder.ApplyConfiguration(new PatientSymptomConfiguration());
            modelBuilder.ApplyConfiguration(new GroupConfiguration());

            #region Interoperability
            modelBuilder.ApplyConfiguration(new InteroperabilityConnectionConfiguration());
            modelBuilder.ApplyConfiguration(new InteroperabilityConfigurationConfiguration());
            modelBuilder.ApplyConfiguration(new SupportedProviderInteroperabilityConfigurationConfiguration());

            #endregion

            modelBuilder.ApplyConfiguration(new CalibrationConfiguration());
            modelBuilder.ApplyConfiguration(new CalibrationTurbineConfiguration());
            modelBuilder.ApplyConfiguration(new NotificationConfiguration());

            modelBuilder.ApplyConfiguration(new SecondOpinionConfiguration());
            modelBuilder.ApplyConfiguration(new ArtiQ01RequestConfiguration());

            modelBuilder.ApplyConfiguration(new TrialTurbineConfiguration());

            modelBuilder.ApplyConfiguration(new OxiPhasesConfiguration());

        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
            // Navigation properties load on first access instead of needing Include; this requires
            // virtual navigations.
            optionsBuilder.UseLazyLoadingProxies(true);
            // A blank path leaves the provider to the injected options.
            if (!string.IsNullOrWhiteSpace(DatabasePath))
            {
                optionsBuilder.UseSqlite(GetSqliteConnectionString(DatabasePath));
            }
        }

        /// <summary>
        /// True when the database records more applied migrations than this build defines; for
        /// example, 14 applied against 12 known gives true, and equal or fewer gives false. Only
        /// counts are compared, not migration names.
        /// </summary>
        public bool IsAtFutureMigration()
        {
            var numberOfMigrations = this.Database.GetMigrations().Count();
            var numberOfAppliedMigrations = this.Database.GetAppliedMigrations().Count();
            return numberOfAppliedMigrations > numberOfMigrations;
        }

        #endregion

        /// <summary>
        /// A null, empty or whitespace argument falls back to DbFileNameAndPath. ReadWriteCreate
        /// creates the file if it does not exist.
        /// </summary>
        public static string GetSqliteConnectionString(string? alternativePath = null)
        {
            // The file is encrypted by SQLite3 Multiple Ciphers, which needs the key before the first
            // statement runs: the key goes in the file URI (a Password keyword is applied too late).
            SqliteConnectionStringBuilder builder = new()
            {
                DataSource = ToKeyedUri(string.IsNullOrWhiteSpace(alternativePath) ? DbFileNameAndPath : alternativePath, GetEncryptedPwd()),
                Mode = SqliteOpenMode.ReadWriteCreate
            };
            return builder.ToString();
        }

        /// <summary>
        /// Turns a path into an absolute file URI with the key as query, escaping each segment but
        /// keeping colons. Example: C:\data\my db.db gives file:/C:/data/my%20db.db?key= followed
        /// by the escaped key.
        /// </summary>
        static string ToKeyedUri(string path, string key)
        {
            // A data source already in this form (an open connection's DataSource) gives its file back.
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                // Drops the scheme and any query, then unescapes: file:/C:/data/x.db?key=k leaves
                // /C:/data/x.db. The next line strips the slash before a drive letter to give
                // C:/data/x.db, so a URI passed back yields the same URI.
                path = Uri.UnescapeDataString(path.Substring(5).Split('?')[0]);
                path = path.Length > 2 && path[0] == '/' && path[2] == ':' ? path.Substring(1) : path;
            }
            // EscapeDataString encodes ':' as %3A, which is turned back so a drive letter stays as
            // written.
            var segments = Path.GetFullPath(path).Replace('\\', '/').Split('/').Select(s => Uri.EscapeDataString(s).Replace("%3A", ":"));
            string uriPath = string.Join("/", segments);
            // A Unix path already starts with '/', while a Windows one gets one added, so both
            // become file:/...
            return "file:" + (uriPath.StartsWith('/') ? "" : "/") + uriPath + "?key=" + Uri.EscapeDataString(key);
        }

        /// <summary>
        /// Builds the key by appending each array value as a char, in order.
        /// </summary>
        static string GetEncryptedPwd()
        {
            var coded = new int[] { 80, 76, 65, 67, 69, 72, 79, 76, 68, 69, 82 };
            var pwd = string.Empty;
            Array.ForEach(coded, value => pwd += (char)value);
            return pwd;
        }
    }
}

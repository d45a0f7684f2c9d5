using Microsoft.EntityFrameworkCore;
using PelnoRia.Models;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Configuration;

namespace PelnoRia.DbContexts
{
    /// <summary>
    /// Read at start, before the main database is chosen: the start-up settings, and the global settings
    /// of the local database file. Its migrations (own history table) create only StartupSettings;
    /// GlobalSettings belongs to the main migrations.
    /// </summary>
    public class StartupDbContext : DbContext
    {
        public const string MigrationsHistoryTable = "__StartupMigrationsHistory";

        public string DatabasePath { get; set; }

        public StartupDbContext()
        {
        }

        public StartupDbContext(string databasePath)
        {
            DatabasePath = databasePath;
        }

        public virtual DbSet<StartupSetting> StartupSettings { get; set; } = null!;
        public virtual DbSet<GlobalSetting> GlobalSettings { get; set; } = null!;

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(ValneviaDbContext.GetSqliteConnectionString(DatabasePath),
                sqlite => sqlite.MigrationsHistoryTable(MigrationsHistoryTable));
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new GlobalSettingConfiguration());
            modelBuilder.Entity<GlobalSetting>().ToTable("GlobalSettings", t => t.ExcludeFromMigrations());
            // the table the main context shares with UserSetting: its rows of that type are left out
            modelBuilder.Entity<GlobalSetting>().HasDiscriminator<string>("Discriminator").HasValue(nameof(GlobalSetting)).IsComplete(false);
        }
    }
}

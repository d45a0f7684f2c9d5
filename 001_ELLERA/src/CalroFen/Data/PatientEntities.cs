/*
 * Two Entity Framework Core contexts over separate SQL Server databases. PatientEntities covers
 * the patient, observation, parameter, tobacco, document-store, correspondence and page tables,
 * while DocumentsEntities covers only the DOCUMENT content table. Each one looks up its connection
 * string by name from the application configuration every time a context instance is configured.
 */
namespace CalroFen.Data
{
    using System.Configuration;
    using Microsoft.EntityFrameworkCore;

    /// <summary>The CalroFen patient database, on the connection string "PatientEntities" of the host's configuration.</summary>
    public class PatientEntities : DbContext
    {
        public DbSet<PATIENT> PATIENTS { get; set; }
        public DbSet<OBSERVATION> OBSERVATIONS { get; set; }
        public DbSet<PARAMETER> PARAMETERS { get; set; }
        public DbSet<TOBACCO> TOBACCO { get; set; }
        public DbSet<DOCUMENTSTORE> DOCUMENTSTOREs { get; set; }
        public DbSet<CORRESPONDENCEIN> CORRESPONDENCEINs { get; set; }
        public DbSet<DOCUMENTPAGE> DOCUMENTPAGES { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The null-conditional operator passes null to UseSqlServer when the configuration has
            // no "PatientEntities" entry, instead of throwing a NullReferenceException at this
            // line.
            optionsBuilder.UseSqlServer(ConfigurationManager.ConnectionStrings["PatientEntities"]?.ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Every PATIENTS query loads TITLE by join without an explicit Include;
            // IgnoreAutoIncludes on a query turns this off.
            modelBuilder.Entity<PATIENT>().Navigation(p => p.TITLE).AutoInclude();
        }
    }

    /// <summary>The CalroFen documents database, on the connection string "DocumentsEntities" of the host's configuration.</summary>
    public class DocumentsEntities : DbContext
    {
        public DbSet<DOCUMENT> DOCUMENTS { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // A missing "DocumentsEntities" entry likewise yields null here.
            optionsBuilder.UseSqlServer(ConfigurationManager.ConnectionStrings["DocumentsEntities"]?.ConnectionString);
        }
    }
}

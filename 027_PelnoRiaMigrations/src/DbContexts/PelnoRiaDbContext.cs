using Microsoft.EntityFrameworkCore;
using SyviVia;

namespace PelnoRia.DbContexts
{
    /// <summary>
    /// The local (SQLite) database of the single-PC version; its migrations are in this assembly.
    /// </summary>
    public class PelnoRiaDbContext : ValneviaDbContext
    {
        public PelnoRiaDbContext() { }
        public PelnoRiaDbContext(string databasePath) : base(databasePath) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlite(GetSqliteConnectionString());
            }
        }
    }
}

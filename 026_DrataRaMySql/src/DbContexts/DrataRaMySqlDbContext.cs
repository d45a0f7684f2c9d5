/*
 * Wraps ValneviaDbContext, passing options and configuration through unchanged, and closes the
 * underlying database connection when disposed.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;

namespace DrataRaMySql.DbContexts
{
    public class DrataRaMySqlDbContext : ValneviaDbContext
    {
        public DrataRaMySqlDbContext() { }
        public DrataRaMySqlDbContext(DbContextOptions<ValneviaDbContext> options) : base(options) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
        }

        public new void Dispose()
        {
            // The connection is fetched before disposal because a disposed context no longer
            // allows access to Database.
            var connection = Database.GetDbConnection();
            base.Dispose();
            connection.Close();
        }
    }
}

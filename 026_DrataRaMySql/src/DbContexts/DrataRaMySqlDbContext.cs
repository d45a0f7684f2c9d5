using Microsoft.EntityFrameworkCore;
using SyviVia;

namespace DrataRaMySql.DbContexts
{
    public class DrataRaMySqlDbContext : ValneviaDbContext
    {
        public DrataRaMySqlDbContext() { }
        public DrataRaMySqlDbContext(DbContextOptions<ValneviaDbContext> optionsBuilder) : base(optionsBuilder) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
        }

        public new void Dispose()
        {
            var connection = Database.GetDbConnection();
            base.Dispose();
            connection.Close();
        }
    }
}

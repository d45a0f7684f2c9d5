using Microsoft.EntityFrameworkCore;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using SyviVia;

namespace DrataRaMySql.DbContexts
{
    public class DrataRaMySqlDbContext : MirDbContext
    {
        public DrataRaMySqlDbContext() { }
        public DrataRaMySqlDbContext(DbContextOptions<MirDbContext> optionsBuilder) : base(optionsBuilder) { }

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

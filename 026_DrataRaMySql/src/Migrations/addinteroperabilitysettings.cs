#nullable disable

using DrataRaMySql.DbContexts;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DrataRaMySqlDbContext))]
    [Migration("20250102000000_addinteroperabilitysettings")]
    public partial class addinteroperabilitysettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}

#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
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

using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace DrataRaMySql.Migrations
{
    /// <inheritdoc />
    public partial class Init : Migration
    {
    }
}

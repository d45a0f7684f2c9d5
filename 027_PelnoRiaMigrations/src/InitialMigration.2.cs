using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using PelnoRia.DbContexts;

namespace PelnoRia.Migrations
{
    [DbContext(typeof(PelnoRiaDbContext))]
    [Migration("20211129080728_InitialMigration")]
    public partial class InitialMigration : Migration
    {
    }
}

/*
 * Entity Framework Core migration for LocalDBContext that adds a required text column, version, to
 * files_versions and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Renroza.Migrations
{
    [DbContext(typeof(LocalDBContext))]
    [Migration("20260614104838_Notepan20")]
    public partial class Notepan20 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive the default value, which lets the non-nullable column be added
            // to a populated table.
            migrationBuilder.AddColumn<string>(
                name: "version",
                table: "files_versions",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored version value.
            migrationBuilder.DropColumn(
                name: "version",
                table: "files_versions");
        }
    }
}

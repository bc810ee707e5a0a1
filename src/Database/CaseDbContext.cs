/*
 * Opens the workflow SQLite database through Entity Framework and exposes the template and
 * template-content tables. The connection string is built once per process, and each context
 * instance creates and owns its own connection.
 */
using System.Data.Entity;
using System.Data.SQLite;
using WorkflowBuilder.Gui.Database.Entities;

namespace WorkflowBuilder.Gui.Database
{
    public class CaseDbContext : DbContext
    {
        private static readonly string _connectionString;

        static CaseDbContext()
        {
            // ForeignKeys is set because SQLite leaves foreign key enforcement off on every new
            // connection unless it is asked for.
            SQLiteConnectionStringBuilder sqliteBuilder =
                new SQLiteConnectionStringBuilder
                {
                    DataSource = @"C:\ProgramData\Example Vendor\e-Net\Workflow\Workflow.sqlite",
                    ForeignKeys = true
                };

            _connectionString = sqliteBuilder.ConnectionString;
        }

        /// <summary>
        /// Passing true lets the context own the connection, so disposing the context in a using
        /// block also closes it.
        /// </summary>
        public CaseDbContext() : base(new SQLiteConnection
        {
            ConnectionString = _connectionString
        }, true)
        {
        }

        public DbSet<TemplateContent> TemplateContents { get; set; }
        public DbSet<Template> Templates { get; set; }
    }
}

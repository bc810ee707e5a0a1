/*
 * Tests CaseDbContext's template storage against a real SQLite file. The constructor deletes the
 * database file named in the context's connection string and rebuilds its schema from
 * Workflow.sql. xUnit builds a new instance for each test, so every test starts empty. Write does
 * an upsert: it looks up the row by Guid and Revision, copies its keys onto the new object graph,
 * then saves through AddOrUpdate.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using WorkflowBuilder.Gui.Database;
using WorkflowBuilder.Gui.Database.Entities;
using Xunit;

namespace WorkflowBuilder.Gui.Tests
{
    /// <summary>
    /// Runs MainWindow's write and delete sequences through CaseDbContext on a fresh database
    /// built from Workflow.sql at the path CaseDbContext names.
    /// </summary>
    public class CaseDbContextTests
    {
        /// <summary>
        /// Every test uses this one Guid and Revision pair, so a second Write finds the first row
        /// and overwrites it instead of inserting another.
        /// </summary>
        private const string TemplateGuid = "{00000000-0000-0000-0000-000000000000}";
        private const int TemplateRevision = 1;

        public CaseDbContextTests()
        {
            using (var context = new CaseDbContext())
            using (var connection = new SQLiteConnection(context.Database.Connection.ConnectionString))
            {
                // Deleting the file before Open makes SQLite create a new empty file, so the
                // script never meets leftover tables; File.Delete does nothing if the file is
                // absent.
                File.Delete(new SQLiteConnectionStringBuilder(connection.ConnectionString).DataSource);
                connection.Open();
                using (var command = new SQLiteCommand(File.ReadAllText("Workflow.sql"), connection))
                {
                    // ExecuteNonQuery runs the whole script text as one command, including several
                    // statements.
                    command.ExecuteNonQuery();
                }
            }
        }

        private static Template NewTemplate(string name, string json)
        {
            return new Template
            {
                Guid = TemplateGuid,
                Revision = TemplateRevision,
                Name = name,
                Type = "Case",
                OrganizationId = 7,
                SchemaVersion = 2,
                Content = new TemplateContent { Json = json }
            };
        }

        /// <summary>
        /// MainWindow.GetTemplate's query.
        /// </summary>
        private static Template GetTemplate(CaseDbContext context)
        {
            // AsNoTracking keeps the found entity out of the change tracker, so Write can attach a
            // different instance with the same key without a tracking conflict.
            return context.Templates
                .AsNoTracking()
                .Include(t => t.Content)
                .FirstOrDefault(t => t.Guid == TemplateGuid && t.Revision == TemplateRevision);
        }

        private static void Write(Template template)
        {
            using (var context = new CaseDbContext())
            {
                var existingTemplate = GetTemplate(context);
                if (existingTemplate != null)
                {
                    // Copying the stored keys makes AddOrUpdate match the existing row. For
                    // example, if the stored Id is 1, the new template also gets Id 1 and is
                    // updated in place.
                    template.Id = existingTemplate.Id;
                    template.ContentId = existingTemplate.ContentId;
                    template.Content.Id = existingTemplate.Content.Id;
                    // Marking the content Modified makes it update its existing row instead of
                    // being added as a second content row, which the overwrite test would catch.
                    context.Entry(template.Content).State = EntityState.Modified;
                }

                context.Templates.AddOrUpdate(template);
                context.SaveChanges();
            }
        }

        [Fact]
        public void Write_NewTemplate_ReadsBackWithItsContent()
        {
            Write(NewTemplate("PREVIEW: first", "{\"caseTemplate\":{}}"));

            using (var context = new CaseDbContext())
            {
                var stored = GetTemplate(context);
                Assert.Equal("PREVIEW: first", stored.Name);
                // NewTemplate never sets Enabled, so true here must come from a default outside
                // this test.
                Assert.True(stored.Enabled);
                Assert.Equal("{\"caseTemplate\":{}}", stored.Content.Json);
            }
        }

        [Fact]
        public void Write_ExistingTemplate_OverwritesTheSameRows()
        {
            Write(NewTemplate("PREVIEW: first", "{\"v\":1}"));
            Write(NewTemplate("PREVIEW: second", "{\"v\":2}"));

            using (var context = new CaseDbContext())
            {
                // Two writes with the same key must leave exactly one template and one content
                // row.
                Assert.Equal(1, context.Templates.Count());
                Assert.Equal(1, context.TemplateContents.Count());
                var stored = GetTemplate(context);
                Assert.Equal("PREVIEW: second", stored.Name);
                Assert.Equal("{\"v\":2}", stored.Content.Json);
            }
        }

        [Fact]
        public void Delete_Content_RemovesTheTemplateToo()
        {
            Write(NewTemplate("PREVIEW: first", "{}"));

            using (var context = new CaseDbContext())
            {
                var template = GetTemplate(context);
                var templateContent = context.TemplateContents.FirstOrDefault(t => t.Id == template.ContentId);
                // Only the content row is removed; the checks below expect the template row to
                // vanish with it.
                context.TemplateContents.Remove(templateContent);
                context.SaveChanges();
            }

            using (var context = new CaseDbContext())
            {
                Assert.Null(GetTemplate(context));
                Assert.Equal(0, context.Templates.Count());
            }
        }
    }
}

/*
 * Drives a window that writes one JSON case template file into the workflow database under a fixed
 * Guid and revision, deletes that template's stored content, and copies the Guid to the clipboard.
 * The chosen file path is kept in user settings: it is restored on load and saved on close. Each
 * write or delete opens its own CaseDbContext, looks the template up by Guid and revision, and
 * saves before disposing. Those button handlers wrap the work in a try/catch, so any failure from
 * file reading, JSON parsing or saving ends in an error box and a log entry.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using WorkflowBuilder.Gui.Database;
using WorkflowBuilder.Gui.Database.Entities;

namespace WorkflowBuilder.Gui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "LocalizableElement")]
    [SuppressMessage("Potential Code Quality Issues", "RECS0165:Asynchronous methods should return a Task instead of void", Justification = "<Pending>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class MainWindow
    {
        /// <summary>
        /// Every write, delete and lookup uses this one Guid and revision, so the tool always
        /// targets the same single template row.
        /// </summary>
        private const string TemplateGuid = "{00000000-0000-0000-0000-000000000000}";
        private const int TemplateRevision = 1;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public MainWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += OnLoaded;
            Closing += OnClosing;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Upgrade copies user settings from a previous application version. The flag is then
            // cleared and saved so the copy happens only once.
            if (Properties.Settings.Default.UpgradeRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpgradeRequired = false;
                Properties.Settings.Default.Save();
            }

            _templatePathTextBox.Text = Properties.Settings.Default.TemplatePath;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // The text is saved even when it is empty or was never used, so whatever is in the box
            // reappears on the next start.
            Properties.Settings.Default.TemplatePath = _templatePathTextBox.Text;
            Properties.Settings.Default.Save();
        }

        private void _templatePathBrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            BrowseForFile(_templatePathTextBox);
        }

        private void BrowseForFile(TextBox pathTextBox)
        {
            OpenFileDialog opd = new OpenFileDialog
            {
                DefaultExt = ".json",
                Filter = "JSON Files (.json)|*.json"
            };

            // ShowDialog returns a nullable bool, and only an explicit true replaces the path, so
            // cancelling leaves the text unchanged.
            if (opd.ShowDialog(this) == true)
            {
                pathTextBox.Text = opd.FileName;
            }
        }

        private void _writeToDbButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WriteTemplateToDatabase(_templatePathTextBox.Text);
            }
            catch (Exception ex)
            {
                // The message names the fixed Guid and revision, not the file. The cause of the
                // failure is only in the log.
                MessageBox.Show($"Error saving template {TemplateGuid} (Rev {TemplateRevision}) to database.  See logs for details!", "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Error);
                _logger.Error(ex, "Error saving template to database!");
            }
        }

        private void WriteTemplateToDatabase(string templatePath)
        {
            using (var context = new CaseDbContext())
            {
                var template = TemplateFileToEntity(templatePath);

                // The lookup is untracked, so the new entity can carry the same keys below without
                // clashing with a tracked copy.
                var existingTemplate = GetTemplate(context, TemplateGuid, TemplateRevision);
                if (existingTemplate != null)
                {
                    // Copying the stored keys turns the write into an update of the existing rows.
                    // Without them, Id stays 0 and a new template is inserted.
                    template.Id = existingTemplate.Id;
                    template.ContentId = existingTemplate.ContentId;
                    template.Content.Id = existingTemplate.Content.Id;
                    // Setting the content Modified attaches it, so SaveChanges rewrites the
                    // existing content row's JSON instead of inserting a new one.
                    context.Entry(template.Content).State = EntityState.Modified;
                }

                // Without an identifier expression, AddOrUpdate matches on the primary key. Id 0
                // finds no row, so the template is added together with its new content. A copied
                // Id updates the stored template's values.
                context.Templates.AddOrUpdate(template);

                // Save changes made to the context to the database
                context.SaveChanges();

                MessageBox.Show($"Success saving template {TemplateGuid} (Rev {TemplateRevision}) to database", "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        public Template GetTemplate(CaseDbContext context, string guid, int revision)
        {
            // AsNoTracking returns a detached copy with its content loaded. FirstOrDefault gives
            // null when no row has this Guid and revision.
            return context.Templates
                .AsNoTracking()
                .Include(t => t.Content)
                .FirstOrDefault(t =>
                    t.Guid == guid &&
                    t.Revision == revision);
        }

        private Template TemplateFileToEntity(string templatePath)
        {
            using (var file = File.OpenText(templatePath))
            using (var reader = new JsonTextReader(file))
            {
                // Only the caseTemplate object feeds the columns. A missing key, or a value that
                // won't convert to int, throws, and the click handler reports it.
                JObject templateJObject = (JObject)JToken.ReadFrom(reader)["caseTemplate"];

                // For a caseTemplate name of Intake, Name becomes "PREVIEW: Intake". Json holds
                // the whole file, read a second time, not just the caseTemplate part.
                return new Template
                {
                    Guid = TemplateGuid,
                    Revision = TemplateRevision,
                    Name = $"PREVIEW: {templateJObject["name"]}",
                    Type = templateJObject["caseType"].ToString(),
                    OrganizationId = (int)templateJObject["organizationId"],
                    SchemaVersion = (int)templateJObject["schemaVersion"],
                    Enabled = true,
                    CreatedBy = Environment.UserName,
                    CreatedTime = DateTime.UtcNow,
                    Content = new WorkflowBuilder.Gui.Database.Entities.TemplateContent
                    {
                        Json = File.ReadAllText(templatePath)
                    }
                };
            }
        }

        private void _deleteFromDbButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteTemplateFromDatabase(_templatePathTextBox.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error deleting template {TemplateGuid} (Rev {TemplateRevision}).  See logs for details!", "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Error);
                _logger.Error(ex, "Error deleting template to database!");
            }
        }

        private void DeleteTemplateFromDatabase(string templatePath)
        {
            using (var context = new CaseDbContext())
            {
                // Only ContentId is used from this detached result. The content is then loaded
                // with tracking, because Remove needs a tracked entity.
                var template = GetTemplate(context, TemplateGuid, TemplateRevision);
                if (template == null)
                {
                    MessageBox.Show($"Error deleting template {TemplateGuid} (Rev {TemplateRevision}). Template does not exist!", "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var templateContent = context.TemplateContents.FirstOrDefault(t => t.Id == template.ContentId);
                if (templateContent == null)
                {
                    MessageBox.Show($"Error deleting template {TemplateGuid} (Rev {TemplateRevision}). Content does not exist!", "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only the content row is removed here. This code does not remove the template row
                // itself.
                context.TemplateContents.Remove(templateContent);

                // Save changes made to the context to the database
                context.SaveChanges();

                MessageBox.Show($"Success deleting template {TemplateGuid} (Rev {TemplateRevision})", "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void _copyGuidToClipboardButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Copies the same fixed Guid that the write and delete operations use.
            Clipboard.SetText(TemplateGuid);
            MessageBox.Show($"Guid {TemplateGuid} Copied",
                "Workflow Builder", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}

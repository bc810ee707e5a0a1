/*
 * Row of the templates table, found by Guid and Revision. Its JSON body lives in a separate
 * content row, reached through ContentId.
 */
namespace WorkflowBuilder.Gui.Database.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations.Schema;

    public class Template
    {
        public int Id { get; set; }

        public string Guid { get; set; }

        public int Revision { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        public string CreatedBy { get; set; } = "";

        public string Type { get; set; }

        public int ContentId { get; set; }

        public int OrganizationId { get; set; }

        public int SchemaVersion { get; set; }

        public DateTime? CreatedTime { get; set; }

        /// <summary>
        /// Tells Entity Framework that ContentId holds the key of the row this navigation points
        /// to.
        /// </summary>
        [ForeignKey("ContentId")]
        public TemplateContent Content { get; set; }
    }
}

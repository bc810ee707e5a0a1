/*
 * Row holding a template's raw JSON text, referenced by Template.ContentId.
 */
namespace WorkflowBuilder.Gui.Database.Entities
{
    public class TemplateContent
    {
        public int Id { get; set; }

        public string Json { get; set; }
    }
}

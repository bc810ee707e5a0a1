namespace WorkflowBuilder.Gui.Models.Controls
{
    using System.Collections.Generic;

    public class Control
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A titled group of controls. The list starts empty, so it is never null on a new instance.
    /// </summary>
    public class Group
    {
        public string Title { get; set; }
        public bool IsCollapsed { get; set; }
        public List<Control> Controls { get; set; } = new List<Control>();

    }

    /// <summary>
    /// A screen of groups. The list starts empty, so it is never null on a new instance.
    /// </summary>
    public class Screen
    {
        public List<Group> Groups { get; set; } = new List<Group>();
    }
}

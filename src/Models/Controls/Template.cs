/*
 * Plain model of a template's screens, keyed by Guid and Revision.
 */
using System.Collections.Generic;
using WorkflowBuilder.Gui.Database.Entities;

namespace WorkflowBuilder.Gui.Models.Controls
{
    public class Template
    {
        public string Guid { get; set; }
        public int Revision { get; set; }
        /// <summary>
        /// Screens starts empty, so it is never null on a new instance.
        /// </summary>
        public List<Screen> Screens { get; set; } = new List<Screen>();
    }
}

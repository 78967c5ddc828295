using System.Collections.Generic;

namespace McBimChecking.C3DNetWrapper.CheckReport
{
    /// <summary>
    /// Проверка отчета: имя правила, описание проверки и ее записи (найденные объекты)
    /// </summary>
    public class JsReportCheck
    {
        public JsReportCheck(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }

        /// <summary>The rule's type (its check, as the rules template names it), set by the rules panel.</summary>
        public string Type { get; set; }

        /// <summary>The rule's parameters as the rules panel shows them: [Name]="Value", ...</summary>
        public string Parameters { get; set; }

        /// <summary>
        /// The checks that run in parallel add under a lock on this list.
        /// </summary>
        public List<JsReportCheckEntry> Entries { get; } = new List<JsReportCheckEntry>();
    }
}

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

        /// <summary>
        /// The checks that run in parallel add under a lock on this list.
        /// </summary>
        public List<JsReportCheckEntry> Entries { get; } = new List<JsReportCheckEntry>();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace McBimChecking.C3DNetWrapper.CheckReport
{
    /// <summary>
    /// Отчет проверки модели: по проверке на каждое выполненное правило
    /// </summary>
    public class JsReport
    {
        public List<JsReportCheck> Checks { get; } = new List<JsReportCheck>();

        /// <summary>
        /// The Guid of the rule that the report answers (set by the rules panel of 010, which
        /// checks one rule at a time, keeps each report under its rule and writes them to the drawing).
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>The check of a one-rule report.</summary>
        [JsonIgnore]
        public JsReportCheck Check => Checks.FirstOrDefault();

        /// <summary>The panel's sort direction of each column of the entries (true: ascending).</summary>
        [JsonIgnore]
        public Dictionary<string, bool> SortDirections { get; } = new Dictionary<string, bool>();
    }
}

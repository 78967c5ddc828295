using System.Collections.Generic;

namespace McBimChecking.C3DNetWrapper.CheckReport
{
    /// <summary>
    /// Отчет проверки модели: по проверке на каждое выполненное правило
    /// </summary>
    public class JsReport
    {
        public List<JsReportCheck> Checks { get; } = new List<JsReportCheck>();
    }
}

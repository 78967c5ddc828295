using System.Collections.Generic;

namespace McBimChecking.C3DNetWrapper.CheckReport
{
    /// <summary>
    /// Запись проверки: результат (значение, расстояние, "True"/"False" ...) и GlobalId объектов
    /// левой и правой групп
    /// </summary>
    public class JsReportCheckEntry
    {
        /// <summary>
        /// A group that is not given is empty, so readers of the report can walk both groups.
        /// </summary>
        public JsReportCheckEntry(string output, List<string> leftObjects, List<string> rightObjects)
        {
            Output = output;
            LeftObjects = leftObjects ?? new List<string>();
            RightObjects = rightObjects ?? new List<string>();
        }

        public string Output { get; set; }

        public List<string> LeftObjects { get; }

        public List<string> RightObjects { get; }
    }
}

namespace Pelvira.BimAccess
{
    public class CommandNames
    {
        /// <summary>
        /// Lower-case command name, exposed read-only.
        /// </summary>
        private static string _importIfcPlans = "importifcplans";
        /// <summary>
        /// Известное имя команды импорта IFC-плана. Команда черчения планов импортирует планы в соответствии с указанными в команде библиотеками.
        /// </summary>
        public static string ImportIfcPlans
        {
            get { return _importIfcPlans; }
        }
    }
}

namespace DalmeDex.IfcWpf.Hashing
{
    /// <summary>
    /// Класс, содержащий в себе путь к файлу и его контрольную хеш сумму
    /// </summary>
    public class HashItem
    {
        public string FilePath { get; set; }
        public string FileHash { get; set; }
        /// <summary>
        /// CheckResult has meaning only once CheckDone is true; both start false.
        /// </summary>
        public bool CheckDone { get; set; }
        public bool CheckResult { get; set; }

        /// <summary>
        /// Метод конструктора
        /// </summary>
        public HashItem()
        {
            FilePath = string.Empty;
            FileHash = string.Empty;
            CheckDone = false;
            CheckResult = false;
        }
    }

    /// <summary>
    /// Класс, содержащий в себе коллекцию HashItem-ов
    /// </summary>
    public class HashItemRoot
    {
        /// <summary>
        /// No instance is created here, so HashItems stays null until assigned.
        /// </summary>
        public System.Collections.Generic.List<HashItem> HashItems { get; set; }

        /// <summary>
        /// Метод конструктора
        /// </summary>
        public HashItemRoot()
        {
        }
    }
}

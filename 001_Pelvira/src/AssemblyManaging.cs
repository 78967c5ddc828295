namespace Pelvira
{
    /// <summary>
    /// Доступ к загрузчику сборок и пути основной сборки
    /// </summary>
    internal static class AssemblyManaging
    {
        internal static global::CNetLoader _gpNetLoader;
        internal static string _gMainPath;

        /// <summary>
        /// Статический конструктор
        /// </summary>
        static AssemblyManaging()
        {
            _gpNetLoader = null;
            _gMainPath = null;
        }

        /// <summary>
        /// Загрузчик сборок, создаваемый и подключаемый при первом обращении
        /// </summary>
        public static global::CNetLoader gpNetLoader
        {
            get
            {
                // Created and attached on first access. There is no locking, so two threads on
                // first access could both create a loader.
                if (_gpNetLoader == null)
                {
                    _gpNetLoader = new global::CNetLoader();
                    _gpNetLoader.Attach();
                }
                return _gpNetLoader;
            }
        }

        /// <summary>
        /// Путь к каталогу основной сборки
        /// </summary>
        public static string MainPath
        {
            get { return _gMainPath; }
            internal set { _gMainPath = value; }
        }
    }
}

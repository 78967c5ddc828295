using Microsoft.Win32;
using System.Diagnostics;

namespace Renlelia.Settings
{
    /// <summary>
    /// Класс для управления настройками в разделе Multicad пользователя приложения,
    /// которые сохранены в реестре Windows.
    /// </summary>  
    public sealed class McRegStorage : RegStorage
    {
        /// <summary>
        /// The host application's fixed data path, used as the base key for every section.
        /// </summary>
        public static string RegistryPath
        {
            get
            {
                return Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.defFixedData);
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public McRegStorage()
            : base(RegistryPath + @"\" + new StackTrace().GetFrame(1).GetMethod().DeclaringType.Name, RegistryHive.CurrentUser)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="section">Подключ к Multicad, в котором хранится свойство</param>
        public McRegStorage(string section)
            : base(RegistryPath + @"\" + section, RegistryHive.CurrentUser)
        {
        }

        /// <summary>
        /// Конструктор - в реестре создается настройка в разделе HKEY_CURRENT_USER или HKEY_LOCAL_MACHINE.
        /// </summary>
        /// <param name="user">HKEY_CURRENT_USER (true) или HKEY_LOCAL_MACHINE (false)</param>
        /// <param name="section">Подключ к Multicad, в котором хранится свойство</param>
        public McRegStorage(bool user, string section)
            : base(RegistryPath + @"\" + section, user ? RegistryHive.CurrentUser : RegistryHive.LocalMachine)
        {
        }
    }
}

using System;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Интерфейс работы с файлами.
    /// </summary>
    internal interface IFilePersister
    {
        /// <summary>
        /// Сохраняет данные в файл.
        /// </summary>
        /// <param name="fullFileName">Имя файла.</param>
        /// <param name="key">Ключ данных для сохранения.</param>
        /// <returns>Признак успешного сохранения данных в файл.</returns>
        bool PersistDataFromFile(string fullFileName, Guid key);

        /// <summary>
        /// Читает данные из файла.
        /// </summary>
        /// <param name="fullFileName">Имя файла.</param>
        /// <param name="key">Ключ данных для чтения.</param>
        /// <returns>Признак успешного чтения данных из файла.</returns>
        bool ReadDataToFile(string fullFileName, Guid key);
    }
}

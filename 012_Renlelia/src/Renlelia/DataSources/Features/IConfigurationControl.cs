using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Runtime;

namespace Renlelia.DataSources.Features
{
    /// <summary>
    /// Интерфейс контрола настройки преобразования таблицы
    /// </summary>
    public interface IConfigurationControl : IControl
    {
        /// <summary>
        /// Подтверждение введенных в таблицу данных
        /// </summary>
        void Accept();

        /// <summary>
        /// Отмена редактирования таблицы
        /// </summary>
        void Cancel();
    }
}

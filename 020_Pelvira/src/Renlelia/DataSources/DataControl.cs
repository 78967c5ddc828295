using System;
using Renlelia.GUI.Extended;

namespace Renlelia.DataSources
{
    /// <summary>
    /// Содержит параметры события <see cref="DataSource.UnknownEntityRequest"/>.
    /// </summary>
    public class DataSourceUnknownEntityRequestEventArgs : EventArgs
    {
        private  StatementProcessor.UnknownEntityRequestEventArgs proto;

        /// <summary>
        /// Элемент, произведший запрос.
        /// </summary>
        public DataSource.Item ProcessingItem { get; private set; }

        /// <summary>
        /// Имя запрашиваемого объекта.
        /// </summary>
        public string EntityName                
        {
            get { return proto.EntityName; }
        }

        /// <summary>
        /// Результат выполнения запроса.
        /// </summary>
        public StatementProcessor.Object Result
        {
            // Result is read from and written to the wrapped request, so the setter sets the
            // original request's result.
            get { return proto.Result; }
            set { proto.Result = value; }
        }



        public DataSourceUnknownEntityRequestEventArgs(DataSource.Item processingItem, StatementProcessor.UnknownEntityRequestEventArgs proto)
        {
            ProcessingItem = processingItem;
            this.proto = proto;
        }
    }

    /// <summary>
    /// Представляет метод для обработки событий <see cref="DataSource.UnknownEntityRequest"/>.
    /// </summary>
    public delegate void DataSourceUnknownEntityRequestEventHandler(object sender, DataSourceUnknownEntityRequestEventArgs e);
}

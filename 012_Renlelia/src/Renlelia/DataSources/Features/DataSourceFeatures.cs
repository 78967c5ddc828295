using System;
using Renlelia;
using Pelvira;

namespace Renlelia.DataSources.Features
{
    /// <summary>
    /// Each value is a distinct bit so one feature can combine roles. Example: ColumnsTool |
    /// RecordProcessor = 10.
    /// </summary>
    [Serializable]
    [Flags]
    public enum FeatureFlags
    {
        None = 0,
        EnvironmentDepend = 1, //Feature будет удален один раз после отмены последней блокировки		
        ColumnsTool = 2, //Добавляемые им колонки появляются в списке в окне свойств таблицы
        RowsTool = 4, //Добавляемые им строки появляются в списке в окне свойств таблицы
        RecordProcessor = 8, //Feature вызывается при добавлении/удалении записей
        ItemProcessor = 16, //Вызывается при препарировании ячейки таблицы
        /// <summary>
        /// Bits must stay powers of two. A new flag would take 64.
        /// </summary>
        DoNotShowButton = 32 //К элементу таблицы, к которому он присоединен, не добавляется окно кнопки
    }

    //Действия, выполняемые сразу после установки/отмены feature
    public enum AfterFeatureAction
    {
        None,
        Refresh,
        Reload
    }
}

namespace Renlelia.DataSources
{
    public delegate void DataSourceUnknownEntityRequestEventHandler(object sender, DataSourceUnknownEntityRequestEventArgs e);

    /// <summary>
    /// Implemented by objects that show records of attached data sources and react to records being
    /// appended, removed or changed.
    /// </summary>
    public interface IDataSourceConsumer
    {
        bool IsDataSourceAttached(DataSource ds);

        void AttachDataSource(DataSource ds);

        void DeattachDataSource(int index);

        Guid Document { get; }

        void RecordAppended(DataSource.Record record);

        void Rescan();

        void RecordRemoving(DataSource.Record record);

        void Reduce(int index);

        bool SuppressRecalculate { get; }

        void ValuesChanged();
    }
}

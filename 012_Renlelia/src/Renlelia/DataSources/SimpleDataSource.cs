using System;
using System.Collections.Generic;

using static Renlelia.Entities.Table;
using Renlelia.DataSources.Features;


namespace Renlelia.DataSources
{

  /// <summary>
  /// Represents the simple datasource.
  /// </summary>
  [Serializable()]
  public class SimpleDataSource : DataSource
  {

    /// <summary>
    /// Represents the configurator of the datasource.
    /// </summary>
    [Serializable()]
    public sealed class Configurator : ConfigurationFeature
    {
      /// <summary>
      /// Gets the title name of the feature.
      /// </summary>
      /// <value>The name.</value>
      public override string Name
      {
        get
        {
          return "Simple Datasource Configuration";
        } // end of method Name { get }

      } // end of property Name

      /// <summary>
      /// Gets the configuration control, which will be shown in the window.
      /// </summary>
      /// <value>The configuration control.</value>
      public override IConfigurationControl ConfigurationControl
      {
        get
        {
          // A new control is built on every read and bound to the owning datasource.
          return new SimpleDataSourceConfigurator(base.Target as SimpleDataSource);
        } // end of method ConfigurationControl { get }

      } // end of property ConfigurationControl

      /// <summary>
      /// Initializes a new instance of the <see cref="Configurator" /> class.
      /// </summary>
      /// <param name="owner">The parent datasource.</param>
      public Configurator(SimpleDataSource owner)
        : base(owner) { }

    } // end of class Configurator

    /// <summary>
    /// Represents the mode of rows' inserting.
    /// </summary>
    public enum InsertRowFeatureMode : int
    {
      /// <summary>
      /// The row is inserted after the selected rows.
      /// </summary>
      Insert = 0,
      /// <summary>
      /// The row is added to the end.
      /// </summary>
      AddToEnd = 1,
    } // end of enum InsertRowFeatureMode

    #region Features

    /// <summary>
    /// Represents the features for rows' inserting.
    /// </summary>
    [Serializable()]
    public class InsertRowFeature : DataSourceFeature
    {
      /// <summary>
      /// Gets or sets the insertion mode.
      /// </summary>
      /// <value>The mode.</value>
      public InsertRowFeatureMode Mode { get; set; }

      /// <summary>
      /// Gets the feature flags, that says how and where this feature will be placed.
      /// </summary>
      /// <value>The flags.</value>
      public override FeatureFlags Flags
      {
        get
        {
          return FeatureFlags.RowsTool | FeatureFlags.RecordProcessor | FeatureFlags.DoNotShowButton;
        } // end of property Flags

      } // end of property Flags

      /// <summary>
      /// Gets a value indicating whether this feature is availible at current time.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is availible; otherwise, <c>false</c>.
      /// </value>
      public override bool IsAvailible
      {
        get
        {
          return true;
        } // end of property IsAvailible

      } // end of property IsAvailible

      /// <summary>
      /// Gets the feature name. This name will be displayed on toolstrip and toolbar buttons.
      /// </summary>
      /// <value>The name.</value>
      public override string Name
      {
        get
        {
          switch (Mode)
          {
            case InsertRowFeatureMode.Insert:
              return "Insert row";
            default:
              return "Add row";
          } // end of switch
        } // end of property Name

      } // end of property Name

      /// <summary>
      /// Performs an action this feature represents.
      /// </summary>
      /// <param name="prm">The parameter.</param>
      /// <returns>The action after the performing is done (given to the application).</returns>
      public override object Activate(object prm)
      {
        var ds = Target as SimpleDataSource;
        // The record is always appended first. In Insert mode the table row is moved into place
        // afterwards, so the underlying record order stays append-only.
        ds.AddRow();

        IList<int> indexes = prm as IList<int>;
        if (
            indexes != null && indexes.Count != 0 &&
            Mode == InsertRowFeatureMode.Insert)
        {
          TableElement te = ds.Consumer as TableElement;
          if (indexes != null && indexes.Count > 0 && te != null && te.Columns.Count > 0)
          {
            // Target position is just past the last element of the list, taken as given and not as
            // the largest index. For example, with indexes {2, 4} the new row should land at
            // record index 5.
            int lastSelected = indexes[indexes.Count - 1] + 1;
            int last;

            // Converts that record index into a display row position by finding the table row
            // whose first cell shows it. If no row matches, the record index value itself is used
            // as the position.
            for (int t = 0; t < te.Rows.Count; t++)
            {
              var tr = te.Rows[t][0];
              if (tr.RecordIndex == lastSelected)
              {
                lastSelected = t;
                break;
              } // end if
            } // end for
            // The new record was appended by AddRow, so it is the last table row. It is moved
            // upward one exchange at a time until it reaches the target position, shifting the
            // rows in between down by one. With 8 rows and a target of 5, rows 7↔6 and 6↔5 are
            // exchanged.
            last = te.Rows.Count - 1;
            while (last > lastSelected)
              te.Rows.Exchange(last, --last);
          } // end if
        } // end if
        // Reload is returned because rows were added or reordered, not just changed in value.
        return AfterFeatureAction.Reload;
      } // end of method Activate

      /// <summary>
      /// Initializes a new instance of the <see cref="InsertRowFeature" /> class.
      /// </summary>
      /// <param name="parent">The parent datasource.</param>
      /// <param name="mode">The insertion mode.</param>
      public InsertRowFeature(DataSource parent, InsertRowFeatureMode mode)
        : base(parent)
      {
        Mode = mode;
      } // end of constr

    } // end of class InsertRowFeature

    /// <summary>
    /// Represents the feature of column's adding.
    /// </summary>
    [Serializable()]
    public class AddColumnFeature : DataSourceFeature
    {
      /// <summary>
      /// Gets the feature flags, that says how and where this feature will be placed.
      /// </summary>
      /// <value>The flags.</value>
      public override FeatureFlags Flags
      {
        get
        {
          return FeatureFlags.EnvironmentDepend | FeatureFlags.ColumnsTool | FeatureFlags.DoNotShowButton;
        } // end of property Flags

      } // end of property Flags

      /// <summary>
      /// Gets a value indicating whether this feature is availible at current time.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is availible; otherwise, <c>false</c>.
      /// </value>
      public override bool IsAvailible
      {
        get
        {
          return true;
        } // end of property IsAvailible

      } // end of property IsAvailible

      /// <summary>
      /// Gets the feature name. This name will be displayed on toolstrip and toolbar buttons.
      /// </summary>
      /// <value>The name.</value>
      public override string Name
      {
        get
        {
          return "Add column";
        } // end of property Name

      } // end of property Name

      /// <summary>
      /// Performs an action this feature represents.
      /// </summary>
      /// <param name="prm">The parameter.</param>
      /// <returns>The action after the performing is done (given to the application).</returns>
      public override object Activate(object prm)
      {
        SimpleDataSource sds = Target as SimpleDataSource;
        sds.AddColumn();
        // Refresh rather than Reload is returned; the feature relies on AddColumn having already
        // rescanned the consumer.
        return AfterFeatureAction.Refresh;
      } // end of method Activate

      /// <summary>
      /// Initializes a new instance of the <see cref="AddColumnFeature" /> class.
      /// </summary>
      /// <param name="parent">The parent datasource.</param>
      public AddColumnFeature(DataSource parent)
        : base(parent) { }

    } // end of class AddColumnFeature

    /// <summary>
    /// Represents the feature of removing records' row(s).
    /// </summary>
    [Serializable()]
    public class RemoveRowFeature : DataSourceFeature
    {
      /// <summary>
      /// Gets the feature flags, that says how and where this feature will be placed.
      /// </summary>
      /// <value>The flags.</value>
      /// <remarks>
      /// The flags for this one are: <see cref="FeatureFlags.RowsTool"/>, <see cref="FeatureFlags.RecordProcessor"/>.
      /// </remarks>
      public override FeatureFlags Flags
      {
        get
        {
          return FeatureFlags.RowsTool | FeatureFlags.RecordProcessor | FeatureFlags.DoNotShowButton;
        } // end of property Flags

      } // end of property Flags

      /// <summary>
      /// Gets a value indicating whether this feature is availible at current time.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is availible; otherwise, <c>false</c>.
      /// </value>
      /// <remarks>
      /// Availible always.
      /// </remarks>
      public override bool IsAvailible
      {
        get
        {
          return true;
        } // end of property IsAvailible

      } // end of property IsAvailible

      /// <summary>
      /// Performs an action this feature represents.
      /// </summary>
      /// <param name="prm">The parameter.</param>
      /// <returns>The action after the performing is done (given to the application).</returns>
      public override object Activate(object prm)
      {
        IList<int> indexes = prm as IList<int>;
        if (indexes != null)
        {
          // Copies the indexes so that sorting does not reorder the caller's list.
          int[] indexesDup = new int[indexes.Count];
          for (int t = 0; t < indexes.Count; t++)
            indexesDup[t] = indexes[t];

          // Sorts descending so that each removal only shifts records after it, which have already
          // been handled. For {1, 3}, record 3 is removed before record 1, and index 1 still
          // points to the intended record.
          Array.Sort(indexesDup);
          Array.Reverse(indexesDup);

          for (int t = 0; t < indexesDup.Length; t++)
            (Target as SimpleDataSource).RemoveRow(indexesDup[t]);
        } // end if
        else
        {
          // A single boxed int is also accepted. Any other parameter type, including null, is
          // rejected.
          int? i = prm as int?;
          if (i == null)
            throw new ArgumentException();
          else
            (Target as SimpleDataSource).RemoveRow(i.Value);
        } // end else
        return AfterFeatureAction.Reload;
      } // end of method Activate

      /// <summary>
      /// Gets the feature name. This name will be displayed on toolstrip and toolbar buttons.
      /// </summary>
      /// <value>The name.</value>
      public override string Name
      {
        get
        {
          return "Remove row(s)";
        } // end of property Name

      } // end of property Name

      /// <summary>
      /// Initializes a new instance of the <see cref="RemoveRowFeature" /> class.
      /// </summary>
      /// <param name="parent">The parent datasource.</param>
      public RemoveRowFeature(SimpleDataSource parent) : base(parent) { }

    } // end of class RemoveRowFeature

    /// <summary>
    /// Represents the feature of remove column(s) from the records.
    /// </summary>
    [Serializable()]
    public class RemoveColumnFeature : DataSourceFeature
    {
      /// <summary>
      /// Gets the feature flags, that says how and where this feature will be placed.
      /// </summary>
      /// <value>The flags.</value>
      /// <remarks>
      /// The flags for thihs one are: <see cref="FeatureFlags.EnvironmentDepend"/>, <see cref="FeatureFlags.ColumnsTool"/>, 
      /// <see cref="FeatureFlags.ItemProcessor"/>.
      /// </remarks>
      public override FeatureFlags Flags
      {
        get
        {
          return FeatureFlags.EnvironmentDepend |
                 FeatureFlags.ColumnsTool |
                 FeatureFlags.ItemProcessor | FeatureFlags.DoNotShowButton;
        } // end of property Flags

      } // end of property Flags

      /// <summary>
      /// Gets a value indicating whether this feature is availible at current time.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is availible; otherwise, <c>false</c>.
      /// </value>
      /// <remarks>
      /// <b>True</b> always.
      /// </remarks>
      public override bool IsAvailible
      {
        get
        {
          return true;
        } // end of property IsAvailible

      } // end of property IsAvailible

      /// <summary>
      /// Performs an action this feature represents.
      /// </summary>
      /// <param name="prm">The parameter.</param>
      /// <returns>The action after the performing is done (given to the application).</returns>
      public override object Activate(object prm)
      {
        IList<int> indexes = prm as IList<int>;
        // Sorts the caller's list in place in descending order, since the comparer returns y - x.
        // Later removals then hit lower indexes that earlier removals have not shifted. The swap
        // callback exchanges two elements with three XORs and no temporary.
        if (indexes != null)
        Pelvira.Util.MergeSort<int>(indexes, (x, y) => y - x, (x, y) =>
        {
          indexes[x] = (indexes[x] ^ indexes[y]);
          indexes[y] = (indexes[x] ^ indexes[y]);
          indexes[x] = (indexes[x] ^ indexes[y]);
        });

        if (indexes != null)
        {
          // Columns are removed from the highest index down, for the same reason rows are.
          for (int t = 0; t < indexes.Count; t++)
            (Target as SimpleDataSource).RemoveColumn(indexes[t]);
        } // end if
        else
        {
          // A single boxed int is accepted as the column index.
          int? i = prm as int?;
          if (i == null)
            throw new ArgumentException();
          else
            (Target as SimpleDataSource).RemoveColumn(i.Value);
        } // end else
        return AfterFeatureAction.Reload;
      } // end of method Activate

      /// <summary>
      /// Gets the feature name. This name will be displayed on toolstrip and toolbar buttons.
      /// </summary>
      /// <value>The name.</value>
      public override string Name
      {
        get
        {
          return "Remove column(s)";
        } // end of property Name

      } // end of property Name

      /// <summary>
      /// Initializes a new instance of the <see cref="RemoveColumnFeature" /> class.
      /// </summary>
      /// <param name="owner">The owner.</param>
      public RemoveColumnFeature(SimpleDataSource owner) : base(owner) { }

    } // end of class RemoveColumnFeature

    #endregion Features

    /// <summary>
    /// Represents the collection of records of this simple datasource.
    /// </summary>
    [Serializable()]
    protected class SimpleRecordsCollection : DataSource.RecordsCollection
    {
      /// <summary>
      /// The pointer to the owning datasource.
      /// </summary>
      protected SimpleDataSource Owner;

      /// <summary>
      /// Gets the underlying list of records.
      /// </summary>
      /// <value>The items.</value>
      public virtual List<DataSource.Record> Items
      {
        get
        {
          return this.Records;
        } // end of property Items

      } // end of property Items

      /// <summary>
      /// Initializes a new instance of the <see cref="SimpleRecordsCollection" /> class.
      /// </summary>
      /// <param name="owner">The parent datasource.</param>
      public SimpleRecordsCollection(SimpleDataSource owner)
      {
        Owner = owner;
      } // end of constr

      /// <summary>
      /// Adds a new record.
      /// </summary>
      /// <returns>Added record.</returns>
      public virtual DataSource.Record Add()
      {
        var rec = new DataSource.Record(this.Owner, new SimpleItemsCollection());
        this.Records.Add(rec);
        return rec;
      } // end of method Add

    } // end of class SimpleRecordsCollection

    /// <summary>
    /// Gets the count of rows.
    /// </summary>
    /// <value>The rows count.</value>
    public int RowsCount { get; private set; }
    /// <summary>
    /// Gets the count of columns.
    /// </summary>
    /// <value>The columns count.</value>
    public int ColumnsCount { get; private set; }

    /// <summary>
    /// Gets the collection of records.
    /// </summary>
    /// <value></value>
    /// <returns>The collection of records of this datasource.</returns>
    public override RecordsCollection Records
    {
      get
      {
        return this.records;
      } // end of propert Records

    } // end of property Records

    private SimpleRecordsCollection records = null;

    /// <summary>
    /// Gets the collection of features.
    /// </summary>
    /// <value>The features.</value>
    /// <returns>The collection of features of this datasource.</returns>
    public override DataSourceFeature[] Features
    {
      get
      {
        return this.features;
      } // end of property Features

    } // end of property Features

    // Private field features needed for holding an array of features, installed for this datasource.
    private DataSourceFeature[] features;

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleDataSource" /> class.
    /// </summary>
    /// <param name="rowsCount">The rows count on going-to-be-built datasource.</param>
    /// <param name="columnsCount">The columns count on going-to-be-built datasource.</param>
    public SimpleDataSource(int rowsCount, int columnsCount) : base()
    {
      // The feature set is fixed at construction. It holds two InsertRowFeature instances, one per
      // mode, so that both "Add row" and "Insert row" are offered.
      this.features = new DataSourceFeature[]
        {
          new Configurator(this),
          new AddColumnFeature(this),
          new InsertRowFeature(this, InsertRowFeatureMode.AddToEnd),
          new InsertRowFeature(this, InsertRowFeatureMode.Insert),
          new RemoveRowFeature(this),
          new RemoveColumnFeature(this)
        };
      // Reset runs after the features exist, so the records collection is built only once
      // everything else is in place.
      this.Reset(rowsCount, columnsCount);

    } // end of constr

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleDataSource" /> class.
    /// </summary>
    public SimpleDataSource()
      : this(0, 0)
    { } // end of constr

    /// <summary>
    /// Resets the datasource. Creates an empty datasource with new sizes.
    /// </summary>
    /// <param name="rowsCount">The rows count on going-to-be-built datasource.</param>
    /// <param name="columnsCount">The columns count on going-to-be-built datasource.</param>
    public virtual void Reset(int rowsCount, int columnsCount)
    {
      // The counts are stored before the records are built. RowsCount and ColumnsCount must always
      // match the number of records and the item count of each record, because later inserts and
      // removals rely on them.
      RowsCount = rowsCount;
      ColumnsCount = columnsCount;
      // Replaces the whole records collection; any previous records are dropped, and the consumer
      // is not notified here.
      this.records = new SimpleRecordsCollection(this);
      for (int t = 0; t < rowsCount; t++)
      {
        var rec = this.records.Add();
        for (int j = 0; j < columnsCount; j++)
          (rec.Items as IList<DataSource.Item>).Add(this.CreateItem());
      } // end for
    } // end of method Reset

    /// <summary>
    /// Adds a new row.
    /// </summary>
    public virtual void AddRow()
    {
      // Passes the current row count, i.e. the position one past the last row.
      this.InsertRow(this.RowsCount);
    } // end of method AddRow

    /// <summary>
    /// Inserts a new row on specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public virtual void InsertRow(int index)
    {
      // The record is added at the end of the collection; the index parameter does not affect
      // where it goes.
      var rec = this.records.Add();
      for (int j = 0; j < this.ColumnsCount; j++)
        (rec.Items as IList<DataSource.Item>).Add(this.CreateItem());
      // The count is raised before the consumer is notified, so that the consumer sees the updated
      // size.
      this.RowsCount++;
      if (Consumer != null)
        Consumer.RecordAppended(rec);
      // Going from zero rows to one, the consumer is rescanned as well as being told about the
      // appended record.
      if (this.RowsCount == 1 && Consumer != null)
        Consumer.Rescan();
    } // end of method InsertRow

    /// <summary>
    /// Adds a new column.
    /// </summary>
    public virtual void AddColumn()
    {
      this.InsertColumn(this.ColumnsCount);
    } // end of method AddColumn

    /// <summary>
    /// Inserts a new column on specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public virtual void InsertColumn(int index)
    {
      // Every existing record gets a new item at the same index, which keeps all records the same
      // width. The index must lie between 0 and ColumnsCount inclusive, or the list insert throws.
      for (int t = 0; t < this.RowsCount; t++)
        (this.records[t].Items as IList<DataSource.Item>).Insert(index, this.CreateItem());
      // The count is raised only after all records have been widened.
      this.ColumnsCount++;
      // A rescan is needed because the shape of every record changes, not just one row.
      if (Consumer != null)
        Consumer.Rescan();
    } // end of method InsertColumn

    /// <summary>
    /// Removes the row on specified index.
    /// </summary>
    /// <param name="recordIndex">The record index.</param>
    public virtual void RemoveRow(int recordIndex)
    {
      // The record is fetched by index first, since RowsCount and the positions shift once it is
      // removed.
      var rec = records[recordIndex];
      // The consumer is told before the record leaves the collection, while it can still locate
      // it. Consumer must not be null here.
      Consumer.RecordRemoving(rec);
      records.Items.Remove(rec);
      this.RowsCount--;
    } // end of method RemoveRow

    /// <summary>
    /// Removes the column on specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public virtual void RemoveColumn(int index)
    {
      // Valid range is 0 to ColumnsCount - 1. Anything else throws before any state is changed.
      if (index < 0 || index >= ColumnsCount)
        throw new ArgumentOutOfRangeException();
     
      // The count is lowered and the consumer is reduced before the items are removed. Consumer
      // must not be null.
      ColumnsCount--;
      Consumer.Reduce(index);

      // Removes the item at the same index from each record, so all records keep ColumnsCount
      // items.
      for (int t = 0; t < this.records.Count; t++)
        (records.Items[t].Items as IList<DataSource.Item>).RemoveAt(index);
    } // end of method RemoveColumn

    /// <summary>
    /// Factory method of items. Can be overriden.
    /// </summary>
    /// <returns>The new item</returns>
    protected virtual DataSource.Item CreateItem()
    {
      // This is the single place where new cells are created, used by Reset, InsertRow and
      // InsertColumn. A derived class can override it to supply its own item type.
      return new DataSource.Item(this);
    } // end of method CreateItem
  } // end of class SimpleDataSource

} // end of namespace Renlelia.DataSources

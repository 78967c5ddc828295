/*
 * Backs a table with a user-written JavaScript program that the NiL.JS engine runs against the
 * table's consumer. The script is compiled lazily from Code. Before each handler call, a proxied
 * TableInterface is bound as the global "table", and the script's persistent Storage object and
 * the consumer are bound as globals too. Named top-level functions are called on recalc, on global
 * object append/change/erase events, and when an ObservedItem cell value is set. The nested
 * interface classes translate script access such as table[2][0].value into row, column and cell
 * operations. Two features let the user edit the script in a dialog or rerun onRecalc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Renlelia.DataSources.Features;
using System.Windows.Forms;
using NiL.JS.Core.TypeProxing;
using NiL.JS.Core;
using NiL.JS;
using static Renlelia.Entities.Table;

namespace Renlelia.DataSources
{
    [Serializable]
    public sealed class JavaScriptDataSource : SimpleDataSource, IDisposable
    {
        public sealed class RecalcFeature : DataSourceFeature
        {
            public override System.Drawing.Image Image 
            {
                get 
                {
                    return Pelvira.AplicationServices.McContext.CommonImageList.Images[13];
                }
            }
            public override string Name
            {
                get { return "Recalc"; }
            }

            /// <summary>
            /// Runs the target's onRecalc handler and asks the caller to reload. If the script
            /// throws, only the message is written to the console and null is returned, so no
            /// reload is requested.
            /// </summary>
            public override object Activate(object prm)
            {
                try
                {
                    (this.Target as JavaScriptDataSource).Recalc();
                    return AfterFeatureAction.Reload;
                }
                catch(Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                return null;
            }

            public RecalcFeature(JavaScriptDataSource target)
                : base(target)
            {

            }
        }

        public sealed class ScriptEditFeature : DataSourceFeature
        {
            public override System.Drawing.Image Image
            {
                get
                {
                    return Pelvira.AplicationServices.McContext.CommonImageList.Images[510];
                }
            }

            public override FeatureFlags Flags
            {
                get
                {
                    return FeatureFlags.None;
                }
            }

            public override bool IsAvailible
            {
                get { return true; }
            }

            public override string Name
            {
                get { return "Edit script"; }
            }

            private class _CodeBinder : GUI.Controls.ScriptManager.CodeBinder
            {
                JavaScriptDataSource owner;

                public override string Code
                {
                    get
                    {
                        return owner.Code;
                    }
                    set
                    {
                        owner.Code = value;
                    }
                }

                public override string Name
                {
                    get
                    {
                        return "Javascript DataSource Code";
                    }
                }

                public _CodeBinder(JavaScriptDataSource owner)
                {
                    this.owner = owner;
                }
            }

            public override object Activate(object prm)
            {
                // Builds a modal Script Manager window around a single tab bound to the target's
                // Code. Reload is returned whether or not the user saved.
                Form frm = new Form();
                frm.Text = "Script Manager";
                
                using (Renlelia.GUI.Controls.ScriptManager ccntrl = new Renlelia.GUI.Controls.ScriptManager())
                {
                    ccntrl.ScriptRuning += new GUI.Controls.ScriptManager.InvokeEventHandler(ccntrl_ScriptRuning);
                    ccntrl.EntityMembersRequest += new GUI.Controls.ScriptManager.EntityTypeRequestEventHandler(ccntrl_EntityMembersRequest);
                    ccntrl.Parent = frm;
                    frm.AutoSize = true;
                    ccntrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    ccntrl.AddTab(new _CodeBinder(this.Target as JavaScriptDataSource));
                    // On closing, saves all tabs and then recompiles the code. The close is
                    // cancelled if the save or compilation throws, or if any top-level statement
                    // is neither null nor a function expression. For example, a stray "x = 1;" at
                    // top level keeps the dialog open. If RequestSaveAll returns anything other
                    // than OK, nothing is checked and the window closes.
                    frm.Closing += new System.ComponentModel.CancelEventHandler((sender, e) =>
                        {
                            try
                            {
                                if (ccntrl.RequestSaveAll() == System.Windows.Forms.DialogResult.OK)
                                {
                                    var script = new NiL.JS.Script((this.Target as JavaScriptDataSource).Code);
                                    for (int i = 0; i < script.Root.Body.Length; i++)
                                        if(script.Root.Body[i] != null && !(script.Root.Body[i] is NiL.JS.Expressions.FunctionExpression))
                                            throw new Exception("DataSource script can not contain code immediately.");
                                    e.Cancel = false;
                                }
                            }
                            catch (Exception error)
                            {
                                e.Cancel = true;
                                Console.WriteLine(error.Message);
                            }
                        });
                    frm.ShowDialog(Form.ActiveForm);
                }
                return AfterFeatureAction.Reload;
            }

            void ccntrl_EntityMembersRequest(object sender, GUI.Controls.ScriptManager.EntityTypeRequestEventArgs e)
            {
            }

            void ccntrl_ScriptRuning(object sender, GUI.Controls.ScriptManager.InvokeEventArgs e)
            {
                // Aborting stops the Script Manager from running the code itself; the Run action
                // becomes a call to the data source's onRecalc handler.
                e.Abort = true;
                (this.Target as JavaScriptDataSource).Recalc();
            }

            public ScriptEditFeature(JavaScriptDataSource target) : base(target)
            {
                
            }
        }

        #region Internal

        /// <summary>
        /// Cell content whose read-only state is set from script, and which reports every BackValue
        /// assignment to the owning data source.
        /// </summary>
        private sealed class ObservedItem : DataSource.Item
        {
            JavaScriptDataSource owner;
            public bool ReadOnly;

            public ObservedItem(JavaScriptDataSource owner)
                : base(owner)
            {
                this.owner = owner;
            }

            public override string BackValue
            {
                get
                {
                    return base.BackValue;
                }
                set
                {
                    // The value is stored before the owner is notified, so onCellValueChanged
                    // already sees the new value. A script that sets a cell value from inside that
                    // handler re-enters it.
                    base.BackValue = value;
                    owner.OnCellValueChanged(value);
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return ReadOnly;
                }
            }
        }

        /// <summary>
        /// Backs the script's global Storage object. The field that holds it is serialized, so
        /// values the script puts here survive recompiles of Code and serialization.
        /// </summary>
        [Serializable]
        sealed class _Storage : CustomType
        {
            public _Storage()
                : base()
            {

            }

            protected override JSObject GetMember(JSObject name, bool create, bool own)
            {
                // Every lookup of __proto__ gets a fresh empty object instead of the base member,
                // so anything written through it is not kept.
                if (name.ToString() == "__proto__")
                    return new JSObject();
                return base.GetMember(name, create, own);
            }
        }

        /// <summary>
        /// Script view of one table cell; a new wrapper is made on every index access, so it holds
        /// no state of its own.
        /// </summary>
        sealed class CellInterface : CustomType
        {
            Renlelia.Entities.Table.Cell cell;

            public CellInterface(Renlelia.Entities.Table.Cell cell)
            {
                this.cell = cell;
            }

            public Object value
            {
                get
                {
                    return cell.Content.BackValue;
                }
                set
                {
                    // TryModify is called on the cell's owner's parent before the content changes.
                    // A null value is stored as the string of "", and any other value is converted
                    // to a string.
                    cell.Owner.Parent.TryModify();
                    cell.Content.BackValue = Pelvira.Util.ObjectToString(value ?? "");
                }
            }

            public String displayValue
            {
                get
                {
                    return cell.Content.FrontValue;
                }
            }

            public CellFormat format
            {
                get
                {
                    return cell.Format;
                }
            }

            public bool readOnly
            {
                get
                {
                    return cell.Content.IsReadOnly;
                }
                set
                {
                    (cell.Content as ObservedItem).ReadOnly = value;
                }
            }

            public object tag
            {
                get
                {
                    return cell.Tag;
                }
                set
                {
                    cell.Tag = value;
                }
            }
        }
        /// <summary>
        /// Script view of one column. Indexing by a number returns the cell at that position in the
        /// column.
        /// </summary>
        sealed class ColumnInterface : CustomType
        {
            Renlelia.Entities.Table.Column column;

            public ColumnInterface(Renlelia.Entities.Table.Column column)
            {
                this.column = column;
            }

            public CellInterface this[int index]
            {
                get
                {
                    return new CellInterface(column[index]);
                }
            }

            public bool visible
            {
                get
                {
                    return column.Visible;
                }
                set
                {
                    column.Visible = value;
                }
            }

            public double width
            {
                get
                {
                    return column.Width;
                }
                set
                {
                    column.Width = value;
                }
            }

            /// <summary>
            /// Swaps the column with its left neighbour; this does nothing for the first column.
            /// right() does the same at the last column.
            /// </summary>
            public void left()
            {
                if (column.Index > 0)
                    column.Parent.Columns.Exchange(column.Index, column.Index - 1);
            }

            public void right()
            {
                if (column.Index < column.Parent.Columns.Count - 1)
                    column.Parent.Columns.Exchange(column.Index, column.Index + 1);
            }

            /// <summary>
            /// Sorts the whole table by this column; sortD is the descending counterpart.
            /// </summary>
            public void sortA()
            {
                column.Parent.Sort(new SortRule(Renlelia.Entities.Table.SortOrder.Ascending, column.index));
            }

            public void sortD()
            {
                column.Parent.Sort(new SortRule(Renlelia.Entities.Table.SortOrder.Descending, column.index));
            }

            protected override JSObject GetMember(JSObject name, bool fast, bool own)
            {
                // Any member name that parses as an int is treated as an index, so col[3] and
                // col["3"] both reach the indexer; other names fall through to the normal member
                // lookup.
                int index = 0;
                 if (int.TryParse(name.ToString(), out index))
                    return this[index];
                return base.GetMember(name, fast, own);
            }
        }

        sealed class RowInterface : CustomType
        {
            Renlelia.Entities.Table.Row row;

            public RowInterface(Renlelia.Entities.Table.Row row)
            {
                this.row = row;
            }

            public CellInterface this[int index]
            {
                get
                {
                    return new CellInterface(row[index]);
                }
            }

            public bool visible
            {
                get
                {
                    return row.Visible;
                }
                set
                {
                    row.Visible = value;
                }
            }

            public double height
            {
                get
                {
                    return row.Height;
                }
                set
                {
                    row.Height = value;
                }
            }

            public void up()
            {
                if (row.Index > 0)
                    row.Parent.Rows.Exchange(row.Index, row.Index - 1);
            }

            public void down()
            {
                if (row.Index < row.Parent.Rows.Count - 1)
                    row.Parent.Rows.Exchange(row.Index, row.Index + 1);
            }

            protected override JSObject GetMember(JSObject name, bool fast, bool own)
            {
                // Unlike the columns, rows convert the name with the engine's number conversion
                // and use the indexer only when the result is an Int-typed value.
                var index = NiL.JS.Core.Tools.JSObjectToNumber(name);
                if (index.ValueType == JSObjectType.Int) 
                    return this[(Int32)index.Value];
                return base.GetMember(name, fast, own);
            }
        }

        /// <summary>
        /// Script view of the column collection, reached as table.columns.
        /// </summary>
        sealed class ColumnsInterface : CustomType
        {
            JavaScriptDataSource owner;

            public ColumnsInterface(JavaScriptDataSource owner)
            {
                this.owner = owner;
            }

            public ColumnInterface this[int index]
            {
                get
                {
                    return new ColumnInterface((owner.Consumer as TableElement).Columns[index]);
                }
            }

            public int count { get { return owner.ColumnsCount; } }

            public ColumnInterface add()
            {
                owner.AddColumn();
                // The new column is appended at the end and returned only when the table has at
                // least one row; with no rows, add returns null.
                if(owner.RowsCount != 0)
                    return new ColumnInterface((owner.Consumer as TableElement).Columns[(owner.Consumer as TableElement).Columns.Count - 1]);
                return null;
            }

            public ColumnInterface insert(int index)
            {
                // Allowed positions are 0 through ColumnsCount, where ColumnsCount itself means
                // append. Anything outside that range returns null without adding.
                if (owner.ColumnsCount < index || index < 0)
                    return null;
                owner.AddColumn();

                // The appended column is bubbled left by adjacent swaps. Exchange(i, i-- - 1)
                // passes i and i-1 and then decrements i. For example, with 3 columns, insert(1)
                // appends index 3, swaps 3↔2 and then 2↔1, which leaves the new column at index 1.
                for (int i = owner.ColumnsCount - 1; i > index; (owner.Consumer as TableElement).Columns.Exchange(i, i-- - 1)) ;

                return new ColumnInterface((owner.Consumer as TableElement).Columns[index]);
            }

            public void remove(int index)
            {
                // No bounds check is done here, unlike rows.remove.
                owner.RemoveColumn(index);
            }

            protected override JSObject GetMember(JSObject name, bool fast, bool own)
            {
                int index = 0;
                if (int.TryParse(name.ToString(), out index))
                    return this[index];
                return base.GetMember(name, fast, own);
            }
        }

        /// <summary>
        /// Script view of the row collection, reached as table.rows.
        /// </summary>
        sealed class RowsInterface : CustomType
        {
            JavaScriptDataSource owner;

            public RowsInterface(JavaScriptDataSource owner)
            {
                this.owner = owner;
            }

            public RowInterface this[int index]
            {
                get
                {
                    return new RowInterface((owner.Consumer as TableElement).Rows[index]);
                }
            }

            public RowInterface add()
            {
                owner.AddRow();
                return new RowInterface((owner.Consumer as TableElement).Rows[(owner.Consumer as TableElement).Rows.Count - 1]);
            }

            public RowInterface insert(int index)
            {
                if (owner.RowsCount < index || index < 0)
                    return null;
                // Uses the same append-then-bubble scheme as column insert. Index RowsCount
                // appends, and negative or larger values return null.
                owner.AddRow();

                for (int i = owner.RowsCount - 1; i > index; (owner.Consumer as TableElement).Rows.Exchange(i, i-- - 1)) ;

                return new RowInterface((owner.Consumer as TableElement).Rows[index]);
            }

            public bool remove(int index)
            {
                // Returns false for an out-of-range index instead of removing, so scripts can test
                // the result.
                if (index < 0 || index >= owner.RowsCount)
                    return false;
                owner.RemoveRow(index);
                return true;
            }

            public int count
            {
                get
                {
                    return owner.RowsCount;
                }
            }

            protected override JSObject GetMember(JSObject name, bool fast, bool own)
            {
                int index = 0;
                if (int.TryParse(name.ToString(), out index))
                    return this[index];
                return base.GetMember(name, fast, own);
            }
        }

        /// <summary>
        /// Root object bound to the script's global "table". columns and rows return new wrappers
        /// on every access.
        /// </summary>
        sealed class TableInterface : CustomType
        {
            JavaScriptDataSource owner;

            public ColumnsInterface columns { get { return new ColumnsInterface(owner); } }
            public RowsInterface rows { get { return new RowsInterface(owner); } }

            public void clear()
            {
                // Columns are removed first, and each loop always takes the last one so the
                // remaining indices stay valid.
                while (owner.ColumnsCount > 0)
                    owner.RemoveColumn(owner.ColumnsCount - 1);
                while (owner.RowsCount > 0)
                    owner.RemoveRow(owner.RowsCount - 1);
            }

            protected override JSObject GetMember(JSObject name, bool forWrite, bool own)
            {
                var index = NiL.JS.Core.Tools.JSObjectToNumber(name);
                // A numeric member name reads as a row, so table[i] is the same as table.rows[i].
                if (index.ValueType == JSObjectType.Int)
                    return rows[(Int32)index.Value];
                return base.GetMember(name, forWrite, own);
            }

            public TableInterface(JavaScriptDataSource owner)
            {
                this.owner = owner;
            }
        }

        #endregion

        /// <summary>
        /// Proxy of the TableInterface, created once on first handler call and reused after
        /// recompiles; it is not serialized, so it is recreated after deserialization.
        /// </summary>
        [NonSerialized]
        NiL.JS.Core.JSObject _tinterface;
        /// <summary>
        /// Not serialized, so it is false after deserialization; this is what lets
        /// OnDeserialization subscribe again.
        /// </summary>
        [NonSerialized]
        bool subscribed;
        JSObject storage;

        /// <summary>
        /// Compiles code on first use and defines the globals Storage and Consumer in the new
        /// context. Consumer is defined only if a consumer is attached at compile time.
        /// </summary>
        NiL.JS.Script script
        {
            get
            {
                if (_script == null)
                {
                    _script = new Script(code);
                    _script.Context.DefineVariable("Storage").Assign(storage);
                    if (Consumer != null)
                        _script.Context.DefineVariable("Consumer").Assign(NiL.JS.Core.TypeProxing.TypeProxy.Proxy(Consumer));
                }
                return _script;
            }
        }

        [NonSerialized]
        Script _script;
        [NonSerialized]
        DataSourceFeature[] features;
        /// <summary>
        /// Built once per instance from the base features plus Edit script and Recalc. It is not
        /// serialized, so a deserialized instance rebuilds it.
        /// </summary>
        public override DataSourceFeature[] Features 
        { 
            get 
            {
                var res = features;
                if (res == null)
                {
                    var flist = new List<DataSourceFeature>(base.Features);
                    flist.Add(new ScriptEditFeature(this));
                    flist.Add(new RecalcFeature(this));
                    res = features = flist.ToArray();
                }
                return res;
            } 
        }

        string code;

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                // Changing the code drops the compiled script, so the next handler call
                // recompiles. Setting the same text keeps the existing compilation and context.
                if (code != value)
                {
                    _script = null;
                    code = value;
                }
            }
        }

        readonly string[] numCache = new string[] { "0", "1", "2", "3", "4" };

        public JavaScriptDataSource()
            : base()
        {
            // Storage is created only here, so every compile of the script shares the same Storage
            // object.
            storage = new _Storage();
            // The default program declares empty onRecalc, onObjectAppended, onObjectChanged and
            // onObjectErased. It has no onCellValueChanged, so cell edits call nothing until the
            // user adds that function.
            Code = "function onRecalc()\r\n{\r\n\t\r\n}\r\n\r\nfunction onObjectAppended(objectId)\r\n{\r\n\t\r\n}\r\n\r\nfunction onObjectChanged(objectId)\r\n{\r\n\t\r\n}\r\n\r\nfunction onObjectErased(objectId)\r\n{\r\n\t\r\n}";
        }

        /// <summary>
        /// Calls the top-level function called name if the script declares one, and otherwise does
        /// nothing. Each call first rebinds "table" and then searches the root variables for a
        /// function-expression initializer with that name.
        /// </summary>
        void callHandler(string name, params object[] args)
        {
            NiL.JS.BaseLibrary.Function handler = null;
            script.Context.DefineVariable("table").Assign(_tinterface ?? (_tinterface = NiL.JS.Core.TypeProxing.TypeProxy.Proxy(new TableInterface(this))));
            for (int i = 0; i < script.Root.Variables.Length; i++)
            {
                if (script.Root.Variables[i].Inititalizator is NiL.JS.Expressions.FunctionExpression && (script.Root.Variables[i].Inititalizator as NiL.JS.Expressions.FunctionExpression).Name == name)
                {
                    // A function object is made from the expression in the current script context,
                    // so it sees the Storage, Consumer and table globals defined there.
                    handler = (script.Root.Variables[i].Inititalizator as NiL.JS.Expressions.FunctionExpression).MakeFunction(script.Context);
                    break;
                }
            }
            if (handler != null)
            {
                var prms = new NiL.JS.Core.Arguments();
                // The arguments object is given an explicit length so the function's
                // arguments.length matches args. Each argument is passed as a type proxy of the
                // .NET value.
                prms.DefineMember("length").Assign(args.Length);
                for (int i = 0; i < args.Length; i++)
                    prms[i] = NiL.JS.Core.TypeProxing.TypeProxy.Proxy(args[i]);
                handler.Invoke(prms);
            }
        }

        /// <summary>
        /// Subscribes once and sets subscribed, so Dispose unsubscribes these handlers.
        /// </summary>
        protected override void OnAttached(IDataSourceConsumer consumer)
        {
            // Guards against subscribing twice when attached to several consumers or attached
            // again.
            if (subscribed)
                return;
            Pelvira.AplicationServices.GlobalEvents.ObjectAppended += GlobalEvents_ObjectAppended;
            Pelvira.AplicationServices.GlobalEvents.ObjectChanged += GlobalEvents_ObjectChanged;
            Pelvira.AplicationServices.GlobalEvents.ObjectErased += GlobalEvents_ObjectErased;
            subscribed = true;
        }

        void GlobalEvents_ObjectErased(object sender, Pelvira.AplicationServices.ObjectEventArgs e)
        {
            callHandler("onObjectErased", e.ObjectId);
        }

        void GlobalEvents_ObjectChanged(object sender, Pelvira.AplicationServices.ObjectEventArgs e)
        {
            callHandler("onObjectChanged", e.ObjectId);
        }

        void GlobalEvents_ObjectAppended(object sender, Pelvira.AplicationServices.ObjectEventArgs e)
        {
            callHandler("onObjectAppended", e.ObjectId);
        }

        [OnDeserialized]
        void OnDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            // Event subscriptions are not serialized, so a deserialized instance subscribes here;
            // OnAttached would return early only if subscribed were already true.
            if (!subscribed)
            {
                Pelvira.AplicationServices.GlobalEvents.ObjectChanged += GlobalEvents_ObjectChanged;
                Pelvira.AplicationServices.GlobalEvents.ObjectAppended += GlobalEvents_ObjectAppended;
                Pelvira.AplicationServices.GlobalEvents.ObjectErased += GlobalEvents_ObjectErased;
                subscribed = true;
            }
        }

        public JavaScriptDataSource(string code)
            : this()
        {
            // Replaces the default template set by the chained constructor. If the text differs,
            // the compiled script is cleared.
            Code = code;
        }

        /// <summary>
        /// Unsubscribes what attachment or deserialization subscribed; it is also called from the
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            if (subscribed)
            {
                Pelvira.AplicationServices.GlobalEvents.ObjectChanged -= GlobalEvents_ObjectChanged;
                Pelvira.AplicationServices.GlobalEvents.ObjectAppended -= GlobalEvents_ObjectAppended;
                Pelvira.AplicationServices.GlobalEvents.ObjectErased -= GlobalEvents_ObjectErased;
                subscribed = false;
            }
        }

        ~JavaScriptDataSource()
        {
            Dispose();
        }

        internal void OnCellValueChanged(string value)
        {
            // Reached from ObservedItem.BackValue, which passes the new back value to the script
            // as its only argument.
            callHandler("onCellValueChanged", value);
        }

        public override DataSourceFeature GetScpecificFeature(Type featureType)
        {
            // Returns a new Edit script feature on each call, not the one cached in Features.
            if (typeof(ScriptEditFeature) == featureType)
            {
                return new ScriptEditFeature(this);
            }
            return base.GetScpecificFeature(featureType);
        }



        public void Recalc()
        {
            callHandler("onRecalc");           
        }
    }
}

/*
 * Code-behind for a WPF dialog where the user builds a list of sort passes, each holding one flag
 * per table column. The control owns a TablePostprocessManagerVM and uses it as its DataContext. A
 * hosted Windows Forms HorizontalCordLine header follows the view model's ColumnsCount through
 * PropertyChanged, and follows the horizontal scroll offset. The Add button opens a menu whose
 * choice appends a pass. OK and Cancel set DialogResult on the parent and close it, so the control
 * must sit directly inside a Window.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Markup;
using Renlelia.Entities;

namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// Логика взаимодействия для TablePostprocessManager.xaml
    /// </summary>
    public partial class TablePostprocessManager : System.Windows.Controls.UserControl
    {
        TablePostprocessManagerVM viewModel = new TablePostprocessManagerVM();
        HorizontalCordLine horizontalCordLine;
        public TablePostprocessManagerVM ViewModel { get { return viewModel; }  }
        /// <summary>
        /// Set this before adding passes, because each pass sizes its column flags from the count
        /// at creation.
        /// </summary>
        public int ColumnsCount { 
            get { return viewModel.ColumnsCount; }
            set { viewModel.ColumnsCount = value; }
        }
        public TablePostprocessManager()
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
  
        }

        private void StackPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var data = (sender as System.Windows.Controls.Control).DataContext;
        }

        private void WindowsFormsHost_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The header is taken from the host's child once, on the first data context change,
            // and reused afterwards.
            if (horizontalCordLine == null)
            {
                var wfh = sender as WindowsFormsHost;
                horizontalCordLine = wfh.Child as HorizontalCordLine;
            }
            // Subscribing the new model and unsubscribing the old one lets only the current view
            // model push column counts to the header.
            if (e.NewValue != null)
            {
                horizontalCordLine.DefaultItemsCount = (e.NewValue as TablePostprocessManagerVM).ColumnsCount;
                (e.NewValue as TablePostprocessManagerVM).PropertyChanged += hcl_ColumnsCountChanged;
            }
            if (e.OldValue != null)
               ( e.OldValue as TablePostprocessManagerVM).PropertyChanged -= hcl_ColumnsCountChanged;
            
        }

        private void hcl_ColumnsCountChanged(object s, PropertyChangedEventArgs e)
        {
            // Only ColumnsCount changes resize the header, and every other property name is
            // ignored.
            if (e.PropertyName == "ColumnsCount")
            {
                horizontalCordLine.DefaultItemsCount = viewModel.ColumnsCount;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Copying the scroll offset makes the Forms header scroll along with the WPF content.
            horizontalCordLine.Offset = (float)e.HorizontalOffset;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // The item Names, not the Russian captions, tell cms_ItemClicked which sort was
            // chosen.
            ContextMenuStrip cms = new ContextMenuStrip { Items = { new ToolStripMenuItem("По возрастанию") { Name = "ascending" }, new ToolStripMenuItem("По убыванию") { Name = "descending" } } };
            cms.ItemClicked += cms_ItemClicked;
            cms.Show(Cursor.Position);
        }

        void cms_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var name = e.ClickedItem.Name;
            // An unknown item name adds no pass.
            switch (name)
            {
                case "ascending": viewModel.Passes.Add(new TablePostPassModel(viewModel) { Operation = TablePostOperation.SortAscending }); return;
                case "descending": viewModel.Passes.Add(new TablePostPassModel(viewModel) { Operation = TablePostOperation.SortDescending }); return;                   
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The parent must be a Window opened with ShowDialog, because setting DialogResult
            // otherwise throws.
            var parent = this.Parent as Window;
            parent.DialogResult = true;
            parent.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var parent = this.Parent as Window;
            parent.DialogResult = false;
            parent.Close();
        }

        /// <summary>
        /// Wraps a value so each item in a collection can raise its own change notice. Setting
        /// Value always raises PropertyChanged, even for an equal value. The implicit conversions
        /// let code add plain values, as SelectedColumns.Add(false) does, and read them back as T.
        /// </summary>
        public sealed class PrimitiveContainer<T> : INotifyPropertyChanged
        {
            T value;
            public T Value
            {
                get { return value; }
                set
                {
                    this.value = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                    }
                }
            }
            public PrimitiveContainer(T value)
            {
                this.value = value;
            }
            public static implicit operator T(PrimitiveContainer<T> source)
            {
                return source.value;
            }
            public static implicit operator PrimitiveContainer<T>(T source)
            {
                return new PrimitiveContainer<T>(source);
            }
            public override string ToString()
            {
                return value.ToString();
            }

            public event PropertyChangedEventHandler PropertyChanged;

        }
        /// <summary>
        /// One pass holds an operation and one flag per column. The flags are sized from the view
        /// model's ColumnsCount only when the pass is built, and a later ColumnsCount change leaves
        /// them as they are.
        /// </summary>
        public sealed class TablePostPassModel : INotifyPropertyChanged
        {
            private TablePostOperation operation;
            public ObservableCollection<PrimitiveContainer<bool>> SelectedColumns
            {
                get;
                internal set;
            }
            public TablePostOperation Operation
            {
                get { return operation; }
                set
                {
                    // PropertyChanged fires only when the operation actually changes.
                    if (value != operation)
                    {
                        operation = value;
                        propertyChanged("Operation");
                    }
                }

            }
            public TablePostPassModel(TablePostprocessManagerVM model)
            {
                SelectedColumns = new ObservableCollection<PrimitiveContainer<bool>>();
                // With ColumnsCount 3, this adds three false flags, so every column starts
                // unselected.
                for (int i = 0; i < model.ColumnsCount; i++)
                {
                    SelectedColumns.Add(false);
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            void propertyChanged(string name)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        /// <summary>
        /// Shared state of the dialog. Passes is created once and never replaced, so bindings to it
        /// stay attached. ColumnsCount raises PropertyChanged on every set, even with the same
        /// value, and the control relies on that to resize the header.
        /// </summary>
        public sealed class TablePostprocessManagerVM : INotifyPropertyChanged
        {
            private int columnsCount;
            public ObservableCollection<TablePostPassModel> Passes
            {
                get;private set;
            }
            public int ColumnsCount
            {
                get => columnsCount; set
                {
                    columnsCount = value;
                    propertyChanged("ColumnsCount");
                }
            }
            public TablePostprocessManagerVM()
            {
                Passes = new ObservableCollection<TablePostPassModel>();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            void propertyChanged(string name)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }

        }
    }

}

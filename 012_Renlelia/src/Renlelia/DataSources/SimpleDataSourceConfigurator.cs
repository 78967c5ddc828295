using System.Windows.Forms;
using Renlelia.DataSources.Features;

namespace Renlelia.DataSources
{
    /// <summary>The configuration panel of a simple data source: the numbers of its rows and columns.</summary>
    public class SimpleDataSourceConfigurator : UserControl, IConfigurationControl
    {
        readonly SimpleDataSource dsource;
        readonly NumericUpDown rows = new NumericUpDown { Maximum = 10000, Dock = DockStyle.Top };
        readonly NumericUpDown columns = new NumericUpDown { Maximum = 1000, Dock = DockStyle.Top };

        public SimpleDataSourceConfigurator(SimpleDataSource dsource)
        {
            this.dsource = dsource;
            rows.Value = dsource.RowsCount;
            columns.Value = dsource.ColumnsCount;
            Controls.Add(rows);
            Controls.Add(new Label { Text = "Rows", Dock = DockStyle.Top });
            Controls.Add(columns);
            Controls.Add(new Label { Text = "Columns", Dock = DockStyle.Top });
        }

        /// <summary>Makes the data source anew with the rows and columns asked for (its values are dropped).</summary>
        public void Accept()
        {
            dsource.Reset((int)rows.Value, (int)columns.Value);
        }

        public void Cancel()
        {
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.AplicationServices;

namespace Renlelia.DataSources.Features
{
    /// <summary>
    /// A tool that a data source offers to the table that shows it (a button, a menu item): its
    /// name, picture and place, and the action it performs on the data source.
    /// </summary>
    [Serializable]
    public abstract class DataSourceFeature
    {
        protected DataSourceFeature(DataSource target)
        {
            Target = target;
        }

        /// <summary>The data source the feature works on.</summary>
        public DataSource Target { get; private set; }

        public abstract string Name { get; }

        public virtual FeatureFlags Flags
        {
            get { return FeatureFlags.None; }
        }

        public virtual bool IsAvailible
        {
            get { return true; }
        }

        public virtual Image Image
        {
            get { return null; }
        }

        /// <summary>Performs the feature's action; returns what the table does after it (an AfterFeatureAction), or null.</summary>
        public abstract object Activate(object prm);
    }

    /// <summary>The configuration of a data source: its control, shown in a dialog.</summary>
    [Serializable]
    public abstract class ConfigurationFeature : DataSourceFeature
    {
        protected ConfigurationFeature(DataSource target)
            : base(target)
        {
        }

        /// <summary>A new configuration control of the data source.</summary>
        public abstract IConfigurationControl ConfigurationControl { get; }

        /// <summary>Shows the configuration control in a dialog: OK accepts it and the table reloads, Cancel cancels it.</summary>
        public override object Activate(object prm)
        {
            IConfigurationControl control = ConfigurationControl;
            using (Form form = new Form { Text = Name, AutoSize = true })
            {
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                ((Control)control).Dock = DockStyle.Fill;
                form.Controls.Add((Control)control);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(McContext.MainWindow()) == DialogResult.OK)
                {
                    control.Accept();
                    return AfterFeatureAction.Reload;
                }
                control.Cancel();
                return AfterFeatureAction.None;
            }
        }
    }
}

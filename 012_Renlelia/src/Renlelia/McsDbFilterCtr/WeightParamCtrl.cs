using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pelvira.Controls.McsPropertyGrid.Base;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace Renlelia.McsDbFilterCtr
{
    /// <summary>
    /// The schema of a product in the catalogue filter: its picture (the imgfilterctrl of the
    /// product's filter_props) above the fields of the properties that the picture names, which
    /// are edited here rather than in the filter's grid. Written from its caller
    /// (McsDBFilterCtl): no file held it.
    /// </summary>
    public class WeightParamCtrl : UserControl
    {
        private readonly PictureBox m_picture = new PictureBox();
        private readonly McsPropertyGrid m_grid = new McsPropertyGrid();
        private string[] m_targetNames;

        public WeightParamCtrl()
        {
            m_picture.Dock = DockStyle.Top;
            m_picture.Height = 150;
            m_picture.SizeMode = PictureBoxSizeMode.Zoom;
            m_grid.Dock = DockStyle.Fill;
            m_grid.HelpVisible = false;
            m_grid.ToolbarVisible = false;
            m_grid.UseOnlyTargetProperties = true;
            m_grid.PropertiesValueChanged += OnGridValueChanged;
            Controls.Add(m_grid);
            Controls.Add(m_picture);
        }

        /// <summary>A property shown on the schema changed.</summary>
        public event PropertiesValueChangedEventHandler PropertyChanged;

        /// <summary>The picture of the schema.</summary>
        public Image Image
        {
            get { return m_picture.Image; }
            set { m_picture.Image = value; }
        }

        /// <summary>The file that the picture was read from, or null.</summary>
        public string ImageSourceName { get; set; }

        /// <summary>The object whose properties the schema shows.</summary>
        public object SelectedObject
        {
            get { return m_grid.SelectedObject; }
            set { m_grid.SelectedObject = value; }
        }

        /// <summary>The names of the properties that the schema shows.</summary>
        public string[] TargetPropertiesNames
        {
            get { return m_targetNames; }
            set
            {
                m_targetNames = value;
                m_grid.TargetPropertiesNames = value == null ? null : new List<string>(value);
            }
        }

        /// <summary>Reads the picture of the schema from a file (its folder and name); none when there is no such file.</summary>
        public void SetImageSource(string path, string name)
        {
            string file = string.IsNullOrEmpty(name) ? path : Path.Combine(path ?? string.Empty, name);
            Image old = m_picture.Image;
            m_picture.Image = null;
            if (old != null)
                old.Dispose();
            ImageSourceName = null;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return;
            using (Image read = Image.FromFile(file))
                m_picture.Image = new Bitmap(read);
            ImageSourceName = file;
        }

        private void OnGridValueChanged(object sender, PropertiesValueChangedEventArgs e)
        {
            PropertiesValueChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}

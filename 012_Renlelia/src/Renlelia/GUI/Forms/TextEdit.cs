/*
 * Minimal RTF editor form built from a rich edit control and a toolbar. Open reads a chosen file
 * whole as text and loads it as RTF. Save writes the current RTF text to a chosen file.
 */
using System;
using System.Windows.Forms;
using Renlelia.GUI.Controls;

namespace Renlelia.GUI.Forms
{
    public partial class TextEdit : Form
    {
        public TextEdit()
        {
            InitializeComponent();
            // Replaces the designer's initial content with a single empty paragraph.
            richEdit1.Rtf = @"{\rtf1 \par}";
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            if (file.ShowDialog() == DialogResult.OK)
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(file.OpenFile()))
                {
                    // The file's whole text is handed to the control as RTF markup.
                    richEdit1.Rtf = reader.ReadToEnd();
                }
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog file = new SaveFileDialog();
            if (file.ShowDialog() == DialogResult.OK)
            {
                System.IO.Stream stream = file.OpenFile();
                System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
                writer.Write(richEdit1.Rtf);
                // Closing the writer flushes the buffered RTF text into the file.
                writer.Close();
                stream.Close();
            }
        }
    }
}

/*
 * Sends script console output to the application's debug output and adds the loadjs command. At
 * start-up a console logger's Added event is hooked, so each line it collects is written as a
 * simple debug message and then removed. The loadjs command lets the user pick a .js file and runs
 * its text as a NiL.JS script, showing any exception in an error box.
 */
using System;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;

namespace Renlelia.Scripting.JavaScript
{
    public class JSInitializator : IExtensionApplication
    {
        public void Initialize()
        {
            new Renlelia.Console.ConsoleLogger().Added += new EventHandler(consoleWrite);
        }

        private void consoleWrite(object sender, EventArgs e)
        {
            try
            {
                var s = sender as Renlelia.Console.ConsoleLogger;

                var lines = s.Lines;

                for (int i = 0; i < lines.Count; i++)
                {
                    McContext.DebugOutputMessage(lines[i], McContext.DebugMessageTypeEnum.Simple);
                }

                // Clearing after output keeps each line from being written again on the next Added
                // event.
                lines.Clear();
            }
            catch
            {
            }
        }

        public void Terminate()
        {

        }

        [CommandMethod("loadjs", CommandFlags.NoInternalLock)]
        public static void ShowOpenDialog()
        {

            var openDialog = new OpenFileDialog();

            openDialog.DefaultExt = "js";
            openDialog.Filter = "JS files (*.js)|*.js";

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    var f = new System.IO.StreamReader(openDialog.OpenFile());
                
                    new NiL.JS.Script(f.ReadToEnd()).Invoke();
                }
                catch (Exception e)
                {
                    // The box uses the exception's type name as its caption and its message as its
                    // text.
                    MessageBox.Show(e.Message, e.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}

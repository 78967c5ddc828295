using System;
using System.Windows.Forms;

namespace TestSQL
{
    // The start of TestSQL: its form.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }
    }
}

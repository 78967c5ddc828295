/*
 * Runs help for the stored help id, passing the handle of the window given as the command
 * parameter.
 */
namespace McKM.UI.ViewModels
{
    using System;

    using Pelvira.Wpf.ViewModels.Commands;
    using Pelvira;
    using Pelvira.AplicationServices;

    public class HelpCommand : CommandItem
    {
        private string m_HelpID = string.Empty;

        /// <summary>
        /// Passes the localized Help label and 0 to the base command.
        /// </summary>
        public HelpCommand(string helpID) : base(McKM.Resources.Strings.Help, 0) 
        {
            m_HelpID = helpID; 
        }

        public override void Execute(object parameter)
        {
            IntPtr hWndParent = IntPtr.Zero;
            // A parameter that is not a WPF window leaves a zero handle.
            if (parameter is System.Windows.Window)
                hWndParent = new System.Windows.Interop.WindowInteropHelper((System.Windows.Window)parameter).Handle;

            McContext.CallHelp(HelpID, hWndParent);
        }

        public string HelpID
        {
            get { return m_HelpID; }
        }
    }
}

/*
 * Calls the gate's options service for the stored options id, passing the handle of the window
 * given as the command parameter.
 */
namespace McKM.UI.ViewModels
{
    using System;

    using Pelvira.Wpf.ViewModels.Commands;

    using Renlelia.Gate;

    public class OptionsCommand : CommandItem
    {
        private string m_strOptionsID = string.Empty;
        
        /// <summary>
        /// Passes the localized Options label and 72 to the base command.
        /// </summary>
        public OptionsCommand(string optionsID) : base(McKM.Resources.Strings.Options, 72)
        {
            m_strOptionsID = optionsID;
        }

        public override void Execute(object parameter)
        {
            IntPtr hWndParent = IntPtr.Zero;
            // A parameter that is not a WPF window leaves a zero handle.
            if (parameter is System.Windows.Window)
                hWndParent = new System.Windows.Interop.WindowInteropHelper((System.Windows.Window)parameter).Handle;

            IMGate.Gate.CallService(IMGate.ContextServiceType.Options, OptionsID, hWndParent);
        }

        public string OptionsID
        {
            get { return m_strOptionsID; }
        }
    }
}

using System.Windows.Forms;

namespace Pelvira.AplicationServices
{
  // The application's name and the modal dialogs that plug-ins show over the host's main window.
  public static partial class McContext
  {
    /// <summary>The name of the application, as its title bars and message boxes show it.</summary>
    public static string ApplicationName()
    {
      return ApplicationID.ToString();
    }

    /// <summary>Shows a form as a modal dialog over the host's main window.</summary>
    public static DialogResult ShowModalDialog(Form form)
    {
      return form.ShowDialog(MainWindow());
    }
  }
}

using System.Windows.Forms;

using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Controls
{
  using Pelvira.Architecture.Globals;

  /// <summary>
  ///   Владелец объекта типа <see cref="ArchWpfControlHostBase"/>.
  /// </summary>
  internal class ArchitecturePanelProvider
  {
    #region Private Fields

    private ArchWpfControlHostBase _panel;

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    ///   Вернуть объект типа <see cref="ArchWpfControlHostBase"/>.
    /// </summary>
    public ArchWpfControlHostBase GetArchWpfControlHost()
    {
      // The host is created lazily on the first call and the same instance is returned afterwards.
      if (this._panel == null)
      {
        if (IsAutocad2007())
          this._panel = new ArchitecturePanelForAutocad2007();
        else
          this._panel = new ArchitecturePanel();
      }

      return this._panel;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    ///   Только для версии Autocad 2007 нужно включить горизонтальный скролбар на дереве панели "Навигатор".
    /// </summary>
    private bool IsAutocad2007()
    {
      // Both the platform ID and the "R17." product version prefix must match before the
      // 2007-specific panel is chosen.
      return System.Convert.ToInt32(McContext.PlatformID) == 4096 &&
        Application.ProductVersion.StartsWith("R17.");
    }

    #endregion Private Methods
  }
}

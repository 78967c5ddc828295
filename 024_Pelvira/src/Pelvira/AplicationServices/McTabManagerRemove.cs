using Pelvira.DataServices;

namespace Pelvira.AplicationServices
{
  public partial class McTabManager
  {
    /// <summary>Takes a sheet out of the panels (with its name); false if it is not there.</summary>
    public bool Remove(IMgdBaseDialog sheet)
    {
      if (sheet == null || !m_Sheets.Remove(sheet))
        return false;
      m_SheetNames.Remove(sheet);
      return true;
    }
  }
}

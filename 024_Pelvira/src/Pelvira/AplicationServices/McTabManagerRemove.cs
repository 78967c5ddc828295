using Pelvira.DataServices;

namespace Pelvira.AplicationServices
{
  public partial class McTabManager
  {
    /// <summary>Takes a sheet out of the panels; false if it is not there.</summary>
    public bool Remove(IMgdBaseDialog sheet)
    {
      return sheet != null && m_Sheets.Remove(sheet);
    }
  }
}

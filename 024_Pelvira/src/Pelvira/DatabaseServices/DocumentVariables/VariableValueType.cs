using System.Windows.Forms;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices.DocumentVariables
{
  /// <summary> 
  /// Тип значения переменной
  /// </summary>
  public enum VariableValueType
  {
		/// <summary>
		/// Count (3) is one past the last kind; Angular is 1 and Distance is 2.
		/// </summary>
		User = 0,
		Distance = 2,
		Angular = 1,
		Count = 3
  }
}

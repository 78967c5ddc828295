/*
 * Flags for the kind of a document variable; All is 0x1F, the five low bits, so it holds every
 * named kind.
 */
using System;
using System.Windows.Forms;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices.DocumentVariables
{
  /// <summary> 
  /// Тип описания переменной
  /// </summary>
  [Flags]
  public enum DocumentVariableType
  {
    Unknown = 0x00000000,
		User = 0x00000001,
		Dim2DConstraint = 0x00000002,
		Model3D = 0x00000004,
		Reference = 0x00000008,
		All = 0x0000001F
  }
}

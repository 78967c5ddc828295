using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Interface entity could be constrainted
  /// </summary>
  public interface IMc3dConstraintApplicable
  {
    /// <summary>
    /// Get list of applied 3d constraints
    /// </summary> 
    /// <returns> 
    /// List of 3d constraints. 
    /// </returns> 
    List<Mc3dConstraint> GetAttached3dConstraints();

    /// <summary>
    /// Check statement entity could be constrainted
    /// </summary>
    bool CanBeConstrainted { [return: MarshalAs(UnmanagedType.U1)] get; }
  }
}

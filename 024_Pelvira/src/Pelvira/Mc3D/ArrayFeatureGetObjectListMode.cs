namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Modes of pattern features GetObjectList function
  /// </summary>
  public enum ArrayFeatureGetObjectListMode
  {
    /// <summary>
    /// Return only solid items included in pattern
    /// </summary>
    WholeSolidsOnly = 1,
    /// <summary>
    /// Return only features included in pattern
    /// </summary>
    FeaturesOnly = 4,
    /// <summary>
    /// Return children for whole solids
    /// </summary>
    ChildrenForWholeSolids = 2,
    /// <summary>
    /// Return only whole solids and their children
    /// </summary>
    WholeSolidsAndTheirChildren = 3,
    /// <summary>
    /// Return only whole solids and features
    /// </summary>
    WholeSolidsAndFeatures = 5,
    /// <summary>
    /// Return all objects
    /// </summary>
    All = 7,
  }
}

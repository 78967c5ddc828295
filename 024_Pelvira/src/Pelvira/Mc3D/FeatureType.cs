namespace Pelvira.Mc3D 
{
  public enum FeatureType
  {
    /// <summary>
    /// Undefined is 0, so default(FeatureType) means no operation; the values from 1 to 10 name the
    /// operations.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Extrusion
    /// </summary>
    Extrude = 1,
    /// <summary>
    /// Revolve operation
    /// </summary>
    Revolve = 2,
    /// <summary>
    /// Extrude along path
    /// </summary>
    ExtrudeAlongPath = 3,
    /// <summary>
    /// Rectangular pattern operation
    /// </summary>
    RectangularPattern = 4,
    /// <summary>
    /// Circular pattern operation
    /// </summary>
    CircularPattern = 5,
    /// <summary>
    /// Mirror pattern operation
    /// </summary>
    MirrorPattern = 6,
    /// <summary>
    /// Offset operation
    /// </summary>
    Offset = 7,
    /// <summary>
    /// Chamfer operation
    /// </summary>
    Chamfer = 8,
    /// <summary>
    /// Fillet
    /// </summary>
    Fillet = 9,
    /// <summary>
    /// Loft operation
    /// </summary>
    Loft = 10,
  }
}

using System;

namespace Pelvira
{
  /// <summary>
  /// A place on an object's geometry: the object, the parameter along its geometry, the
  /// geometry's marker (-1 for none) and the object's own data for the place.
  /// </summary>
  [Serializable]
  public class McGeomParam
  {
    public McObjectId ID;
    public double Param;
    public int GSMarker = -1;
    public int Data;
    public string Name;

    public McGeomParam()
    {
    }

    public McGeomParam(McGeomParam other)
    {
      ID = other.ID;
      Param = other.Param;
      GSMarker = other.GSMarker;
      Data = other.Data;
      Name = other.Name;
    }

    /// <summary>Whether the parameter is on no object.</summary>
    public bool IsNull { get { return ID.IsNull; } }

    /// <summary>Clears the parameter.</summary>
    public void Purge()
    {
      ID = McObjectId.Null;
      Param = 0;
      GSMarker = -1;
      Data = 0;
      Name = null;
    }

    public override bool Equals(object obj)
    {
      McGeomParam other = obj as McGeomParam;
      return other != null && other.ID == ID && other.Param == Param && other.GSMarker == GSMarker && other.Data == Data;
    }

    public override int GetHashCode()
    {
      return ID.GetHashCode() ^ Param.GetHashCode() ^ GSMarker ^ Data;
    }
  }
}

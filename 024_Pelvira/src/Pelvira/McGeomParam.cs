using System;

namespace Pelvira
{
  /// <summary>
  /// A place on an object's geometry: the object, the parameter along its geometry, the
  /// geometry's marker (-1 for none) and the object's own data for the place.
  /// </summary>
  [Serializable]
  public class McGeomParam : IMcSerializable
  {
    public McObjectId ID;
    public double Param;
    public int GSMarker = -1;
    public long Data;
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
      return ID.GetHashCode() ^ Param.GetHashCode() ^ GSMarker ^ Data.GetHashCode();
    }

    /// <summary>
    /// The geometry of the object at the place: the piece a custom object gives with the point
    /// of the place, else the geometry the engine holds for the object; null without an object.
    /// </summary>
    public Geometry.EntityGeometry GetGeometry()
    {
      DatabaseServices.McEntity entity = ID.IsNull ? null : ID.GetObject() as DatabaseServices.McEntity;
      if (entity == null)
        return null;
      CustomObjectBase.McCustomBase custom = entity as CustomObjectBase.McCustomBase;
      Geometry.Point3d point = Geometry.Point3d.Origin;
      Geometry.EntityGeometry geometry = null;
      if (custom != null && custom.OnGetPointAtParam(ref point, this, ref geometry) >= 0 && (object)geometry != null)
        return geometry;
      return entity.DbEntity.HeldGeometry;
    }

    public hresult OnMcSerialization(McSerializationInfo info)
    {
      info.Add("ID", ID);
      info.Add("Param", Param);
      info.Add("GSMarker", GSMarker);
      info.Add("Data", Data);
      info.Add("Name", Name ?? string.Empty);
      return hresult.s_Ok;
    }

    public hresult OnMcDeserialization(McSerializationInfo info)
    {
      if (!info.GetValue("ID", out ID) || !info.GetValue("Param", out Param) || !info.GetValue("GSMarker", out GSMarker)
          || !info.GetValue("Data", out Data) || !info.GetValue("Name", out Name))
        return hresult.e_InvalidArg;
      return hresult.s_Ok;
    }
  }
}

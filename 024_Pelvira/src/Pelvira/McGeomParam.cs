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

    /// <summary>A copy of the place (its object, parameter, marker, data and name).</summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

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

    /// <summary>The point of the place on its object's geometry; false when the object tells none.</summary>
    public bool CalculatePoint(ref Geometry.Point3d point)
    {
      CustomObjectBase.McCustomBase custom = ID.IsNull ? null : ID.GetObject() as CustomObjectBase.McCustomBase;
      Geometry.EntityGeometry geometry = null;
      return custom != null && custom.OnGetPointAtParam(ref point, this, ref geometry) >= 0;
    }

    /// <summary>Writes the place to a stream.</summary>
    public hresult write(McStream stream)
    {
      bool ok = stream.PutId(ID) && stream.PutDouble(Param) && stream.PutInt(GSMarker) && stream.PutI64(Data) && stream.PutString(Name ?? string.Empty);
      return ok ? hresult.s_Ok : hresult.e_Fail;
    }

    /// <summary>Reads the place from a stream.</summary>
    public hresult read(McStream stream)
    {
      bool ok = stream.GetId(ref ID) && stream.GetDouble(out Param) && stream.GetInt(out GSMarker) && stream.GetI64(out Data) && stream.GetString(out Name);
      return ok ? hresult.s_Ok : hresult.e_Fail;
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

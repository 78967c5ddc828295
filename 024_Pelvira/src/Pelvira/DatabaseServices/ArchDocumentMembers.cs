using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DataServices;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // What the architecture asks of the documents: the working document and
  // the object whose area holds a point.

  public partial class McDocument
  {
    /// <summary>The document that new objects go to: the active one.</summary>
    public static McDocument WorkingDocument
    {
      get { return ActiveDocument; }
    }

    /// <summary>The box that holds every entity of the document that tells its bounds; null when none does.</summary>
    public BoundBlock BoundingBox
    {
      get
      {
        BoundBlock result = null;
        foreach (DrawingObject obj in Drawing.Objects)
        {
          McDbEntity entity = new McObjectId(obj.Id).GetObject() as McDbEntity;
          BoundBlock bound = entity == null ? null : entity.BoundingBox;
          if ((object)bound == null || !bound.IsValid)
            continue;
          result = (object)result == null ? new BoundBlock(bound) : result.MergeWith(bound);
        }
        return result;
      }
    }
  }

  public partial class InputJig
  {
    public partial class AreaManager
    {
      /// <summary>
      /// The object of the active document, of one of the classes, whose area (IAreaObject) holds
      /// the point; the last one added when several do; Null when none does.
      /// </summary>
      public static McObjectId GetAreaObjectAround(Point3d point, params Guid[] typeIds)
      {
        Drawing drawing = Database.Active;
        if (drawing == null)
          return McObjectId.Null;
        foreach (DrawingObject obj in drawing.Objects.Reverse())
        {
          McEntity entity = obj.Managed as McEntity;
          IAreaObject area = entity as IAreaObject;
          if (obj.Erased || area == null || !typeIds.Any(id => IsOfType(entity, id)))
            continue;
          List<Polyline3d> contours = area.GetArea();
          if (contours != null && contours.Count(contour => Encloses(contour, point)) % 2 == 1)
            return new McObjectId(obj.Id);
        }
        return McObjectId.Null;
      }

      /// <summary>Whether the entity is of the class, or of a class derived from it (whose static TypeID it is).</summary>
      internal static bool IsOfType(McEntity entity, Guid typeId)
      {
        if (entity.ClassID == typeId)
          return true;
        for (Type type = entity.GetType(); type != null; type = type.BaseType)
        {
          var field = type.GetField("TypeID", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly);
          var property = type.GetProperty("TypeID", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly);
          object id = field != null ? field.GetValue(null) : property != null ? property.GetValue(null, null) : null;
          if (id is Guid && (Guid)id == typeId)
            return true;
        }
        return false;
      }

      /// <summary>Whether a closed contour encloses the point in plan (crossings of a ray along X).</summary>
      private static bool Encloses(Polyline3d contour, Point3d point)
      {
        List<Point3d> points = new List<Point3d>();
        contour.GetSamplePoints(256, ref points);
        bool inside = false;
        for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
        {
          Point3d a = points[i], b = points[j];
          if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
            inside = !inside;
        }
        return inside;
      }
    }
  }
}

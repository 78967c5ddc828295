using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
    public partial class McEntity
    {
        /// <summary>
        /// The geometry that the entity shows: a standard object's own geometry, else the curves,
        /// lines and geometries that its OnDraw draws.
        /// </summary>
        public List<EntityGeometry> GeometryCache
        {
            get
            {
                List<EntityGeometry> list = new List<EntityGeometry>();
                DbGeometry geometric = this as DbGeometry;
                if (geometric != null)
                {
                    if (geometric.Geometry != null)
                        list.Add(geometric.Geometry);
                    return list;
                }
                GeometryBuilder dc = new GeometryBuilder();
                OnDraw(dc);
                foreach (GeometryBuilder.Primitive piece in dc.Drawn)
                {
                    Point3d[] line = piece.Geometry as Point3d[];
                    if (piece.Geometry is EntityGeometry)
                        list.Add((EntityGeometry)piece.Geometry);
                    else if (piece.Geometry is Curve3d)
                        list.Add(new EntityGeometry((Curve3d)piece.Geometry));
                    else if (line != null)
                        list.Add(new EntityGeometry(new LineSeg3d(line[0], line[1])));
                }
                return list;
            }
        }
    }
}

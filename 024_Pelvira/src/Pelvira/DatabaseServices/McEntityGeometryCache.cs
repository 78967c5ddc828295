using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
    public partial class McEntity
    {
        /// <summary>
        /// The geometry that the entity shows: a standard object's own geometry, else the pieces
        /// that its OnDraw draws (in the world: moved by the entity's own coordinate system).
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
                list = dc.GetContainer();
                // what the entity draws in its own coordinate system is shown in the world's
                Matrix3d ecs;
                if (GetECS(out ecs))
                    foreach (EntityGeometry piece in list)
                        piece.TransformBy(ecs);
                return list;
            }
        }
    }
}

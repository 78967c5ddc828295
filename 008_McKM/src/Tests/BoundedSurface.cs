/*
 * Holds a surface's geometry, its contour curves and, when the native layer has them, its 3D
 * images, and builds a block that bounds all contours. The three constructors fill these fields in
 * different ways: empty, from geometry passed in, or by looking up an object id. GetBound merges
 * the corner points of each contour's block and caches the result for the last orientation flag it
 * was asked for. Contains looks for a contour by its SubentId.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.AplicationServices;
using Pelvira.Mc3D;

namespace McKM.Tests {
    public class BoundedSurface {
        /// <summary>
        /// Together with isOrtho this keys the cache: bound is reused only once it has been
        /// computed and only for the same orientation.
        /// </summary>
        private bool boundIsCalc;
        private bool isOrtho;
        /// <summary> Прямоугольник, ограничивающий область. </summary>
        private BoundBlock bound;
        /// <summary> Графика плоскости. </summary>
        public EntityGeometry surfaseEnt;
        /// <summary> Список контуров. </summary>
        public List<EntityGeometry> curveEnts;
        /// <summary>
        /// Stays null when no image object is returned, and the parameterless constructor never
        /// sets it.
        /// </summary>
        public List<Image3d> images;

        /// <summary>
        /// Метод, вычисляющий прямоугольник, ограничивающий область.
        /// </summary>
        /// <param name="isOrthogonal"> Выбор варианта границы: <c>true</c> - ортогональный прямоугольник. </param>
        /// <returns>Возвращает прямоугольник в виде класса <c>BoundBlock</c>.</returns>
        public BoundBlock GetBound(bool isOrthogonal = false) {
            // Example: GetBound(true) twice returns the stored block, then GetBound(false)
            // recomputes and replaces it.
            if(boundIsCalc && isOrtho == isOrthogonal) {
                return bound;
            }
            isOrtho = isOrthogonal;
            List<Point3d> bounds = new List<Point3d>();
            // With no contours, Merge receives an empty point array.
            foreach(var v in curveEnts) {
                BoundBlock block;
                if(isOrtho) {
                    block = v.AsCurve().OrthoBoundBlock();
                }else {
                    block = v.AsCurve().boundBlock();
                }
                Point3d[] corners = block.GetCorners();
                bounds.AddRange(corners);
            }
            // The same flag drives the per-curve blocks and the merge.
            bound = BoundBlock.Merge(bounds.ToArray(), isOrthogonal);
            boundIsCalc = true;
            return bound;
        }

        public BoundedSurface() {
            surfaseEnt = new EntityGeometry();
            curveEnts = new List<EntityGeometry> ();
        }

        public BoundedSurface(EntityGeometry surface, List<EntityGeometry> curves) {
            surfaseEnt = surface;
            curveEnts = curves;
            McCxImage mcCxImage = McNativeGate.GetImageForObject(surface.SubentId, false);
            if (mcCxImage != null) {
                images = new List<Image3d>(mcCxImage.Get3dImages());
            }
        }

        public BoundedSurface(McObjectId id) {
            List<EntityGeometry> crvs = new List<EntityGeometry>();
            // Geometry of each linked entity becomes one contour.
            foreach(var v in Service.GetLinkedFEVsToObject(id, EntityGeomType.kSurfaceEntities, false)) {
                crvs.Add(new EntityGeometry(Service.GetFEVGeometry(v)));
            }
            EntityGeometry srf = Service.GetFEVGeometry(id);
            // The surface geometry is cloned before it is wrapped.
            surfaseEnt = new EntityGeometry((EntityGeometry)srf.Clone());
            curveEnts = crvs;
            McCxImage mcCxImage = McNativeGate.GetImageForObject(id, false);
            if (mcCxImage != null) {
                images = new List<Image3d>(mcCxImage.Get3dImages());
            }
        }

        public bool Contains(McObjectId crvId) {
            bool find = false;
            // The scan is linear and stops at the first match, so an empty list gives false.
            foreach (var v in curveEnts) {
                if(v.SubentId == crvId) {
                    find = true;
                    break;
                }
            }
            return find;
        }
    }
}

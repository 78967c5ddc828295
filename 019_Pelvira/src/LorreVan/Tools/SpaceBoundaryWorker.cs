using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace LorreVan.Tools
{
    /// <summary>
    /// Splits a room outline into stretches, each tagged with the wall or column whose footprint
    /// holds it, or with null where no element holds it. Element footprints are cached by IfcId
    /// until Reset is called.
    /// </summary>
    public class SpaceBoundaryWorker
    {
        private readonly Dictionary<int, Polyline3d> _footprintCache = new Dictionary<int, Polyline3d>();

        /// <summary>
        /// Картата <see cref="Tuple.Item2"/> отговаря на граници (контури) на помещението. 
        /// Ако за дадена крива <see cref="Tuple.Item1"/> съдържа референция към <see cref="MaterialElement"/>, 
        /// то тя условно може да се разглежда като граница, генерирана от този елемент, като разбира се в действителност елементи може да няма. 
        /// В противен случай, <see cref="Tuple.Item1"/> има стойност null, което означава че кривата е граница във вид на отвор.
        /// </summary>
        /// 
        /// <param name="roomOuterContour">Външен контур на помещението.</param>
        /// 
        /// <param name="possibleBoundingElements">Стени и колони, вероятно отграничаващи помещението.</param>
        /// 
        /// <param name="tol">За работа с геометрията.</param>
        public List<Tuple<MaterialElement, Polyline3d>> GetBorders(
            Polyline3d roomOuterContour, 
            IEnumerable<MaterialElement> possibleBoundingElements,
            Tolerance tol)
        {
            List<Tuple<MaterialElement, Polyline3d>> result = 
                new List<Tuple<MaterialElement, Polyline3d>>();

            var possibleElements = new List<MaterialElement>();

            foreach (var element in possibleBoundingElements)
            {
                List<Point3d> intersection;
                // Only elements whose footprint crosses the room outline are kept, and the
                // crossing points become vertices, so that later segments start and end at element
                // edges.
                if (GetElementContourUsingCache(element).IntersectWith(roomOuterContour, out intersection))
                {
                    // The outline is replaced by a copy with the new vertices, and each later
                    // element is intersected with this refined outline.
                    roomOuterContour = roomOuterContour.Insert(intersection, tol);
                    possibleElements.Add(element);
                }
            }

            // Clones are taken so that the segment list can be shrunk without touching the
            // outline's own segments.
            var unOwnedSegments = roomOuterContour.Segments.Select(segment => (Curve3d) segment.Clone()).ToList();

            // Elements are tried in their input order, and a segment claimed by an earlier element
            // is no longer offered to later ones. Where footprints overlap, the first element
            // wins.
            foreach (var element in possibleElements)
            {
                var elementFootprint = GetElementContourUsingCache(element);
                var elementOwnedSegments = new List<Curve3d>();

                foreach (var segment in unOwnedSegments)
                {
                    if (elementFootprint.ContainsInside(new Polyline3d(segment), tol, true))
                    {
                        elementOwnedSegments.Add(segment);
                    }
                }

                if (elementOwnedSegments.Count > 0)
                {
                    // Removal goes by reference, which works because the claimed segments are the
                    // same instances held in unOwnedSegments.
                    unOwnedSegments.RemoveAll(c => elementOwnedSegments.Contains(c));

                    // Adjacent segments claimed by one element are joined, so a single element can
                    // still produce several disjoint borders.
                    var concatenatedSegments = elementOwnedSegments.Concatenate(tol);
                    foreach (var concatenatedSegment in concatenatedSegments)
                    {
                        result.Add(new Tuple<MaterialElement, Polyline3d>(element, concatenatedSegment));
                    }
                }
            }

            // Whatever no element claimed is joined into null-tagged borders, which are the
            // openings.
            result.AddRange(unOwnedSegments.Concatenate(tol).Select(b => new Tuple<MaterialElement, Polyline3d>(null, b)));

            return result;
        }

        private Polyline3d GetElementContourUsingCache(MaterialElement element)
        {
            Polyline3d cachedValue;
            // Elements that share an IfcId share one cached footprint, even if their geometry
            // differs.
            if (!_footprintCache.TryGetValue(element.IfcId, out cachedValue))
            {
                cachedValue = element.Footprint.Outer;
                _footprintCache.Add(element.IfcId, cachedValue);
            }
            return cachedValue;
        }

        /// <summary>
        /// Call this when element geometry may have changed, because the cache is never refreshed
        /// on its own.
        /// </summary>
        public void Reset()
        {
            _footprintCache.Clear();
        }
    }
}

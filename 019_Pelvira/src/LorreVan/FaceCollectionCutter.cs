/*
 * Builds one outline from a set of face contours seen along a plane's normal. Each face is
 * projected onto the plane, and the closed projections are merged one at a time into a growing
 * contour. The outer polyline of that contour is returned. Only the face-merging strategy has a
 * branch that returns a result; any other selected algorithm throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using ifc = Xbim.Ifc4.Interfaces;

namespace LorreVan
{
    public class FaceCollectionCutter
    {
        private enum ContourAlgorithm
        {
            GiftWrapping,
            FaceContourMerging
        }

        /// <summary>
        /// Chooses the branch taken by PlaneProjectionContour.
        /// </summary>
        private ContourAlgorithm _contourConstructionAlgorithm = ContourAlgorithm.FaceContourMerging;

        public Polyline3d PlaneProjectionContour(IEnumerable<Contour> faces, Plane3d plane, double precision)
        {
            if (_contourConstructionAlgorithm == ContourAlgorithm.FaceContourMerging)
            {
                var contours = new List<Contour>();

                foreach (Contour fc in faces)
                {
                    // The projection runs along the plane's own normal. A projection whose outer
                    // boundary is not closed is dropped and never takes part in merging.
                    Contour cont = fc.Project(plane, plane.Normal,new Tolerance(precision));
                    if (cont.Outer.IsClosed())
                        contours.Add(cont);
                }

                // The first closed projection seeds the result. With no closed projection at all,
                // the method returns null.
                var resContour = contours.FirstOrDefault();
                if (resContour == null)
                    return null;

                contours.Remove(resContour);
                Contour mergedContours;
                // Each pass merges at most one contour and rescans from the start, since a contour
                // rejected earlier may touch the grown result. E.g. seed A with rest [C, B], where
                // C touches only B: pass one rejects C and merges B, pass two merges C, pass three
                // finds nothing and the loop ends.
                do
                {
                    mergedContours = null;
                    foreach (var cont in contours)
                    {
                        var cross_tol = new Tolerance(precision);
                        var res = resContour.MergeWith(cont, cross_tol);
                        if (res != null && res.Outer != null)
                        {
                            if (!res.Outer.IsClosed(cross_tol))
                                System.Diagnostics.Trace.TraceWarning("Merged contour is not closed.");
                            resContour = res;
                            mergedContours = cont;
                            break;
                        }
                    }
                    // Removal waits until after the foreach so the list is not changed while it is
                    // being enumerated.
                    if (mergedContours != null)
                        contours.Remove(mergedContours);
                }while (mergedContours != null);
                // Contours still left here never touched the merged result and are missing from
                // the returned outline.
                if(contours.Any())
                    System.Diagnostics.Trace.TraceWarning("Top looking faces' contours do not form connected space.");

                return resContour.Outer;
            }
            else
                switch (_contourConstructionAlgorithm)
                {
                    default:
                        throw new NotImplementedException();
                }
        }
    }
}

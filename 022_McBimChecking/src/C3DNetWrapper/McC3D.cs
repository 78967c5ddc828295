using System;
using System.Collections.Generic;
using NetC3D;
using Math = System.Math;
using Pelvira.Bim;

namespace McBimChecking.C3DNetWrapper
{
    /// <summary>
    /// Расстояния между габаритами и между объектами Ifc
    /// </summary>
    public static class McC3D
    {
        /// <summary>
        /// The distance between two boxes given by their min and max corners: along each axis the
        /// gap between them (none where they overlap), 0 for boxes that meet. A box to normalize
        /// may give its corners in any order.
        /// </summary>
        public static bool GetDistanceBetweenItemCubes(double leftMinX, double leftMinY, double leftMinZ, double leftMaxX, double leftMaxY, double leftMaxZ,
            bool leftNormalize, double rightMinX, double rightMinY, double rightMinZ, double rightMaxX, double rightMaxY, double rightMaxZ,
            bool rightNormalize, double tolerance, out double result)
        {
            double[] left = { leftMinX, leftMinY, leftMinZ, leftMaxX, leftMaxY, leftMaxZ };
            double[] right = { rightMinX, rightMinY, rightMinZ, rightMaxX, rightMaxY, rightMaxZ };
            double sum = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                double lMin = leftNormalize ? Math.Min(left[axis], left[axis + 3]) : left[axis];
                double lMax = leftNormalize ? Math.Max(left[axis], left[axis + 3]) : left[axis + 3];
                double rMin = rightNormalize ? Math.Min(right[axis], right[axis + 3]) : right[axis];
                double rMax = rightNormalize ? Math.Max(right[axis], right[axis + 3]) : right[axis + 3];
                double gap = Math.Max(0, Math.Max(rMin - lMax, lMin - rMax));
                sum += gap * gap;
            }
            result = Math.Sqrt(sum);
            return true;
        }

        /// <summary>
        /// The distance between the shells of two items' meshes, through the kernel; false (and -1)
        /// where an item has no mesh or the kernel gives none.
        /// </summary>
        public static bool GetDistanceBetweenIfcItems(IfcItem itemLeft, IfcItem itemRight, double lowDistance, bool isEmpty, double tolerance, out double result)
        {
            result = -1;
            ActionSolid.MeshSolid(Methods.CreateMergedMbMeshByIfcMeshes(itemLeft.Meshes), new GridsToShellValues(), new MbSNameMaker(), out MbSolid left);
            ActionSolid.MeshSolid(Methods.CreateMergedMbMeshByIfcMeshes(itemRight.Meshes), new GridsToShellValues(), new MbSNameMaker(), out MbSolid right);
            List<MbShellsDistanceData> distances = new List<MbShellsDistanceData>();
            if (left == null || right == null || !left.shell.DistanceToShell(right.shell, lowDistance, isEmpty, tolerance, distances) || distances.Count == 0)
            {
                return false;
            }
            result = distances[0].GetMinDistanse();
            foreach (MbShellsDistanceData distance in distances)
            {
                result = Math.Min(result, distance.GetMinDistanse());
            }
            return true;
        }
    }
}

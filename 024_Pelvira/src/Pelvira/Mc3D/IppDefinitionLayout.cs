using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    // What 008's bolted connections read of an insertion-point definition: how it was defined and
    // the layout of its positions (Pelvira.Engine.NativeIpp). The definition is made by the host's
    // interactive editor, which the console host does not have.
    public partial class IppDefinition
    {
        /// <summary>
        /// Lets the user define (or change) the insertion points in the 3D model: the console host
        /// has no interactive definition, so none is made and the given one is kept.
        /// </summary>
        public static bool Edit(bool create, ref IppDefinition definition, McObjectId[] parts, bool modal)
        {
            return false;
        }

        internal NativeIpp Layout
        {
            get { return Native ?? new NativeIpp(); }
        }

        public IppDefinitionType DefType
        {
            get { return Layout.DefType; }
        }

        public double Param1
        {
            get { return Layout.Param1; }
        }

        public double Param2
        {
            get { return Layout.Param2; }
        }

        public byte GetSector()
        {
            return Layout.Sector;
        }

        /// <summary>The parts that the definition passes, in order.</summary>
        public List<McObjectId> PartsIDs
        {
            get { return new List<McObjectId>(Layout.Parts); }
        }

        public McObjectId FirstPartID
        {
            get { return Layout.Parts.Count > 0 ? Layout.Parts[0] : McObjectId.Null; }
        }

        /// <summary>The parts that the user chose himself.</summary>
        public List<McObjectId> GetUserPartIds()
        {
            return new List<McObjectId>(Layout.UserParts);
        }

        public McObjectId TargetPlaneId
        {
            get { return Layout.TargetPlane; }
            set { Layout.TargetPlane = value; }
        }

        /// <summary>The places on edges that the positions are tied to (along the first and the second direction).</summary>
        public List<McGeomParam> GetAssocParams()
        {
            return new List<McGeomParam>(Layout.AssocParams);
        }

        public void SetAssocParams(McGeomParam alongFirst, McGeomParam alongSecond)
        {
            NativeIpp layout = Layout;
            layout.AssocParams.Clear();
            layout.AssocParams.Add(alongFirst);
            layout.AssocParams.Add(alongSecond);
        }

        /// <summary>The transformation from the IPP's coordinates to the world at the first position.</summary>
        public hresult GetPosition(out Matrix3d tfmIppToWorld)
        {
            return GetPosition(out tfmIppToWorld, 0, 0);
        }

        internal Vector3d Direction(int dim) { return Layout.Directions[dim].TransformBy(Layout.Frame); }
        internal bool IsReversed(int dim) { return Layout.Reversed[dim]; }
        internal double Step(int dim) { return Layout.Steps[dim]; }
    }

    public partial class RectArrIpp
    {
        public int NumPositionsDim1 { get { return GetNumPositions(0); } }
        public int NumPositionsDim2 { get { return GetNumPositions(1); } }
        public Vector3d Direction1 { get { return Direction(0); } }
        public Vector3d Direction2 { get { return Direction(1); } }
        public bool IsDir1Reversed { get { return IsReversed(0); } }
        public bool IsDir2Reversed { get { return IsReversed(1); } }
        public double Step1 { get { return Step(0); } }
        public double Step2 { get { return Step(1); } }
    }

    public partial class CircArcIpp
    {
        public int NumPositionsDim1 { get { return GetNumPositions(0); } }
        public bool IsReversed { get { return IsReversed(0); } }
        public double StepAngle { get { return Layout.StepAngle; } }
        public Point3d RotationCenter { get { return Layout.RotationCenter.TransformBy(Layout.Frame); } }
    }
}

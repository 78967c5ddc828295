using System;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    /// <summary>The data of the arrow head beside its native shell (Arrow.cs), read from the native arrow.</summary>
    public partial class Arrow
    {
        private unsafe mcsArrow* Native
        {
            get { return (mcsArrow*)m_pUmObj; }
        }

        public unsafe Vector3d Direction
        {
            get { return Native->Direction; }
        }

        public unsafe Arrows VisualType
        {
            get { return (Arrows)Native->Type; }
        }

        public unsafe double Size
        {
            get { return Native->Size; }
        }

        public unsafe double Width
        {
            get { return Native->Width; }
        }

        /// <summary>The same kind of head at the same place, direction and size.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsEqualTo(object extObj, Tolerance tol)
        {
            Arrow other = extObj as Arrow;
            if ((object)other == null)
                return false;
            return BasePoint.IsEqualTo(other.BasePoint, tol) && Direction.IsEqualTo(other.Direction, tol) && VisualType == other.VisualType
                && Math.Abs(Size - other.Size) <= tol.EqualPoint && Math.Abs(Width - other.Width) <= tol.EqualPoint;
        }
    }
}

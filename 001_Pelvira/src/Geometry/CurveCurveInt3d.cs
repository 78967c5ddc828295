/*
 * Wraps a native curve-curve intersection pointer in a managed entity built with the owning flag,
 * and gives that same pointer back through op_Implicit.
 */
using System;
using System.Text;

namespace Pelvira.Geometry
{
    #region CurveCurveInt3d
    public unsafe partial class CurveCurveInt3d : GeEntity3d
    {
        [System.Runtime.CompilerServices.SpecialName]
        internal unsafe McGeCurveCurveInt3d* op_Implicit()
        {
            // Returns the pointer stored in the constructor, cast back to its native type.
            return (McGeCurveCurveInt3d*)this.m_pUmObj;
        }

        internal unsafe CurveCurveInt3d(McGeCurveCurveInt3d* extPnt, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool atDel) : base(GeEntityDelFlag.kOwnIt)
        {
            // The flag is set only after the pointer is stored, so when the null check throws, the
            // finally block disposes the base object before the exception leaves the constructor.
            bool initialized = false;
            try
            {
                if (extPnt == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                ;
                m_pUmObj = extPnt;
                initialized = true;
            }

            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
                ;
            }
        }
    }
    #endregion
}

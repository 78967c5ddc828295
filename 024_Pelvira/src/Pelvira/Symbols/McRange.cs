namespace Pelvira.Symbols
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using Pelvira;
    using Pelvira.CommonServices;
    using Pelvira.Geometry;
    using Pelvira.DatabaseServices;


    /// <summary>
    /// Interface for placing range.
    /// </summary>
    public class McRange : McCdEntity
    {
        [NonSerialized]
        unsafe internal IMcRange* m_pClass;

        unsafe internal McRange(IMcRange* p) : base((IMcCdEntity*)p) { }

        /// <summary>A new range: not yet in a document.</summary>
        public unsafe McRange() : this((IMcRange*)null) { }

        /// <summary>The arrows at the bounds of the range.</summary>
        public Arrows ArrowType
        {
            get { return NativeGet("ArrowType", Arrows.Arrow); }
            set { NativeSet("ArrowType", value); }
        }

        /// <summary>The normal of the plane the range lies in.</summary>
        public Vector3d Direction
        {
            get { return NativeGet("Direction", Vector3d.ZAxis); }
            set { NativeSet("Direction", value); }
        }

        /// <summary>The first bound of the range.</summary>
        public Point3d FirstBoundPosition
        {
            get { return NativeGet("FirstBoundPosition", Point3d.Origin); }
            set { NativeSet("FirstBoundPosition", value); }
        }

        /// <summary>The second bound of the range.</summary>
        public Point3d SecondBoundPosition
        {
            get { return NativeGet("SecondBoundPosition", Point3d.Origin); }
            set { NativeSet("SecondBoundPosition", value); }
        }

        /// <summary>The point the range line passes through.</summary>
        public Point3d BasePosition
        {
            get { return NativeGet("BasePosition", Point3d.Origin); }
            set { NativeSet("BasePosition", value); }
        }

        /// <summary>
        /// Same lazy fetch as the other wrappers, using RangeHandle for the range interface.
        /// </summary>
        unsafe internal IMcRange* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(RangeHandle auto = new RangeHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (IMcRange*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			// The cache is cleared before the base reset, so the next use fetches the interface
			// again.
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
    }
}

/*
 * Exposes a single axis, whatever its kind. Scalar settings are read and written through AxisGet
 * and AxisSet, keyed by name and with a fallback value. Methods and the implicit conversions read
 * TypeAxis to choose a kind-specific helper: linear, arc or circle. A conversion yields null when
 * the kind does not match. Markers are handled by lightweight views that hold the owning axis and
 * an index and read MarkerTexts() on every access. Because of this, counts and values track the
 * axis rather than a snapshot. Each access creates a new helper object.
 */
namespace Pelvira.Symbols
{

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using Pelvira;
	using Pelvira.CommonServices;
	using Pelvira.Geometry;
	using Pelvira.DatabaseServices;


    /// <summary>
    /// Represents any axis.
    /// </summary>
	public partial class McBasicAxis : McObject
	{
        /// <summary>
        /// Typed native axis pointer, filled lazily by GetImpObj and reset to null by mcs_reset.
        /// </summary>
        [NonSerialized]
		unsafe internal ISpdsAxis* m_pClass;

		/// <summary>
		/// Creates an axis wrapper with no native pointer set by this constructor.
		/// </summary>
		public McBasicAxis()
		{
		}

		/// <summary>The axis of a native axis entity.</summary>
		unsafe internal McBasicAxis(ISpdsAxis* p)
		{
			// Stores the pointer as the object's base native pointer, so GetIntPtr() and GetImpObj
			// later work from this same native axis.
			m_pPtr = (IMcObject*)p;
		}

		/// <summary>The kind of the axis: linear, arc or circle.</summary>
		public Axis_type TypeAxis
		{
			// If the stored value is absent, the getter reports a linear axis, so Methods and the
			// linear conversion treat such an axis as linear.
			get { return AxisGet("Axis type", Axis_type.Axis_type_linear); }
			set { AxisSet("Axis type", value); }
		}

		/// <summary>
		/// Same lazy pattern as the entity wrappers: the first call wraps GetIntPtr() in a
		/// NativeAxisHandle and keeps the converted pointer, and later calls return the cache.
		/// </summary>
		unsafe internal  ISpdsAxis* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeAxisHandle auto = new NativeAxisHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsAxis*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			// Dropping the cached pointer before the base reset means the next GetImpObj rebuilds
			// it from the current GetIntPtr().
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

        /// <summary>
        /// Represents marker of axis.
        /// </summary>
        public class McMarker : IDisposable
        {
            /// <summary>
            /// A marker is only a position in the owner's MarkerTexts(); no text is copied when it
            /// is created.
            /// </summary>
            internal McMarker(McBasicAxis ownAxis, int ind)
            {
                own = ownAxis;
                index = ind;
            }

            internal McBasicAxis own;
            internal int index;

            /// <summary>The text of the marker.</summary>
            public string Value
            {
                // Indexes MarkerTexts() directly, without the bounds check used by the collection
                // indexer.
                get { return own.MarkerTexts()[index]; }
                set { own.MarkerTexts()[index] = value; }
            }
            #region IDisposable members

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose(bool disposing)
            {
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

     


        /// <summary>
        /// Represents collection of axis' marker.
        /// </summary>
        public partial class McMarkers : MarshalByRefObject, IDisposable, IEnumerable<McMarker>
        {
            internal McMarkers(McBasicAxis own)
            {
                ownerAx = own;
            }

            internal McBasicAxis ownerAx;

            /// <summary>
            /// Recounted from MarkerTexts() on every call, so Count, the indexer and enumeration
            /// all follow changes made to the axis.
            /// </summary>
            internal int getNumMarker()
            {
                return ownerAx.MarkerTexts().Count;
            }

            /// <summary>The angle at which the markers of a circle axis stand.</summary>
            public double MarkerAngle
            {
                // Stored under its own key; if the value is missing, the angle reads as 0.0.
                get { return ownerAx.AxisGet("Axis marker angle", 0.0); }
                set { ownerAx.AxisSet("Axis marker angle", value); }
            }

            /// <summary>
            /// Implements an enumerator for markers' collection.
            /// </summary>
            internal class McMarkerEnumerator : IEnumerator<McMarker>
            {
                internal McMarkers m_Collectoin;
                internal int position;
                public McMarkerEnumerator(McMarkers collectoin)
                {
                    m_Collectoin = collectoin;
                    // Starts one before the first marker, so the first MoveNext lands on index 0.
                    position = -1;
                }

                public virtual bool MoveNext()
                {
                    // Increments first and then compares with the live count. With three markers,
                    // positions 0, 1 and 2 return true and position 3 returns false.
                    ++position;
                    return (position < m_Collectoin.getNumMarker());
                }
                public virtual void Reset()
                {
                    position = -1;
                }
                object System.Collections.IEnumerator.Current
                {
                    // Goes through the collection indexer, which returns null for an out-of-range
                    // position, such as -1 before the first MoveNext or Count after the last.
                    get { return m_Collectoin[position]; }
                }
				public virtual McMarker Current
                {
                    get { return m_Collectoin[position]; }
                }
                #region IDisposable members

                [HandleProcessCorruptedStateExceptions]
                protected virtual void Dispose(bool disposing)
                {
                }
                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }
                #endregion
            }

            /// <summary>
            /// Return an enumerator for markers' collection.
            /// </summary>
            /// <returns></returns>
            public virtual IEnumerator<McMarker> GetEnumerator()
            {
                return new McMarkers.McMarkerEnumerator(this);
            }
            /// <summary>
            /// Supplies the non-generic enumerator; each call starts a new enumerator at position
            /// -1.
            /// </summary>
            public virtual System.Collections.IEnumerator GetEnumerator2()
            {
                return new McMarkers.McMarkerEnumerator(this);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }

            /// <summary>
            /// Indexer for markers' collection.
            /// </summary>
            /// <param name="index">Index of returned marker.</param>
            /// <returns>Marker by its index.</returns>
            public McMarker this[int index]
            {
                get
                {
                    // Returns a new McMarker for 0 <= index < count and null otherwise. For
                    // example, with two markers, index 1 yields a marker and index 2 yields null.
                    return index < getNumMarker() && index >= 0 ? new McMarker(ownerAx, index) : null;
                }
            }

            /// <summary>
            /// Return number of markers in container.
            /// </summary>
            public int Count
            {
                get
                {
                    return getNumMarker();
                }
            }

            /// <summary>
            /// Return first marker of collection.
            /// </summary>
            public McMarker First
            {
                get
                {
                    // Builds the marker at index 0 directly rather than through the indexer.
                    return new McMarker(ownerAx, 0);
                }
            }

            #region IDisposable members

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose(bool disposing)
            {
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        };

        /// <summary>
        /// Represents specific methods of axis.
        /// </summary>
        public class McAxisSpecificBasic : IDisposable
        {
            internal McBasicAxis ownAx;
            internal McAxisSpecificBasic(McBasicAxis own)
            {
                ownAx = own;
            }
            /// <summary>
            /// Return markers of axis.
            /// </summary>
            public McMarkers Markers
            {
                get
                {
                    // Each get returns a new collection view over the same axis.
                    return new McMarkers(ownAx);
                }
            }
            #region IDisposable members

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose(bool disposing)
            {
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        };

        /// <summary>
        /// Represents specific methods of linear and arc axis.
        /// </summary>
        public partial class McAxisSpecificLinAndArc : McAxisSpecificBasic
        {
            internal McAxisSpecificLinAndArc(McBasicAxis own)
                : base(own)
            {
            }
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public bool isParallelTo(McAxisEntity pLine)
            {
                // The flag overloads pass false for the flags they omit and end in the
                // three-argument form.
                return isParallelTo(pLine, false);
            }
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool isParallelTo(McAxisEntity pLine, bool backThis)
            {
                return isParallelTo(pLine, backThis, false);
            }

            /// <summary>Whether the line of the axis entity is parallel to this axis (both straight).</summary>
            public bool isParallelTo(McAxisEntity pLine, bool backThis, bool backLine)
            {
                // The implicit conversion gives null unless TypeAxis is linear, so a pair that
                // includes an arc or circle axis yields false. pLine must not be null, because its
                // Axis is read here.
                McAxisSpecificLinear own = ownAx;
                McAxisSpecificLinear line = pLine.Axis;
                if (own == null || line == null)
                    return false;
                // Compares the direction vectors end minus start. For example, (0,0,0)-(2,0,0) and
                // (1,1,0)-(4,1,0) give (2,0,0) and (3,0,0), which are parallel.
                return (own.EndPoint - own.StartPoint).IsParallelTo(line.EndPoint - line.StartPoint);
            }
        }

        /// <summary>
        /// Represents specific methods of linear axis.
        /// </summary>
        public class McAxisSpecificLinear : McAxisSpecificLinAndArc
        {
            internal McAxisSpecificLinear(McBasicAxis own)
                : base(own)
            {
            }

            /// <summary>The start of the axis line.</summary>
            public Point3d StartPoint
            {
                get { return ownAx.AxisGet("Axis start", Point3d.Origin); }
                set { ownAx.AxisSet("Axis start", value); }
            }

            /// <summary>The end of the axis line.</summary>
            public Point3d EndPoint
            {
                // The fallback end is the origin plus the X axis, (1,0,0). With both defaults, the
                // axis therefore has a unit direction along X instead of a zero-length vector.
                get { return ownAx.AxisGet("Axis end", Point3d.Origin + Vector3d.XAxis); }
                set { ownAx.AxisSet("Axis end", value); }
            }
        }
        public static implicit operator McBasicAxis.McAxisSpecificLinear(McBasicAxis obj)
        {
            // Reads TypeAxis once and wraps the axis only when it is linear; otherwise the result
            // is null.
            return obj.TypeAxis == Axis_type.Axis_type_linear ? new McBasicAxis.McAxisSpecificLinear(obj) : null;
        }

        /// <summary>
        /// Represents specific methods of arc axis.
        /// </summary>
        public class McAxisSpecificArc : McAxisSpecificLinAndArc
        {
            internal McAxisSpecificArc(McBasicAxis own)
                : base(own)
            {
            }

            /// <summary>The centre of the arc axis.</summary>
            public Point3d Center
            {
                get { return ownAx.AxisGet("Axis center", Point3d.Origin); }
                set { ownAx.AxisSet("Axis center", value); }
            }

            /// <summary>The angle at which the arc starts.</summary>
            public double StartAngle
            {
                // If the stored value is missing, both the start and end angles read as 0.0.
                get { return ownAx.AxisGet("Axis start angle", 0.0); }
                set { ownAx.AxisSet("Axis start angle", value); }
            }

            /// <summary>The angle at which the arc ends.</summary>
            public double EndAngle
            {
                get { return ownAx.AxisGet("Axis end angle", 0.0); }
                set { ownAx.AxisSet("Axis end angle", value); }
            }
        }
        public static implicit operator McBasicAxis.McAxisSpecificArc(McBasicAxis obj)
        {
            // Wraps the axis only when TypeAxis is arc; otherwise the result is null.
            return obj.TypeAxis == Axis_type.Axis_type_arc ? new McBasicAxis.McAxisSpecificArc(obj) : null;
        }

        /// <summary>
        /// Represents specific methods of circle axis.
        /// </summary>
        public class McAxisSpecificCirc : McAxisSpecificBasic
        {
            internal McAxisSpecificCirc(McBasicAxis own)
                : base(own)
            {
            }

            /// <summary>The centre of the circle axis.</summary>
            public Point3d Center
            {
                get { return ownAx.AxisGet("Axis center", Point3d.Origin); }
                set { ownAx.AxisSet("Axis center", value); }
            }
        }
        public static implicit operator McBasicAxis.McAxisSpecificCirc(McBasicAxis obj)
        {
            // Wraps the axis only when TypeAxis is circle; otherwise the result is null.
            return obj.TypeAxis == Axis_type.Axis_type_circ ? new McBasicAxis.McAxisSpecificCirc(obj) : null;
        }

        /// <summary>
        /// Return specific methods by axis' type. Currently available only for linear, arc and cirlce types.
        /// </summary>
        public McAxisSpecificBasic Methods
        {
            get
			{
                // TypeAxis is read again for each test, so the checks take linear first, then arc,
                // then circle. Any other kind falls through to null.
                if (TypeAxis == Axis_type.Axis_type_linear)
                    return new McAxisSpecificLinear(this);
				else
				if (TypeAxis == Axis_type.Axis_type_arc)
                    return new McAxisSpecificArc(this);
                else
                    if (TypeAxis == Axis_type.Axis_type_circ)
                        return new McAxisSpecificCirc(this);
                return null;
            }
        }
	
	}

}

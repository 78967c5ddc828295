/*
 * Managed wrappers for the axis line entity, the grid family (generic, rectangular, polar) and the
 * orientation line. Each wrapper keeps a lazily filled, typed native pointer. GetImpObj builds it
 * once through a short-lived handle, and mcs_reset drops it before passing the reset up the base
 * chain. The grid also hands out small helper objects. McAxisMethodsPure keeps the grid's axis
 * list free of duplicates, and McAxisMethods records the grid together with an AxisGridKind.
 */
namespace Pelvira.Symbols
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Windows.Media.Media3D;
	using Pelvira;
	using Pelvira.CommonServices;
	using Pelvira.Geometry;
	using Pelvira.DatabaseServices;


    /// <summary>
    /// Represents an axis by entity.
    /// </summary>
    /// 
    [Obsolete("It is recommended to use a McAxisEntity")]
	public class McAxis : McBasicAxis
	{ 
		/// <summary>
		/// Typed view of the native object, cached across calls; GetImpObj fills it on demand,
		/// mcs_reset clears it, and it is kept out of serialization.
		/// </summary>
		[NonSerialized]
        unsafe internal ISpdsEntityCLine* m_pClass;

		/// <summary>
		/// On the first call, or after a reset, it wraps GetIntPtr() as IUnknown* in a handle,
		/// reads the typed pointer through the handle's implicit conversion and stores it. The
		/// handle is disposed when the using block ends. Later calls return the stored pointer
		/// without creating a handle.
		/// </summary>
		unsafe internal  ISpdsEntityCLine* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeLineEntityHandle auto = new NativeLineEntityHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsEntityCLine*)auto;
				}
			}
			return m_pClass;
		}

		/// <summary>
		/// Clearing this level's cache before calling the base ensures that every cached pointer
		/// along the inheritance chain is dropped, so the next GetImpObj rebuilds it from
		/// GetIntPtr().
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}


	}

	public partial class McEntitySpdsGrid : McEntity
	{ 
		/// <summary>
		/// The rectangular and polar subclasses declare their own m_pClass, which hides this one,
		/// so each level of the grid hierarchy keeps a separate cache.
		/// </summary>
		[NonSerialized]
        unsafe internal ISpdsGrid* m_pClass;

		unsafe internal McEntitySpdsGrid(ISpdsGrid* p) : base((IMcEntity*)p) { }
		unsafe internal  ISpdsGrid* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeGridHandle auto = new NativeGridHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsGrid*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}


        /// <summary>
        /// Indicates methods for uncharacterized grid utilized for manipulating the main axis. 
        /// </summary>
		public partial class McAxisMethodsPure : IDisposable
		{
			/// <summary>
			/// The grid whose axis list AddFuzzy edits. The helper holds no native state of its
			/// own, so its Dispose does nothing.
			/// </summary>
			internal McEntitySpdsGrid ownGrid;
			internal McAxisMethodsPure(McEntitySpdsGrid own)
			{
				ownGrid = own; 
			}

            /// <summary>
            /// Add an axis to the current grid.
            /// </summary>
            /// <param name="axis">Configurable axis.</param>
            /// <returns>True if successfully.</returns>  
			[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public bool AddFuzzy(McAxisEntity axis)
			{
				return AddFuzzy(axis, true);
			} 

			/// <summary>Adds the axis entity to the grid's axes, once; true when it was added.</summary>
			[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			public bool AddFuzzy(McAxisEntity axis, bool fuzzy)
			{
				// Returns false for a null axis or for an ID already in the list, so the grid's
				// axes never contain duplicates. For example, with axes [A, B], adding B returns
				// false, while adding C gives [A, B, C] and returns true.
				System.Collections.Generic.List<McObjectId> axes = ownGrid.GridAxes();
				if (axis == null || axes.Contains(axis.ID))
					return false;
				axes.Add(axis.ID);
				return true;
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
        /// Indicates methods for uncharacterized grid utilise manipulating the main axis and for uncharacterized grid utilised for manipulating the sub-axes. 
        /// </summary>
		public partial class McAxisMethods : IDisposable
		{
			/// <summary>
			/// Records the owning grid and the AxisGridKind that the caller passed to
			/// getAxisMethods(AxisGridKind).
			/// </summary>
			internal McAxisMethods(McEntitySpdsGrid own, AxisGridKind type)
			{
				ownGrid = own;
				typeGrid = type;
			}
			internal McEntitySpdsGrid ownGrid;
            internal AxisGridKind typeGrid;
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
        /// Returns class which contains methods for uncharacterized grid only utilized for manipulating the main axis. 
        /// </summary>
        /// <returns></returns>
        public McAxisMethodsPure getAxisMethods() { return new McAxisMethodsPure(this); }
        /// <summary>
        /// Returns class which contains methods for uncharacterized grid utilize manipulating the main axis and for uncharacterized grid utilised for manipulating the sub-axes. 
        /// </summary>
        /// <returns></returns>
        public McAxisMethods getAxisMethods(AxisGridKind actualType) { return new    McAxisMethods(this, actualType); }

    };
	public partial class McSpdsGridRect : McEntitySpdsGrid
    {
		/// <summary>
		/// A separate cache for the rectangular interface. mcs_reset clears it and then, through
		/// the base call, clears the generic grid cache as well.
		/// </summary>
		[NonSerialized]
        unsafe internal ISpdsRectGrid* m_pClass;

		unsafe internal  ISpdsRectGrid* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeRectGridHandle auto = new NativeRectGridHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsRectGrid*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

    }
	/// <summary>
	/// Polar grid wrapper that follows the same lazy-cache and reset pattern as the rectangular
	/// one, using the polar native interface.
	/// </summary>
	public class McSpdsGridPolar : McEntitySpdsGrid
    {
		[NonSerialized]
        unsafe internal ISpdsPolarGrid* m_pClass;

		unsafe internal  ISpdsPolarGrid* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativePolarGridHandle auto = new NativePolarGridHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsPolarGrid*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
    }
	/// <summary>
	/// Orientation-line entity. Its constructor passes the native pointer to McEntity as
	/// IMcEntity*, and GetImpObj and mcs_reset follow the shared caching pattern.
	/// </summary>
	public class McSpdsCLOrient : McEntity
    {
		[NonSerialized]
        unsafe internal ISpdsEntityCLOrient* m_pClass;

		unsafe internal McSpdsCLOrient(ISpdsEntityCLOrient* p) : base((IMcEntity*)p) { }
		unsafe internal  ISpdsEntityCLOrient* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeOrientLineHandle auto = new NativeOrientLineHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsEntityCLOrient*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
    }
}

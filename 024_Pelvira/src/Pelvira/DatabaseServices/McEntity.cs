using System;
using System.Linq;

namespace Pelvira.DatabaseServices
{
  [Serializable]
  public partial class McEntity : McObject
	{
		#region Import object (OOP Invoke Mode)

		/// <summary>
		/// Cached native interface; not serialized, so a deserialized instance starts with null and
		/// fetches it again on first use.
		/// </summary>
		[NonSerialized]
		internal unsafe IMcEntity* m_pClass = null;

		/// <summary>
		/// Fetches the native interface on first call and caches it; later calls return the cached
		/// pointer until mcs_reset clears it.
		/// </summary>
		internal unsafe IMcEntity* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					// The EntityPtr wrapper is disposed at the end of this block, so only the raw
					// pointer taken from it survives in m_pClass.
					using (EntityPtr handle = new EntityPtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcEntity*)handle;
					}
				}
				return m_pClass;
			}
		}

		/// <summary>
		/// Clears the cached interface before the base reset so the next GetImpObj fetches it again
		/// instead of using a stale pointer.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		/// <summary>
		/// Default handler for all events: reports not implemented, so derived entities override it
		/// to react to events.
		/// </summary>
		public virtual hresult OnEvent(Events ev, Object param)
		{
			return hresults.e_NotImpl;
		}

		/// <summary>
		/// Universal event handler with two parameters.
		/// </summary>
		public virtual hresult OnEventEx(EventsEx evEx, Object param1, Object param2)
		{
			// Default reports not implemented; override to handle two-parameter events.
			return hresults.e_NotImpl;
		}

		/// <summary>
		/// Editing of entity.
		/// </summary>
		public virtual hresult OnEdit()
		{
			// Edits with the origin as vertex and no flags.
			Geometry.Point3d ptVert = Geometry.Point3d.Origin;
			return OnEdit(ptVert, EditFlags.None);
		}

		/// <summary>
		/// Places with the default window; equivalent to PlaceObject(PlaceFlags.Normal).
		/// </summary>
		public virtual hresult PlaceObject()
		{
			return PlaceObject(PlaceFlags.Normal);
		}
		/// <summary>
		/// Flags used to entity handling.
		/// </summary>
		[Flags]
		public enum SysFlag
		{

			/// <summary>
			/// Zero value - simple entity without additional flags (No system flags).
			/// </summary>
			SimpleEnt = 0x00000000,

			/// <summary>
			/// Cell without graphics (iMcEntity::NO_GRAPH).
			/// </summary>
			NoGraphicsCache = 0x00000020,

			/// <summary>
			/// This cell is not output to standard vector driver (iMcEntity::VIEWDRAW).
			/// </summary>
			ViewDraw = 0x00000100,

			/// <summary>
			/// Defines whether the entity covers other ones (iMcEntity::COVER_ENT)
			/// </summary>
			CoverEnt = 0x00000001,

			/// <summary>
			/// Defines whether entity is covered (iMcEntity::COVERING_ENT).
			/// </summary>
			CoveringEnt = 0x00000002,

			/// <summary>
			/// Entity is active in relation of viewing other entities,
			/// which intersects with it  (iMcEntity::COVERED_ENT).
			/// </summary>
			CoveredEnt = 0x00000004,

			/// <summary>
			/// Entity saves its data in SetSelfData when writing out. This flag allow using entity of unknown type.
			/// </summary>
			AlienCd = 0x00000040,

			/// <summary>
			/// This is 3d element, one of whose basic data is checksum of a
			/// 3d component (iMcEntity::MESH_3D).
			/// </summary>
			HistoryItem3d = 0x00000200,

			/// <summary>
			/// This is entity of Solid 3D category.
			/// </summary>
			Solid3d = 0x00000400,

			/// <summary>
			/// This is entity of Part 3D category (iMcEntity::PART_3D).
			/// </summary>
			Part3d = 0x00000800,

			/// <summary>
			/// Entity is in the contents of assembly unit.
			/// </summary>
			AsmLvl = 0x00001000,

			/// <summary>
			/// This is constructor entity (iMcEntity::CONSTR_3D).
			/// </summary>
			Constr3d = 0x00002000,

			/// <summary>
			/// Mesh 3D (iMcEntity::DETAILED_MESH_3D).
			/// </summary>
			Detailed3dMesh = 0x00004000,

			/// <summary>
			/// Sheet metal (iMcEntity::SHEET_METAL_3D).
			/// </summary>
			SheetMetal3d = 0x00008000,

			/// <summary>
			/// 008's marks of its 3D objects: the layout projection is baked, the object is a section
			/// of a layout or a placeholder section in 3D, its sub-entities are snapped to.
			/// </summary>
			McEntityLayoutBakedFlag = 0x00010000,
			McEntityLayoutSectionSysFlag = 0x00020000,
			McEntity3dDummySectionFlag = 0x00040000,
			SubEntitySnapping = 0x00080000,
		};


		/// <summary>
		/// Flags combine: for example Silent | Wout_Params is 6.
		/// </summary>
		[Flags]
		public enum PlaceFlags
		{
			/// <summary>
			/// Use default window for entity placing.
			/// </summary>
			Normal = 0,
			/// <summary>
			/// Do not display any window - silent mode.
			/// </summary>
			Silent = 2,
			/// <summary>
			/// No parameters window.
			/// </summary>
			Wout_Params = 4,
			/// <summary>
			/// No position window.
			/// </summary>
			Wout_Position = 1,
			/// <summary>
			/// No window at all.
			/// </summary>
			All = Silent | Wout_Params | Wout_Position,
			/// <summary>
			/// The usual placement, as PlaceObject() starts it.
			/// </summary>
			kNone = Normal, None = Normal, kInsert = Normal,
			/// <summary>
			/// The object may be moved aside to avoid collisions (placed without its position window).
			/// </summary>
			kAutoDisplace = Wout_Position,
			/// <summary>
			/// A copy of the object placed before it (multiple insertion), which skips its edit window.
			/// </summary>
			kMultipleInsertion = 0x8, Repeat = kMultipleInsertion, Undo = kMultipleInsertion,
			Append = 0x10,
			Edit = 0x20,
			kPlace = 0x40,
			kLocate = 0x80,
			kNoJig = 0x100,
			kNoUISource = 0x200,
			kSelect_3D_Solid = 0x400,
			kNotSubmitSolid = 0x800,
			kEditor = 0x1000,
			NO_PARAM = 0x2000,
			NO_EDIT = 0x4000,
			eplfFreePlace = 0x8000,
			eplfUsePointSets = 0x10000,
			Create3DHostByContourFlag = 0x20000
		}

		/// <summary>
		/// Flags combine: for example EditByPoint | EditByDialog is 768.
		/// </summary>
		[Flags]
		public enum EditFlags
		{
			None = 0,
			EditInPartPos = 0x08000000,
			EditOwnProcedure = 0x00000400,
			EditByPoint = 512,
			EditByDialog = 256
		}

        /// <summary>
        /// InPlace_End and InPlace_End_BeforeSet share the value 64, so the two compare equal.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public enum Events
        {
            /// <summary>
            /// Transfer owner of the composite item.
            /// </summary>
            HandOverTo = 262144,
            Custom = 131072,
            /// <summary>
            /// Event is sent before deleting the entity from the drawing.
            /// </summary>
            BeforeRemove = 65536,
            /// <summary>
            /// Event is sent after the entity is added to a drawing.
            /// </summary>
            AfterAdd = 32768,
            ConvertedFrom = 16384,
            DScaleChanged = 8192,
            ProjectChanged = 4096,
            /// <summary>
            /// Event is sent after InPlace session is complete and the modifications are entered.
            /// </summary>
            InPlace_End_AfterSet = 1024,
            /// <summary>
            /// Event is passed when InPlace session is finished and before entering the modifications.
            /// </summary>
            InPlace_End_BeforeSet = 64,
            /// <summary>
            /// Event is passed before deleting the entity from the drawing.
            /// </summary>
            BeforeDelete = 512,
            /// <summary>
            /// Event is sent before executing rebuild.
            /// </summary>
            Rebuild = 128,
            /// <summary>
            /// Event is sent when InPlace session is complete.
            /// </summary>
            InPlace_End = 64,
            /// <summary>
            /// Event is sent when InPlace session is started.
            /// </summary>
            InPlace_Begin = 32,
            Duplicated = 16,
            /// <summary>
            /// Event is sent before executing operation of entity addition to the drawing.
            /// </summary>
            BeforeAdd = 8,
            ScaleChanged = 2,
            Regenerate = 1
        }

        [System.ComponentModel.Browsable(false)]
        public enum EventsEx
        {
            ModifyContoursChanged= 0,
            Transfered = 1,
        }
    }
}

internal partial class EntityPtr : IDisposable
{
	/// <summary>
	/// Native interface held by this wrapper; the implicit conversion below hands it out.
	/// </summary>
	public unsafe IMcEntity* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcEntity*(EntityPtr ptr)
	{
		return ptr.Handle;
	}

	/// <summary>
	/// Both branches end in Release, so the native reference is released whether disposing or
	/// finalizing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Destroy();
		}
		else
		{
			Release();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}

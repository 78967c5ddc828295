using System;

namespace Pelvira.Symbols
{
    public partial class McNoteKnot : Pelvira.DatabaseServices.McCdEntity
    {
		/// <summary>
		/// Cached native interface pointer. It is null until GetImpObj first runs and is reset to
		/// null by mcs_reset. It is marked NonSerialized because a native pointer has no meaning
		/// outside this process.
		/// </summary>
		[NonSerialized()]
		internal unsafe IMcEntityNoteKnot* m_pClass = null;
		
		/// <summary>
		/// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
		/// and this class refer to one native object.
		/// </summary>
		internal unsafe McNoteKnot(IMcEntityNoteKnot* p) : base((IMcCdEntity*)p)
		{}

		internal unsafe IMcEntityNoteKnot* GetImpObj()
		{
			// The interface is queried only once. Later calls return the cached pointer until
			// mcs_reset clears it.
			if(m_pClass == null)
			{
                // The pointer is taken through the implicit conversion inside the using block,
                // before the handle is disposed.
                using (KnotHandle note = new KnotHandle((IUnknown*)GetIntPtr()))
                    m_pClass = note;
			}
			return m_pClass;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			// Clears the cached pointer before the base reset runs, so a later GetImpObj queries
			// the object again instead of reusing a stale pointer.
			m_pClass = null;
			base.mcs_reset (bCallFromDispose);
		}
		public bool isCircle()
		{
			// Returns the Circle member.
			return Circle;
		}
	}
}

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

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
    /// Represents Spds node, or group of spds entities.
    /// </summary>
	public class McSpdsNode : McCdEntity
    {
		[NonSerialized]
        unsafe internal ISpdsNode* m_pClass;

		/// <summary>
		/// The pointer goes to the base as an IMcCdEntity. The node cache starts empty.
		/// </summary>
		unsafe internal McSpdsNode(ISpdsNode* p) : base((IMcCdEntity*)p) { }

		/// <summary>A new node mark: not yet in a document.</summary>
		unsafe public McSpdsNode() : this((ISpdsNode*)null) { }

        /// <summary>The designation of the node.</summary>
        public string Text
        {
            get { return NativeGet("Text", ""); }
            set { NativeSet("Text", value); }
        }

        /// <summary>The point the mark stands at.</summary>
        public Point3d Position
        {
            get { return NativeGet("Position", Point3d.Origin); }
            set { NativeSet("Position", value); }
        }
		/// <summary>
		/// Fetches the node interface lazily and keeps it until mcs_reset.
		/// </summary>
		unsafe internal  ISpdsNode* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeNodeHandle auto = new NativeNodeHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (ISpdsNode*)auto;
				}
			}
			return m_pClass;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		unsafe public override void mcs_reset(bool bCallFromDispose)
		{
			// The cache is cleared before the base reset runs.
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
    }
}

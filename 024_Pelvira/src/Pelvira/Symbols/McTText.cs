namespace Pelvira.Symbols
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using Microsoft.VisualC;
	using Pelvira;
	using Pelvira.CommonServices;
	using Pelvira.Geometry;
	using Pelvira.DatabaseServices;


    /// <summary>
    /// McTText technology var.
    /// </summary> 
	public struct TechTVar
	{
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="id">Interface ID.</param>
        /// <param name="str">String.</param>
        public TechTVar(McObjectId id, string str)
		{
            idObject = id;
            // string.Copy throws ArgumentNullException on null, so str must not be null. The
            // struct keeps its own string instance.
            strText = string.Copy(str);
        }

        /// <summary>
        /// Interface ID for technology var.
        /// </summary>
        public McObjectId ID
        {
            get
            {
                return this.idObject;
            }
            set
            {
                this.idObject = value;
            }
        }

        /// <summary>
        /// Description.
        /// </summary>
        public string Txt
        {
            get
            {
                return this.strText;
            }
            set
            {
                // Assigning null here throws for the same reason as in the constructor.
                this.strText = string.Copy(value);
            }
        }

        /// <summary>
        /// Indicates whether a variable a null link.
        /// </summary>
        /// <returns>True if it is a null link.</returns>
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsNull()
        {
            // A default TechTVar takes its null state from the default McObjectId.
            return this.idObject.IsNull;
        }

        private McObjectId idObject;
        private string strText;
    }

    /// <summary>
    /// Represents the graphical placeholder to the text.
    /// </summary>
	public partial class McTText : McEntity
    {
		[NonSerialized]
        unsafe internal IMcTText* m_pClass;
        private unsafe Pelvira.CommonServices.CMcNetRichEdit* m_pNoteRichEdit;

		unsafe internal McTText(IMcTText* p) : base((IMcEntity*)p) { }
		/// <summary>
		/// Fetches the text interface lazily and keeps it until mcs_reset clears it.
		/// </summary>
		unsafe internal  IMcTText* GetImpObj()
		{
			if(m_pClass == null)
			{
				using(NativeTextHandle auto = new NativeTextHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = (IMcTText*)auto;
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

        /// <summary>
        ///  Places the entity with the specified insert type.
        /// </summary>
        /// <param name="lInsertType">Insert type.</param>
        /// <param name="AdditionalParameters">Additional parameters.</param>
        /// <returns>Result of placing the entity.</returns>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType, List<ExValue> AdditionalParameters)
        {
            // Adds no behavior of its own and passes both arguments through to the base.
            return base.PlaceObject(lInsertType, AdditionalParameters);
        }
        #region IDisposable members
        private void Destroy()
        {
            ReleaseNative();
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On both paths the native release runs first. The finally block makes sure the base
            // Dispose still runs if that release throws.
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                try { ReleaseNative(); }
                finally { base.Dispose(false); }
        }
        #endregion
    }
}

using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.DataServices;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// The sheets (panels) that the tab manager shows.
    /// </summary>
    public partial class McTabManager
    {
        private readonly List<IMgdBaseDialog> m_Sheets = new List<IMgdBaseDialog>();

        /// <summary>
        /// Shows a sheet in the panels; an activated sheet comes first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Show(IMgdBaseDialog pSheet, [MarshalAs(UnmanagedType.U1)] bool bActivate)
        {
            if (pSheet == null)
            {
                return false;
            }
            m_Sheets.Remove(pSheet);
            m_Sheets.Insert(bActivate ? 0 : m_Sheets.Count, pSheet);
            return true;
        }

        /// <summary>
        /// Forgets the sheets and frees the native sheet adapters.
        /// </summary>
        internal unsafe void Uninit()
        {
            m_Sheets.Clear();
            if (this.m_pSheetAdapters != null)
            {
                Module1.tyq(this.m_pSheetAdapters);
                this.m_pSheetAdapters = null;
            }
        }
    }
}

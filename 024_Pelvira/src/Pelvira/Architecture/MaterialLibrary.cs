/*
 * Exposes a material library object through a lazily cached IMcMaterialLibrary pointer. GetImpObj
 * fetches the pointer once through a short-lived MaterialLibraryHandle, and mcs_reset clears the
 * cache before the base reset so that a later call fetches it again.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira;

namespace Pelvira.Architecture
{
    /// <summary>
    /// —ÍÎ‡‰Í‡ Ï‡ÚÂË‡ÎÓ‚ ‰Îˇ Ô‡ÚÂÌÓ‚.
    /// </summary>
    public partial class MaterialLibrary : Pelvira.McObject
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcMaterialLibrary* m_pClass;
        internal unsafe new IMcMaterialLibrary* GetImpObj()
        {
            if (m_pClass == null)
            {
                MaterialLibraryHandle cs = new MaterialLibraryHandle((IUnknown*)GetIntPtr());
                using (cs)
                {
                    // The pointer is copied out before the using block disposes the handle, which
                    // runs Release.
                    m_pClass = cs.Pointer;
                }
            }
            return m_pClass;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(Boolean bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access

        /// <summary>
        /// It only forwards the material to the base Material constructor and adds no members.
        /// </summary>
        private class PTMaterial : Pelvira.Architecture.Materials.Material
        {
            public PTMaterial(Pelvira.Architecture.Materials.IMaterial material) : base (material)
            {
            }
        }
    }
}

/*
 * McSelectionSet wraps a native selection-set interface. GetImpObj gets the native pointer through
 * a wrapper on first use and caches it in m_pClass. mcs_reset clears that cache before the base
 * reset. The parameterless GetObjects forwards to the overload that takes an owner id, passing
 * McObjectId.Null.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// McSelectionSet - получение выбранных объектов, фильтрация.
    /// </summary>
    [Serializable()]
    public partial class McSelectionSet: McObject, System.Runtime.Serialization.ISerializable
    {
        // Тип области поиска объектов: документ, текущее пространство,
        // прямоугольная область или заданный набор объектов.
        public enum AreaType
        {
            Document = 0,
            CurSpace = 1,
            Box = 2,
            SelectionPreset = 3
        };

        /// <summary>
        /// The native pointer is excluded from serialization, and GetImpObj fills it lazily.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcSelectionSet* m_pClass;

        private static int _MajorVersion = 1;
        private static int _MinorVersion = 1;

        internal unsafe IMcSelectionSet* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (SelectionSetWrapper hSelectionSet = new SelectionSetWrapper((IUnknown*)GetIntPtr()))
                {
                    // The pointer is cached before the using block disposes the wrapper.
                    m_pClass = (IMcSelectionSet*)hSelectionSet;
                }
            }
            return m_pClass;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            // Clearing the cache means a later GetImpObj call will get the pointer again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        public List<McObjectId> GetObjects()
        {
            McObjectId ownerId = McObjectId.Null;
            return GetObjects(ownerId);
        }
    };
}

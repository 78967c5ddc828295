/*
 * Keeps the saved link-display data of an obsolete schematic links object and turns it into a
 * McSchematicLinksObj2 on request. The constructor does no work, so the network id and the map of
 * link geometry come only from saved data. ConvertToNewVersion copies the id and then every map
 * entry into the new object.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.NativeLineTypes;
using Pelvira.CustomObjectBase;

/***************************************************************
* 
*  Объекты схемы связей.
*
*
***************************************************************/
namespace CalvoNia
{
    /// <summary>
    /// Соответствует старой версии
    /// </summary>
    [CustomEntity(634,"C130548E-370C-4BB6-8A7B-6ADF7AE08526", null, "CalvoNia.Properties.Resources.resources/IDS_SCHEMATIC_LINKS")]
    [ObsoleteEntity]
    [Serializable]
    public class McSchematicLinksObj :
        McCustomBase,
        IMcConvertableToNewVersion
	  	{
        /// <summary>
        /// Идентификатор класса 
        /// </summary>
        public static new System.Guid TypeID { get { return McCustomBase.GetTypeID(typeof(McSchematicLinksObj)); } }
        protected uint m_NetNetId;  // теперь значение не имеет смысла

        protected int m_nMajorVerLink = 1;
        protected int m_nMinorVerLink = 1;
        /// <summary>
        /// Keys are link keys that are carried unchanged into the new object; values hold the
        /// endpoints and the trace counters.
        /// </summary>
        protected Dictionary<ulong, McLinkGeomInfo> m_mapLinks = new Dictionary<ulong, McLinkGeomInfo>();
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public McSchematicLinksObj()
            {
            }

        public McEntity ConvertToNewVersion()
        {
            McSchematicLinksObj2 newLinks= new McSchematicLinksObj2(CreateObjectFlags.Loading);
            newLinks.SetNetworkId(m_NetNetId);
            // Unlike the other converters, this one has no failure path and returns the new object
            // after visiting every entry.
            Dictionary<ulong, McLinkGeomInfo>.Enumerator itr = m_mapLinks.GetEnumerator();
            while (itr.MoveNext())
            {
                ulong lkey = itr.Current.Key;
                McLinkGeomInfo lInfo = itr.Current.Value;
                // Each entry is rebuilt as McLinkGeomInfo2 field by field; the TraceNetIds set is
                // assigned rather than recreated.
                McLinkGeomInfo2 newInfo = new McLinkGeomInfo2();
                newInfo.posFrom = lInfo.posFrom;
                newInfo.posTo = lInfo.posTo;
                newInfo.TraceCount = lInfo.TraceCount;
                newInfo.TraceNetIds = lInfo.TraceNetIds;
                newLinks.InternalSetLink(lkey, newInfo);
            }
            return newLinks;
        }
    }
}

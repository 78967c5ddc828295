using System;
using System.Collections.Generic;
using Pelvira.Geometry;

/***************************************************************
* 
*   Информация отображения линии связи схемы.
*
***************************************************************/
namespace CalvoNia
{
    /// <summary>
    /// Информация отображения линии связи схемы.
    /// </summary>
    [Serializable]
    public class McLinkGeomInfo
    {
        /// <summary>
        /// Origin endpoints and no traced receivers mean the link starts as not traced.
        /// </summary>
        public McLinkGeomInfo()
        {
            posFrom = Point3d.Origin;
            posTo = Point3d.Origin;
            TraceCount = 0;
            TraceNetIds = new HashSet<uint>();
        }

        /// <summary>
        /// Признак полного отображения по трассе (есть получатели, отображенные по трассе, и их кол-во равно TraceNetIds.Count).
        /// </summary>
        public bool Traced
        {
            get
            {
                // Traced needs at least one receiver and the count matching the set size: count 3
                // with 3 ids is true, 0 with 0 ids is false.
                return TraceCount > 0 && TraceCount == TraceNetIds.Count;
            }
        }

        /// <summary>Координаты передатчика связи.</summary>
        public Point3d posFrom;
        /// <summary>Координаты приемника связи.</summary>
        public Point3d posTo;
        /// <summary>Кол-во получателей, которые отображены по трассе.</summary>
        public int TraceCount;
        /// <summary>Сетевые номера получателей связей, которые отображены по трассе.</summary>
        public HashSet<uint> TraceNetIds;
    }
}    

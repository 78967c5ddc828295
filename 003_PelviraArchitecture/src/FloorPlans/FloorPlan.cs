/*
 * Holds a floor plan's geometric extent and its IFC nodes grouped by common type. A new instance
 * starts with an empty BoundBlock and a dictionary preset with eight categories, each mapped to an
 * empty list. Both setters skip the assignment when the new value equals the current one.
 */
using System;
using System.Collections.Generic;
using Pelvira.BimAccess;
using System.Collections;
using Pelvira.Geometry;
using System.Linq;

namespace Pelvira.Architecture.FloorPlans
{
    public class FloorPlan
    {
        #region Поля

        /// <summary>
        /// Габарит геометрии объектов
        /// </summary>
        public BoundBlock BoundBlock
        {
            get
            {
                return this.m_boundBlock;
            }
            set
            {
                if ((this.m_boundBlock == null) || (!this.m_boundBlock.Equals(value)))
                {
                    this.m_boundBlock = value;
                }
            }
        }

        /// <summary>
        /// Объекты, разделенные по типам
        /// </summary>
        public Dictionary<IfcCommonType, List<McNetIfcNode>> NodesByType
        {
            get
            {
                return this.m_nodesByType;
            }
            set
            {
                // SequenceEqual compares key and value pairs in enumeration order with default
                // equality, so list values match only when they are the same List objects. A new
                // dictionary with fresh lists, even empty ones, is therefore always assigned. A
                // null value while the field is set makes SequenceEqual throw
                // ArgumentNullException.
                if ((this.m_nodesByType == null) || (!((IEnumerable<KeyValuePair<IfcCommonType,List<McNetIfcNode>>>)this.m_nodesByType).SequenceEqual<KeyValuePair<IfcCommonType,List<McNetIfcNode>>>(value)))
                {
                    this.m_nodesByType = value;
                }
            }
        }

        private BoundBlock m_boundBlock = new BoundBlock();

        /// <summary>
        /// Callers can add nodes to these eight lists directly. A type outside these keys must be
        /// added before it is read, since the dictionary indexer throws KeyNotFoundException for a
        /// missing key.
        /// </summary>
        private Dictionary<IfcCommonType, List<McNetIfcNode>> m_nodesByType = new Dictionary<IfcCommonType, List<McNetIfcNode>>
        {
            {
                IfcCommonType.IfcFurnishingElement,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcBuildingElement,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcFacadeElement,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcSystem,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcPlate,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcFlowElement,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcFlowFitting,
                new List<McNetIfcNode>()
            },
            {
                IfcCommonType.IfcDistributionSegment,
                new List<McNetIfcNode>()
            }
        };

        #endregion

        #region Конструкторы

        public FloorPlan()
        {
        }

        #endregion
    }
}

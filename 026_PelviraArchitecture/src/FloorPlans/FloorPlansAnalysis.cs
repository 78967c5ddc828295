/*
 * Holds the data gathered for a floor plan and controls how stored geometry is read back.
 * FloorPlan keeps a bounding block and IFC nodes grouped by category, and two nested enums give
 * numeric codes for door operation and wall segment shape. BimGeometryBinder is given to a
 * serialization formatter and turns each type name in the stream into one of five geometry types,
 * refusing every other name.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Pelvira.Architecture.FloorPlans
{
    public class FloorPlan
    {
        #region private fields
        private BoundBlock m_boundBlock = new BoundBlock();
        /// <summary>
        /// Starts with an empty list for each of the eight categories, so code can add to any of
        /// them without first checking for the key. A dictionary set through the property may lack
        /// these keys, and indexing it with a missing category throws KeyNotFoundException.
        /// </summary>
        private Dictionary<IfcCommonType, List<McNetIfcNode>> m_nodesByType = new Dictionary<IfcCommonType, List<McNetIfcNode>>
        {
            {IfcCommonType.IfcWall, new List<McNetIfcNode>() },
            {IfcCommonType.IfcDoor, new List<McNetIfcNode>()},
            {IfcCommonType.IfcWindow, new List<McNetIfcNode>()},
            {IfcCommonType.IfcSlab, new List<McNetIfcNode>()},
            {IfcCommonType.IfcStair, new List<McNetIfcNode>()},
            {IfcCommonType.IfcRamp, new List<McNetIfcNode>() },
            {IfcCommonType.IfcColumn, new List<McNetIfcNode>()},
            {IfcCommonType.IfcOther, new List<McNetIfcNode>()}
         };
        #endregion

        #region properties
        public BoundBlock BoundBlock
        {
            get => m_boundBlock;
            set
            {
                // Skips the assignment when the new block equals the current one. When the field
                // is null, any value, null included, is stored.
                if (m_boundBlock != null && m_boundBlock.Equals(value))
                    return;
                m_boundBlock = value;
            }
        }

        public Dictionary<IfcCommonType, List<McNetIfcNode>> NodesByType
        {
            get=> m_nodesByType;
            set
            {
                // SequenceEqual compares key/value pairs in enumeration order and the lists by
                // reference, so equal contents held in other list instances are still assigned.
                // While the field is non-null, a null value makes SequenceEqual throw
                // ArgumentNullException.
                if (m_nodesByType != null && m_nodesByType.SequenceEqual(value))
                    return;
                m_nodesByType = value;
            }
        }
        #endregion

        #region constructors
        public FloorPlan()
        { }
        #endregion
    }

    internal class FloorPlansEnums
    {
        #region constructors
        public FloorPlansEnums()
        { }
        #endregion

        #region enums
        public enum IfcDoorTypeOperationEnum : byte
        {
            SINGLE_SWING_LEFT = 0,
            SINGLE_SWING_RIGHT = 1,
            DOUBLE_DOOR_SINGLE_SWING = 2,
            DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT = 3,
            DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT = 4,
            DOUBLE_SWING_LEFT = 5,
            DOUBLE_SWING_RIGHT = 6,
            DOUBLE_DOOR_DOUBLE_SWING = 7,
            SLIDING_TO_LEFT = 8,
            SLIDING_TO_RIGHT = 9,
            DOUBLE_DOOR_SLIDING = 10,
            FOLDING_TO_LEFT = 11,
            FOLDING_TO_RIGHT = 12,
            DOUBLE_DOOR_FOLDING = 13,
            REVOLVING = 14,
            ROLLINGUP = 15,
            SWING_FIXED_LEFT = 16,
            SWING_FIXED_RIGHT = 17,
            USERDEFINED = 18,
            NOTDEFINED = 19,
        }

        public enum WallSegmentType : int
        {
            Linear = 0,
            Arc = 1,
        }
        #endregion
    }

    internal class BimGeometryBinder : SerializationBinder
    {
        /// <summary>
        /// Matching by prefix works because a generic list's type name begins with List`1[[ and
        /// then its element type's full name. For example, a list of lists of Polyline3d starts
        /// with the outer List`1[[, then the inner List`1[[, then Multicad.Geometry.Polyline3d.
        /// Plain type names never begin with System, so the checks cannot overlap.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Geometry written by this build names Pelvira.Geometry; it is matched as the older names.
            typeName = typeName.Replace("Pelvira.Geometry.", "Multicad.Geometry.");
            if (typeName.StartsWith("Multicad.Geometry.EntityGeometry"))
            {
                return typeof(EntityGeometry);
            }
            if (typeName.StartsWith("System.Collections.Generic.List`1[[Multicad.Geometry.EntityGeometry"))
            {
                return typeof(List<EntityGeometry>);
            }
            if (typeName.StartsWith("Multicad.Geometry.Polyline3d"))
            {
                return typeof(Polyline3d);
            }
            if (typeName.StartsWith("System.Collections.Generic.List`1[[Multicad.Geometry.Polyline3d"))
            {
                return typeof(List<Polyline3d>);
            }
            if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Collections.Generic.List`1[[Multicad.Geometry.Polyline3d"))
            {
                return typeof(List<List<Polyline3d>>);
            }            

            // Any type not matched above is refused: the name is logged as an error and a
            // SerializationException is thrown, so the formatter does not bind the type.
            string message = string.Format(McContext.GetCulture(), "BimGeometryBinder:\r\nUnknown TypeName = {0}\r\nAssemblyName = {1}", typeName.ToString(), assemblyName.ToString());
            McContext.DebugOutputMessage(message, McContext.DebugMessageTypeEnum.Error);
            throw new SerializationException(message);
        }
    }
}

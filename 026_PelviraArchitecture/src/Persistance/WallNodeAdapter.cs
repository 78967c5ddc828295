/*
 * Maps wall entities to and from wall project nodes by property name. Start and end points move
 * from project space into entity space with GetTfm when set, and back with its inverse when read.
 * Enum values pass through TryCastValue. Arc versus straight geometry is exposed twice: as the
 * bool is_arc and as the private WallSegmentType under Segment, and both are backed by IsArc.
 * Names not handled here fall to the base. The sync order puts justification, axis offset and the
 * points first, and Width is named as the thickness property that the base may drop in favour of
 * material layers.
 */
namespace Pelvira.Architecture.Persistance
{
    using Renlelia;
    using Pelvira.Architecture.Tools;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Symbols;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Приспособленец конструктива стены
    /// </summary>
    internal class WallNodeAdapter : MaterialProductNodeAdapterBase
    {
        /// <summary>
        /// This is the enum form of IsArc, used only by the Segment property: Linear maps to false
        /// and Arc maps to true.
        /// </summary>
        private enum WallSegmentType
        {
            Linear,
            Arc,
        }

        public WallNodeAdapter(WallNode node)
            : base(node)
        {
        }

        /// <summary>
        /// Setting value to the object property identified by the <see cref="propertyName"/>.
        /// </summary>
        /// <param name="entity">The object to set property to.</param>
        /// <param name="propertyName">The name of the property to set, identifies the property.</param>
        /// <param name="nodeValue">New value of the property.</param>
        /// <returns>True if value been set succesfully.</returns>
        protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            // Entities that are not walls go straight to the base.
            var o = entity as McPTWall;

            if (o != null)
            {
                // A recognised name returns true even when the value's type does not match and
                // nothing is written.
                switch (propertyName)
                {
                    case "is_arc": if (nodeValue is bool) { o.IsArc = (bool)nodeValue; } break;
                    case "Justify":
                        {
                            McPTWall.WallJusttify wallJusttify;
                            if (TryCastValue(nodeValue, out wallJusttify))
                            {
                                o.Justtify = wallJusttify;
                            }
                        }

                        break;
                    case "Type":
                        {
                            WallType wallType;
                            if (TryCastValue(nodeValue, out wallType))
                            {
                                o.WallType = wallType;
                            }
                        }

                        break;
                    // Points are stored in project space on the node. The getter reverses this
                    // transform, so the node value survives a set followed by a get.
                    case "Start point": if (nodeValue is Point3d) { var point = ((Point3d)nodeValue); var p = point.TransformBy(GetTfm()); o.StartPoint = p; } break;
                    case "End point": if (nodeValue is Point3d) { var p = ((Point3d)nodeValue).TransformBy(GetTfm()); o.EndPoint = p; } break;
                    case "bulge": if (nodeValue is double) { o.Bulge = (double)nodeValue; } break;
                    case "axis_offset": if (nodeValue is double) { o.BaseLineOffset = (double)nodeValue; } break;
                    case "ComponentsAreReversed": if (nodeValue is bool) { o.ComponentsAreReversed = (bool)nodeValue; } break;
                    case "Representation":
                        {
                            WallRepresentation representation;
                            if (TryCastValue(nodeValue, out representation))
                            {
                                o.Representation = representation;
                            }
                        }

                        break;
                    // Segment writes the same IsArc flag as is_arc, so when both are synced,
                    // whichever comes later in the order wins.
                    case "Segment":
                        {
                            WallSegmentType segment;
                            if (TryCastValue(nodeValue, out segment))
                            {
                                o.IsArc = segment == WallSegmentType.Arc;
                            }
                        }

                        break;
                    default:
                        return base.SetObjectProperty(entity, propertyName, nodeValue);
                }

                return true;
            }

            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        /// <summary>
        /// Getting value of the object property identified by the <see cref="propertyName"/>.
        /// </summary>
        /// <param name="entity">The object to get property from.</param>
        /// <param name="propertyName">The name of the property to get, identifies the property.</param>
        /// <param name="objectValue">Retrieved property value.</param>
        /// <returns>True if value retrieved succesfully.</returns>
        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            // This is assigned up front because the loops case can return true without setting a
            // value. The result is then null when the owning product is missing or is not main.
            objectValue = null;

            var o = entity as McPTWall;

            if (o != null)
            {
                switch (propertyName)
                {
                    case "is_arc": objectValue = o.IsArc; return true;
                    case "Justify": objectValue = o.Justtify; return true;
                    case "Type": objectValue = o.WallType; return true;
                    case "Start point": var p1 = o.StartPoint; var t1 = this.GetTfm(); objectValue = p1.TransformBy(t1.Inverse()); return true;
                    case "End point": var p2 = o.EndPoint; var t2 = this.GetTfm(); objectValue = p2.TransformBy(t2.Inverse()); return true;
                    case "loops":
                        // Only the main product publishes loops. Each connected contour is wrapped
                        // as a LocationLoops, moved back into project space, and then the whole
                        // set is serialized to a string.
                        if (_OwnerProduct != null && _OwnerProduct.IsMain)
                        {
                            var contours = o.GetConnectedContour().Select(contour => new LocationLoops(contour).TransformBy(GetTfm().Inverse()));
                            objectValue = ArchitectureProjectAdapter.StoreLoops(contours);
                        }

                        return true;
                    case "bulge": objectValue = o.Bulge; return true;
                    case "axis_offset": objectValue = o.BaseLineOffset; return true;
                    case "ComponentsAreReversed": objectValue = o.ComponentsAreReversed; return true;
                    case "Representation": objectValue = o.Representation; return true;
                    case "Segment": objectValue = o.IsArc ? WallSegmentType.Arc : WallSegmentType.Linear; return true;

                    default: return base.GetObjectProperty(entity, propertyName, out objectValue);
                }
            }

            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        /// <summary>
        /// Getting a properties list arranged for synchroniztion.
        /// </summary>
        /// <param name="propertySource">An object features source.</param>
        /// <returns>Ordered list of properties.</returns>
        public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
        {
            var result = base.GetPropertiesArrangedForSynchronization(propertySource);

            // Each call puts its name at the front, so the calls run in reverse of the wanted
            // order. With all four names present, the list starts Justify, axis_offset, Start
            // point, End point, so alignment and offset are synced before the points.
            result.MoveToFirstPosition("End point");
            result.MoveToFirstPosition("Start point");
            result.MoveToFirstPosition("axis_offset");
            result.MoveToFirstPosition("Justify");

            return result;
        }

        /// <summary>
        /// Получает имя свойства двойника толщины.
        /// </summary>
        /// <returns>Имя свойства двоника толщины.</returns>
        protected sealed override string GetEntityThicknessPropertyName()
        {
            // Width plays the thickness role for walls. The base removes it from the sync list
            // when the style source holds a non-empty material layer collection.
            return "Width";
        }
    }
}

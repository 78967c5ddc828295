/*
 * Translates between an IFC MaterialLayerSetUsage and a wall's axis justification.
 * FillWallNodePropertiesFromMaterials reads direction sense and baseline offset into WallNode
 * settings; CreateMaterials goes back through GetDirectionSense and GetOffsetFromBaseline, which
 * invert that mapping, so a FromBaseLine offset survives a round trip.
 */
using Xbim.Ifc4.Interfaces;
using System;
using Pelvira.Architecture;

namespace Pelvira.Architecture.Ifc.Tools
{
    using LorreVan;
    using Pelvira.Geometry;
    using Pelvira.Bim;

    internal class WallMaterialsToAxisJustifyConverter
    {
        public void FillWallNodePropertiesFromMaterials(WallNode wallNode, MaterialLayerSetUsage ifcMaterials)
        {
            // A null wall or null materials leaves the wall untouched.
            if (wallNode == null || ifcMaterials == null)
                return;

            double offsetFromBaseLine = ifcMaterials.OffsetFromBaseline;
            var thickness = ifcMaterials.Thickness;
            // A NEGATIVE direction sense marks the components as reversed and selects the first of
            // the two mapping tables below.
            var bComponentsAreReversed = ifcMaterials.DirectionSense == IfcDirectionSenseEnum.NEGATIVE;
            wallNode.ComponentsAreReversed = bComponentsAreReversed;
            double offsetFromCenter = 0.0;

            WallJusttify wallAxisJustify;
            if (bComponentsAreReversed)
            {
                // Reversed layers: offset t/2 is Center, 0 is Left, t is Right. Checks run in this
                // order, so with thickness 0 all three match and Center wins.
                if (Util.FEQ(offsetFromBaseLine, thickness / 2.0))
                {
                    wallAxisJustify = WallJusttify.Center;
                }
                else if (Util.FEQ(offsetFromBaseLine, 0.0))
                {
                    wallAxisJustify = WallJusttify.Left;
                }
                else if (Util.FEQ(offsetFromBaseLine, thickness))
                {
                    wallAxisJustify = WallJusttify.Right;
                }
                else
                {
                    wallAxisJustify = WallJusttify.FromBaseLine;
                    // Reversed, thickness 300, offset 100 gives offsetFromCenter -150 + 100 = -50.
                    offsetFromCenter = - thickness / 2.0 + ifcMaterials.OffsetFromBaseline;
                }
            }
            else
            {
                // Forward layers use negated offsets: -t/2 is Center, 0 is Right, -t is Left.
                if (Util.FEQ(offsetFromBaseLine, - thickness / 2.0))
                {
                    wallAxisJustify = WallJusttify.Center;
                }
                else if (Util.FEQ(offsetFromBaseLine, 0.0))
                {
                    wallAxisJustify = WallJusttify.Right;
                }
                else if (Util.FEQ(offsetFromBaseLine, -thickness))
                {
                    wallAxisJustify = WallJusttify.Left;
                }
                else
                {
                    wallAxisJustify = WallJusttify.FromBaseLine;
                    // Forward, thickness 300, offset -100 matches none, so FromBaseLine with
                    // offsetFromCenter 150 - 100 = 50.
                    offsetFromCenter = thickness / 2.0 + ifcMaterials.OffsetFromBaseline;
                }
            }

            wallNode.AxisJustify = wallAxisJustify;
            wallNode.OffsetFromCenter = offsetFromCenter;
            // Thickness is overwritten with the usage thickness, the same value the tests above
            // compared against.
            wallNode.Thickness = thickness;

        }


        public MaterialLayerSetUsage CreateMaterials(Model model, MaterialLayerSet materialLayerSet, bool bComponentsAreReversed, WallJusttify wallAxisJustify, double offsetFromCenter, IfcLayerSetDirectionEnum layersDirection)
        {
            // Returns null when either the set or the model is missing; the offset is computed
            // from the set's own thickness.
            if (materialLayerSet == null || model == null)
                return null;

            var materialsThickness = materialLayerSet.Thickness;
            var directionOfMaterials = GetDirectionSense(bComponentsAreReversed);
            var offsetFromBaseline = GetOffsetFromBaseline(bComponentsAreReversed, wallAxisJustify, offsetFromCenter, materialsThickness);

            return new MaterialLayerSetUsage(model, materialLayerSet, layersDirection, offsetFromBaseline, directionOfMaterials);
        }

        public IfcDirectionSenseEnum GetDirectionSense(bool bComponentsAreReversed)
        {
            if (bComponentsAreReversed)
                return IfcDirectionSenseEnum.NEGATIVE;
            else
                return IfcDirectionSenseEnum.POSITIVE;
        }

        /// <summary>
        /// Inverse of the tables in FillWallNodePropertiesFromMaterials: forward FromBaseLine with
        /// offsetFromCenter 50 and thickness 300 gives 50 - 150 = -100, the offset that produced 50
        /// there.
        /// </summary>
        public double GetOffsetFromBaseline(bool bComponentsAreReversed, WallJusttify wallAxisJustify, double offsetFromCenter, double materialsThickness)
        {
            double result = 0.0;
            if (bComponentsAreReversed)
            {
                switch (wallAxisJustify)
                {
                    case WallJusttify.Center:
                        result = materialsThickness / 2.0;
                        break;
                    case WallJusttify.Left:
                        result = 0.0;
                        break;
                    case WallJusttify.Right:
                        result = materialsThickness;
                        break;
                    case WallJusttify.FromBaseLine:
                        result = offsetFromCenter + materialsThickness / 2.0;
                        break;
                    default:
                        // Any WallJusttify value beyond the four handled throws.
                        throw new NotImplementedException("Support for new WallJustify enum value is not implemented.");
                }
            }
            else
            {
                switch (wallAxisJustify)
                {
                    case WallJusttify.Center:
                        result = -materialsThickness / 2.0;
                        break;
                    case WallJusttify.Left:
                        result = -materialsThickness;
                        break;
                    case WallJusttify.Right:
                        result = 0.0;
                        break;
                    case WallJusttify.FromBaseLine:
                        result = offsetFromCenter - materialsThickness / 2.0;
                        break;
                    default:
                        throw new NotImplementedException("Support for new WallJustify enum value is not implemented.");
                }    
            }
            return result;
        }
    }
}

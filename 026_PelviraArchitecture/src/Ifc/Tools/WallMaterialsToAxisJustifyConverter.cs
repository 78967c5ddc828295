/*
 * Maps between a wall's IFC layer-set usage and its own justification settings.
 * FillWallNodePropertiesFromMaterials reads direction sense and baseline offset into reversal,
 * axis justification, offset from center and thickness. CreateMaterials, GetDirectionSense and
 * GetOffsetFromBaseline compute the opposite direction. The import and export mappings mirror each
 * other case by case.
 */
using Pelvira.Architecture.Materials;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan;
using System;
using Xbim.Ifc4.Interfaces;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal class WallMaterialsToAxisJustifyConverter
    {
        public void FillWallNodePropertiesFromMaterials(WallNode wallNode, MaterialLayerSetUsage ifcMaterials)
        {
            if (wallNode == null || ifcMaterials == null)
                return;

            var offsetFromBaseline = ifcMaterials.OffsetFromBaseline;
            var materialsThickness = ifcMaterials.MaterialLayerSet.Thickness;
            var directionSense = ifcMaterials.DirectionSense;

            // Only a NEGATIVE direction sense marks the layers as reversed; any other value counts
            // as positive.
            var direction = directionSense == IfcDirectionSenseEnum.NEGATIVE;
            wallNode.ComponentsAreReversed = direction;

            double offsetFromCenter = 0;
            McPTWall.WallJusttify wallAxisJustify;
            if (direction)
            {
                // With reversed layers the baseline offset runs from 0 to the thickness: half the
                // thickness means center, 0 means left and the full thickness means right.
                if (Util.FEQ(offsetFromBaseline, materialsThickness / 2))
                    wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_CENTER;
                else if (Util.FEQ(offsetFromBaseline, 0))
                    wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_LEFT;
                else if (Util.FEQ(offsetFromBaseline, materialsThickness))
                    wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT;
                else
                {
                    // Any other offset becomes a free position with an offset from center.
                    // Example: thickness 0.3 and offset 0.1 give -0.15 + 0.1 = -0.05.
                    wallAxisJustify = McPTWall.WallJusttify.MC_WallInsertGLUEPOS;
                    offsetFromCenter = -materialsThickness / 2 + ifcMaterials.OffsetFromBaseline;
                }
            }
            else
            {
                // Without reversal the offsets are negative: -thickness/2 means center, 0 means
                // right and -thickness means left, mirroring the reversed case.
                if (Util.FEQ(offsetFromBaseline, -materialsThickness / 2))
                    wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_CENTER;
                else if (Util.FEQ(offsetFromBaseline, 0))
                    wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT;
                else if (Util.FEQ(offsetFromBaseline, -materialsThickness))
                    wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_LEFT;
                else
                {
                    wallAxisJustify = McPTWall.WallJusttify.MC_WallInsertGLUEPOS;
                    // Example: thickness 0.3 and offset -0.1 give 0.15 - 0.1 = 0.05, and
                    // GetOffsetFromBaseline turns 0.05 back into -0.1.
                    offsetFromCenter = materialsThickness / 2 + ifcMaterials.OffsetFromBaseline;
                }
            }

            wallNode.AxisJustify = wallAxisJustify;
            wallNode.OffsetFromCenter = offsetFromCenter;
            // The wall thickness is replaced by the layer set's total thickness.
            wallNode.Thickness = materialsThickness;
        }

        public MaterialLayerSetUsage CreateMaterials(Model model, MaterialLayerSet materialLayerSet, bool bComponentsAreReversed, McPTWall.WallJusttify wallAxisJustify, double offsetFromCenter, IfcLayerSetDirectionEnum layersDirection)
        {
            // Returns null without a layer set or a model. Otherwise the offset and sense come
            // from the helpers below, which apply the same rules that the import side reads.
            if (materialLayerSet == null || model == null)
                return null;

            var materialsThicknessCommon = materialLayerSet.Thickness;
            var directionSense = GetDirectionSense(bComponentsAreReversed);
            var offsetFromBaseline = GetOffsetFromBaseline(bComponentsAreReversed, wallAxisJustify,
                                                           offsetFromCenter, materialsThicknessCommon);
            return new MaterialLayerSetUsage(model, materialLayerSet,
                                      layersDirection, offsetFromBaseline, directionSense);
        }

        public IfcDirectionSenseEnum GetDirectionSense(bool bComponentsAreReversed)
        {
            return bComponentsAreReversed ? IfcDirectionSenseEnum.NEGATIVE : IfcDirectionSenseEnum.POSITIVE;
        }

        public double GetOffsetFromBaseline(bool bComponentsAreReversed, McPTWall.WallJusttify wallAxisJustify,
                                                  double offsetFromCenter, double materialsThickness)
        {
            double offsetFromBaseline = 0;
            if (bComponentsAreReversed)
            {
                switch (wallAxisJustify)
                {
                    case (McPTWall.WallJusttify.WALL_JUSTIFY_CENTER):
                        offsetFromBaseline = materialsThickness / 2;
                        break;
                    case (McPTWall.WallJusttify.WALL_JUSTIFY_LEFT):
                        offsetFromBaseline = 0;
                        break;
                    case (McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT):
                        offsetFromBaseline = materialsThickness;
                        break;
                    // A free position adds half the thickness. Example: offset from center 0.05
                    // with thickness 0.3 gives 0.2, which import reads back as a free position
                    // with 0.05.
                    case (McPTWall.WallJusttify.MC_WallInsertGLUEPOS):
                        offsetFromBaseline = offsetFromCenter + materialsThickness / 2;
                        break;
                    default:
                        // In both branches, any justification outside the four handled values
                        // throws NotImplementedException.
                        throw new NotImplementedException("Support for new WallJustify enum value is not implemented.");
                }
            }
            else
            {
                switch (wallAxisJustify)
                {
                    case (McPTWall.WallJusttify.WALL_JUSTIFY_CENTER):
                        offsetFromBaseline = -materialsThickness / 2;
                        break;
                    case (McPTWall.WallJusttify.WALL_JUSTIFY_LEFT):
                        offsetFromBaseline = -materialsThickness;
                        break;
                    case (McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT):
                        offsetFromBaseline = 0;
                        break;
                    // Without reversal half the thickness is subtracted, so 0.05 with thickness
                    // 0.3 becomes -0.1.
                    case (McPTWall.WallJusttify.MC_WallInsertGLUEPOS):
                        offsetFromBaseline = offsetFromCenter - materialsThickness / 2;
                        break;
                    default:
                        throw new NotImplementedException("Support for new WallJustify enum value is not implemented.");
                }
            }

            return offsetFromBaseline;
        }
    }
}

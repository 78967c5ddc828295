/*
 * Converts between an IFC material layer set usage (baseline offset, direction sense, thickness)
 * and a Multicad wall node's axis justification, offset from center and reversed-components flag,
 * in both directions. FillWallNodePropertiesFromMaterials reads a usage into a WallNode.
 * CreateMaterials builds a usage from wall settings through GetDirectionSense and
 * GetOffsetFromBaseline. For each justification, GetOffsetFromBaseline gives the baseline offset
 * that the fill method maps back to that justification, so a wall keeps its settings through a
 * round trip.
 */
using System;
using LorreVan;
using Xbim.Ifc2x3.MaterialResource;

namespace Pelvira.Architecture.Ifc.Tools
{
	#region WallMaterialsToAxisJustifyConverter class

	/// <summary>
	/// Конвертирует свойства IFC-материала в свойства осевой линии стены Multicad.
	/// </summary>
	internal class WallMaterialsToAxisJustifyConverter
	{
		#region public methods

		/// <summary>
		/// Конвертирует свойства IFC-материала в свойства осевой линии стены Multicad (тип привязки осевой линии относительно позиционной линии стены и смещение от позиционной линии).
		/// </summary>
		/// <param name="wallNode">Узел стены сборки Multicad.</param>
		/// <param name="ifcMaterials">IFC-материал стены.</param>
		public void FillWallNodePropertiesFromMaterials(
			WallNode wallNode,
			MaterialLayerSetUsage ifcMaterials)
		{
			// With a missing node or usage the method returns and leaves the node unchanged.
			if (wallNode == null || ifcMaterials == null)
			{
				return;
			}

			// Коррекция компонент
			double alpha = ifcMaterials.OffsetFromBaseline;
			double thickness = ifcMaterials.Thickness;

			// Only a NEGATIVE direction sense counts as reversed. The flag is stored on the node
			// and also picks which set of offset rules applies below.
			bool componentsAreReversed = (ifcMaterials.DirectionSense == IfcDirectionSenseEnum.NEGATIVE);
			wallNode.ComponentsAreReversed = componentsAreReversed;

			double offset = 0.0;
			McPTWall.WallJusttify wallAxisJustify;
			if (componentsAreReversed)
			{
				// With reversed components the baseline offsets are positive: thickness/2 means
				// center, 0 means left and the full thickness means right.
				if (Util.FEQ(alpha, thickness / 2))
				{
					wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_CENTER;
				}
				else if (Util.FEQ(alpha, 0))
				{
					wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_LEFT;
				}
				else if (Util.FEQ(alpha, thickness))
				{
					wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT;
				}
				else
				{
					// Any other offset becomes a glued position measured from the center. For
					// example, thickness 300 and alpha 200 give -150 + 200 = 50.
					wallAxisJustify = McPTWall.WallJusttify.MC_WallInsertGLUEPOS;
					offset = -thickness / 2 + ifcMaterials.OffsetFromBaseline;
				}
			}
			else
			{
				// Without reversal the offsets are negative: -thickness/2 means center, 0 means
				// right and -thickness means left.
				if (Util.FEQ(alpha, -thickness / 2))
				{
					wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_CENTER;
				}
				else if (Util.FEQ(alpha, 0))
				{
					wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT;
				}
				else if (Util.FEQ(alpha, -thickness))
				{
					wallAxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_LEFT;
				}
				else
				{
					wallAxisJustify = McPTWall.WallJusttify.MC_WallInsertGLUEPOS;
					// For example, thickness 300 and alpha -100 give 150 - 100 = 50.
					// GetOffsetFromBaseline turns 50 back into -100.
					offset = thickness / 2 + ifcMaterials.OffsetFromBaseline;
				}
			}

			wallNode.AxisJustify = wallAxisJustify;
			wallNode.OffsetFromCenter = offset;
			// The offset stays 0 for the three fixed justifications and is non-zero only for the
			// glued position.
			wallNode.Thickness = thickness;
		}

		/// <summary>
		/// Создать экземпляр <see cref="MaterialLayerSetUsage"/> с заполненными свойствами, определяющими текущие глобально настроенные свойства использования материала.
		/// </summary>
		/// <param name="model">Модель, в контексте которой создается материал.</param>
		/// <param name="materialLayerSet">Набор слоев материала.</param>
		/// <param name="wallAxisJustify">Привязка осевой линии стены.</param>
		/// <param name="offsetFromCenter">Смещение осевой линии стены от центра.</param>
		/// <returns>Созданный материал.</returns>
		public MaterialLayerSetUsage CreateMaterials(Model model, MaterialLayerSet materialLayerSet, bool componentsAreReversed, McPTWall.WallJusttify wallAxisJustify, Double offsetFromCenter, IfcLayerSetDirectionEnum layersDirection)
		{
			// Without a layer set or a model no usage is built, and callers get null.
			if (materialLayerSet == null || model == null)
			{
				return null;
			}

			// The thickness comes from the layer set, so the computed offsets match the layers
			// being exported.
			double thickness = materialLayerSet.Thickness;
			IfcDirectionSenseEnum directionSense = GetDirectionSense(componentsAreReversed);
			double offsetFromBaseline = GetOffsetFromBaseline(
				componentsAreReversed, wallAxisJustify,
				offsetFromCenter, thickness);
			var materialLayerSetUsageDefinition = new MaterialLayerSetUsage(model, materialLayerSet, layersDirection, offsetFromBaseline, directionSense);
			return materialLayerSetUsageDefinition;
		}

		public IfcDirectionSenseEnum GetDirectionSense(bool componentsAreReversed)
		{
			return componentsAreReversed ? IfcDirectionSenseEnum.NEGATIVE : IfcDirectionSenseEnum.POSITIVE;
		}

		/// <summary>
		/// This is the inverse of the branches in FillWallNodePropertiesFromMaterials.
		/// offsetFromCenter is used only for MC_WallInsertGLUEPOS.
		/// </summary>
		public double GetOffsetFromBaseline(bool componentsAreReversed,
			McPTWall.WallJusttify wallAxisJustify, double offsetFromCenter,
			double materialsThickness)
		{
			double offsetFromBaseline = 0;
			if (componentsAreReversed)
			{
				switch (wallAxisJustify)
				{
					case McPTWall.WallJusttify.WALL_JUSTIFY_CENTER:
						offsetFromBaseline = materialsThickness / 2;
						break;
					case McPTWall.WallJusttify.WALL_JUSTIFY_LEFT:
						offsetFromBaseline = 0;
						break;
					case McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT:
						offsetFromBaseline = materialsThickness;
						break;
					case McPTWall.WallJusttify.MC_WallInsertGLUEPOS:
						offsetFromBaseline = offsetFromCenter + materialsThickness / 2;
						break;
					default:
						// A justify value outside the four handled cases throws instead of quietly
						// giving offset 0.
						throw new NotImplementedException("Support for new WallJustify enum value is not implemented.");
				}
			}
			else
			{
				switch (wallAxisJustify)
				{
					case McPTWall.WallJusttify.WALL_JUSTIFY_CENTER:
						offsetFromBaseline = -materialsThickness / 2;
						break;
					case McPTWall.WallJusttify.WALL_JUSTIFY_LEFT:
						offsetFromBaseline = -materialsThickness;
						break;
					case McPTWall.WallJusttify.WALL_JUSTIFY_RIGHT:
						offsetFromBaseline = 0;
						break;
					case McPTWall.WallJusttify.MC_WallInsertGLUEPOS:
						// For example, offsetFromCenter 50 and thickness 300 give 50 - 150 = -100.
						offsetFromBaseline = offsetFromCenter - materialsThickness / 2;
						break;
					default:
						throw new NotImplementedException("Support for new WallJustify enum value is not implemented.");
				}
			}
			return offsetFromBaseline;
		}
		#endregion
	}
	#endregion
}

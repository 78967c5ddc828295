/*
 * Picks a colour and transparency purely from the EXPRESS type name of an entity's shape instance,
 * using a fixed table in a switch. A type not in the table, or a provider without metadata, gets
 * White with transparency 0. All three public methods go through the same lookup. This provider
 * ignores the MaterialElement and any values passed in by the caller.
 */
using System.Drawing;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;
using LorreVan;
using LorreVan.IfcAccess;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// Провайдер цвета, предоставляющий цвет визуализации для каждого IfcEntity по умолчанию.
    /// Этот провайдер использовался ранее и заменялся на другие.
    /// </summary>
    internal class IfcEntityDefaultStyleProvider : IIfcEntityStyleProvider
    {
        /// <summary>
        /// Used to turn a shape instance's IfcTypeId into an ExpressType; may be null.
        /// </summary>
        private readonly ExpressMetaData _expressMetaData;

        public IfcEntityDefaultStyleProvider(ExpressMetaData expressMetaData)
        {
            _expressMetaData = expressMetaData;
        }

        /// <summary>
        /// Computes both values and returns only the colour. ProvideTransparency below does the
        /// same lookup for the other value.
        /// </summary>
        public Color ProvideColor(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            Color color;
            double transparency;
            GetColorAndTransparency(GetIfcTypeOf(instance), out color, out transparency);
            return color;
        }

        public double ProvideTransparency(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            Color color;
            double transparency;
            GetColorAndTransparency(GetIfcTypeOf(instance), out color, out transparency);
            return transparency;
        }

        /// <summary>
        /// The incoming clr and transparency are always overwritten, even for types not in the
        /// table.
        /// </summary>
        public void ProvideColorAndTransparency(XbimShapeInstance instance, MaterialElement ifcObject, ref Color clr, ref double transparency)
        {
            GetColorAndTransparency(GetIfcTypeOf(instance), out clr, out transparency);
        }

        /// <summary>
        /// Получает тип объекта по данным его IfcEntity.
        /// </summary>
        /// <param name="instance">Геометрический объект, связанный с IfcEntity.</param>
        /// <returns>Тип EXPRESS.</returns>
        private ExpressType GetIfcTypeOf(XbimShapeInstance instance)
        {
            // Without metadata no type can be resolved, so every entity gets the White default.
            if (_expressMetaData == null)
            {
                return null;
            }
            // The IfcTypeId of the instance selects the EXPRESS type that the switch below matches
            // by name.
            return _expressMetaData.ExpressType(instance.IfcTypeId);
        }

        /// <summary>
        /// Назначает цвет и прозрачность по типу IfcEntity посредством данных по умолчанию.
        /// </summary>
        /// <param name="ifcType">Тип EXPRESS для IfcEntity.</param>
        private static void GetColorAndTransparency(ExpressType ifcType, out Color color, out double transparency)
        {
            // These defaults are what an unknown or null type receives.
            transparency = 0;
            color = Color.White;
            if (ifcType == null)
            {
                return;
            }
            // The match is on the exact type name, so a subtype falls to the default unless it is
            // listed. For example, IfcWallStandardCase has its own case, copying IfcWall's
            // CadetBlue.
            switch (ifcType.Name)
            {
                // IfcSpace and IfcOpeningElement share Red with transparency 0.9, the highest
                // value in the table.
                case "IfcSpace":
                    color = Color.Red;
                    transparency = 0.9;
                    break;
                case "IfcOpeningElement":
                    color = Color.Red;
                    transparency = 0.9;
                    break;
                case "IfcProduct":
                    color = Color.Wheat;
                    break;
                case "IfcBuildingElementProxy":
                    color = Color.HotPink;
                    break;
                case "IfcWall":
                    color = Color.CadetBlue;
                    break;
                case "IfcWallStandardCase":
                    color = Color.CadetBlue;
                    break;
                case "IfcRoof":
                    color = Color.LightSalmon;
                    break;
                case "IfcSlab":
                    color = Color.Khaki;
                    break;
                // IfcWindow is LightBlue with transparency 0.5. Only windows, spaces, openings and
                // furnishing elements get a non-zero transparency.
                case "IfcWindow":
                    color = Color.LightBlue;
                    transparency = 0.5;
                    break;
                case "IfcPlate":
                    color = Color.Yellow;
                    break;
                case "IfcDoor":
                    color = Color.Chocolate;
                    break;
                case "IfcStair":
                    color = Color.LightPink;
                    break;
                case "IfcStairFlight":
                    color = Color.LightPink;
                    break;
                case "IfcBeam":
                    color = Color.LightSlateGray;
                    break;
                case "IfcColumn":
                    color = Color.LightSlateGray;
                    break;
                // IfcFurnishingElement is WhiteSmoke with transparency 0.3.
                case "IfcFurnishingElement":
                    color = Color.WhiteSmoke;
                    transparency = 0.3;
                    break;
                case "IfcDistributionFlowElement":
                    color = Color.AntiqueWhite;
                    break;
                case "IfcFlowFitting":
                    color = Color.PaleGoldenrod;
                    break;
                case "IfcFlowSegment":
                    color = Color.PaleVioletRed;
                    break;
                case "IfcFlowTerminal":
                    color = Color.IndianRed;
                    break;
                case "IfcRailing":
                    color = Color.Goldenrod;
                    break;
                case "IfcRampFlight":
                    color = Color.Green;
                    break;
                case "IfcSite":
                    color = Color.DarkSeaGreen;
                    break;
                case "IfcFooting":
                    color = Color.Yellow;
                    break;
                case "IfcMember":
                    color = Color.Magenta;
                    break;
                // Repeats the White set at the top, so unlisted names keep transparency 0.
                default:
                    color = Color.White;
                    break;
            }
        }
    }
}

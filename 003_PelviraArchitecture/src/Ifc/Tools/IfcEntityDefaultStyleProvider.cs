/*
 * Assigns a fixed display color and transparency to a shape instance by the exact name of its IFC
 * type. It does no lookup of settings, materials or supertypes. Both public methods resolve the
 * instance's IfcTypeId to an ExpressType through lazily loaded metadata, run the same table in
 * GetIfcMaterialAttrs, and each keeps one of its two outputs. A type missing from the table, or an
 * id that resolves to null, yields white with transparency 0.
 */
using System.Drawing;
using LorreVan;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;
using Xbim.Ifc2x3.Kernel;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal class IfcEntityDefaultStyleProvider : IIfcEntityStyleProvider
    {
        /// <summary>
        /// Metadata cache, filled on the first read of IfcMetaData and reused for every later call
        /// on this instance.
        /// </summary>
        private ExpressMetaData _metadata;

        private ExpressMetaData IfcMetaData
        {
            get
            {
                // The metadata is built from the module that holds IfcProject, so type ids are
                // resolved against the Ifc2x3 schema types of that module.
                return _metadata ??
                       (_metadata =
                        ExpressMetaData.GetMetadata(typeof (IfcProject).Module));
            }
        }

        public Color ProvideColor(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            Color color;
            double transparency;
            // Both attributes are computed and transparency is thrown away here;
            // ProvideTransparency does the reverse, so for one instance the two results always
            // come from the same table entry.
            GetIfcMaterialAttrs(GetIfcTypeOf(instance), out color, out transparency);

            return color;
        }

        public double ProvideTransparency(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            Color color;
            double transparency;
            GetIfcMaterialAttrs(GetIfcTypeOf(instance), out color, out transparency);

            return transparency;
        }

        private ExpressType GetIfcTypeOf(XbimShapeInstance instance)
        {
            // The id is mapped to its ExpressType; a null result reaches GetIfcMaterialAttrs,
            // which then keeps its defaults.
            return IfcMetaData.ExpressType(instance.IfcTypeId);
        }

        private static void GetIfcMaterialAttrs(ExpressType ifcType, out Color color, out double transparency)
        {
            // Defaults are set first, so a null type or a name with no case below returns opaque
            // white.
            transparency = 0;
            color = Color.White;

            if (ifcType == null)
            {
                return;
            }

            // Only the exact type name matches, so a subtype without its own case gets the
            // defaults instead of its parent's entry. For example, IfcWindow gives LightBlue at
            // 0.5, while IfcCovering, which has no case here, gives White at 0.
            switch (ifcType.Name)
            {
                // Transparency is set only for spaces, openings, windows and furnishing elements;
                // every other case keeps 0.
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
            }
        }
    }
}

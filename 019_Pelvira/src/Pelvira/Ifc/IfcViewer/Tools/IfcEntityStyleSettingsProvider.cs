/*
 * Supplies color and transparency for shape instances. Each instance's IFC type is resolved
 * through the Express metadata. Color comes from the import settings for the first type
 * IfcTypeAscender yields that has an entry, else from IfcImportSettings.DefaultColor. Transparency
 * does not consult the settings and is fixed per exact IFC type name.
 */
using System.Linq;
using System.Windows.Media;
using LorreVan;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;
using DalmeDex.IfcWpf.ISD.Tools;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class IfcEntityStyleSettingsProvider : IIfcEntityStyleProvider
    {
        private readonly ExpressMetaData _expressMetaData;
        private readonly IfcImportSettings _ifcImportSettings;

        public IfcEntityStyleSettingsProvider(ExpressMetaData expressMetaData, IfcImportSettings ifcImportSettings)
        {
            _expressMetaData = expressMetaData;
            _ifcImportSettings = ifcImportSettings;
        }

        public System.Drawing.Color ProvideColor(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            Color color = IfcImportSettings.DefaultColor;
            if (_ifcImportSettings != null)
            {
                var descendingIfcTypes = new IfcTypeAscender(GetIfcTypeOf(instance));
                var inheritedType = descendingIfcTypes.FirstOrDefault(t => _ifcImportSettings.ContainsSettingsForIfcClass(t.Name));
                if (inheritedType != null)
                {
                    color = _ifcImportSettings.GetColor(inheritedType.Name);
                }
            }
            // Converts the WPF media color to a System.Drawing color, copying alpha, red, green
            // and blue unchanged.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public double ProvideTransparency(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            double transparency = 0;
            var ifcType = GetIfcTypeOf(instance);
            if (ifcType != null)
            {
                // The switch compares whole names, so a subtype such as IfcWindowStandardCase gets
                // 0 while IfcWindow gets 0.5.
                switch (ifcType.Name)
                {
                    case "IfcSpace":
                    case "IfcOpeningElement":
                        transparency = 0.9;
                        break;
                    case "IfcWindow":
                        transparency = 0.5;
                        break;
                    case "IfcFurnishingElement":
                        transparency = 0.3;
                        break;
                            
                }
            }
            return transparency;
        }

        /// <summary>
        /// The incoming ref values are overwritten, never read.
        /// </summary>
        public void ProvideColorAndTransparency(XbimShapeInstance instance, MaterialElement ifcObject, ref System.Drawing.Color clr, ref double transparency)
        {
            clr = ProvideColor(instance, ifcObject);
            transparency = ProvideTransparency(instance, ifcObject);
        }

        /// <summary>
        /// Maps the instance's numeric type id to its Express type. Returns null when no metadata
        /// was supplied, which makes ProvideTransparency return 0.
        /// </summary>
        private ExpressType GetIfcTypeOf(XbimShapeInstance instance)
        {
            if (_expressMetaData == null)
            {
                return null;
            }
            return _expressMetaData.ExpressType(instance.IfcTypeId);
        }
    }
}

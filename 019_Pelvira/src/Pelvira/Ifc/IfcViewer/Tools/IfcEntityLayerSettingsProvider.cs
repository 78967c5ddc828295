/*
 * Resolves the layer name and visibility for an IFC type from import settings. The search takes
 * the first type, in the order IfcTypeAscender yields them, for which the settings contain an
 * entry, and reads the values of that class. When no settings object was given or no type matches,
 * the IfcImportSettings defaults are used.
 */
using System.Linq;
using Xbim.Common.Metadata;
using DalmeDex.IfcWpf.ISD.Tools;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class IfcEntityLayerSettingsProvider : IIfcEntityLayerProvider
    {
        /// <summary>
        /// May be null, in which case every method returns the defaults.
        /// </summary>
        private readonly IfcImportSettings _ifcImportSettings;

        public IfcEntityLayerSettingsProvider(IfcImportSettings ifcImportSettings)
        {
            _ifcImportSettings = ifcImportSettings;
        }

        public string ProvideLayer(ExpressType ifcType)
        {
            string layerName = IfcImportSettings.DefaultLayerName;
            if (_ifcImportSettings != null)
            {
                var descendingIfcTypes = new IfcTypeAscender(ifcType);
                var inheritedType = descendingIfcTypes.FirstOrDefault(t => _ifcImportSettings.ContainsSettingsForIfcClass(t.Name));
                // No matching class leaves the default value in place.
                if (inheritedType != null)
                {
                    layerName = _ifcImportSettings.GetLayerName(inheritedType.Name);
                }
            }
            return layerName;
        }

        public bool ProvideVisibility(ExpressType ifcType)
        {
            bool isVisible = IfcImportSettings.DefaultVisibility;
            if (_ifcImportSettings != null)
            {
                var descendingIfcTypes = new IfcTypeAscender(ifcType);
                var inheritedType = descendingIfcTypes.FirstOrDefault(t => _ifcImportSettings.ContainsSettingsForIfcClass(t.Name));
                if (inheritedType != null)
                {
                    isVisible = _ifcImportSettings.GetIsVisible(inheritedType.Name);
                }
            }
            return isVisible;
        }

        /// <summary>
        /// Does a single search for both outputs, so the layer and the visibility always come from
        /// the same matched class.
        /// </summary>
        public void ProvideSettings(ExpressType ifcType, out string layerName, out bool isVisible)
        {
            layerName = IfcImportSettings.DefaultLayerName;
            isVisible = IfcImportSettings.DefaultVisibility;
            if (_ifcImportSettings != null)
            {
                var descendingIfcTypes = new IfcTypeAscender(ifcType);
                var inheritedType = descendingIfcTypes.FirstOrDefault(t => _ifcImportSettings.ContainsSettingsForIfcClass(t.Name));
                if (inheritedType != null)
                {
                    layerName = _ifcImportSettings.GetLayerName(inheritedType.Name);
                    isVisible = _ifcImportSettings.GetIsVisible(inheritedType.Name);
                }
            }
        }
    }
}

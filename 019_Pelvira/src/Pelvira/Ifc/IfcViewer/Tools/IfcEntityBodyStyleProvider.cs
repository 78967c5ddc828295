/*
 * Colours an entity from the style attached to its shape instance. If the instance has no style,
 * it resets to Gray with transparency 0.0 and lets an optional fallback provider refine the
 * values. In CreateConverterFor the fallback is IfcEntityFirstMaterialStyleProvider.
 */
using System.Drawing;
using Xbim.Common.Geometry;
using LorreVan;
using LorreVan.IfcAccess;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// Provides color and transparency for IfcEntity.
    /// A fallback provider is used in case if
    /// the shape instance doesn't include styling at all.
    /// </summary>
    internal class IfcEntityBodyStyleProvider : IIfcEntityStyleProvider
    {
        private readonly Model _model;
        private readonly IIfcEntityStyleProvider _fallbackStyleProvider;

        public IfcEntityBodyStyleProvider(Model model, IIfcEntityStyleProvider fallbackStyleProvider)
        {
            _model = model;
            _fallbackStyleProvider = fallbackStyleProvider;
        }

        /// <summary>
        /// With a style, only the values the accessor actually returns overwrite clr and
        /// transparency; a missing one keeps the caller's value. Without an instance or a style,
        /// the Gray and 0.0 defaults are set before the fallback runs.
        /// </summary>
        public void ProvideColorAndTransparency(XbimShapeInstance instance, MaterialElement ifcObject, ref Color clr, ref double transparency)
        {
            if (instance != null && instance.HasStyle)
            {
                var styleAccessor = new IfcStyleAccessor(_model, instance.StyleLabel);
                var color = styleAccessor.GetPlainColor();
                if (color != null)
                {
                    clr = color.Value;
                }
                var transp = styleAccessor.GetTransparency();
                if (transp != null)
                {
                    transparency = transp.Value;
                }
            }
            else
            {
                clr = Color.Gray;
                transparency = 0.0;
                if (_fallbackStyleProvider != null)
                {
                    _fallbackStyleProvider.ProvideColorAndTransparency(instance, ifcObject, ref clr, ref transparency);
                }
            }
        }
    }
}

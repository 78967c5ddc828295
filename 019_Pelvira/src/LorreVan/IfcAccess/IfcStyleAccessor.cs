/*
 * Reads display colour and transparency from an IFC surface style. An accessor wraps one style,
 * given directly or looked up by entity label. Each query first looks for a rendering entry in the
 * style. Colour falls back to a plain shading entry if there is none. A missing or non-surface
 * style makes every query return null, so callers must treat null as "no style information".
 */
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;

namespace LorreVan.IfcAccess
{
    public class IfcStyleAccessor
    {
        private readonly IIfcSurfaceStyle _ifcSurfaceStyle;

        public IfcStyleAccessor(Model model, int styleLabel)
        {
            // The as-cast leaves the field null when the label refers to another entity type, and
            // GetPlainColor and GetTransparency then return null.
            _ifcSurfaceStyle = model.XBimModel.Instances[styleLabel] as IIfcSurfaceStyle;
        }

        public IfcStyleAccessor (IIfcSurfaceStyle style)
        {
            _ifcSurfaceStyle = style;
        }

        public Color? GetPlainColor()
        {
            if (_ifcSurfaceStyle != null)
            {
                IIfcSurfaceStyleRendering surfaceStyleRendering = GetSurfaceStyleRendering(_ifcSurfaceStyle);
                if (surfaceStyleRendering != null)
                {
                    // A ratio diffuse value scales the surface colour: Red 0.5 with diffuse 0.8
                    // gives 0.5 × 255 × 0.8 = 102.
                    if (surfaceStyleRendering.DiffuseColour is IfcNormalisedRatioMeasure)
                        return ToColor(surfaceStyleRendering.SurfaceColour,
                            (double) ((IfcNormalisedRatioMeasure) surfaceStyleRendering.DiffuseColour));
                    if (surfaceStyleRendering.DiffuseColour is IIfcColourRgb)
                        return ToColor((IIfcColourRgb) surfaceStyleRendering.DiffuseColour);
                    return ToColor(surfaceStyleRendering.SurfaceColour);
                }
                // This is reached only without a rendering entry, so the shading's surface colour
                // is used unscaled.
                IIfcSurfaceStyleShading surfaceStyleShading = GetSurfaceStyleShading(_ifcSurfaceStyle);
                if (surfaceStyleShading != null)
                    return ToColor(surfaceStyleShading.SurfaceColour);
            }
            return null;
        }

        public double? GetTransparency()
        {
            if (_ifcSurfaceStyle != null)
            {
                IIfcSurfaceStyleRendering surfaceStyleRendering = GetSurfaceStyleRendering(_ifcSurfaceStyle);
                if (surfaceStyleRendering != null)
                    return (double) surfaceStyleRendering.Transparency.GetValueOrDefault();
            }
            return null;
        }

        private static Color ToColor(IIfcColourRgb rgb)
        {
            return  ToColor(rgb, 1);
        }

        private static Color ToColor(IIfcColourRgb rgb, double factor)
        {
            // Convert.ToByte rounds to the nearest integer and throws OverflowException when the
            // scaled component falls outside 0–255.
            byte r = Convert.ToByte((double)rgb.Red * 255.0 * factor);
            byte g = Convert.ToByte((double)rgb.Green * 255.0 * factor);
            byte b = Convert.ToByte((double)rgb.Blue * 255.0 * factor);
            return Color.FromArgb(r, g, b);
        }

        private static IIfcSurfaceStyleShading GetSurfaceStyleShading(IIfcSurfaceStyle style)
        {
            return style.Styles.OfType<IIfcSurfaceStyleShading>().FirstOrDefault();
        }

        private static IIfcSurfaceStyleRendering GetSurfaceStyleRendering(IIfcSurfaceStyle style)
        {
            return style.Styles.OfType<IIfcSurfaceStyleRendering>().FirstOrDefault();
        }
    }
}

/*
 * Declares a sheet format with a size from Pelvira.Symbols.McFormat, a settable scale that has a
 * list of standard values, an origin point, an orientation flag, read-only height and width, and
 * client bounds.
 */
using Pelvira.Geometry;
using System.Collections.Generic;

namespace Pelvira.Architecture.Models
{
    interface IMcFormat
    {
        Pelvira.Symbols.McFormat.FormatSize Format { get; set; }
        BoundBlock GetClientBounds();
        double Scale { get; set; }
        IEnumerable<double> GetScaleStandardValues();
        Point3d Origin { get; set; }
        bool IsHorizontal { get; set; }
        double Height { get; }
        double Width { get; }
    }
}

/*
 * Contract that supplies a display color and a transparency value for each Xbim shape instance,
 * taken together with its material element.
 */
using System.Drawing;
using Xbim.Common.Geometry;
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcEntityStyleProvider
    {
        Color ProvideColor(XbimShapeInstance instance, MaterialElement ifcObject);
        double ProvideTransparency(XbimShapeInstance instance, MaterialElement ifcObject);
    }
}

/*
 * Contract that chooses a drawing layer name for a given Xbim express type.
 */
using Xbim.Common.Metadata;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal interface IIfcEntityLayerProvider
    {
        string ProvideLayer(ExpressType ifcType);
    }
}

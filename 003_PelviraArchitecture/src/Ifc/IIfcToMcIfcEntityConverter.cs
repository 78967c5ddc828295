/*
 * Contract that converts a base object from a model into a viewer entity.
 */
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcToMcIfcEntityConverter
    {
        IMcIfcEntity Convert(BaseObject value);
    }
}

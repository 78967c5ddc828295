/*
 * Contract that imports a model into a solution through a supplied import adapter and returns a
 * project node.
 */
using LorreVan;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcImporter
    {
        ProjectNode Import(Model model, SolutionNode project, IIfcImportAdapter ifcImportAdapter);
    }
}

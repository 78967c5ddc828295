/*
 * Builds a solution node for a document. It selects the McIfcEntity objects belonging to the
 * document's id and converts each one through the project converter. Only results that yield a
 * project node are kept and added to a new IfcSolutionNode. Entities that are not IFC projects
 * convert to null and are dropped.
 */
using System.Collections.Generic;
using Pelvira.Architecture;
using Pelvira.Architecture.Models;
using Pelvira.DatabaseServices;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class DocumentIfcProjectProvider : Pelvira.Architecture.IConverter<IContainer, IObservableSolutionNode>
    {
        private readonly Pelvira.Architecture.IConverter<IMcIfcEntity, IProjectNode> _converter;

        public DocumentIfcProjectProvider()
        {
            _converter = new McIfcEntityToIProjectNodeSafeConverter();
        }

        public IObservableSolutionNode Convert(IContainer document)
        {
            var projects = new List<IProjectNode>();
            var mcObjectIds = McObjectManager.SelectObjects(ObjectFilter.Create().AddDocId(new McObjectId(document.Id)).AddType(typeof(McIfcEntity)));
            foreach (var mcObjectId in mcObjectIds)
            {
                var mcIfcEntity = mcObjectId.GetObjectOfType<McIfcEntity>();
                var project = _converter.Convert(mcIfcEntity);
                if (project != null)
                {
                    projects.Add(project);
                }
            }
            // When the document holds no projects, an empty solution node is still returned.
            IfcSolutionNode solutionNode = new IfcSolutionNode();
            solutionNode.AddProjects(projects);
            return solutionNode;
        }
    }
}

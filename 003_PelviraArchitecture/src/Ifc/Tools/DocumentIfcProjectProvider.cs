/*
 * Builds a fresh project collection on each call. It selects every McIfcEntity object in the given
 * document, turns each into a project node through the converter, and drops the ones that convert
 * to null. Nothing is cached, so each call reflects the document's current contents.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    using System.Collections.Generic;
    using Pelvira.Architecture.Models;
    using Pelvira.DatabaseServices;

    /// <summary>
    /// Предоставляет коллекцию ифк-проектов, динамически извлекая ее из документа.
    /// </summary>
    internal class DocumentIfcProjectProvider : IConverter<IContainer, IProjectCollectionNode>
    {
        private readonly IConverter<IMcIfcEntity, IProjectNode> _converter;

        public DocumentIfcProjectProvider()
        {
            _converter = new McEntityToIProjectNodeSafeConverter();
        }

        public IProjectCollectionNode Convert(IContainer document)
        {
            var projects = new List<IProjectNode>();
            // The filter keeps only objects of type McIfcEntity whose document id matches the
            // container's Id.
            List<McObjectId> ids = McObjectManager.SelectObjects(ObjectFilter.Create().AddDocId(new McObjectId(document.Id)).AddType(typeof(McIfcEntity)));
            foreach (McObjectId id in ids)
            {
                var ifcEntity = id.GetObjectOfType<McIfcEntity>();
                var ifcProject = _converter.Convert(ifcEntity);
                // Entities that are not projects, or that fail to convert, come back null and are
                // skipped.
                if (ifcProject != null)
                    projects.Add(ifcProject);
            }
            var projectCollectionNode = new IfcProjectCollectionNode();
            projectCollectionNode.AddProjects(projects);
            return projectCollectionNode;
        }
    }
}

/*
 * Represents a project in the node hierarchy and owns its styles root, materials root, sites,
 * buildings and optional IFC store nodes. When created under a solution it adds its default
 * children at once: a styles root with a group for each style category, and a materials root with
 * a group for each material category. A project built from an existing storage skips this step.
 * Names, true north, the model project id and IFC file data are stored as keyed properties with
 * defaults. Sites and buildings are reached through wrappers that create new child nodes under
 * this project.
 */
using System;
using System.Globalization;
using System.Linq;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Represents the project structure element in the structural hierarchy
    /// </summary>
    internal class ProjectNode : ProjectArchNodeBase, IProjectNode, ISiteOwner, IBuildingOwner
    {
        const string ModelProjectIdPropertyName = "ModelProjectId";

        /// <summary>
        /// Passes changes of one node to the nodes that depend on it elsewhere in the hierarchy
        /// (a changed set of material layers to the styles that use it).
        /// </summary>
        internal static readonly IProjectEventMediator Mediator = new ProjectEventMediator();

        public ProjectNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public ProjectNode(SolutionNode parent)
            : base(parent)
        {
            CreateDefaultNodes(this);
        }

        public IfcModificationStoreNode GetIfcModificationStore(bool bCreateIfNonePresent)
        {
            // Returns the first existing store. When there is none, it creates one only if asked
            // and otherwise returns null.
            var res = GetChildren<IfcModificationStoreNode>().FirstOrDefault();
            if (res == null)
            {
                if (bCreateIfNonePresent)
                {
                    res = new IfcModificationStoreNode(this);
                }
            }

            return res;
        }

        public StylesRootNode StylesRoot
        {
            get { return GetChildren<StylesRootNode>().FirstOrDefault(); }
        }

        public MaterialsRootNode MaterialsRoot
        {
            get { return GetChildren<MaterialsRootNode>().FirstOrDefault(); }
        }

        public ISiteCollection Sites
        {
            get { return new SiteCollection(this); }
        } 

        public IBuildingCollection Buildings
        {
            get { return new BuildingCollection(this); }
        }

        public McObjectId ModelProjectId
        {
            get
            {
                return GetProperty(ModelProjectIdPropertyName, McObjectId.Null);
            }
            set
            {
                SetProperty(ModelProjectIdPropertyName, value);
            }
        }

        public string LongName
        {
            get { return GetProperty("LongName", default(string)); }
            set { SetProperty("LongName", value); }
        }

        public string Description
        {
            get { return GetProperty("Description", String.Empty); }
            set { SetProperty("Description", value); }
        }

        public string Phase
        {
            get { return GetProperty("Phase", String.Empty); }
            set { SetProperty("Phase", value); }
        }

        public Vector3d TrueNorth
        {
            // An unset true north reads as the Y axis.
            get { return GetProperty("TrueNorthDirection", Vector3d.YAxis); }
            set { SetProperty("TrueNorthDirection", value); }
        }

        public static void CreateDefaultNodes(ProjectNode projectNode)
        {
            if (projectNode != null)
            {
                // Existing roots are reused, so the method can run on a project that already has
                // them; material groups are added only for categories that are missing.
                StylesRootNode stylesRoot = (projectNode.StylesRoot) ?? new StylesRootNode(projectNode);
                foreach (var category in StyleCategoryTools.StyleCategories)
                {
                    stylesRoot.AddStyleGroup(category);
                }
                MaterialsRootNode materialsRoot = projectNode.MaterialsRoot ?? new MaterialsRootNode(projectNode);
                foreach (var category in StyleCategoryTools.MaterialCategories)
                {
                    materialsRoot.AddMaterialGroup(category);
                }
            }
        }

        public IfcProjectStoreNode IfcProjectStore
        {
            // SingleOrDefault returns null when there is no store and throws
            // InvalidOperationException when there are two or more.
            get { return GetChildren<IfcProjectStoreNode>().SingleOrDefault(); }
        }

        public string IfcFileName
        {
            get { return GetProperty("FileName", String.Empty); }
            set { SetProperty("FileName", value); }
        }

        public DateTime IfcFileLastModificationUtcTime
        {
            get
            {
                DateTime dateTime;
                // A missing or unparsable value reads as DateTime.MinValue. RoundtripKind keeps
                // the Kind recorded in the string, so a UTC value written with a trailing Z reads
                // back as UTC.
                if (!DateTime.TryParse(GetProperty("IfcFileLastModificationDate", String.Empty),
                    null, DateTimeStyles.RoundtripKind, out dateTime))
                    dateTime = DateTime.MinValue;
                return dateTime;
            }
            set
            {
                // The round-trip "o" format keeps full precision and the Kind; the value is stored
                // as given, without conversion to UTC.
                string iso8601String = value.ToString("o");
                SetProperty("IfcFileLastModificationDate", iso8601String);
            }
        }

        private class SiteCollection : SiteCollectionBase<ProjectNode>
        {
            public SiteCollection(ProjectNode owner) : base(owner)
            {
            }

            protected sealed override SiteNode CreateCore()
            {
                // Creates a new SiteNode under this project; the site constructors add no default
                // children.
                return new SiteNode(_Owner);
            }
        }

        private class BuildingCollection : BuildingCollectionBase<ProjectNode>
        {
            public BuildingCollection(ProjectNode owner) : base(owner)
            {
            }

            protected sealed override BuildingNode CreateCore()
            {
                // Goes through BuildingNode's project constructor, so the new building gets its
                // positions, levels and ConstructionLines floor plan.
                return new BuildingNode(_Owner);
            }
        }
    }
}

/*
 * Keeps the IDs of a project and its root node, and returns the live objects only while the
 * current project still matches those IDs. The constructor fixes both IDs when it gets both
 * arguments. Otherwise each getter adopts the first ID it sees. From then on, a different ID makes
 * the getter log a debug message and return null.
 */
namespace CalvoNia
{
    using Pelvira;
    using Pelvira.Projects;

    public class McProjectHeader
    {
        protected McObjectId m_idProject = McObjectId.Null;
        protected McObjectId m_idRoot = McObjectId.Null;

        /// <summary>
        /// If either argument is null, both IDs stay Null until the Project and NodeRoot getters
        /// fill them in.
        /// </summary>
        public McProjectHeader(McProject Project, McPrjNode NodeRoot)
        {
            if ((Project != null) && (NodeRoot != null))
            {
                this.m_idProject = Project.ID;
                this.m_idRoot = NodeRoot.ID;
            }
        }

        public McObjectId ProjectID
        {
            get
            {
                return this.m_idProject;
            }
        }

        public McProject Project
        {
            get
            {
                // Always asks for the current project instead of looking one up by m_idProject, so
                // the stored ID only guards against a switch to another project.
                McProject project = McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, "Connection");
                if (project != null)
                {
                    if (this.m_idProject.IsNull)
                    {
                        this.m_idProject = project.ID;
                    }
                    else if (this.m_idProject != project.ID)
                    {
                        Main.ErrorDebugMessage("m_idProject != project.ID");
                        return null;
                    }
                }
                return project;
            }
        }

        public McPrjNode NodeRoot
        {
            get
            {
                McProject project = this.Project;
                if (project == null)
                {
                    return null;
                }
                // Goes through Project first, so a project mismatch also gives null here, before
                // the root node is even looked up.
                McPrjNode node = project.GetRootNode("Connection", true);
                if (node != null)
                {
                    if (this.m_idRoot.IsNull)
                    {
                        this.m_idRoot = node.ID;
                    }
                    else if (this.m_idRoot != node.ID)
                    {
                        Main.ErrorDebugMessage("m_idRoot != nodeRoot.ID");
                        return null;
                    }
                }
                if (node == null)
                {
                    Main.ErrorDebugMessage("RootNode is Null");
                }
                return node;
            }
        }
    }
}

  /*
   * Provides part of the object template form: a resource manager that looks resources up in the
   * culture given by McContext before falling back, and the handler for the erase button in the
   * object tree. The handler deletes the sub-object behind a selected child node and removes that
   * node. It then renumbers the parent's remaining child nodes so that their Tag indices again
   * match the parent's children list, and finally refreshes the tab set.
   */
  using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.Symbols;


using Renlelia.Gate;

namespace CalvoNia
{
    public partial class UniversalObjectTemplateForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each lookup first tries McContext.GetCulture(). Any exception from that attempt is
        /// swallowed, and the plain base lookup without a culture is used instead.
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            {
                get
                {
                    return McContext.GetCulture();
                }
            }

            public McCompResMan(Type t)
                : base(t)
            { }
            public override object GetObject(string name)
            {
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch
                { }

                return base.GetObject(name);
            }
            /// <summary>
            /// ResourceManager.GetStream is not virtual, so this member hides it and applies only
            /// when called through a McCompResMan reference.
            /// </summary>
            public UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch
                { }

                return base.GetStream(name);
            }
            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch
                { }

                return base.GetString(name);
            }
            /// <summary>
            /// Ignores the culture argument. It tries the application culture, then the invariant
            /// culture, and gives up silently if both throw.
            /// </summary>
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Only a node whose Tag is an int index, under a parent whose Tag is a McObjectId, leads
        /// to an erase; every other selection returns at once.
        /// </summary>
        private void toolStripButtonEraseObject_Click(object sender, EventArgs e)
        {
            // Здесь логика такая:
            // Удаляется узел, если Tag=int и удаляется объект сети, если Tag=McObjectId
            //
            if (treeViewObject.SelectedNode == null)
            {
                return;
            }

            if (treeViewObject.SelectedNode.Tag is int)
            {
                if (treeViewObject.SelectedNode.Parent == null || !(treeViewObject.SelectedNode.Parent.Tag is McObjectId))
                {
                    return;
                }
                McObjectId idMainEntity = (McObjectId)treeViewObject.SelectedNode.Parent.Tag;
                McDynPropObject2 entity = idMainEntity.GetObject() as McDynPropObject2;
                if (entity == null)
                {
                    return;
                }

                int idxSubEnti = (int)treeViewObject.SelectedNode.Tag;
                //
                List<McObjectId> childrenIds = entity.DbEntity.ChildrenIds;
                //
                if (idxSubEnti < 0 || idxSubEnti >= childrenIds.Count)
                {
                    return;
                }
                McObjectId idcurEnti = childrenIds[idxSubEnti];
                McDynPropObject2 curEntity = idcurEnti.GetObject() as McDynPropObject2;
                if (curEntity == null)
                {
                    return;
                }

                // A child attached to a document is erased through McObjectManager, while one with
                // a null document id is only removed from its container. In both cases the
                // entity's own Erase runs afterwards.
                if (!curEntity.DbEntity.DocumentID.IsNull)  // Documnet exist
                {
                    McObjectManager.Erase(idcurEnti);
                }
                else
                {
                    McObjectManager.RemoveFromContainer(idcurEnti);
                }
                  curEntity.DbEntity.Erase();
             }
             else
             {
                 return;
             }
            // Перебираем TreeView, Если дочерних объектов нет удаляем сам TreeNode
            TreeNode nodeTop = treeViewObject.SelectedNode;
            // Selection moves to the parent before the node is removed, so the renumbering below
            // works on the parent. A checked node is also dropped from m_hsetCheckedObjectNodes.
            treeViewObject.SelectedNode = nodeTop.Parent;
            if (nodeTop.Checked)
            {
                m_hsetCheckedObjectNodes.Remove(nodeTop);
            }
            nodeTop.Remove();
            nodeTop = null;
            treeViewObject.Update();

            // Обновляем индексы sub-объектов:
            if (treeViewObject.SelectedNode.Tag is McObjectId)
            {
                McDynPropObject2 entityMain = ((McObjectId)treeViewObject.SelectedNode.Tag).GetObject() as McDynPropObject2;
                List<McObjectId> childrenIds = entityMain.DbEntity.ChildrenIds;
                int idxSubEnti = 0;
                // For example, with children [A, X, C], where X does not resolve to
                // McDynPropObject2, and nodes [nA, nC], nA gets index 0 and nC gets index 2. Nodes
                // left over after the children list runs out keep their old tag and text.
                foreach (TreeNode nodeSub in treeViewObject.SelectedNode.Nodes)
                {
                    // The children list and the tree nodes are walked side by side; children that
                    // do not resolve to McDynPropObject2 are skipped.
                    McDynPropObject2 entitySub = null;
                    while (entitySub == null && idxSubEnti < childrenIds.Count)
                    {
                        McObjectId idEntiSub = childrenIds[idxSubEnti];
                        entitySub = idEntiSub.GetObject() as McDynPropObject2;
                        if (entitySub == null)
                        {
                            idxSubEnti++;
                        }
                    }
                    if (entitySub != null)
                    {
                        nodeSub.Tag = idxSubEnti;
                        nodeSub.Text = string.Format(McContext.GetCulture(), "{0}.{1}", 
                            Util.ObjectToString(entitySub.GetProperty("Name").GetValue()), 
                            Util.ObjectToString(entitySub.CustomId)
                        );
                        nodeSub.Name = m_MgrDbTemplates.SubObjectNodeSymbol + idxSubEnti.ToString(McContext.GetCulture());
                        idxSubEnti++;
                    }
                }
             }   // if (treeViewObject.SelectedNode.Tag is McObjectId)

            UpdateObjectsTabSet(true);  // надо обновить "шапку" узла родильского

            return;
        }   // toolStripButtonEraseObject_Click
    }
}

/*
 * Defines a create-object command whose submenu has one child command per object type. The root
 * instance subscribes to KmPMHelper.OnSpecTypesChanged and rebuilds its submenu from the current
 * project's localized "Column" and "Profile" type names, skipping the built-in plate type. Each
 * child is made through the private constructor and carries one type name. On Execute, a command
 * picks the target project node, from the selected group or else the project's working group. It
 * then writes that node and its own type into KmPMHelper's static command fields before calling
 * RunCommand.
 */
using System;
using System.Collections.Generic;
using McKM.Resources;
using McKM.ProjectManager.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira;
using McKM;

namespace McKM.UI
{
    public class CommandCreateMetaObject : CommandItem
    {
        #region Поля
        /// <summary>
        /// Type name handed to KmPMHelper on execute; it stays empty on the root instance and holds
        /// a type name on each child.
        /// </summary>
        private String m_objType = "";
        /// <summary>
        /// Submenu items, filled only by GetObjectTypes, so children made by the private
        /// constructor keep an empty list.
        /// </summary>
        private List<ICommandItem> m_children = new List<ICommandItem>();
        #endregion

        #region Создание экземпляра

        /// <summary>
        /// Subscribes first, then builds the submenu at once, so later type changes also rebuild
        /// it.
        /// </summary>
        public CommandCreateMetaObject()
            : base(Strings.ObjInstClsName)
        {
            KmPMHelper.OnSpecTypesChanged += new EventHandler(KmPMHelper_ObjectTypes_Changed);
            GetObjectTypes();
        }

        /// <summary>
        /// Child command for one type; it neither subscribes to the event nor builds children.
        /// </summary>
        private CommandCreateMetaObject(String metaObjectType)
            : base(Strings.ObjInstClsName)
        {
            m_objType = metaObjectType;
            Name = metaObjectType;
        }

        #endregion

        #region Установка выполнимости команды

        /// <summary>
        /// Enabled only for a project manager view model that is not already in a command and whose
        /// single selection is null or a group node; a selected root node, for example, gives
        /// false.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            var projManagerVM = parameter as KmProjectManagerViewModel;
            if (projManagerVM == null)
                return false;

            if (projManagerVM.IsInCommand)
                return false;

            var treeView_SelectedNodeVM = projManagerVM.SingleSelectedKmNodeVM;
            if (treeView_SelectedNodeVM == null)
                return true;

            if (treeView_SelectedNodeVM is KmGroupNodeViewModel)
                return true;

            return false;
        }

        #endregion

        #region Выполнение команды

        /// <summary>
        /// The target node is the selected group's ProjectNodeID, or else the working group node of
        /// the current project.
        /// </summary>
        public override void Execute(Object parameter)
        {
            var projManagerVM = parameter as KmProjectManagerViewModel;
            if (projManagerVM != null)
            {
                var projNodeID = McObjectId.Null;
                var treeView_SelectedNode = projManagerVM.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
                if (treeView_SelectedNode != null)
                {
                    projNodeID = treeView_SelectedNode.ProjectNodeID;
                }
                else
                {
                    var prj = KmProject.TryGetCurrent();
                    if (prj != null)
                    {
                        // Project type defaults to KM and is taken from the selection only when it
                        // is a root node view model.
                        KmProject.PrjType thePrjType = KmProject.PrjType.KM;
                        var theKMNode = projManagerVM.SingleSelectedKmNodeVM as KmRootNodeViewModel;
                        if (theKMNode != null) thePrjType = theKMNode.PrjType;

                        var workingGroup = prj.GetWorkingGroup(true, thePrjType);
                        if (workingGroup != null && workingGroup.PrjNode != null)
                            projNodeID = workingGroup.PrjNode.ID;
                    }
                }

                // With no current project or no working group node, the ID stays null and nothing
                // runs.
                if (!projNodeID.IsNull)
                {
                    // RunCommand reads these static fields, so all of them must be set before it
                    // is called.
                    KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_Create;
                    KmPMHelper.Command_ProjectNodeID = projNodeID;
                    KmPMHelper.Command_ObjectType = m_objType;
                    KmPMHelper.RunCommand();
                }
            }
        }

        #endregion

        public override IEnumerable<ICommandItem> Children
        {
            get { return m_children; }
        }

        #region Методы обновления списка типов
        private void KmPMHelper_ObjectTypes_Changed(Object sender, EventArgs e)
        {
            GetObjectTypes();
        }

        /// <summary>
        /// Clears and refills the list; with no current project the submenu stays empty. Column
        /// types come before Profile types, and duplicates are not removed.
        /// </summary>
        private void GetObjectTypes()
        {
            if (m_children != null)
            {
                m_children.Clear();
                var prj = KmProject.TryGetCurrent();
                if (prj == null)
                    return;

                var objectTypes = prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Column", false);
                objectTypes.AddRange(prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Profile", false));

                if (objectTypes == null)
                    return;

                foreach (var objType in objectTypes)
                {
                    // String.Compare here is a culture-sensitive, case-sensitive comparison, so
                    // only a name equal to the built-in plate type is skipped.
                    if (String.Compare(objType, KmProject.BuildInTypes.Plate) != 0)
                        m_children.Add(new CommandCreateMetaObject(objType));
                }
            }
        }
        #endregion
    }
}

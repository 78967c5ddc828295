/*
 * Three tree context-menu commands share one static record,
 * KmProjectManagerViewModel.sMultipleNodesOperationInfo. Copy and Cut collect the selected tree
 * items and keep only the KmNodeViewModel entries. They hand these to that record with the active
 * document's ID and an operation tag, and change nothing in the project themselves. Paste reads
 * the same record in CanExecute through IsItPossibleToPaste. Its Execute fills the static
 * KmPMHelper command fields and calls RunCommand. Every command here is disabled while
 * viewModel.IsInCommand is set.
 */
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using System.Windows.Controls;
using McKM.Resources;
using Pelvira.Wpf.ViewModels;


namespace McKM.UI
{
    /// <summary>
    /// Скопировать выбранные узлы
    /// </summary>
    public class CommandCopySelectedNodes : ThemedCommandItem
    {
        public CommandCopySelectedNodes()
            : base(Strings.PM_Copy)
        {
        }


        /// <summary>
        /// Enabled only when a manager view model is passed, no command is running, and the view
        /// model reports at least one selected node that may be copied; that count is computed by
        /// the view model, not here.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return false;
            if (viewModel.IsInCommand)
             return false;
            
            if (viewModel.CopyAllowed_SelectedNodesCount > 0)
                return true;
            return false;
        }


        public override void Execute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return;

            // Without an active document there is no document ID to tag the copied set with, so
            // the command ends here.
            McDocument mcDoc = McDocumentsManager.GetActiveDoc();
            if (mcDoc == null)
                return;


            // Запихать в список выбранные на данный момент узлы в дереве
            List<TreeViewModel> tvmList_SelectedNodes = viewModel.GetSelectedNodesList();

            if (tvmList_SelectedNodes == null)
                return;
            if (tvmList_SelectedNodes.Count == 0)
                return;

            // The selection can hold tree items of other types. Null entries and anything that is
            // not a KmNodeViewModel are dropped, so the list handed on may be shorter than the
            // selection, or even empty.
            List<KmNodeViewModel> kmList_SelectedNodes = new List<KmNodeViewModel>();
            foreach (TreeViewModel node in tvmList_SelectedNodes)
            {
                if (node == null) continue;

                KmNodeViewModel kmNode = node as KmNodeViewModel;
                if (kmNode != null) kmList_SelectedNodes.Add(kmNode);
            }

            // If the shared record was never created, the selection is silently dropped. Otherwise
            // it is passed to the record tagged eCopy, which is what IsItPossibleToPaste later
            // checks.
            if (KmProjectManagerViewModel.sMultipleNodesOperationInfo != null)
            { 
            KmProjectManagerViewModel.sMultipleNodesOperationInfo.UpdateNodesList(mcDoc.ID, kmList_SelectedNodes, MultipleNodesOperationInfo.eOperation.eCopy);
        }
        }

        public override void UpdateImages()
        {
            Image = ImageStore.Copy_16x16;
            DisabledImage = ImageStore.Copy_16x16;
        }
    }



    #region CommandCutSelectedNodes
    /// <summary>
    /// Вырезать выбранные узлы
    /// </summary>
    public class CommandCutSelectedNodes : ThemedCommandItem
    {
        public CommandCutSelectedNodes()
            : base(Strings.PM_Cut)
        {
        }


        /// <summary>
        /// Same gate as Copy, but it uses CutAllowed_SelectedNodesCount instead of the copy count.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return false;
            if (viewModel.IsInCommand)
                return false;

            if (viewModel.CutAllowed_SelectedNodesCount > 0)
                return true;
            return false;
        }


        public override void Execute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return;

            McDocument mcDoc = McDocumentsManager.GetActiveDoc();
            if (mcDoc == null)
                return;

            
            // Запихать в список выбранные на данный момент узлы в дереве
            List<TreeViewModel> tvmList_SelectedNodes = viewModel.GetSelectedNodesList();

            if (tvmList_SelectedNodes == null)
                return;
            if (tvmList_SelectedNodes.Count == 0)
                return;

            // Same filtering as in Copy: only non-null KmNodeViewModel items are kept.
            List<KmNodeViewModel> kmList_SelectedNodes = new List<KmNodeViewModel>();
            foreach (TreeViewModel node in tvmList_SelectedNodes)
            {
                if (node == null) continue;

                KmNodeViewModel kmNode = node as KmNodeViewModel;
                if (kmNode != null) kmList_SelectedNodes.Add(kmNode);
            }

            // Tagging the set eCut makes IsItPossibleToPaste apply two extra rules: no paste into
            // another project, and no paste into a cut group or any group below it.
            if (KmProjectManagerViewModel.sMultipleNodesOperationInfo != null)
               KmProjectManagerViewModel.sMultipleNodesOperationInfo.UpdateNodesList(mcDoc.ID, kmList_SelectedNodes, MultipleNodesOperationInfo.eOperation.eCut);
        }


        public override void UpdateImages()
        {
            Image = ImageStore.Cut_16x16;
            DisabledImage = ImageStore.Cut_16x16;
        }
    }
    #endregion




    #region CommandPasteSelectedNodes
    /// <summary>
    /// Вставить узлы
    /// </summary>
    public class CommandPasteSelectedNodes : ThemedCommandItem
    {
        public CommandPasteSelectedNodes()
            : base(Strings.PM_Paste)
        {
        }


        /// <summary>
        /// Decides whether the recorded copy or cut set may be pasted under destNode. It returns
        /// false for a missing record, an undefined operation, or an empty or missing node set. A
        /// root target is accepted at once when the set holds groups, which skips every project and
        /// ancestry check below. Any other target must be a group whose KmGroup and project
        /// resolve. The ref parameter is only read here.
        /// </summary>
        public static bool IsItPossibleToPaste(KmNodeViewModel destNode, ref MultipleNodesOperationInfo nodesOperationInfo)
        {
            if (destNode == null)
                return false;
            if (nodesOperationInfo == null)
                return false;
            if (nodesOperationInfo.m_Operation == MultipleNodesOperationInfo.eOperation.eUndefined)
                return false;
            if (nodesOperationInfo.m_NodesSet == null)
                return false;
            if (nodesOperationInfo.m_NodesSet.Count == 0)
                return false;
            if (nodesOperationInfo.m_GroupsIDSet == null)
                return false;

            // A root target whose set holds no groups falls through to the group test below.
            if( destNode is KmRootNodeViewModel && nodesOperationInfo.m_NodesSet_GroupsCount > 0)
               return true;
            
            if ((destNode is KmGroupNodeViewModel) == false)
                return false;

            KmGroup destGroup = KmPMHelper.GetGroup(destNode.ProjectNodeID);
            if (destGroup == null)
                return false;

            KmProject destProject = destGroup.Project;
            if (destProject == null)
                return false;

				// A cut set may not move to another project, while a copied set may; the
				// comparison is made against m_SourceProject.
				if( destProject != nodesOperationInfo.m_SourceProject )
				{
					if( MultipleNodesOperationInfo.eOperation.eCut == nodesOperationInfo.m_Operation )
						return false;
				}


            // Нельзя вставлять группу в свою же группу или в её подгруппу
            if (MultipleNodesOperationInfo.eOperation.eCut == nodesOperationInfo.m_Operation)
            { 
                // Walks from the target up through Parent, testing the target itself and each
                // ancestor against the IDs of the cut groups. Example: cut group G and target its
                // subgroup S. S is not in the set, but its parent G is, so the result is false.
                // The loop stops when Parent is null.
                KmNodeViewModel testedParent = destNode;
                do
                {
                    if (nodesOperationInfo.m_GroupsIDSet.Contains(testedParent.ProjectNodeID))
                        return false;

                    testedParent = testedParent.Parent;
                } while (testedParent != null);
            }


            // The set must contain at least one group, meta object or view; a set holding none of
            // these is refused even though m_NodesSet is not empty.
            if (nodesOperationInfo.m_NodesSet_GroupsCount > 0)
                return true;
            if (nodesOperationInfo.m_NodesSet_MetaObjectsCount > 0)
                return true;
            if (nodesOperationInfo.m_NodesSet_ViewsCount > 0)
                return true;

            return false;
        }


        /// <summary>
        /// Paste needs a single selected node as its target, and passes the shared record by
        /// reference to IsItPossibleToPaste.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return false;
            if (viewModel.IsInCommand)
                return false;
            if (viewModel.SingleSelectedKmNodeVM == null)
                return false;

            return IsItPossibleToPaste(viewModel.SingleSelectedKmNodeVM, ref KmProjectManagerViewModel.sMultipleNodesOperationInfo);
        }


        public override void Execute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return;

        // The command fields are static on KmPMHelper, so each branch sets them right before
        // RunCommand, with Command_DontSynchronizeViewModel set first. For a group target, the
        // group's node ID is the destination.
        if( viewModel.SingleSelectedKmNodeVM is KmGroupNodeViewModel)
        { 
                 KmPMHelper.Command_DontSynchronizeViewModel = true;

                 KmPMHelper.Command = KmProjectManagerCommand.kPasteNodes;
            KmPMHelper.Command_ProjectNodeID = viewModel.SingleSelectedKmNodeVM.ProjectNodeID;

            KmPMHelper.RunCommand();
        }
        else if (viewModel.SingleSelectedKmNodeVM is KmRootNodeViewModel)
            {
                // For the root, Command_ProjectNodeID is cleared to McObjectId.Null and the target
                // is given by the root's PrjType instead. Any other selected node type runs no
                // command.
                KmRootNodeViewModel rootNode = viewModel.SingleSelectedKmNodeVM as KmRootNodeViewModel;
                if( rootNode != null)
            {
                    KmPMHelper.Command_DontSynchronizeViewModel = true;

                KmPMHelper.Command = KmProjectManagerCommand.kPasteNodes;
                KmPMHelper.Command_ProjectNodeID = McObjectId.Null;
                    KmPMHelper.Command_PrjType = rootNode.PrjType;

                KmPMHelper.RunCommand();
            }
        }
        }

        public override void UpdateImages()
        {
            Image = ImageStore.Paste_16x16;
            DisabledImage = ImageStore.Paste_16x16;
        }
    }
    #endregion
}

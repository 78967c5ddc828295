/*
 * Deletes the selected tree nodes in two steps. First the selected KmNodeViewModel items are
 * passed to the static KmProjectManagerViewModel.sMultipleNodesForDelete, with the active
 * document's ID and the eDelete tag. Then KmPMHelper.RunCommand is started with
 * kDeleteSelectedNodes. No node ID is put into KmPMHelper, so the selection is handed over through
 * that holder, which is separate from the copy/cut record that paste reads.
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
    /// Удалить выбранные узлы
    /// </summary>
    public class CommandDeleteSelectedNodes : ThemedCommandItem
    {
        public CommandDeleteSelectedNodes()
            : base(Strings.PM_DeleteCommand)
        {
        }


        /// <summary>
        /// Any selection at all enables the command, even if no selected item turns out to be a
        /// KmNodeViewModel; Execute then passes an empty list and still runs the command.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return false;
            if (viewModel.IsInCommand)
                return false;
            if (viewModel.SelectedItemsCount > 0)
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
			// Будем удалять его содержимое
			List<TreeViewModel> tvmList_SelectedNodes = viewModel.GetSelectedNodesList();

			if( tvmList_SelectedNodes == null )
				return;
			if( tvmList_SelectedNodes.Count == 0 )
				return;

          List<KmNodeViewModel> kmList_SelectedNodes = new List<KmNodeViewModel>();
          foreach (TreeViewModel node in tvmList_SelectedNodes)
          {
             if (node == null) continue;

             KmNodeViewModel kmNode = node as KmNodeViewModel;
             if (kmNode != null) kmList_SelectedNodes.Add(kmNode);
          }

          // If the delete holder is missing, nothing is recorded and the command is not started.
          if (KmProjectManagerViewModel.sMultipleNodesForDelete == null)
             return;
            
          KmProjectManagerViewModel.sMultipleNodesForDelete.UpdateNodesList(mcDoc.ID, kmList_SelectedNodes, MultipleNodesOperationInfo.eOperation.eDelete);

			 // The node list is stored first; the KmPMHelper fields are set after it and
			 // RunCommand is called last.
			 KmPMHelper.Command_DontSynchronizeViewModel = true;

			 KmPMHelper.Command = KmProjectManagerCommand.kDeleteSelectedNodes;
			 KmPMHelper.RunCommand();
		  }

		  public override void UpdateImages()
		  {
				Image = ImageStore.Delete_16x16;
				DisabledImage = ImageStore.Delete_16x16;
		  }
	 }
}

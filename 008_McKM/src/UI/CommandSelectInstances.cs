/*
 * Selects in the drawing the instances of the chosen tree node. The node's view model supplies its
 * entities through GetInstances, and their IDs are collected. The active sheet's view is asked to
 * make them visible, and the current selection is then replaced by those IDs. Enabled only while
 * no command is running and the single selected node reports at least one instance.
 */
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.Resources;


namespace McKM.UI
{
    /// <summary>
    /// Выделить элементы на чертеже
    /// </summary>
    public class CommandSelectInstances : CommandItem
    {
        public CommandSelectInstances()
            : base(Strings.SelectElementsAtDrawing, -1)
        { }


        public override bool CanExecute( Object parameter )
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if( viewModel == null )
                return false;
            if( viewModel.IsInCommand )
                return false;

            if( viewModel.SingleSelectedKmNodeVM == null )
                return false;
            if( viewModel.SingleSelectedKmNodeVM.InstancesCount > 0 )
                return true;

            return false;
        }


        public override void Execute( Object parameter )
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if( viewModel == null )
                return;
            if( viewModel.IsInCommand )
                return;
            if( viewModel.SingleSelectedKmNodeVM == null )
                return;


            List<McDbEntity> instances = null;
            // If GetInstances returns false or yields an empty list, the command ends before the
            // view or the selection is touched.
            if( false == viewModel.SingleSelectedKmNodeVM.GetInstances( out instances ) )
                return;
            if( instances == null || instances.Count == 0 )
                return;

            List<McObjectId> instancesIDs = new List<McObjectId>();
            if (instances != null)
            {
                // Null entries are skipped, so the ID list can end up empty even when instances
                // was not; that case also returns.
                foreach (McDbEntity refFastInfo in instances)
                {
                    if (refFastInfo == null) continue;
                    instancesIDs.Add(refFastInfo.ID);
                }
            }

            if (instancesIDs.Count == 0)
                return;

            // When there is no active sheet or view, bringing the objects into view is skipped,
            // but the selection below is still changed.
            McDocument mcSheet = McDocumentsManager.GetActiveSheet();
            if (mcSheet != null && mcSheet.ActiveView != null)
                    mcSheet.ActiveView.MakeObjectsVisible(instancesIDs);

            // Clearing first makes the instances replace the previous selection instead of adding
            // to it.
            McObjectManager.SelectionSet.ClearSelection();
            McObjectManager.SelectionSet.AddToSelection(instancesIDs);
        }
    }
}

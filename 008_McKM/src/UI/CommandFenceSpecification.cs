/*
 * A Specifications menu entry whose sub-commands are built once, in the constructor, from the
 * project type. AC and RF projects get an element specification, KM projects get both an element
 * and a rolled-metal specification, and other types get none. The parent is enabled only when at
 * most one item is selected and some child reports it can run. Each child, run on a fence node,
 * puts its command code and the fence's node ID into the static KmPMHelper fields and calls
 * RunCommand.
 */
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using System.Windows.Controls;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.ObjectModel;
using McKM.Resources;

namespace McKM.UI
{
    /// <summary>
    /// Спецификации для списка выбранных отсеков
    /// </summary>
    public class CommandFenceSpecifications : ThemedCommandItem
    {
        private ObservableCollection<ICommandItem> m_children = new ObservableCollection<ICommandItem>();

        /// <summary>
        /// The child list is fixed here. A project type not listed leaves it empty, and then
        /// CanExecute always returns false.
        /// </summary>
        public CommandFenceSpecifications( KmProject.PrjType prjType )
            : base( Strings.Specifications )
        {
            if (prjType == KmProject.PrjType.AC)
                m_children.Add(new CommandFenceSpec(CommandFenceSpec.eFenceSpecType.eElemSpec));
            else if (prjType == KmProject.PrjType.RF)
                m_children.Add(new CommandFenceSpec(CommandFenceSpec.eFenceSpecType.eElemSpec));
            else if (prjType == KmProject.PrjType.KM)
            {
                m_children.Add(new CommandFenceSpec(CommandFenceSpec.eFenceSpecType.eElemSpec));
                m_children.Add(new CommandFenceSpec(CommandFenceSpec.eFenceSpecType.eRolledMetalSpec));
            }
        }

        public override IEnumerable<ICommandItem> Children
        {
            get { return m_children; }
        }

        public override bool CanExecute(Object parameter)
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if (viewModel == null)
                return false;
            if (viewModel.IsInCommand)
                return false;
            // More than one selected item disables the whole submenu. Zero selected items still
            // pass this check and are left to the children.
            if (viewModel.SelectedItemsCount > 1)
                return false;

            if (m_children == null)
                return false;

            // The parent is enabled as soon as any child's CanExecute returns true for the same
            // parameter; null children are skipped.
            foreach (ICommandItem ci in m_children)
            {
                if (ci == null)
                    continue;
                if (ci.CanExecute(parameter) == true)
                    return true;
            }
            return false;
        }

        public override void UpdateImages()
        {
            Image = ImageStore.Specification_16x16;
            DisabledImage = ImageStore.Specification_16x16;
        }


    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Спецификации для выбранного отсека
    /// </summary>
    public class CommandFenceSpec : CommandItem
    {
        /// <summary>
        /// The numeric values are set explicitly. eUnknown has no matching command, and Execute
        /// returns without running anything.
        /// </summary>
        public enum eFenceSpecType : Int32
        {
            eUnknown = 0,
            eElemSpec = 1,
            eRolledMetalSpec = 2
        }


        private eFenceSpecType m_FenceSpecType;

        /// <summary>
        /// The menu text is chosen by spec type; for eUnknown, Name is not assigned here.
        /// </summary>
        public CommandFenceSpec( eFenceSpecType specType )
            : base( "FenceSpec" )
        {
			m_FenceSpecType = specType;

            if (eFenceSpecType.eElemSpec == m_FenceSpecType)
                Name = Strings.ElementsSpecification;
            else if (eFenceSpecType.eRolledMetalSpec == m_FenceSpecType)
                Name = Strings.Specification;
        }

        public override void Execute( Object parameter )
        {
            KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
            if( viewModel == null )
                return;

            if( viewModel.SingleSelectedKmNodeVM == null )
                return;
            // Only a fence meta node is accepted; any other selection ends the command with
            // nothing run.
            if( ( viewModel.SingleSelectedKmNodeVM is KmMetaFenceViewModel ) == false )
                return;

            McObjectId fenceID = McObjectId.Null;
            if (viewModel.SingleSelectedKmNodeVM != null)
                fenceID = viewModel.SingleSelectedKmNodeVM.ProjectNodeID;

            // The spec type selects the command code. The fence's node ID goes into
            // Command_ProjectNodeID before RunCommand is called.
            if( eFenceSpecType.eElemSpec == m_FenceSpecType)
                KmPMHelper.Command = KmProjectManagerCommand.kFenceElemSpec;
            else if (eFenceSpecType.eRolledMetalSpec == m_FenceSpecType)
                KmPMHelper.Command = KmProjectManagerCommand.kFenceRolledMetalSpec;
            else
                return;

            KmPMHelper.Command_ProjectNodeID = fenceID;

            KmPMHelper.RunCommand();
        }
    }
}

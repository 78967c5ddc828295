/*
 * Two context-menu commands that clear a length override on the single selected node of the
 * project manager: one handles KmMetaObjectViewModel nodes and the other handles
 * RfMetaObjectViewModel nodes. Each command is enabled only when a KmProjectManagerViewModel is
 * passed, no command is already running, and the selected node has the right type and carries an
 * override. Execute repeats that test. It then sets the command code and the node's ProjectNodeID
 * on the static KmPMHelper properties and calls RunCommand after they are set.
 */
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
    public class CommandClearLengthOverriding : ThemedCommandItem
    {
        public CommandClearLengthOverriding()
            : base(Strings.RemoveTheOverride)
        {
            // Called here so the eraser icons are assigned as soon as the item is built.
            UpdateImages();
        }

        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
            if (vm == null)
                return false;
            if (vm.IsInCommand)
                return false;
            KmMetaObjectViewModel obj = vm.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
            if (obj != null)
            {
                // An override counts as present when the flag is set or a length source object ID
                // is stored; either one keeps the command enabled.
                return obj.IsLengthOverriden || !obj.IdObjInstGetLengthFrom.IsNull;
            }

            return false;
        }

        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
            if (vm != null)
            {
                KmMetaObjectViewModel obj = vm.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
                if (obj != null)
                {
                    // Rechecked here so that Execute issues nothing when the selection has no
                    // override, even if it is called without CanExecute.
                    if (obj.IsLengthOverriden || !obj.IdObjInstGetLengthFrom.IsNull)
                    {
                        KmPMHelper.Command_DontSynchronizeViewModel = true;
                        KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_ClearLengthOverriding;
                        KmPMHelper.Command_ProjectNodeID = obj.ProjectNodeID;

                        KmPMHelper.RunCommand();
                    }
                }
            }
        }

        public override void UpdateImages()
        {
            Image = ImageStore.Eraser_16x16;
            DisabledImage = ImageStore.EraserDisabled_16x16;
        }
    }

    public class CommandRfClearLengthOverriding : ThemedCommandItem
    {
        public CommandRfClearLengthOverriding()
            : base(Strings.RemoveTheOverride)
        {
            UpdateImages();
        }

        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
            if (vm == null)
                return false;
            if (vm.IsInCommand)
                return false;
            RfMetaObjectViewModel obj = vm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            if (obj != null)
            {
                // Same rule as the Km variant, but the stored source is LengthObjectID and a
                // different command code is sent.
                return obj.IsLengthOverriden || !obj.LengthObjectID.IsNull;
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
            if (vm == null)
                return;
            RfMetaObjectViewModel obj = vm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            if (obj == null)
                return;
            if (obj.IsLengthOverriden || !obj.LengthObjectID.IsNull)
            {
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObject_ClearLengthOverriding;
                KmPMHelper.Command_ProjectNodeID = obj.ProjectNodeID;

                KmPMHelper.RunCommand();
            }
        }

        public override void UpdateImages()
        {
            Image = ImageStore.Eraser_16x16;
            DisabledImage = ImageStore.EraserDisabled_16x16;
        }
    }
}

/*
 * Provides the Edit command for an Rf meta-object node in the project manager. It is enabled only
 * for a KmProjectManagerViewModel that is not already in a command and whose single selected node
 * is an RfMetaObjectViewModel. Running it puts the edit code and that node's ProjectNodeID into
 * KmPMHelper's static state and then calls RunCommand.
 */
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
  public class CommandEditRfMetaObject : CommandItem
  {
    public CommandEditRfMetaObject()
      : base(Strings.Edit, 16)
    {
    }

    public override bool CanExecute(object parameter)
    {
      var projectManager = parameter as KmProjectManagerViewModel;
      if (projectManager == null)
      {
        return false;
      }

      if (projectManager.IsInCommand)
      {
        return false;
      }

      if (!(projectManager.SingleSelectedKmNodeVM is RfMetaObjectViewModel))
      {
        return false;
      }

      return true;
    }

    public override void Execute(object parameter)
    {
      var projectManager = parameter as KmProjectManagerViewModel;
      if (projectManager == null)
      {
        return;
      }

      // The node type is checked again because Execute can be called without CanExecute;
      // IsInCommand is not checked here.
      if (!(projectManager.SingleSelectedKmNodeVM is RfMetaObjectViewModel))
      {
        return;
      }

      KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObject_Edit;
      KmPMHelper.Command_ProjectNodeID = projectManager.SingleSelectedKmNodeVM.ProjectNodeID;

      KmPMHelper.RunCommand();
    }
  }

}

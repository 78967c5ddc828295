/*
 * Two project manager commands that update the specification or the statement for the selected
 * project node. Both are always enabled. On execute, each expects the project manager view model
 * as its parameter. Each acts only when exactly one node is selected, and then passes that node's
 * id to KmPMHelper with its own command code.
 */
using System.Windows;
using Pelvira;
using Pelvira.Constants;
using Pelvira.AplicationServices;
using Pelvira.Wpf;
using Pelvira.Wpf.ViewModels.Commands;
using McKM;
using McKM.UI;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  public class CommandUpdateSpecification : CommandItem
  {
    public CommandUpdateSpecification()
        : base(Resources.Strings.Specification, 233)
    { }
    public override bool CanExecute(object parameter)
    {
      return true;
    }
    public override void Execute(object parameter)
    {
      KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
      // Does nothing if the parameter is not the view model or if there is no single selected
      // node.
      if (vm != null && vm.SingleSelectedKmNodeVM != null) 
      {
        KmPMHelper.ExecuteCommand(KmProjectManagerCommand.kGroup_UpdateSpecification, vm.SingleSelectedKmNodeVM.ProjectNodeID);
      }
    }
  }
  public class CommandUpdateStatement : CommandItem
  {
    public CommandUpdateStatement()
        : base(Resources.Strings.Statement, 572)
    { }
    public override bool CanExecute(object parameter)
    {
      return true;
    }
    public override void Execute(object parameter)
    {
      KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
      // Works like the specification command, but uses the statement command code.
      if (vm != null && vm.SingleSelectedKmNodeVM != null) 
      {
        KmPMHelper.ExecuteCommand(KmProjectManagerCommand.kGroup_UpdateStatement, vm.SingleSelectedKmNodeVM.ProjectNodeID);
      }
    }
  }
}

/*
 * Refresh command that calls Synchronize on the project manager view model. It is enabled whenever
 * a KmProjectManagerViewModel is passed and no other command is running, regardless of the
 * selection.
 */
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
   public class CommandRefresh : CommandItem
   {
      public CommandRefresh()
         : base(Strings.Refresh, (int)Pelvira.AplicationServices.McContext.Images.IMG_REFRESH)
      {
         
      }

      public override bool CanExecute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm == null)
            return false;
         if (vm.IsInCommand)
            return false;
         return true;
      }

      public override void Execute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm != null)
         {
            vm.Synchronize();
         }
      }
   }
}

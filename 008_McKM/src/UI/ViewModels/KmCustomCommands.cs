/*
 * Provides two commands that undo and redo changes through the state manager of the
 * IPropertyVMSupport object passed as the command parameter. Each command enables itself from the
 * manager's CanUndo or CanRedo flag. Each does nothing when the parameter is null or of another
 * type.
 */
using McKM;
using McKM.UI.ViewModels;
using Pelvira.Services;
using Pelvira.Services.HistoryService;
using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI.ViewModels
{
    /// <summary>Команда отмены действия</summary>
    public class KmProjectionViewUndoCommand : CommandItem
    {
        /// <summary>Конструктор</summary>
        public KmProjectionViewUndoCommand() : base(Resources.Strings.Undo)
        {
            Image = ImageStore.ArrowLeft_Dark_16x16;
            DisabledImage = ImageStore.ArrowLeft_Dark_16x16;
        }

        /// <summary>Проверка возможности выполнения</summary>
        /// <param name="parameter">Параметр</param>
        /// <returns>true - выполнение возможно</returns>
        public override bool CanExecute(object parameter)
        {
            // The command parameter decides availability: null or any object that does not
            // implement IPropertyVMSupport disables the command instead of throwing.
            IPropertyVMSupport support = parameter as IPropertyVMSupport;
            if (support == null)
                return false;
            else
                return support.StateManager.CanUndo;
        }

        /// <summary>Выполнение команды</summary>
        /// <param name="parameter">Параметр</param>
        public override void Execute(object parameter)
        {
            // The type check is repeated because Execute can be invoked without a prior
            // CanExecute, and a wrong parameter is then ignored.
            IPropertyVMSupport support = parameter as IPropertyVMSupport;
            if (support == null)
                return;

            support.StateManager.Undo();
        }
    }

    /// <summary>Команда повтора действия</summary>
    public class KmProjectionViewRedoCommand : CommandItem
    {
        /// <summary>Конструктор</summary>
        public KmProjectionViewRedoCommand() : base(Resources.Strings.Redo)
        {
            Image = ImageStore.ArrowRight_Dark_16x16;
            DisabledImage = ImageStore.ArrowRight_Dark_16x16;
        }

        /// <summary>Проверка возможности выполнения</summary>
        /// <param name="parameter">Параметр</param>
        /// <returns>true - выполнение возможно</returns>
        public override bool CanExecute(object parameter)
        {
            // Mirrors the undo command: it is enabled only when the parameter is an
            // IPropertyVMSupport whose state manager reports CanRedo.
            IPropertyVMSupport support = parameter as IPropertyVMSupport;
            if (support == null)
                return false;
            else
                return support.StateManager.CanRedo;
        }

        /// <summary>Выполнение команды</summary>
        /// <param name="parameter">Параметр</param>
        public override void Execute(object parameter)
        {
            IPropertyVMSupport support = parameter as IPropertyVMSupport;
            if (support == null)
                return;

            support.StateManager.Redo();
        }
    }
}

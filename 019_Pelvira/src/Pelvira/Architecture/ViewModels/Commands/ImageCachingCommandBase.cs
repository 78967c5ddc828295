using Pelvira.AplicationServices;
using Pelvira.Architecture.Tools;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Базовый класс для команд, которые используют слепок заранее загруженных картинок
    /// </summary>
    internal class ImageCachingCommandBase : CommandItem
    {
        /// <summary>
        /// One static provider is shared by every command of every subclass. Images for the same
        /// key are therefore requested from a single shared instance.
        /// </summary>
        private static CachingMcImageProvider _ImageProvider = new CachingMcImageProvider();

        #region Conctructors

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="ImageCachingCommandBase"/>
        /// </summary>
        /// <param name="commandName">Имя комманды</param>
        public ImageCachingCommandBase(string commandName) : base(commandName)
        {
        }

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="ImageCachingCommandBase"/>
        /// </summary>
        /// <param name="commandName">Имя комманды</param>
        /// <param name="imageKey">Иконка</param>
        public ImageCachingCommandBase(string commandName, McContext.Images imageKey) : this(commandName, imageKey, null, null)
        {
        }

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="ImageCachingCommandBase"/>
        /// </summary>
        /// <param name="commandName">Имя комманды</param>
        /// <param name="imageKey">Иконка</param>
        /// <param name="execute">Делегат, указывающий метод выполнения комманды</param>
        public ImageCachingCommandBase(string commandName, McContext.Images imageKey, ExecuteDelegate execute) : this(commandName, imageKey, execute, null)
        {
        }

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="ImageCachingCommandBase"/>
        /// </summary>
        /// <param name="commandName">Имя комманды</param>
        /// <param name="imageKey">Иконка</param>
        /// <param name="execute">Делегат, указывающий метод выполнения комманды</param>
        /// <param name="canExecute">Делегат, указывающий метод определения возможности выполнения комммады</param>
        public ImageCachingCommandBase(string commandName, McContext.Images imageKey, ExecuteDelegate execute, CanExecuteDelegate canExecute) : base(commandName)
        {
            // These are assigned after the base constructor, which only receives the name. A null
            // delegate is stored as it is.
            ExecuteEvent = execute;
            CanExecuteEvent = canExecute;
            
            // The normal and disabled images come from the same key. The second call passes true
            // to get the disabled form. Both are fetched once, at construction.
            Image = _ImageProvider.Provide(imageKey);
            DisabledImage = _ImageProvider.Provide(imageKey,true);
        }

        #endregion Conctructors
    }
}

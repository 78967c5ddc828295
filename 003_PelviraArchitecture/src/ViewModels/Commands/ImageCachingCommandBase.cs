/*
 * Command item whose icon comes from a static cache of common images, keyed by the image
 * identifier and shared by all instances. A command with the same key as another reuses the loaded
 * image while it is still alive.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Базовый класс для установки команд с изображением
    /// </summary>
    class ImageCachingCommandBase : Pelvira.Wpf.ViewModels.Commands.CommandItem
    {
        /// <summary>
        /// This constructor sets only the name. It assigns no image and no delegates.
        /// </summary>
        public ImageCachingCommandBase(string commandName) : base(commandName)
        {
        }

        public ImageCachingCommandBase(string commandName, McContext.Images imageKey) :
            this(commandName, imageKey, null, null)
        {
        }
        public ImageCachingCommandBase(string commandName, McContext.Images imageKey, ExecuteDelegate execute) :
            this(commandName, imageKey, execute, null)
        {
        }
        public ImageCachingCommandBase(string commandName, McContext.Images imageKey, ExecuteDelegate execute, CanExecuteDelegate canExecute) :
            base(commandName)
        {
            ExecuteEvent = execute;
            CanExecuteEvent = canExecute;
            // The enabled and disabled images are both requested from the shared cache with the
            // same key.
            Image = _ImageProvider.Provide(imageKey);
            DisabledImage = _ImageProvider.Provide(imageKey, true);
        }

        /// <summary>
        /// Because the provider is static, every command shares one image cache. The cache holds
        /// its images through weak references.
        /// </summary>
        static Tools.CachingMcImageProvider _ImageProvider = new Tools.CachingMcImageProvider();
    }
}

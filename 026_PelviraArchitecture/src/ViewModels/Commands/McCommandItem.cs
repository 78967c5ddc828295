/*
 * Command item that runs a platform command by name through an injected executor and passes its
 * display name and image to the image-caching base.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class McCommandItem : ImageCachingCommandBase
    {
        readonly IPlatformCommandExecutor _commandExecutor;

        readonly string _mcCommandName;

        public McCommandItem(string mcCommandName, string displayName, McContext.Images image, IPlatformCommandExecutor commandExecutor)
            : base(displayName, image)
        {
            _commandExecutor = commandExecutor;
            _mcCommandName = mcCommandName;
        }

        public override void Execute(object parameter)
        {
            // Without an executor the command does nothing; with one, the name is passed along
            // with true as the second argument.
            if (_commandExecutor != null)
                _commandExecutor.ExecuteCommand(_mcCommandName, true);
        }
    }
}

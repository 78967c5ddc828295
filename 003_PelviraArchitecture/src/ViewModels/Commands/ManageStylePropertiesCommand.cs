/*
 * Lets the user change which properties a style carries. After the style and the property name
 * localizer are activated, a StylePropertyManager applies the provider's selections to the style's
 * properties. StylePropertiesChanged is raised only when the manager reports PropertiesChanged.
 * The caption and image are supplied by the caller rather than taken from fixed resources.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class ManageStylePropertiesCommand : ProjectCommandItemBase
    {
        private readonly StyleNode _style;
        private readonly IProvideProperties _propertiesProvider;
        private readonly PropertyNameLocalizerNode _localizer;

        public ManageStylePropertiesCommand(StyleNode style, IProvideProperties propertiesProvider, PropertyNameLocalizerNode localizer, string name, McContext.Images image, IPlatformCommandExecutor platformCommandExecutor)
            : base(name, image, platformCommandExecutor)
        {
            _style = style;
            _propertiesProvider = propertiesProvider;
            _localizer = localizer;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // If either activation fails, the manager is not run and no event is raised.
            if (transaction.ActivateNode(_style) && transaction.ActivateNode(_localizer))
            {
                var manager = new StylePropertyManager();
                var manageResult = manager.ManageProperties(_style.StyleProperties, _propertiesProvider, _localizer);
                if (manageResult == StylePropertyCollectionManageResult.PropertiesChanged)
                {
                    OnStylePropertiesChanged();
                }
            }
        }

        public event System.EventHandler StylePropertiesChanged;
        protected virtual void OnStylePropertiesChanged()
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation.
            var handler = StylePropertiesChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }
    }
}

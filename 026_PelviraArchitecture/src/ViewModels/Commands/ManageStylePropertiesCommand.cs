/*
 * Lets the user choose which properties a style carries. ActionBase activates both the style and
 * the property name localizer, then passes the style's properties, the caller's property provider
 * and the localizer to a new StylePropertyManager. It raises StylePropertiesChanged only when that
 * manager reports PropertiesChanged. The caption and image come from the caller.
 */
using System;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
  /// <summary>
  /// A command for selecting properties for an AecStyle.
  /// </summary>
  internal class ManageStylePropertiesCommand : ProjectCommandItemBase
  {
    private readonly StyleNode _style;
    private readonly IProvideProperties _propertiesProvider;
    private readonly PropertyNameLocalizerNode _localizer;

    public ManageStylePropertiesCommand(StyleNode style, IProvideProperties propertiesProvider, PropertyNameLocalizerNode localizer, string name, AplicationServices.McContext.Images image, IPlatformCommandExecutor platformCommandExecutor)
      : base(name, image, platformCommandExecutor)
    {
      _style = style;
      _propertiesProvider = propertiesProvider;
      _localizer = localizer;
    }

    protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
    {
      // Both activations must succeed, and if the first fails the second is not attempted.
      if (transaction.ActivateNode(_style) &&
          transaction.ActivateNode(_localizer))
      {
        if (new StylePropertyManager().ManageProperties(_style.StyleProperties, _propertiesProvider, _localizer)
            == StylePropertyCollectionManageResult.PropertiesChanged)
        {
          // This event is separate from the base Executed event, which is raised whether or not
          // anything changed.
          OnStylePropertiesChanged();
        }
      }
    }

    /// <summary>
    /// Вызывается когда были изменены свойства.
    /// </summary>
    public event EventHandler StylePropertiesChanged;

    /// <summary>
    /// Вызывает событие <see cref="StylePropertiesChanged"/>.
    /// </summary>
    protected virtual void OnStylePropertiesChanged()
    {
      // Copying the delegate to a local keeps the null check and the call on the same handler
      // list, even if a subscriber detaches in between.
      var h = StylePropertiesChanged;
      if (h != null) h(this, EventArgs.Empty);
    }
  }
}

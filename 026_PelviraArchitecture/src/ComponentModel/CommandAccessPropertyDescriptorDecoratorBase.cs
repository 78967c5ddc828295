using System.ComponentModel;

using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.ComponentModel
{
  /// <summary>
  /// Представляет базовый класс для точек доступа некоторых свойств, СУБД МультиКад к которым осуществляется при помощи комманд.
  /// </summary>
  internal abstract class CommandAccessPropertyDescriptorDecoratorBase : PropertyDescriptorDecoratorBase
  {
    /// <summary>
    /// Инициализация экземпляра класса <see cref="CommandAccessPropertyDescriptorDecoratorBase"/>.
    /// </summary>
    /// <param name="property">Базовый тип дескриптора свойства.</param>
    protected CommandAccessPropertyDescriptorDecoratorBase(PropertyDescriptor property) :
      base(property)
    {
    }

    /// <summary>
    /// Инициализация экземпляра класса <see cref="CommandAccessPropertyDescriptorDecoratorBase"/>.
    /// </summary>
    /// <param name="property">Базовый тип дескриптора свойства.</param>
    protected CommandAccessPropertyDescriptorDecoratorBase(PropertyDescriptor property, string name) :
      base(property, name)
    {
    }

    /// <summary>
    /// Выполнение комманд при запросе.
    /// </summary>
    protected abstract IPlatformCommandExecutor CommandExecutor { get; }

    /// <summary>
    /// Запрос свойств типов мультикад.
    /// </summary>
    public sealed override void SetValue(object component,  object value)
    {
      // Objects whose entity has a null DocumentID are left untouched; a component that is not
      // backed by an McDbEntity passes this check and is still written.
      var dbEntity = GetDbEntityFrom(component);
      if (dbEntity != null && dbEntity.DocumentID.IsNull) { return; }
      var oldValue = GetValue(component);
      // Unchanged values return early, so no command is started and nothing is marked modified;
      // Equals treats two nulls as equal.
      if (Equals(oldValue, value)) { return; }
      // Inside a running command the value is written directly; otherwise the write is wrapped in
      // a new platform command.
      if (McObjectManager.IsInCommand)
      {
        SetValueCore(component, value);
      }
      else
      {
        CommandExecutor.ExecuteCommand(() => { SetValueCore(component, value); });
      }
    }

    /// <summary>
    /// Setting a value of decorating property.
    /// </summary>
    protected virtual void SetValueCore(object component, object value)
    {
      _Property.SetValue(component, value);
    }

    /// <summary>
    /// Returns null unless the component is an ArchEditableTypeDescriptor whose owner for this
    /// descriptor is McProperties sourced from an McDbEntity.
    /// </summary>
    private McDbEntity GetDbEntityFrom(object component)
    {
      var mccomponent = component as ArchEditableTypeDescriptor;
      if (mccomponent != null)
      {
        var properties = mccomponent.GetPropertyOwner(this) as McProperties;
        if (properties != null)
          return properties.Source as McDbEntity;
      }
      return null;
    }
  }
}

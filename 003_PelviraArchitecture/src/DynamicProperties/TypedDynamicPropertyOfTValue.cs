using System;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
  /// <summary>
  /// Типизированное динамическое свойство.
  /// </summary>
  /// <typeparam name="TOwnerMcEntity">Тип объекта, который владеет свойством.</typeparam>
  /// <typeparam name="TPropertyValueType">Тип значения свойства.</typeparam>
  internal abstract class TypedDynamicProperty<TOwnerMcEntity, TPropertyValueType>
    : McDynamicProperty
    where TOwnerMcEntity : McEntity
  {
    #region Fields...

    private readonly string _name;
    private readonly string _displayName;
    private readonly string _description;
    private readonly string _category;

    #endregion

    /// <summary>
    /// Конструктор класса TypedDynamicProperty.
    /// </summary>
    /// <param name="owner">Объект-владелец свойства.</param>
    /// <param name="name">Наименование.</param>
    /// <param name="displayName">Текст, который отображается в строке свойств.</param>
    /// <param name="description">Описание свойства.</param>
    /// <param name="category">Категория отображения.</param>
    protected TypedDynamicProperty(
      TOwnerMcEntity owner,
      string name,
      string displayName,
      string description,
      string category)
    {
      // Every property needs an owner; the name and the text fields may be null.
      if (owner == null)
        throw new ArgumentNullException("owner");

      _name = name;
      _displayName = displayName;
      _description = description;
      _category = category;

      Owner = owner;
    }

    /// <summary>
    /// Объект-владелец свойства.
    /// </summary>
    public TOwnerMcEntity Owner { get; private set; }

    /// <summary>
    /// Уникальное имя свойства.
    /// </summary>
    public override string Name
    {
      get { return _name; }
    }

    /// <summary>
    /// Краткое описание.
    /// </summary>
    public override string Description
    {
      get { return _description; }
    }

    /// <summary>
    /// Категория.
    /// </summary>
    public override string Category
    {
      get { return _category; }
    }

    /// <summary>
    /// Имя свойства, отображаемое в строке свойств.
    /// </summary>
    public override string DisplayName
    {
      get { return _displayName; }
    }

    /// <summary>
    /// Тип, разрешенный для свойства.
    /// </summary>
    public override Type PropertyType
    {
      get { return typeof(TPropertyValueType); }
    }

    /// <summary>
    /// Получить значение.
    /// </summary>
    public override object GetValue()
    {
      return GetValueBase();
    }

    /// <summary>
    /// Установить значение.
    /// </summary>
    public override bool SetValue(object value)
    {
      // Steps run cheapest first. The owner is only opened for modification once the value is
      // known to be valid and different.
      if (IsReadOnly)
        return false;

      // A value of another type is rejected rather than converted. Null also fails this test, so a
      // property can never be set to null here.
      if (!(value is TPropertyValueType))
        return false;

      var newValue = (TPropertyValueType)value;
      var oldValue = GetValueBase();

      // An unchanged value returns false and never calls TryModify, so no modification is
      // recorded.
      if (Equals(newValue, oldValue))
        return false;

      // If the owner cannot be opened for writing, nothing is changed and false is returned.
      if (!Owner.TryModify())
        return false;

      return SetValueBase(newValue);
    }

    /// <summary>
    /// Получить значение.
    /// </summary>
    protected abstract TPropertyValueType GetValueBase();

    /// <summary>
    /// Установить значение.
    /// </summary>
    protected virtual bool SetValueBase(TPropertyValueType value)
    {
      // The default keeps the property effectively read-only: every set fails unless a subclass
      // overrides this.
      return false;
    }
  }
}

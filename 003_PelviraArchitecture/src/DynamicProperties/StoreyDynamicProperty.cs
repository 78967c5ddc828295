using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace Pelvira.Architecture.DynamicProperties
{
  /// <summary>
  /// Класс представляет свойство "Этаж" для архитектурных элементов.
  /// </summary>
  internal class StoreyDynamicProperty : StringDynamicProperty
  {
    #region Fields...
    /// <summary>
    /// Имя свойства.
    /// </summary>
    public const string PropertyName = "Floor";
    #endregion

    /// <summary>
    /// Конструктор класса StoreyDynamicProperty.
    /// </summary>
    /// <param name="owner">Объект McEntity, для которого создается свойство.</param>
    public StoreyDynamicProperty(McEntity owner)
      : base(owner, PropertyName, Properties.Resources.Storey, null, "", string.Empty)
    {
    }

    /// <summary>
    /// Расширенные интеллектуальные атрибуты объекта.
    /// </summary>
    public override ExAttributesProperties ExtendedAtributes
    {
      get
      {
        // Adds undo support for changes to this property on top of the base attributes.
        return base.ExtendedAtributes | ExAttributesProperties.ModificationUndoable;
      }
    }

    /// <summary>
    /// Применить новое значение у объекта.
    /// </summary>
    /// <param name="storeyLongName">Полное имя этажа.</param>
    /// <returns>Признак успешного завершения.</returns>
    public bool SetValue(string storeyLongName, bool bRegisterForMovingIntoSpecifiedStorey)
    {
      if (bRegisterForMovingIntoSpecifiedStorey)
        return SetValueBase(storeyLongName);

      return base.SetValueBase(storeyLongName);
    }

    /// <summary>
    /// Применить новое имя этажа.
    /// </summary>
    /// <param name="newStoreyLongName">Полное имя этажа.</param>
    /// <returns>Признак успешного завершения.</returns>
    protected override bool SetValueBase(string newStoreyLongName)
    {
      return base.SetValueBase(newStoreyLongName);
    }

    /// <summary>
    /// Получить способ использования стандартных значений свойства. 
    /// </summary>
    /// <returns>Способ использования стандартных значений.</returns>
    public override StandardValueTypeEnum GetStandardValueType()
    {
      var prjNode = GetPrjNode();

      // Elements inside an external reference get free text only; other elements get the project's
      // floor list, which may also be typed over.
      return prjNode != null
        ? StandardValueTypeEnum.CanEdit
        : StandardValueTypeEnum.StandardValuesAndCanEdit;
    }

    /// <summary>
    /// Получить стандартные значения свойства. 
    /// </summary>
    /// <returns>Доступные имена этажа.</returns>
    public override ICollection GetStandardValues()
    {
      var prjNode = GetPrjNode();

      // An external-reference element gets an empty list. Otherwise an empty entry comes first so
      // the floor can be cleared, e.g. floors "1", "2" give "", "1", "2".
      return prjNode != null
        ? new List<string>()
        : new List<string>(new[] { string.Empty }.Concat(new FloorNamesCollector().GetFloorNames()));
    }

    /// <summary>
    /// Walks entity, its project node, then that node's parent, and returns the parent's context
    /// node. A non-null result marks an element from an external reference. Any missing link gives
    /// null, which counts as a local element.
    /// </summary>
    private McPrjNode GetPrjNode()
    {
      var dbEntity = Owner.DbEntity;
      if (dbEntity == null)
        return null;

      var objNode = dbEntity.ProjectNode;
      if (objNode == null)
        return null;

      var insNode = objNode.Parent;
      if (insNode == null)
        return null;

      var xref = insNode.ContextParent;
      return xref;
    }
  }
}

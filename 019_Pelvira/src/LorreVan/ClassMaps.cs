using System;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.PropertyResource;

namespace LorreVan
{
  /// <summary>
  /// Карта классов lorreVan и IFC
  /// </summary>
  internal class TemplateMap
  {
    /// <summary>
    /// Pairs an object class with the template class that defines its typing.
    /// </summary>
    public TemplateMap(Type objectType, Type templateType)
    {
      ObjectType = objectType;
      TemplateType = templateType;
    }

    /// <summary>
    /// Шаблонный класс IFC
    /// </summary>
    public Type ObjectType { get; private set; }

    /// <summary>
    /// Шаблонный класс IFC, определяющий типизацию
    /// </summary>
    public Type TemplateType { get; private set; }
  }

  /// <summary>
  /// Карта классов lorreVan и IFC
  /// </summary>
  public class ClassMap
  {
    /// <summary>
    /// создание карты lorreVan и IFC
    /// </summary>
    /// <param name="baseClass">простой класс</param>
    /// <param name="ifcClass">ifc-класс</param>
    /// <param name="ifcTypeClass">типовый ifc-класс</param>
    /// <param name="isDefaultMap">карта по умолчанию</param>
    /// <param name="displayAs">класс представления</param>
    public ClassMap(Type baseClass, Type ifcClass, Type ifcTypeClass = null, bool isDefaultMap = false, Type displayAs = null)
    {
      BaseClass = baseClass;
      IfcClass = ifcClass;
      IfcTypeClass = ifcTypeClass;
      IsDefaultMap = isDefaultMap;
      DisplayAs = displayAs;
    }

    /// <summary>
    /// простой класс
    /// </summary>
    public Type BaseClass { get; private set; }

    /// <summary>
    ///  ifc-класс
    /// </summary>
    public Type IfcClass { get; private set; }

    /// <summary>
    /// типовый ifc-класс
    /// </summary>
    public Type IfcTypeClass { get; private set; }

    /// <summary>
    /// карта по умолчанию
    /// </summary>
    public bool IsDefaultMap { get; private set; }

    /// <summary>
    /// The class the object is shown as. Null when no display class was given.
    /// </summary>
    public Type DisplayAs { get; private set; }
  }
}

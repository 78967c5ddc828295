/*
 * Three wrappers each pass an array of dynamic-property objects and one property key
 * ("plateLength", "plateWidth" or "n") to the base class. Each adds a method that walks the stored
 * objects and clears an initial-value flag on every element that is a plate or fence instance.
 */
namespace McKM.UI.Models
{
  /// <summary>Список пластин - длина пластин</summary>
  public class KmMultiPlates_LengthProperty : KmMultiObjectsProperty
  {
    public KmMultiPlates_LengthProperty(Pelvira.IMcDynamicProperties[] objects) : base(objects, "plateLength") { }

    public void Clear_InitialLengthIsSet()
    {
      // A null object list makes the method a no-op instead of throwing.
      if (m_objects == null) return;

      foreach (var obj in m_objects)
      {
        // Elements that are not plates are skipped without error, so mixed selections are allowed.
        if (obj is KmPlateInstance plate)
          plate.Clear_InitialLengthIsSet();
      }
    }
  }

  /// <summary>Список пластин - ширина пластин</summary>
  public class KmMultiPlates_WidthProperty : KmMultiObjectsProperty
  {
    public KmMultiPlates_WidthProperty(Pelvira.IMcDynamicProperties[] objects) : base(objects, "plateWidth") { }

    public void Clear_InitialWidthIsSet()
    {
      if (m_objects == null) return;

      foreach (var obj in m_objects)
      {
        if (obj is KmPlateInstance plate)
          plate.Clear_InitialWidthIsSet();
      }
    }
  }

  /// <summary>Список элементов забора - кол-во элементов</summary>
  public class KmFences_n_Property : KmMultiObjectsProperty
  {
    public KmFences_n_Property(Pelvira.IMcDynamicProperties[] objects) : base(objects, "n") { }

    public void Clear_Initial_nCount_IsSet()
    {
      if (m_objects == null) return;

      foreach (var obj in m_objects)
      {
        // Only fence instances carry the count flag, so other element types are ignored.
        if (obj is KmFenceInst fence)
          fence.Clear_Initial_nCount_IsSet();
      }
    }
  }
}

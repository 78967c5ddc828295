namespace Pelvira.DatabaseServices.Constraints2d
{
  /// <summary>
  /// Тип ограничения, установленного между объектами
  /// </summary>
  public enum ConstraintType
  {
    /// <summary>
    /// Неопределенное значение
    /// </summary>
    CT_Null = 0x0000,
    /// <summary>
    /// Установка совпадения точек
    /// </summary>
    GeomCoincident = 0x0001,
    /// <summary>
    /// Установка коллинеарности
    /// </summary>
    GeomCollinear = 0x0002,
    /// <summary>
    /// Установка соосности
    /// </summary>
    GeomConcentric = 0x0004,
    /// <summary>
    /// Фиксация точки
    /// </summary>
    GeomFix = 0x0008,
    /// <summary>
    /// Установка параллельности
    /// </summary>
    GeomParallel = 0x0010,
    /// <summary>
    /// Установка перпендикулярности
    /// </summary>
    GeomPerpendicular = 0x0020,
    /// <summary>
    /// Установка горизонтальности
    /// </summary>
    GeomHorizontal = 0x0040,
    /// <summary>
    /// Установка вертикальности
    /// </summary>
    GeomVertical = 0x0080,
    /// <summary>
    /// Установка касательности
    /// </summary>
    GeomTangent = 0x0100,
    /// <summary>
    /// Установка гладкого соединения
    /// </summary>
    GeomSmooth = 0x0200,
    /// <summary>
    /// Установка симметричности
    /// </summary>
    GeomSymmetric = 0x0400,
    /// <summary>
    /// Установка равенства
    /// </summary>
    GeomEqual = 0x0800,
    /// <summary>
    /// Маска ограничений геометрии
    /// </summary>
    Geom = 0x0FFF,
    /// <summary>
    /// Линейное измерение по горизонтали
    /// </summary>
    DimHorizontal = 0x4000,
    /// <summary>
    /// Линейное измерение по вертикали
    /// </summary>
    DimVertical = 0x8000,
    /// <summary>
    /// Линейное измерение "наклонное"
    /// </summary>
    DimLinear = 0xC000,
    /// <summary>
    /// Линейное измерение по параллельным прямым
    /// </summary>
    DimAligned = 0x10000,
    /// <summary>
    /// Измерение радиуса
    /// </summary>
    DimRadial = 0x20000,
    /// <summary>
    /// Измерение диаметра
    /// </summary>
    DimDiametrical = 0x40000,
    /// <summary>
    /// Угловое измерение
    /// </summary>
    DimAngular = 0x80000,
    /// <summary>
    /// Маска измерений
    /// </summary>
    Dim = 0xFC000,
    /// <summary>
    /// Маска всех ограничений
    /// </summary>
    Any = Geom | Dim
  }
}

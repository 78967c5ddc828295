namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Эти значения могут быть скомбинированы между собой 
    /// для получения нескольких подтипов измерений
    /// </summary>
    public enum MeasureSchema
    {
        /// <summary>
        /// без измерений
        /// </summary>
        Empty = 0x0000,
        /// <summary>
        /// измеренее расстояние между точками привязки
        /// </summary>
        Distance = 0x0002,
        /// <summary>
        /// измерение углов поворота  
        /// </summary>
        Angle = 0x0004,
        /// <summary>
        /// измерение периметра замкнутой полилинии
        /// </summary>
        Perimeter = 0x0008,
        /// <summary>
        /// измерение площади контуров
        /// </summary>
        Area = 0x0010,
        /// <summary>
        /// расчисляемые параметры объекта
        /// </summary>
        Calc = 0x0040,
        /// <summary>
        /// измерение произвольного текста
        /// </summary>
        Text = 0x0020,
        /// <summary>
        /// площадь выкроенная по примитивам
        /// </summary>
        AreaCpx = 0x0100,
        /// <summary>
        /// подбитый текст (не реактор)
        /// </summary>
        Notes = 0x0080,
        /// <summary>
        /// измерения заведены в список программно
        /// </summary>
        Property = 0x0001,
    }
}

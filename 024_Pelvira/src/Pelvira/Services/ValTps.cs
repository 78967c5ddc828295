namespace Pelvira.Services
{
    /// <summary>
    /// Определяет тип значения
    /// </summary>
    public enum ValTps
    {
        /// <summary>
        /// Указатель на точку
        /// </summary>
        PNT = 1,

        /// <summary>
        /// Указатель на вектор
        /// </summary>
        VEC = 2,

        /// <summary>
        /// Указатель на атомарное дробное число
        /// </summary>
        NUM = 4,

        /// <summary>
        /// Указатель на строку
        /// </summary>
        STR = 16,

        /// <summary>
        /// Указатель на плоскость
        /// </summary>
        PLANE = 32,
        
        /// <summary>
        /// Указатель на цилиндр
        /// </summary>
        CYLINDER = 64,

        /// <summary>
        /// Указатель на переменную длину строку
        /// </summary>
        VARINSTR = 128,

        /// <summary>
        /// Указатель на команду строки
        /// </summary>
        STRCOMMAND = 256,

        /// <summary>
        /// Указатель на элемент подобъекта, расставленного в окне
        /// </summary>
        SUBOBJECT_SWITCH = 512

    }
}

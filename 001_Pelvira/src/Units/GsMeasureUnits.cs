namespace Pelvira.Units
{
    /// <summary>
    /// Underlying values are fixed by the listed numbers; keep them stable because stored or
    /// exchanged values map back through them. Zero means no unit, and English sits at 9 between
    /// Yard and Mile, so do not assume ascending size.
    /// </summary>
    public enum GsMeasureUnits
    {
	/// <summary>
	/// 0 - нет единиц измерения
	/// </summary>
    NoMeasure = 0,
		/// <summary>
		/// 1 - миллиметры
		/// </summary>
		Millimeter = 1,
		/// <summary>
		/// 2 - сантиметры
		/// </summary>
		Centimeter = 2,
		/// <summary>
		/// 3 - метры
		/// </summary>
		Meter = 3,
		/// <summary>
		/// 4 - микроны
		/// </summary>
		Micron = 4,
		/// <summary>
		/// 5 - километры
		/// </summary>
		Kilometer = 5,
		/// <summary>
		/// 6 - дюймы
		/// </summary>
		Inch = 6,
		/// <summary>
		/// 7 - футы
		/// </summary>
		Foot = 7,
		/// <summary>
		/// 8 - ярды
		/// </summary>
		Yard = 8,
		/// <summary>
		/// 9 - пусто - английские единицы измерения
		/// </summary>
		English = 9,
		/// <summary>
		/// 10 - мили
		/// </summary>
		Mile = 10,
		/// <summary>
		/// 11 - микродюймы
		/// </summary>
		uInch = 11,
		/// <summary>
		/// 12 - миллы
		/// </summary>
		mils = 12,
		/// <summary>
		/// 13 - дециметры
		/// </summary>
		Decimeter = 13,
		/// <summary>
		/// 14 - декаметры
		/// </summary>
		Decameter = 14,
		/// <summary>
		/// 15 - гектометры
		/// </summary>
		Hectometer = 15,
		/// <summary>
		/// 16 - гигаметры
		/// </summary>
		Gigameter = 16,
		/// <summary>
		/// 17 - астрономические единицы
		/// </summary>
		Astronomic_Unit = 17,
		/// <summary>
		/// 18 - световые годы
		/// </summary>
		Light_Year = 18,
		/// <summary>
		/// 19 - парсеки
		/// </summary>
		Parsec = 19,
		/// <summary>
		/// 20 - американские футы
		/// </summary>
		US_Survey_Foot = 20,         
		/// <summary>
		/// 21 - американские мили
		/// </summary>
		US_Survey_Mile = 21
    }
}

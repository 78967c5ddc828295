namespace Pelvira.Units
{
	// Имена единиц измерения; числа - значения атрибута id в XML-конфигурации
	public enum Name
	{
		Undefined = -1,
		Default = 0,
		None = 1,
		Millimeters = 2,
		Centimeters = 3,
		Meters = 4,
		Inches = 5,
		Feet = 6,
		Degrees = 7,
		Radians = 8,
		Gradians = 9,
		Minutes = 10,
		Seconds = 11,
		LinearSmall = 12,
		LinearMiddle = 13,
		LinearLarge = 14,
		Decimeters = 15,
		// 019 LorreVan's units of length
		Anstrems = 16,
		Nanometers = 17,
		Microns = 18,
		Dekameters = 19,
		Hectometers = 20,
		Kilometers = 21,
		Gigameters = 22,
		Microinches = 23,
		Mils = 24,
		Yards = 25,
		Miles = 26,
		AU = 27,
		LightYears = 28,
		Parsecs = 29
	}
}

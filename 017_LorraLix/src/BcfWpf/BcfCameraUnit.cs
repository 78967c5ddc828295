namespace BcfWpf
{
/// <summary>
/// Класс представляет объект элемента выпадающего списка единиц измерения в меню настроек камеры
/// </summary>
	public class BcfCameraUnit
	{
		public string Name { get; set; }

		/// <summary>
		/// Multiplier for the selected unit; the default constructor uses 1.0 so values are left
		/// unchanged.
		/// </summary>
		public double CoefUnit { get; set; }

		public BcfCameraUnit(string name, double coefUnit)
		{
			Name = name;
			CoefUnit = coefUnit;
		}

		public BcfCameraUnit()
		{
			Name = string.Empty;
			CoefUnit = 1.0;
		}
	}
}

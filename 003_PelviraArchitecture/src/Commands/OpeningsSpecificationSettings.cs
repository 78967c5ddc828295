using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Pelvira.Architecture.Controls;

namespace Pelvira.Architecture.Commands
{
	/// <summary>
	/// Настройки спецификации проемов.
	/// </summary>
	[Serializable()]
	public class OpeningsSpecificationSettings
	{
		#region Открытые методы

		/// <summary>
		/// Загружает настройки из кодированной Base64 строки
		/// </summary>
		/// <param name="base64String">Строка с настройками</param>
		/// <returns>Загруженные настройки или настройки по умолчанию</returns>
		public static OpeningsSpecificationSettings FromBase64String(string base64String)
		{
			try
			{
				using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
				{
					BinaryFormatter bf = new BinaryFormatter();
					// List<string> is allowed because the opening type list is stored in the
					// stream.
					bf.Binder = new SettingsSerializationBinder(typeof(OpeningsSpecificationSettings), typeof(GroupingStyle), typeof(List<string>));
					return (OpeningsSpecificationSettings)bf.Deserialize(ms);
				}
			}
			catch
			{
				// Unlike the floors settings, a load failure here gives default settings, never
				// null.
				return new OpeningsSpecificationSettings();
			}
		}

		/// <summary>
		/// Кодирует настройки в строку 
		/// </summary>
		/// <returns>Строка с кодированными настройками</returns>
		public string ToBase64String()
		{
			try
			{
				using (MemoryStream ms = new MemoryStream())
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(ms, this);
					// GetBuffer can include unused trailing bytes of the stream's buffer.
					return Convert.ToBase64String(ms.GetBuffer());
				}
			}
			catch
			{
				return string.Empty;
			}
		}

		#endregion

		#region Открытые поля и свойства
		/// <summary>
		/// Флаг необходимости запонления колонки "Масса" таблицы в соответствии со значениями параметра
		/// "massa", определённого для каждого проёма в отдельности.
		/// </summary>
		public bool FillMassColumn
		{
			get { return _fillMassColumn; }
			set { _fillMassColumn = value; }
		}

		/// <summary>
		/// Перечень наименований видов строительных конструкций, создаваемых из выбранных проёмов.
		/// </summary>
		public List<string> OpeningTypes
		{
			get
			{
				// Recreated on demand, since a deserialized object can hold null here.
				if (_openingTypes == null)
				{
					_openingTypes = new List<string>();
				}
				return _openingTypes;
			}
		}
		/// <summary>
		/// Вид группировки элементов спецификации
		/// </summary>
		public GroupingStyle Grouping
		{
			get { return _grouping; }
			set { _grouping = value; }
		}
		/// <summary>
		/// Перечень наименований групп (в соответствии со способом группировки).
		/// </summary>
		public List<string> GroupNames
		{
			get
			{
				// This list is not serialized, so after loading it is null until first read.
				if (_groupNames == null)
				{
					_groupNames = new List<string>();
				}
				return _groupNames;
			}
		}
		#endregion

		#region Открытые перечисления
		/// <summary>
		/// Стили группировки элементов спецификации.
		/// </summary>
		public enum GroupingStyle
		{
			/// <summary>
			/// Группировка по этажам.
			/// </summary>
			ByFloor,
			/// <summary>
			/// Группировка по фасадам.
			/// </summary>
			ByFront
		}
		#endregion

		#region Закрытые поля
		bool _fillMassColumn; GroupingStyle _grouping;
		List<string> _openingTypes = new List<string>();
		/// <summary>
		/// Group names are not stored with the settings and start empty on each load.
		/// </summary>
		[NonSerialized]
		List<string> _groupNames = new List<string>();
		#endregion
	}
}

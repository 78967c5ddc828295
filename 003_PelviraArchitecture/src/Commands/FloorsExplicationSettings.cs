using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Pelvira.Architecture.Controls;
using Renlelia.Settings;

namespace Pelvira.Architecture.Commands
{
	/// <summary>
	/// Настройки экспликации помещений
	/// </summary>
	[Serializable()]
	internal sealed class FloorsExplicationSettings
	{
		/// <summary>
		/// Способ идентификации помещений
		/// </summary>
		public RoomIdentificationType _roomIdentificationType;

		#region Открытые свойства
		/// <summary>
		/// Способ идентификации помещений
		/// </summary>
		public RoomIdentificationType RoomIdentificationType
		{
			get { return _roomIdentificationType; }
			set { _roomIdentificationType = value; }
		}
		#endregion

		#region Открытые методы
		/// <summary>
		/// Загружает настройки из кодированной Base64 строки
		/// </summary>
		/// <param name="base64String">Строка с настройками</param>
		/// <returns>Загруженные настройки или null</returns>
		public static FloorsExplicationSettings FromBase64String(string base64String)
		{
			try
			{
				// Any failure, including a null or malformed string or a disallowed type, yields
				// null, so callers must check the result.
				using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
				{
					BinaryFormatter bf = new BinaryFormatter();
					// Only the settings class and its enum may appear in the stream.
					bf.Binder = new SettingsSerializationBinder(typeof(FloorsExplicationSettings), typeof(RoomIdentificationType));
					return bf.Deserialize(ms) as FloorsExplicationSettings;
				}
			}
			catch
			{
				return null;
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
					// GetBuffer returns the whole internal buffer, which can be longer than the
					// written data, so the string may carry trailing zero bytes.
					return Convert.ToBase64String(ms.GetBuffer());
				}
			}
			catch
			{
				// An empty string is stored when serialization fails; loading it later gives null.
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Загружает настройки экспликации из реестра
		/// </summary>
		/// <returns>Загруженные настройки или null</returns>
		public static FloorsExplicationSettings Load()
		{
			try
			{
				FloorsExplicationSettings explicationSettings = new FloorsExplicationSettings();
				// Settings live under the "FloorsExplication" key, shared with Save.
				RegStorage regStorage = new McRegStorage("FloorsExplication");
				
				object value = null;
				// A missing or non-integer value keeps the default identification type.
				if (regStorage.TryGetValue("RoomIdentificationType", out value) && value is int)
				{
					explicationSettings.RoomIdentificationType = (RoomIdentificationType)(int)value;
				}
				
				return explicationSettings;
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// Сохраняет настройки экспликации в реестр
		/// </summary>
		public void Save()
		{
			try
			{
				RegStorage regStorage = new McRegStorage("FloorsExplication");
				// Stored as int so that Load can read it back with the "value is int" check.
				regStorage["RoomIdentificationType"] = (int)RoomIdentificationType;
			}
			catch
			{}
		}
		#endregion
	}
}

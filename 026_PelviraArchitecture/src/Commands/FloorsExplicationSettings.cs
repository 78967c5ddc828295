/*
 * Holds the room identification setting for floor explications and converts it between an object,
 * a Base64 string and registry storage. The string form is binary serialization with a binder that
 * only accepts this class and the RoomIdentificationType enum. The registry form stores the enum
 * as an int under the "FloorsExplication" section and the "RoomIdentificationType" key. Every
 * method catches its own exceptions and returns null, an empty string or nothing instead of
 * throwing.
 */
#region Using directives

using System;

using System.IO;
using System.Runtime.Serialization;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;


#endregion

namespace Pelvira.Architecture.Commands
{
    /// <summary>
    /// Данные для анализа и создания экспликаций помещений и этажей
    /// </summary>
    [Serializable]
    sealed class FloorsExplicationSettings
    {
        /// <summary>
        /// Тип идентификации комнат:
        /// по наклонённым полилиниям, по двойным полилиниям
        /// </summary>
        public RoomIdentificationType _roomIdentificationType;
        public RoomIdentificationType RoomIdentificationType
        {
            get
            {
                return _roomIdentificationType;
            }
            set
            {
                _roomIdentificationType = value;
            }
        }

        /// <summary>
        /// Ограничивает десериализацию типами настроек.
        /// </summary>
        private sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the full type name is compared; the assembly name is ignored.
                if (typeName == typeof(FloorsExplicationSettings).FullName)
                    return typeof(FloorsExplicationSettings);
                if (typeName == typeof(RoomIdentificationType).FullName)
                    return typeof(RoomIdentificationType);
                // FromBase64String catches this exception and returns null.
                throw new SerializationException("Unexpected type: " + typeName);
            }
        }

        /// <summary>
        /// Получает настройки из строки. 
        /// </summary>
        /// <param name="base64String">Строка в Base64, кодирующая настройки.</param>
        public static FloorsExplicationSettings FromBase64String(string base64String)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(base64String);
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder is set before Deserialize, so every type name read from the
                    // stream passes through BindToType.
                    formatter.Binder = new SettingsBinder();
                    // If the stream's root object is a boxed RoomIdentificationType, which the
                    // binder also lets through, the `as` cast yields null.
                    FloorsExplicationSettings settings = formatter.Deserialize(stream) as FloorsExplicationSettings;
                    return settings;
                }
            }
            catch
            {
                // Bad Base64, a rejected type or a malformed stream all give null, so callers must
                // check the result.
                return null;
            }
        }

        /// <summary>
        /// Конвертирует настройки в строку. 
        /// </summary>
        /// <returns>Строка в Base64, кодирующая настройки.</returns>
        public string ToBase64String()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Serialize(stream, this);
                    return Convert.ToBase64String(stream.GetBuffer());
                }
            }
            catch
            {
                // An empty string passed back to FromBase64String decodes to zero bytes, so
                // Deserialize fails and the result is null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Загружает настройки из реестра
        /// </summary>
        public static FloorsExplicationSettings Load()
        {
            try
            {
                var settings = new FloorsExplicationSettings();

                Renlelia.Settings.McRegStorage storage = new Renlelia.Settings.McRegStorage("FloorsExplication");
                object val = null;
                // If the key is missing or its value is not an int, the enum keeps its default
                // value and no error is raised.
                if (storage.TryGetValue("RoomIdentificationType", out val) && val is int)
                {
                    // Any stored int is cast to the enum as it is.
                    settings.RoomIdentificationType = (RoomIdentificationType)((int)val);
                }

                return settings;
            }
            catch
            {
                // Null means the storage itself failed, which differs from a missing key: that
                // case returns an object with default values.
                return null;
            }
        }

        /// <summary>
        /// Сохраняет настройки в реестре
        /// </summary>
        public void Save()
        {
            try
            {
                Renlelia.Settings.McRegStorage storage = new Renlelia.Settings.McRegStorage("FloorsExplication");
                // The value is stored as an int so that Load's `val is int` check accepts it. Both
                // methods must keep the same section and key names.
                storage["RoomIdentificationType"] = (int)this.RoomIdentificationType;
            }
            catch
            {
            }
        }
    }    
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Permissions;
using System.Text;
using Pelvira.Geometry;

namespace Pelvira {
    /// <summary>
    /// Данные для загрузки или выгрузки состояния объекта.
    /// </summary>
    public sealed partial class McSerializationInfo : IDisposable {
        #region Конструктор

        /// <summary>
        /// Конструктор для создания объекта.
        /// </summary>
        /// <param name="typeObject">Тип объекта для сериализации или десериализации</param>
        /// <param name="context">Внешний объект для хранения состояния SerializationContext</param>
        public McSerializationInfo(Type typeObject, object context) {
            // The same converter instance is kept in m_converter and used by m_info.
            FormatterConverter converter = new FormatterConverter();
            m_converter = converter;
            m_info = new SerializationInfo(typeObject, converter);
            m_mapKeys = new System.Collections.Generic.Dictionary<string, bool>();
            m_mapKey2Code = new System.Collections.Generic.Dictionary<string, uint>();
            m_listObjNames = new System.Collections.Generic.List<string>();
            m_mapObjResults = new System.Collections.Generic.Dictionary<string, hresult>();
            m_context = context;
            // Codes start at 1, because _GetNameCode pre-increments the counter. They are issued
            // in the order names are first seen by this instance, so the same names used in a
            // different order get different codes.
            m_codeKey = 0;
            // Поддерживаемые типы
            if (null == m_mapSupportedTypes) {
                // Only these exact types are stored directly. Lookup is by exact Type, so derived
                // types, jagged arrays or List<T> are rejected.
                m_mapSupportedTypes = new System.Collections.Generic.Dictionary<Type, bool>();
                m_mapSupportedTypes.Add(typeof(System.Boolean), true);
                m_mapSupportedTypes.Add(typeof(System.Char), true);
                m_mapSupportedTypes.Add(typeof(System.SByte), true);
                m_mapSupportedTypes.Add(typeof(System.Byte), true);
                m_mapSupportedTypes.Add(typeof(System.Int16), true);
                m_mapSupportedTypes.Add(typeof(System.UInt16), true);
                m_mapSupportedTypes.Add(typeof(System.Int32), true);
                m_mapSupportedTypes.Add(typeof(System.UInt32), true);
                m_mapSupportedTypes.Add(typeof(System.Int64), true);
                m_mapSupportedTypes.Add(typeof(System.UInt64), true);
                m_mapSupportedTypes.Add(typeof(System.Single), true);
                m_mapSupportedTypes.Add(typeof(System.Double), true);
                m_mapSupportedTypes.Add(typeof(System.Decimal), true);
                m_mapSupportedTypes.Add(typeof(System.DateTime), true);
                m_mapSupportedTypes.Add(typeof(System.String), true);
                m_mapSupportedTypes.Add(typeof(McObjectId), true);
                m_mapSupportedTypes.Add(typeof(System.Guid), true);
                m_mapSupportedTypes.Add(typeof(System.Drawing.Color), true);
                m_mapSupportedTypes.Add(typeof(Pelvira.Geometry.Point3d), true);
                m_mapSupportedTypes.Add(typeof(Pelvira.Geometry.Vector3d), true);
                m_mapSupportedTypes.Add(typeof(Pelvira.Geometry.Matrix3d), true);
                m_mapSupportedTypes.Add(typeof(System.Boolean[]), true);
                m_mapSupportedTypes.Add(typeof(System.Char[]), true);
                m_mapSupportedTypes.Add(typeof(System.SByte[]), true);
                m_mapSupportedTypes.Add(typeof(System.Byte[]), true);
                m_mapSupportedTypes.Add(typeof(System.Int16[]), true);
                m_mapSupportedTypes.Add(typeof(System.UInt16[]), true);
                m_mapSupportedTypes.Add(typeof(System.Int32[]), true);
                m_mapSupportedTypes.Add(typeof(System.UInt32[]), true);
                m_mapSupportedTypes.Add(typeof(System.Int64[]), true);
                m_mapSupportedTypes.Add(typeof(System.UInt64[]), true);
                m_mapSupportedTypes.Add(typeof(System.Single[]), true);
                m_mapSupportedTypes.Add(typeof(System.Double[]), true);
                m_mapSupportedTypes.Add(typeof(System.Decimal[]), true);
                m_mapSupportedTypes.Add(typeof(System.DateTime[]), true);
                m_mapSupportedTypes.Add(typeof(System.String[]), true);
                m_mapSupportedTypes.Add(typeof(McObjectId[]), true);
                m_mapSupportedTypes.Add(typeof(System.Guid[]), true);
                m_mapSupportedTypes.Add(typeof(System.Drawing.Color[]), true);
                m_mapSupportedTypes.Add(typeof(Pelvira.Geometry.Point3d[]), true);
                m_mapSupportedTypes.Add(typeof(Pelvira.Geometry.Vector3d[]), true);
                m_mapSupportedTypes.Add(typeof(Pelvira.Geometry.Matrix3d[]), true);
            }
            // Мап для объектных сериализаторов
            if (null == m_mapTypeName2SerMI) {
                m_mapTypeName2SerMI = new System.Collections.Generic.Dictionary<string, MethodInfo>();
            }
            // Мап для объектных десериализаторов
            if (null == m_mapTypeName2DeserMI) {
                m_mapTypeName2DeserMI = new System.Collections.Generic.Dictionary<string, MethodInfo>();
            }
            // Мап для динамических методов
            if (null == m_mapTypeName2DynMI) {
                m_mapTypeName2DynMI = new System.Collections.Generic.Dictionary<string, DynamicMethod>();
            }
        }

        #endregion

        #region Деструктор

        //Финализатор.
        private void DoFinalize() { }

        //Деструктор.
        private void DoDestroy() { }

        #endregion

        #region Работа со сведениями

        /// <summary>
        /// Добавить сведения.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        /// <remarks>Для объектных типов должен быть определен сериализатор для объекта.</remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Add(string name, object value) {
            // Входные параметры
            if (string.IsNullOrEmpty(name)) {
                // A null or empty name is rejected before any code is assigned to it.
                return false;
            }
            // Сформировать полное имя
            string nameF = _MakeFullName(name);
            // Проверка повторений
            if (m_mapKeys.ContainsKey(nameF)) {
                // Names are unique per level. Adding the same name twice at one level fails and
                // keeps the first value.
                return false;
            }
            // Null value
            if (null == value) {
                // A null value is stored with no type and is still registered, so the name cannot
                // be added again.
                m_info.AddValue(nameF, value);
            }
            else {
                // Специальный тип для объектов-сериализаторов
                IMcSerializable objS = value as IMcSerializable;
                if (null != objS) {
                    // A self-saving object is passed to the typed overload with its runtime type
                    // and returns from there. The key registration below does not run on this
                    // path.
                    return Add(name, objS, objS.GetType());
                }
                // Supported type
                Type typeV = value.GetType();
                // Lookup is by exact Type; an int?[] or object[] holding ints is not accepted.
                if (m_mapSupportedTypes.ContainsKey(typeV)) {
                    m_info.AddValue(nameF, value, typeV);
                }
                else {
                    // Проверка на перечислимый тип
                    if (typeV.IsEnum) {
                        // Enum преобразуем в тип System::Int32
                        m_info.AddValue(nameF, Convert.ToInt32(value), typeof(int));
                    }
                    else {
                        // Не валидный параметр
                        return false;
                    }
                }
            }
            // Регистрация нового сведения
            m_mapKeys[nameF] = true;
            return true;
        }

        /// <summary>
        /// Сведения об объекте, реализующем сериализацию и десериализацию.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="obj">Сериализуемый объект</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetObject(string name, IMcSerializable obj) {
            if (!string.IsNullOrEmpty(name) && null != obj) {
                // The runtime type of obj selects which type's methods restore it.
                return GetObject(name, obj, obj.GetType());
            }
            // A null or empty name, or a null object, fails without reading anything.
            return false;
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Matrix3d[] value) {
            // Like every overload below, this returns true only when a value of exactly this type,
            // or null for reference types, was stored under the name at the current level.
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Vector3d[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Point3d[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Color[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Guid[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out McObjectId[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out DateTime[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out string[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out decimal[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out double[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out float[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out ulong[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out long[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out uint[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out int[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out ushort[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out short[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out byte[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out sbyte[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out char[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Сведения о массиве значений встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Массив значений</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out bool[] value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Matrix3d value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Vector3d value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Point3d value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Color value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out Guid value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out McObjectId value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out DateTime value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out string value) {
            return _GetClassValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out decimal value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out double value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out float value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out ulong value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out long value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out uint value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out int value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out ushort value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out short value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out byte value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out sbyte value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out char value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out bool value) {
            return _GetStructValue(name, out value);
        }

        /// <summary>
        /// Самостоятельные сведения встроенного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(string name, out object value) {
            // Any stored value, including null, is returned without a type check.
            return _GetClassValue(name, out value);
        }

        #endregion

        #region Информация

        /// <summary>
        /// Прочитать внешний объект для состояния SerializationContext.
        /// </summary>
        /// <returns>Объект состояния SerializationContext</returns>
        [Browsable(false)]
        public object Context { get { return m_context; } }

        #endregion

        #region Внутренние методы

        /// <summary>
        /// Прочитать.
        /// </summary>
        [Browsable(false)]
        internal SerializationInfo Info { get { return m_info; } }

        /// <summary>
        /// Прочитать.
        /// </summary>
        [Browsable(false)]
        internal System.Collections.Generic.Dictionary<string, bool> Keys { get { return m_mapKeys; } }

        /// <summary>
        /// Прочитать.
        /// </summary>
        [Browsable(false)]
        internal System.Collections.Generic.Dictionary<string, uint> KeyCodes { get { return m_mapKey2Code; } }

        /// <summary>
        /// Прочитать.
        /// </summary>
        [Browsable(false)]
        internal System.Collections.Generic.Dictionary<string, hresult> ObjResults { get { return m_mapObjResults; } }

        #endregion

        #region Уровни имен объектов

        /// <summary>
        /// Начать уровень имен объектов.
        /// </summary>
        /// <param name="nameObject">Имя объекта</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool _Start(String nameObject) {
            // Every name added or read until the matching _Stop is prefixed by this level's code.
            m_listObjNames.Add(nameObject);
            return true;
        }

        /// <summary>
        /// Закончить уровень имен объектов.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool _Stop() {
            // This must pair with an earlier _Start; with no level open, RemoveAt(-1) throws.
            m_listObjNames.RemoveAt(m_listObjNames.Count - 1);
            return true;
        }

        #endregion

        #region Имена регистрируемых данных

        /// <summary>
        /// Сформировать полное имя по переданному базовому имени.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <returns>Полное имя для сохранения</returns>
        string _MakeFullName(string name) {
            // Нет уровня
            int c = m_listObjNames.Count;
            if (0 == c) {
                // With no level open the full name is just the code. For example, the first name
                // "Width" becomes "1".
                uint n = _GetNameCode(name);
                return n.ToString();
            }
            // Есть уровни
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            int i = 0;
            if (0 < c) {
                do {
                    uint nS = _GetNameCode(m_listObjNames[i]);
                    buf.Append(nS.ToString());
                    buf.Append(".");
                    ++i;
                } while (i < c);
            }
            uint nNew = _GetNameCode(name);
            buf.Append(nNew.ToString());
            return buf.ToString();
        }

        /// <summary>
        /// Получить код имени.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <returns>Код имени</returns>
        uint _GetNameCode(string name) {
            uint c = 0;
            if (!m_mapKey2Code.TryGetValue(name, out c)) {
                // The counter is pre-incremented, so 0 is never issued as a code.
                uint cNew = ++m_codeKey;
                c = cNew;
                m_mapKey2Code[name] = c;
            }
            return c;
        }

        #endregion

        #region Динамические методы

        /// <summary>
        /// Получить метод.
        /// </summary>
        /// <param name="objS">Объект</param>
        /// <param name="nameMethod">Имя метода</param>
        /// <param name="typeS">Тип</param>
        System.Reflection.MethodInfo _GetMethod(IMcSerializable objS, string nameMethod, Type typeS) {
            // Returns null when an argument is missing, when no method is found, or when only
            // McObject declares the method.
            System.Reflection.MethodInfo mi = null;
            // Входные параметры
            if (null != objS && !string.IsNullOrEmpty(nameMethod) && !(null == typeS)) {
                // The cache key is the full name of the requested type plus the method name. A
                // result found on a base type is stored under the derived type's key, so later
                // calls skip the base walk.
                mi = null;
                // Тип - это текущий тип
                string nameF = typeS.FullName + "." + nameMethod;
                // -метод установлен
                if (m_mapTypeName2SerMI.TryGetValue(nameF, out mi)) {
                    // A cached null means an earlier search found only McObject's method.
                    return mi;
                }
                // -поиск метода
                mi = typeS.GetMethod(nameMethod);
                // Поиск метода в предков
                if (null == mi) {
                    Type typeP = typeS;
                    do {
                        typeP = typeP.BaseType;
                        // -метод установлен
                        string nameFP = typeP.FullName + "." + nameMethod;
                        if (m_mapTypeName2SerMI.TryGetValue(nameFP, out mi)) {
                            break;
                        }
                        // -поиск метода
                        mi = typeP.GetMethod(nameMethod);
                    }
                    while (null != mi);
                }
                // Регистрировать только найденное
                if (null != mi) {
                    // A method that only McObject itself declares counts as not implemented by the
                    // class. Null is cached for it, so later lookups return null through the cache
                    // without reflection.
                    if (mi.DeclaringType == typeof(McObject)) {
                        // Данный метод отсутствует в реализации класса
                        mi = null;
                    }
                    // Only a found method, or the null that replaces a McObject one, is cached. A
                    // plain miss is not cached and is searched again on the next call.
                    m_mapTypeName2SerMI[nameF] = mi;
                }
                return mi;
            }
            return null;
        }

        /// <summary>
        /// Советует вызывать метод сериализации объекта.
        /// </summary>
        /// <param name="mi">Метод объекта</param>
        /// <param name="objTarget">Объект</param>
        /// <param name="args">Аргументы метода</param>
        object _InvokeNotOverride(System.Reflection.MethodInfo mi, object objTarget, object[] args) {
            // Входные параметры
            if (!(null == mi) && null != objTarget && null != args) {
                // Имя метода
                System.Text.StringBuilder buf = new System.Text.StringBuilder();
                // The key joins the target's runtime type name, the declaring type and the method
                // name. The same inherited method called on two derived types therefore gets two
                // separate dynamic methods, each owned by its own type.
                buf.Append(objTarget.GetType().Name);
                buf.Append(".");
                buf.Append(mi.DeclaringType.FullName);
                buf.Append(".");
                buf.Append(mi.Name);
                string nameM = buf.ToString();
                // Динамический метод уже установлен
                DynamicMethod dynMI = null;
                if (m_mapTypeName2DynMI.TryGetValue(nameM, out dynMI)) {
                    // A cached dynamic method is static with the signature (target, object[]
                    // args), so it is invoked with a null instance and a two-element argument
                    // array.
                    return dynMI.Invoke(null, new object[2 /*Count params*/] { objTarget, args });
                }
                // Параметры метода
                ParameterInfo[] paramsMI = mi.GetParameters();
                if (null != paramsMI) {
                    int cParams = paramsMI.Length;
                    // Methods with no parameters, or whose parameter count differs from args, are
                    // never compiled or invoked; the result is then null.
                    if (0 != cParams && cParams == args.Length) {
                        // Тип возвращаемого значения
                        Type typeRet = null;
                        if (mi.ReturnType != typeof(void)) {
                            typeRet = mi.ReturnType;
                        }
                        // Рассчитать динамический метод
                        Type typeObj = objTarget.GetType();
                        // Owning the dynamic method by the target's type lets the emitted code
                        // reach that type's non-public members. Void return is passed as a null
                        // return type.
                        DynamicMethod Method = new DynamicMethod(
                                                                                                    "",
                                                                    typeRet,
                                                                                                    new Type[2] { typeObj, typeof(object) },
                                                                    typeObj);
                        ILGenerator il = Method.GetILGenerator();
                        // _objTarget
                        il.Emit(OpCodes.Ldarg_0);
                        // Распаковка параметров
                        int cArg = 0;
                        if (0 < paramsMI.Length) {
                            do {
                                ParameterInfo pi = paramsMI[cArg];
                                il.Emit(OpCodes.Ldarg_1);
                                // Each loop pass loads args[cArg] from the object array in
                                // argument 1 onto the stack, in declaration order.
                                il.Emit(OpCodes.Ldc_I4, cArg);
                                il.Emit(OpCodes.Ldelem_Ref);
                                Type typePI = pi.ParameterType;
                                // Primitive parameters arrive boxed, so they are unboxed to the
                                // exact primitive type. A boxed int for a long parameter fails at
                                // run time.
                                if (typePI.IsPrimitive) {
                                    il.Emit(OpCodes.Unbox_Any, typePI);
                                }
                                else if (typePI != typeof(object)) {
                                    il.Emit(OpCodes.Castclass, typePI);
                                }
                                ++cArg;
                            } while (cArg < paramsMI.Length);
                        }
                        // Оператор вызова метода объекта
                        il.Emit(OpCodes.Call, mi);
                        // Интерпретируемый возврат
                        il.Emit(OpCodes.Ret);
                        // Устаносить закэшировать
                        m_mapTypeName2DynMI[nameM] = Method;
                        // Вызвать выполнение
                        return Method.Invoke(null, new object[2 /*Count params*/] { objTarget, args });
                    }
                }
                return null;
            }
            return null;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Освободить ресурсы.
        /// </summary>
        /// <param name="disposing">Признак явного освобождения</param>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
        }

        /// <summary>
        /// Освободить ресурсы.
        /// </summary>
        public void Dispose() {
            // Dispose(true) is called first and the finalizer is then suppressed, so cleanup is
            // not repeated by the finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Статические объекты
        
        /// <summary>
        /// These caches are static and shared by all instances, keyed by type and method names.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, MethodInfo> m_mapTypeName2SerMI = null;
        static System.Collections.Generic.Dictionary<string, MethodInfo> m_mapTypeName2DeserMI = null;
        static System.Collections.Generic.Dictionary<string, DynamicMethod> m_mapTypeName2DynMI = null;
        static System.Collections.Generic.Dictionary<Type, bool> m_mapSupportedTypes = null;

        #endregion
        
        #region Свойства

        /// <summary>
        /// Объект для сериализации и десериализации
        /// </summary>
        SerializationInfo m_info;

        /// <summary>
        /// Объект для состояния сериализации и десериализации
        /// </summary>
        object m_context;

        /// <summary>
        /// Объект для конвектирования значений
        /// </summary>
        FormatterConverter m_converter;

        /// <summary>
        /// Мап имен сведений
        /// </summary>
        System.Collections.Generic.Dictionary<string, bool> m_mapKeys;

        /// <summary>
        /// Мап переложения имен сведений в коды для упрощения
        /// </summary>
        System.Collections.Generic.Dictionary<string, uint> m_mapKey2Code;

        /// <summary>
        /// Список имен уровней
        /// </summary>
        System.Collections.Generic.List<string> m_listObjNames;

        /// <summary>
        /// Счетчик для кодирования имен
        /// </summary>
        uint m_codeKey;

        /// <summary>
        /// Мап имен для получения реальных результатов восстановления объектов
        /// </summary>
        System.Collections.Generic.Dictionary<string, hresult> m_mapObjResults;

        #endregion

        #region Чтение сведений

        /// <summary>
        /// Прочитать сведения значимого типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool _GetStructValue<T>(string name, out T value) where T : struct {
            if (!string.IsNullOrEmpty(name)) {
                string nameF = _MakeFullName(name);
                if (m_mapKeys.ContainsKey(nameF)) {
                    // The stored object is read back as is, with no conversion. An int stored
                    // under a name and read as long fails the exact type check below and returns
                    // false.
                    object stored = m_info.GetValue(nameF, typeof(object));
                    // The runtime type must equal T exactly. A null stored value or an enum stored
                    // as int never matches a struct read of another type.
                    if (null != stored && stored.GetType() == typeof(T)) {
                        value = (T)stored;
                        return true;
                    }
                }
            }
            // On any failure the out value is default(T), for example 0 for int or a zeroed
            // Point3d.
            value = default(T);
            return false;
        }

        /// <summary>
        /// Прочитать сведения ссылочного типа.
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="value">Значение</param>
        /// <returns>true - успешное выполнение метода</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool _GetClassValue<T>(string name, out T value) where T : class {
            if (!string.IsNullOrEmpty(name)) {
                string nameF = _MakeFullName(name);
                if (m_mapKeys.ContainsKey(nameF)) {
                    object stored = m_info.GetValue(nameF, typeof(object));
                    // A name stored with a null value reads back as success with null, for any
                    // reference type.
                    if (null == stored) {
                        value = stored as T;
                        return true;
                    }
                    // Reading as object accepts any stored value regardless of its type.
                    if (typeof(object) == typeof(T)) {
                        value = stored as T;
                        return true;
                    }
                    // Only the exact type matches; a derived object is rejected.
                    if (stored.GetType() == typeof(T)) {
                        value = stored as T;
                        return true;
                    }
                }
            }
            // Failure always yields null, which the caller can tell apart from a stored null only
            // by the return value.
            value = null;
            return false;
        }

        #endregion
    }
}

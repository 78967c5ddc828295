using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System.Runtime.InteropServices;

namespace Pelvira.DatabaseServices
{
    #region Связи

    /// <summary>
    /// Структура, описывающая одну связь
    /// </summary>
    public partial struct ReferenceInfo
    {
        /// <summary>
        /// Тип свойства: поле, выражение, неизвестеный
        /// </summary>
        public enum PropertyType
        {
            /// <summary>
            /// Поле
            /// </summary>
            Field = 2,
            /// <summary>
            /// Тип неизвестен
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Свойство проекта
            /// </summary>
            Project = 3,
            /// <summary>
            /// Свойство объекта
            /// </summary>
            Object = 1,
        }

        /// <summary>
        /// Идентификатор объекта чьи значения связываются
        /// </summary>
        private McObjectId _sourceObjectId;
        /// <summary>
        /// Имя источника изменений
        /// </summary>
        private string _sourcePropertyName;
        /// <summary>
        /// Тип источника изменений
        /// </summary>
        private PropertyType _sourcePropertyType;
        /// <summary>
        /// Имя связанного свойства
        /// </summary>
        private string _targetPropertyName;
        /// <summary>
        /// Формула (для полей и выражений)
        /// </summary>
        private string _formula;

        /// <summary>
        /// Конструктор (просто заполняем)
        /// </summary>
        /// <param name="sourceObjectId">Объект, из которого берем данные</param>
        /// <param name="sourcePropertyName">Источник изменений</param>
        /// <param name="sourcePropertyType">Тип источника изменений</param>
        /// <param name="targetPropertyName">Свойство, которое связывается с объектом</param>
        public ReferenceInfo(McObjectId sourceObjectId, string sourcePropertyName, PropertyType sourcePropertyType, string targetPropertyName)
        {
            // Plain field copy without validation; a null property name or McObjectId.Null is kept
            // as is.
            _sourceObjectId = sourceObjectId;
            _sourcePropertyName = sourcePropertyName;
            _sourcePropertyType = sourcePropertyType;
            _targetPropertyName = targetPropertyName;
            // A struct constructor must assign every field, so the formula starts as null and is
            // set later through Formula.
            _formula = null;
        }

        /// <summary>
        /// Идентификатор объекта, чьи свойства связываются
        /// </summary>
        public McObjectId SourceObjectId { get { return _sourceObjectId; } set { _sourceObjectId = value; } }
        /// <summary>
        /// Имя связываемого свойства
        /// </summary>
        public string SourcePropertyName { get { return _sourcePropertyName; } set { _sourcePropertyName = value; } }
        /// <summary>
        /// Тип свойства
        /// </summary>
        public PropertyType SourcePropertyType { get { return _sourcePropertyType; } set { _sourcePropertyType = value; } }
        /// <summary>
        /// Имя связанного свойства
        /// </summary>
        public string TargetPropertyName { get { return _targetPropertyName; } set { _targetPropertyName = value; } }
        /// <summary>
        /// Выражение (формула) если свойства - не поле и выражение
        /// </summary>
        public string Formula { get { return _formula; } set { _formula = value; } }

	/// <summary>
	/// U1 gives a one-byte bool for native interop.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool EditFormula()
	{
		// IntPtr.Zero is passed as the window argument, meaning no owner window is supplied to the
		// formula editor.
		return EditFormula(IntPtr.Zero);
	}
    }

    /// <summary>
    /// Класс, содержащий набор ссылок
    /// </summary>
    [DefaultMember("Item")]
    public partial class ReferenceInfoCollection
        : Dictionary<uint, ReferenceInfo>
    {
        /// <summary>Буфер обмена для хранения ссылок на свойства</summary>
        public const string ClipboardFormat = "McEditReferencesData";

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferenceInfoCollection(IDictionary<uint, ReferenceInfo> dictionary, IEqualityComparer<uint> comparer)
            : base(dictionary, comparer)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferenceInfoCollection(int capacity, IEqualityComparer<uint> comparer)
            : base(capacity, comparer)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferenceInfoCollection(IDictionary<uint, ReferenceInfo> dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferenceInfoCollection(IEqualityComparer<uint> comparer)
            : base(comparer)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferenceInfoCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferenceInfoCollection()
            : base()
        {
        }

	/// <summary>
	/// Pre-sizes the dictionary to the native entry count so Init can fill it without rehashing.
	/// Init must run after base construction because it adds to this dictionary.
	/// </summary>
	internal unsafe ReferenceInfoCollection(McRefEntryMap* refs)
            : base(Module1.GetEntryCount((RefEntryMapBase*)refs))
        {
            Init(refs);
        }
    }

    #endregion Связи

    #region McDocument

    public partial class McDocument : McPropertySource
    {
        /// <summary>
        /// Тип документа
        /// </summary>
        [FlagsAttribute]
        public enum DocType
        {
            /// <summary>
            /// Тип не определен, ошибка
            /// </summary>
            Undef = 0x000,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это dwg файл
            /// </summary>
            DWG = 0x008,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это подчиненный документ - подложка
            /// </summary>
            Sub = 0x010,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это 3D документ - сборка или деталь
            /// </summary>
            _3D = 0x002,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это лист чертежа или фрагмент
            /// </summary>
            Layout = 0x020,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это внешняя ссылка (xref)
            /// </summary>
            XRef = 0x080,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это default модель
            /// </summary>
            Model = 0x040,
            /// <summary>
            /// если единица добавляется к другому значению
            /// посредством ИЛИ, то подразумевается, что
            /// это dynamic block definitions (блок динамического объекта)
            /// </summary>
            DynBlock = 0x100
        };

        /// <summary>
        /// Тип 3D документа
        /// </summary>
        public enum Doc3dType
        {
            /// <summary>
            /// Неопределен
            /// </summary>
            Unk = 0,
            /// <summary>
            /// Автоматическое определение
            /// </summary>
            Auto = 1,
            /// <summary>
            /// Деталь
            /// </summary>
            Part = 3,
            /// <summary>
            /// Сборка
            /// </summary>
            Asm = 4,
            /// <summary>
            /// Спецификация
            /// </summary>
            Std = 5,
            /// <summary>
            /// Прочее
            /// </summary>
            Other = 6,
            /// <summary>
            /// Комплекс конструкций
            /// </summary>
            Complex = 7,
            /// <summary>
            /// Комплект конструкторской документации
            /// </summary>
            Complect = 8,
            /// <summary>
            /// Материал
            /// </summary>
            Material = 9,
            /// <summary>
            /// Чертеж
            /// </summary>
            Drawing = 2
        };

        /// <summary>
        /// Указатель на класс
        /// </summary>
        [NonSerialized]
        internal unsafe IMcDocument* m_pClass;

        /// <summary>
        /// Lazily caches the native interface pointer. The temporary handle is disposed at the end
        /// of the using block, but the raw pointer copied out of it through the implicit conversion
        /// stays cached in m_pClass.
        /// </summary>
        internal unsafe IMcDocument* GetImpObj()
        {
            // Only the first call, or the first after mcs_reset, queries the native object; later
            // calls return the cached pointer.
            if (m_pClass == null)
            {
                using (NativeDocumentHandle p = new NativeDocumentHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clearing the cache before the base reset makes the next GetImpObj query the native
        /// object again instead of reusing a pointer from the reset object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }


        /// <summary>
        /// Документ верхнего уровня: для подчиненного документа - его владелец, иначе - сам документ
        /// </summary>
        public McDocument TopDoc { get { return IsSub ? GetTopDoc() : this; } }

        /// <summary>
        /// Создать лист с именем по умолчанию
        /// </summary>
        /// <returns>Ссылка на новый документ</returns>
        public McDocument CreateSheet()
        {
            // A null name lets CreateSheet(string) choose the default sheet name.
            return CreateSheet(null);
        }


        /// <summary>
        /// Добавение объекта в БД
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddObjects(List<McDbObject> objs)
        {
            // A null or empty list returns false, the same as a failed add, so the result alone
            // does not show whether anything was attempted.
            if (objs != null && objs.Count > 0)
            {
                for (int i = 0; i < objs.Count; ++i)
                {
                    // Stops at the first failure. Objects already added stay in the database, so
                    // false can mean a partial add.
                    if (!AddObject(objs[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

    }

    #endregion

    #region McDbObject

    /// <summary>
    /// Класс объектов
    /// </summary>
    public partial class McDbObject : McPropertySource, ICloneable
    {
        /// <summary>
        /// Указатель на класс
        /// </summary>
        [NonSerialized]
        internal unsafe IMcDbObject* m_pClass;

        /// <summary>
        /// Same lazy pointer cache as McDocument.GetImpObj, typed for IMcDbObject; mcs_reset clears
        /// it.
        /// </summary>
        internal unsafe IMcDbObject* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (NativeDbObjectHandle p = new NativeDbObjectHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Subclasses keep their own m_pClass and clear it in their own override before
            // chaining to this one, so every cached pointer level is reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }


        /// <summary>
        /// Тип изменений, произошедших с объектом
        /// </summary>
        public enum ObjChangesType
        {
            /// <summary>
            /// Изменилась геометрия
            /// </summary>
            Geom = 2,
            /// <summary>
            /// Изменились точки привязки
            /// </summary>
            Position = 4,
            /// <summary>
            /// Были изменения в списке прикрепленных реакторов (добавление/удаление)
            /// </summary>
            Reactors = 8,
            /// <summary>
            /// Изменился цвет (008's piles redraw their marks)
            /// </summary>
            Color = 0x10,
            /// <summary>
            /// Изменилось имя (008's joint marks)
            /// </summary>
            Name = 0x20,
            /// <summary>
            /// Изменилась система координат (ПСК) для объекта
            /// </summary>
            KmView_CS = 1 << 10,
            /// <summary>
            /// Изменилось число конструкторских объектов для объекта-основания вида
            /// </summary>
            KmView_DesignObjCnt = 1 << 9,
            /// <summary>
            /// Изменился список объектов-оснований вида для объекта-основания вида
            /// </summary>
            KmView_ObjCnt = 1 << 8,
            /// <summary>
            /// Изменения в списке объектов чертежа
            /// </summary>
            KmObj_MarkNoteContents = 1 << 8,
            /// <summary>
            /// Изменения в списке объектов/деталей чертежа
            /// </summary>
            KmPlate_MarkNoteContents = 1 << 8
        }


        /// <summary>
        /// Определяет удалось ли обновить объект
        /// </summary>
        public uint UpdateStatusInQueue { get { return McObjectManager.GetObjStatusInUpdateQueue(ID); } }

        /// <summary>
        /// Параметры объекта
        /// </summary>
        public Parameters Params { get { return new Parameters(this); } }


        #region member functions

        /// <summary>
        /// Добавление объекта в текущий документ
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddToCurrentDocument()
        {
            // Adds to whatever document is current at call time, not necessarily the one the
            // object came from.
            return McObjectManager.Add2Document(this);
        }

        virtual public object Clone()
        {
            // Shallow form: false is passed to the full Clone overload.
            return Clone(false);
        }

        #endregion

        #region class Parameters
        /// <summary>
        /// Holds only a back reference to the owning object; it owns no native resources.
        /// </summary>
        public partial class Parameters : IDisposable
        {
            internal McDbObject @object;

            internal Parameters(McDbObject obj)
            {
                @object = obj;
            }

            private void ReleaseUnManagedResources()
            {
            }

            /// <summary>
            /// The managed path does nothing, and the release helper is empty, so disposal
            /// currently has no effect beyond suppressing finalization.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposing)
                {
                    ReleaseUnManagedResources();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion

    }

    /// <summary>
    /// Класс, описывающий связь для поиска в базе данных.
    /// Связь не подразумевает возможность связанного объекта непосредственно получить объект, с которым связан.
    /// </summary>
    public partial class McReferenceItem : McObject
    {
        [NonSerialized]
        internal unsafe IMcReferenceItem* m_pClass;

        /// <summary>
        /// Same lazy cache pattern for IMcReferenceItem; reset by mcs_reset below.
        /// </summary>
        internal unsafe IMcReferenceItem* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (NativeReferenceItemHandle p = new NativeReferenceItemHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clear this level's cached pointer before the base reset, as in the other wrappers.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
    #endregion


    #region McDbEntity
    /// <summary>
    /// Класс объектов
    /// </summary>
    public partial class McDbEntity : McDbObject
    {
        /// <summary>
        /// Цвет ByLayer
        /// </summary>
        public static readonly System.Drawing.Color ByLayer = Module1.ConvertUIntToColor(4261412864);
        /// <summary>
        /// Цвет ByBlock
        /// </summary>
        public static readonly System.Drawing.Color ByBlock = Module1.ConvertUIntToColor(4244635648);
        /// <summary>
        /// Цвет ByObject
        /// </summary>
        public static readonly System.Drawing.Color ByObject = Module1.ConvertUIntToColor(4227858432);
        /// <summary>
        /// Цвет ByLineType
        /// </summary>
        public static readonly System.Drawing.Color ByLineType = Module1.ConvertUIntToColor(4278190080);

        /// <summary>
        /// Указатель на класс
        /// </summary>
        [NonSerialized]
        internal unsafe IMcDbEntity* m_pClass;

        /// <summary>
        /// Lazy cache for the entity interface, separate from the McDbObject field of the same name
        /// that it hides.
        /// </summary>
        internal unsafe IMcDbEntity* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (NativeEntityHandle p = new NativeEntityHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clears only the entity-level pointer; base.mcs_reset clears the McDbObject-level
            // one.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #region Сериализация

        public byte[] SerializeToBytes()
        {
            // Children are not serialized by default.
            return SerializeToBytes(false);
        }

        /// <summary>
        /// Сериализует объект в строку Base64
        /// </summary>
        /// <param name="bSerializeChildren">TRUE - сериализовать дочерние объекты (пока не используется)</param>
        /// <returns>строка Base64 или пустая строка в случае ошибки</returns>
        public string SerializeToBase64String(bool bSerializeChildren)
        {
            // The result is never null: every failure path returns string.Empty.
            string s = null;
            Exception ex = null;

            //
            // Сериализуем объект в потоке
            //
            byte[] byteAry = SerializeToBytes(bSerializeChildren);
            // A null byte array from serialization is treated as an error and turned into an empty
            // string.
            if (byteAry == null) { return string.Empty; }

            //
            // запаковываем в строку BASE64
            //
            try
            {
                // Output is 4 characters per 3 input bytes, padded; e.g. 10 bytes give a
                // 16-character string.
                s = Convert.ToBase64String(byteAry);
                if (s != null) { return s; }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, so callers see only an empty string.
                ex = exc;
                McContext.DebugOutputMessage(ex);
            }

            return string.Empty;
        }

        public string SerializeToBase64String()
        {
            return SerializeToBase64String(false);
        }

        public static McDbEntity DeserializeNewFromBytes(byte[] data)
        {
            List<McDbEntity> childrenObjects = null;
            // Children are discarded in this overload.
            return DeserializeNewFromBytes(data, out childrenObjects);
        }

        /// <summary>
        /// Создает новый объект по сериализованному состоянию объекта класса McDbEntity.
        /// </summary>
        /// <param name="s">сериализованное состояние объекта (строка Base64)</param>
        /// <param name="childrenObjects">Возвращаемый аргумент. Список объектов, пока не создано не использовать</param>
        /// <returns>объект McDbEntity или null в случае ошибки</returns>
        public static McDbEntity DeserializeNewFromBase64String(string s, out List<McDbEntity> childrenObjects)
        {
            // Assigned first because C# requires out parameters to be set on every return path,
            // including the early null returns.
            childrenObjects = null;


            // Null or empty input returns null without attempting to decode.
            if (string.IsNullOrEmpty(s)) { return null; }

            //
            // Распаковываем строку BASE64
            //
            byte[] byteAry = null;
            try
            {
                // Malformed Base64 throws FormatException, which is caught below, so invalid input
                // yields null rather than an exception.
                byteAry = Convert.FromBase64String(s);
                if (byteAry != null) { return DeserializeNewFromBytes(byteAry, out childrenObjects); }
            }
            catch (Exception exc) { McContext.DebugOutputMessage(exc); }

            // Reached only after a decode exception; the result is null.
            return null;
        }
        public static McDbEntity DeserializeNewFromBase64String(string s)
        {
            List<McDbEntity> childrenObjects = null;
            // Children are discarded.
            return DeserializeNewFromBase64String(s, out childrenObjects);
        }
        #endregion Сериализация
    }
    #endregion

}

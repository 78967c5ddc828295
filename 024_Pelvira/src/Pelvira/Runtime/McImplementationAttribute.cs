using System;

namespace Pelvira.Runtime
{
#region GeAttributeFunctions
    /// <summary>
    /// Атрибут, устанавливаемый файлом-оболочкой, входящим в состав данной библиотеки
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class McImplementationAttribute : Attribute
    {
        /// <summary>
        /// Guid объекта
        /// </summary>
        protected Guid _guid;

        /// <summary>
        /// Идентификатор класса объекта
        /// </summary>
        public Guid ClassID { get { return _guid; } }
        
        /// <summary>
        /// Идентификатор библиотеки, в которой определён объекта
        /// </summary>
        protected String _databaseName;

        /// <summary>
        /// Идентификатор библиотеки, в которой определён объекта
        /// </summary>
        public String DatabaseName { get { return _databaseName; } }
        
        /// <summary>
        /// Локализованное название объекта
        /// </summary>
        protected String _localName;

        /// <summary>
        /// Локализованное название объекта
        /// </summary>
        public String LocalName { get { return _localName; } }

        /// <summary>
        /// Старший номер версии
        /// </summary>
        protected int _MajorVersion;

        /// <summary>
        /// Возвращает старший номер версии
        /// </summary>
        public int MajorVersion { get { return _MajorVersion; } }
        
        /// <summary>
        /// Тип надстройки
        /// </summary>
        protected Type _type;

        /// <summary>
        /// Тип надстройки.
        /// </summary>
        public Type Type { get { return _type; } internal set { _type = value; } }

        /// <summary>
        /// Атрибут с идентификатором класса, библиотекой и локализованным названием
        /// </summary>
        public McImplementationAttribute(String classId, String databaseName, String localName)
        {
            _guid = new Guid(classId);
            _databaseName = databaseName;
            _localName = localName;
        }
    }
#endregion
}

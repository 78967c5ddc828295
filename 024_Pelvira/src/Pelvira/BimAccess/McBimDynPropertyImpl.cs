using System;
using System.ComponentModel;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// Динамическое свойство, получаемое динамически из базы СУБД
    /// </summary>
    public class McBimDynPropertyImpl: McDynamicProperty
    {
        private string _Name;
        private string _Category;
        private object _Value;
        private bool _IsReadOnly;
        private long _PropertyID;

        /// <summary>
        /// Возвращает значение динамического свойства по спецификации PropertyDescriptor
        /// Получение значения из описателя параметров
        /// </summary>
        /// <returns>значение свойства как NetObject</returns>
        public override object GetValue()
        {
            // The stored value is returned as is, without being fetched again from the database.
            return _Value;
        }


        /// <summary>
        /// Held alongside the property data but not read by any member of this class.
        /// </summary>
        private McIfcNodeDescriptor _Descriptor;

        /// <summary>A property of an IFC node, as the engine reads it from the file.</summary>
        internal McBimDynPropertyImpl(McIfcNodeDescriptor descriptor, string category, string name, object value, long propertyID)
        {
            _Descriptor = descriptor;
            _Category = category;
            _Name = name;
            _Value = value;
            _IsReadOnly = true;
            _PropertyID = propertyID;
        }
        /// <summary>
        /// Имя параметра должно быть уникальным в пределах одного базы - иначе не работает кэширование
        /// </summary>
        public override string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Отображаемое имя
        /// </summary>
        public override string DisplayName
        {
            get { return _Name; }
        }

        /// <summary>
        /// категория свойства
        /// </summary>
        public override string Category
        {
            get { return _Category; }
        }

        /// <summary>
        /// возможность модификации (доступно только для чтения?)
        /// </summary>
        public override bool IsReadOnly
        {
            get {return _IsReadOnly;}
        }

        /// <summary>
        /// Тип параметра
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                // The type is taken from the current value at run time, so it follows whatever
                // object is stored; a null value throws here.
                Type res =  _Value.GetType();
                GC.KeepAlive(this);
                return res;
            }
        }

        /// <summary>
        /// в этом поле можно хранить любую ID-шную информацию, которую можно
        /// будет использовать в IMcBimAccess
        /// </summary>
        public long  PropertyID
        {
            get { return _PropertyID; }
        }
    }
}

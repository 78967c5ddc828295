using System;

namespace Pelvira.Runtime
{
	/// <summary>
	/// Класс-аттрибут, в котором хранится класс-оболочка.
	/// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    internal sealed class EndClassWrapperAttribute : Attribute
    {
        /// <summary>
        /// Конструктор класса-аттрибута
        /// </summary>
        /// <param name="wrapper">Класс оболочки</param>
        public EndClassWrapperAttribute(Type wrapper)
        {
            // Allowed on the assembly only and may be used more than once, one attribute per
            // wrapper type.
            _wrapperClass = wrapper;
        }

        /// <summary>
        /// Класс оболочки
        /// </summary>
        public Type Type
        {
            get { return _wrapperClass; }
        }

        /// <summary>
        /// Класс оболочки.
        /// </summary>
        private Type _wrapperClass;
    }
}

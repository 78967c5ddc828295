using System;

namespace Renlelia.StatementProcessor
{
    /// <summary>
    /// Представляет операцию влияния на существующий объект
    /// </summary>
    public abstract class Statement : Object<object>
    {
        /// <summary>
        /// Выполняет операцию над текущим объектом
        /// </summary>
        /// <param name="context">Контекст выполнения формулы</param>
        /// <returns>Результат выполнения формулы</returns>
        public abstract Object Process(Context context);

        private String code;
        /// <summary>
        /// Holds the source text this statement was parsed from; parsers advance past a nested
        /// statement by the length of its Code.
        /// </summary>
        public virtual string Code
        {
            get { return code; }
            protected set { code = value; }
        }


        protected Statement () :base (null)
        {

        }

        /// <summary>
        /// Base output is only the runtime type name; subclasses override it to print their own
        /// form.
        /// </summary>
        public override string ToString()
        {
            return this.GetType().ToString();
        }
    }
  
}

/*
 * Base value holder for formulas: each object carries one value of type T and a table of named
 * child objects that is created on first use. GetEntity resolves a name first from that table,
 * then from UnknownEntityRequest handlers, and finally by creating and storing an empty object.
 * ToString unwraps nested objects and prints the innermost value.
 */
using System;
using System.Collections.Generic;

namespace Renlelia.StatementProcessor
{
    /// <summary>
    /// Представляет общий объект формул
    /// </summary>
    [Serializable]
    public class Object<T>
    {
        /// <summary>
        /// Список вложенных объектов по именам
        /// </summary>
        private Dictionary<string, Object> fields;

        /// <summary>
        /// Флаг константности
        /// </summary>
        private Boolean isConst = false;

        /// <summary>
        /// Значение объекта
        /// </summary>
        private T value;

        private UnknownEntityRequestEventHandler ed;

        /// <summary>
        /// Константность объекта. Закрытие значения от изменения
        /// </summary>
        protected virtual Boolean IsConst
        {
            get { return isConst; }
            set { isConst = value; }
        }

        /// <summary>
        /// Значение объекта
        /// </summary>
        public virtual T Value
        {
            get { return value; }
            set
            {
                // IsConst blocks writes through Value only; the constructors set the field
                // directly.
                if (IsConst)
                    throw new InvalidOperationException();

                this.value = value;
            }
        }

        public Object()
        {
            value = default(T);
        }

        public event UnknownEntityRequestEventHandler UnknownEntityRequest
        {
            add { ed += value; }
            remove { ed -= value; }
        }

        public Object(T value)
        {
            this.value = value;
        }

        public virtual Object GetEntity(String name)
        {
            Object result = null;

            if (!(fields ?? ( fields = new Dictionary<string, Object> ())).TryGetValue(name, out result))
            {
                if (ed != null)
                {
                    // Handlers are asked in subscription order, and the first non-null result is
                    // returned. DynamicInvoke wraps any exception a handler throws in a
                    // TargetInvocationException.
                    foreach (Delegate d in ed.GetInvocationList())
                    {
                        object retVal = d.DynamicInvoke(this,name);

                        // A handler's result is returned without being stored in the table.
                        if (retVal != null)
                            return (Object)retVal ;
                    }
                }
                // If no handler answers, the name gets a new empty object that later lookups
                // return, so an unknown name does not yield null here.
                fields[name] = result  = new Object();
            }

            return result;
        }
        public override string ToString()
        {
            object v = value;

            while( v is Object || v is Object[])
            {
                // An Object[] is unwrapped through its first element, so a result from a train or
                // a range prints only its first value.
                v = (v as Object ?? ( v  as Object [])[0]).value;
            }



            return v == null ? "undefined" : v.ToString();
        }
    }
}

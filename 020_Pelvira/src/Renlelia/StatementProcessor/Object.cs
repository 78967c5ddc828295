/*
 * A non-generic formula value that wraps any object. The implicit conversions let int, string,
 * double, bool and StatementFunction values be used wherever an Object is expected, each wrapped
 * in a new instance.
 */
using System;
using Renlelia.StatementProcessor;

namespace Renlelia.StatementProcessor
{
    [Serializable]
    public class Object : Object<object>
    {
        /// <summary>
        /// The value starts as null.
        /// </summary>
        public Object()
        {
        }

        public Object(object value)
            : base(value)
        {
        }

        public static implicit operator Object(int source)
        {
            return new Object(source);
        }

        public static implicit operator Object(string source)
        {
            return new Object(source);
        }

        public static implicit operator Object(double source)
        {
            return new Object(source);
        }

        public static implicit operator Object(bool source)
        {
            return new Object(source);
        }

        public static implicit operator Object(StatementFunction source)
        {
            return new Object(source);
        }
       
    }
}

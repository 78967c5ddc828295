/*
 * Defines the value model of the expression engine. Object<T> boxes one value, guards writes with
 * an overridable IsConst flag, and creates named child fields on demand, asking
 * UnknownEntityRequest handlers first. SObject is the untyped box, with implicit conversions from
 * common values and functions. Expression is the abstract node base: an Object<Object> carrying
 * its source position and code text, whose Process evaluates it against a Context.
 * FunctionsDescription is a static lookup from names to text.
 */
using System;
using System.Collections.Generic;

namespace Renlelia.Scripting.Expressions
{
    #region Base classes

    public abstract class Expression : Object<Object>
    {
        /// <summary>
        /// Passes null as the boxed value; subclasses set Value themselves.
        /// </summary>
        protected Expression(int sourceCodeIndex)
            : base(null)
        {
            this.SourceCodeIndex = sourceCodeIndex;
        }

        public abstract SObject Process(Context context);

        public virtual string Code
        {
            get;
            protected set;
        }

        public int SourceCodeIndex
        {
            get;
            protected set;
        }

        public override string ToString()
        {
            return GetType().ToString();
        }
    }
    #endregion

    public static class FunctionsDescription
    {
        static System.Collections.Generic.Dictionary<string, string> desc = new System.Collections.Generic.Dictionary<string, string>();

        static FunctionsDescription()
        {
            init();
        }

        private static void init()
        {
        }

        public static void Add(string functionName, string description)
        {
            // Dictionary.Add throws if the name was already added, so each function can be
            // described only once.
            desc.Add(functionName, description);
        }

        /// <summary>
        /// Unknown names yield an empty string rather than null.
        /// </summary>
        public static string GetDescription(string functionName)
        {
            string r = "";
            if (desc.TryGetValue(functionName, out r))
            {
                return r;
            }

            return "";
        }
    }


    /// <summary>
    /// Boxed value
    /// </summary>
    [Serializable]
    public class Object<T>
    {
        public event UnknownEntityRequestEventHandler UnknownEntityRequest;
        Dictionary<string, SObject> fields;
        T value;

        public Object()
        {
            this.value = default(T);
        }

        /// <summary>
        /// Readonly flag
        /// </summary>
        protected virtual bool IsConst
        {
            get;
            set;
        }

        public virtual T Value
        {
            get
            {
                return this.value;
            }
            // Writes fail with InvalidOperationException while IsConst is true; the constructor
            // that takes a value assigns the field directly and skips this check.
            set
            {
                if (this.IsConst)
                    throw new InvalidOperationException();

                this.value = value;
            }
        }

        public Object(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// Returns the named field and creates the dictionary on first use. On a miss, handlers run
        /// in order with one shared args object, and the first non-null Result is returned without
        /// being stored. If no handler supplies one, an empty SObject is stored and returned, so
        /// the name is found directly afterwards.
        /// </summary>
        public virtual SObject GetEntity(string name)
        {
            SObject res = null;
            if (this.fields == null)
                this.fields = new Dictionary<string, SObject>();

            if (!this.fields.TryGetValue(name, out res))
            {
                if (this.UnknownEntityRequest != null)
                {
                    var handlers = this.UnknownEntityRequest.GetInvocationList();
                    var args = new UnknownEntityRequestEventArgs(name);
                    object[] @params = new object[] { this, args };
                    for (int i = 0; i < handlers.Length; i++)
                    {
                        handlers[i].DynamicInvoke(@params);
                        if (args.Result != null)
                            return args.Result;
                    }
                }

                this.fields[name] = res = new SObject();
            }

            return res;
        }

        public override string ToString()
        {
            object val = this.value;
            // Unwraps nested boxes down to a value that is not a box, taking the first element of
            // an SObject array. For example, an SObject holding an SObject holding true prints
            // "true".
            while ((val as SObject) != null || (val as SObject[]) != null)
            {
                val = ((val as SObject) ?? (val as SObject[])[0]).value;
            }

            if (val is bool)
            {
                if ((val as bool?).Value)
                    return "true";
                else
                    return "false";
            }

            // A null value, including the default content of an empty SObject, prints as
            // "undefined".
            if (val == null)
                return "undefined";
            
            return Pelvira.Util.ObjectToString(val);
        }
    }

    /// <summary>
    /// SmartyGIS dynamical object
    /// </summary>
    [Serializable]
    public class SObject : Object<object>
    {
        #region Constructors
        public SObject()
        {

        }

        public SObject(object value)
            : base(value)
        {

        }
        #endregion

        #region operators
        /// <summary>
        /// These conversions let plain values and functions stand where an SObject is expected, as
        /// in the default context's initializer.
        /// </summary>
        public static implicit operator SObject(int source)
        {
            return new SObject(source);
        }

        public static implicit operator SObject(string source)
        {
            return new SObject(source);
        }

        public static implicit operator SObject(double source)
        {
            return new SObject(source);
        }

        public static implicit operator SObject(bool source)
        {
            return new SObject(source);
        }

        public static implicit operator SObject(Function source)
        {
            return new SObject(source);
        }

        public static implicit operator SObject(NiL.JS.BaseLibrary.Function jsfunction)
        {
            return new SObject(jsfunction);
        }
        #endregion
    }
}

// Stand-in for the NiL.JS script engine (not served): the value, context and argument types of
// NiL.JS.Core with the members that the core, 012 and 020 call. Scripts run on the served Jint;
// each Context owns a Jint engine and sees the variables of the contexts above it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Interop;

namespace NiL.JS.Core
{
    public enum JSObjectType
    {
        Undefined,
        Bool,
        Int,
        Double,
        String,
        Object,
        Function
    }

    /// <summary>
    /// A script value: a .NET value, an object of a script engine, or (for CustomType and
    /// NamespaceProvider) a host object whose members the script reads through GetMember. A value
    /// read from a member or variable remembers where it came from, so Assign writes it back.
    /// </summary>
    [Serializable]
    public class JSObject : IEnumerable<string>
    {
        internal object clr;
        internal bool undefined;
        internal Type typeRef;
        [NonSerialized] internal JsValue js;
        [NonSerialized] internal Engine engine;
        [NonSerialized] internal Action<JSObject> assign;
        /// <summary>Members that a script adds to a host object.</summary>
        Dictionary<string, JSObject> fields;

        public JSObject()
        {
        }

        public JSObject(object value)
        {
            clr = value;
        }

        internal static JSObject Undefined()
        {
            return new JSObject { undefined = true };
        }

        /// <summary>Wraps a value of an engine; primitives are kept as .NET values.</summary>
        internal static JSObject FromJs(Engine engine, JsValue value)
        {
            if (value == null || value.IsUndefined())
                return Undefined();
            if (value is HostObject)
                return ((HostObject)value).Source;
            if (value is IObjectWrapper)
                return new JSObject(((IObjectWrapper)value).Target);
            if (value.IsNull() || value.IsBoolean() || value.IsNumber() || value.IsString())
                return new JSObject(value.ToObject());
            if (value is Jint.Native.Function.Function)
                return new BaseLibrary.Function(engine, value);
            return new JSObject { js = value, engine = engine };
        }

        /// <summary>The value as an engine sees it.</summary>
        internal JsValue ToJs(Engine target)
        {
            if (js != null)
                return js;
            if (undefined)
                return JsValue.Undefined;
            if (typeRef != null)
                return TypeReference.CreateTypeReference(target, typeRef);
            if (IsHost)
                return new HostObject(target, this);
            if (clr == null)
                return fields == null && GetType() == typeof(JSObject) ? new JsObject(target) : JsValue.Null;
            if (clr is JSObject)
                return ((JSObject)clr).ToJs(target);
            return JsValue.FromObject(target, clr);
        }

        /// <summary>True for the subclasses that answer member lookups themselves.</summary>
        internal bool IsHost
        {
            get { return this is TypeProxing.CustomType || this is NamespaceProvider; }
        }

        public object Value
        {
            get
            {
                if (clr is JSObject)
                    return ((JSObject)clr).Value;
                if (clr is double)
                {
                    double d = (double)clr;
                    if (d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue && !(d == 0 && double.IsNegativeInfinity(1 / d)))
                        return (int)d;
                }
                if (this is BaseLibrary.Function)
                    return this;
                if (js != null)
                    return js.ToObject();
                return typeRef ?? clr;
            }
        }

        public JSObjectType ValueType
        {
            get
            {
                object value = Value;
                if (undefined)
                    return JSObjectType.Undefined;
                if (value is bool)
                    return JSObjectType.Bool;
                if (value is int)
                    return JSObjectType.Int;
                if (value is double)
                    return JSObjectType.Double;
                if (value is string)
                    return JSObjectType.String;
                if (this is BaseLibrary.Function)
                    return JSObjectType.Function;
                return JSObjectType.Object;
            }
        }

        public bool IsDefinded
        {
            get { return !undefined; }
        }

        public void Assign(JSObject value)
        {
            if (assign != null)
            {
                assign(value);
                return;
            }
            clr = value.clr;
            undefined = value.undefined;
            typeRef = value.typeRef;
            js = value.js;
            engine = value.engine;
        }

        public JSObject this[string name]
        {
            get { return GetMember(name); }
            set { DefineMember(name).Assign(value); }
        }

        public JSObject GetMember(string name)
        {
            return GetMember(new JSObject(name), false, false);
        }

        public JSObject DefineMember(string name)
        {
            return GetMember(new JSObject(name), true, true);
        }

        /// <summary>
        /// Reads a member. For a host object, the public members of its .NET type, else the
        /// members that scripts added; for any other value, the member of its script object or of
        /// the .NET value.
        /// </summary>
        protected internal virtual JSObject GetMember(JSObject name, bool create, bool own)
        {
            string key = name.ToString();
            Engine e = engine ?? Context.Running.Engine;
            if (js is ObjectInstance)
                return Member(e, (ObjectInstance)js, key);
            object target = IsHost ? this : Value;
            if (target == null)
                throw new InvalidOperationException("Can't get property \"" + key + "\" of \"" + ToString() + "\"");
            if (IsHost && target.GetType().GetMember(key).Length == 0)
            {
                JSObject field;
                if (fields != null && fields.TryGetValue(key, out field))
                    return field;
                field = Undefined();
                field.assign = v => (fields ?? (fields = new Dictionary<string, JSObject>()))[key] = v;
                return field;
            }
            return Member(e, ObjectWrapper.Create(e, target, target.GetType()), key);
        }

        private static JSObject Member(Engine e, ObjectInstance owner, string key)
        {
            JSObject result = FromJs(e, owner.Get(key));
            if (result.clr is JSObject)
                return (JSObject)result.clr;
            result.assign = v => owner.Set(key, v.ToJs(e), owner);
            return result;
        }

        public IEnumerator<string> GetEnumerator()
        {
            IEnumerable<string> keys = Enumerable.Empty<string>();
            if (js is ObjectInstance)
                keys = ((ObjectInstance)js).GetOwnProperties().Where(p => p.Value.Enumerable && p.Key.IsString()).Select(p => p.Key.ToString()).ToList();
            else if (fields != null)
                keys = fields.Keys.ToList();
            return keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            if (undefined)
                return "undefined";
            if (js != null)
                return js.ToString();
            object value = Value;
            if (value == null)
                return "null";
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is double)
                return JsNumber.Create((double)value).ToString();
            return value.ToString();
        }

        public static implicit operator JSObject(bool value)
        {
            return new JSObject(value);
        }

        public static implicit operator JSObject(int value)
        {
            return new JSObject((double)value);
        }

        public static implicit operator JSObject(double value)
        {
            return new JSObject(value);
        }

        public static implicit operator JSObject(string value)
        {
            return new JSObject(value);
        }
    }

    /// <summary>The arguments of a call: indexed values and their length.</summary>
    public class Arguments : JSObject
    {
        readonly List<JSObject> items = new List<JSObject>();

        public int length
        {
            get { return items.Count; }
            set
            {
                while (items.Count < value)
                    items.Add(Undefined());
                if (items.Count > value)
                    items.RemoveRange(value, items.Count - value);
            }
        }

        public JSObject this[int index]
        {
            get { return index < items.Count ? items[index] : Undefined(); }
            set
            {
                if (length <= index)
                    length = index + 1;
                items[index] = value;
            }
        }

        public void Add(JSObject value)
        {
            items.Add(value);
        }

        internal JsValue[] ToJsArray(Engine target)
        {
            return items.Select(i => i.ToJs(target)).ToArray();
        }

        protected internal override JSObject GetMember(JSObject name, bool create, bool own)
        {
            string key = name.ToString();
            if (key == "length")
            {
                JSObject result = new JSObject((double)length);
                result.assign = v => length = (int)Tools.JSObjectToDouble(v);
                return result;
            }
            int index;
            if (int.TryParse(key, out index))
            {
                JSObject result = this[index];
                return result;
            }
            return base.GetMember(name, create, own);
        }
    }

    public static class Tools
    {
        /// <summary>The number of a value as a script reads it; Int where it is a whole int.</summary>
        public static JSObject JSObjectToNumber(JSObject value)
        {
            return new JSObject(JSObjectToDouble(value));
        }

        public static double JSObjectToDouble(JSObject value)
        {
            object v = value.Value;
            if (v is int)
                return (int)v;
            if (v is double)
                return (double)v;
            if (v is IConvertible && !(v is string))
                return Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture);
            return Jint.Runtime.TypeConverter.ToNumber(value.undefined ? JsValue.Undefined : v == null ? JsValue.Null : new JsString(value.ToString()));
        }
    }

    /// <summary>A scope of script variables, with a Jint engine that runs its code.</summary>
    public class Context
    {
        [ThreadStatic] static Stack<Context> running;
        static Context global;

        readonly Context parent;
        readonly Dictionary<string, JSObject> variables = new Dictionary<string, JSObject>();
        Engine jint;

        public Context()
            : this(GlobalContext)
        {
        }

        internal Context(Context parent)
        {
            this.parent = parent;
        }

        public static Context GlobalContext
        {
            get { return global ?? (global = new Context(null)); }
        }

        /// <summary>The context whose code runs now; null outside of scripts.</summary>
        public static Context CurrentContext
        {
            get { return running != null && running.Count > 0 ? running.Peek() : null; }
        }

        internal static Context Running
        {
            get { return CurrentContext ?? GlobalContext; }
        }

        internal Engine Engine
        {
            get
            {
                return jint ?? (jint = new Engine(o =>
                {
                    o.Interop.WrapObjectHandler = (e, target, type) =>
                        target is JSObject ? (ObjectInstance)((JSObject)target).ToJs(e) : ObjectWrapper.Create(e, target, type);
                    // A host object's members are read from its .NET type: not through its
                    // indexer by name, which reads them through the engine again.
                    o.Interop.TypeResolver = new TypeResolver { MemberFilter = m => !(m is System.Reflection.PropertyInfo && m.DeclaringType == typeof(JSObject) && ((System.Reflection.PropertyInfo)m).GetIndexParameters().Length > 0) };
                }));
            }
        }

        /// <summary>Makes the static members of a type a global object named after the type.</summary>
        public void AttachModule(Type moduleType)
        {
            DefineVariable(moduleType.Name).Assign(TypeProxing.TypeProxy.GetConstructor(moduleType));
        }

        public JSObject DefineVariable(string name)
        {
            JSObject slot;
            if (!variables.TryGetValue(name, out slot))
                variables[name] = slot = JSObject.Undefined();
            JSObject result = new JSObject();
            result.Assign(slot);
            result.assign = v =>
            {
                variables[name] = v;
                Engine.SetValue(name, v.ToJs(Engine));
            };
            return result;
        }

        public JSObject GetVariable(string name)
        {
            return Run(() =>
            {
                JSObject result = JSObject.FromJs(Engine, Engine.Global.Get(name));
                result.assign = v => Engine.SetValue(name, v.ToJs(Engine));
                return result;
            });
        }

        public JSObject Eval(string code)
        {
            return Run(() => JSObject.FromJs(Engine, Engine.Evaluate(code)));
        }

        /// <summary>
        /// Runs code of this context: the variables of the contexts above it that it does not
        /// define itself are made visible first.
        /// </summary>
        internal T Run<T>(Func<T> code)
        {
            for (Context c = parent; c != null; c = c.parent)
                foreach (KeyValuePair<string, JSObject> v in c.variables)
                    if (!variables.ContainsKey(v.Key))
                        Engine.SetValue(v.Key, v.Value.ToJs(Engine));
            if (running == null)
                running = new Stack<Context>();
            running.Push(this);
            try
            {
                return code();
            }
            finally
            {
                running.Pop();
            }
        }
    }

    /// <summary>A top-level declaration of a script and the code that gives its first value.</summary>
    public sealed class VariableDescriptor
    {
        internal VariableDescriptor(Expressions.CodeNode initializator)
        {
            Inititalizator = initializator;
        }

        public Expressions.CodeNode Inititalizator { get; private set; }
    }

    /// <summary>
    /// A host object handed to Jint: member reads and writes go to the GetMember of its source,
    /// and its methods are called on the source.
    /// </summary>
    internal sealed class HostObject : ObjectInstance, IObjectWrapper
    {
        internal readonly JSObject Source;

        internal HostObject(Engine engine, JSObject source)
            : base(engine)
        {
            Source = source;
        }

        public object Target
        {
            get { return Source; }
        }

        public override JsValue Get(JsValue property, JsValue receiver)
        {
            if (property.IsSymbol())
                return JsValue.Undefined;
            return Source.GetMember(new JSObject(property.ToString()), false, false).ToJs(Engine);
        }

        public override bool Set(JsValue property, JsValue value, JsValue receiver)
        {
            Source.GetMember(new JSObject(property.ToString()), true, false).Assign(JSObject.FromJs(Engine, value));
            return true;
        }
    }
}

/*
 * Presents a dotted namespace prefix as a reflection Type, so that the types and sub-namespaces
 * inside it can be looked up as members. GetMembers asks NiL.JS.NamespaceProvider for the types
 * starting with the prefix. A type that sits directly in the namespace is kept as itself; any
 * deeper type becomes a new wrapper for the next namespace level. The result is cached in the
 * members field. GetMember answers single-name lookups: it queries the provider until that cache
 * exists and searches the cache afterwards. Most other reflection members return null, false or a
 * fixed core-library value.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Globalization;

namespace Renlelia.JavaScript
{
    class NamespaceTypeWrapper : Type
    {
        /// <summary>
        /// Cache filled by the first GetMembers call. Once it is set, GetMember searches only this
        /// array and GetMembers returns it whatever binding flags are passed.
        /// </summary>
        MemberInfo[] members;
        /// <summary>
        /// The dotted namespace this wrapper stands for, e.g. "System.Collections"; Name, Namespace
        /// and each provider lookup derive from it.
        /// </summary>
        string @namespace;

        public NamespaceTypeWrapper(string name)
        {
            @namespace = name;
        }

        /// <summary>
        /// Reports the assembly that defines Int32; AssemblyQualifiedName and Module do the same.
        /// </summary>
        public override Assembly Assembly
        {
            get { return typeof(Int32).Assembly; }
        }

        public override string AssemblyQualifiedName
        {
            get { return typeof(Int32).AssemblyQualifiedName; }
        }

        public override Type BaseType
        {
            get { return typeof(Object); }
        }

        public override string FullName
        {
            // Returns the parent namespace through Namespace, not the wrapped name: for
            // "System.Collections" this is "System".
            get { return Namespace; }
        }

        public override Guid GUID
        {
            get { return default(Guid); }
        }

        protected override TypeAttributes GetAttributeFlagsImpl()
        {
            return TypeAttributes.Public;
        }

        protected override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
        {
            return null;
        }

        public override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr)
        {
            return null;
        }

        public override Type GetElementType()
        {
            return null;
        }

        public override EventInfo GetEvent(string name, BindingFlags bindingAttr)
        {
            return null;
        }

        public override EventInfo[] GetEvents(BindingFlags bindingAttr)
        {
            return null;
        }

        public override FieldInfo GetField(string name, BindingFlags bindingAttr)
        {
            return null;
        }

        public override FieldInfo[] GetFields(BindingFlags bindingAttr)
        {
            return null;
        }

        public override Type GetInterface(string name, bool ignoreCase)
        {
            return null;
        }

        public override Type[] GetInterfaces()
        {
            return null;
        }

        public override MemberInfo[] GetMembers(BindingFlags bindingAttr)
        {
            if (members != null)
                return members;
            // Keyed by the next name segment below the prefix. A later type that maps to a key
            // already present replaces it, so each sub-namespace appears once however many types
            // it holds.
            var s = new System.Collections.Generic.Dictionary<string, Type>();
            foreach (var t in NiL.JS.NamespaceProvider.GetTypesByPrefix(@namespace))
            {
                // Looks for a dot after the prefix and its separator. With prefix "System",
                // "System.String" has none, so it is stored under its Name.
                // "System.Collections.Generic.List`1" has one at index 18, which gives key
                // Substring(7, 11) = "Collections" and a wrapper for "System.Collections".
                var ind = t.FullName.IndexOf('.', @namespace.Length + 1);
                if (ind == -1)
                    s[t.Name] = t;
                else
                    s[t.FullName.Substring(@namespace.Length + 1, ind - @namespace.Length - 1)] = new NamespaceTypeWrapper(t.FullName.Substring(0, ind));
            }
            // Copies the dictionary values into the cached array, in the dictionary's enumeration
            // order.
            members = new MemberInfo[s.Count];
            var i = 0;
            foreach (var t in s)
                members[i++] = t.Value;
            return members;
        }

        public override MemberInfo[] GetMember(string name, BindingFlags bindingAttr)
        {
            int c;
            // After GetMembers has run, lookup is an exact, case-sensitive name match over the
            // cached array, scanned from the end.
            if (members != null)
            {
                c = members.Length;
                while (c-- > 0)
                    if (members[c].Name == name)
                        return new MemberInfo[] { members[c] };
                return null;
            }
            // Only a type whose full name is the member or lies below it counts; an unknown name
            // returns null.
            var prefix = @namespace + "." + name;
            var t = NiL.JS.NamespaceProvider.GetTypesByPrefix(prefix).FirstOrDefault(x => x.FullName == prefix || x.FullName.StartsWith(prefix + ".", StringComparison.Ordinal));
            if (t == null)
                return null;
            // Same split as in GetMembers. No further dot means the match is a type directly in
            // this namespace; otherwise a wrapper for the next level is returned, e.g.
            // "Collections" under "System" yields a wrapper for "System.Collections".
            var ind = t.FullName.IndexOf('.', @namespace.Length + 1);
            if (ind == -1)
                return new MemberInfo[] { t };
            return new MemberInfo[] { new NamespaceTypeWrapper(t.FullName.Substring(0, ind)) };
        }

        protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
        {
            return null;
        }

        public override MethodInfo[] GetMethods(BindingFlags bindingAttr)
        {
            return null;
        }

        public override Type GetNestedType(string name, BindingFlags bindingAttr)
        {
            return null;
        }

        public override Type[] GetNestedTypes(BindingFlags bindingAttr)
        {
            return null;
        }

        public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
        {
            return null;
        }

        protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
        {
            return null;
        }

        protected override bool HasElementTypeImpl()
        {
            return false;

        }

        public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
        {
            return null;
        }

        protected override bool IsArrayImpl()
        {
            return false;
        }

        protected override bool IsByRefImpl()
        {
            return true;
        }

        protected override bool IsCOMObjectImpl()
        {
            return false;
        }

        protected override bool IsPointerImpl()
        {
            return false;
        }

        protected override bool IsPrimitiveImpl()
        {
            return false;
        }

        public override Module Module
        {
            get { return typeof(Int32).Module; }
        }

        public override string Namespace
        {
            get 
            {
                // Everything before the last dot: "System.Collections" gives "System". A name with
                // no dot is returned unchanged.
                var i = @namespace.LastIndexOf('.');
                if (i == -1)
                    return @namespace;
                return @namespace.Substring(0, i);
            }
        }

        public override Type UnderlyingSystemType
        {
            get { return typeof(Object); }
        }

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            return new object[0]; 
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            return null;
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            return false;
        }

        public override string Name
        {
            // Last segment after the final dot. With no dot, LastIndexOf gives -1 and the whole
            // name is returned.
            get { return @namespace.Substring(@namespace.LastIndexOf('.') + 1); }
        }

        public override string ToString()
        {
            return "Namesapce " + @namespace;
        }
    }
}

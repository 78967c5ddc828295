// Stand-in for the NiL.JS script engine (not served): Script, NamespaceProvider, the function
// value and the parsed script tree that the core, 012 and 020 use. Scripts are parsed by Jint's
// parser (Acornima) and run on Jint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jint;
using Jint.Native;
using NiL.JS.Core;

namespace NiL.JS
{
    /// <summary>A parsed script with its own context under the global one.</summary>
    public sealed class Script
    {
        readonly string code;

        /// <summary>Parses the code (a syntax error throws) and declares its functions.</summary>
        public Script(string code)
        {
            this.code = code;
            Context = new Context(Context.GlobalContext);
            Acornima.Ast.Script program = new Acornima.Parser().ParseScript(code);
            List<Expressions.CodeNode> body = new List<Expressions.CodeNode>();
            List<VariableDescriptor> variables = new List<VariableDescriptor>();
            foreach (Acornima.Ast.Statement statement in program.Body)
            {
                Acornima.Ast.FunctionDeclaration function = statement as Acornima.Ast.FunctionDeclaration;
                if (function != null)
                {
                    Expressions.FunctionExpression expression = new Expressions.FunctionExpression(function.Id.Name, code.Substring(function.Start, function.End - function.Start));
                    body.Add(expression);
                    variables.Add(new VariableDescriptor(expression));
                    Context.Run(() => Context.Engine.Execute(expression.Source));
                    continue;
                }
                body.Add(new Expressions.CodeNode());
                Acornima.Ast.VariableDeclaration declaration = statement as Acornima.Ast.VariableDeclaration;
                if (declaration != null)
                    foreach (Acornima.Ast.VariableDeclarator declarator in declaration.Declarations)
                        variables.Add(new VariableDescriptor(declarator.Init == null ? null : new Expressions.CodeNode()));
            }
            Root = new Statements.CodeBlock(body.ToArray(), variables.ToArray());
        }

        public Context Context { get; private set; }

        public Statements.CodeBlock Root { get; private set; }

        public void Invoke()
        {
            Context.Run(() => Context.Engine.Execute(code));
        }
    }

    /// <summary>
    /// A namespace of the loaded assemblies as a script object: a member is a type of the
    /// namespace (its constructor and static members) or, when recursive, a nested namespace.
    /// </summary>
    public class NamespaceProvider : JSObject
    {
        readonly string name;
        readonly bool recursive;

        public NamespaceProvider(string @namespace, bool recursive)
        {
            name = @namespace;
            this.recursive = recursive;
        }

        protected internal override JSObject GetMember(JSObject memberName, bool create, bool own)
        {
            string full = name + "." + memberName;
            Type type = GetType(full);
            if (type != null)
                return Core.TypeProxing.TypeProxy.GetConstructor(type);
            if (recursive && GetTypesByPrefix(full + ".").Any())
                return new NamespaceProvider(full, true);
            return base.GetMember(memberName, create, own);
        }

        /// <summary>The types of the loaded assemblies whose full names start with the prefix.</summary>
        public static IEnumerable<Type> GetTypesByPrefix(string prefix)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                    if (type.FullName != null && type.FullName.StartsWith(prefix, StringComparison.Ordinal))
                        yield return type;
            }
        }

        /// <summary>The type of that full name in the first loaded assembly that has it.</summary>
        public static Type GetType(string typeName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        public override string ToString()
        {
            return name;
        }
    }
}

namespace NiL.JS.Statements
{
    /// <summary>The top level of a parsed script: its statements and declarations.</summary>
    public sealed class CodeBlock : Expressions.CodeNode
    {
        internal CodeBlock(Expressions.CodeNode[] body, VariableDescriptor[] variables)
        {
            Body = body;
            Variables = variables;
        }

        public Expressions.CodeNode[] Body { get; private set; }

        public VariableDescriptor[] Variables { get; private set; }
    }
}

namespace NiL.JS.Expressions
{
    /// <summary>A node of a parsed script.</summary>
    public class CodeNode
    {
    }

    /// <summary>A function declared by a script.</summary>
    public sealed class FunctionExpression : CodeNode
    {
        internal readonly string Source;

        internal FunctionExpression(string name, string source)
        {
            Name = name;
            Source = source;
        }

        public string Name { get; private set; }

        /// <summary>The function as a value of the context, seeing that context's variables.</summary>
        public BaseLibrary.Function MakeFunction(Context context)
        {
            return (BaseLibrary.Function)context.Eval("(" + Source + ")");
        }
    }
}

namespace NiL.JS.BaseLibrary
{
    /// <summary>A script function.</summary>
    public sealed class Function : JSObject
    {
        internal Function(Engine engine, JsValue function)
        {
            this.engine = engine;
            js = function;
        }

        public JSObject Invoke(Arguments args)
        {
            Context context = Context.CurrentContext ?? Context.GlobalContext;
            return context.Run(() => FromJs(engine, ((Jint.Native.Function.Function)js).Call(JsValue.Undefined, args == null ? new JsValue[0] : args.ToJsArray(engine))));
        }
    }
}

namespace NiL.JS.Core.TypeProxing
{
    /// <summary>A .NET object whose public members a script reads and writes.</summary>
    [Serializable]
    public abstract class CustomType : JSObject
    {
    }

    public static class TypeProxy
    {
        /// <summary>A .NET value as a script value.</summary>
        public static JSObject Proxy(object value)
        {
            return value as JSObject ?? new JSObject(value);
        }

        /// <summary>A type as a script value: its constructor with its static members.</summary>
        public static JSObject GetConstructor(Type type)
        {
            return new JSObject { typeRef = type };
        }
    }
}

namespace NiL.JS.Core.Modules
{
    /// <summary>Converts the values that a script hands to the member it marks.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public abstract class ConvertValueAttribute : Attribute
    {
        public abstract object To(object source);
    }
}

/*
 * Compiles C# script text into an in-memory class named Main and runs it on demand. The
 * constructor compiles immediately, so compile errors surface as an ArgumentException listing
 * them. Parameters are public static fields of Main, read and written by reflection. Invoke sets
 * the given parameters and then runs Main's parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp;
using System.Reflection;
using System.CodeDom.Compiler;


namespace Renlelia.Scripting
{
    public class Script
    {

        public string Code { get; private set; }
        public Language Language { get; private set; }

        public Script(string code, Language lang)
        {
            switch (lang)
            {
                case Language.CSharp: impl =new _CSImpl(code);break;
                // VBNet is recognised but not implemented; any other value is rejected as an
                // argument error.
                case Language.VBNet: throw new NotImplementedException();
                
                default: throw new ArgumentException("lang");
            }
            Code = code;
            this.Language = lang;

        }


        public object GetParameter(string name)
        {
            return impl.GetParameter(name);
        }
     
        public void SetParameter(string name, object value)
        {
          impl.SetParameter(name,value);

        }
        /// <summary>
        /// Parameters not listed here keep their values from earlier calls or from SetParameter,
        /// because they live in static fields of the one compiled type.
        /// </summary>
        public void Invoke(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            impl.Initialize();
            if (parameters != null)
                foreach (KeyValuePair<string, object> arg in parameters)
                    impl.SetParameter(arg.Key, arg.Value);
       
            


            impl.Run();


        }




        _Implementation impl;




        abstract class  _Implementation
        {
            public abstract void Initialize();

            public abstract void Run();
            public abstract object GetParameter(String name);
            public abstract void SetParameter(String name, object value);

     
        }

        class _CSImpl : _Implementation
        {
            ConstructorInfo entryPoint;
            public override void Initialize()
            {
            }

            public override void SetParameter(string name,  object value)
            {
                // The name must match a public static field of Main. Otherwise GetField returns
                // null and the next line throws a NullReferenceException.
                FieldInfo field = entryPoint.DeclaringType.GetField(name, BindingFlags.Static | BindingFlags.Public);
                field.SetValue(null, value);


            }
            public override object GetParameter(string name)
            {
                FieldInfo field = entryPoint.DeclaringType.GetField(name, BindingFlags.Static | BindingFlags.Public);
                return field.GetValue(null);


            }




            public override void Run()
            {
                // Creates a Main instance that is not kept; the script's work is whatever its
                // constructor does.
                entryPoint.Invoke(null);
            }
            public _CSImpl(String code)
            {
                CSharpCodeProvider provider = new CSharpCodeProvider();

                // Every loaded assembly with a file is referenced so that scripts can use types the
                // host already has; dynamic and in-memory ones have no file to give the compiler.
                Assembly [] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies ();

                List <string > referensedAssemblies = new List<string>(loadedAssemblies.Length );

                for (int i =0;i < loadedAssemblies.Length;i++)
                    if (!loadedAssemblies[i].IsDynamic && loadedAssemblies[i].Location.Length > 0)
                        referensedAssemblies.Add(loadedAssemblies[i].Location );

                // The script text becomes the body of class Main, so it must declare fields and a
                // constructor rather than bare statements. The added using directives save the
                // script from writing them.
                code = "\r\nusing System;\r\nusing System.Collections.Generic;\r\nusing System.Text;\r\nclass Main{" + code + "}";



                CompilerParameters compilerParams = new CompilerParameters(referensedAssemblies.ToArray());
                compilerParams.GenerateInMemory = true;

                CompilerResults results = provider.CompileAssemblyFromSource(compilerParams, new string[] { code });
                if (!results.Errors.HasErrors)
                {
                    Type obejctType = results.CompiledAssembly.GetType("Main");

                    // Finds a parameterless instance constructor, including a private one. If the
                    // script declares none, the compiler's default public constructor is found.
                    entryPoint = obejctType.GetConstructor(BindingFlags.Instance | BindingFlags.Public |BindingFlags.NonPublic , null, Type.EmptyTypes , null);
                }
                else
                {
                    string messages = "";

                    // Every compiler error goes into the exception message, one per line.
                    foreach(var e in results.Errors)
                        messages+= e.ToString() + Environment.NewLine ;


                    throw new ArgumentException(messages);
                }



            }

        }

    }
    
}

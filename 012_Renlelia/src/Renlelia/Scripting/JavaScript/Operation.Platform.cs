/*
 * Reflection helpers for scripts: find a type by full name among the assemblies loaded in the
 * current domain, then either construct an instance of it or return a JavaScript constructor proxy
 * for it. Also supplies the application name and a simple message box.
 */
using System;

using Pelvira;
using Pelvira.AplicationServices;
using NiL.JS.BaseLibrary;
using NiL.JS.Core;

namespace Renlelia.Scripting.JavaScript
{
    static class Platform
    {
        /// <summary>
        /// Read once, when the class is first initialized.
        /// </summary>
        public static string name = McContext.ApplicationName();

        public static object createInstance(string typeName, object[] prms)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(typeName);
                // The first assembly that holds the type wins. The constructor, public or not, is
                // matched on the runtime types of prms, and null is returned when no assembly has
                // the type.
                if (t != null)
                    return t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, Type.GetTypeArray(prms), null).Invoke(prms);
            }
            return null;
        }

        public static JSObject getType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name);
                if (t != null)
                    return NiL.JS.Core.TypeProxing.TypeProxy.GetConstructor(t);
            }
            return null;
        }

        public static void messageBox(object text)
        {
            // Any object is shown through its ToString text.
            System.Windows.Forms.MessageBox.Show(text.ToString());
        }

    }
}

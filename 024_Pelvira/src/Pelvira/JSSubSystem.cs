/*
 * Prepares the global script context at start-up. It attaches the McContext module and binds eight
 * global names, each to a NamespaceProvider for the .NET namespace of the same name. Scripts can
 * then reach those namespaces' types through these globals.
 */
using NiL.JS.Core;
using NiL.JS.Core.Modules;
using NiL.JS.Core.TypeProxing;
using NiL.JS;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Services;


namespace Pelvira {
    static class JSSubSystem {
        public static void Init() {
            // The module type is attached before any namespace global is defined.
            Context.GlobalContext.AttachModule(typeof(Pelvira.AplicationServices.McContext));
            // Each global's name matches its namespace string, so one more namespace takes one
            // more line of this form.
            Context.GlobalContext.DefineVariable("System").Assign(new NamespaceProvider("System", true));
            Context.GlobalContext.DefineVariable("Multicad").Assign(new NamespaceProvider("Multicad", true));
            Context.GlobalContext.DefineVariable("Renlelia").Assign(new NamespaceProvider("Renlelia", true));
            Context.GlobalContext.DefineVariable("Brilelio").Assign(new NamespaceProvider("Brilelio", true));
            Context.GlobalContext.DefineVariable("McKM").Assign(new NamespaceProvider("McKM", true));
            Context.GlobalContext.DefineVariable("McNMod").Assign(new NamespaceProvider("McNMod", true));
            Context.GlobalContext.DefineVariable("CalvoNia").Assign(new NamespaceProvider("CalvoNia", true));
            Context.GlobalContext.DefineVariable("ReinforcementsNet").Assign(new NamespaceProvider("ReinforcementsNet", true));
        }
    }
}

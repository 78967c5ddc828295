/*
 * Loads scripting functions and constants at extension start-up by evaluating a data file as
 * JavaScript and walking the keys of the object it returns. A key whose entry has a Function in
 * "func" is added to the expression default context under that key and under each of its
 * comma-separated aliases. Otherwise a non-null "value" becomes a global constant in
 * STGlobalContext. Every key's "description" text goes to FunctionsDescription. A failure for one
 * entry is written to the debug output and the loop moves on, while a failure reading or
 * evaluating the file ends the load with the whole exception logged.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;

using NiL.JS;
using NiL.JS.Core;
using NiL.JS.BaseLibrary;

using static Renlelia.Scripting.Contexts;
using Renlelia.Scripting.Expressions;
using Renlelia.Scripting.JavaScript;

namespace Renlelia.Entities
{
    public sealed class FunctionsLoader : IExtensionApplication
    {
        public void Initialize()
        {
            try
            {
                // The path comes from the application's raw data path; FileMode.Open makes a
                // missing file throw, which lands in the outer catch.
                var pathToFunctions = McContext.GetDataPath(McContext.DataPathType.MAX_RAW_APPLICATION_DATA_SUBPATH);

                JSObject descriptions = null;

                using (var file = new FileStream(pathToFunctions, FileMode.Open, FileAccess.Read))
                {
                    using (var reader = new StreamReader(file))
                    {
                        // The whole file is evaluated as one script, and the object it returns
                        // supplies the entries, keyed by function or constant name.
                        descriptions = STJSContext.Eval(reader.ReadToEnd());
                    }
                }

                // register functions in Context.DefaultContext and constants in STGlobalContext
                foreach (string s in descriptions)
                {
                    Function func = descriptions[s]["func"].Value as Function;
                    // An entry counts as a function only when its func member holds a Function;
                    // anything else falls to the value branch.
                    if (func != null)
                    {
                        try
                        {
                            Renlelia.Scripting.Expressions.Context.DefaultContext.Add(s, (SObject)func);
                        }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e.Message + " \"" + s + "\"");
                        }
                    }
                    // convert to script value
                    else
                    {
                        var value = descriptions[s]["value"].Value;
                        if (value != null)
                        {
                            // Each registration has its own try block, so one duplicate or
                            // rejected name does not stop the remaining entries.
                            try
                            {
                                STGlobalContext.Add(s, new SObject(value));
                            }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e.Message + " \"" + s + "\"");
                            }
                        }
                    }

                    // register aliases
                    JSObject aliases = descriptions[s]["aliases"];
                    if (aliases.IsDefinded)
                    {
                        // Aliases come as one comma-separated string and each piece is trimmed, so
                        // "sum, total" registers both sum and total.
                        foreach (string name in aliases.ToString().Split(',').Select(x => x.Trim()))
                        {
                            try
                            {
                                Renlelia.Scripting.Expressions.Context.DefaultContext.Add(name, (SObject)func);
                            }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e.Message + " \"" + s + "\" alias \"" + name + "\"");
                            }
                        }
                    }

                    // register description
                    try
                    {
                        // The description is stored for every key, whether it was registered as a
                        // function, as a constant or as neither.
                        FunctionsDescription.Add(s, descriptions[s]["description"].ToString());                            
                    }
                    catch (Exception e)
                    {
                        McContext.DebugOutputMessage(e.Message + " \"" + s + "\" description");
                    }
                }
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e.ToString());
            }
        }

        public void Terminate()
        {
        }
    }
}

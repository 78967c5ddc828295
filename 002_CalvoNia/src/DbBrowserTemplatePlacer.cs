/*
 * Defines a holder for template names, template UIDs and connect types, and a placer that
 * repeatedly passes an element's data type and ID to Main.AddEngineerObject until a call returns a
 * negative result, which it then returns.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Symbols;
using Pelvira.Runtime;

namespace CalvoNia
{
    public class DbTypeTemplates
    {
        // Templates
        public List<string> ListTemplateNames = new List<string>();
        public List<long> ListTemplateUIDs = new List<long>();

        public List<string> ListConnectTypes = new List<string>();
    }

    [McImplementation("E318FD91-96FA-4E03-8C86-58621E84C6CB", "CalvoNia DbObjectContainer", "CalvoNia DbObjectContainer")]
    public class DbBrowserTemplatePlacer : Pelvira.DataServices.McDataBaseObjectManagerBase
    {

        public override Pelvira.hresult Place(Pelvira.DataServices.Element element)
        {
            if (element == null)
            {
                return (Pelvira.hresult)(-2147467259); // E_FAIL
            }

            Pelvira.hresult hr = 0;

            long uid = element.ID;

            var flagPoreClear = false;

            // hr starts at 0, so at least one call is made; the loop ends only when a call returns
            // a negative value.
            while (0 <= (int)hr)
            {
                hr = Main.AddEngineerObject(element.DataType, ref uid, flagPoreClear);

                // The flag is false only on the first call and true on every later one; uid goes
                // by ref, so each call sees whatever the previous call left in it.
                if (!flagPoreClear)
                {
                    flagPoreClear = true;
                }
            }

            return hr;
        }
    }
}

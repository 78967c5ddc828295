/*
 * Implements the Script database object type. Creating and editing templates are passed unchanged
 * to the base manager, while placing an element runs the text of its document named Script and
 * reports the outcome as an hresult.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using Pelvira;
using Pelvira.DataServices;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using static Renlelia.Scripting.Contexts;
using NiL.JS;
using NiL.JS.Core;
using NiL.JS.BaseLibrary;

namespace Renlelia.Entities
{
    [McImplementation("20FCD474-4320-4cdb-92BE-18B4FE57B1D0", "Script", "Script")]
    public sealed class ScriptObject : McDataBaseObjectManagerBase
    {
        public override hresult CreateTemplate(Element element, IWin32Window parentForm)
        {
            return base.CreateTemplate(element, parentForm);
        }

        public override hresult EditTemplate(Element element, ICollection<Document> documents, ICollection<Document> changedList, IWin32Window parentForm)
        {
            return base.EditTemplate(element, documents, changedList, parentForm);
        }

        public override hresult Place(Element element)
        {
            try
            {
                // First throws if no "Script" document exists; that and any script error give
                // e_Fail with no message.
                new Script(element.GetDocuments().First(doc => doc.SysName == "Script").Text).Invoke();
                // The script's result is discarded; success means only that no exception was
                // thrown.
                return hresult.s_Ok;
            }
            catch
            {
                return hresult.e_Fail;
            }
        }
    }
}

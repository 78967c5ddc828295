/*
 * Registers the database object manager for slabs under the class ID given in its attribute. Its
 * only behavior is tagging a template element with the slab data type and reporting success.
 * TypeID returns that same class ID as a Guid.
 */
using System;
using System.Windows.Forms;
using Pelvira;
using Pelvira.DataServices;
using Multicad.DynamicProperties;
using Multicad.ExportManager;
using Pelvira.Runtime;

namespace Pelvira.Architecture
{
    [McImplementation(
          sClassId = "5732F242-0BA0-4a3b-9AB3-9195549655B4",
          sName = "McSlab Object Manager",
          sDescription = "McSlab Object Manager")]
    public class McSlabDataBaseObjectManager : McDataBaseObjectManagerBase
    {
        /// <summary>
        /// Holds the same GUID as the sClassId attribute value, so TypeID matches the registration.
        /// _sClassId repeats it as text.
        /// </summary>
        static Guid _classId = new Guid("5732F242-0BA0-4a3b-9AB3-9195549655B4");
        const string _sClassId = "5732F242-0BA0-4a3b-9AB3-9195549655B4";

        public static Guid TypeID
        {
            get
            {
                return _classId;
            }
        }

        #region Методы

        public override hresult CreateTemplate(Element element, IWin32Window parentForm)
        {
            element.DataType = DbDataTypes.ObjSlab;
            return hresult.S_OK;
        }

        #endregion
    }
}

/*
 * Registers the database object manager for roofs under the class ID given in its attribute. Its
 * only behavior is tagging a template element with the roof data type and reporting success.
 * TypeID returns that same class ID as a Guid.
 */
using System;
using Pelvira;
using Pelvira.DataServices;
using Multicad.DynamicProperties;
using Multicad.ExportManager;
using Pelvira.Runtime;
using System.Windows.Forms;

namespace Pelvira.Architecture
{
    [McImplementation(
          sClassId = "75B260AC-C319-4418-B30B-ACA38DEE6478",
          sName = "McRoof Data Base Object Manager",
          sDescription = "McRoof Data Base Object Manager")]
    public class McRoofDataBaseObjectManager : McDataBaseObjectManagerBase
    {
        /// <summary>
        /// Holds the same GUID as the sClassId attribute value, so TypeID and the registration
        /// agree. _sClassId repeats it as text.
        /// </summary>
        static Guid _classId = new Guid("75B260AC-C319-4418-B30B-ACA38DEE6478");
        const string _sClassId = "75B260AC-C319-4418-B30B-ACA38DEE6478";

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
            element.DataType = DbDataTypes.ObjRoof;
            return hresult.S_OK;
        }

        #endregion
    }
}

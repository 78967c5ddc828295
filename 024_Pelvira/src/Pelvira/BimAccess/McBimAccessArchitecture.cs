using Pelvira.Engine;

namespace Pelvira.BimAccess
{
    public partial class McBimAccess
    {
        /// <summary>
        /// Whether an IFC file is imported into the document (false if not) and, if it is, whether
        /// the import made the architecture's objects of it. The host's import reads the file's
        /// nodes only and makes no architecture objects, so an imported file is never one.
        /// </summary>
        public bool GetIfcArchitectureFlag(McObjectId idDoc, string ifcFilePath, out bool isArchitecture)
        {
            isArchitecture = false;
            return NativeBimAccess.Find(idDoc, ifcFilePath) != null;
        }
    }
}

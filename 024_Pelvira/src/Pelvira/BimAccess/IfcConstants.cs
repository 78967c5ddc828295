/*
 * Exposes the key string "FolderStructure" through a static get-only property.
 */
namespace Pelvira.BimAccess
{
    public class IfcConstants
    {
        private static string _folderStructure = "FolderStructure";
        public static string FolderStructure
        {
            get { return _folderStructure; }
        }
    }
}

/*
 * Moves data keyed by a Guid between the active document and an external file, passing the key in
 * its string form; both methods return false when no document is active.
 */
using System;
using Pelvira.Architecture;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    class McFilePersister : IFilePersister
    {
        public bool ReadDataToFile(string fullFileName, Guid key)
        {
            var doc = McDocument.ActiveDocument;

            return doc != null && doc.ReadDataToExternalFile(fullFileName, key.ToString());
        }

        public bool PersistDataFromFile(string fullFileName, Guid key)
        {
            var doc = McDocument.ActiveDocument;

            return doc != null && doc.WriteDataFromExternalFile(fullFileName, key.ToString());
        }
    }
}

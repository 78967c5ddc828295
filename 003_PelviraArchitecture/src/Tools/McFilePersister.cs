/*
 * Moves file contents between disk and the active platform document, using the key's string form
 * as the name of the stored data; both methods return false when no document is active.
 */
using System;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
	/// <summary>
	/// Сохраняет картинки и другие файлы внутри картинки MC
	/// </summary>
	class McFilePersister : IFilePersister
	{
		#region IFilePersister Members

		public bool ReadDataToFile(string fullFileName, Guid key)
		{
			var mcDoc = McDocument.ActiveDocument;
			if (mcDoc != null) return mcDoc.ReadDataToExternalFile(fullFileName, key.ToString());
			else return false;
		}

		public bool PersistDataFromFile(string fullFileName, Guid key)
		{
			var mcDoc = McDocument.ActiveDocument;
			if (mcDoc != null) return mcDoc.WriteDataFromExternalFile(fullFileName, key.ToString());
			else return false;
		}

		#endregion
	}
}

/*
 * Saves and restores a document's virtual folder structure as text. Export writes the
 * folder-structure tag, a newline and the indented JSON of the representative's catalog paths.
 * Import checks for that tag, parses the JSON back into a map of string keys to string lists, and
 * writes it to the document through the IFC panel. Both sides find the document's IfcDocRep in the
 * shared Initializer.DocReps map by document id. Exceptions are logged through
 * McContext.DebugOutputMessage, and the result falls back to false or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.BimControls;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

using Newtonsoft.Json;

namespace DalmeDex.IfcWpf
{

	public class IfcFolderStructureTool : INetBimDirectoryTool, IDisposable
	{

		/// <summary>
		/// The constant wrapped in double quotes and followed by a colon; export puts it in front
		/// of the JSON, and import requires the text to start with it.
		/// </summary>
		string m_folderStructureTag = string.Format("\"{0}\":", IfcConstants.FolderStructure);

		#region Обязтельные методы для сохраннения/загрузки структуры каталогов

		/// <summary>
		/// Загрузка структуры каталогов
		/// </summary>
		public bool ImportDirStructure(McDocument doc, string sJsonStructure)
		{
			bool bRes = false;

			if (McDynamicBimAccess.GetAccess() != null)
			{
				IfcWpfWindow ifcPanel = Initializer.IfcPanelInstance;
				try
				{
					if (ifcPanel != null && doc != null &&
						sJsonStructure != null && sJsonStructure.StartsWith(m_folderStructureTag))
					{
						McObjectId docId = doc.ID;
						Dictionary<McObjectId, IfcDocRep> docReps = Initializer.DocReps;
						if (docReps != null && docReps.ContainsKey(docId))
						{
							// The document must already have a representative, which is replaced
							// by a fresh IfcDocRep before parsing, so the import does not merge
							// with earlier paths.
							docReps.Remove(docId);
							IfcDocRep docRep = new IfcDocRep(docId);
							if (docRep != null)
							{
								docReps.Add(docRep.Id, docRep);

								try
								{
									// Cuts the tag and newline by dropping everything before the
									// first brace. With no brace, IndexOf gives -1, so Remove
									// throws; the inner catch logs it and false is returned.
									int index = sJsonStructure.IndexOf("{");
									sJsonStructure = sJsonStructure.Remove(0, index);
									Dictionary<string, List<string>> folders = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(sJsonStructure);
									if (folders != null && ifcPanel.WriteVirtualCatalogPathsToDocument(doc, folders))
									{
										try
										{
											// Folders are shown only if some key is non-empty. A
											// structure with only the empty key still imports
											// successfully.
											if (folders.Keys.ToList().Exists(x => x != string.Empty))
											{
												docRep.IsShowFolders = true;
											}
										}
										catch (Exception exc)
										{
											McContext.DebugOutputMessage(exc);
										}
										bRes = true;
									}
								}
								catch (Exception exc)
								{
									McContext.DebugOutputMessage(exc);
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					McContext.DebugOutputMessage(e);
				}
			}

			return bRes;
		}


		/// <summary>
		/// Выгрузка структуры каталогов
		/// </summary>
		public string ExportDirStructure(McDocument doc)
		{
			string sRes = string.Empty;

			IfcWpfWindow ifcPanel = Initializer.IfcPanelInstance;
			if (doc != null && ifcPanel != null)
			{
				Dictionary<McObjectId, IfcDocRep> docReps = Initializer.DocReps;

				if (docReps != null && docReps.ContainsKey(doc.ID))
				{
					IfcDocRep docRep = docReps[doc.ID];
					if (docRep != null && docRep.VirtualCatalogPathsGet() != null)
					{
						try
						{
							sRes = string.Format("{0}\n{1}", m_folderStructureTag,
								JsonConvert.SerializeObject(docRep.VirtualCatalogPathsGet(), Formatting.Indented));
							// A null conversion becomes an empty string, the same result as a
							// missing document, panel, representative or path set.
							sRes = Utils.ConvertString(sRes, Encoding.UTF8) ?? string.Empty;

						}
						catch (Exception e)
						{
							McContext.DebugOutputMessage(e);
						}
					}
				}
			}

			return sRes;
		}


		public void Dispose()
		{
		}

		#endregion

	}

}

/*
 * Builds an IFC model for a project through an export adapter. It starts from an empty model, or
 * from a temporary copy of the project's persisted xbim file if there is one, then has the adapter
 * fill it. The adapter's completion event passes error messages to ErrorMessageListener.
 */
using System;
using System.IO;
using Pelvira.AplicationServices;
using Xbim.IO;

namespace Pelvira.Architecture.Ifc {
	//---------------------------------------------------------------------------
	internal class IfcExporter {
		//---------------------------------------------------------------------------
		public IfcExporter(IIfcExportAdapter exportAdapter) {
			_exportAdapter = exportAdapter;
			_exportAdapter.ModelConstructionCompleted += OnModelExportCompleted;
			ErrorMessageListener = MuteNotifier.Get();
		}

		//---------------------------------------------------------------------------------
		public INotifier ErrorMessageListener { get; set; }

		//---------------------------------------------------------------------------------
		public LorreVan.Model ExportFrom(ProjectNode project) {
			if (_exportAdapter == null) {
				return null;
			}

			if (project == null) {
				return null;
			}

			var model = new Tools.EmptyIfcModelProvider().GetModel();

			var projectStore = project.IfcProjectStore;
			// A store whose key is Guid.Empty counts as not persisted, so the empty model is used.
			bool projectIsPersisted = projectStore != null && projectStore.FilePersisterKey != Guid.Empty;
			if (projectIsPersisted) {
				var storedModel = projectStore.LoadPersistedModel(ARRoot.App.FilePersister);
				if(storedModel != null) {
					// A null name here makes File.Copy throw, so the catch below sets the model to
					// null.
					string tmpXbimName = GetTempXbimFileName();
					storedModel.DisconnectFromDbFile();
					try {
						// The model opens a temporary copy rather than the stored file itself.
						File.Copy(storedModel.XbimFileName, tmpXbimName);
						model.OpenIfcFile(tmpXbimName);
					} catch(Exception ex) {
						McContext.DebugOutputMessage(ex);
						model = null;
					}
				}
			}		
			
			// The model is null only when copying or opening the stored file failed.
			if(model != null) {
				model.DeleteDbFileOnDispose = true;
				_exportAdapter.PopulateModel(model, project);
			}

			return model;
		}

		//---------------------------------------------------------------------------------
		private void OnModelExportCompleted(object sender, IfcOperationCompletedEventArgs e) {
			ErrorMessageListener.Notify(e.ErrorMessage);
		}

		//---------------------------------------------------------------------------------
		private string GetTempXbimFileName() {
			var tmpName = LorreVan.Model.GetTempXbimFileName();
			// A leftover file is deleted first, because File.Copy does not overwrite an existing
			// file.
			if(File.Exists(tmpName)) {
				try {
					File.Delete(tmpName);
				} catch(Exception) {
					return null;
				}
			}

			return tmpName;
		}

		//---------------------------------------------------------------------------
		private readonly IIfcExportAdapter _exportAdapter;
	}
}

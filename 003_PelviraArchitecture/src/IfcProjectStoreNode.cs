/*
 * Holds a project's link to its IFC model: the temporary database file path, the key under which a
 * file persister keeps the model, and the id of the root 3d entity in the current document. The
 * loaded Model and a converter built from it are kept in memory. LoadPersistedModel and SetModel
 * replace the model and drop the converter, which is rebuilt on the next CreateIfcEntityFromDb.
 * Erase removes the 3d model and the temporary file before erasing the node.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.DataNodes;
using LorreVan;
using System;
using System.IO;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
    internal class IfcProjectStoreNode : ProjectArchNodeBase, IArchNodeWithProperties, IArchNode
	{
		/// <summary>
		/// These are the keys of the project properties that back DbFileName, FilePersisterKey and
		/// RootIfcEntityId.
		/// </summary>
		private static readonly string DbFileName_PropertyName = "TempDbFileName";
		private static readonly string FilePersisterKey_PropertyName = "FilePersisterKey";
		private static readonly string RootIfcEntityId_PropertyName = "RootIfcEntityId";

		private Model _ifcModel;
		private IIfcToMcIfcEntityConverter _converter;

        public IfcProjectStoreNode(Persistance.IHierarchycalRepository nodeRepository)
			: base(nodeRepository)
		{}

        public IfcProjectStoreNode(ArchNodeBase node) : base(node) { }
		#region IfcProjectStore Properties
		public string DbFileName
		{
			get { return GetPrjProperty(DbFileName_PropertyName, (string)null); }
			set { SetPrjProperty(DbFileName_PropertyName, value); }
		}

		public Guid FilePersisterKey
		{
			get { return GetPrjProperty(FilePersisterKey_PropertyName, Guid.Empty); }
			set { SetPrjProperty(FilePersisterKey_PropertyName, value); }
		}

        public Guid RootIfcEntityId
		{
            get { return GetPrjProperty(RootIfcEntityId_PropertyName, Guid.Empty); }
			set { SetPrjProperty(RootIfcEntityId_PropertyName, value); }
        }

        public IMcIfcEntity ModelRoot
        {
            // The root is looked up by id in the current document on every read. Setting it to
            // null stores Guid.Empty.
            get { return ARRoot.App.CurrentDocument.GetMcIfcEntity(RootIfcEntityId); }
            set { RootIfcEntityId = value==null ? Guid.Empty: value.Id; }
        }
		#endregion

		#region ArchNode overrides

        /// <summary>
        /// Removes the 3d model and the temporary file for the current project.
        /// </summary>
        public override void Erase()
        {
            // Both clean-up steps read this node's stored root id and file name, so they run
            // before base.Erase.
            Delete3DModel(ARRoot.App.CurrentDocument);
            DeleteTempDbFile();

            base.Erase();
        }
		#endregion

        /// <summary>
        /// Built lazily on first use from the model held at that moment, and reused until the model is replaced.
        /// </summary>
        private IIfcToMcIfcEntityConverter IfcConverter
        {
            get
            {
                if (_converter == null)
                {
                    var app = ARRoot.App as IfcViewerApp;
                    _converter = IfcViewer.CreateConverterFor(_ifcModel, app.McIfcEntityFactory);
                }

                return _converter;
            }
        }

        /// <summary>
        /// Deletes the current 3d ifc model from the specified <paramref name="document"/>.
        /// Sets the <see cref="ModelRoot"/> property to <c>null</c>.
        /// </summary>
        public void Delete3DModel(IContainer document)
        {
            var ent = document.GetMcIfcEntity(RootIfcEntityId);
            if (ent != null)
            {
                // Deletion goes through IfcCommands: the entity to delete is set first, then
                // DeleteIfcEntity is called. ModelRoot is cleared only when an entity was found.
                Pelvira.Architecture.Ifc.IfcCommands.IfcEntityToDelete = ent;
                Pelvira.Architecture.Ifc.IfcCommands.DeleteIfcEntity();
                ModelRoot = null;
            }
        }

        public void DeleteTempDbFile()
        {
            var oldFile = DbFileName;
            // If the file does not exist, nothing changes, including DbFileName. A failed delete
            // is ignored, and the name is cleared anyway.
            if (File.Exists(oldFile))
            {
                try
                {
                    File.Delete(oldFile);
                }
                catch (Exception)
                {
                }
                DbFileName = null;
            }
        }

		public IMcIfcEntity CreateIfcEntityFromDb(int ifcEntityLabel)
		{
            if (_ifcModel != null)
            {
                // The entity is looked up by its IFC label. A result that is not a BaseObject
                // yields null, and so does any call made before a model is set.
                var root = _ifcModel.Objects(ifcEntityLabel, true);
                var baseObject = root as BaseObject;
                if (baseObject == null)
                {
                    return null;
                }
                else
                {
                    var result = IfcConverter.Convert(baseObject);
                    return result;
                }
            }
            return null;
		}

	    public Model LoadPersistedModel(IFilePersister filePersister)
	    {
	        var db = DbFileName;
	        Model ifcModel;
	        // An existing temporary database file is used first. Otherwise the model is restored
	        // from the persister under FilePersisterKey, and the new database file name is
	        // recorded.
	        if (File.Exists(db))
	        {
	            ifcModel = new Ifc.Tools.SpecifiedFileIfcModelProvider(db).GetModel();
	        }
	        else
	        {
	            ifcModel = new Ifc.Tools.FromFilePersisterIfcModelProvider(filePersister, FilePersisterKey).GetModel();
	            if (ifcModel != null)
	            {
	                DbFileName = ifcModel.XbimFileName;
	            }
	        }

	        _ifcModel = ifcModel;
	        // The converter was built for the previous model, so it is dropped here and rebuilt on
	        // next use.
	        _converter = null;
	        return ifcModel;
	    }

	    public void SetModel(Model model)
        {
            _ifcModel = model;
            _converter = null;
            // A null model clears only the in-memory state and keeps the stored file name and key.
            // A non-null model gets a new persister key.
            if (model == null)
            {
                return;
            }
            DbFileName = model.XbimFileName;
            FilePersisterKey = System.Guid.NewGuid();
        }

        public void PersistModel(IFilePersister filePersister)
        {
            if (filePersister != null && _ifcModel != null)
            {
                // The database file is kept when the model is disposed, and the model is
                // disconnected from it before the persister stores data from that file.
                _ifcModel.DeleteDbFileOnDispose = false;
                _ifcModel.DisconnectFromDbFile();
                filePersister.PersistDataFromFile(_ifcModel.XbimFileName, FilePersisterKey);
            }
        }
	}
}

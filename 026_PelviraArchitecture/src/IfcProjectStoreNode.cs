/*
 * Holds a project's IFC model and links it to the node's stored values. These are the path of the
 * model's temporary database file, the key under which the model data is persisted, and the id of
 * the root IFC entity in the current document. LoadPersistedModel and SetModel install a model and
 * clear the cached converter. CreateIfcEntityFromDb then turns single elements into viewer
 * entities through that converter. PersistModel disconnects the model from its file and hands the
 * file to a file persister. Erase removes the 3D root entity and the temporary file before the
 * node itself.
 */
using System;
using System.ComponentModel;
using System.IO;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Tools;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Text;
using LorreVan;

using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Хранилище для IFC. Содержит данные из изначально открытого файла и корневой McIfcEntity
    /// </summary>
    internal class IfcProjectStoreNode : ProjectArchNodeBase
    {
		#region Fields
		/// <summary>
		/// These are the node property keys for the three persisted values below.
		/// </summary>
		private readonly static string DbFileName_PropertyName = "TempDbFileName";
        private readonly static string FilePersisterKey_PropertyName = "FilePersisterKey";
        private readonly static string RootIfcEntityId_PropertyName = "RootIfcEntityId";
        /// <summary>
        /// This is the model in memory. It is set only by LoadPersistedModel and SetModel, and it
        /// is not stored on the node.
        /// </summary>
        private Model _ifcModel;
        /// <summary>
        /// Created on first use of IfcConverter and kept until the model is replaced.
        /// </summary>
        private IConverter<BaseObject, Pelvira.Ifc.IfcViewer.IMcIfcEntity> _converter;
        #endregion

        public IfcProjectStoreNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public IfcProjectStoreNode(ArchNodeBase node) : base(node)
        {
        }
		#region Properties

		public string DbFileName
        {
            // This is null until a model sets it. It is also cleared back to null by
            // DeleteTempDbFile.
            get { return GetProperty<string>(DbFileName_PropertyName, null); }
            set { SetProperty(DbFileName_PropertyName, value); }
        }

        public Guid FilePersisterKey
        {
            // Guid.Empty means no key has been assigned yet. SetModel assigns a new key each time
            // a model is set.
            get { return GetProperty(FilePersisterKey_PropertyName, Guid.Empty); }
            set { SetProperty(FilePersisterKey_PropertyName, value); }
        }

        public Guid RootIfcEntityId
        {
            get { return GetProperty(RootIfcEntityId_PropertyName, Guid.Empty); }
            set { SetProperty(RootIfcEntityId_PropertyName, value); }
        }
		/// <summary>
		/// Загруженная IFC модель
		/// </summary>
		/// 
		public IMcIfcEntity ModelRoot
        {
            // The root is looked up by RootIfcEntityId in the current document, not held by this
            // node.
            get { return ARRoot.App.CurrentDocument.GetMcEntity<McIfcEntity>(RootIfcEntityId); }
            set
            {
                if (value == null)
                {
                    // Clearing the root stores Guid.Empty, which the getter's lookup then uses.
                    RootIfcEntityId = Guid.Empty;
                }
                else
                {
                    RootIfcEntityId = value.Id;
                }
            }
        }

		#endregion
		#region ProjectArchNodeBase

		/// <inheritdoc />
		public override void Erase()
        {
            // The 3D root is removed first and then the temporary file, before the base erase
            // removes the node.
            Delete3DModel(ARRoot.App.CurrentDocument);
            DeleteTempDbFile();
            base.Erase();
        }

		#endregion

		#region Create entities
		private IConverter<BaseObject, Pelvira.Ifc.IfcViewer.IMcIfcEntity> IfcConverter
        {
            get
            {
                // Built for the model held at first use, and again once the model is replaced.
                // Stays null while the IFC viewer app is unavailable, and is retried on the
                // next read.
                if (_converter == null)
                {
                    var ifcViewerApp = IfcViewerInitializer.IfcViewerApp;
                    if (ifcViewerApp != null)
                    {
                        // The converter is made for the model held at this moment. Every call that
                        // changes _ifcModel also clears _converter, so it is rebuilt for the new
                        // model.
                        _converter = Pelvira.Architecture.Ifc.IfcViewer.CreateConverterFor(_ifcModel, ifcViewerApp.McIfcEntityFactory, null);
                    }
                }
                return _converter;
            }
        }

		#endregion
		#region Empty model

		/// <summary>
		/// Nothing happens when no root entity is found by RootIfcEntityId.
		/// </summary>
		public void Delete3DModel(IContainer document)
        {
            var viewerEntity = document.GetMcEntity<McIfcEntity>(RootIfcEntityId);
            if (viewerEntity != null)
            {
                var app = IfcViewerInitializer.IfcViewerApp;
                if (app != null)
                {
                    // Without the viewer app the entity is not deleted, but ModelRoot is still
                    // cleared below.
                    app.DeleteIfcEntity(viewerEntity);
                }
                ModelRoot = null;
            }
        }

        public void DeleteTempDbFile()
        {
            var tempDbFileName = DbFileName;
            // When DbFileName is null, File.Exists returns false and nothing is done.
            if (File.Exists(tempDbFileName))
            {
                try
                {
                    File.Delete(tempDbFileName);
                }
                catch (Exception)
                {
                    //наверное настроенный диск не удалился, или его вообще нету
                }
                // DbFileName is cleared even if the delete threw and was ignored.
                DbFileName = null;
            }
        }
		#endregion

		public IMcIfcEntity CreateIfcEntityFromDb(int ifcEntityLabel)
        {
            // Returns null when no model is loaded, when the label does not resolve to a
            // BaseObject or when there is no converter.
            if (_ifcModel != null)
            {
                var obj = _ifcModel.Objects(ifcEntityLabel, true);
                var baseObject = obj as BaseObject;
                if (baseObject == null)
                {
                    return null;
                }

                // Without the IFC viewer (IfcConverter) no entity is made.
                var converter = IfcConverter;
                return converter != null ? converter.Convert(baseObject) : null;
            }

            return null;
        }

        #region Load model

        /// <summary>
        /// An existing file at DbFileName is opened directly. Otherwise the model is read from the
        /// persister under FilePersisterKey, and its new file name is recorded. The result can be
        /// null.
        /// </summary>
        public Model LoadPersistedModel(IFilePersister filePersister)
        {
            Model model;
            if (File.Exists(DbFileName))
            {
                model = new SpecifiedFileIfcModelProvider(DbFileName)
                {
                    ApplyModelScaling = false // замасштабирован должен быть при его конвертации, 
                    // делать это до заполнения и преобразовывать координаты отдельно не нужно
                }.GetModel();
            }
            else
            {
                model = new FromFilePersisterIfcModelProvider(filePersister, FilePersisterKey).GetModel();

                if (model != null)
                {
                    DbFileName = model.XbimFileName;
                }
            }

            // The model replaces any earlier one even when it is null, and the converter is
            // dropped so it is rebuilt for this model.
            _ifcModel = model;
            _converter = null;
            return model;
        }

        public void SetModel(Model model)
        {
            // The model and converter are replaced before the null check, so SetModel(null)
            // unloads the current model.
            _ifcModel = model;
            _converter = null;
            if (model == null)
            {
                return;
            }

            try
            {
                var fileName = DbFileName;
                fileName.IsNullOrWhiteSpace();
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }

            // A new FilePersisterKey is drawn each time a model is set, so a later PersistModel
            // stores under a new key.
            DbFileName = model.XbimFileName;
            FilePersisterKey = Guid.NewGuid();
        }

        public void PersistModel(IFilePersister filePersister)
        {
            if ((filePersister != null) && (_ifcModel != null))
            {
                // The model is told not to delete its database file on dispose and is disconnected
                // from it. Only then is the file's data passed to the persister under
                // FilePersisterKey.
                _ifcModel.DeleteDbFileOnDispose = false;
                _ifcModel.DisconnectFromDbFile();
                filePersister.PersistDataFromFile(_ifcModel.XbimFileName, FilePersisterKey);
            }
        }

        #endregion
    }
}

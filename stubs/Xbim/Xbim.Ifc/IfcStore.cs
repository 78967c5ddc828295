// Stand-in for Xbim.Ifc and Xbim.IO (not served): IfcStore, a model of the IFC4 or IFC2x3 schema
// held in memory (the .xbim database of the real library is its STEP text here), created with its
// editor's owner history, opened from and saved as IFC STEP text.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Metadata;
using Xbim.Common.Step21;
using Xbim.IO;
using Xbim.IO.Esent;
using Xbim.IO.Memory;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc
{
	public delegate void ReportProgressDelegate(int percentProgress, object userState);

	public class IfcStore : IModel, MemoryModel.IModelWrapper
	{
		readonly EsentModel _model;
		readonly XbimEditorCredentials _editor;
		IIfcOwnerHistory _ownerHistory;

		IfcStore(EsentModel model, XbimEditorCredentials editor)
		{
			_model = model;
			_editor = editor;
			_model.EntityNew += OnNew;
		}

		MemoryModel MemoryModel.IModelWrapper.Inner => _model;

		public IModel ReferencingModel => _model;
		public IEntityCollection Instances => _model.Instances;
		public ExpressMetaData Metadata => _model.Metadata;
		public IModelFactors ModelFactors => _model.ModelFactors;
		public XbimSchemaVersion SchemaVersion => _model.SchemaVersion;
		public IStepFileHeader Header => _model.Header;
		public ITransaction CurrentTransaction => _model.CurrentTransaction;
		public ITransaction BeginTransaction(string name) => _model.BeginTransaction(name);
		public void Delete(IPersistEntity entity) => _model.Delete(entity);
		public object Logger { get; set; }
		/// <summary>The geometry engine's store of shapes: none here.</summary>
		public Xbim.Common.Geometry.IGeometryStore GeometryStore => null;

		public IIfcPersonAndOrganization DefaultOwningUser { get; private set; }
		public IIfcApplication DefaultOwningApplication { get; private set; }

		static ExpressMetaData SchemaOf(XbimSchemaVersion version)
			=> ExpressMetaData.GetMetadata((version == XbimSchemaVersion.Ifc2X3 ? typeof(Xbim.Ifc2x3.Kernel.IfcRoot) : typeof(Xbim.Ifc4.Kernel.IfcRoot)).Module);

		static string SchemaName(XbimSchemaVersion version) => version == XbimSchemaVersion.Ifc2X3 ? "IFC2X3" : version == XbimSchemaVersion.Ifc4x1 ? "IFC4X1" : "IFC4";

		public static IfcStore Create(string fileName, XbimEditorCredentials editor, XbimSchemaVersion version)
		{
			if (version != XbimSchemaVersion.Ifc2X3 && version != XbimSchemaVersion.Ifc4 && version != XbimSchemaVersion.Ifc4x1)
				throw new XbimException("Schema " + version + " is not supported");
			return new IfcStore(new EsentModel(SchemaOf(version), version, SchemaName(version), fileName), editor);
		}

		/// <summary>Opens an IFC STEP file (.ifc, or an .xbim saved by this library).</summary>
		public static IfcStore Open(string path, XbimEditorCredentials editor = null, double? ifcDatabaseSizeThreshHold = null,
			ReportProgressDelegate progDelegate = null, XbimDBAccess accessMode = XbimDBAccess.Read, int codePageOverride = -1)
		{
			// The size threshold, access mode and code page override are ignored here, while
			// xBIM's IfcStore.Open uses the threshold to choose between an in-memory model and an
			// Esent database.
			var ext = Path.GetExtension(path).ToLowerInvariant();
			// xBIM opens .ifczip and .ifcxml files as well, but this stub throws for both.
			if (ext == ".ifczip" || ext == ".ifcxml") throw new XbimException("Format " + ext + " is not supported");
			string schema;
			using (var r = new StreamReader(path, Encoding.UTF8)) schema = SchemaOf(r);
			var version = schema.StartsWith("IFC2X") ? XbimSchemaVersion.Ifc2X3 : schema.StartsWith("IFC4X1") ? XbimSchemaVersion.Ifc4x1 : XbimSchemaVersion.Ifc4;
			var db = ext == ".xbim" ? path : Path.ChangeExtension(Path.GetTempFileName(), ".xbim");
			var model = new EsentModel(SchemaOf(version), version, SchemaName(version), db);
			using (var r = new StreamReader(path, Encoding.UTF8)) model.LoadStep(r, s => s.StartsWith("IFC2X") || s.StartsWith("IFC4"));
			// Progress is reported only once, at 100, after the whole file is loaded, while xBIM
			// reports it as the file is read.
			progDelegate?.Invoke(100, null);
			var store = new IfcStore(model, editor);
			MemoryModel.CalculateModelFactors(store);
			return store;
		}

		static string SchemaOf(TextReader reader)
		{
			var head = new char[4096];
			var text = new string(head, 0, reader.ReadBlock(head, 0, head.Length));
			if (!text.TrimStart().StartsWith("ISO-10303-21", StringComparison.OrdinalIgnoreCase)) throw new XbimException("The file is not IFC STEP text");
			var i = text.IndexOf("FILE_SCHEMA", StringComparison.OrdinalIgnoreCase);
			if (i < 0) throw new XbimException("The file names no schema");
			var q = text.IndexOf('\'', i);
			return text.Substring(q + 1, text.IndexOf('\'', q + 1) - q - 1).ToUpperInvariant();
		}

		/// <summary>Writes the model: IFC STEP text for .ifc and .xbim.</summary>
		public void SaveAs(string fileName, StorageType? storageType = null)
		{
			var type = storageType ?? (Path.GetExtension(fileName).ToLowerInvariant() == ".xbim" ? StorageType.Xbim : StorageType.Ifc);
			// xBIM can also save IfcXml and IfcZip, which throw here, and it writes .xbim as an
			// Esent database rather than as STEP text.
			if (type != StorageType.Ifc && type != StorageType.Xbim) throw new XbimException("Format " + type + " is not supported");
			Header.FileName.Name = fileName;
			Header.FileName.TimeStamp = DateTime.Now.ToString("s");
			using (var f = File.Create(fileName)) _model.SaveAsStep(f);
		}

		/// <summary>A new IfcRoot gets a new GlobalId and the owner history of the store's editor.</summary>
		void OnNew(IPersistEntity entity)
		{
			if (!(entity is IIfcRoot root)) return;
			root.GlobalId = Guid.NewGuid();
			if (_editor == null) return;
			if (_ownerHistory == null || !Instances.Contains(_ownerHistory))
			{
				_model.EntityNew -= OnNew;
				var create = new Create(this);
				var person = create.Person(p => { p.FamilyName = _editor.EditorsFamilyName; p.GivenName = _editor.EditorsGivenName; });
				var organization = create.Organization(o => o.Name = _editor.EditorsOrganisationName);
				DefaultOwningUser = create.PersonAndOrganization(po => { po.ThePerson = person; po.TheOrganization = organization; });
				var developer = create.Organization(o => o.Name = _editor.ApplicationDevelopersName ?? _editor.EditorsOrganisationName ?? "");
				DefaultOwningApplication = create.Application(a =>
				{
					a.ApplicationDeveloper = developer;
					a.ApplicationFullName = _editor.ApplicationFullName ?? "";
					a.ApplicationIdentifier = _editor.ApplicationIdentifier ?? "";
					a.Version = _editor.ApplicationVersion ?? "";
				});
				_ownerHistory = create.OwnerHistory(h =>
				{
					h.OwningUser = DefaultOwningUser;
					h.OwningApplication = DefaultOwningApplication;
					h.ChangeAction = IfcChangeActionEnum.ADDED;
					h.CreationDate = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				});
				_model.EntityNew += OnNew;
			}
			root.OwnerHistory = _ownerHistory;
		}

		public void Dispose() => _model.Dispose();
	}
}

namespace Xbim.IO
{
	public enum StorageType { Invalid, Ifc, IfcXml, IfcZip, Xbim }

	public enum XbimDBAccess { Read, ReadWrite }

	public static class TypeExtensions
	{
		/// <summary>The item type of a generic list type.</summary>
		public static Type GetItemTypeFromGenericType(Type genericType)
			=> genericType.IsGenericType ? genericType.GetGenericArguments()[0] : genericType.GetElementType();
	}
}

namespace Xbim.IO.Esent
{
	/// <summary>The model that the real library kept in an ESENT database; here in memory, its database file is its STEP text.</summary>
	public class EsentModel : MemoryModel
	{
		public EsentModel(ExpressMetaData metadata, XbimSchemaVersion version, string schemaName, string databaseName)
			: base(metadata, version, schemaName)
		{
			DatabaseName = databaseName;
		}

		public string DatabaseName { get; private set; }
		public int CodePageOverride { get; set; } = -1;

		public void SaveAs(string fileName)
		{
			using (var f = File.Create(fileName)) SaveAsStep(f);
			DatabaseName = fileName;
		}
	}
}

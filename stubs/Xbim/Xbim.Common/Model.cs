// Stand-in for Xbim.Common (not served): the model and its instances, transactions, handles,
// model factors, the STEP header and the schema versions.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Metadata;
using Xbim.Common.Step21;

namespace Xbim.Common
{
	public interface IModel : IDisposable
	{
		IEntityCollection Instances { get; }
		ExpressMetaData Metadata { get; }
		IModelFactors ModelFactors { get; }
		IStepFileHeader Header { get; }
		void Delete(IPersistEntity entity);
	}

	public interface IReadOnlyEntityCollection : IEnumerable<IPersistEntity>
	{
		long Count { get; }
		IPersistEntity this[int label] { get; }
		T FirstOrDefault<T>() where T : IPersistEntity;
		IEnumerable<T> OfType<T>() where T : IPersistEntity;
		IEnumerable<T> Where<T>(Func<T, bool> predicate) where T : IPersistEntity;
		bool Contains(IPersistEntity entity);
	}

	public interface IEntityCollection : IReadOnlyEntityCollection
	{
		T New<T>(Action<T> init) where T : IInstantiableEntity;
		T New<T>() where T : IInstantiableEntity;
		IPersistEntity New(Type type);
	}

	public interface ITransaction : IDisposable
	{
		string Name { get; }
		void Commit();
	}

	public interface IModelFactors
	{
		double Precision { get; }
		double AngleToRadiansConversionFactor { get; }
	}

	public class XbimModelFactors : IModelFactors
	{
		public XbimModelFactors(double angleToRadians, double precision)
		{
			AngleToRadiansConversionFactor = angleToRadians;
			Precision = precision;
		}
		public double Precision { get; }
		public double AngleToRadiansConversionFactor { get; }
	}

	/// <summary>An entity of a model by its label and type.</summary>
	public struct XbimInstanceHandle : IEquatable<XbimInstanceHandle>
	{
		public XbimInstanceHandle(IPersistEntity entity)
		{
			Model = entity.Model; EntityLabel = entity.EntityLabel; EntityType = entity.GetType();
		}
		public IModel Model { get; }
		public int EntityLabel { get; }
		public Type EntityType { get; }
		public bool Equals(XbimInstanceHandle other) => Model == other.Model && EntityLabel == other.EntityLabel;
		public override bool Equals(object obj) => obj is XbimInstanceHandle h && Equals(h);
		public override int GetHashCode() => EntityLabel;
	}

	/// <summary>Which entity of one model stands for an entity of another.</summary>
	public class XbimInstanceHandleMap : Dictionary<XbimInstanceHandle, XbimInstanceHandle>
	{
		/// <summary>
		/// Both models are ignored in this stub, and the map keeps no record of them; Xbim's map
		/// keeps them as its FromModel and ToModel.
		/// </summary>
		public XbimInstanceHandleMap(IModel fromModel, IModel toModel) { }
	}

	public static class PersistEntityExtensions
	{
		public static XbimInstanceHandle GetHandle(this IPersistEntity entity) => new XbimInstanceHandle(entity);
		public static void Delete(this IPersistEntity entity) => entity.Model?.Delete(entity);
	}

	/// <summary>The transaction of a model: it keeps how to undo each change made in it.</summary>
	public class XbimReadWriteTransaction : ITransaction
	{
		readonly List<Action> _undo = new List<Action>();
		readonly List<IPersistEntity> _modified = new List<IPersistEntity>();
		readonly Action<XbimReadWriteTransaction> _end;

		public XbimReadWriteTransaction(string name, Action<XbimReadWriteTransaction> end) { Name = name; _end = end; }

		public string Name { get; }
		public bool Finished { get; private set; }

		public void Log(IPersistEntity changed, Action undo)
		{
			if (Finished) return;
			_undo.Add(undo);
			if (changed != null && !_modified.Contains(changed)) _modified.Add(changed);
		}

		/// <summary>The entities made or changed in this transaction.</summary>
		public IEnumerable<IPersistEntity> Modified() => _modified.ToList();

		public void Commit() { Finished = true; _end(this); }

		public void RollBack()
		{
			if (Finished) return;
			Finished = true;
			for (var i = _undo.Count - 1; i >= 0; i--) _undo[i]();
			_end(this);
		}

		public void Dispose() => RollBack();
	}

	/// <summary>Who edits a model: written into the owner history of new entities.</summary>
	public class XbimEditorCredentials
	{
		public string EditorsFamilyName { get; set; }
		public string EditorsGivenName { get; set; }
		public string EditorsOrganisationName { get; set; }
		public string ApplicationDevelopersName { get; set; }
		public string ApplicationFullName { get; set; }
		public string ApplicationIdentifier { get; set; }
		public string ApplicationVersion { get; set; }
	}
}

namespace Xbim.Common.Step21
{
	public enum XbimSchemaVersion { Ifc4, Ifc4x1, Ifc2X3, Unsupported }

	public interface IStepFileHeader
	{
		IStepFileDescription FileDescription { get; }
		IStepFileName FileName { get; }
		IStepFileSchema FileSchema { get; }
	}
	public interface IStepFileDescription { IList<string> Description { get; } string ImplementationLevel { get; set; } }
	public interface IStepFileName
	{
		string Name { get; set; }
		string TimeStamp { get; set; }
		IList<string> AuthorName { get; }
		IList<string> Organization { get; }
		string PreprocessorVersion { get; set; }
		string OriginatingSystem { get; set; }
		string AuthorizationName { get; set; }
	}
	public interface IStepFileSchema { IList<string> Schemas { get; } }

	public class StepFileHeader : IStepFileHeader, IStepFileDescription, IStepFileName, IStepFileSchema
	{
		public StepFileHeader(string schema) { Schemas.Add(schema); }
		public IStepFileDescription FileDescription => this;
		public IStepFileName FileName => this;
		public IStepFileSchema FileSchema => this;
		public IList<string> Description { get; } = new List<string> { "ViewDefinition [CoordinationView]" };
		public string ImplementationLevel { get; set; } = "2;1";
		public string Name { get; set; } = "";
		public string TimeStamp { get; set; } = "";
		public IList<string> AuthorName { get; } = new List<string>();
		public IList<string> Organization { get; } = new List<string>();
		public string PreprocessorVersion { get; set; } = "";
		public string OriginatingSystem { get; set; } = "";
		public string AuthorizationName { get; set; } = "";
		public IList<string> Schemas { get; } = new List<string>();
	}
}

// Stand-in for Xbim.IO.Memory (not served): a model that holds its entities in memory, creates them
// in transactions, finds them by type and label, deletes them with the references to them, and is
// read from and written to IFC STEP text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Metadata;
using Xbim.Common.Step21;

namespace Xbim.IO.Memory
{
	public class MemoryModel : IModel, IUndoLog
	{
		readonly EntityCollection _instances;
		XbimReadWriteTransaction _transaction;

		public MemoryModel(ExpressMetaData metadata, XbimSchemaVersion version, string schemaName)
		{
			Metadata = metadata;
			SchemaVersion = version;
			Header = new StepFileHeader(schemaName);
			_instances = new EntityCollection(this);
			ModelFactors = new XbimModelFactors(1, 1e-5);
		}

		/// <summary>Raised for each entity that New makes.</summary>
		public event Action<IPersistEntity> EntityNew;

		public IEntityCollection Instances => _instances;
		public ExpressMetaData Metadata { get; }
		public IModelFactors ModelFactors { get; set; }
		public XbimSchemaVersion SchemaVersion { get; }
		public IStepFileHeader Header { get; internal set; }
		public ITransaction CurrentTransaction => _transaction;

		public ITransaction BeginTransaction(string name)
		{
			if (_transaction != null) throw new XbimException("Transaction is already open: " + _transaction.Name);
			return _transaction = new XbimReadWriteTransaction(name, t => { if (_transaction == t) _transaction = null; });
		}

		void IUndoLog.Undo(IPersistEntity changed, Action undo) => _transaction?.Log(changed, undo);

		/// <summary>Removes the entity and every reference to it from the other entities of the model.</summary>
		public void Delete(IPersistEntity entity)
		{
			if (!_instances.Remove(entity)) return;
			foreach (var other in _instances.ToList())
			{
				foreach (var p in other.ExpressType.OrderedProperties)
				{
					var value = p.PropertyInfo.GetValue(other);
					if (value == entity && p.PropertyInfo.CanWrite) p.PropertyInfo.SetValue(other, null);
					else if (value is IList list && !(value is string))
						while (list.Contains(entity)) list.Remove(entity);
				}
			}
		}

		/// <summary>Sets the model factors (precision, length and angle units) from the project's units.</summary>
		public static void CalculateModelFactors(IModel model)
		{
			double length = 1, angle = 1;
			var project = model.Instances.FirstOrDefault(e => e.ExpressType.ExpressNameUpper == "IFCPROJECT");
			var units = Get(Get(project, "UnitsInContext"), "Units") as IEnumerable;
			foreach (var unit in units?.Cast<object>() ?? Enumerable.Empty<object>())
			{
				var type = Get(unit, "UnitType")?.ToString();
				var factor = UnitFactor(unit);
				if (type == "LENGTHUNIT") length = factor;
				else if (type == "PLANEANGLEUNIT") angle = factor;
			}
			var settable = model as MemoryModel ?? (model as IModelWrapper)?.Inner;
			if (settable != null) settable.ModelFactors = new XbimModelFactors(angle, 1e-5 / length);
		}

		static double UnitFactor(object unit)
		{
			if (unit == null) return 1;
			var prefix = Get(unit, "Prefix")?.ToString();
			if (Get(unit, "ConversionFactor") is object measure)
				return Convert.ToDouble((Get(measure, "ValueComponent") as IExpressValueType)?.Value ?? 1.0) * UnitFactor(Get(measure, "UnitComponent"));
			switch (prefix)
			{
				case "MILLI": return 1e-3;
				case "CENTI": return 1e-2;
				case "DECI": return 1e-1;
				case "KILO": return 1e3;
				default: return 1;
			}
		}

		static object Get(object o, string name) => o?.GetType().GetProperty(name)?.GetValue(o);

		/// <summary>Writes the model as IFC STEP text.</summary>
		public void SaveAsStep(Stream stream)
		{
			using (var w = new StreamWriter(stream, new UTF8Encoding(false), 65536, true)) StepWriter.Write(this, w);
		}

		/// <summary>Reads IFC STEP text into this (empty) model.</summary>
		public void LoadStep(TextReader reader, Func<string, bool> acceptsSchema)
		{
			var read = StepReader.Read(reader, Metadata, acceptsSchema);
			Header = read.Header;
			foreach (var e in read.Entities) _instances.Add(e.Value, e.Key);
		}

		public virtual void Dispose() { }

		/// <summary>A model that hands its work to an inner memory model.</summary>
		public interface IModelWrapper { MemoryModel Inner { get; } }

		class EntityCollection : IEntityCollection
		{
			readonly MemoryModel _model;
			readonly SortedDictionary<int, IPersistEntity> _byLabel = new SortedDictionary<int, IPersistEntity>();
			int _next = 1;

			public EntityCollection(MemoryModel model) { _model = model; }

			public long Count => _byLabel.Count;
			public IPersistEntity this[int label] => _byLabel.TryGetValue(label, out var e) ? e : null;

			internal void Add(IPersistEntity entity, int label)
			{
				var pe = (PersistEntity)entity;
				pe.Label = label;
				pe.Owner = _model;
				_byLabel[label] = entity;
				_next = Math.Max(_next, label + 1);
				_model._transaction?.Log(entity, () => _byLabel.Remove(label));
			}

			internal bool Remove(IPersistEntity entity)
			{
				if (!Contains(entity)) return false;
				_byLabel.Remove(entity.EntityLabel);
				_model._transaction?.Log(null, () => _byLabel[entity.EntityLabel] = entity);
				return true;
			}

			public IPersistEntity New(Type type)
			{
				if (!typeof(PersistEntity).IsAssignableFrom(type) || type.IsAbstract)
					throw new XbimException("Type " + type.Name + " can not be instantiated");
				if (ExpressMetaData.GetMetadata(type.Module) != _model.Metadata)
					throw new XbimException("Type " + type.FullName + " is not of the schema of this model");
				var entity = (IPersistEntity)Activator.CreateInstance(type);
				Add(entity, _next);
				_model.EntityNew?.Invoke(entity);
				return entity;
			}

			public T New<T>(Action<T> init) where T : IInstantiableEntity
			{
				var entity = (T)New(typeof(T));
				init?.Invoke(entity);
				return entity;
			}

			public T New<T>() where T : IInstantiableEntity => New<T>(null);

			public bool Contains(IPersistEntity entity) => entity != null && _byLabel.TryGetValue(entity.EntityLabel, out var e) && e == entity;
			public T FirstOrDefault<T>() where T : IPersistEntity => OfType<T>().FirstOrDefault();
			public IEnumerable<T> OfType<T>() where T : IPersistEntity => _byLabel.Values.OfType<T>().ToList();
			public IEnumerable<T> Where<T>(Func<T, bool> predicate) where T : IPersistEntity => OfType<T>().Where(predicate);
			public IEnumerator<IPersistEntity> GetEnumerator() => _byLabel.Values.ToList().GetEnumerator();
			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}
	}
}

/*
 * Converts a tree of McIfcEntity nodes, starting from project nodes, into a LorreVan model backed
 * by a new xBIM model using the Ifc4x1 schema. CreateIfcEntity makes an empty entity for each
 * node's IFC type and fills its schema attributes, property sets and mesh representation. It then
 * recurses into the children and splits the node's share of progress among them. Entities are
 * keyed by IfcGuid in _exportedObjectsMap, and the first project created is reused for every
 * IfcProject node. This state lasts across calls that target the same model, is reset when a
 * different model is passed, and is cleared after a whole collection is exported. Progress is
 * added at leaf nodes and reported in jumps of more than 10%.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Pelvira.Architecture;
using Xbim.Common.Metadata;
using Xbim.Ifc4.Interfaces;
using LorreVan;
using LorreVan.Internal;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira;

namespace Pelvira.Ifc.IfcViewer.Tools
{
	internal partial class McIfcEntityHierarchyToIfcFileExporter
	{
		public IProgressListener ProgressListener { get; set; }

		/// <summary>
		/// A node whose IfcGuid is already present reuses the existing entity, but its children are
		/// still visited.
		/// </summary>
		private Dictionary<Guid, BaseObject> _exportedObjectsMap = new Dictionary<Guid, BaseObject>();
		private double _totalProgress;
		private double _lastNotifiedProgress;
		private Project _exportedProject;
		private LorreVan.Model _exportedModel;

		public LorreVan.Model Export(ICollection<IfcProjectNode> mcSolution)
		{
			try
			{
				_exportedObjectsMap = new Dictionary<Guid, BaseObject>();

				if (mcSolution == null)
					return null;

				var ifcModel = GetNewModel();

				foreach (var mcProject in mcSolution)
				{
					// Each project gets an equal share of the progress, e.g. 0.25 for four
					// projects; an empty collection yields an empty model.
					Export(mcProject, ifcModel, 1 / (double)mcSolution.Count);
				}

				return ifcModel;
			}
			finally
			{
				// The finally block runs even on an exception, so the next export never starts
				// from leftover entities.
				_exportedObjectsMap = new Dictionary<Guid, BaseObject>();
				_exportedProject = null;
				_exportedModel = null;

			}
		}

		/// <summary>
		/// Returns null when the node is null or its IfcObject is not an McIfcEntity. Passing the
		/// same model again continues the same deduplication state.
		/// </summary>
		public LorreVan.Model Export(IfcProjectNode mcProject, LorreVan.Model model = null,  double progressStep = 1)
		{
			if (mcProject == null)
				return null;

			var mcProjectEntity = mcProject.IfcObject as McIfcEntity;
			if (mcProjectEntity == null)
				return null;

			if (model == null)
				model = GetNewModel();

			if (!ReferenceEquals(model, _exportedModel))
			{
				_exportedObjectsMap = new Dictionary<Guid, BaseObject>();
				_exportedProject = null;
				_exportedModel = model;
			}

			CreateIfcEntity(model, null, mcProjectEntity, progressStep);

			return model;
		}

		private void CreateIfcEntity(Model model, Root ifcParent, McIfcEntity mcIfcEntity, double progressStep)
		{
			BaseObject ifcEntity = null;
			var id = mcIfcEntity.IfcGuid;

			// Every IfcProject node maps to the one project already created, so the children of a
			// second project are attached under the first project.
			if (mcIfcEntity.IfcType == "IfcProject")
			{
				ifcEntity = _exportedProject;
			}

			if (ifcEntity == null && !_exportedObjectsMap.TryGetValue(id, out ifcEntity))
			{
				ifcEntity = CreateEmptyIfcEntity(model, ifcParent, mcIfcEntity);

				// When no entity can be made, the whole subtree is skipped and its share of
				// progress is never added.
				if (ifcEntity == null)
					return;

				if (ifcEntity is Project project)
				{
					_exportedProject = project;
				}

				PopulateIfcAttributes(ifcEntity, mcIfcEntity);

				PopulateCustomProperties(ifcEntity, mcIfcEntity);

				// Чтобы при просмотре нового Ifc файла можно было видеть зарезервированный слот и его
				// позицию в пространстве, создаем для него меш, описывающий данную позицию.
				PopulateIfcRepresentation(ifcEntity as MeasurableObject, mcIfcEntity);

				_exportedObjectsMap.Add(id, ifcEntity);
			}

			var mcChildren = mcIfcEntity.GetChildren().OfType<McIfcEntity>().ToArray();

			if (mcChildren.Any())
			{
				// Example: a step of 0.5 over four children gives 0.125 each. Only leaves add
				// progress, so the leaves of an intact subtree add up to its step.
				double step = progressStep / mcChildren.Length;

				foreach (var mcChild in mcChildren)
				{
					CreateIfcEntity(model, ifcEntity, mcChild, step);
				}	
			}
			else
			{
				AddToTotalProgress(progressStep);
			}
		}

		/// <summary>
		/// Walks the express type and its supertypes until it meets IfcProject, which creates a
		/// Project, or IfcProduct, which creates a proxy. A name ending in StandardCase replaces
		/// expressType with its supertype, so the proxy gets the plain type. Example:
		/// IfcWallStandardCase walks up to IfcProduct and yields a proxy typed as IfcWall. A chain
		/// that reaches neither name returns null.
		/// </summary>
		static BaseObject CreateEmptyIfcEntity(Model model, Root ifcParent, IMcIfcEntity mcIfcEntity)
		{
			if (mcIfcEntity == null)
				return null;

			var type = mcIfcEntity.IfcType;

			if (!model.XBimModel.Metadata.TryGetExpressType(type.ToUpper(), out ExpressType expressType))
			{
				McContext.DebugOutputMessage($"Failed to export McIfcEntity of type '{type}'");
				return null;
			}

			BaseObject baseObject = null;
			var currentType = expressType;
			do
			{
				var name = currentType.Type.Name;

				if (name == "IfcProject")
				{
					baseObject = new Project(model, "Default name", 0.0001, null);
				}
				else if (name.EndsWith("StandardCase"))
					// External Ifc modeling software often does not write
					// standard cases explicitly in Ifc files. 
					// More detail: http://docs.buildingsmart.org/ifc/IFC2x3/TC1/html/ifckernel/lexical/ifcobject.htm
				{
					// Skipping to the parent type
					expressType = currentType.SuperType;
				}
				else if (name == "IfcProduct")
				{
					try
					{
						// The static type is set only around the constructor and cleared in
						// finally. If construction throws, the error is logged and the walk goes
						// on to the supertypes, which match neither name, so null is returned.
						IfcProxyObject.ExpressType = expressType;

						baseObject = new IfcProxyObject(model, ifcParent as BaseObject);
					}
					catch (Exception ex)
					{
						McContext.DebugOutputMessage(ex);
					}
					finally
					{
						IfcProxyObject.ExpressType = null;
					}
				}

				currentType = currentType.SuperType;
			}
			while (baseObject == null && currentType != null);

			return baseObject;
		}

		private void PopulateIfcRepresentation(MeasurableObject ifcProduct, McIfcEntity mcIfcEntity)
		{
			// Entities that are not MeasurableObject arrive here as null and get no meshes.
			if (ifcProduct == null)
				return;

			if (mcIfcEntity == null)
				return;

			// The meshes of the entity where the drawing shows them, so the slot and its place in
			// space can be seen when the new file is viewed.
			var meshes = mcIfcEntity.GetMeshes().ToList();

			ifcProduct.CreateMeshRepresentation(meshes);
		}

		private void PopulateCustomProperties(BaseObject ifcRoot, McIfcEntity mcIfcEntity)
		{
			if (ifcRoot == null)
				return;

			if (mcIfcEntity == null)
				return;

			// Each category name becomes one property set holding that category's property names
			// and values.
			var propertySetsMap = new Dictionary<string, List<Tuple<string, IIfcValue>>>();

			foreach (var ifcProperty in ((IMcIfcEntity)mcIfcEntity).GetIfcProperties())
			{
				// The attributes (the properties of no set) are written by PopulateIfcAttributes.
				if (ifcProperty.Category == IfcPropertyProvider.AttributeCategoryName)
					continue;

				// Properties whose value has no IFC value, or that have no category, are left out.
				var ifcValue = GetIfcValue(ifcProperty.Value);

				if (ifcValue == null)
					continue;

				var propertySetsName = ifcProperty.Category;
				if (propertySetsName == null)
					continue;

				var ifcPropertyName = ifcProperty.Name;

				List<Tuple<string, IIfcValue>> properties;
				if (!propertySetsMap.TryGetValue(propertySetsName, out properties))
				{
					properties = new List<Tuple<string, IIfcValue>>();
					propertySetsMap[propertySetsName] = properties;
				}

				properties.Add(new Tuple<string, IIfcValue>(ifcPropertyName, ifcValue));
			}

			var ifcModel = ifcRoot.Model;

			foreach (var propertySetPair in propertySetsMap)
			{
				if (propertySetPair.Value.Any())
				{
					// Each set gets its own transaction, and EndTransaction in finally closes it
					// even if creation throws.
					try
					{
						ifcModel.BeginTransaction();


						var setName = propertySetPair.Key;
						var ifcPropertySet = IfcCreator.PropertySet(ifcModel, setName);

						ifcModel.RelationHelper.AddPropertySet(ifcRoot.Native, ifcPropertySet);

						foreach (var propPair in propertySetPair.Value)
						{
							var property = IfcCreator.PropertySingleValue(ifcModel, propPair.Item1, propPair.Item2);
							ifcPropertySet.HasProperties.Add(property);
						}
					}
					finally
					{
						ifcModel.EndTransaction(true);	
					}
				}
			}
		}

		/// <summary>
		/// Covers every attribute of the native object's schema type except inverse or indexed
		/// ones. Each value is read by attribute name from the attribute category. A value whose
		/// type does not match is converted: an enum from a string or a number, anything else
		/// through an implicit operator. An attribute that cannot be converted is skipped. An
		/// unknown enum name makes Enum.Parse throw after the transaction is closed.
		/// </summary>
		static void PopulateIfcAttributes(BaseObject ifcRoot, IMcIfcEntity mcIfcEntity)
		{
			if (ifcRoot == null)
				return;

			var ifcModel = ifcRoot.Model;

			try
			{
				ifcModel.BeginTransaction();

				var ifcObject = ifcRoot.Native;

				// The lookup key is the CLR class name in upper case, e.g. IfcWall gives
				// "IFCWALL".
				var objectType = ifcObject.GetType().Name.ToUpper();
				if (ifcModel.XBimModel.Metadata.TryGetExpressType(objectType, out ExpressType expressType))
				{
					

					foreach (var expressProperty in expressType.Properties)
					{
						ExpressMetaProperty expressMetaProperty = expressProperty.Value;

						// inverse attributes are not populated at the moment because they are romaining supplied from the model file

						if (expressMetaProperty.IsInverse || expressMetaProperty.IsIndexed)
							continue;
						

						var mcPropertyValue = mcIfcEntity.GetPropertyValueOrNull(expressMetaProperty.Name, IfcPropertyProvider.AttributeCategoryName);

						if (mcPropertyValue == null)
							continue;

						

						var modelPropertyInfo = expressMetaProperty.PropertyInfo;

						if (!modelPropertyInfo.PropertyType.IsInstanceOfType(mcPropertyValue))
						{
							object convertedValue = mcPropertyValue;

							var propertyType = modelPropertyInfo.PropertyType;
							// Nullable targets are unwrapped so that enums and implicit operators
							// are matched against the underlying type.
							var modelPropertyType = Nullable.GetUnderlyingType(propertyType) ?? propertyType;

							if (modelPropertyType.IsEnum)
							{
								if (mcPropertyValue is string)
								{
									// An empty string becomes the value at index 0 of
									// Enum.GetValues.
									if (string.IsNullOrEmpty((string)mcPropertyValue))
										convertedValue = Enum.GetValues(modelPropertyType).GetValue(0);
									else
										convertedValue = Enum.Parse(modelPropertyType, (string)mcPropertyValue);
								}
								else
									convertedValue = Enum.ToObject(modelPropertyType, mcPropertyValue);
							}
							else
							{
								if (TryMakeImplicitConversion(mcPropertyValue, modelPropertyType, out var implConvertedValue))
									convertedValue = implConvertedValue;
								else
									continue;
							}

							mcPropertyValue = convertedValue;
						}

						modelPropertyInfo.SetValue(ifcObject, mcPropertyValue, new object[] { });

					}
				}
			}
			finally
			{
				ifcModel.EndTransaction(true);
			}
		}

		/// <summary>
		/// Looks only at public static op_Implicit operators declared on the target type. The
		/// operator must return exactly the target type and take exactly the source type, not a
		/// base type. For Nullable&lt;T&gt;, the search is repeated on T.
		/// </summary>
		private static MethodInfo GetImplicitConversionMethodInfo(Type sourceType, Type targetType)
		{
			foreach (var method in targetType.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (!string.Equals(method.Name, "op_Implicit", StringComparison.Ordinal))
					continue;

				if (method.ReturnType != targetType)
					continue;

				var parameterInfos = method.GetParameters();
				var parameter = parameterInfos.Length == 1 ? parameterInfos.Single() : null;

				if (parameter == null || parameter.ParameterType != sourceType)
					continue;

				return method; // found implicit conversion method
			}

			// handling nullables
			if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				var underlyingTargetType = targetType.GetGenericArguments().Single();
				var method = GetImplicitConversionMethodInfo(sourceType, underlyingTargetType);
				return method;
			}

			return null;
		}

		private static bool TryMakeImplicitConversion(object sourceValue, Type targetType, out object convertedValue)
		{
			if (sourceValue == null)
			{
				convertedValue = null;
				return true;
			}

			Type sourceType = sourceValue.GetType();

			var method = GetImplicitConversionMethodInfo(sourceType, targetType);
			if (method != null)
			{
				// The operator is static, so it is invoked with no instance and the source value
				// as its only argument.
				convertedValue = method.Invoke(null, new object[] { sourceValue });
				return true;
			}

			convertedValue = null;
			return false;
		}

		private void AddToTotalProgress(double progressIncrement)
		{
			const double minNotifyingTreshold = 0.1d;

			_totalProgress += progressIncrement;
			// Example: increments of 0.04 reach 0.12 on the third call and report 12. The next
			// report needs a total above 0.22.
			if (_totalProgress - _lastNotifiedProgress > minNotifyingTreshold)
			{
				_lastNotifiedProgress = _totalProgress;
				var progress = (int)(_totalProgress * 100);
				// _lastNotifiedProgress is already moved forward, so a value outside 0–100 is
				// skipped but still resets the threshold.
				if (progress < 0 || progress > 100)
					return;

				if (ProgressListener != null)
				{
					ProgressListener.SetMessage(IfcViewerResources.SaveIfcSolution_CommandCaption);
					ProgressListener.SetProgress(progress);
				}
			}
		}

		private Model GetNewModel()
		{
			// Each call builds a fresh empty model, so nothing is shared between exports made on
			// new models.
			var provider = new EmptyIfcModelProvider()
			{
				XbimSchemaVersion = Xbim.Common.Step21.XbimSchemaVersion.Ifc4x1
			};

			var newIfcModel = provider.GetModel();

			return newIfcModel;
		}

	}
}

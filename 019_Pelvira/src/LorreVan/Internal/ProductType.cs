/*
 * Extends the type wrapper with product-level setup: representations and property sets passed in
 * are attached to the native IIfcTypeProduct. Each representation is first wrapped in a
 * representation map through IfcCreator. Materials are read back through the model's relation
 * helper on every access.
 */
using System.Collections;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using Xbim.Ifc4;
using Pelvira.Geometry;
using Xbim.Ifc;
using XbimXbimMatrix3D = Xbim.Common.Geometry.XbimMatrix3D;
using Xbim.Ifc2x3.PropertyResource;
using Xbim.Ifc4.SharedBldgElements;

namespace LorreVan.Internal
{
	public class ProductType : BaseType
	{
		internal ProductType(Model model, IIfcTypeObject ifc) : base(model, ifc)
		{
		}

		internal ProductType(Model model) : base(model)
		{
		}

		/// <summary>
		/// Null when the wrapped entity is not an IIfcTypeProduct, and the helpers below
		/// dereference it.
		/// </summary>
		internal new IIfcTypeProduct Native => _NativeIfcObject as IIfcTypeProduct;

		/// <summary>
		/// A null sequence is ignored; otherwise each representation becomes a new representation
		/// map appended to the type, so calling it twice adds the maps twice.
		/// </summary>
		protected void InitCommonRepresentations(IEnumerable<IIfcRepresentation> representations)
		{
			if (representations != null)
			{
				// Добавляем все представления
				foreach (var representation in representations)
				{
					SetRepresentation(representation);
				}
			}
		}

		/// <summary>
		/// A null sequence is ignored; each set is appended to HasPropertySets, with nothing
		/// preventing the same set from being added twice.
		/// </summary>
		protected void InitCommonPropertySets(IEnumerable<IIfcPropertySetDefinition> pSets)
		{
			if (pSets != null)
			{
				// Добавляем все наборы свойств
				foreach (var pSet in pSets)
				{
					AddPropertySet(pSet);
				}
			}
		}

		private void AddPropertySet(IIfcPropertySetDefinition pSet)
		{
			Native.HasPropertySets.Add(pSet);
		}

		private void SetRepresentation(IIfcRepresentation rep)
		{
			// The third argument is passed as null.
			var ifcRepMap = IfcCreator.RepresentationMap(Model, rep, null);
			Native.RepresentationMaps.Add(ifcRepMap);
		}

		/// <summary>
		/// Static overloads doing the same work on an explicitly given model and type instead of
		/// this instance's Native.
		/// </summary>
		private static void AddPropertySet(Model model, IIfcTypeProduct type, IIfcPropertySetDefinition pSet)
		{
			type.HasPropertySets.Add(pSet);
		}

		private static void SetRepresentation(Model model, IIfcTypeProduct type, IIfcRepresentation rep)
		{
			var ifcRepMap = IfcCreator.RepresentationMap(model, rep, null);
			type.RepresentationMaps.Add(ifcRepMap);
		}

		/// <summary>
		/// Rebuilt on each get from the material currently associated with the type, so it reflects
		/// later changes to the model.
		/// </summary>
		public MaterialCollection Materials
		{
			get
			{
				var ifcMaterial = Model.RelationHelper.HasAssociatedMaterial(Native);
				return MaterialCollection.Create(ifcMaterial, Model);
			}
		}
	}
}

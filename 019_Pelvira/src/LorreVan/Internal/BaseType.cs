/*
 * Wraps an IFC type object for the template layer, exposing the native entity as IIfcTypeObject
 * and resolving its IFC class in two steps: template class to base-object type, then base-object
 * type to native type.
 */
using System;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using Xbim.Ifc4;
using Xbim.Ifc;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Pelvira.Geometry;
using Xbim.Common.Exceptions;
using Xbim.Common.Metadata;

namespace LorreVan.Internal
{
	public class BaseType : BaseObjectDefinition
	{

		internal BaseType(Model model, IIfcTypeObject ifc) : base(model, ifc)
		{

		}

		internal BaseType(Model model) : base(model)
		{

		}

		internal new IIfcTypeObject Native => _NativeIfcObject as IIfcTypeObject;

		#region BaseObject specific

		/// <summary>
		/// Переопределяем метод: тип объекта берётся из сопоставления с типом шаблона.
		/// </summary>
		internal override Type GetNativeIfcObjectType()
		{
			var ifcType = TypeMapping.GetNativeType(Model.Mapping.GetBaseObjectTypeFromTemplateType(this.GetType()));
			if (ifcType == null)
			{
				// Thrown when either mapping step yields no type, so an unmapped template class
				// cannot produce an entity.
				throw new ApplicationException("Не удалось найти сопоставление типа шаблона типу объекта");
			}

			return ifcType;
		}

		/// <summary>
		/// Builds no entity here and returns null.
		/// </summary>
		protected override IPersistEntity CreateIfcEntity(Create factory)
		{
			return null;
		}

		#endregion
	}
}

using System.Linq;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.ViewModels;
using LorreVan;

using Material = Pelvira.Architecture.Materials.Material;
using MaterialLayer = Pelvira.Architecture.Materials.MaterialLayer;

namespace Pelvira.Architecture.Ifc.Tools
{
	#region MaterialsObjectIfcConverter class

	/// <summary>
	/// Конвертер материалов из материалов объекта во внутренние материалы модели.
	/// </summary>
	internal class MaterialsObjectIfcConverter
	{
		private readonly Model _model;

		public MaterialsObjectIfcConverter(Model model)
		{
			_model = model;
		}

		/// <summary>
		/// Преобразует материалы объекта в тип, хранящий информацию об материалах в модели.
		/// </summary>
		/// <returns></returns>
		public MaterialLayerSet ConvertMaterialsFrom(IStyledMaterialObject materialsObject)
		{
			StyleNode style = materialsObject.Style;
			string materialsLayerSetName;
			MaterialLayerCollectionBase materialLayers;
			// A style that names a material layer collection takes precedence over the object's
			// own layers, and the layer set takes the collection's name.
			if (style != null && style.StyleProperties.Has("material_layers_id"))
			{
				IMaterialLayerCollectionNode materialLayersCollectionNode = (IMaterialLayerCollectionNode)style.StyleProperties.GetProperty("material_layers_id").GetValue();
				materialLayers = materialLayersCollectionNode.Materials;
				materialsLayerSetName = ((IArchNode)materialLayersCollectionNode).Name;
			}
			else
			{
				materialLayers = materialsObject.Materials;
				// With no style collection and no own layers the model's default layer set for the
				// object's thickness is used, so a layer set is always returned.
				if (materialLayers != null && materialLayers.Any())
				{
					materialsLayerSetName = ARRoot.GenerateMaterialCollectionName(materialLayers);
				}
				else
				{
					return Helpers.GetDefaultMaterialLayerSet(_model, materialsObject.Thickness);
				}
			}
			// Only this path sets the name; the default layer set keeps whatever name the helper
			// gave it.
			MaterialLayerSet materialLayerSet = Convert(materialLayers);
			materialLayerSet.Name = materialsLayerSetName;
			return materialLayerSet;
		}

		/// <summary>
		/// Возвращает материалы объекта на основе переданной информации об IFC-материалах.
		/// </summary>
		/// <param name="materialsInfo"></param>
		/// <returns></returns>
		public static MaterialLayerCollection Convert(MaterialLayerSet materialsInfo)
		{
			var result = new MaterialLayerCollection();
			if (materialsInfo == null)
			{
				return result;
			}

			// The default layer set maps back to an empty collection, so a wall exported without
			// layers imports without layers too.
			if (Helpers.IsDefaultMaterialLayerSet(materialsInfo))
			{
				return result;
			}

			// Priorities count down from the layer count: with three layers the first gets 3, then
			// 2, then 1.
			int priority = materialsInfo.Count();
			foreach (LorreVan.MaterialLayer materialLayerInfo in materialsInfo)
			{
				MaterialLayer materialLayer = Convert(materialLayerInfo);
				materialLayer.Priority = priority;
				result.Add(materialLayer);

				--priority;
			}
			return result;
		}

		public static MaterialLayerCollection Convert(MaterialLayerSetUsage materialsInfo)
		{
			var result = new MaterialLayerCollection();
			if (materialsInfo == null)
			{
				return result;
			}

			// Usage-specific data such as direction and offset is ignored here; only the layer set
			// is converted.
			return Convert(materialsInfo.MaterialLayerSet);
		}

		public static MaterialLayerCollection Invert(MaterialLayerCollection materials)
		{
			var result = new MaterialLayerCollection();
			// Layers are cloned before reversing, so the result shares no layer objects with the
			// input.
			result.AddRange((from m in materials select (MaterialLayer)m.Clone()).Reverse());
			return result;
		}

		#region convert Multicad material to IFC material
		/// <summary>
		/// Converts material of MC wall to material IFC wall.
		/// </summary>
		/// <param name="materials"></param>
		/// <returns></returns>
		private MaterialLayerSet Convert(MaterialLayerCollectionBase materials)
		{
			return new MaterialLayerSet(_model, materials.Select(Convert).ToList());
		}

		private LorreVan.MaterialLayer Convert(MaterialLayer materialLayer)
		{
			// Every layer is exported with the Layer type whatever it was in CAD.
			return new LorreVan.MaterialLayer(materialLayer.Width, Convert(materialLayer.Material), MaterialLayerType.Layer);
		}

		private LorreVan.Material Convert(IMaterial material)
		{
			if (material == null)
			{
				return null;
			}
			// Only the material name is carried over to IFC.
			return new LorreVan.Material(_model, material.Name);
		}

		#endregion

		#region convert IFC material to Multicad material
		/// <summary>
		/// Converts material of IFC Wall to material of MC Wall
		/// </summary>
		/// <param name="materialLayer"></param>
		/// <returns></returns>
		private static MaterialLayer Convert(LorreVan.MaterialLayer materialLayer)
		{
			return new MaterialLayer(materialLayer.Thickness) {Material = Convert(materialLayer.Material)};
		}

		/// <summary>
		/// Converts material of IFC Wall to material of MC Wall
		/// </summary>
		/// <param name="material"></param>
		/// <returns></returns>
		private static IMaterial Convert(LorreVan.Material material)
		{
			if (material == null)
			{
				return null;
			}
			// Only the name survives the import; the other material fields get fixed placeholder
			// values.
			return new Material(material.Name, string.Empty, 0, null);
		} 
		#endregion
	}
	#endregion

	#region McEntityToProjectNodeConverter class

	/// <summary>
	/// Конвертер объекта IMcIfcEntity в IProjectNode
	/// </summary>
	internal class McEntityToIProjectNodeSafeConverter : IConverter<IMcIfcEntity, IProjectNode>
	{
		#region public methods

		/// <summary>
		/// Конвертирует объект парсинга <see cref="IMcIfcEntity"/> в объект страницы <see cref="IProjectNode"/>.
		/// </summary>
		/// <param name="value">объект парсинга.</param>
		/// <returns>объект страницы или пустое значение если не удалось сконвертировать.</returns>
		public IProjectNode Convert(IMcIfcEntity value)
		{
			if (value == null)
			{
				return null;
			}

			// A new adapter per call; a value it cannot turn into a project node yields null
			// through the as cast instead of an exception.
			var converter = new LorreVanProjectAdapter();

			return converter.Convert(value, null) as IProjectNode;
		}

		#endregion
	}
	#endregion

	#region class TreeNodeIfcExtensions

	/// <summary>
	/// Класс, содержащий вспомогательные extension-методы для классов трех разных типов: 
	/// IMcIfcEntity,
	/// IfcArchNodeBase,
	/// ArchTreeNodeViewModel.
	/// </summary>
	internal static class TreeNodeIfcExtensions
	{
		#region public static methods
		/// <summary>
		/// Возвращает обертку для <paramref name="obj"/>, к.р. является объектом, на котором вызван метод,
		/// для того, чтобы передать его в метод FindTopmostAncestorOrSelf.
		/// </summary>
		/// <param name="obj">Объект для получения обертки</param>
		/// <returns>Обертка класса McIfcEntityTreeNode для obj</returns>
		public static McIfcEntityTreeNode AsTreeNode(this IMcIfcEntity obj)
		{
			// A new wrapper on each call; two wrappers for one object are distinct instances.
			return new McIfcEntityTreeNode(obj);
		}

		/// <summary>
		/// Возвращает обертку для <paramref name="obj"/>, к.р. является объектом, на котором вызван метод,
		/// для того, чтобы передать его в метод FindTopmostAncestorOrSelf.
		/// </summary>
		/// <param name="obj">Объект для получения обертки</param>
		/// <returns>Обертка класса IfcArchNodeBaseTreeNode для obj</returns>
		public static IfcArchNodeBaseTreeNode AsTreeNode(this IfcArchNodeBase obj)
		{
			return new IfcArchNodeBaseTreeNode(obj);
		}

		/// <summary>
		/// Возвращает обертку для <paramref name="obj"/>, к.р. является объектом, на котором вызван метод,
		/// для того, чтобы передать его в метод FindTopmostAncestorOrSelf.
		/// </summary>
		/// <param name="obj">Объект для получения обертки</param>
		/// <returns>Обертка класса McArchTreeViewModelTreeNode для obj</returns>
		public static McArchTreeViewModelTreeNode AsTreeNode(this ArchTreeNodeViewModel obj)
		{
			return new McArchTreeViewModelTreeNode(obj);
		}
		#endregion
	}
	#endregion

}

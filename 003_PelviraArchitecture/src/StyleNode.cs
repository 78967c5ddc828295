using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Projects;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Элемент иерархии, хранящий свойства стиля.
	/// </summary>
	internal class StyleNode: ArchObjectNode, IStyleCollection, IArchNodeWithProperties
	{
		internal const string _NeedPropertiesSetupPropertyName = "need_properties_setup";

		private StoreyObjectCategory _category;

		/// <summary>
		/// стили не тиражируемые, не нумеруемые.
		/// </summary>
		public StyleNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
		{ }

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		/// <param name="styleManagerStore">Хранилище группы стилей.</param>
		internal StyleNode(StyleManagerStoreNode styleManagerStore) : base(styleManagerStore)
		{
			_category = styleManagerStore.Category;

			// Windows, doors and columns get a fixed template id when created inside a style
			// group; other categories get none.
			if (_category == StoreyObjectCategory.Window)
				StyleProperties.Add("template_id", 6126595229629365309L);
			else if (_category == StoreyObjectCategory.Door)
				StyleProperties.Add("template_id", 5343519621473453397L);
			else if (_category == StoreyObjectCategory.Column)
				StyleProperties.Add("template_id", 5796766914897301370L);
		}

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		/// <param name="parentStyle">Родительский стиль.</param>
		public StyleNode(StyleNode parentStyle): base(parentStyle)
		{
			_category = parentStyle.Category;
		}

		/// <summary>
		/// Получает хранилище группы стилей - родителя.
		/// </summary>
		public StyleManagerStoreNode StyleGroup
		{
			get { return NodeRepository.GetFirstAncestor<StyleManagerStoreNode>(HierarchyAscendStartsWith.Parent); }
		}

		/// <summary>
		/// Получает однопроходную категорию объекта.
		/// </summary>
		public StoreyObjectCategory Category
		{
			// The category is taken from the style group on first read and cached, which covers
			// styles built by the repository-only constructor.
			get { return _category ?? (_category = StyleGroup.Category); }
		}

		/// <summary>
		/// Создает дочерний стиль.
		/// </summary>
		/// <returns>Новый стиль.</returns>
		public StyleNode CreateStyle()
		{
			return new StyleNode(this);
		}

		/// <summary>
		/// Получает дочерние стили.
		/// </summary>
		public IEnumerable<StyleNode> Styles
		{
			get { return GetChildren<StyleNode>(false); }
		}

		/// <summary>
		/// Получает родительский стиль.
		/// </summary>
		public StyleNode ParentStyle
		{
			get { return NodeRepository.GetFirstAncestor<StyleNode>(HierarchyAscendStartsWith.Parent); }
		}

		/// <summary>
		/// Получает идентификатор индексированной вложенной группы.
		/// </summary>
		protected override string NamedNodeId
		{
			get { return "style"; }
		}

		/// <summary>
		/// Обновляет все объекты, зависящие от данного стиля.
		/// </summary>
		public void UpdateDependentObjects()
		{
			var projRepo = this.NodeRepository as McPrjNodeRepository;
			var projectNode = (projRepo == null) ? null : projRepo.Node as McPrjNode;

			if(projectNode != null)
			{
				// Подходящие объекты (классификация).
				foreach(var insNode in projectNode.GetInsertions(true))
				{
					// Подходящие вставки.
					foreach(var objNode in insNode.GetObjects())
					{
						// Подходящие объекты.
						var objEntity = objNode.GetObject(false);

						if(objEntity != null)
						{
							// Объект считан в память и должен быть обновлен без его чтения из базы.
							objNode.UpdateObject(objEntity, true);
						}
					}
				}
			}
		}

		#region Overrides of ArchNodeBase

		/// <summary>
		/// Получает объект, описывающий свойства объекта.
		/// </summary>
		public override ICustomTypeDescriptor Properties
		{
			get
			{
				var properties = new EditableTypeDescriptor();
				// The name entry is added only when a command property could be created for it;
				// each style property is then wrapped for the property grid.
				var cp = this.TryCreateCommandProperty("Name");
				if (cp != null)
					properties.AddProperty(cp);
				foreach (var sp in StyleProperties)
				{
					properties.AddProperty(new PropertyGridStylePropertyDescriptorDecorator(sp));
				}
				return properties;
			}
		}

		#endregion

		private StylePropertyCollection _stylePropertyCollection;

		/// <summary>
		/// Получает коллекцию свойств стиля.
		/// </summary>
		public StylePropertyCollection StyleProperties 
		{
			get { return _stylePropertyCollection ?? (_stylePropertyCollection = new StylePropertyCollection(this)); }
		}

		/// <summary>
		/// Индикатор того, что свойства стиля еще не настраивались
		/// </summary>
		public bool NeedPropertiesSetup 
		{
			// Reads as true until a value has been stored, so a new style counts as not yet set
			// up.
			get { return this.GetPrjProperty<bool>(_NeedPropertiesSetupPropertyName, true); }
			set { this.SetPrjProperty<bool>(_NeedPropertiesSetupPropertyName, value); }
		} 

		#region Overrides of NavigationNode
		public override string ToString()
		{
			return string.Format("{0} ID: {1}", Name, Id);
		}
		#endregion

		/// <summary>
		/// Общий для стиля массив имен свойств
		/// </summary>
		internal static string[] PrjNodeProperties = new string[] { "Name", "IfcGlobalId", "IfcId", _NeedPropertiesSetupPropertyName };

		#region Overrides of INamedNodesContainer
		/// <summary>
		/// Уничтожает все содержимое стиля и самого стиля.
		/// </summary>
		public override void Erase()
		{
			var projectRepository = (Project == null) ? null : Project.NodeRepository;
			if (projectRepository != null)
			{
				// Objects of the storey that use this style have their style reset to an empty id
				// before the style disappears, so none keeps an id that no longer exists.
				var storeyObjects = projectRepository.GetChildren<StoreyObjectNode>(true).Where(storeyObject => storeyObject.StyleId == Id);

				foreach (var storeyObject in storeyObjects)
				{
					storeyObject.StyleId = System.Guid.Empty;
				}
			}

			// Child styles are erased first, each clearing its own users, before this node's
			// repository is erased.
			foreach (var style in Styles)
			{
				style.Erase();
			}

			NodeRepository.Erase(false);
		}
		#endregion

		/// <summary>
		/// Проверяет, что dbEntity удовлетворяет этому стилю.
		/// </summary>
		public bool FitsStyle(Pelvira.DatabaseServices.IDbEntity dbEntity)
		{
			var result = true;
			
			var adapter = ArchitectAdapter.GetProjectAdapter(this.Category);
			// Without an adapter for the category no entity can be checked, so the result is
			// false.
			if(adapter == null)
				return false;

			var styleProperies = this.StyleProperties;
			var stylePropAriangedForSync = adapter.GetPropertiesArrangedForSynchronization(this);
			object val1, val2;
			foreach(var styleProperty in styleProperies)
			{
				// Only properties arranged for synchronisation are compared, and material layers
				// are always skipped.
				if(!stylePropAriangedForSync.Contains(styleProperty.Name) || styleProperty.Name == "material_layers_id")
					continue;

				val1 = adapter.GetEntityProperty(dbEntity, styleProperty.Name);
				// A property the entity does not report is not a mismatch; enums are turned into
				// int before comparison with the stored value.
				if(val1 != null)
				{
					if (val1 is Enum)
						val1 = (int)val1;
					val2 = styleProperty.GetValue();
					if(!PropertyValuesAreEqual(val1, val2))
				    { 
						result = false;
				        break;
					}
                }
			}
			
			return result;
		}

        internal static bool PropertyValuesAreEqual(object leftVal, object rightVal)
        {
            // Doubles are compared with the tolerant FNE check, so tiny rounding differences count
            // as equal; a double only on one side falls through to Equals and differs.
            if (rightVal is double && leftVal is double)
            {
                if (Util.FNE((double)leftVal, (double)rightVal))
                { return false; }
            }
            else if (!Object.Equals(leftVal, rightVal))
            { return false; }
            return true;
        }
	}
}

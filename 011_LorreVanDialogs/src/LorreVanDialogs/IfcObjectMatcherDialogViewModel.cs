/*
 * Builds the two trees of a matching dialog and keeps an editable copy of a property map
 * collection in step with the user's matches. The right tree holds the model's measurable objects
 * with their property sets and properties, plus a Material node. The left tree holds one node per
 * remaining right object, named and filled from that object's class map, plus materials read from
 * the properties XML file. Choosing a collection through SelectedMapCollectionIndex clones it and
 * replays its maps as matches; after that, match events from right-tree nodes add or remove maps
 * in the clone. The clone reaches the model and disk only through
 * ProposeToSaveCurrentPropertyMapCollectionModifications.
 */
namespace LorreVanDialogs
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using System.Windows.Forms;
	using LorreVan;
	using LorreVan.IfcAccess;
	using LorreVan.Internal;

	/// <summary>
	/// Представляет состояния модели представления для диалога сопоставления дерева объектов
	/// </summary>
	public class IfcObjectMatcherDialogViewModel : TreeMatchDialogViewModel<object>
	{
		#region Fields and properties

		/// <summary>
		/// Source of the objects shown on the right, and owner of the list of map collections that
		/// the selected index points into.
		/// </summary>
		private readonly Model m_model;

		/// <summary>
		/// Признак необходимости реагировать на события о добавлении или об удалении сопоставлениях свойств
		/// </summary>
		private bool m_reactOnPropertyMatchEvents;
		/// <summary>
		/// Working copy of the selected collection. The match handlers edit it, and it replaces the
		/// model's entry only when saving is accepted.
		/// </summary>
		private PropertyMapCollection m_currentPropertyMapsClone;
		/// <summary>
		/// -1 means nothing is selected. Because the setter ignores unchanged values, assigning -1
		/// while the index is already -1 leaves the clone untouched.
		/// </summary>
		private int m_selectedMapCollectionIndex = -1;

		/// <summary>
		/// The same list object as the model's AvailablePropertyMapCollections, assigned in
		/// InitPropertyMapCollectionList; it is null before that call.
		/// </summary>
		public IList<PropertyMapCollection> AvailableMapCollections { get; private set; }

		/// <summary>
		/// Switching collections first offers to save the previous one and clears its matches, then
		/// clones the new one and rebuilds matches from it in two passes: entity names first, then
		/// the maps of each matched pair. Event reaction is off throughout, so the replayed matches
		/// are not written back into the clone as new maps. The new value must be a valid index
		/// into the model's list, because it is used directly.
		/// </summary>
		public int SelectedMapCollectionIndex
		{
			get { return m_selectedMapCollectionIndex; }
			set
			{
				if (m_selectedMapCollectionIndex != value)
				{
					m_reactOnPropertyMatchEvents = false;
					if (m_selectedMapCollectionIndex > -1)
					{
						ProposeToSaveCurrentPropertyMapCollectionModifications();
						ClearAllMatches();
					}
					m_selectedMapCollectionIndex = value;
					// Later edits go to this clone, not to the stored collection, so dropping the
					// clone discards any unsaved changes.
					m_currentPropertyMapsClone = m_model.AvailablePropertyMapCollections[m_selectedMapCollectionIndex].Clone();
					foreach (MatchObject<object> rightModel in m_RightMatchNodes)
					{
						string displayName;
						// A right node for a BaseRoot is named by its type, but left nodes are
						// named by the class map's DisplayAs name when one is set, so that name is
						// compared. Other nodes, such as Material, compare by Name.
						if (rightModel.AssociatedObject is BaseRoot)
						{
							BaseRoot rootObject = rightModel.AssociatedObject as BaseRoot;
							displayName = rootObject.ClassMap.DisplayAs != null ? rootObject.ClassMap.DisplayAs.Name : rootObject.GetType().Name;
						}
						else
							displayName = rightModel.Name;

						foreach (MatchObject<object> leftModel in m_LeftMatchNodes)
						{
							bool areEqual = displayName == leftModel.Name;
							bool hasMatch = leftModel.MatchedObjects.Count > 0;
							// Each left node takes at most one right node. If two right nodes
							// share a display name, the first claims the left node; the second
							// finds hasMatch true and stays unmatched.
							if (areEqual && !hasMatch)
							{
								SetMatchingEntity(rightModel, leftModel, true);

								break;	// Из цикла, потому что нашли совпадение
							}
						}
					}

					// Матчим свойства
					foreach (MatchObject<object> rightEntity in m_RightMatchNodes)
					{
						// Second pass: for every left entity matched to this right node, look up
						// the stored maps and match properties or materials from them.
						foreach (MatchObject<object> leftEntity in rightEntity.MatchedObjects)
						{
							BaseRoot rightObject = rightEntity.AssociatedObject as BaseRoot;
							if (rightObject != null)
							{
								// Each left child carries the property name string as its
								// associated object. Together with the left root's name and the
								// right object, it selects the stored property maps.
								foreach (MatchObject<object> leftPropertySet in leftEntity.Properties)
									foreach (PropertyMapInfo propertyMap in m_currentPropertyMapsClone.GetPropertyMaps(leftPropertySet.GetRoot().Name, leftPropertySet.AssociatedObject as string, rightObject))
									{
										// The map names a property and its set on the right side.
										// A map whose target is not found on this object is
										// skipped.
										MatchObject<object> rightProperty = rightEntity.FindProperty(propertyMap.PropertyName, propertyMap.PropertySetName);
										if (rightProperty != null)
										{
											SetMatchingEntity(rightProperty, leftPropertySet, true);
											// The unit overwrite stored in the map is restored on
											// the right property's view model, where the
											// added-match handler reads it back later.
											PropertyTreeNodeViewModel propertyViewModel = GetViewModel(rightProperty) as PropertyTreeNodeViewModel;
											if (propertyViewModel != null)
												propertyViewModel.UnitOverwrite = propertyMap.IfcUnitOverwrite;
										}
									}
							}
							else
							{
								// Only the right node named Material gets material maps; any other
								// node that is not a BaseRoot gets none.
								if (rightEntity.Name == "Material")
								{
									foreach (MatchObject<object> leftMaterial in leftEntity.Properties)
										foreach(MaterialMapInfo materialMap in m_currentPropertyMapsClone.GetMaterialMapsByBaseName(leftMaterial.Name))
										{
											// Material maps are looked up by the left material's
											// name and matched to the right child whose name
											// equals the map's MaterialName.
											MatchObject<object> rightMaterial = rightEntity.FindProperty(materialMap.MaterialName, null);
											if (rightMaterial != null)
												SetMatchingEntity(rightMaterial, leftMaterial, true);
										}
								}
							}
						}
					}

					// Matches made from this point on are user edits and are recorded in the
					// clone.
					m_reactOnPropertyMatchEvents = true;
				}
			}
		}

		#endregion

		/// <summary>
		/// Right nodes are built first because the left nodes are derived from their associated
		/// objects. Only right nodes subscribe to the match events, so all map bookkeeping runs
		/// from the right side.
		/// </summary>
		public IfcObjectMatcherDialogViewModel(Model model)
		{
			m_model = model;

			#region Populate RightMatchNodes

			// Теперь - правая модель
			foreach (MatchObject<object> matchObject in CreateMatchObjects(model, MatchState.Unmatched))
			{
				m_RightMatchNodes.Add(matchObject);
				// Привязываем к событиям
				matchObject.PropertyMatchAdded += ObjectPropertyMatchAdded;
				matchObject.PropertyMatchRemoved += ObjectPropertyMatchRemoved;
				matchObject.MatchRemoving += ObjectMatchRemoving;
			}

			#endregion

			#region Populate LeftMatchNodes

			// Теперь - левая модель
			foreach (MatchObject<object> matchObject in CreateMatchObjects(m_RightMatchNodes.Select(a => a.AssociatedObject as MeasurableObject).Where(a => a != null), MatchState.Unmatched))
			{
				// Only right nodes whose associated object is a MeasurableObject contribute a left
				// node; the left Material node comes from the XML file instead.
				m_LeftMatchNodes.Add(matchObject);
			}
			
			#endregion
		}

		/// <summary>
		/// Fills only the right tree. The left tree shows one entity at a time, through
		/// UpdateEntityTree.
		/// </summary>
		internal void PopulateTreeView()
		{
			foreach (MatchObject<object> rootNode in m_RightMatchNodes)
				RightTree.Children.Add(PropertyMatcherDialogTreeNodeViewModel.Create(rootNode, RightTree, null));
		}

		/// <summary>
		/// Shows in the left tree the first left entity matched to the root of the selected right
		/// node, climbing from a property or set up to its root. The left tree is emptied when that
		/// root has no match, and stays unchanged when no matcher node is selected.
		/// </summary>
		public void UpdateEntityTree()
		{
			PropertyMatcherDialogTreeNodeViewModel viewModel = RightTree.SelectedNode as PropertyMatcherDialogTreeNodeViewModel;
			if (viewModel != null)
			{
				MatchObject<object> matchedObject = viewModel.MatchObject;
				if (matchedObject != null)
				{
					if (matchedObject.MatchObjectType != MatchObjectType.RootObject)
						matchedObject = matchedObject.GetRoot();

					// Найдено совпадение
					MatchObject<object> leftEntity = matchedObject.MatchedObjects.FirstOrDefault();
					LeftTree.Children.Clear();
					if(leftEntity != null)
						LeftTree.Children.Add(new EntityTreeNodeViewModel(leftEntity, LeftTree, null));
				}
			}
		}

		/// <summary>
		/// Предлагает сохранить текущий набор сопоставлений в модель, если в наборе есть какие-либо изменения
		/// </summary>
		/// <param name="silentAccept">Признак немедленного согласия на сохранение</param>
		public void ProposeToSaveCurrentPropertyMapCollectionModifications(bool silentAccept = false)
		{
			// Does nothing when the clone is unmodified. On acceptance, the clone object itself is
			// stored at the selected index and written to file, so the model's list then holds the
			// very instance this view model keeps editing.
			if (m_currentPropertyMapsClone.IsModified)
			{
				DialogResult result = DialogResult.Yes;
				if (!silentAccept)
					result = MessageBox.Show("Существующий набор сопоставлений был изменен. Сохранить изменения?", "Изменение набора сопоставлений", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes)
				{
					m_model.AvailablePropertyMapCollections[m_selectedMapCollectionIndex] = m_currentPropertyMapsClone;
					m_model.AvailablePropertyMapCollections[m_selectedMapCollectionIndex].WriteToFile();
				}
			}
		}

		/// <summary>
		/// Makes the model's stored entry at the selected index current. Edits that exist only in
		/// the clone are included only if they were saved first.
		/// </summary>
		public void SetCurrentModelMapping()
		{
			m_model.CurrentPropertyMapCollection = m_model.AvailablePropertyMapCollections[m_selectedMapCollectionIndex];
		}

		/// <summary>
		/// Таблицы сопоставлений, доступные к использованию
		/// </summary>
		internal void InitPropertyMapCollectionList()
		{
			AvailableMapCollections = m_model.AvailablePropertyMapCollections;

			if (m_model.AvailablePropertyMapCollections.Count > 0)
			{
				// IndexOf yields -1 when the current collection is not in the list.
				SelectedMapCollectionIndex = m_model.AvailablePropertyMapCollections.IndexOf(m_model.CurrentPropertyMapCollection);
				// The setter returns early when the index is unchanged, which leaves the clone
				// null on a first call with -1; an empty collection is created for that case.
				if (m_currentPropertyMapsClone == null)
					m_currentPropertyMapsClone = new PropertyMapCollection();
			}
			else
			{
				// With no collections available, the clone is a fresh empty one, so the match
				// handlers still have somewhere to record maps.
				SelectedMapCollectionIndex = -1;
				m_currentPropertyMapsClone = new PropertyMapCollection();
			}
		}

		/// <summary>
		/// Возвращает узел представления цели сопоставления. Если сопоставление сопоставлением не является - возвращается null
		/// </summary>
		/// <param name="sourceTreeNode">Исходный узел представления</param>
		/// <param name="targetTreeNode">Целевой объект сопоставления</param>
		/// <returns>Объект-цель сопоставления или null, если сопоставление не разрешается</returns>
		protected override MatcherTreeNodeViewModel<object> GetDragTargetTreeNodeView(MatcherTreeNodeViewModel<object> sourceTreeNode, MatcherTreeNodeViewModel<object> targetTreeNode)
		{
			// An entity dropped on an entity targets that entity. An entity dropped on a property
			// or property set targets that node's root. A property can target only another
			// property. Every other combination yields null, the not-allowed result.
			MatchObject<object> sourceMatchObject = sourceTreeNode.MatchObject;
			MatchObject<object> targetObject = targetTreeNode.MatchObject;

			MatcherTreeNodeViewModel<object> targetTreeNodeView = null;
			
			if (sourceMatchObject.MatchObjectType == MatchObjectType.RootObject)	// Перетаскиваем сущность
			{
				// Попадание на сущность
				if (targetObject.MatchObjectType == MatchObjectType.RootObject)
					targetTreeNodeView = targetTreeNode;
												// Попадание на свойство /PropertySet
				else if (targetObject.MatchObjectType == MatchObjectType.Property || targetObject.MatchObjectType == MatchObjectType.PropertySet)
					targetTreeNodeView = targetTreeNode.Root as PropertyMatcherDialogTreeNodeViewModel;
			}
			else if (sourceMatchObject.MatchObjectType == MatchObjectType.Property && targetObject.MatchObjectType == MatchObjectType.Property)
				targetTreeNodeView = targetTreeNode;

			return targetTreeNodeView;
		}

		/// <summary>
		/// Only entities and single properties may start a drag; property sets and a null node may
		/// not. ItemDrag checks this before it starts a drag.
		/// </summary>
		public override bool NodeMatchIsAllowed(MatcherTreeNodeViewModel<object> sourceTreeNode)
		{
			return sourceTreeNode != null && 
				(sourceTreeNode.MatchObject.MatchObjectType == MatchObjectType.RootObject || sourceTreeNode.MatchObject.MatchObjectType == MatchObjectType.Property);
		}

		/// <summary>
		/// Applies the same rules as GetDragTargetTreeNodeView, redirecting an entity dropped on a
		/// property or set to that node's root. When the drag begins in the right tree, the pair is
		/// swapped, so the out values are ordered by tree rather than by drag direction. For
		/// example, a property dragged from right to left gives the left property as sourceObject
		/// and the right one as targetObject.
		/// </summary>
		protected override bool CanMatch(MatcherTreeNodeViewModel<object> sourceTreeNode, MatcherTreeNodeViewModel<object> targetTreeNode, out MatchObject<object> sourceObject, out MatchObject<object> targetObject)
		{
			targetObject = targetTreeNode.MatchObject;
			sourceObject = sourceTreeNode.MatchObject;
			bool result = false;
			switch(sourceObject.MatchObjectType)
			{
				case MatchObjectType.RootObject:
					if (targetObject.MatchObjectType == MatchObjectType.RootObject)
						result = true;
					else if (targetObject.MatchObjectType == MatchObjectType.Property || targetObject.MatchObjectType == MatchObjectType.PropertySet)
					{
						targetObject = targetObject.GetRoot();
						result = true;
					}
					break;

				case MatchObjectType.Property:
					if (targetObject.MatchObjectType == MatchObjectType.Property)
						result = true;
					break;
			}

			// ПРАВЫЙ СЛЕВУ, ЛЕВЫЙ СПРАВА :-)
			if (sourceTreeNode.TreeView == RightTree)
			{
				MatchObject<object> tmpMapObject = sourceObject;
				sourceObject = targetObject;
				targetObject = tmpMapObject;
			}
			// ПРАВЫЙ СЛЕВУ, ЛЕВЫЙ СПРАВА :-)

			return result;
		}

		/// <summary>
		/// Right-side nodes: every MeasurableObject of the model with its property sets,
		/// deduplicated. One Material node is added listing the model's materials of exactly type
		/// Material, made distinct by MaterialComparer; it is left out when there are none.
		/// </summary>
		private IEnumerable<MatchObject<object>> CreateMatchObjects(Model source, MatchState state)
		{
			List<MatchObject<object>> matchObjects = new List<MatchObject<object>>();

			// Добавляем справочник существующих объектов
			foreach (MeasurableObject currentObject in source.Objects<MeasurableObject>())
				matchObjects.Add(MatchObjectCreator<object>.CreateMatchObject(currentObject, state));

			// Убираем дубликаты
			// Убираем объекты без типа
			matchObjects = MatchObjectOperations<List<MatchObject<object>>, object>.SelectUniqObjects(matchObjects, true);

			// The GetType() equality check excludes subclasses of Material.
			List<Material> uniqMaterials = source.Objects<Material>().Where(a => a.GetType() == typeof(Material)).Distinct(new MaterialComparer()).ToList();
			if (uniqMaterials.Any())
			{
				MatchObject<object> materialProposition = new MatchObject<object>("Material", state);
				materialProposition.MatchType = MatchType.OneToMany;	// Подразумевается создание нескольких объектов-материалов из одного подходящего
				foreach (Material material in uniqMaterials)
					materialProposition.Properties.Add(material.Name, material, MatchType.OneToMany);

				matchObjects.Add(materialProposition);
			}

			// Return accumulated objects
			return matchObjects;
		}

		/// <summary>
		/// Left-side nodes: one per object, named by its class map's DisplayAs name or else its
		/// type name. Each has one child per property, shown under its DisplayName, whose
		/// associated object is the property's Name string; that string is the key the stored
		/// property maps use.
		/// </summary>
		private IEnumerable<MatchObject<object>> CreateMatchObjects(IEnumerable<BaseObject> source, MatchState state)
		{
			List<MatchObject<object>> matchObjects = new List<MatchObject<object>>();

			// Добавляем справочник существующих объектов
			foreach (BaseObject currentObject in source)
			{
				MatchObject<object> newMatcher = new MatchObject<object>(currentObject.ClassMap.DisplayAs != null ? currentObject.ClassMap.DisplayAs.Name : currentObject.GetType().Name, state);
				newMatcher.MatchType = MatchType.OneToMany;	// Подразумевается создание нескольких объектов одного типа!
				foreach (LorreVan.Property currentProperty in currentObject.Properties)
					newMatcher.Properties.Add(currentProperty.DisplayName, currentProperty.Name, MatchType.OneToMany);
				matchObjects.Add(newMatcher);
			}

			// Добавляем материалы как объекты
			XmlDocument propertiesXmlDoc = new XmlDocument();
			// With XmlResolver set to null, external resources the document refers to, such as a
			// DTD, are not fetched.
			propertiesXmlDoc.XmlResolver = null;
			propertiesXmlDoc.Load(AppProperties.ObjectsPropertiesXmlFilePath);
			// Takes every child element of any materials element. Elements without a non-empty
			// description attribute are skipped, and Distinct collapses repeats; for example,
			// descriptions A, empty, A and B give A and B.
			XmlNodeList materialDescriptions = propertiesXmlDoc.SelectNodes("//materials/*");
			List<string> descriptionsEnum = new List<string>();

			if (materialDescriptions != null)
			{
				foreach (XmlElement description in materialDescriptions)
				{
					string descrString = description.GetAttribute("description");
					
					// Записываем только в том случае, если в элементе есть атриут description
					if (!string.IsNullOrEmpty(descrString))
						descriptionsEnum.Add(descrString);
				}
			}

			descriptionsEnum = descriptionsEnum.Distinct().ToList();

			// Если список непустой, добавляем материалы
			if (descriptionsEnum.Any())
			{
				MatchObject<object> materialProposition = new MatchObject<object>("Material", state);
				materialProposition.MatchType = MatchType.OneToOne;
				// These children carry no associated object; they are looked up and mapped by name
				// alone.
				foreach (string materialName in descriptionsEnum)
					materialProposition.Properties.Add(materialName, null, MatchType.OneToMany);

				matchObjects.Add(materialProposition);
			}

			// Return accumulated objects
			return matchObjects;
		}

		/// <summary>
		/// Убирает сопоставление для всех свойств объекта
		/// </summary>
		/// <param name="treeNode">Элемент для просмотра</param>
		internal void ClearAllMatchesForObject(PropertyMatcherDialogTreeNodeViewModel treeNode)
		{
			if (treeNode != null)
			{
				MatchObject<object> projectModel = treeNode.MatchObject;
				// Only roots are handled; properties inside the sets below the root are cleared
				// too.
				if (projectModel != null && projectModel.MatchObjectType == MatchObjectType.RootObject)
				{
					// Со всех свойств убираем проекцию
					ClearPropertyMatches(projectModel);
				}
			}
		}

		/// <summary>
		/// Recurses through property sets and composite sets, so every Property at any depth loses
		/// its match by being paired with null. The root's own entity match stays.
		/// </summary>
		private void ClearPropertyMatches(MatchObject<object> container)
		{
			foreach (MatchObject<object> matchProperty in container.Properties)
				if (matchProperty.MatchObjectType == MatchObjectType.Property)
					SetMatchingEntity(matchProperty, null, true);
				else
					ClearPropertyMatches(matchProperty);
		}

		#region Override events handlers

		/// <summary>
		/// Records a user-made match as a map in the clone. Here e.MatchedObject is the right-tree
		/// node and e.ChangedMatch the left one, as the casts show. A match on a property set has
		/// no PropertyTreeNodeViewModel and records nothing. A match whose right object is a
		/// MaterialCollection records a material map under the left material's name, holding the
		/// right material's name and type name.
		/// </summary>
		protected override void ObjectPropertyMatchAdded(object sender, MatchObjectChangeEventArgs<object> e)
		{
			if (m_reactOnPropertyMatchEvents)
			{
				BaseRoot rootObject = e.MatchedObject.GetRoot().AssociatedObject as BaseRoot;
				if (!(e.MatchedObject.AssociatedObject is MaterialCollection))
				{
					PropertyTreeNodeViewModel propertyViewModel = GetViewModel(e.MatchedObject) as PropertyTreeNodeViewModel;
					if (propertyViewModel != null)	// Это свойство, а не PropertySet
					{
						// The unit overwrite is read only once, at the moment the match is made.
						PropertyMapInfo map = new PropertyMapInfo(e.ChangedMatch.GetRoot().Name, e.ChangedMatch.AssociatedObject as string, e.MatchedObject.AssociatedObject as SimpleProperty, rootObject, propertyViewModel.UnitOverwrite);
						m_currentPropertyMapsClone.AddPropertyMap(map);
					}
				}
				else
				{
					MaterialMapInfo map = new MaterialMapInfo(e.MatchedObject.Name, e.MatchedObject.AssociatedObject.GetType().Name);
					m_currentPropertyMapsClone.AddMaterialMap(e.ChangedMatch.Name, map);
				}
			}
		}

		/// <summary>
		/// Mirror of ObjectPropertyMatchAdded: drops the property map keyed by the left root name,
		/// the left property name and the right root object, or else the material map for the left
		/// material's name.
		/// </summary>
		protected override void ObjectPropertyMatchRemoved(object sender, MatchObjectChangeEventArgs<object> e)
		{
			if (m_reactOnPropertyMatchEvents)
			{
				if (!(e.MatchedObject.AssociatedObject is MaterialCollection))
					m_currentPropertyMapsClone.RemovePropertyMap(e.ChangedMatch.GetRoot().Name, e.ChangedMatch.AssociatedObject as string, e.MatchedObject.GetRoot().AssociatedObject as BaseObject);
				else
					m_currentPropertyMapsClone.RemoveMaterialMap(e.ChangedMatch.Name, e.MatchedObject.AssociatedObject as MaterialCollection);
			}
		}

		/// <summary>
		/// Asks for confirmation before a right node loses or replaces its entity match while any
		/// of its properties are matched, since the prompt warns that those property matches are
		/// removed with it. Answering No sets Cancel; with no matched properties, the removal goes
		/// through without a prompt.
		/// </summary>
		protected override void ObjectMatchRemoving(object sender, RemoveMatchObjectCancelEventArgs<object> e)
		{
			bool accepted = false;
			DialogResult result = DialogResult.Yes;
			
			// Если нет ни одного сопоставления у свойств, то просто принимаем
			if (e.MatchedObject.MatchedPropertiesCount == 0)
				accepted = true;

			if(!accepted)
				result = MessageBox.Show("Вы собираетесь заменить или удалить сопоставленный тип для данного объекта. Это приведет к удалению всех сопоставлений свойств данного объекта. Вы уверены, что хотите продолжить?", "Замена типа объекта", MessageBoxButtons.YesNo);

			if (result != DialogResult.Yes)
				e.Cancel = true;
		}

		#endregion

		/// <summary>
		/// Вспомогательный класс для создания объектов сопоставления на основе объектов сущностей и их свойств
		/// </summary>
		/// <typeparam name="TAssocObj"></typeparam>
		private static class MatchObjectCreator<TAssocObj> where TAssocObj : class
		{
			/// <summary>
			/// Builds a right-side root named by the object's type name and holding the object
			/// itself, with one PropertySet child for each set returned by
			/// AbstractPropertySetCollection.
			/// </summary>
			internal static MatchObject<TAssocObj> CreateMatchObject(MeasurableObject baseObject, MatchState defaultState)
			{
				MatchObject<TAssocObj> partition = new MatchObject<TAssocObj>(baseObject.GetType().Name, defaultState, null, baseObject as TAssocObj);
				// PropertySets
				foreach (AbstractPropertySet propertySet in new AbstractPropertySetCollection(baseObject, true))
					AddPropertySet(propertySet, partition);
				return partition;
			}

			private static MatchObject<TAssocObj> CreateMatchObject(AbstractPropertySet propertySet, MatchObject<TAssocObj> container, MatchState defaultState)
			{
				MatchObject<TAssocObj> partition = new MatchObject<TAssocObj>(propertySet.Name, defaultState, null, propertySet as TAssocObj, MatchObjectType.PropertySet);
				// CreateMatchObject adds the set to the container, so AddPropertySet does not add
				// it again.
				container.Properties.Add(partition);	// Устанавливается родитель
				// Properties
				foreach (AbstractProperty currentProperty in propertySet)
					AddProperty(currentProperty, partition);
				return partition;
			}

			/// <summary>
			/// Composite properties become PropertySet-typed nodes, so ClearPropertyMatches
			/// descends into them and they cannot be matched as single properties.
			/// </summary>
			private static MatchObject<TAssocObj> CreateMatchObject(CompositeProperty complexProperty, MatchObject<TAssocObj> container, MatchState defaultState)
			{
				MatchObject<TAssocObj> partition = new MatchObject<TAssocObj>(complexProperty.Name, defaultState, null, complexProperty as TAssocObj, MatchObjectType.PropertySet);
				container.Properties.Add(partition);

				foreach (AbstractProperty currentProperty in complexProperty.NestedPropertySet)
					AddProperty(currentProperty, partition);
				return partition;
			}

			private static void AddPropertySet(AbstractPropertySet propertySet, MatchObject<TAssocObj> container)
			{
				CreateMatchObject(propertySet, container, container.DefaultState);
			}

			private static void AddProperty(AbstractProperty property, MatchObject<TAssocObj> container)
			{
				if (property is SimpleProperty)
				{
					SimpleProperty simpleProperty = property as SimpleProperty;
					// Simple properties with a null Value are left out entirely, so they can never
					// be matched; for the others, the stored value is the Value's ToString.
					if ((property as SimpleProperty).Value != null)
					{
						MatchObject<TAssocObj> childMatchObject = new MatchObject<TAssocObj>(simpleProperty.Name, container.DefaultState, simpleProperty.Value.ToString(), property as TAssocObj, MatchObjectType.Property);
						container.Properties.Add(childMatchObject);
					}
				}
				else if (property is CompositeProperty)
				{
					CreateMatchObject(property as CompositeProperty, container, container.DefaultState);
				}
			}
		}
	}
}

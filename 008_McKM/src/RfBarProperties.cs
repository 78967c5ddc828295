/*
 * Builds the property-panel entries for one reinforcement bar and keeps them in step with the
 * bar's state. Each entry is created once in the constructor, with lambdas or method groups that
 * read from and write to the owning RfBarInstance. The entries are then registered in an ordered
 * name-keyed dictionary. UpdateDependedProperties recalculates read-only flags, visibility, value
 * lists and display names from the owner. It runs at the end of construction and again on every
 * GetProperties call, so the panel reflects changes made elsewhere. A shared listener object is
 * created lazily and handed to the entries on the first AddPropertiesListener call.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM
{
	/// <summary>
	/// All entry fields are readonly, so the set of entries is fixed after construction; later
	/// updates change only their visibility, editability, value lists and display names.
	/// </summary>
	public class RfBarProperties
	{
		#region Fields
		public readonly RfBarInstance m_owner;
		public readonly RfAnkersProperties m_ankersProperties;

		public readonly RfMcPropertyRef m_cutModeProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType> m_viewProperty;
		public readonly RfBoolProperty m_showProtectiveLayerProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfProjectionView> m_projectionProperty;
		public readonly RfStringProperty m_protectionLayerProperty;
		public readonly RfBoolProperty m_protLayerFromCenter;
		public readonly RfStringProperty m_bendRadiusProperty;
		public readonly RfDoubleProperty m_calcMassProperty;
		public readonly RfStringProperty m_strLengthProperty;
		public readonly RfDoubleProperty m_sectionAreaProperty;
		public readonly RfDoubleProperty m_totalSecAreaProperty;
		public readonly RfStringProperty m_reqPositionProperty;
		public readonly RfDoubleProperty m_specLengthProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfBarMarkType> m_markTypeProperty;
		public readonly RfExclusiveCollectionProperty<string> m_barType;
		public readonly RfBoolProperty m_includeInSpecificationProperty;

		public readonly RfStringProperty m_designationProperty;
		public readonly RfExclusiveCollectionProperty<string> m_standardProperty;
		public readonly RfExclusiveCollectionProperty<string> m_classProperty;
		public readonly RfExclusiveCollectionProperty<double> m_diameterProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfCalculationMode> m_considerProperty;


		/// <summary>
		/// Stays null until the first AddPropertiesListener call; after that one instance is shared
		/// by every RfDynamicProperty entry that was in the dictionary at that moment.
		/// </summary>
		RfPropertiesListeners m_listeners;

		/// <summary>
		/// Keyed by each entry's Name; the order of registration in InitDynamicProperties is the
		/// order in which GetProperties returns the values.
		/// </summary>
		readonly OrderedDictionary<string, McDynamicProperty> m_dicDynamicProperties = new OrderedDictionary<string, McDynamicProperty>();

		#endregion Fields

		#region Constructors
		public RfBarProperties(RfBarInstance owner)
		{
			// With a null owner the constructor logs and stops early, so every readonly field,
			// including m_owner, stays null.
			if (owner == null)
			{
				KmUtil.DbgErrMsg("owner is null");
				return;
			}

			m_owner = owner;
			m_ankersProperties = new RfAnkersProperties(owner);

			string viewParams = Resources.Strings.View;

			
			// параметры вида
			
			m_cutModeProperty = new RfMcPropertyRef("CutMode", viewParams, m_owner.DbEntity.ObjectProperties.GetProperty("CutAcElements"));
			// The offered projections exclude Back (see GetActualProjectionViews); the getter
			// reads owner.Projection on each call, so it always shows the live value.
			m_projectionProperty = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>("Projection", Resources.Strings.Projection, viewParams, GetActualProjectionViews(), () => owner.Projection, owner.SetProjectionView);
			m_projectionProperty.SetExtendedAtributes(ExAttributesProperties.PositionLeft);
			
			// Starts with every localized view type; UpdateDependedProperties at the end of the
			// constructor narrows this to the views valid for the current projection.
			m_viewProperty = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>("View", Resources.Strings.View, viewParams, GetLocalizedViewTypes(), () => owner.View, owner.SetView);
			m_showProtectiveLayerProperty = new RfBoolProperty("ShowProtectiveLayer", Resources.Strings.Rf_ShowProtectiveLayer, viewParams, () => owner.ShowProtectiveLayer, owner.SetShowProtectiveLayer);
			
			
			string parameters = Resources.Strings.Parameters;

			//параметры защитного слоя
			m_protectionLayerProperty = new RfStringProperty("rfProtLayer", Resources.Strings.Rf_ProtectiveLayer, parameters, () => owner.StrProtectiveLayer, owner.SetStrProtectiveLayer);
			m_protectionLayerProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_protLayerFromCenter = new RfBoolProperty("rfProtLayerFromC", Resources.Strings.Rf_ProtLayerFromCenter, parameters, ()=> owner.ProtLayerFromCenter, owner.SetProtectiveLayerFromCenter);

			//параметры изгиба
			m_bendRadiusProperty = new RfStringProperty("rfStrBendRadius", Resources.Strings.Rf_BendingRadius, parameters, () => owner.StrBendRadius, owner.SetStrBendRadius);
			m_bendRadiusProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_calcMassProperty = new RfDoubleProperty("rfCalcMass", Resources.Strings.Mass, parameters, () => owner.CalculatedMass);
			
			//остальные параметры
			m_strLengthProperty = new RfStringProperty("rfBarStrLength", Resources.Strings.Length, parameters, () => owner.StrLength, (value) =>
			                                                                                                                       	{
			                                                                                                                       		// The flag is static on RfBarInstance, so it is
			                                                                                                                       		// shared by all bars, and it is set whether or not
			                                                                                                                       		// SetStrLength reports success.
			                                                                                                                       		bool res = owner.SetStrLength(value);
			                                                                                                                       		// При любом конце редактирования считаем 
			                                                                                                                       		// что длина задана пользователем:
			                                                                                                                       		RfBarInstance.s_bLengthInitByUser = true;
			                                                                                                                       		return res;
			                                                                                                                       	});
			m_strLengthProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_specLengthProperty = new RfDoubleProperty("rfSpecLng", Resources.Strings.ObjPropLenInBOM, parameters, owner.GetSpecCalcLength, owner.SetSpecLength);
			// The spec length display name is changed later by UpdateProjectProperties, which
			// appends a running-meters suffix when needed.
			m_specLengthProperty.RemoveExtendedAttribute(ExAttributesProperties.HasSecondDisplayValue);
			m_sectionAreaProperty = new RfDoubleProperty("SectionArea", Resources.Strings.SecAreaSM_SQ, parameters, owner.GetSectionArea, null);
			// Unlike the other entries, this value does not come from the owner alone; it sums the
			// section areas of every bar in the current selection.
			m_totalSecAreaProperty = new RfDoubleProperty("SectionAreaTotal", Resources.Strings.TotalSecArea, parameters, GetAllSelectedArea, null);
			string reqPosCategory = Resources.Strings.Requisites;
			m_reqPositionProperty = new RfStringProperty("prtpos", Resources.Strings.Position, reqPosCategory, owner.GetPartPosition, owner.SetPartPosition);
			m_reqPositionProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_markTypeProperty = new RfExclusiveLocalizedCollectionProperty<RfBarMarkType>("MarkType", Resources.Strings.Rf_TypeOfDesignation, reqPosCategory, GetLocalizedMarkTypes(), () => owner.MarkType, owner.SetMarkType);
			// The value list starts as null and is filled from the meta object's specification
			// types in UpdateProjectProperties.
			m_barType = new RfExclusiveCollectionProperty<string>("rfObjType", Resources.Strings.Type, reqPosCategory, null, owner.GetObjType, owner.SetObjType);
			m_includeInSpecificationProperty = new RfBoolProperty("rfUseInSpec", Resources.Strings.Rf_IncludeInSpecification, reqPosCategory, () => owner.UseInSpecification, owner.SetUseInSpecification);
			
			//категория "Арматура"
			string armatureCategory = Resources.Strings.Rf_Armature;
			m_designationProperty = new RfStringProperty("Designation", Resources.Strings.Designation, armatureCategory, owner.GetName, null);
			// The standard, class and diameter entries start without value lists;
			// UpdateDependedProperties and UpdateGostDependedProperties fill them from the
			// standards table.
			m_standardProperty = new RfExclusiveCollectionProperty<string>("barStandard", Resources.Strings.Standard, armatureCategory, null, () => owner.Standard, owner.SetStandard);
			m_standardProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_classProperty = new RfExclusiveCollectionProperty<string>("barClass", Resources.Strings.Class, armatureCategory, null, () => owner.StandardClass, owner.SetStandardClass);
			m_classProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_diameterProperty = new RfExclusiveCollectionProperty<double>("barDiameter", Resources.Strings.Diameter, armatureCategory, null, () => owner.Diameter, owner.SetDiameterByGost);
			m_diameterProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);

			//categoryparameters
			string calcProperties = Resources.Strings.Rf_CalculationParameters;
			m_considerProperty = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>("rfCalcMode", Resources.Strings.Consider, calcProperties, GetLocalizedCalculationModes(), () => owner.CalculationMode, owner.SetCalculationMode);
			m_considerProperty.AddExtendedAttribute(ExAttributesProperties.PositionLeft);
			m_considerProperty.RemoveExtendedAttribute(ExAttributesProperties.HasSecondDisplayValue);

			// Registration comes first, then the dependent update, so the first display already
			// has correct visibility, read-only states and value lists.
			InitDynamicProperties();
			UpdateDependedProperties();
		}
		#endregion Constructors

		#region Methods
		void AddProperty(McDynamicProperty property)
		{
			// Assigning through the indexer means a later entry with the same Name replaces the
			// earlier one instead of throwing.
			m_dicDynamicProperties[property.Name] = property;
		}

		void AddProperties(IEnumerable<McDynamicProperty> props)
		{
			foreach (McDynamicProperty prop in props)
				AddProperty(prop);
		}

		/// <summary>
		/// The call order sets the order of GetProperties; the anchor entries are inserted between
		/// the specification flag and the calculation mode, and any of them sharing a name with an
		/// earlier entry overwrites it.
		/// </summary>
		void InitDynamicProperties()
		{
			
			AddProperty(m_designationProperty);
			AddProperty(m_standardProperty);
			AddProperty(m_classProperty);
			AddProperty(m_diameterProperty);
			
			AddProperty(m_protectionLayerProperty);
			AddProperty(m_protLayerFromCenter);
			AddProperty(m_bendRadiusProperty);

			AddProperty(m_calcMassProperty);
			
			AddProperty(m_strLengthProperty);
			
			AddProperty(m_specLengthProperty);

			AddProperty(m_sectionAreaProperty);
			AddProperty(m_totalSecAreaProperty);
			AddProperty(m_cutModeProperty);
			AddProperty(m_projectionProperty);
			AddProperty(m_viewProperty);
			AddProperty(m_showProtectiveLayerProperty);
			
			AddProperty(m_reqPositionProperty);
			AddProperty(m_markTypeProperty);
			AddProperty(m_barType);

			AddProperty(m_includeInSpecificationProperty);

			
			AddProperties(m_ankersProperties.GetDynamicProperties());
			
			AddProperty(m_considerProperty);
		}
		#endregion Methods

		#region Members

		#region Helpers
		/// <summary>
		/// Only ids that resolve to RfBarInstance contribute; other objects give null and are
		/// skipped, and an empty selection returns 0. Example: bars of 0.785 and 1.131 plus one
		/// non-bar object give 1.916.
		/// </summary>
		public static double GetAllSelectedArea()
		{
			List<McObjectId> selSet = McObjectManager.SelectionSet.CurrentSelection;
			double res = 0;
			RfBarInstance obj;
			foreach (var id in selSet)
			{
				obj = id.GetObjectOfType<RfBarInstance>();
				if (obj != null) res += obj.GetSectionArea();
			}
			return res;
		}
		#endregion Helpers

		/// <summary>
		/// Update properties read only condition, browsable state and others
		/// </summary>
		public void UpdateDependedProperties()
		{
			// The length text is editable only while the owner reports that its length can be set.
			m_strLengthProperty.SetReadOnly(!m_owner.IsLengthSettable);

			// Designation and cut mode are shown only when the owner is in in-place mode.
			m_designationProperty.SetBrowsable(m_owner.InPlaceMode);
			m_cutModeProperty.SetBrowsable(m_owner.InPlaceMode);
			
			// Protective-layer entries are hidden for rounded node bends regardless of the
			// placement mode, and also for the placement modes checked next.
			bool hideProtLayParams = m_owner.NodeBend == RfBarInstance.NodeBendMode.Rounding;

			//Не отображаем защиту для закладных, точек привязки или скоб:
			bool isAttachment = (m_owner.PlaceMode == RfBarInstance.BarPlaceMode.Clamp) || (m_owner.PlaceMode == RfBarInstance.BarPlaceMode.Pin) || (m_owner.PlaceMode == RfBarInstance.BarPlaceMode.Staple);
			hideProtLayParams |= isAttachment;
			m_showProtectiveLayerProperty.SetBrowsable(!hideProtLayParams);
			m_protectionLayerProperty.SetBrowsable(!hideProtLayParams);
			m_protLayerFromCenter.SetBrowsable(!hideProtLayParams);

			// If no standards are loaded, the list is empty and the standard entry becomes
			// read-only.
			string[] gostsArray = RfBarGost.Gosts;

			m_standardProperty.SetValuesList(gostsArray);
			m_standardProperty.SetReadOnly(gostsArray.Length == 0);
			// The class and diameter lists depend on the standard, so they are refreshed only
			// after the standard list has been set.
			UpdateGostDependedProperties();
			
			UpdateViewsList();
			UpdateProjectProperties();

			RfMetaObject meta = m_owner.RfMetaObj;
			// Without a meta object, the visibility of the include-in-specification entry is left
			// as it was.
			if (meta != null)
			{
				m_includeInSpecificationProperty.SetBrowsable(!meta.HasCustomCount);
			}
		}

		void UpdateProjectProperties()
		{
			RfMetaBar metaBar = m_owner.RfMetaObj;

			if (metaBar != null)
			{
				m_barType.SetValuesList(metaBar.GetAllSpecificationTypes());
				// Example: with ByRunningMeters the name becomes the BOM length label followed by
				// ", " and the running-meters label; any other mode uses the bare label. The name
				// is rebuilt from the base string each time, so the suffix is never doubled.
				string suffix = metaBar.CalcMode == RfCalculationMode.ByRunningMeters ? ", " + Resources.Strings.Rf_MP : "";
				m_specLengthProperty.SetDisplayName(Resources.Strings.ObjPropLenInBOM + suffix);
			}
		}

		public void UpdateGostDependedProperties()
		{
			RfBarGost gc;
			// The boolean result is not used; success is judged only by whether gc came back
			// non-null.
			RfBarGost.TryGetGost(m_owner.Standard, out gc);
			// Both conditions must hold: the standard must be known and must contain the owner's
			// current class. Otherwise class and diameter are locked and their previous value
			// lists are left unchanged.
			if (gc != null && gc.ContainsGostClass(m_owner.StandardClass))
			{
				m_classProperty.SetReadOnly(false);
				m_classProperty.SetValuesList(gc.GostClasses);
				m_diameterProperty.SetReadOnly(false);
				// Diameters are listed for the owner's current class only, in the order
				// GetSortedDiameters returns.
				m_diameterProperty.SetValuesList(gc.GetSortedDiameters(m_owner.StandardClass));
			}
			else
			{
				m_classProperty.SetReadOnly(true);
				m_diameterProperty.SetReadOnly(true);
			}
		}

		public void UpdateViewsList()
		{
			m_viewProperty.SetValuesDictionary(GetActualBarViewTypes());
		}

		SortedDictionary<RfBarInstance.ViewType, string> GetActualBarViewTypes()
		{
			SortedDictionary<RfBarInstance.ViewType, string> dic = GetLocalizedViewTypes();	
			SortedDictionary<RfBarInstance.ViewType, string> res = new SortedDictionary<RfBarInstance.ViewType, string>();

			string localName;
			// Keeps only the views allowed for the current projection that also have a localized
			// name; the SortedDictionary orders the result by enum value, not by the order
			// GetViewsForProjection returns.
			foreach (RfBarInstance.ViewType item in RfBarInstance.GetViewsForProjection(m_owner.Projection))
			{
				if (dic.TryGetValue(item, out localName))
					res[item] = localName;
			}
			
			return res;
		}

		SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
		{
			SortedDictionary<RfProjectionView, string> views = GetLocalizedProjectionViews();
			// Works because GetLocalizedProjectionViews builds a new dictionary on each call, so
			// removing Back here does not affect other callers.
			views.Remove(RfProjectionView.Back);
			return views;
		}

		#region Global - use to deal with sendKeys each time user end editing propery

		/// <summary>
		/// Добавляет слушателя, который будет уведомлен, если какое-либо из свойств было изменено пользователем
		/// </summary>
		/// <param name="listener">Слушатель свойствв</param>
		public bool AddPropertiesListener(IMcDynamicProperties listener)
		{
			// Lazy initialization
			if (m_listeners == null)
			{
				// The listener object is attached only to entries already registered that are
				// RfDynamicProperty; entries of other types are left without it.
				m_listeners = new RfPropertiesListeners(m_owner);
				foreach (var item in m_dicDynamicProperties.Values)
				{
					if (item is RfDynamicProperty)
						((RfDynamicProperty)item).SetPropertiesListeners(m_listeners);
				}
			}
			// Returns whatever RfPropertiesListeners.AddListener reports for this listener.
			return m_listeners.AddListener(listener);
		}

		/// <summary>
		/// Очищает всех слушателей
		/// </summary>
		public void ClearPropertiesListeners()
		{
			// Before the first listener is added there is nothing to clear, so the call does
			// nothing.
			if (m_listeners != null)
				m_listeners.ClearListeners();
		}

		#endregion

		public ICollection<McDynamicProperty> GetProperties()
		{
			// Refreshing before returning means each panel rebuild sees the owner's current state;
			// the returned collection is the dictionary's live value view.
			UpdateDependedProperties();
			return m_dicDynamicProperties.Values;
		}

		public McDynamicProperty GetProperty(string name)
		{
			// The first six names create a new entry on each call; it is not stored in the
			// dictionary and never receives the shared listeners. The names rfSpecLng and
			// rfObjType refresh the project-dependent entries and then fall through to the normal
			// lookup. Unknown names return null.
			switch (name)
			{
				case "Name":
				case "Info":
					return new RfStringProperty("Name", Resources.Strings.StrName, "", m_owner.GetName, null);

				case "rfMarkValue":
					return new RfStringProperty("rfMarkValue", "Mark Name", "", m_owner.GetMarkName, null);

				case "rfSecMarkValue":
					return new RfStringProperty("rfSecMarkValue", "Mark Name Second", "", m_owner.GetSecondMarkName, null);

				case "rfMassPerUnit":
					return new RfDoubleProperty("rfMassPerUnit", "М.П.", "", () => m_owner.MassPerUnit, null);

				case "rfBarLng":
					return new RfDoubleProperty("rfBarLng", Resources.Strings.Length, "", () => m_owner.GetLength(), null);
				
				case "rfUseSyncGeom":
					return new RfBoolProperty("rfUseSyncGeom", Resources.Strings.SyncGeom, "", () => m_owner.GetSyncGeom(), (value) => m_owner.SetSyncGeom(value));
				
				case "rfSpecLng":
				case "rfObjType":
					UpdateProjectProperties();
					break;
			}

			McDynamicProperty res;
			return m_dicDynamicProperties.TryGetValue(name, out res) ? res : null;
		}

		/// <summary>
		/// A new dictionary is built on each call, so callers may change it without affecting later
		/// results.
		/// </summary>
		public static SortedDictionary<RfBarInstance.ViewType, string> GetLocalizedViewTypes()
		{
			SortedDictionary<RfBarInstance.ViewType, string> dic = new SortedDictionary<RfBarInstance.ViewType, string>();
			dic.Add(RfBarInstance.ViewType.Line, Resources.Strings.Line);
			dic.Add(RfBarInstance.ViewType.Fill, Resources.Strings.Fill);
			dic.Add(RfBarInstance.ViewType.AxisContour, Resources.Strings.ContourWithAxis);
			dic.Add(RfBarInstance.ViewType.Sketch, Resources.Strings.Outline);
			dic.Add(RfBarInstance.ViewType.SimpleContour, Resources.Strings.Rf_ContourWithoutAxis);

			return dic;
		}

		public static SortedDictionary<RfProjectionView, string> GetLocalizedProjectionViews()
		{
			SortedDictionary<RfProjectionView, string> dic = new SortedDictionary<RfProjectionView, string>();
			dic.Add(RfProjectionView.Front, Resources.Strings.ViewOrientName_Front);
			dic.Add(RfProjectionView.Back, Resources.Strings.ViewOrientName_Rear);
			dic.Add(RfProjectionView.Section, Resources.Strings.Section);

			dic.Add(RfProjectionView.Left, Resources.Strings.ViewOrientName_Left);
			dic.Add(RfProjectionView.Right, Resources.Strings.ViewOrientName_Right);

			dic.Add(RfProjectionView.Below, Resources.Strings.ViewOrientName_Bottom);
			dic.Add(RfProjectionView.Above, Resources.Strings.ViewOrientName_Top);
			
			return dic;
		}

		public static SortedDictionary<RfBarMarkType, string> GetLocalizedMarkTypes()
		{
			return new SortedDictionary<RfBarMarkType, string>
			       	{
			       		{RfBarMarkType.None, Resources.Strings.None},
			       		{RfBarMarkType.NotePosition, Resources.Strings.Position},
			       		{RfBarMarkType.NoteDiameterClass, Resources.Strings.Rf_DiameterClass},
			       		{RfBarMarkType.NoteDiameterClassLength, Resources.Strings.Rf_DiameterClassLength},
			       		{RfBarMarkType.NotePositionDiameterClass, Resources.Strings.Position + " / " + Resources.Strings.Rf_DiameterClass}			       		
			       	};
		}

		public static SortedDictionary<RfCalculationMode, string> GetLocalizedCalculationModes()
		{
			return new SortedDictionary<RfCalculationMode, string>
			       	{
			       		{RfCalculationMode.BySeparatePosition, Resources.Strings.BySeparatePosition},
			       		{RfCalculationMode.ByRunningMeters, Resources.Strings.ByRunningMeters}
			       	};
		}

		#endregion Members
	}
}

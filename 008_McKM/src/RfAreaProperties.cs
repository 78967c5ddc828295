/*
 * Builds the named, categorized set of editable properties for one area instance, where each
 * property reads and writes the owner through delegates supplied at construction. The constructor
 * creates the top-level properties plus one nested group per distribution direction, then
 * registers all of them in an ordered dictionary keyed by property name. GetProperties refreshes
 * visibility, read-only state and choice lists through UpdateDependedProperties before returning
 * them, so callers see values that match the owner's current state. GetProperty looks a property
 * up by name, with one name answered by a hidden property built on demand.
 */
namespace McKM
{
	#region Usings

	using System.Collections.Generic;

	using Pelvira;
	using Pelvira.Symbols;

	using McKM.Resources;

	#endregion

	public class RfAreaProperties
	{
		#region Fields

		/// <summary>
		/// The instance whose getters and setters every property in this class delegates to.
		/// </summary>
		public readonly RfAreaInstance m_owner;
		public readonly RfBoolProperty m_showVerticalDistrib;
		public readonly RfBoolProperty m_showHorizontalDistrib;
		public readonly RfExclusiveLocalizedCollectionProperty<bool> m_distributionPriority;
		public readonly RfDoubleProperty m_barOverhang;
		public readonly RfBoolProperty m_showReinfBorder;
		public readonly RfBoolProperty m_showFormworkBorder;
		public readonly RfExclusiveLocalizedCollectionProperty<RfProjectionView> m_projectionProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfPresentationMode> m_presentationProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType> m_barViewProperty;
		public readonly RfMcPropertyRef m_cutModeProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfCalculationMode> m_considerProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfDistributionMarkFlags> m_typeDesignationProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfDistributionMarkType> m_markNoteTypeProperty;
		public readonly RfStringProperty m_partPosition;
		public readonly RfBoolProperty m_useInSpecProperty;

		/// <summary>
		/// Per-direction groups. Horizontal is built with index 1 and vertical with index 0, so
		/// their property names get different suffixes and do not collide in the shared dictionary.
		/// </summary>
		private readonly InnerDistributionProperties m_horizontalDistrProperties;
		private readonly InnerDistributionProperties m_verticalDistrProperties;
		/// <summary>
		/// Filled by InitProperties, so its insertion order is the order in which GetProperties
		/// returns the properties.
		/// </summary>
		private readonly OrderedDictionary<string, McDynamicProperty> m_dicDynamicProperties = new OrderedDictionary<string, McDynamicProperty>();

		#endregion

		#region Constructors

		public RfAreaProperties(RfAreaInstance owner)
		{
			m_owner = owner;

			var distributionCategory = Strings.Rf_Armature;
			// The setter is a method group, so it stays bound to the VerticalDistrib object that
			// exists at this moment. The getter lambda reads VerticalDistrib again on every call.
			m_showVerticalDistrib = new RfBoolProperty(@"showVerticalDistrib", Strings.TransverseDistrib, distributionCategory, () => owner.VerticalDistrib.Enabled, owner.VerticalDistrib.SetEnabled);
			m_showHorizontalDistrib = new RfBoolProperty(@"showHorizontalDistrib", Strings.LongitudinalDistrib, distributionCategory, () => owner.HorizontalDistrib.Enabled, owner.HorizontalDistrib.SetEnabled);

			// The bool value is the owner's HorizontalOnTop flag: true shows as longitudinal on
			// top and false as transverse on top.
			var distPriority = new Dictionary<bool, string> { { true, Strings.LongitudinalOnTop }, { false, Strings.TransverseOnTop } };
			m_distributionPriority = new RfExclusiveLocalizedCollectionProperty<bool>(@"distribPriority", Strings.DistributionPriority, distributionCategory, distPriority, () => owner.HorizontalOnTop, owner.SetHorizontalOnTop);

			var boundaryCategory = Strings.Contour;
			m_barOverhang = new RfDoubleProperty("rfBarOverh", Strings.Rf_OverhangOfBars, boundaryCategory, () => owner.BarOverhang, owner.SetBarOverhang);
			m_showReinfBorder = new RfBoolProperty(@"showReinfBorder", Strings.ReinforcementBorder, boundaryCategory, () => owner.ShowReinfBorder, owner.SetShowReinfBorder);
			m_showFormworkBorder = new RfBoolProperty(@"showFormworkBorder", Strings.FormworkBorder, boundaryCategory, () => owner.ShowFormworkBorder, owner.SetShowFormworkBorder);

			var viewCategory = Strings.View;
			// Only the projection views left by GetActualProjectionViews are offered. The
			// cross-dependency attribute is set on this property.
			m_projectionProperty = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>("Projection", Strings.Projection, viewCategory, GetActualProjectionViews(), () => owner.Projection, owner.SetProjectionView);
			m_projectionProperty.SetExtendedAtributes(ExAttributesProperties.CrossDependencyAttribute);
			m_presentationProperty = new RfExclusiveLocalizedCollectionProperty<RfPresentationMode>(@"presentation", Strings.Rf_Presentation, viewCategory, GetActiualPresentationModes(), () => owner.PresentationMode, owner.SetPresentationMode);
			m_barViewProperty = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>(@"barView", Strings.BarsView, viewCategory, RfBarProperties.GetLocalizedViewTypes(), () => owner.BarViewType, owner.SetBarViewType);
			// Wraps the entity's existing "CutAcElements" object property instead of delegates.
			// UpdateDependedProperties shows it only in in-place mode.
			m_cutModeProperty = new RfMcPropertyRef("CutMode", viewCategory, owner.DbEntity.ObjectProperties.GetProperty("CutAcElements"));

			var calculationCategory = Strings.Rf_CalculationParameters;
			m_considerProperty = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>(@"consider", Strings.Consider, calculationCategory, RfBarProperties.GetLocalizedCalculationModes(), owner.GetCalculationMode, owner.SetCalculationMode);

			var requisitesCategory = Strings.Requisites;
			m_typeDesignationProperty = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkFlags>("MarkNoteFlags", Strings.Rf_TypeOfDesignation, requisitesCategory, RfDistributionPrfoperties.GetLocalizedDesignationTypesVarians(), () => m_owner.MarkFlags, (v) => m_owner.SetMarkFlags(v));
			m_typeDesignationProperty.AddExtendedAttribute(ExAttributesProperties.CrossDependencyAttribute);
			// Starts with the full mark note type list. UpdateDependedProperties may later replace
			// it with a list that has no Chain entry.
			m_markNoteTypeProperty = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkType>(@"MarkNoteType", Strings.NoteType, requisitesCategory, RfDistributionPrfoperties.GetLocalizedMarkNoteTypes(), () => m_owner.MarkType, (v) => m_owner.SetMarkNoteType(v));
			m_partPosition = new RfStringProperty(@"prtpos", Strings.Mark, requisitesCategory, owner.GetPartPosition, (s) => owner.SetPartPosition(s));
			m_useInSpecProperty = new RfBoolProperty(@"rfUseInSpec", Strings.Rf_IncludeInSpecification, requisitesCategory, owner.GetUseInSpecification, owner.SetUseInSpecification);

			// The index sets the name suffix: this group's properties are named like
			// "barStandard1", and the vertical group's like "barStandard0".
			m_horizontalDistrProperties = new InnerDistributionProperties(owner.HorizontalDistrib, Strings.LongitudinalDistrib, 1);
			m_verticalDistrProperties = new InnerDistributionProperties(owner.VerticalDistrib, Strings.TransverseDistrib, 0);

			// Must run last, because it reads every property field assigned above.
			InitProperties();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Takes the shared localized presentation modes and removes SourceObject and FiniteBars,
		/// so neither can be picked for an area.
		/// </summary>
		private SortedDictionary<RfPresentationMode, string> GetActiualPresentationModes()
		{
			var values = RfDistributionPrfoperties.GetLocalizedPresentationModes();
			values.Remove(RfPresentationMode.SourceObject);
			values.Remove(RfPresentationMode.FiniteBars);
			return values;
		}

		/// <summary>Получить доступные варианты вида проекции</summary>
		private SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
		{
			var dictionary = RfBarProperties.GetLocalizedProjectionViews();
			dictionary.Remove(RfProjectionView.Back);
			dictionary.Remove(RfProjectionView.Section);
			return dictionary;
		}

		/// <summary>
		/// Chain is offered only when the owner reports that it can build a chain note.
		/// </summary>
		private SortedDictionary<RfDistributionMarkType, string> GetLocalizedMarkNoteTypes()
		{
			SortedDictionary<RfDistributionMarkType, string> markTypes = RfDistributionPrfoperties.GetLocalizedMarkNoteTypes();
			if (!m_owner.IsCanBuildChainNote())
			{
				markTypes.Remove(RfDistributionMarkType.Chain);
			}
			return markTypes;
		}

		private void AddProperty(McDynamicProperty property)
		{
			// Assigned through the indexer, so a later property with the same name replaces the
			// earlier one in its slot.
			m_dicDynamicProperties[property.Name] = property;
		}

		/// <summary>
		/// Runs on every GetProperties call. It changes only visibility and choice lists and does
		/// not change the owner's values.
		/// </summary>
		public void UpdateDependedProperties()
		{
			m_cutModeProperty.SetBrowsable(m_owner.InPlaceMode);

			// Note type is hidden when no designation flags are set. Its choices are rebuilt only
			// while it is visible.
			m_markNoteTypeProperty.SetBrowsable(m_owner.MarkFlags != RfDistributionMarkFlags.None);
			if (m_markNoteTypeProperty.IsBrowsable)
			{
				m_markNoteTypeProperty.SetValuesDictionary(GetLocalizedMarkNoteTypes());
			}

			m_horizontalDistrProperties.UpdateDependedProperties();
			m_verticalDistrProperties.UpdateDependedProperties();

			// When there is no meta object, the specification property keeps whatever visibility
			// it had before.
			RfMetaObject meta = m_owner.RfMetaObj;
			if (meta != null)
			{
				m_useInSpecProperty.SetBrowsable(!meta.HasCustomCount);
			}
		}

		private void InitProperties()
		{
			AddProperty(m_showVerticalDistrib);
			AddProperty(m_showHorizontalDistrib);
			AddProperty(m_distributionPriority);
			AddProperty(m_barOverhang);
			AddProperty(m_showReinfBorder);
			AddProperty(m_showFormworkBorder);
			AddProperty(m_projectionProperty);
			AddProperty(m_presentationProperty);
			AddProperty(m_barViewProperty);
			AddProperty(m_cutModeProperty);
			AddProperty(m_considerProperty);
			AddProperty(m_typeDesignationProperty);
			AddProperty(m_markNoteTypeProperty);
			AddProperty(m_partPosition);
			AddProperty(m_useInSpecProperty);

			// Each group adds eight properties after the fifteen top-level ones, so the dictionary
			// holds 31 entries when all names are distinct.
			foreach (var prop in m_horizontalDistrProperties.GetProperties())
			{
				AddProperty(prop);
			}
			foreach (var prop in m_verticalDistrProperties.GetProperties())
			{
				AddProperty(prop);
			}
		}

		public InnerDistributionProperties GetDistributionProperties(RfGridDistribDirection dir)
		{
			// Any direction other than Horizontal or Vertical returns null, so callers must check
			// the result.
			if (dir == RfGridDistribDirection.Horizontal)
				return m_horizontalDistrProperties;
			else if (dir == RfGridDistribDirection.Vertical)
				return m_verticalDistrProperties;

			return null;
		}

		public ICollection<McDynamicProperty> GetProperties()
		{
			UpdateDependedProperties();
			return m_dicDynamicProperties.Values;
		}

		/// <summary>
		/// Unknown names return null, not an exception.
		/// </summary>
		public McDynamicProperty GetProperty(string name)
		{
			switch (name)
			{
				case "rfMarkValue":
					// Built fresh on each request and never stored in the dictionary. It has no
					// setter and is hidden, so it only exposes the owner's mark name for reading.
					var prop = new RfStringProperty(@"rfMarkValue", "Mark Name", "", m_owner.GetMarkName, null);
					prop.SetBrowsable(false);
					return prop;
				default:
					break;
			}

			McDynamicProperty property = null;
			if (m_dicDynamicProperties.TryGetValue(name, out property))
				return property;

			return null;
		}

		#endregion

		#region Inner Classes
		/// <summary>
		/// Holds the bar and distribution properties for one direction of the area: standard,
		/// class, diameter, count, step, two hidden mark strings and a hidden mass per unit.
		/// UpdateDependedProperties keeps the class and diameter choices consistent with the chosen
		/// standard.
		/// </summary>
		public class InnerDistributionProperties
		{
			private readonly RfAreaInstance.InnerDistribution m_distrib;
			public readonly RfExclusiveCollectionProperty<string> m_standardProperty;
			public readonly RfExclusiveCollectionProperty<string> m_classProperty;
			public readonly RfExclusiveCollectionProperty<double> m_diameterProperty;
			public readonly RfIntProperty m_countProperty;
			public readonly RfDoubleProperty m_stepProperty;
			public readonly RfStringProperty m_markNoteString1Property;
			public readonly RfStringProperty m_markNoteString2Property;
			public readonly RfDoubleProperty m_massPerUnitProp;

			#region Constructors

			public InnerDistributionProperties(RfAreaInstance.InnerDistribution distrib, string sCategory, int idx)
			{
				m_distrib = distrib;

				// The name suffix is idx and the display number is idx + 1. For example, idx 0
				// gives "barStandard0" with a label of the Standard string followed by " 1".
				var num = idx + 1;
				// The choice list is null here. UpdateDependedProperties fills it before the
				// properties are handed out.
				m_standardProperty = new RfExclusiveCollectionProperty<string>(@"barStandard" + idx, Strings.Standard + @" " + num, sCategory, null, () => distrib.RfStandard, distrib.SetRfStandard);
				m_standardProperty.AddExtendedAttribute(ExAttributesProperties.CrossDependencyAttribute);

				m_classProperty = new RfExclusiveCollectionProperty<string>(@"barClass" + idx, Strings.Class + @" " + num, sCategory, null, () => distrib.RfClass, distrib.SetRfClass);
				m_classProperty.AddExtendedAttribute(ExAttributesProperties.CrossDependencyAttribute);

				// Diameter changes go through SetDiameterByGost, so a diameter from the list is
				// applied using the standard's data.
				m_diameterProperty = new RfExclusiveCollectionProperty<double>(@"barDiameter" + idx, Strings.Diameter + @" " + num, sCategory, null, () => distrib.Diameter, distrib.SetDiameterByGost);
				// The count has no setter, so it is only shown. It reflects the distribution's
				// computed count.
				m_countProperty = new RfIntProperty(@"rfElsCount" + idx, Strings.Amount + @" " + num, sCategory, () => distrib.RfCount, null);
				m_stepProperty = new RfDoubleProperty(@"rfStepLng" + idx, Strings.Step + @" " + num, sCategory, () => distrib.DistrStep, distrib.SetDistrStep);

				// The label has no space before the number, so idx 0 gives "Mark Str11". These
				// hidden properties serve name lookups, not display.
				m_markNoteString1Property = new RfStringProperty(@"DistrMNStr1" + idx, @"Mark Str1" + num, sCategory, distrib.GetMarkName1, null);
				m_markNoteString1Property.SetBrowsable(false);
				m_markNoteString2Property = new RfStringProperty(@"DistrMNStr2" + idx, @"Mark Str2" + num, sCategory, distrib.GetMarkName2, null);
				m_markNoteString2Property.SetBrowsable(false);

				m_massPerUnitProp = new RfDoubleProperty(@"rfMassPerUnit" + idx, @"Distr Mass P.U." + num, sCategory, () => distrib.MassPerUnit, null);
				m_massPerUnitProp.SetBrowsable(false);
			}

			#endregion

			#region Internal methods

			internal void UpdateDependedProperties()
			{
				// The standard becomes read-only when no standards are defined, because there
				// would be nothing to choose from.
				string[] gosts = RfBarGost.Gosts;
				m_standardProperty.SetValuesList(gosts);
				m_standardProperty.SetReadOnly(gosts.Length == 0);
				RfBarGost gostBase;
				// The boolean result is ignored. The branch below depends only on whether a
				// non-null standard came back.
				RfBarGost.TryGetGost(m_distrib.RfStandard, out gostBase);
				// Class and diameter are editable only when the current standard resolves and
				// contains the current class. Otherwise both are locked, and their previous choice
				// lists are left in place.
				if (gostBase != null && gostBase.ContainsGostClass(m_distrib.RfClass))
				{
					// класс
					m_classProperty.SetReadOnly(false);
					m_classProperty.SetValuesList(gostBase.GostClasses);

					// диаметр
					m_diameterProperty.SetReadOnly(false);
					// The diameters depend on the current class, so changing the class changes
					// this list on the next refresh.
					m_diameterProperty.SetValuesList(gostBase.GetSortedDiameters(m_distrib.RfClass));
				}
				else
				{
					m_classProperty.SetReadOnly(true);
					m_diameterProperty.SetReadOnly(true);
				}
			}

			/// <summary>
			/// Returns a new list on each call, always with the same eight properties in the same
			/// order. InitProperties relies on this order when it registers them.
			/// </summary>
			internal List<McDynamicProperty> GetProperties()
			{
				return new List<McDynamicProperty>
				{
					m_standardProperty,
					m_classProperty,
					m_diameterProperty,
					m_countProperty,
					m_stepProperty,
					m_markNoteString1Property,
					m_markNoteString2Property,
					m_massPerUnitProp
				};
			}

			#endregion
		}
		#endregion
	}
}

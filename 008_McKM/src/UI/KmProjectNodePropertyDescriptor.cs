/*
 * Exposes the properties of project nodes to a property grid. It works through PropertyDescriptor
 * subclasses that read live values from the model and send edits back as project-manager commands.
 * The abstract base pulls metadata and values from an optional dynamic property and otherwise
 * infers the type from the current value. Where a list of standard values exists, it attaches a
 * standard-values converter. KmGroupPropertyDescriptor maps each enum member to one group field,
 * and KmMetaObjectPropertyDescriptor forwards to the named dynamic property of a metaobject. Every
 * write fills the static Command_* fields of KmPMHelper and then calls RunCommand, so those fields
 * must be set immediately before that call.
 */
using McKM.ProjectManager.ViewModels;
using Pelvira;
using Pelvira.AplicationServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace McKM.UI {
	/// <summary>
	/// Base descriptor keyed by a system name. GetValue delegates to the dynamic property returned
	/// by _GetProperty, and SetValue only logs, so a subclass must override SetValue for a property
	/// to be editable.
	/// </summary>
	public abstract class KmProjectNodePropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// When this stays empty, DisplayName falls back to the system name.
		/// </summary>
		protected string m_locName = string.Empty;
		/// <summary>
		/// Starts as string; UpdateProperties may replace it with the dynamic property's type or
		/// with the runtime type of the current value.
		/// </summary>
		protected Type m_propType = typeof(string);

		// Имя категории
		protected string m_strCategory;
		// Собственник: свойство объекта или группы
		protected KmNodeViewModel m_owner;

		// Used by PropertyGrid to sort props
		private int m_iSortOrder = -1;
		// Логическое системное имя
		protected string m_sysName;
		// Конвертер типов
		protected TypeConverter m_TypeConverter;
		// Свойство доступно только для чтения, если установлен флаг
		protected bool m_IsReadOnly;

		// Конструктор
		public KmProjectNodePropertyDescriptor(KmNodeViewModel Owner, string sysName, bool bUpdateProperties = true)
			: base(sysName, null)
		{
			// Both fields are assigned before UpdateProperties, because that call reads Name and
			// ProjectNodeID through the virtual _GetProperty and GetValue.
			m_sysName = sysName;
			m_owner = Owner;
			// UpdateProperties is virtual, so a derived override runs here before the derived
			// constructor body. A derived class whose override needs its own fields passes false
			// and calls UpdateProperties itself.
			if(bUpdateProperties)
			{
				UpdateProperties();
			}
		}

		/// <summary>The descriptor read-only or not from the start; the derived class sets the rest.</summary>
		public KmProjectNodePropertyDescriptor(KmNodeViewModel Owner, string sysName, bool bUpdateProperties, bool bIsReadOnly)
			: this(Owner, sysName, bUpdateProperties)
		{
			// Assigned after the chained constructor has run UpdateProperties, so this value
			// replaces any read-only flag copied from a dynamic property. A later UpdateProperties
			// call can overwrite it again.
			m_IsReadOnly = bIsReadOnly;
		}

		/// <summary>
		/// Yields McObjectId.Null when there is no owner; the group and metaobject lookups check
		/// IsNull and return null in that case.
		/// </summary>
		public McObjectId ProjectNodeID { get => m_owner is null ? McObjectId.Null : m_owner.ProjectNodeID; }

		public override string DisplayName { get => string.IsNullOrEmpty(m_locName) ? Name : m_locName; }
		public override string Name { get => m_sysName; }
		public override Type PropertyType { get => m_propType; }
		public override TypeConverter Converter
		{
			get
			{
				// Prefers the converter set by UpdateProperties or UpdateStandardValues; otherwise
				// the framework default for PropertyType is used.
				if(m_TypeConverter != null) return m_TypeConverter;
				return base.Converter;
			}
		}
		public override bool IsReadOnly { get => m_IsReadOnly; }
		/// <summary>
		/// The component argument of GetValue and SetValue is never used; values always come from
		/// the owner node's project ID.
		/// </summary>
		public override Type ComponentType { get => null; }
		public override string Category { get => string.IsNullOrEmpty(m_strCategory) ? base.Category : m_strCategory; }
		/// <summary>
		/// Sort key read by the comparer in KmProjectNodeTypeDescriptor; the default -1 places
		/// unassigned properties before those numbered from 1.
		/// </summary>
		public int iSortOrder { get => m_iSortOrder; set => m_iSortOrder = value; }

		#region Overrides
		public override object GetValue(object component)
		{
			// With no dynamic property, the method logs and returns an empty string rather than
			// null.
			var dynProp = _GetProperty();
			if(dynProp != null)
			{ return dynProp.GetValue(); }
			else
			{
				McContext.DebugOutputMessage("Error: GetValue function is not override for \"" + m_sysName + "\" property");
			}
			return string.Empty;
		}
		public override void SetValue(object component, object value)
		{
			// Only logs, so the value is dropped unless a subclass overrides this method.
			McContext.DebugOutputMessage("Error: SetValue function is not override for \"" + m_sysName + "\" property");
		}
		/// <summary>
		/// Resetting is not supported and values are never serialized.
		/// </summary>
		public override bool CanResetValue(object component) { return false; }
		public override void ResetValue(object component) { }
		public override bool ShouldSerializeValue(object component) { return false; }
		#endregion
		/// <summary>
		/// Default of null means the base GetValue and GetStandardValues find nothing; the
		/// metaobject descriptor overrides this.
		/// </summary>
		protected virtual McDynamicProperty _GetProperty() { return null; }

		public virtual void UpdateProperties()
		{
			// Stays true when no dynamic property supplied metadata, which forces type inference
			// from the current value.
			bool bGetAlternativeType = true;
			var dynProp = _GetProperty();
			if(dynProp != null)
			{
				// Copies all display metadata from the dynamic property, overwriting anything set
				// earlier by Set_* calls.
				m_locName = dynProp.DisplayName;
				m_propType = dynProp.PropertyType;
				m_strCategory = dynProp.Category;
				m_TypeConverter = dynProp.Converter;
				m_IsReadOnly = dynProp.IsReadOnly;
				bGetAlternativeType = false; // Все свойства должны иметь эту информацию
			}
			// Calls the virtual GetValue, so a derived override supplies the sample. For example,
			// a group count with a missing group returns int 0, which makes PropertyType Int32.
			if(bGetAlternativeType || (null == m_propType))
			{
				var objValue = GetValue(null);
				if(objValue != null) { m_propType = objValue.GetType(); }
			}
			// A null sample leaves the type null, so it falls back to string.
			if(null == m_propType) { m_propType = typeof(string); }
			// Boolean properties always get McBooleanConverter, replacing any converter taken from
			// the dynamic property.
			if(typeof(bool) == m_propType)
			{
				m_TypeConverter = new Pelvira.ComponentModel.McBooleanConverter();
			}
			// Runs last so that a non-empty standard-values list can replace the converter chosen
			// above.
			UpdateStandardValues();
		}
		#region Standard values list
		/// <summary>
		/// Null when there is no dynamic property; subclasses return their own lists.
		/// </summary>
		protected virtual ICollection GetStandardValues()
		{
			var dynProp = _GetProperty();
			if (dynProp is null) { return null; }
			return dynProp.GetStandardValues();
		}
		public virtual void UpdateStandardValues()
		{
			var stdValuesList = GetStandardValues();
			Pelvira.Wpf.Converters.StandardValuesTypeConverter stdValueConverter = m_TypeConverter as Pelvira.Wpf.Converters.StandardValuesTypeConverter;
			if(stdValueConverter != null)
			{
				// An existing standard-values converter always receives the new list, even when
				// that list is null or empty.
				stdValueConverter.StandardValues = stdValuesList;
			}
			else if(stdValuesList != null && stdValuesList.Count > 0)
			{
				// A new converter is created only for a non-empty list; otherwise the current
				// converter stays in place.
				m_TypeConverter = new Pelvira.Wpf.Converters.StandardValuesTypeConverter(stdValuesList);
			}
		}
		#endregion
		#region Protected members
		/// <summary>
		/// Set_* helpers are called by derived UpdateProperties before base.UpdateProperties, which
		/// overwrites them only when _GetProperty returns a dynamic property.
		/// </summary>
		protected void Set_DisplayName(string strDisplayName)
		{
			m_locName = strDisplayName;
		}
		protected void Set_Category(string strCategory)
		{
			m_strCategory = strCategory;
		}
		protected void Set_IsReadOnly(bool isReadOnly)
		{
			m_IsReadOnly = isReadOnly;
		}
		#endregion
	}
	// ==========================================================================
	// Property descriptor for project group
	// ==========================================================================
	public class KmGroupPropertyDescriptor : KmProjectNodePropertyDescriptor
	{
		/// <summary>
		/// Each member's name, taken through Enum.GetName, becomes the descriptor's Name and
		/// therefore its key in KmProjectNodeTypeDescriptor.
		/// </summary>
		public enum eGroupProperty
		{
			eUndef,
			eName,
			eDesignation,
			eConstructionType,
			eIncludeInSpec,
			eMass,
			eAsmOccTotalMass, // Только для ссылок
			eGroupCount,
			eArea,
			eSyncPlatesPos,
			eAsmPosition,
			ePosition,
			eRfPosition,
			eAsmPosForObjects,
			eAsmColor
		}

		/// <summary>
		/// Stays eUndef if the base constructor runs UpdateProperties before the derived
		/// constructor assigns it.
		/// </summary>
		private eGroupProperty m_GroupProperty = eGroupProperty.eUndef;
		public eGroupProperty GroupProperty => m_GroupProperty;

		// id контекста сборки. Используется для свойств позиций
		private McObjectId m_ctxGroupID = McObjectId.Null;

		/// <summary>
		/// Built once on first request and shared by all instances as the standard-values list for
		/// eAsmPosForObjects.
		/// </summary>
		private static List<string> _s_AsmPosForObjects_StdValuesList = null;
		private static string sCountPropSysName = null;
		public static string CountPropertySysName
		{
			get
			{
				// Lazily caches the enum name so callers can look the count property up by system
				// name.
				if(sCountPropSysName is null) { sCountPropSysName = Enum.GetName(typeof(eGroupProperty), eGroupProperty.eGroupCount); }
				return sCountPropSysName;
			}
		}
		private static string sAsmColorPropSysName = null;
		public static string AsmColorPropSysName
		{
			get
			{
				if(sAsmColorPropSysName is null) { sAsmColorPropSysName = Enum.GetName(typeof(eGroupProperty), eGroupProperty.eAsmColor); }
				return sAsmColorPropSysName;
			}
		}
		// ==========================================================================
		public KmGroupPropertyDescriptor(ProjectManager.ViewModels.KmGroupNodeViewModel Owner,
			eGroupProperty groupProp) : base(Owner, Enum.GetName(typeof(eGroupProperty), groupProp), false)
		{
			// Set after the base constructor, which was passed false, and before UpdateProperties,
			// because the override branches on this value.
			m_GroupProperty = groupProp;
			UpdateProperties();
		}
		/// <summary>A property of the group that the derived descriptor reads and sets itself.</summary>
		public KmGroupPropertyDescriptor(ProjectManager.ViewModels.KmGroupNodeViewModel Owner,
			string sysName, bool bIsReadOnly = false) : base(Owner, sysName, true, bIsReadOnly)
		{
		}
		// ==========================================================================
		public override object GetValue(object component)
		{
			// A missing group, such as a project node or a node of unknown type, yields the
			// per-property default.
			var kmGroup = GetGroup();
			if(kmGroup is null)
			{
				return _GetDefaultValue();
			}
			if(m_GroupProperty == eGroupProperty.eName)
			{
				return kmGroup.Name;
			}
			else if(m_GroupProperty == eGroupProperty.eDesignation)
			{
				return kmGroup.Designation;
			}
			else if(m_GroupProperty == eGroupProperty.eConstructionType)
			{
				return kmGroup.AsmConstuctionType;
			}
			else if(m_GroupProperty == eGroupProperty.eIncludeInSpec)
			{
				return kmGroup.IncludeInSpecification;
			}
			else if(m_GroupProperty == eGroupProperty.eMass)
			{
				double mass = kmGroup.CalculateMass(false);
				// Mass is returned as a formatted string; if formatting fails, control falls
				// through to the default "0".
				if(Pelvira.Units.UnitUtils.Lin2Str(mass, out string strValue))
				{
					return strValue;
				}
			}
			else if(m_GroupProperty == eGroupProperty.eAsmOccTotalMass)
			{
				// Total for a reference node is its Count times the group's unit mass, for example
				// 3 × 12.5 = 37.5. On a non-reference owner it stays 0.0 and is still formatted.
				double total_mass = 0.0;
				var thisGroupRef = m_owner as KmGroupReferenceNodeViewModel;
				var thisGroup = GetGroup();
				if(thisGroupRef != null && thisGroup != null)
				{
					total_mass = thisGroupRef.Count * thisGroup.CalculateMass(false);
				}
				if(Pelvira.Units.UnitUtils.Lin2Str(total_mass, out string strValue))
				{
					return strValue;
				}
			}
			else if(m_GroupProperty == eGroupProperty.eGroupCount)
			{
				// Without an assembly context this is the group's own count; with a context it is
				// the count of occurrences inside that assembly. A failed assembly lookup falls
				// through to int 0.
				if(m_ctxGroupID.IsNull)
				{
					return kmGroup.Count;
				}
				else
				{
					var asmGroup = KmPMHelper.GetGroup(m_ctxGroupID);
					if(asmGroup != null)
					{
						return kmGroup.GetCountOfContainingAsmOccs(true, asmGroup);
					}
				}
			}
			else if(m_GroupProperty == eGroupProperty.eArea)
			{
				if(Pelvira.Units.UnitUtils.Lin2Str(kmGroup.CalculateArea(), out string strValue))
				{
					return strValue;
				}
			}
			else if(m_GroupProperty == eGroupProperty.eSyncPlatesPos)
			{
				return kmGroup.SyncPlateAsmPosAndPartPos;
			}
			//=================================
			else if(m_GroupProperty == eGroupProperty.eAsmPosition)
			{
				// Position is read relative to the assembly context found in UpdateProperties; if
				// that group is not found, the default 0 is returned.
				var asmGroup = KmPMHelper.GetGroup(m_ctxGroupID);
				if(asmGroup != null) {
					return asmGroup.GetAsmPosition(kmGroup);
				}
			}
			else if(m_GroupProperty == eGroupProperty.ePosition)
			{
				return kmGroup.Position;
			}
			else if(m_GroupProperty == eGroupProperty.eRfPosition)
			{
				return kmGroup.RfAssemblyPos;
			}
			else if(m_GroupProperty == eGroupProperty.eAsmPosForObjects)
			{
				return KmGroup.AsmPosForObjectsToString(kmGroup.ShowAsmPosForObjects);
			}
			else if(m_GroupProperty == eGroupProperty.eAsmColor)
			{
				// When the assembly color is not applied to faces, the first name in the shared
				// color list is shown. SetValue recognises that list and sends such names
				// unchanged.
				if(kmGroup.UseAsmColorForFacesOf3dObjects)
				{
					var converter = new Converters.ColorToStringConverter();
					return converter.Convert(kmGroup.AsmColor, null, null, null);
				}
				else
				{
					return KmPMHelper.sPMPropGridColorNamesList.First();
				}
			}
			// Reached for eUndef and for any branch that did not return.
			return _GetDefaultValue();
		}
		//-------------------------------------------
		public override void SetValue(object component, object value)
		{
			// Writes are ignored while KmPMHelper reports a command in progress. Properties with
			// no branch below, such as eMass and eArea, are not written at all.
			if(KmPMHelper.IsInCommand) { return; }
			// Each branch fills the shared static command fields and then calls RunCommand. Some
			// branches also set Command_DontSynchronizeViewModel, and others leave it untouched.
			if(m_GroupProperty == eGroupProperty.eName)
			{
				string strValue = string.Empty;
				if(value != null) { strValue = value.ToString(); }
				KmPMHelper.Command_DontSynchronizeViewModel = true;
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetName;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = strValue;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eDesignation)
			{
				string strValue = string.Empty;
				if(value != null) { strValue = value.ToString(); }
				KmPMHelper.Command_DontSynchronizeViewModel = true;
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetDesignation;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = strValue;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eConstructionType)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetConstructionType;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eIncludeInSpec)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetIncludeInSpec;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eGroupCount && !IsReadOnly)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetCount;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eSyncPlatesPos)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SyncPlatesPos;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
				return;
			}
			//=============================================================================
			else if(m_GroupProperty == eGroupProperty.eAsmPosition)
			{
				KmPMHelper.Command_DontSynchronizeViewModel = true;
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetAsmPosition;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID; // Группа
				// The second ID carries the assembly context, so the position is set for the group
				// within that assembly.
				KmPMHelper.Command_ProjectNodeID_02 = m_ctxGroupID;   // сборка
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.ePosition)
			{
				KmPMHelper.Command_DontSynchronizeViewModel = true;
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetPosition;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eRfPosition)
			{
				string strValue = string.Empty;
				if(value != null) { strValue = value.ToString(); }
				KmPMHelper.Command_DontSynchronizeViewModel = true;
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetRfPosition;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = strValue;
				KmPMHelper.RunCommand();
				return;
			}
			else if(m_GroupProperty == eGroupProperty.eAsmPosForObjects)
			{
				// Получить значение из возможных типов
				var eVal = KmGroup.AsmPosForObjects.None;
				// Accepts the enum itself or its display string; any other value type is sent as
				// None.
				if(value is KmGroup.AsmPosForObjects)
				{
					eVal = (KmGroup.AsmPosForObjects)value;
				}
				else if(value is string)
				{
					eVal = KmGroup.StringToAsmPosForObjects((string)value);
				}
				// Отправить команду
				KmPMHelper.Command_DontSynchronizeViewModel = true;
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetAsmPosForObjects;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = eVal;
				KmPMHelper.RunCommand();

				return;
			}
			else if(m_GroupProperty == eGroupProperty.eAsmColor)
			{
				// Names from the shared color list are sent as they are. Any other value is
				// converted back through ColorToStringConverter and cast to System.Drawing.Color
				// before sending.
				if(KmPMHelper.sPMPropGridColorNamesList.Contains<object>(value))
				{
					// Отправить команду
					KmPMHelper.Command_DontSynchronizeViewModel = true;
					KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetAsmColor;
					KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
					KmPMHelper.Command_SetValue = value;
					KmPMHelper.RunCommand();
				}
				else
				{

					var converter = new Converters.ColorToStringConverter();
					System.Drawing.Color col = (System.Drawing.Color)converter.ConvertBack(value, null, null, null);

					// Отправить команду
					KmPMHelper.Command_DontSynchronizeViewModel = true;
					KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetAsmColor;
					KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
					KmPMHelper.Command_SetValue = col;
					KmPMHelper.RunCommand();
				}

				return;
			}
		}
		// ==========================================================================
		public override void UpdateProperties()
		{
			// Every group property is filed under the bill-of-materials category except eAsmColor,
			// which uses "3D".
			string strCat = Resources.Strings.BOM;
			if(m_GroupProperty == eGroupProperty.eName)
			{
				iSortOrder = 1;
				Set_DisplayName(Resources.Strings.Denomination);
			}
			else if(m_GroupProperty == eGroupProperty.eDesignation)
			{
				iSortOrder = 2;
				Set_DisplayName(Resources.Strings.PM_Designation);
			}
			else if(m_GroupProperty == eGroupProperty.eConstructionType)
			{
				iSortOrder = 3;
				Set_DisplayName(Resources.Strings.TypeAssm);
				// Subscribes on each call, so the construction-type list is rebuilt whenever spec
				// types change.
				KmPMHelper.OnSpecTypesChanged += OnSpecTypesChanged;
			}
			else if(m_GroupProperty == eGroupProperty.ePosition)
			{
				iSortOrder = 4;
				Set_DisplayName(Resources.Strings.PM_Position);
			}
			else if(m_GroupProperty == eGroupProperty.eRfPosition)
			{
				iSortOrder = 5;
				Set_DisplayName(Resources.Strings.Position);
			}
			else if(m_GroupProperty == eGroupProperty.eAsmPosition)
			{
				iSortOrder = 6;
				Set_DisplayName(Resources.Strings.Position);
				// Определяем позицию для указанного контекста
				var parentNode = m_owner.Parent as KmGroupNodeViewModel;
				if(parentNode != null)
				{
					m_ctxGroupID = parentNode.ProjectNodeID;
				}
			}
			else if(m_GroupProperty == eGroupProperty.eGroupCount)
			{
				iSortOrder = 7;
				Set_DisplayName(Resources.Strings.ObjPropCount);
				// A context is set only for a reference node whose parent is a group. With a
				// context, the count is derived from that assembly and the property is made
				// read-only.
				var thisGroupRef = m_owner as KmGroupReferenceNodeViewModel;
				if(thisGroupRef != null)
				{
					if(thisGroupRef.IsReference)
					{
						var asmGroup = thisGroupRef.Parent as KmGroupNodeViewModel;
						if(asmGroup != null)
						{
							m_ctxGroupID = asmGroup.ProjectNodeID;
						}
					}
				}
				Set_IsReadOnly(!m_ctxGroupID.IsNull);
			}
			else if(m_GroupProperty == eGroupProperty.eMass)
			{
				iSortOrder = 8;
				Set_IsReadOnly(true);
				// A reference node shows the mass under a unit-weight label; the value is the same
				// per-unit CalculateMass result.
				if(m_owner is KmGroupReferenceNodeViewModel)
				{
					Set_DisplayName(Resources.Strings.UnitWeightKg);
				}
				else
				{
					Set_DisplayName(Resources.Strings.PM_Mass);
				}
			}
			else if(m_GroupProperty == eGroupProperty.eAsmOccTotalMass)
			{
				iSortOrder = 9;
				Set_DisplayName(Resources.Strings.AsmOccTotalMass);
				Set_IsReadOnly(true);
			}
			else if(m_GroupProperty == eGroupProperty.eArea)
			{
				iSortOrder = 10;
				Set_DisplayName(Resources.Strings.SurfaceAreaSquareMeters);
				Set_IsReadOnly(true);
			}
			else if(m_GroupProperty == eGroupProperty.eIncludeInSpec)
			{
				iSortOrder = 11;
				Set_DisplayName(Resources.Strings.IncludeInSpecification);
			}
			else if(m_GroupProperty == eGroupProperty.eAsmPosForObjects)
			{
				iSortOrder = 12;
				Set_DisplayName(Resources.Strings.ShowPositionNum);
			}
			else if(m_GroupProperty == eGroupProperty.eSyncPlatesPos)
			{
				iSortOrder = 13;
				Set_DisplayName(Resources.Strings.SyncPlatePositions);
			}
			else if(m_GroupProperty == eGroupProperty.eAsmColor)
			{
				iSortOrder = 14;
				strCat = "3D";
				Set_DisplayName(Resources.Strings.AssemblyColor);
			}
			Set_Category(strCat);
			// Runs last. Because this class keeps the null _GetProperty, the base infers the type
			// from GetValue and then attaches the bool and standard-values converters.
			base.UpdateProperties();
		}
		// ==========================================================================
		/// <summary>
		/// Возвращает значение по умолчанию для свойства для случая, когда найти требуемое св-во не удалось.
		/// Случай, когда этот vm представляет проект или неизвестный тип объекта
		/// </summary>
		/// <returns></returns>
		private object _GetDefaultValue()
		{
			// Numeric display properties return the string "0" to match the strings from Lin2Str;
			// flags return false; count and assembly position return int 0; everything else
			// returns an empty string.
			if(m_GroupProperty == eGroupProperty.eAsmOccTotalMass
				|| m_GroupProperty == eGroupProperty.eMass
				|| m_GroupProperty == eGroupProperty.eAsmOccTotalMass
				|| m_GroupProperty == eGroupProperty.eArea)
			{
				return "0";
			}
			else if(m_GroupProperty == eGroupProperty.eIncludeInSpec
				|| m_GroupProperty == eGroupProperty.eSyncPlatesPos)
			{
				return false;
			}
			else if(m_GroupProperty == eGroupProperty.eGroupCount
				|| m_GroupProperty == eGroupProperty.eAsmPosition)
			{
				return 0;
			}
			return string.Empty;
		}

		protected KmGroup GetGroup()
		{
			// Returns null for a null node ID without calling KmPMHelper.
			var idNode = ProjectNodeID;
			if(!idNode.IsNull)
			{
				return KmPMHelper.GetGroup(idNode);
			}
			return null;
		}

		// Обработчик уведомления об изменении типов конструкций
		private void OnSpecTypesChanged(object sender, EventArgs e)
		{
			// Rebuilds the construction-type list and pushes it into the existing standard-values
			// converter.
			UpdateStandardValues();
		}

		protected override ICollection GetStandardValues()
		{
			if(m_GroupProperty == eGroupProperty.eConstructionType)
			{
				// Without a current project this falls through to return null, and any existing
				// converter list is cleared.
				var currentProject = KmProject.TryGetCurrent();
				if(currentProject != null)
				{
					var list = currentProject.GetLocalizedObjectTypesNames("PartKM", false);
					// The localized "None" entry is appended after the project's type names.
					list.Add(Resources.Strings.None);
					return list;
				}
			}
			else if(m_GroupProperty == eGroupProperty.eAsmPosForObjects)
			{
				// Five display strings in enum order, from None to AllObjects.
				if(_s_AsmPosForObjects_StdValuesList is null)
				{
					_s_AsmPosForObjects_StdValuesList = new List<string>();
					_s_AsmPosForObjects_StdValuesList.Add(KmGroup.AsmPosForObjectsToString(KmGroup.AsmPosForObjects.None));
					_s_AsmPosForObjects_StdValuesList.Add(KmGroup.AsmPosForObjectsToString(KmGroup.AsmPosForObjects.Plates));
					_s_AsmPosForObjects_StdValuesList.Add(KmGroup.AsmPosForObjectsToString(KmGroup.AsmPosForObjects.Profiles));
					_s_AsmPosForObjects_StdValuesList.Add(KmGroup.AsmPosForObjectsToString(KmGroup.AsmPosForObjects.PlatesAndProfiles));
					_s_AsmPosForObjects_StdValuesList.Add(KmGroup.AsmPosForObjectsToString(KmGroup.AsmPosForObjects.AllObjects));
				}
				return _s_AsmPosForObjects_StdValuesList;
			}
			else if(m_GroupProperty == eGroupProperty.eAsmColor)
			{
				// The same list whose first entry GetValue shows when no assembly color is used.
				return KmPMHelper.sPMPropGridColorNamesList;
			}
			return null;
		}
	}
	// ==========================================================================
	// Property descriptor for project metaobject
	// ==========================================================================
	public class KmMetaObjectPropertyDescriptor : KmProjectNodePropertyDescriptor
	{
		// ==========================================================================
		public KmMetaObjectPropertyDescriptor(KmMetaObjectViewModel Owner,
			McDynamicProperty property) : base(Owner, property.Name)
		{
			// The base constructor has already run UpdateProperties with this name. The passed
			// property supplies only that name, and values are fetched again from the metaobject
			// on each call.
			SetSortOrder(property.Name);
		}
		// ==========================================================================
		public override void SetValue(object component, object value)
		{
			// Sends one generic command that carries the property's system name, so every
			// metaobject property is written the same way.
			if(KmPMHelper.IsInCommand)
			{ return; }
			KmPMHelper.Command_DontSynchronizeViewModel = true;
			KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_SetProperty;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_PropertySystemName = Name;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
		// Логический объект метаданных для проектного узла
		protected KmMetaObject _GetMetaObject()
		{
			var idNode = ProjectNodeID;
			if(!idNode.IsNull)
			{
				// Returns null for a null node ID without calling KmPMHelper.
				return KmPMHelper.GetMetaObject(idNode);
			}
			return null;
		}

		protected override McDynamicProperty _GetProperty()
		{
			var metaObj = _GetMetaObject();
			if(metaObj is null)
			{ return null; }
			// Looks the dynamic property up again by Name on every call, so values and metadata
			// follow the current metaobject.
			return metaObj.GetProperty(Name);
		}

		private void SetSortOrder(string name)
		{
			// Fixed grid order for known system names. Unknown names keep -1, which sorts them
			// first, and a warning is logged.
			switch(name)
			{
				case "prtnumber":
					iSortOrder = 1;
					break;
				case "prtdsgn":
					iSortOrder = 2;
					break;
				case "objType":
					iSortOrder = 3;
					// Keeps the object-type list current when construction types change.
					KmPMHelper.OnSpecTypesChanged += OnSpecTypesChanged;
					break;
				case "prtpos":
					iSortOrder = 4;
					break;
				case "_pos":
					iSortOrder = 5;
					break;
				case "prtcount":
					iSortOrder = 6;
					break;
				case "Mass":
					iSortOrder = 7;
					break;
				case "prtmass":
					iSortOrder = 8;
					break;
				case "prflsArea":
					iSortOrder = 9;
					break;
				case "UniqBoE":
					iSortOrder = 10;
					break;
				case "prtlength":
					iSortOrder = 11;
					break;
				case "m_stndrd":
					iSortOrder = 12;
					break;
				case "prtmat":
					iSortOrder = 13;
					// Keeps the material list current when the material standard changes.
					MaterialStore.OnMaterialStandardChanged += OnMaterialStandardChanged;
					break;
				case "isTotalLen":
					iSortOrder = 14;
					break;
				case "useSyncLength":
					iSortOrder = 15;
					break;
				default:
					StringBuilder sb = new StringBuilder();
					sb.Append("Warning! iSortOrder for KmMetaObject property \"");
					sb.Append(name);
					sb.Append("\" is not set.");
					McContext.DebugOutputMessage(sb.ToString());
					break;
			}
		}
		// Обработчик уведомления об изменении конфигурации базы стандартов
		private void OnMaterialStandardChanged(object sender, EventArgs e)
		{
			UpdateStandardValues();
		}
		// Обработчик уведомления об изменении типов конструкций
		private void OnSpecTypesChanged(object sender, EventArgs e)
		{
			UpdateStandardValues();
		}

		protected override ICollection GetStandardValues()
		{
			// For material, bent profiles get their own list and other sections get the list for
			// the current standard. Without a metaobject, the base lookup also finds nothing and
			// returns null.
			if(Name == "prtmat")
			{
				var metaObj = _GetMetaObject();
				if(metaObj != null)
				{
					if(KmObject.KmCompositeSectionType.k1BentProfile == metaObj.SectionType)
					{
						return MaterialStore.BentSectionMaterialsList;
					}
					else
					{
						return MaterialStore.MaterialListForCurrentStandard;
					}
				}
			}
			return base.GetStandardValues();
		}
	}
} // end of namespace McKM.UI

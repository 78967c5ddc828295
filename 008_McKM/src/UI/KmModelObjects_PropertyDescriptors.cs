/*
 * Property descriptors that present a project-tree group (KmGroup) in a property grid, covering
 * text, numeric, flag and list-valued properties. Each getter resolves the group through GetGroup
 * and reads one member, falling back to null, 0.0 or false when the group is missing. Every setter
 * edits only through KmPMHelper: it fills the shared command fields, calls RunCommand, and returns
 * early while IsInCommand is set. The count and in-assembly position descriptors take their
 * context from the parent group node. The construction-type descriptor keeps its list of choices
 * in step with the project's object types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Units;
using Pelvira.AplicationServices;
using Pelvira.Wpf.Converters;
using Res = McKM.Resources;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
	#region Class KmGroupNamePropertyDescriptor
	/// <summary>
	/// Дескриптор "Наименование". Не должно быть больше 256 символов - проверяется в команде. 
	/// </summary>
	public class KmGroupNamePropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupNamePropertyDescriptor( KmGroupNodeViewModel groupNodeVM )
			: base( groupNodeVM, KmPMHelper.GetName( () => Res.Strings.Denomination ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.Name;
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			// View-model synchronization is switched off for the name, designation, both position
			// setters and the mark setter. The count, flag, level and construction-type setters
			// leave it untouched.
			KmPMHelper.Command_DontSynchronizeViewModel = true;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetName;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			// Unlike the designation and base-position setters, the raw value is passed on without
			// being converted to a string.
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	}
	#endregion

	#region Class KmGroupDesignationPropertyDescriptor
	/// <summary>
	///  Дескриптор "Обозначение". Не должно быть больше 256 символов - проверяется в команде. 
	/// </summary>
	public class KmGroupDesignationPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupDesignationPropertyDescriptor( KmGroupNodeViewModel groupNodeVM )
			: base( groupNodeVM, KmPMHelper.GetName( () => Res.Strings.PM_Designation ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.Designation;
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			// Null becomes an empty string, so the command always receives a string; an integer
			// 12, for example, is sent as "12".
			string strVal = string.Empty;
			if( value != null ) strVal = value.ToString();

			KmPMHelper.Command_DontSynchronizeViewModel = true;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetDesignation;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = strVal;
			KmPMHelper.RunCommand();
		}
	}
	#endregion

	#region Class KmGroupRfPositionPropertyDescriptor
	/// <summary>
	/// Дескриптор "Базовая позиция в чертеже КМ". Не должно быть больше 256 символов - проверяется в команде. 
	/// </summary>
	public class KmGroupRfPositionPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupRfPositionPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.Position ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.RfAssemblyPos;
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			// Uses the same null-to-empty string conversion as the designation setter.
			string strVal = string.Empty;
			if( value != null ) strVal = value.ToString();

			KmPMHelper.Command_DontSynchronizeViewModel = true;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetRfPosition;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = strVal;
			KmPMHelper.RunCommand();
		}
	}
	#endregion
		
	#region Class KmGroupCountPropertyDescriptor
	/// <summary>
	/// Дескриптор "Количество". 
	/// </summary>
	public class KmGroupCountPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupCountPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.ObjPropCount ) )
		{
			m_strCategory = Res.Strings.BOM;

			// В дескрипторе КмGroupReferenceNoveViewModel в качестве owner используется  КмGroup или КмObject.
			// Чтобы можно было посчитать количество групп/объектов в контексте другой группы, найдем контекстную группу:
			if( Owner != null && Owner.IsReference == true )
			{
				// A parent that is not a KmGroupNodeViewModel leaves m_ctxGroupID null, so the
				// count stays editable.
				KmGroupNodeViewModel Parent = m_owner.Parent as KmGroupNodeViewModel;
				if( Parent != null )
					m_ctxGroupID = Parent.ProjectNodeID;
			}
			// Менять в ссылке непосредственно на группу/объект можно всегда, но если есть контекст - то нельзя.
			m_IsReadOnly = ( m_ctxGroupID.IsNull == false );
		}
		/// <summary>
		/// Without a context group this returns the group's own Count. With a context group it
		/// returns GetCountOfContainingAsmOccs for that context, or null if the context group can
		/// no longer be found.
		/// </summary>
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
			{
				if( m_ctxGroupID.IsNull )
					return group.Count;

				KmGroup CtxGroup = KmPMHelper.GetGroup(m_ctxGroupID);
				if( CtxGroup != null )
					return group.GetCountOfContainingAsmOccs( true, CtxGroup );
			}
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			// The read-only flag is checked again here, so a write that reaches the descriptor
			// from a context-bound reference is ignored.
			if( m_IsReadOnly )
				return;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetCount;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
		/// <summary>
		/// Null unless the owner is a reference node whose parent is a group node; set only in the
		/// constructor.
		/// </summary>
		private McObjectId m_ctxGroupID = McObjectId.Null;
	}
	#endregion

	#region Class KmGroupIncludeInSpecPropertyDescriptor
	/// <summary>
	/// Дескриптор "Включить в спецификацию" / "Include in specification".
	/// </summary>
	public class KmGroupIncludeInSpecPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupIncludeInSpecPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.IncludeInSpecification ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.IncludeInSpecification;
			// A missing group shows as false rather than null, so the field reads as unchecked.
			return false;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;
			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetIncludeInSpec;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	}
	#endregion



	#region Class KmGroupMarkPropertyDescriptor
	/// <summary>
	/// Дескриптор "Позиция" (элемента или марки). Не должно быть больше 256 символов - проверяется в команде. 
	/// </summary>
	public class KmGroupMarkPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupMarkPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.PM_Position ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.Position;
			McContext.DebugOutputMessage( "Error: cant find group for \"Position\" property." );
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command_DontSynchronizeViewModel = true;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetPosition;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	}
	#endregion

	#region Class KmGroupAsmPositionPropertyDescriptor
	/// <summary>
	/// Дескриптор "Позиция внутри сборки". Не должно быть больше 256 символов - проверяется в команде. 
	/// </summary>
	public class KmGroupAsmPositionPropertyDescriptor : KmGroupPropertyDescriptor
	{
		/// <summary>
		/// Unlike the count descriptor, the context is taken from any group parent, not only for
		/// reference nodes.
		/// </summary>
		public KmGroupAsmPositionPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.Position ) )
		{
			m_strCategory = Res.Strings.BOM;
			if( m_owner != null )
			{
				KmGroupNodeViewModel Parent = m_owner.Parent as KmGroupNodeViewModel;
				if( Parent != null )
					m_ctxGroupID = Parent.ProjectNodeID;
			}
		}
		/// <summary>
		/// Both groups are required, because the position is asked of the context group for this
		/// group. A node without a group parent therefore shows null.
		/// </summary>
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			KmGroup CtxGroup = KmPMHelper.GetGroup(m_ctxGroupID);
			if( group != null && CtxGroup != null )
				return CtxGroup.GetAsmPosition( group );
			return null;
		}
		public override void SetValue( object component, object value )
		{
 			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command_DontSynchronizeViewModel = true;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetAsmPosition;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			// The context group is passed as the second node ID, next to the group's own ID, and
			// is null when the node has no group parent.
			KmPMHelper.Command_ProjectNodeID_02 = m_ctxGroupID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
		/// <summary>
		/// Parent group's ID captured at construction; it stays null when the parent is not a group
		/// node.
		/// </summary>
		private McObjectId m_ctxGroupID = McObjectId.Null; 
	}
	#endregion

	#region Class KmGroupMassPropertyDescriptor
	/// <summary>
	/// Дескриптор "Масса" единицы. 
	/// </summary>
	public class KmGroupMassPropertyDescriptor : KmGroupPropertyDescriptor
	{
		/// <summary>
		/// This descriptor and the reference-mass descriptor are the only ones in this file that
		/// pass true as the third base argument. Neither overrides SetValue.
		/// </summary>
		public KmGroupMassPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.PM_Mass ), true )
		{
			m_strCategory = Res.Strings.BOM;

			// Reference nodes get the PileShellMass caption instead of the plain mass name.
			if( Owner is McKM.ProjectManager.ViewModels.KmGroupReferenceNodeViewModel )
				m_locName = McKM.Resources.Strings.PileShellMass;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
			{
				string unitStr;
				// The mass is passed through UnitUtils.Lin2Str, so the grid shows a formatted
				// string. If formatting fails or the group is missing, the double 0.0 is returned
				// instead.
				if( UnitUtils.Lin2Str( group.CalculateMass(), out unitStr ) )
					return unitStr;
			}
			else
			{
				McContext.DebugOutputMessage( "Error: cant find group for \"Mass\" property." );
			}
			return 0.0;
		}
	}
	#endregion

	#region Class KmGroupReferenceMassPropertyDescriptor
	/// <summary>
	/// Дескриптор "Полная масса вхождений единицы в буфер".
	/// </summary>
	public class KmGroupReferenceMassPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupReferenceMassPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.AsmOccTotalMass ), true )
		{
			m_strCategory = Res.Strings.BOM;

			m_GroupNodeVM = Owner;
		}
		public override object GetValue( object component )
		{
			// The total is the node's Count times the mass of a single group, so a Count of 4 and
			// a mass of 12.5 give 50. A missing group or node leaves 0, which is still formatted.
			double totMass = 0;
			KmGroup group = GetGroup();
			if( m_GroupNodeVM != null && group != null )
				totMass = m_GroupNodeVM.Count * group.CalculateMass();

			string unitStr;
			if( UnitUtils.Lin2Str( totMass, out unitStr ) )
				return unitStr;

			// Only a failed formatting reaches this line, which returns the string "0.0", unlike
			// the double returned by the plain mass getter.
			return "0.0";
		}
		private KmGroupNodeViewModel m_GroupNodeVM;
	} 
	#endregion

	#region Class KmGroupBottomLevelPropertyDescriptor
	/// <summary>
	/// Дескриптор "Отметка низа в контексте сборки".
	/// </summary>
	public class KmGroupBottomLevelPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupBottomLevelPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.PM_BottomLevel ) )
		{
			m_strCategory = Res.Strings.Requisites;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.BottomLevel;
			McContext.DebugOutputMessage( "Error: cant find group for \"BottomLevel\" property." );
			return 0.0;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			// Values that are not boxed doubles, such as an int or a string, are ignored without
			// any message, so the grid must supply a double.
			if( value is double )
			{
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetBottomLevel;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
			}
		}
	}
	#endregion

	#region Class KmGroupTopLevelPropertyDescriptor
	/// <summary>
	/// Дескриптор "Отметка верха в контексте сборки".
	/// </summary>
	public class KmGroupTopLevelPropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroupTopLevelPropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.PM_TopLevel ) )
		{
			m_strCategory = Res.Strings.Requisites;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.TopLevel;
			McContext.DebugOutputMessage( "Error: cant find group for \"TopLevel\" property." );
			return 0.0;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			// Same double-only rule as the bottom level: any other value type sends no command.
			if( value is double )
			{
				KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetTopLevel;
				KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
				KmPMHelper.Command_SetValue = value;
				KmPMHelper.RunCommand();
			}
		}
	}
	#endregion

	#region Class KmGroup_ShowPositionNum_PropertyDescriptor
	/// <summary>
	/// Дескриптор "Отображать номер позиции". 
	/// </summary>
	public class KmGroup_ShowPositionNum_PropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroup_ShowPositionNum_PropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.ShowPositionNum ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.ShowPositionNum;
			McContext.DebugOutputMessage( "Error: cant find group for \"ShowPositionNum\" property." );
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetShowPositionNum;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	}
	#endregion

	#region Class KmGroup_ConstructionType_PropertyDescriptor
	/// <summary>
	/// Дескриптор "Тип сборки". 
	/// </summary>
	public class KmGroup_ConstructionType_PropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroup_ConstructionType_PropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.TypeAssm ) )
		{
			m_strCategory = Res.Strings.BOM;

			// Subscribing here rebuilds the choices each time KmPMHelper raises
			// OnSpecTypesChanged, and the initial call fills them right away.
			KmPMHelper.OnSpecTypesChanged += OnObjectTypesChanged;
			UpdateStandardValues();
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.AsmConstuctionType;
			McContext.DebugOutputMessage( "Error: cant find group for \"AsmConstuctionType\" property." );
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetConstructionType;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
		private void OnObjectTypesChanged( object sender, EventArgs e )
		{
			UpdateStandardValues();
		}
		/// <summary>
		/// Обновить ValueConverter'а для этого дескриптора.
		/// </summary>
		public virtual void UpdateStandardValues()
		{
			ICollection standartValues = null;
			
			KmProject prj = KmProject.TryGetCurrent();
			if( prj != null )
			{
				// The choices are the project's localized object type names for "PartKM" plus a
				// None entry. With no current project the list stays null.
				List<string> valuesCollection = prj.GetLocalizedObjectTypesNames( "PartKM", false );
				valuesCollection.Add( Res.Strings.None );
				standartValues = valuesCollection;
			}

			StandardValuesTypeConverter converter =
				m_TypeConverter as StandardValuesTypeConverter;

			// An existing StandardValuesTypeConverter receives the new list, even when that list
			// is null. A new converter is created only for a non-empty list; otherwise
			// m_TypeConverter is left unchanged.
			if( converter != null )
				converter.StandardValues = standartValues;
			else if( standartValues != null && standartValues.Count > 0 )
				m_TypeConverter = new StandardValuesTypeConverter( standartValues );
		}
	}
	#endregion
}

/*
 * Property descriptors for meta-object nodes. The instance descriptor finds a dynamic property by
 * walking from the node's ProjectNodeID to its KmMetaObject, then to the first bound object, then
 * to that object's first instance, and looks the property up there by system name. It is
 * display-only, because its setter does nothing. The assembly-position descriptor reads
 * AsmPosition from the meta object. It writes the value through a KmPMHelper command, with
 * view-model synchronization switched off.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Units;
using Res = McKM.Resources;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
	#region Class KmMetaObject_InstancePropertyDescriptor
	/// <summary>
	/// Дескриптор свойства единичного объекта.
	/// </summary>
	public class KmMetaObject_InstancePropertyDescriptor : KmProjectNodePropertyDescriptor
	{
		/// <summary>
		/// Type, read-only flag and category are fixed once here from the property found at
		/// construction. If no property is found, the descriptor stays typed as string, is
		/// read-only and is placed under BOM.
		/// </summary>
		public KmMetaObject_InstancePropertyDescriptor( 
			KmMetaObjectViewModel owner, string sysName, string strDisplayName )
			: base( owner, sysName, false, false )
		{
			m_locName = strDisplayName;
			m_propType = typeof( string );
						
			McDynamicProperty prop = _GetProperty();
			if( prop != null )
			{
				m_IsReadOnly = prop.IsReadOnly;
				object val = prop.GetValue();
				// A null current value leaves the type as string, since no runtime type can be
				// taken from null.
				if( val != null )
					m_propType = val.GetType();
				m_strCategory = prop.Category;
			}
			else
			{
				m_IsReadOnly = true;
				m_strCategory = Res.Strings.BOM;
			}
		}
		/// <summary>
		/// Вернуть значение свойтсва.
		/// </summary>
		/// <param name="component"></param>
		/// <returns></returns>
		public override object GetValue( object component )
		{
			McDynamicProperty theProp = _GetProperty();
			if( theProp != null )
				return theProp.GetValue();
			// When no property can be found, the getter returns the double 0.0 rather than null.
			return 0.0;
		}
		/// <summary>
		/// Задать значение свойтсва.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="value"></param>
		public override void SetValue( object component, object value )
		{
		}
		/// <summary>
		/// Вернуть ссылку на экземпляр объекта из единичного объекта единицу в величиной ProjectNodeID.
		/// </summary>
		/// <returns></returns>
		protected KmObjectInstance _GetInstance()
		{
			KmMetaObject mdlPart = null;
			McObjectId ProjNodeID = ProjectNodeID;
			if( ProjNodeID.IsNull == false )
				mdlPart = KmPMHelper.GetMetaObject( ProjNodeID );

			if( mdlPart != null )
			{
				List<KmObjectInstance> instances = null;

				// Only the first bound object and its first instance are used. A null or empty
				// list at either step makes the method return null.
				List<KmObject> partsGroups = mdlPart.GetBoundObjects(true);
				if( partsGroups != null && partsGroups.Count > 0 )
					instances = partsGroups[0].GetInstances(false);

				if( instances != null && instances.Count > 0 )
					return instances[0];
			}
			return null;
		}
		protected McDynamicProperty _GetProperty()
		{
			McDynamicProperty prop = null;
			KmObjectInstance PartInstance = _GetInstance();
			if( PartInstance != null )
				prop = PartInstance.GetProperty( m_sysName );
			return prop;
		}
	}
	#endregion

	#region Class KmMetaObjectInsertion_AsmPosition_PropertyDescriptor
	/// <summary>
	/// Дескриптор "Позиция внутри сборки". 
	/// Позиция может быть числом (деталь или другой неразукрупняющийся элемент), 
	/// или быть двойным числом через точку (разукрупняющийся элемент).
	/// </summary>
	public class KmMetaObjectInsertion_AsmPosition_PropertyDescriptor : KmProjectNodePropertyDescriptor
	{
		public KmMetaObjectInsertion_AsmPosition_PropertyDescriptor( KmMetaObjectViewModel Owner )
			: base( Owner, "_pos", false, false )
		{
			m_locName = Res.Strings.Position;
			m_strCategory = Res.Strings.BOM;

			KmMetaObject mo = null;
			if( Owner != null )
				mo = Owner.GetMetaObject();

			// Without a meta object m_propType is not set here.
			if( mo != null )
				m_propType = mo.AsmPosition.GetType();
		}
		public override object GetValue( object component )
		{
			KmMetaObject mo = GetMetaObject();
			if( mo != null )
				return mo.AsmPosition;
			return 0; // Если не удалось найти - то 0.
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command_DontSynchronizeViewModel = true; // Запретить автоматическую синхронизацию в командах. 
            
			KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_SetAsmPosition;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
		protected KmMetaObject GetMetaObject()
		{
			McObjectId moID = ProjectNodeID; 
			if( moID.IsNull == false )
				return KmPMHelper.GetMetaObject( moID );
			return null;
		}
	}
	#endregion
}

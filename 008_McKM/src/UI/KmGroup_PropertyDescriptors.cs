/*
 * Two BOM-category group property descriptors that each read one flag from the KmGroup returned by
 * GetGroup. Neither writes to the group directly: each setter loads KmPMHelper's shared command
 * fields (command kind, target node, new value) and then calls RunCommand. A missing group gives
 * null plus a debug message, and writes are dropped while KmPMHelper.IsInCommand is set.
 */
using Pelvira;
using Pelvira.Units;
using Pelvira.AplicationServices;
using Res = McKM.Resources;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
	#region Class KmGroup_SyncPlatesPosition_PropertyDescriptor
	/// <summary>
	/// Дескриптор "Синхронизировать позицию деталей пластин". 
	/// </summary>
	public class KmGroup_SyncPlatesPosition_PropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroup_SyncPlatesPosition_PropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, "Sync plates positions" )
		{
			m_strCategory = Res.Strings.BOM;
			m_locName = "Sync plates positions";
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.SyncPlateAsmPosAndPartPos;
			McContext.DebugOutputMessage( "Error: cant find group for \"SyncPlateAsmPosAndPartPos\" property." );
			return null;
		}
		public override void SetValue( object component, object value )
		{
			// Returning here means a write that arrives while a command is already running does
			// not start another command.
			if( KmPMHelper.IsInCommand )
				return;

			// Command kind, target node ID and new value are all stored on KmPMHelper before
			// RunCommand is called.
			KmPMHelper.Command = KmProjectManagerCommand.kGroup_SyncPlatesPos;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	} 
	#endregion

	#region Class KmGroup_ShowPlatePrefix_PropertyDescriptor
	/// <summary>
	/// Дескриптор "Показывать префикс пластины".
	/// </summary>
	public class KmGroup_ShowPlatePrefix_PropertyDescriptor : KmGroupPropertyDescriptor
	{
		public KmGroup_ShowPlatePrefix_PropertyDescriptor( KmGroupNodeViewModel Owner )
			: base( Owner, KmPMHelper.GetName( () => Res.Strings.ShowPlatePrefix ) )
		{
			m_strCategory = Res.Strings.BOM;
		}
		public override object GetValue( object component )
		{
			KmGroup group = GetGroup();
			if( group != null )
				return group.ShowPlatePrefix;
			McContext.DebugOutputMessage( "Error: cant find group for \"SyncPlateAsmPosAndPartPos\" property." );
			return null;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_ShowPlatePrefix;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
	} 
	#endregion
}

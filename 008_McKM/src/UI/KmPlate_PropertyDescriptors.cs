/*
 * Plate property descriptors. One shows a plate's position inside its assembly and writes it
 * through a KmPMHelper command. The other offers material choices taken from MaterialStore for the
 * current standard.
 */
using Pelvira;
using Pelvira.Units;
using Pelvira.AplicationServices;
using Pelvira.Wpf.Converters;
using McKM.ProjectManager.ViewModels;
using McKM.UI;
using Res = McKM.Resources;

namespace McKM.UI
{
	#region Class KmPlate_Position_PropertyDescriptor
	/// <summary>
	/// Дескриптор "Позиция" в контексте сборки. 
	/// </summary>
	public class KmPlate_Position_PropertyDescriptor : KmProjectNodePropertyDescriptor
	{
		public KmPlate_Position_PropertyDescriptor( KmPlateViewModel Owner )
			: base( Owner, "_pos", false, false )
		{
			// Type, caption and category are set only when the plate is found at construction;
			// otherwise this constructor leaves them unset.
			KmMetaPlate plate = GetPlate();
			if( plate != null )
			{
				m_propType = plate.AsmPosition.GetType();
				m_locName = Res.Strings.Position;
				m_strCategory = Res.Strings.BOM;
			}
		}
		public override object GetValue( object component )
		{
			KmMetaPlate plate = GetPlate();
			if( plate != null )
				return plate.AsmPosition;
			// A missing plate shows as an empty string.
			return string.Empty;
		}
		public override void SetValue( object component, object value )
		{
			if( KmPMHelper.IsInCommand )
				return;

			KmPMHelper.Command_DontSynchronizeViewModel = true;

			KmPMHelper.Command = KmProjectManagerCommand.kPlate_SetAsmPosition;
			KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
			// Unlike the meta-object position setter, this setter also passes the property's
			// system name ("_pos") to the command.
			KmPMHelper.Command_PropertySystemName = m_sysName;
			KmPMHelper.Command_SetValue = value;
			KmPMHelper.RunCommand();
		}
		protected KmMetaPlate GetPlate()
		{
			McObjectId plateID = ProjectNodeID;
			if( plateID.IsNull == false )
				return KmPMHelper.GetPlate(plateID);
			return null;
		}
	}
	#endregion

	#region Class KmPlate_MaterialPropertyDescriptor
	/// <summary>
	/// Дескриптор параметра "Материал" детали пластины.
	/// </summary>
	public class KmPlate_MaterialPropertyDescriptor : KmPlate_PropertyDescriptor
	{
		public KmPlate_MaterialPropertyDescriptor( KmPlateViewModel Owner, string sysName,
			McDynamicProperty property ) :
			base( Owner, property )
		{
			// The converter is built once from the current standard's material list.
			// UpdateStandardValues later replaces the list on that same converter, and does
			// nothing if m_TypeConverter is not a StandardValuesTypeConverter.
			m_TypeConverter = new StandardValuesTypeConverter(
				MaterialStore.MaterialListForCurrentStandard );
		}

		public override void UpdateStandardValues()
		{
			StandardValuesTypeConverter converter =
				m_TypeConverter as StandardValuesTypeConverter;

			if( converter != null )
			{
				converter.StandardValues =
					MaterialStore.MaterialListForCurrentStandard;
			}
		}

	}
	#endregion
}

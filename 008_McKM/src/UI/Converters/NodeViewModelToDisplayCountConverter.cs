/*
 * Maps a view model to a bool: true for KmGroupNodeViewModel, KmMetaObjectViewModel,
 * KmPlateViewModel, RfMetaObjectViewModel, KmMetaPileViewModel, KmMetaFenceViewModel and
 * KmMetaBoltedConnectionViewModel, and true for a KmView_ViewModel only when IsJoint is set. Null
 * and every other value give false. ConvertBack returns the value unchanged.
 */
using System;

using System.Windows.Data;

namespace McKM.UI.Converters;

public class NodeViewModelToDisplayCountConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value == null)
		{
			return false;
		}
		if (value is ProjectManager.ViewModels.KmGroupNodeViewModel)
		{
			return true;
		}
		else
		if (value is ProjectManager.ViewModels.KmMetaObjectViewModel)
		{
			return true;
		}
		else
		if (value is ProjectManager.ViewModels.KmPlateViewModel)
		{
			return true;
		}
		else
		if (value is ProjectManager.ViewModels.RfMetaObjectViewModel)
		{
			return true;
		}
		else
		if (value is ProjectManager.ViewModels.KmMetaPileViewModel)
		{
			return true;
		}
		else
		if (value is ProjectManager.ViewModels.KmMetaFenceViewModel)
		{
			return true;
		}
		// Болтовые соединения
		if (value is ProjectManager.ViewModels.KmMetaBoltedConnectionViewModel)
		{
			return true;
		}
		else
		{
			// A failed cast gives null, so any type not matched above ends at false.
			ProjectManager.ViewModels.KmView_ViewModel? jointVm = value as ProjectManager.ViewModels.KmView_ViewModel;
			if ((jointVm != null) && (jointVm.IsJoint))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	} // Converter.Convert

	public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
	{
		return value;

	} // Converter.ConvertBack

} // NodeViewModelToDisplayCountConverter

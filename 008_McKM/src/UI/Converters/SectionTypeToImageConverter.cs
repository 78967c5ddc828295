/*
 * Supplies the image for a composite section type. Convert reads the section type from the
 * converter parameter, not the bound value, and always asks for the dark 20x20 image.
 * GetImageBySectionType is a public static lookup that others can call directly. It walks an
 * if-else chain in which each KmCompositeSectionType has a pair of ImageStore images, one dark
 * 20x20 and one 16x16. The bool argument picks which image of the pair is returned, and a type
 * with no branch gives null. ConvertBack hands the value back unchanged.
 */
using McKM.UI;
using static McKM.KmObject;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace McKM.UI.Converters;

/// <summary>
/// Возвращает изображение по типу профиля
/// </summary>
[ValueConversion(typeof(KmCompositeSectionType), typeof(ImageSource))]
public class SectionTypeToImageConverter : IValueConverter
{
	/// <summary>
	/// The bound value is never read, so the binding only decides when the image is refreshed; the
	/// section type itself must come in as ConverterParameter.
	/// </summary>
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		// A parameter of any other type, including a string naming an enum member, falls through
		// to null, and no image is shown.
		if (parameter is KmCompositeSectionType sectionType)
		{
			// The 16x16 images are reached only by calling GetImageBySectionType with false.
			return GetImageBySectionType(sectionType, true)!;
		}
		return null!;
	}

	/// <summary>
	/// No conversion from image back to section type is done; the incoming value is passed back as
	/// it is.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return value;
	}

	/// <summary>
	/// Изображение по типу профиля
	/// </summary>
	/// <param name="st">тип профиля</param>
	/// <param name="bSize_20x20">вернуть изображение 20x20 вместо 16x16</param>
	public static ImageSource? GetImageBySectionType(KmCompositeSectionType st, bool bSize_20x20)
	{
		// Each branch pairs one section type with two images; for example, k1Tee with true gives
		// SectionType_Tee_Dark_20x20, and with false gives SectionType_Tee_16x16.
		if (KmCompositeSectionType.k1DoubleTee == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_DoubleTee_Dark_20x20;
			return ImageStore.SectionType_DoubleTee_16x16;
		}
		else if (KmCompositeSectionType.k1Tee == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_Tee_Dark_20x20;
			return ImageStore.SectionType_Tee_16x16;
		}
		else if (KmCompositeSectionType.k1Channel == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_Channel_Dark_20x20;
			return ImageStore.SectionType_Channel_16x16;
		}
		else if (KmCompositeSectionType.k1AngleDiff == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_AngleDiff_Dark_20x20;
			return ImageStore.SectionType_AngleDiff_16x16;
		}
		else if (KmCompositeSectionType.k1AngleEqual == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_AngleEqual_Dark_20x20;
			return ImageStore.SectionType_AngleEqual_16x16;
		}
		else if (KmCompositeSectionType.k1Rectangular == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_Rectangular_Dark_20x20;
			return ImageStore.SectionType_Rectangular_16x16;
		}
		else if (KmCompositeSectionType.k1Square == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_Square_Dark_20x20;
			return ImageStore.SectionType_Square_16x16;
		}
		else if (KmCompositeSectionType.k1Circular == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_Circular_Dark_20x20;
			return ImageStore.SectionType_Circular_16x16;
		}
		else if (KmCompositeSectionType.k2SolidClosedChannels == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_SolidClosedChannels_Dark_20x20;
			return ImageStore.SectionType_SolidClosedChannels_16x16;
		}
		else if (KmCompositeSectionType.k2OpenedChannels == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_OpenedChannels_Dark_20x20;
			return ImageStore.SectionType_OpenedChannels_16x16;
		}
		else if (KmCompositeSectionType.k2SolidClosedAngles == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_SolidClosedAngles_Dark_20x20;
			return ImageStore.SectionType_SolidClosedAngles_16x16;
		}
		else if (KmCompositeSectionType.k2OpenedEqualAngles == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_OpenedEqualAngles_Dark_20x20;
			return ImageStore.SectionType_OpenedEqualAngles_16x16;
		}
		else if (KmCompositeSectionType.k2OpenedDiffShortAngles == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_OpenedDiffShortAngles_Dark_20x20;
			return ImageStore.SectionType_OpenedDiffShortAngles_16x16;
		}
		else if (KmCompositeSectionType.k2OpenedDiffLongAngles == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_OpenedDiffLongAngles_Dark_20x20;
			return ImageStore.SectionType_OpenedDiffLongAngles_16x16;
		}
		else if (KmCompositeSectionType.k2CrossEqualAngles == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_CrossEqualAngles_Dark_20x20;
			return ImageStore.SectionType_CrossEqualAngles_16x16;
		}
		else if (KmCompositeSectionType.k1BentProfile == st)
		{
			if (bSize_20x20)
				return ImageStore.SectionType_BentProfile_Dark_20x20;
			return ImageStore.SectionType_BentProfile_16x16;
		}
		// Any section type without its own branch above gives null for both sizes, so a newly
		// added type needs a new branch here to get an image.
		return null;
	}

} // SectionTypeToImageConverter

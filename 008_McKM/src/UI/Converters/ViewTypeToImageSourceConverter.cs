/*
 * Chooses a 20x20 icon for a view direction. The direction is read from the converter parameter,
 * and the bound value is ignored, so each binding fixes its icon through its parameter. Front and
 * Back share the section image, Top and Bottom share the top image, and Left and Right each have
 * their own.
 */
using Pelvira.Objects;
using System;
using System.Globalization;
using System.Windows.Data;

namespace McKM.UI.Converters
{
    [ValueConversion(typeof(McParametricObject.ViewType), typeof(System.Windows.Media.ImageSource))]
    public class ViewTypeToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be the boxed enum value itself; a plain text parameter such as
            // "Top" is a string and gives null.
            if (parameter is McParametricObject.ViewType)
            {
                McParametricObject.ViewType view = (McParametricObject.ViewType)parameter;

                var type_viewFront = McParametricObject.ViewType.Front;
                var type_viewBack = McParametricObject.ViewType.Back;
                var type_viewRight = McParametricObject.ViewType.Right;
                var type_viewLeft = McParametricObject.ViewType.Left;
                var type_viewTop = McParametricObject.ViewType.Top;
                var type_viewBottom = McParametricObject.ViewType.Bottom;

                if (type_viewTop == view)
                {
                    return ImageStore.ColumnProjection_Top_Dark_20x20;
                }
                else if (type_viewFront == view)
                {
                    return ImageStore.ColumnProjection_Section_Dark_20x20;
                }
                else if (type_viewRight == view)
                {
                    return ImageStore.ColumnProjection_Right_Dark_20x20;
                }
                else if (type_viewBack == view)
                {
                    return ImageStore.ColumnProjection_Section_Dark_20x20;
                }
                else if (type_viewLeft == view)
                {
                    return ImageStore.ColumnProjection_Left_Dark_20x20;
                }
                else if (type_viewBottom == view)
                {
                    return ImageStore.ColumnProjection_Top_Dark_20x20;
                }
            }

            // Reached for a missing parameter or a direction not listed above, leaving the image
            // empty.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only: any binding that writes back through this converter gets an
            // exception.
            throw new InvalidOperationException();
        }
    }
}

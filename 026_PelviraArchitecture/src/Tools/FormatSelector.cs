using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture.Tools
{
    // Класс предназначен для максимально возможного использования имеющихся стандартных рамок для
    // вставки на чертеж.
    class FormatSelector
    {
        #region Методы

        /// <summary>
        /// Scales are tried in style order, and within each scale sizes A4 to A0, horizontal before
        /// vertical. The first client area that holds the box wins. Afterwards the frame is moved
        /// so its client centre lies on the box centre. A null format or box leaves the frame
        /// unchanged.
        /// </summary>
        public void SelectFormat( McFormat format, BoundBlock boundBlock)
        {
            if (format == null)
                return;

            if (boundBlock == null)
                return;

            // Варианты размеров рамок 
            var variSizes = new[]
                                {
                                    McFormat.FormatSize.A4,
                                    McFormat.FormatSize.A3,
                                    McFormat.FormatSize.A2,
                                    McFormat.FormatSize.A1,
                                    McFormat.FormatSize.A0
                                };

            BoundBlock wcsClientBBox = null;

            var isFit = false;

            // Предполагаем, что бокс находится вне рамки. Первые варианты масштабов на печать - самые крупные.
            foreach (var scale in GetScaleStandardValues())
            {
                // Scales below the frame's current scale are skipped, so selection never lowers
                // it.
                if (scale < format.DbEntity.Scale)
                    continue;

                format.DbEntity.Scale = scale;

                foreach (var sizeItem in variSizes)
                {
                    format.Format = sizeItem;

                    // Отрисовка вдоль координатных осей предпочтительнее
                    format.Horizontal = true;

                    wcsClientBBox = GetWcsClientBounds(format);

                    isFit = (boundBlock.SizeByX <= wcsClientBBox.SizeByX &&
                                          boundBlock.SizeByY <= wcsClientBBox.SizeByY);

                    if (isFit)
                        break;

                    format.Horizontal = false;

                    wcsClientBBox = GetWcsClientBounds(format);

                    isFit = (boundBlock.SizeByX <= wcsClientBBox.SizeByX &&
                             boundBlock.SizeByY <= wcsClientBBox.SizeByY);

                    if (isFit)
                        break;
                }

                if (isFit)
                    break;
            }

            // В случае, когда рамку подобрать не удалось, выставляем MAX формат, горизонтальная,
            // и двигаем первоначально расположенный бокс в центр этой рамки
            if (wcsClientBBox == null || !isFit)
            {
                format.Horizontal = true;
                wcsClientBBox = GetWcsClientBounds(format);
            }

            var clientCenterOdl = wcsClientBBox.Center;
            var upBboxCenterOld = boundBlock.Center;

            // Moves the frame by the vector from its client centre to the box centre.
            format.Origin += clientCenterOdl.GetVectorTo(upBboxCenterOld);
        }

        /// <summary>
        /// Converts the current style's scale names to numbers, in the order the style lists them.
        /// </summary>
        public static IEnumerable<double> GetScaleStandardValues()
        {
            var stdValues = McObjectManager.CurrentStyle.GetScales();

            var scale = new List<double>();

            foreach (var item in stdValues)
            {
                var val = McObjectManager.CurrentStyle.NameToScale(item);
                scale.Add(val);

            }

            return scale;
        }

        /// <summary>
        /// Returns the client area in world coordinates for the frame's current size, orientation
        /// and scale.
        /// </summary>
        private static BoundBlock GetWcsClientBounds( McFormat format )
        {
            var clientBBox = format.GetClient( );

            // Так как вектор Origin никак не зависит от масштаба, то сначала нужно промасштабировать бокс
            var scaledBox = clientBBox.TransformBy(Matrix3d.Scaling(format.DbEntity.Scale, Point3d.Origin) );

            // Далее перенести на WCS
            var wcsClientBBox = scaledBox.TranslateBy( format.Origin.GetAsVector() );

            return wcsClientBBox;
        }
        #endregion
    }
}

/*
 * Fits a drawing format around a given bounding block by trying each standard scale from the
 * current style and each sheet size from A4 up to A0, first landscape and then portrait.
 * SelectFormat changes the format's scale, size and orientation in place and takes the first
 * combination whose client area is at least as large as the block on both axes. If no combination
 * fits, the format is left on the last scale and size tried, in landscape. In either case the
 * format is finally moved so that its client area is centred on the block. GetWcsClientBounds
 * turns the format's client area into world coordinates for each check.
 */
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Подбор положения и масштаба формата, чтобы формат побольше покрывал указанный MBD
	/// </summary>
	class FormatSelector
	{
        /// <summary>
        /// Выбор положения и масштаба формата
        /// </summary>
        /// <param name="format">Формат</param>
        /// <param name="boundBlock">Габарит инициализации бланка</param>
		public void SelectFormat(McFormat format, BoundBlock boundBlock)
		{
			if(format == null) return;

			if(boundBlock == null) return;

		    var formatSizes = new[] { McFormat.FormatSize.A4, McFormat.FormatSize.A3, McFormat.FormatSize.A2, McFormat.FormatSize.A1, McFormat.FormatSize.A0 };

			BoundBlock clientBoundBlock = null;

			var isOk = false;

            // Scales are tried in the order the style lists them. Scales below the format's
            // current scale are skipped, so the scale is never reduced.
            foreach (double scale in GetScaleStandardValues())
			{
				if (scale < format.DbEntity.Scale)
					continue;
				format.DbEntity.Scale = scale;

				foreach(var size in formatSizes)
				{
					format.Format = size;
					format.Horizontal = true;
					// The client bounds are recomputed after every change, because size,
					// orientation and scale all change the area. For example, a 100 x 50 client
					// area at scale 2 measures 200 x 100.
					clientBoundBlock = GetWcsClientBounds(format);
					isOk = boundBlock.SizeByX <= clientBoundBlock.SizeByX && boundBlock.SizeByY <= clientBoundBlock.SizeByY;
					if(isOk)
						break;

					format.Horizontal = false;
					clientBoundBlock = GetWcsClientBounds(format);

					isOk = boundBlock.SizeByX <= clientBoundBlock.SizeByX && boundBlock.SizeByY <= clientBoundBlock.SizeByY;
					if(isOk)
						break;
				}

				if(isOk)
					break;
			}

			// The fallback also covers the case where no scale was tried. Then clientBoundBlock is
			// still null, and the bounds come from the format's unchanged scale and size.
			if(clientBoundBlock == null || !isOk)
			{
				format.Horizontal = true;
				clientBoundBlock = GetWcsClientBounds(format);
			}

            // Only the origin is translated. The bounds are shifted by the same vector, so after
            // the move the client centre matches the block centre.
            format.Origin += clientBoundBlock.Center.GetVectorTo(boundBlock.Center);
        }

		public static IEnumerable<double> GetScaleStandardValues()
		{
			var scaleNames = McObjectManager.CurrentStyle.GetScales();
            var scaleValues = new List<double>();
            foreach (string scaleName in scaleNames)
            {
                double sclValue = McObjectManager.CurrentStyle.NameToScale(scaleName);
                scaleValues.Add(sclValue);    
            }

            return scaleValues;
        }

        /// <summary>
        /// The client area is scaled about the world origin by the format scale and only then
        /// shifted by Origin. Reversing the order would also scale the offset.
        /// </summary>
        static BoundBlock GetWcsClientBounds(McFormat format)
		{
			return format.GetClient().TransformBy(Matrix3d.Scaling(format.DbEntity.Scale, Point3d.Origin)).TranslateBy(format.Origin.GetAsVector());
		}
	}
}

/*
 * Holds a fastener's diameter and its graphic image as read-only values. Construction rejects a
 * null image with ArgumentNullException and accepts any diameter.
 */
using Pelvira.Graphics;
using System;

namespace McKM
{
    internal class Fastener
    {
        private readonly double _diameter;
        private readonly McCxImage _image;

        public Fastener(double diameter, McCxImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            _diameter = diameter;
            _image = image;
        }

        public double Diameter
        {
            get => _diameter;
        }
        public McCxImage Image
        {
            get => _image;
        }
    }
}

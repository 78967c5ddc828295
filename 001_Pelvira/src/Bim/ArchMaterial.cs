/*
 * A mutable holder for a material's name, width and colour. The setters store values as given,
 * with no range or null checks.
 */
using System.Drawing;

namespace Pelvira.Bim
{
    public class ArchMaterial
    {
        string _Name;
        double _Width;
        Color _Color;

        public ArchMaterial(string name, double width, Color color)
        {
            this._Name = name;
            this._Width = width;
            this._Color = color;
        }

        /// <summary>
        /// Defaults are an empty name rather than null, zero width and black, so a fresh instance
        /// can be read without null checks.
        /// </summary>
        public ArchMaterial()
        {
            _Name = "";
            _Width = 0;
            _Color = Color.Black;
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public double Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        public Color Color
        {
            get { return _Color; }
            set { _Color = value; }
        }
    }
}

/*
 * Holds one group of display settings (camera, translation, transparency, visibility, color)
 * together with a bit mask recording which of them were assigned. Each public setter stores its
 * value and ORs its bit into the mask, while the constructor writes defaults straight to the
 * fields, so a new instance reports Flags 0 and assigned settings can be told apart from defaults.
 */
using System;
using System.Drawing;
using Pelvira.Geometry;

namespace Pelvira.Bim
{
    /// <summary>
    ///  Группа применяемых настроек
    /// </summary>
    public class JsApply
    {
        /// <summary>
        /// Установки камеры
        /// </summary>
        public JsCamera Camera
        {
            get { return _Camera; }
            set 
            {
                _Camera = value;
                // Bits are only ever added here: assigning the same property again leaves the mask
                // unchanged, and no setter clears a bit.
                _Flags |= Flag_Camera;
            }
        }
        private JsCamera _Camera;

        /// <summary>
        /// Установка трансляции элементов модели
        /// </summary>
        public JsTranslation Translation
        {
            get { return _Translation; }
            set 
            {
                _Translation = value;
                _Flags |= Flag_Translation;
            }
        }
        private JsTranslation _Translation;

        /// <summary>
        /// Установка прозрачности в диапазоне 0...1
        /// </summary>
        public float Transparency
        {
            get { return _Transparency; }
            set 
            {
                _Transparency = value;
                _Flags |= Flag_Transparency;
            }
        }
        private float _Transparency;

        /// <summary>
        /// Установка видимости IFC-элементов в модели
        /// </summary>
        public bool Visibility
        {
            get { return _Visibility; }
            set 
            {
                _Visibility = value;
                _Flags |= Flag_Visibility;
            }
        }
        private bool _Visibility;

        /// <summary>
        /// Установка цвета IFC-элементов
        /// </summary>
        public Color Color
        {
            get { return _Color; }
            set 
            {
                _Color = value;
                _Flags |= Flag_Color;
            }
        }
        private Color _Color;

        /// <summary>
        /// Example: setting Color and then Transparency gives 8 | 2 = 10.
        /// </summary>
        private uint _Flags;
        /// <summary>
        /// Битовая маска параметров, включенных в группу
        /// </summary>
        public uint Flags
        {
            get { return _Flags; }
            // The internal setter replaces the whole mask, dropping any bits the property setters
            // have collected.
            internal set { _Flags = value; }
        }

        // Битовая маска флагов
        uint Flag_Translation   = 1;
        uint Flag_Transparency  = 2;
        uint Flag_Visibility    = 4;
        uint Flag_Color         = 8;
        uint Flag_Camera        = 16;

        /// <summary>
        ///  Конструктор
        /// </summary>
        public JsApply()
        {
            _Camera         = new JsCamera();
            _Translation    = new JsTranslation();
            // The defaults are fully opaque, visible and white. They go to the fields rather than
            // the properties, so no bit is set.
            _Transparency   = 1.0f;
            _Visibility     = true;
            _Color          = Color.White;
            _Flags          = 0;
        }
    }
}

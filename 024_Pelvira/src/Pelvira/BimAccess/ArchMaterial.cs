using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// Структура, описывающая материал
    /// </summary>
    public class ArchMaterial
    {
        private string _Name;
        private double _Width;
        private Color _Color;

        /// <summary>
        ///  к-тор
        /// </summary>
        public ArchMaterial(string name, double width, Color color)
        {
            _Name = name;
            _Width = width;
            _Color = color;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ArchMaterial()
        {
            // The default material has an empty name, zero width and black color.
            _Name = "";
            _Width = 0;
            Color color = Color.Black;
            _Color = color;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Свойство, используемое для установки наименования материала
        /// </summary>
        public string Name
        {
            set { _Name = value; }
            get { return _Name; }
        }

        /// <summary>
        /// Свойство, используемое для установки толщины материала
        /// </summary>
        public double Width
        {
            set { _Width = value; }
            get { return _Width; }
        }

        /// <summary>
        /// Свойство, используемое для установки цвета материала
        /// </summary>
        public Color Color
        {
            set { _Color = value; }
            get { return _Color; }
        }
    }

    /// <summary>
    /// Структура, используемая для хранения информации об архитектурных элементах
    /// </summary>
    public class ArchData
    {
        /// <summary>
        /// Each property group is its own dictionary, so the same key may appear in several groups
        /// with different values.
        /// </summary>
        private Dictionary<string, object> _ProjectProperties;
        private Dictionary<string, object> _ObjectProperties;
        private Dictionary<string, object> _PositionProperties;
        private Dictionary<string, object> _StyleProperties;
        private List<ArchMaterial> _Materials;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ArchData()
        {
            // All collections are created here and the properties have no setters, so callers
            // always receive non-null, mutable collections owned by this instance.
            _ProjectProperties = new Dictionary<string, object>();
            _ObjectProperties = new Dictionary<string, object>();
            _PositionProperties = new Dictionary<string, object>();
            _StyleProperties = new Dictionary<string, object>();
            _Materials = new List<ArchMaterial>();
        }               

        /// <summary>
        /// Свойства проекта архитектурного элемента 
        /// </summary>
        public IDictionary<string, object> ProjectProperties
        {
            get { return _ProjectProperties; }            
        }

        /// <summary>
        /// Свойства объекта архитектурного элемента 
        /// </summary>
        public IDictionary<string, object> ObjectProperties
        {
            get { return _ObjectProperties; }
        }

        /// <summary>
        /// Свойства положения архитектурного элемента 
        /// </summary>
        public IDictionary<string, object> PositionProperties
        {
            get { return _PositionProperties; }
        }

        /// <summary>
        /// Свойства стиля архитектурного элемента 
        /// </summary>
        public IDictionary<string, object> StyleProperties
        {
            get { return _StyleProperties; }            
        }

        /// <summary>
        /// Материалы архитектурного элемента
        /// </summary>
        public ICollection<ArchMaterial> Materials
        {
            // Exposed as ICollection, so callers can add and remove materials but cannot index
            // them through this property.
            get { return _Materials; }
        }        
    }    
}

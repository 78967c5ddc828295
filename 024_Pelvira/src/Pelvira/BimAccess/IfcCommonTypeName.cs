namespace Pelvira.BimAccess
{
    /// <summary>
    /// Класс с именами наиболее распространенных типов IFC-классов. Получение конкретных имен рекомендуется обеспечивать заменой реализации этого класса другой реализацией.
    /// </summary>
    public class IfcCommonTypeName
    {
        /// <summary>
        /// The names are lower case, so comparisons against IFC class names must use the same case
        /// or ignore case.
        /// </summary>
        private static string _ifcProject = "ifcproject";
        /// <summary>
        /// Ifc-класс "каталог" в типовой структуре каталогов проекта.
        /// </summary>
        public static string IfcProject
        {
            get { return _ifcProject; }
        }
        private static string _ifcSite = "ifcsite";
        /// <summary>
        /// Ifc-класс "стройплощадка" в типовой структуре каталогов проекта.
        /// </summary>
        public static string IfcSite
        {
            get { return _ifcSite; }
        }
        private static string _ifcBuilding = "ifcbuilding";
        /// <summary>
        /// Ifc-класс "объект в целом" в типовой иерархии объектов проекта.
        /// </summary>
        public static string IfcBuilding
        {
            get{ return _ifcBuilding; }
        }
        private static string _ifcStorey = "ifcbuildingstorey";
        /// <summary>
        /// Ifc-класс "план" в типовой иерархии объектов проекта.
        /// </summary>
        public static string IfcStorey
        {
            get{ return _ifcStorey; }
        }        
        private static string _ifcSpace = "ifcspace";
        /// <summary>
        /// Ifc-класс "помещение" в типовой иерархии объектов проекта.
        /// </summary>
        public static string IfcSpace
        {
            get { return _ifcSpace; }
        }

        private static string _ifcSpaceBoundary = "ifcrelspaceboundary";
        /// <summary>
        /// Ifc-класс "отношение ограничения помещения" в типовой иерархии объектов проекта.
        /// </summary>
        public static string IfcSpaceBoundary
        {
            get { return _ifcSpaceBoundary; }
        }

        private static string _ifcOpeningElement = "ifcopeningelement";
        /// <summary>
        /// Ifc-класс "отверстие" в типовой иерархии объектов проекта.
        /// </summary>
        public static string IfcOpeningElement 
        {
            get{ return _ifcOpeningElement; }
        }

        /// <summary>
        /// Unlike the ifc-prefixed names above, these are short category words rather than IFC
        /// class names.
        /// </summary>
        private static string _window = "window";
        /// <summary>
        /// Constant for window
        /// </summary>
        public static string Window
        {
            get { return _window; }
        }
        
        private static string _door = "door";
        /// <summary>
        /// Constant for door
        /// </summary>
        public static string Door 
        {
            get { return _door; }
        }

        private static string _column = "column";
        /// <summary>
        /// Constant for column
        /// </summary>
        public static string Column
        {
            get { return _column; }
        }
   
        private static string _slab = "slab";
        /// <summary>
        /// Constant for slab
        /// </summary>
        public static string Slab 
        {
            get { return _slab; }
        }

        private static string _wall = "wall";
        /// <summary>
        /// Constant for wall
        /// </summary>
        public static string Wall 
        {
            get { return _wall; }
        }

        private static string _stair = "stair";
        /// <summary>
        /// Constant for stair
        /// </summary>
        public static string Stair 
        {
            get { return _stair; }
        }

        private static string _space = "space";
        /// <summary>
        /// Constant for space
        /// </summary>
        public static string Space 
        {
            get { return _space; }
        }

        private static string _roof = "roof";
        /// <summary>
        /// Constant for roof
        /// </summary>
        public static string Roof
        {
            get { return _roof; }
        }        
    }
}

using System.Collections.Generic;

using Pelvira;
using McBase = Pelvira.Geometry;
using McSymbols = Pelvira.Symbols;
using McDbServices = Pelvira.DatabaseServices;

namespace Renlelia.McsObjectsMarking
{
     /// <summary>
    /// Класс ObjIdWithMarkers полезен для инициализации маркеров в конкретном Id объекта
    /// </summary>
    public class ObjIdWithMarkers
    {
        /// <summary>
        /// ID объекта
        /// </summary>
        public McObjectId objectId;

        /// <summary>
        /// Маркеры указывающие на ID объекта
        /// </summary>
        public List<McDbServices.McEntity> markers;
    }
    /// <summary>
    ///  Класс ObjWithAnnotations полезен для инициализации маркеров в конкретном объекте
    /// </summary>
    public class ObjWithAnnotations
    {
        /// <summary>
        /// Объект
        /// </summary>
        public McDbServices.McDbEntity objectEntity;

        /// <summary>
        /// Маркеры указывающие на ID объекта
        /// </summary>
        public List<McSymbols.McAnnotation> markers;
    }

}

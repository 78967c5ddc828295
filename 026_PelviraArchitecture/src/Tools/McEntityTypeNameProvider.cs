/*
 * Maps a .NET type to a platform class id by checking, in a fixed order, whether the type derives
 * from one of twelve listed entity classes. It then asks McObjectManager for that class's
 * localized name. The first match wins, so a type deriving from two of the listed classes gets the
 * name of the one checked earlier.
 */
using System;
using Pelvira.Ifc.IfcViewer;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Symbols;

namespace Pelvira.Architecture.Tools
{
    ///<summary>
    /// Класс выполняет построение текста описания типа из указанного класса
    ///</summary>
    class McEntityTypeNameProvider
    {
        /// <summary>
        /// Возвращает локализованное название типа объекта. Если передать null то вернет null
        /// </summary>
        /// <param name="mcEntityType">тип объекта, должен наследоваться от McEntity</param>
        public virtual string GetLocalizedTypeName(Type mcEntityType)
        {
            if (mcEntityType == null)
                return null;

            var classId = Guid.Empty;

            // The order of these checks matters: a type that passes an earlier IsAssignableFrom
            // test never reaches the later ones.
            if (typeof(McPTWall).IsAssignableFrom(mcEntityType))
                classId = McPTWall.TypeID;
            else if (typeof(McPTStair).IsAssignableFrom(mcEntityType))
                classId = McPTStair.TypeID;
            else if (typeof(McRoom).IsAssignableFrom(mcEntityType))
                classId = McRoom.TypeID;
            else if (typeof(McPTColumn).IsAssignableFrom(mcEntityType))
                classId = McPTColumn.TypeID;
            else if (typeof(McPTDoor).IsAssignableFrom(mcEntityType))
                classId = McPTDoor.TypeID;
            else if (typeof(McPTWindow).IsAssignableFrom(mcEntityType))
                classId = McPTWindow.TypeID;
            else if (typeof(McSlab).IsAssignableFrom(mcEntityType))
                classId = McSlab.TypeID;
            else if (typeof(McRoof).IsAssignableFrom(mcEntityType))
                classId = McRoof.TypeID;
            else if (typeof(McAxisEntity).IsAssignableFrom(mcEntityType))
                classId = McAxisEntity.TypeID;
            else if (typeof(McFormat).IsAssignableFrom(mcEntityType))
                classId = McFormat.TypeID;
            else if (typeof(McIfcEntity).IsAssignableFrom(mcEntityType))
                classId = McIfcEntity.TypeID;
            else if (typeof(DbGeometry).IsAssignableFrom(mcEntityType))
                classId = DbGeometry.TypeID;


            return McObjectManager.GetClassName(classId);
        }

        /// <summary>
        /// The generic form restricts T to McEntity and calls the virtual overload, so any override
        /// of that overload applies here too.
        /// </summary>
        public string GetLocalizedTypeName<T>() where T : McEntity
        {
            return GetLocalizedTypeName(typeof (T));
        }
    }
}

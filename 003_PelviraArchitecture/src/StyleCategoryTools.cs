/*
 * Links each registered style category to its entity type, its string name, whether it is layered,
 * and a numeric database data type. A static constructor registers six categories into three
 * dictionaries, one keyed by category, one by string and one by entity type. The extension methods
 * read these dictionaries and return 0, null or StyleCategory.None for anything not registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    internal static class StyleCategoryTools
    {
        private class Info
        {
            public Info(StyleCategory category, string categoryString, Type mcEntityType, bool isLayered, int dbDataType)
            {
                Category = category;
                CategoryString = categoryString;
                McEntityType = mcEntityType;
                IsLayered = isLayered;
                DbDataType = dbDataType;
            }

            public int DbDataType { get; set; }
            public StyleCategory Category { get; private set; }
            public string CategoryString { get; private set; }
            public Type McEntityType { get; private set; }
            public bool IsLayered { get; private set; }
        }

        /// <summary>
        /// Static field initializers run before the static constructor body, so the dictionaries
        /// exist when AddMapItem fills them.
        /// </summary>
        static StyleCategoryTools()
        {
            // Wall, slab and roof are registered as layered and so make up MaterialCategories.
            // Window, door and column are not layered.
            AddMapItem<McPTWall>(StyleCategory.Wall, "wall", true, 671);
            AddMapItem<McSlab>(StyleCategory.Slab, "slab", true, 677);
            AddMapItem<McRoof>(StyleCategory.Roof, "roof", true, 678);
            AddMapItem<McPTWindow>(StyleCategory.Window, "window", false, 670);
            AddMapItem<McPTDoor>(StyleCategory.Door, "door", false, 680);
            AddMapItem<McPTColumn>(StyleCategory.Column, "column", false, 675);
        }

        static readonly Dictionary<StyleCategory, Info> _CategoryToInfoMap = new Dictionary<StyleCategory, Info>();
        static readonly Dictionary<string, Info> _StringToInfoMap = new Dictionary<string, Info>();
        static readonly Dictionary<Type, Info> _McEntityTypeToInfoMap = new Dictionary<Type, Info>();

        public static IEnumerable<StyleCategory> StyleCategories
        { get { return _CategoryToInfoMap.Keys; } }

        /// <summary>
        /// The filter runs again on every access. IsLayeredObjectCategory therefore walks the map
        /// on each call.
        /// </summary>
        public static IEnumerable<StyleCategory> MaterialCategories
        {
            get { return _CategoryToInfoMap.Where((kvp) => { return kvp.Value.IsLayered; }).Select((kvp) => { return kvp.Key; }); }
        }

        public static int GetDbDataType(this StyleCategory category)
        {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info))
                return info.DbDataType;
            return 0;
        }

        public static string AsString(this StyleCategory category)
        {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info))
                return info.CategoryString;
            return null;
        }

        /// <summary>
        /// The lookup is an exact, case-sensitive match: "wall" finds Wall, but "Wall" gives None.
        /// A null string makes the dictionary throw.
        /// </summary>
        public static StyleCategory From(string categoryString)
        {
            Info info;
            if (_StringToInfoMap.TryGetValue(categoryString, out info))
                return info.Category;
            return StyleCategory.None;
        }

        public static bool IsLayeredObjectCategory(this StyleCategory category)
        {
            return MaterialCategories.Contains(category);
        }

        /// <summary>
        /// This is a fixed list, separate from the maps. It names the same three categories that
        /// are registered as not layered.
        /// </summary>
        public static bool IsTemplated(this StyleCategory category)
        {
            return ( category == StyleCategory.Door 
                || category == StyleCategory.Window 
                || category == StyleCategory.Column 
                );
        }

        public static Type GetMcEntityType(this StyleCategory category)
        {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info))
                return info.McEntityType;
            return null;
        }

        /// <summary>
        /// The lookup uses the exact runtime type, so a subclass of a registered entity type gives
        /// None.
        /// </summary>
        public static StyleCategory GetCategory(this McEntity entity)
        {
            if (entity == null)
                return StyleCategory.None;

            Info info;
            if (_McEntityTypeToInfoMap.TryGetValue(entity.GetType(), out info))
                return info.Category;

            return StyleCategory.None;
        }

        public static StyleCategory GetCategory(this McDbEntity dbEntity)
        {
            if (dbEntity == null)
                return StyleCategory.None;

            return GetCategory(dbEntity.Entity);
        }

        private static void AddMapItem<TMcEntity>(
              StyleCategory category
            , string categoryString
            , bool isLayered
            , int dbDataType
            ) where TMcEntity : McEntity
        {
            var type = typeof(TMcEntity);
            var info = new Info(category, categoryString, type, isLayered, dbDataType);
            // The dictionary indexer overwrites an existing entry, so a repeated category, string
            // or type keeps the last registration.
            _CategoryToInfoMap[category] = info;
            _StringToInfoMap[categoryString] = info;
            _McEntityTypeToInfoMap[type] = info;
        }
    }
}

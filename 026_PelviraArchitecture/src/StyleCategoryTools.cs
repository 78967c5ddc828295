/*
 * Maps each supported style category to its node type, entity type, text key, layering flag and
 * database data type. A static constructor builds three dictionaries that share one record per
 * category, so lookups by category, by text key and by entity runtime type return consistent data.
 * Extension methods answer single questions from those maps. For categories that are not
 * registered, they fall back to None, null or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Pelvira.Architecture {
    internal static class StyleCategoryTools {
        /// <summary>
        /// Keyed by category; also the source for the category lists below.
        /// </summary>
        static readonly Dictionary<StyleCategory, Info> _CategoryToInfoMap;
        /// <summary>
        /// Keyed by the lowercase text keys registered below; the default comparer makes lookups
        /// case-sensitive.
        /// </summary>
        static readonly Dictionary<string, Info> _StringToInfoMap;
        /// <summary>
        /// Keyed by exact runtime type, so a type derived from a registered entity type is not
        /// found.
        /// </summary>
        static readonly Dictionary<Type, Info> _McEntityTypeToInfoMap;

        static StyleCategoryTools() {
            _CategoryToInfoMap = new Dictionary<StyleCategory, Info>();
            _StringToInfoMap = new Dictionary<string, Info>();
            _McEntityTypeToInfoMap = new Dictionary<Type, Info>();
            // Wall, slab and roof are registered as layered, which makes them the material
            // categories; window, door and column are not.
            AddMapItem<WallNode, McPTWall>(StyleCategory.Wall, "wall", true, DbDataTypes.ObjWall);
            AddMapItem<SlabNode, McSlab>(StyleCategory.Slab, "slab", true, DbDataTypes.ObjSlab);
            AddMapItem<RoofNode, McRoof>(StyleCategory.Roof, "roof", true, DbDataTypes.ObjRoof);
            AddMapItem<WindowNode, McPTWindow>(StyleCategory.Window, "window", false, DbDataTypes.ObjWindow);
            AddMapItem<DoorNode, McPTDoor>(StyleCategory.Door, "door", false, DbDataTypes.ObjDoor);
            AddMapItem<ColumnNode, McPTColumn>(StyleCategory.Column, "column", false, DbDataTypes.ObjColumn);
        }

        public static IEnumerable<StyleCategory> StyleCategories {
            get {
                return _CategoryToInfoMap.Keys;
            }
        }

        public static IEnumerable<StyleCategory> MaterialCategories {
            get {
                // Re-evaluated from the map on each enumeration, yielding only entries registered
                // with isLayered set.
                return _CategoryToInfoMap.Where(kvp => kvp.Value.IsLayered).Select(kvp => kvp.Key);
            }
        }

        public static int GetDbDataType(this StyleCategory category) {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info)) {
                return info.DbDataType;
            }
            // Unregistered categories, such as None, yield 0.
            return 0;
        }

        public static String AsString(this StyleCategory category) {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info)) {
                return info.CategoryString;
            }
            return null;
        }

        public static StyleCategory From(string categoryString) {
            Info info;
            // A null string throws from the dictionary lookup. Unknown text, including "Wall" with
            // a capital letter, returns None.
            if (_StringToInfoMap.TryGetValue(categoryString, out info)) {
                return info.Category;
            }
            return StyleCategory.None;
        }

        public static bool IsLayeredObjectCategory(this StyleCategory category) {
            // Scans the layered entries on each call; with the registered set, this is true only
            // for Wall, Slab and Roof.
            return MaterialCategories.Contains(category);
        }

        public static bool IsTemplated(this StyleCategory category) {
            // A fixed list independent of the maps, so registering a category through AddMapItem
            // does not make it templated.
            return category == StyleCategory.Door
                || category == StyleCategory.Window
                || category == StyleCategory.Column;
        }

        public static Type GetMcEntityType(this StyleCategory category) {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info)) {
                return info.McEntityType;
            }
            return null;
        }

        public static Type GetNodeType(this StyleCategory category) {
            Info info;
            if (_CategoryToInfoMap.TryGetValue(category, out info)) {
                return info.NodeType;
            }
            return null;
        }

        public static StyleCategory GetCategory(this McEntity entity) {
            if (entity == null) {
                return StyleCategory.None;
            }
            Info info;
            // Uses the entity's runtime type, so only the six registered entity types resolve to a
            // category.
            if (_McEntityTypeToInfoMap.TryGetValue(entity.GetType(), out info)) {
                return info.Category;
            }
            return StyleCategory.None;
        }

        public static StyleCategory GetCategory(this McDbEntity dbEntity) {
            if (dbEntity == null) {
                return StyleCategory.None;
            }
            // A database entity resolves through its wrapped entity, and a null Entity also yields
            // None through the null check above.
            return GetCategory(dbEntity.Entity);
        }

        static void AddMapItem<TNodeBase, TMcEntity>(StyleCategory category,
            string categoryString, bool isLayered, int dbDataType)
            where TNodeBase : ArchNodeBase
            where TMcEntity : McEntity {
            var entityType = typeof(TMcEntity);
            var info = new Info(category, categoryString, typeof(TNodeBase), entityType, isLayered, dbDataType);
            // Indexer assignment overwrites, so registering the same category, text or entity type
            // twice keeps the later record in that map.
            _CategoryToInfoMap[category] = info;
            _StringToInfoMap[categoryString] = info;
            _McEntityTypeToInfoMap[entityType] = info;
        }

        private class Info {
            public Info(StyleCategory category, string categoryString, Type nodeType, Type mcEntityType, bool isLayered, int dbDataType) {
                Category = category;
                CategoryString = categoryString;
                NodeType = nodeType;
                McEntityType = mcEntityType;
                IsLayered = isLayered;
                DbDataType = dbDataType;
            }

            public StyleCategory Category { get; private set; }

            public string CategoryString { get; private set; }

            public Type NodeType { get; private set; }

            public Type McEntityType { get; private set; }

            public bool IsLayered { get; private set; }

            public int DbDataType { get; set; }
        }
    }
}

/*
 * Keeps a fixed registry of the style categories the code knows. For each one it holds a lowercase
 * string name, a layered flag and a number. The static constructor fills the lookup tables once.
 * AsString and From then convert between the enum and its string in both directions.
 * MaterialCategories filters the registry down to the layered categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture
{
    internal static class StyleCategoryTools
    {
        private class Info
        {
            public Info(StyleCategory category, string categoryString, bool isLayered, int dbDataType)
            {
                Category = category;
                CategoryString = categoryString;
                IsLayered = isLayered;
                DbDataType = dbDataType;
            }

            public StyleCategory Category { get; private set; }
            public string CategoryString { get; private set; }
            public bool IsLayered { get; private set; }
            public int DbDataType { get; set; }
        }

        /// <summary>
        /// Keyed by category. StyleCategories enumerates these keys, so only the six categories
        /// registered below appear there.
        /// </summary>
        private static readonly Dictionary<StyleCategory, Info> _CategoryToInfoMap = new Dictionary<StyleCategory, Info>();
        /// <summary>
        /// Reverse lookup used by From. It uses the default comparer, so matching is
        /// case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, Info> _StringToInfoMap = new Dictionary<string, Info>();
        private static readonly Dictionary<Type, Info> _McEntityTypeToInfoMap = new Dictionary<Type, Info>();

        static StyleCategoryTools()
        {
            // Only wall, slab and roof are marked as layered, so these three make up
            // MaterialCategories.
            AddMapItem<WallNode>(StyleCategory.Wall, "wall", true, 671);
            AddMapItem<SlabNode>(StyleCategory.Slab, "slab", true, 677);
            AddMapItem<RoofNode>(StyleCategory.Roof, "roof", true, 678);
            AddMapItem<WindowNode>(StyleCategory.Window, "window", false, 670);
            AddMapItem<DoorNode>(StyleCategory.Door, "door", false, 680);
            AddMapItem<ColumnNode>(StyleCategory.Column, "column", false, 675);
        }

        public static IEnumerable<StyleCategory> StyleCategories { get { return _CategoryToInfoMap.Keys; } }

        public static IEnumerable<StyleCategory> MaterialCategories
        {
            get
            {
                return from kvp in _CategoryToInfoMap where kvp.Value.IsLayered select kvp.Key;
            }
        }

        /// <summary>
        /// A category that was never registered, such as None, gives null.
        /// </summary>
        public static string AsString(this StyleCategory category)
        {
            Info categoryInfo;
            if (_CategoryToInfoMap.TryGetValue(category, out categoryInfo))
            {
                return categoryInfo.CategoryString;
            }

            return null;
        }

        /// <summary>
        /// For example, "wall" gives Wall, while "Wall" or an unknown string gives None. A null
        /// string makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public static StyleCategory From(string categoryString)
        {
            Info categoryInfo;
            if (_StringToInfoMap.TryGetValue(categoryString, out categoryInfo))
            {
                return categoryInfo.Category;
            }

            return StyleCategory.None;
        }

        private static void AddMapItem<TNodeBase>(StyleCategory category, string categoryString, bool isLayered, int dbDataType) where TNodeBase : ArchNodeBase
        {
            var item = new Info(category, categoryString, isLayered, dbDataType);
            // The indexer overwrites without throwing, so a repeated category or string would
            // replace the earlier entry.
            _CategoryToInfoMap[category] = item;
            _StringToInfoMap[categoryString] = item;
        }
    }
}

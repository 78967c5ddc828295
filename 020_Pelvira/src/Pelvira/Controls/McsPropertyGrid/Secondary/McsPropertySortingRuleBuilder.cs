/*
 * Builds an ordered list of property names from name prefixes.
 */
namespace Pelvira.Controls.McsPropertyGrid.Secondary {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal static class McsPropertySortingRuleBuilder {
        //Static methods
        public static string[] BuildSortingRule(PropertyDescriptorCollection objInfo, string[] signs) {
            List<string> properties = new List<string>();
            // The outer loop over signs sets the order: all names matching the first prefix,
            // case-insensitively and in collection order, then those matching the second, and so
            // on; a name matching two prefixes appears twice and a name matching none is left out.
            for (int sRank = 0; sRank < signs.Length; sRank++) {
                for (int pRank = 0; pRank < objInfo.Count; pRank++) {
                    if (objInfo[pRank].Name.StartsWith(signs[sRank], StringComparison.OrdinalIgnoreCase)) {
                        properties.Add(objInfo[pRank].Name);
                    }
                }
            }
            return properties.ToArray();
        }
    }
}

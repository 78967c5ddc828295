/*
 * Orders property names by a list of prefixes and returns them as an array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    static class McsPropertySortingRuleBuilder
    {
        /// <summary>
        /// Goes through signs in order, and for each one adds every name that starts with it,
        /// ignoring case, in collection order. With signs {"a","ab"} and names {"Abc","Bx"} the
        /// result is {"Abc","Abc"}; names matching no sign are left out.
        /// </summary>
        public static string[] BuildSortingRule(PropertyDescriptorCollection objInfo, string[] signs)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < signs.Length; i++)
            {
                for (int j = 0; j < objInfo.Count; j++)
                {
                    if (objInfo[j].Name.StartsWith(signs[i], StringComparison.OrdinalIgnoreCase))
                    {
                        list.Add(objInfo[j].Name);
                    }
                }
            }
            return list.ToArray();
        }
    }
}

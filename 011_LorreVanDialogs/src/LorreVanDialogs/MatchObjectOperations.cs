/*
 * Merges lists of matchable objects by name. SelectUniqObjects keeps one deep copy per distinct
 * name and folds the property trees of all same-named items into it through DoMerge. DoMerge pairs
 * properties by name at each level, recursing into children and combining their values with
 * mergeObjectValues, which caps each value list at ValueItemsMaxNumber.
 */
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.PropertyResource;
using System;
using System.Linq;
using System.Collections.Generic;
using Xbim.Ifc2x3.ProductExtension;
namespace LorreVanDialogs
{
    public static class MatchObjectOperations<TColl, TAssocObj> where TColl:ICollection<MatchObject<TAssocObj>>, new()
    {
        /// <summary>
        /// Static, so the cap is shared by every call that uses the same type arguments.
        /// </summary>
        static int valueItemsMaxNumber = 10;
        public static int ValueItemsMaxNumber { get => valueItemsMaxNumber; set => valueItemsMaxNumber = value; }
        public static TColl SelectUniqObjects(TColl MatchObjectsList, bool mergeObjects)
        {
            TColl uniqMatchObjectsList = new TColl();
            foreach (var o in MatchObjectsList)
            {
                var newo = new MatchObject<TAssocObj>(o);
                // Only the first item of each name is kept, and it is merged with every item of
                // that name, itself included. The top-level object's own values come only from
                // that first item, since DoMerge merges values of properties only.
                if (uniqMatchObjectsList.Where(a => a.Name == newo.Name).Count() == 0)
                {
                    foreach (var x in MatchObjectsList)
                    {
                        if (newo.Name == x.Name)
                            newo = DoMerge(x, newo);
                    }
                    uniqMatchObjectsList.Add(newo);
                }
            }
            return uniqMatchObjectsList;
        }
        private static MatchObject<TAssocObj> DoMerge(MatchObject<TAssocObj> mergeFromObject, MatchObject<TAssocObj> mergeToObject)
        {
            // When mergeToObject has more than one property, its properties are first rebuilt by
            // merging it into an emptied copy and are then put back into mergeToObject. This collapses
            // same-named properties inside it before mergeFromObject is merged in.
            if (mergeToObject == null) return null;
            if (mergeToObject.Properties.Count > 1)
            {
                var leftObject = new MatchObject<TAssocObj>(mergeToObject);
                leftObject.Properties.Clear();
                leftObject = DoMerge(mergeToObject, leftObject);
                mergeToObject.Properties.Clear();
                foreach (var lp in leftObject.Properties)
                    mergeToObject.Properties.Add(lp);
            }
            if (mergeFromObject == null) return mergeToObject;
            foreach (var p in mergeFromObject.Properties)
            {
                bool propFound = false;
                foreach (var to in mergeToObject.Properties)
                {
                    if (p.Name == to.Name)
                    {
                        propFound = true;
                        mergeObjectValues(p, to);
                        DoMerge(p, to);
                    }
                }
                // Properties with no same-named partner are added as deep copies, so their links
                // are not carried over and each starts in its DefaultState.
                if (!propFound)
                    mergeToObject.Properties.Add(new MatchObject<TAssocObj>(p));
            }
            return mergeToObject;
        }
        private static void mergeObjectValues(MatchObject<TAssocObj> mergeFromObject, MatchObject<TAssocObj> mergeToObject)
        {
            foreach (var v in mergeFromObject.Values)
            {
                // Example: with the cap at 10, a target with 9 values and a source with 3 new ones
                // ends with 10. Values already over the cap are not trimmed.
                if (mergeToObject.Values.Count>=valueItemsMaxNumber)
                {
                    return;
                }
                if (!(mergeToObject.Values.Contains(v)))
                    mergeToObject.AddValue(v);
            }
        }
    }
}

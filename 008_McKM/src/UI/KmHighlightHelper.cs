/*
 * Tracks which database objects are currently highlighted and turns the highlight on or off
 * through each entity's DbEntity. HighlightObjects can first unhighlight the tracked objects that
 * are not in the new set, then highlight the new ones. Both clear methods remove ids from the same
 * tracked set, so later calls skip objects that are already lit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM.UI
{
    public class KmHighlightHelper
    {
        #region HighlightObjects

        private HashSet<McObjectId> m_HighlightedObjectsIdSet = new HashSet<McObjectId>();

        /// <summary>
        /// Example: tracked {A,B}, new {B,C}, clearing on: A is unhighlighted, B is left alone
        /// unless forced, and C is highlighted, so {B,C} stays tracked. Returns false only for a
        /// null set.
        /// </summary>
        public bool HighlightObjects(HashSet<McObjectId> highlightObjectsIdSet, System.Drawing.Color hlClr, bool bClearAlreadyHighlightedObjects, bool bForceHighlight = false)
        {
            if (highlightObjectsIdSet == null)
            {
                return false;
            }

            if (m_HighlightedObjectsIdSet == null)
            {
                m_HighlightedObjectsIdSet = new HashSet<McObjectId>();
            }

            if (bClearAlreadyHighlightedObjects && m_HighlightedObjectsIdSet.Count > 0)
            {
                // Only objects missing from the new set are cleared, so objects kept in both sets
                // are not switched off.
                var oldHighlightedObjects = new HashSet<McObjectId>();
                foreach (var id in m_HighlightedObjectsIdSet)
                {
                    if (!highlightObjectsIdSet.Contains(id))
                    {
                        oldHighlightedObjects.Add(id);
                    }
                }

                if (oldHighlightedObjects.Count > 0)
                {
                    this.ClearHighlightObjects(oldHighlightedObjects);
                }
            }


            foreach (var id in highlightObjectsIdSet)
            {
                if (!id.IsNull)
                {
                    // bForceHighlight reapplies the highlight, for example with a new colour, to
                    // objects already tracked.
                    if (!m_HighlightedObjectsIdSet.Contains(id) || bForceHighlight)
                    {
                        var entOldGroup = id.GetObjectOfType<McEntity>();
                        if (entOldGroup != null && entOldGroup.DbEntity != null)
                        {
                            // The id is added only when its entity resolves, so ids that cannot be
                            // resolved are never tracked.
                            if (!m_HighlightedObjectsIdSet.Contains(id))
                            {
                                m_HighlightedObjectsIdSet.Add(id);
                            }
                            entOldGroup.DbEntity.Highlight(true, hlClr);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Unhighlights every tracked object that still resolves, then empties the set even for ids
        /// that could not be unhighlighted.
        /// </summary>
        public bool ClearHighlightObjects()
        {
            if (m_HighlightedObjectsIdSet == null)
            {
                return false;
            }

            foreach (var id in m_HighlightedObjectsIdSet)
            {
                if (!id.IsNull)
                {
                    var entOldGroup = id.GetObjectOfType<McEntity>();
                    if (entOldGroup != null && entOldGroup.DbEntity != null)
                    {
                        entOldGroup.DbEntity.Highlight(false);
                    }
                }
            }

            m_HighlightedObjectsIdSet.Clear();

            return true;
        }

        /// <summary>
        /// Only ids that are tracked and still resolve are unhighlighted and removed; others stay
        /// in the set, and the result is true whenever both sets exist.
        /// </summary>
        public bool ClearHighlightObjects(HashSet<McObjectId> highlightObjectsIdSet)
        {
            if (highlightObjectsIdSet == null)
            {
                return false;
            }

            if (m_HighlightedObjectsIdSet == null)
            {
                return false;
            }

            foreach (var id in highlightObjectsIdSet)
            {
                if (!id.IsNull)
                {
                    if (m_HighlightedObjectsIdSet.Contains(id))
                    {
                        var entOldGroup = id.GetObjectOfType<McEntity>();
                        if (entOldGroup != null && entOldGroup.DbEntity != null)
                        {
                            m_HighlightedObjectsIdSet.Remove(id);
                            entOldGroup.DbEntity.Highlight(false);
                        }
                    }
                }
            }

            return true;
        }
        #endregion
    }
}

/*
 * Regenerates the finish (garniture) entries that offset window and door openings in rooms, driven
 * through the IMgdDialog interface without showing any form. A caller first sets "operation". It
 * then passes the room objects to SetObjects, which in operation 0 loads an ObjectInfo for each
 * object and collects their garnitures. Last, SetParameter("loopIndexes") passes one loop-index
 * string per object. That call drops earlier generated aperture entries, adds one per opening, and
 * saves every ObjectInfo. The loaded info list and garniture collection are shared state between
 * those two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Pelvira;
using Multicad.CustomEntities;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Symbols.StandardSymbols;

namespace Pelvira.Architecture
{
    class GarnitureApertureUpdater : IMgdDialog
    {
        public void Dispose()
        {
        }
        ~GarnitureApertureUpdater()
        {
            Dispose();
        }

        public void SetUndoPoint(McUndoPoint UndoService)
        {
        }

        public IntPtr GetHandle()
        {
            return new IntPtr( 0);
        }

        /// <summary>
        /// Only operation 0 rebuilds the info list and garniture set; any other operation just
        /// swaps the object list, so later calls still use the earlier infos.
        /// </summary>
        public bool SetObjects(System.Collections.Generic.List<McObjectId> objects)
        {
            if (Operation == 0)
            {
                m_objects = objects;
                m_objectInfoList.Clear();
                if (m_objects == null)
                {
                    return false;
                }
                foreach (var id in m_objects)
                {
                    var info = new ObjectInfo();
                    // Objects whose Init fails are skipped, so m_objectInfoList can be shorter
                    // than m_objects.
                    if (info.Init(id))
                    {
                        m_objectInfoList.Add(info);
                    }
                }

                m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
            }
            else
            {
                m_objects = objects;
            }

            return true;
        }

        public bool OnEvent(int Event, object param1, object param2)
        {
            return false;
        }

        /// <summary>
        /// "loopIndexes" expects a List&lt;string&gt; whose entries line up by position with the
        /// objects from SetObjects.
        /// </summary>
        public bool SetParameter(string name, object val)
        {
            if (name == "operation")
            {
                Operation = Convert.ToInt32(val);
            }
            else if (name == "loopIndexes")
            {

                // Drops the entries generated by a previous run: aperture entries whose first prop
                // carries an "auto" flag. The i-- keeps the loop on the item that moved into the
                // freed slot.
                for (var i = 0; i < m_garnitureElements.Count; i++)
                {
                    if (m_garnitureElements[i].CalculateBy == "aperture" &&
                        m_garnitureElements[i].props[0].ObjectProperties["auto"] != null)
                    {
                        m_garnitureElements.RemoveAt(i);
                        i--;
                    }
                }

                var indexes = val as List<string>;

                // Each object that casts to McPropertySource gets a new aperture entry, linked to
                // the segment given by indexes[i].
                for (var i = 0; i < m_objects.Count; i++)
                {
                    var opening = m_objects[i].GetObject().Cast<McPropertySource>();
                    if (opening != null)
                    {
                        var garniture = ObjectInfo.CreateNew(m_objectInfoList);
                        garniture.CalculateBy = "aperture";
                        garniture.ElementType = GetElementType(new LoopIndex(indexes[i]));
                        // RealValue is the negated "rS" property of the opening, so the entry
                        // subtracts that amount.
                        garniture.RealValue = -Convert.ToDouble(opening.ObjectProperties["rS"]);


                        // The "auto" flag marks the entry as generated, so the next run removes it
                        // before adding fresh ones.
                        garniture.props[0].ObjectProperties["auto"] = 1;
                        garniture.props[0].ObjectProperties["loop_idx"] = indexes[i];
                        m_garnitureElements.Add(garniture);
                    }
                }

                // Changes reach the stored data only through SaveChanges on each info.
                m_objectInfoList.ForEach(obj => obj.SaveChanges());
            }

            return false;
        }

        /// <summary>
        /// Picks the element type of the wall-area garniture whose wall group holds the segment.
        /// Without a match it falls back to the default walls-and-partitions text, and with no
        /// loaded infos it returns an empty string.
        /// </summary>
        private string GetElementType(LoopIndex index)
        {
            if (m_objectInfoList.Count < 1)
            {
                return string.Empty;
            }
            // Wall groups are read from the first loaded info only.
            string wallGroup = m_objectInfoList[0].WallGroups.GetGroupName(index);
            foreach (var info in m_garnitureElements)
            {
                if (info.IsWallArea && (info.GetWallGroupName(info.CalculateBy) == wallGroup))
                {
                    return info.ElementType;
                }
            }
            return Resources.RoomDialogResources.GarnitureCtl_WallsAndPartitions;
        }

        public object GetParameter(string name)
        {
            return null;
        }

        public bool ShowForm(IWin32Window parent)
        {
            return false;
        }

        public void Clear()
        {
            Dispose();
        }

        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }

        public bool SetValues(List<ExValue> vls)
        {
            return false;
        }

        public List<ExValue> GetValues()
        {
            return null;
        }

        List<ObjectInfo> m_objectInfoList = new List<ObjectInfo>();
        List<McObjectId> m_objects;
        GarnitureCollection m_garnitureElements;

        private int Operation;
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Controls.McsPropertyGrid.Base;

using CalvoNia.Properties;

namespace CalvoNia
{
    /// <summary>
    /// The network objects of one data type (ports, traces or equipment) that the object edit
    /// form shows together on one tab page, in one property grid: their common properties are
    /// edited at once. The set remembers which objects it showed (SaveState), so that after it is
    /// filled again the form rebuilds the page only when they changed (TestChanges).
    /// </summary>
    public class McNetObjectsSet : IDisposable
    {
        public UniversalObjectTemplateForm m_form;
        public TabPage m_page;
        public McsPropertyGrid m_propertyGridObject;
        public int m_DbDataType;
        public bool m_bNeedRebuildPage = true;

        private readonly List<McDynPropObject2> m_listObjects = new List<McDynPropObject2>();
        private readonly Dictionary<McObjectId, DateTime> m_mapSavedState = new Dictionary<McObjectId, DateTime>();

        public List<McDynPropObject2> Objects
        {
            get { return m_listObjects; }
        }

        public void AddObject(McDynPropObject2 obj)
        {
            if (obj != null && !m_listObjects.Contains(obj))
                m_listObjects.Add(obj);
        }

        public void Clear()
        {
            m_listObjects.Clear();
        }

        /// <summary>Remembers the objects shown and when each was last changed.</summary>
        public void SaveState()
        {
            m_mapSavedState.Clear();
            foreach (McDynPropObject2 obj in m_listObjects)
                m_mapSavedState[obj.ID] = obj.LastModifyTime;
        }

        /// <summary>Whether the objects differ from those saved: others, more or fewer, or changed since.</summary>
        public bool TestChanges()
        {
            if (m_mapSavedState.Count != m_listObjects.Count)
                return true;
            foreach (McDynPropObject2 obj in m_listObjects)
            {
                DateTime time;
                if (!m_mapSavedState.TryGetValue(obj.ID, out time) || time != obj.LastModifyTime)
                    return true;
            }
            return false;
        }

        /// <summary>Prepares the grid of the page for this set: nothing shown until UpdateObjectPropGrid.</summary>
        public void InitObjectPropGrid()
        {
            if (m_propertyGridObject == null)
                return;
            m_propertyGridObject.SelectedObject = null;
            m_propertyGridObject.DisplayCategories = true;
        }

        /// <summary>Shows the object properties of the set's objects in the grid again (they may have changed), as the library editor shows its sources.</summary>
        public void UpdateObjectPropGrid()
        {
            if (m_propertyGridObject == null)
                return;
            m_propertyGridObject.SelectedObjects = m_listObjects.ConvertAll(o => (object)o.DbEntity.ObjectProperties).ToArray();
        }

        /// <summary>
        /// The menu of a property of the objects: erase the attribute from every object that may
        /// lose it, and take its value from another property of the same type.
        /// </summary>
        public void OnContextMenu(PropertyDescriptor descriptor)
        {
            if (descriptor == null || m_listObjects.Count == 0)
                return;
            ContextMenuStrip menu = new ContextMenuStrip();
            if (m_listObjects.Exists(o => o.IsOperationReady(descriptor, McDynPropObject2.McPropOperation.op_eraseSel)))
            {
                menu.Items.Add(Resources.IDS_ERASE_ATTRIBUTE, null, (sender, e) =>
                {
                    foreach (McDynPropObject2 obj in m_listObjects)
                        obj.OperateDynProperty(descriptor, McDynPropObject2.McPropOperation.op_eraseSel);
                    UpdateObjectPropGrid();
                });
            }
            List<McDynamicProperty> listVolatile, listSources;
            if (m_listObjects[0].IsPropertyPossibleTaker(descriptor, out listVolatile, out listSources))
            {
                ToolStripMenuItem take = new ToolStripMenuItem(Resources.IDS_TAKE_VALUE_FROM);
                foreach (McDynamicProperty source in listSources)
                {
                    string sourceName = source.Name;
                    take.DropDownItems.Add(source.DisplayName, null, (sender, e) =>
                    {
                        foreach (McDynPropObject2 obj in m_listObjects)
                            obj.MakeTakerProperty(obj.GetProperty(descriptor) as McDynPropertyImpl2, obj.GetProperty(sourceName) as McDynPropertyImpl2);
                        UpdateObjectPropGrid();
                    });
                }
                menu.Items.Add(take);
            }
            if (menu.Items.Count > 0)
                menu.Show(Cursor.Position);
        }

        public void Dispose()
        {
            if (m_propertyGridObject != null)
                m_propertyGridObject.SelectedObject = null;
            m_listObjects.Clear();
            m_mapSavedState.Clear();
        }
    }
}

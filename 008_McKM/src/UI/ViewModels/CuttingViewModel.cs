/*
 * Represents one cutting tool of a parent object as a leaf of the cuttings tree. It keeps the
 * tool's object id, a numbered display name and the geometry to draw. Highlighting shows that
 * geometry through the dialog's transient graphics and remembers the returned handle so it can be
 * hidden later. Deleting asks the cutting service to remove the tool by id. Only when that
 * succeeds is the node dropped from its parent, which may then remove itself from the dialog.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Collections.Generic;

namespace McKM.UI.ViewModels
{
    public class CuttingViewModel : CuttingsTreeNodeBase
    {
        #region Private
        private string m_Name;
        private McObjectId m_id;
        private List<EntityGeometry> m_Graphics;
        /// <summary>
        /// -1 means no transient graphics are shown for this node. Any other value is the handle
        /// returned by Show, and it is needed to hide them again.
        /// </summary>
        private int m_HighlightHandle = -1;
        #endregion

        public CuttingViewModel(ICuttingsVMSupport dialogVM, Km3dCuttingService cuttingService, CuttingsKMObjectViewModel parentNode, 
            McObjectId mcObjectId, string name, List<EntityGeometry> graphics, int index) : 
            base(dialogVM, parentNode, cuttingService)
        {
            m_id = mcObjectId;
            // The index is prefixed to the name: index 2 and name "Hole" give "#2: Hole".
            m_Name = $"#{index}: {name}";
            m_Graphics = graphics;
        }

        #region Properties
        public string Name
        {
            get { return m_Name; }

            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged(() => Name);
                }

            }
        }

        public McObjectId ID
        {
            get { return m_id; }
        }

        public List<EntityGeometry> Graphics
        {
            get { return m_Graphics; }
        }

        public int HighlightHandle
        {
            get { return m_HighlightHandle; }
        }

        #endregion

        /// <summary>
        /// Without a dialog there is nowhere to draw, so both showing and hiding are skipped.
        /// Hiding does nothing when no handle is held.
        /// </summary>
        public override void Highlight(bool bHighlight)
        {
            if (DialogVM == null)
                return;

            if (bHighlight)
            {
                m_HighlightHandle = DialogVM.TransientGraphics.Show(Graphics);
            }
            else if (m_HighlightHandle != -1)
            {
                DialogVM.TransientGraphics.Hide(m_HighlightHandle);
                m_HighlightHandle = -1;
            }
        }

        protected override bool DeleteCutting_CanExecute(object parameter)
        {
            return true;
        }

        protected override void DeleteCutting_Execute(object parameter)
        {
            Delete();
        }

        private void Delete()
        {
            // Hides the highlight first, because once the node leaves the tree nothing would call
            // Hide with its stored handle.
            Highlight(false);

            // When the service reports failure, the node stays in the tree and nothing is
            // refreshed. ParentNode must be set for a cutting node, since it is used here without
            // a check.
            if (CuttingService.RemoveCuttingTool(ID))
            {
                ParentNode.DeleteCuttingFromCollection(this);
                McObjectManager.UpdateAll();
            }
        }
    }
}

/*
 * Represents one object at the root of the cuttings tree and groups the cutting nodes that belong
 * to it; it is built with no parent node. Highlighting fans out to every child cutting. Removing
 * all cuttings goes through the service and clears the children. Depending on its flags, it then
 * refreshes objects and removes this node from the dialog. A node also removes itself from the
 * dialog when its last child cutting is deleted.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Collections.Generic;

namespace McKM.UI.ViewModels
{
    public class CuttingsKMObjectViewModel : CuttingsTreeNodeBase
    {
        #region Private
        private string m_Name;
        private McObjectId m_id;
        #endregion

        public CuttingsKMObjectViewModel(ICuttingsVMSupport dialogVM, Km3dCuttingService cuttingService, McObjectId mcObjectId, string name) : 
            base(dialogVM, null, cuttingService)
        {
            m_id = mcObjectId;
            m_Name = name;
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
            set { m_id = value; }
        }

        #endregion
        public override void Highlight(bool bHighlight)
        {
            if (DialogVM == null)
                return;

            foreach(CuttingViewModel cuttingVM in m_ChildNodesColl)
            {
                cuttingVM.Highlight(bHighlight);
            }
        }

        protected override bool DeleteCutting_CanExecute(object parameter)
        {
            return true;
        }

        protected override void DeleteCutting_Execute(object parameter)
        {
            // The context-menu command removes every cutting, refreshes and drops this node from
            // the dialog.
            DeleteAllCuttings(true, true);
        }

        public void DeleteAllCuttings(bool updateAll, bool deleteVMFromDialogColl)
        {
            // Children hide their graphics before the collection is cleared, because their stored
            // highlight handles are lost with them.
            Highlight(false);

            CuttingService.RemoveAllCuttingTools();

            m_ChildNodesColl.Clear();

            if (updateAll)
                McObjectManager.UpdateAll();

            if (deleteVMFromDialogColl)
                DialogVM.DeleteObjectFromCollection(this);
        }

        public void DeleteCuttingFromCollection(CuttingViewModel cuttingVM)
        {
            m_ChildNodesColl.Remove(cuttingVM);

            // An object with no cuttings left has nothing to show, so its node leaves the dialog's
            // collection.
            if (m_ChildNodesColl.Count == 0)
                DialogVM.DeleteObjectFromCollection(this);
        }
    }
}

/// <summary>
/// Содержит Класс KmViewsFolderViewModel.
/// ViewModel для базового элемента дерева - "папка видов"
/// </summary>
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq.Expressions;
using Pelvira;
using Pelvira.DatabaseServices;

using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels.Commands;

using McKM.UI;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Folder node that has no project node of its own (null is passed to base). Its children are
    /// view nodes for the parent group's views and are loaded only when the folder is expanded.
    /// </summary>
    public class KmViewsFolderViewModel : KmNodeViewModel
    {
        private bool m_IsExpanded = false;
		/// <summary>
		/// One context menu shared by every views folder.
		/// </summary>
		private static List<ICommandItem> m_ContextMenuCommands = null;

		public KmViewsFolderViewModel(KmNodeViewModel parent, ITreeViewMultiselectionViewModel treeViewMultiselectionVM) : 
												base(null, parent, treeViewMultiselectionVM)
        {
			this.Image = _GetImageSource();
		}

		/// <summary>
		/// The name is a fixed resource string. The setter ignores the value and only raises a
		/// notification.
		/// </summary>
		public override string Name
        {
            get { return McKM.Resources.Strings.PM_Views; }
            set
            {
                NotifyPropertyChanged(() => this.Name);
            }
        }

		/// <summary>
		/// Expanding loads the parent group's views into full child nodes, then refreshes their
		/// selection flags and path lines. Collapsing only changes the flag.
		/// </summary>
		public override bool IsExpanded
		{
			get { return m_IsExpanded; }
			set
			{
                if (m_IsExpanded != value)
			    {
                    m_IsExpanded = value;
                    NotifyPropertyChanged(() => this.IsExpanded);

                    if (m_IsExpanded)
                    {
                        KmGroupNodeViewModel parent = this.Parent as KmGroupNodeViewModel;

                        if (parent != null)
                        {
                            KmGroup grp = KmPMHelper.GetGroup(parent.ProjectNodeID);                            

                            if (grp != null)
                            {
                                this.InternalSynchronize(grp.GetViews(true), true, false);
                            }
                        }

                        this.UpdateChildren_AreDrawingInstancesSelectedWithin();
                        this.UpdatePathLines(false, true);
                    }                    
                }
			}
		}
		
		protected override IEnumerable<ICommandItem> GetContextMenu()
		{
			if (m_ContextMenuCommands == null)
			{
				m_ContextMenuCommands = new List<ICommandItem>();
				m_ContextMenuCommands.Add(new CommandCreateView(true));
				m_ContextMenuCommands.Add(new CommandDeleteSelectedNodes());
			}

			return m_ContextMenuCommands;
		}

		/// <summary>
		/// Passes the current expansion state, so a collapsed folder receives only a placeholder.
		/// It always returns false.
		/// </summary>
		public override bool Synchronize(object modelObject)
		{
           
            List<KmView> views = modelObject as List<KmView>;

			if (views != null)
			{
                this.InternalSynchronize(views, this.IsExpanded, true);
			}

			return false;
		}

        /// <summary>
        /// With bSynchronizeChildren it reconciles children against viewsList. Without it, it only
        /// keeps a placeholder that shows whether views exist.
        /// </summary>
        private void InternalSynchronize(List<KmView> viewsList, bool bSynchronizeChildren, bool bSynchronizeProperties)
        {
            if (bSynchronizeChildren)
            {
                // The whole pass is skipped when the project tree revision has not changed since
                // the last full pass. The revision is stored only after reconciliation succeeds.
                if (KmProjectManagerViewModel.ProjectTreeRevision != this.m_ChildrenProjectTreeRevision)
                {
                    // Every existing child starts as a removal candidate, and matched ones are
                    // taken off the list. Example: children A and B with views B and C gives B
                    // resynchronized, C added and A removed.
                    List<ITreeViewModelEx> removedChildren = new List<ITreeViewModelEx>();
                    if (this.Children != null)
                    {
                        removedChildren.AddRange(this.Children);
                    }

                    if (viewsList != null)
                    {
                        foreach (KmView view in viewsList)
                        {
                            if (view != null)
                            {
                                KmView_ViewModel viewVM = null;
                                if (view.PrjNode != null)
                                    viewVM = GetChildNode(view.PrjNode.ID) as KmView_ViewModel;

                                if (viewVM != null)
                                {
                                    removedChildren.Remove(viewVM);
                                    viewVM.Synchronize(view, true);
                                }
                                else
                                {
                                    KmView_ViewModel newChildVM = new KmView_ViewModel(view, this, m_TreeViewMultiselectionViewModel);
                                    if (newChildVM != null)
                                    {
                                        this.AddChildNode(newChildVM);
                                    }
                                }
                            }
                        }
                    }

                    foreach (ITreeViewModelEx removedChild in removedChildren)
                    {
                        this.RemoveChildNode(removedChild);
                    }

                    this.m_ChildrenProjectTreeRevision = KmProjectManagerViewModel.ProjectTreeRevision;
                }
            }
            else
            {
                // This branch reads viewsList.Count directly and relies on callers passing a
                // non-null list. A single null child is added when views exist, and children are
                // cleared when none remain.
                if ((viewsList.Count > 0) && (this.ChildrenCount == 0))
                {
                    this.AddChildNode(null);
                }
                else if ((viewsList.Count == 0) && (this.ChildrenCount > 0))
                {
                    this.ClearChildNodes();
                }
            }
        }

        /// <summary>
        /// The flag comes from the manager by the parent group's ID and is false without a group
        /// parent.
        /// </summary>
        public override void Update_AreDrawingInstancesSelectedWithin()
		{
			bool curVal = this.AreDrawingInstancesSelectedWithin;
			bool value = false;

			KmGroupNodeViewModel parent = Parent as KmGroupNodeViewModel;

			if (parent != null)
			{
				value = KmProjectManagerViewModel.ViewFolder_AreDrawingInstancesSelectedWithin(parent.ProjectNodeID.ToGuid());
			}

			this.AreDrawingInstancesSelectedWithin = value;

			// An expanded folder skips refreshing its children only when the flag was false and
			// stays false. Going from false to true, or from true to either value, refreshes them,
			// so stale child flags get cleared. Collapsed folders never refresh their children.
			if (this.IsExpanded)
			{
				if (curVal == false)
				{
					if (this.AreDrawingInstancesSelectedWithin == false)
					{
						return;
					}
				}
			}

			if (this.IsExpanded)
			{
				this.UpdateChildren_AreDrawingInstancesSelectedWithin();
			}
		}			
       
        protected override ImageSource _GetImageSource()
        {
            return ImageStore.KmViewsFolder_16x16;
        }
    }
}

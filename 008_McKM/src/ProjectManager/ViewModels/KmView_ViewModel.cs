/// <summary>
/// Содержит Класс KmView_ViewModel.
/// ViewModel для базового элемента дерева - вид
/// </summary>
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows.Media;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Text;
using Pelvira.Text.Rtf;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;

using McKM.UI;


namespace McKM.ProjectManager.ViewModels
{
	/// <summary>
	/// Tree node for a view. Name, joint flag and count are cached in fields, and Synchronize
	/// refreshes them from a KmView.
	/// </summary>
	public class KmView_ViewModel : KmNodeViewModel
	{
		/// <summary>
		/// Shared by every view node and built once. KmMain.IsAsmOccAllowed is therefore read only
		/// at that first build.
		/// </summary>
		private static List<ICommandItem> m_ContextMenuCommands = null;
		private string m_strName = string.Empty;
		private bool m_bIsJoint = false;
		private double m_Count = 0;

		/// <summary>
		/// Synchronize runs before the image is set. Its type-descriptor step does nothing while
		/// m_TypeDescriptor is still null.
		/// </summary>
		public KmView_ViewModel(KmView view, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM) : 
												base(view.PrjNode, parentVM, treeViewMultiselectionVM)
		{
			this.Synchronize(view);
			this.Image = _GetImageSource();
		}

		/// <summary>
		/// The setter does not store the value. It fills the static KmPMHelper command fields,
		/// which must all be set before RunCommand, and runs kView_SetName. m_strName changes only
		/// when UpdateName later reads a different name from the model.
		/// </summary>
		public override string Name
		{
			get
			{
				return m_strName; 
			}
			set
			{
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kView_SetName;
                KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
                KmPMHelper.Command_SetValue = value;

                KmPMHelper.RunCommand();
            }
		}

		/// <summary>
		/// Change notification is raised only when the value actually differs.
		/// </summary>
		public bool IsJoint
		{
			get { return m_bIsJoint; }
			protected set
			{
				if (value != m_bIsJoint)
				{
					m_bIsJoint = value;
					NotifyPropertyChanged(() => this.IsJoint);
				}
			}
		}
		
		public override bool AllowCopyCommands
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Joint views cannot be cut, but every view can be copied.
		/// </summary>
		public override bool AllowCutCommands
		{
			get
			{
				if (this.IsJoint)
				{
					return false;
				}

				return true;
			}
		}


		public double Count
		{
			get { return m_Count; }
			// Notifies only when Pelvira.Util.FNE reports the two doubles as different, not on
			// every assignment.
			protected set
			{
				if (Pelvira.Util.FNE(value, m_Count))
				{
					m_Count = value;
					NotifyPropertyChanged(() => this.Count);
				}
			}
		}	

		/// <summary>
		/// Returns null when this node has no project node ID.
		/// </summary>
		public KmView GetView()
        {
            if (!this.ProjectNodeID.IsNull)
            {
                return KmPMHelper.GetView(this.ProjectNodeID);
            }

            return null;
        }

		/// <summary>
		/// Returns false for anything other than a KmView. Otherwise the result reflects only
		/// whether the name changed, even if the joint flag or count changed.
		/// </summary>
		public override bool Synchronize(object modelObject)
		{
			KmView view = modelObject as KmView;
			if (view == null)
			{
				return false;
			}

			this.Update_IsJoint(view);
			this.Update_Count(view);
            this.Update_TypeDescriptor(view);
            this.Update_InstancesCount();
            
			return this.UpdateName(view);
		}

		/// <summary>
		/// Joint views may have several joint instances, and each one on the active sheet is
		/// collected. A plain view has a single instance. If that instance is on another sheet, the
		/// method returns true with an empty list.
		/// </summary>
		public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
		{
			instancesList = new List<McDbEntity>();

			KmView view = GetView();

			if (view == null)
			{
				return false;
			}

			McDocument activeSheet = McDocumentsManager.GetActiveSheet();

			if (activeSheet == null)
			{
				return false;
			}

			if (view.IsJoint)
			{
				List<KmJointInstance> instances = view.GetJointInstance(false);

				if (instances == null)
				{
					return false;
				}

				foreach (KmJointInstance inst in instances)
				{
					if ((inst != null) && (inst.DbEntity.DocumentID == activeSheet.ID))
					{
						instancesList.Add(inst.DbEntity);
						if (bGetOnlyOneInstance)
							return true;
					}
				}
			}
			else
			{
				KmViewInstance inst = view.GetInstance(false);

				if (inst == null)
				{
					return false;
				}

				if (inst.DbEntity.DocumentID == activeSheet.ID)
				{
					instancesList.Add(inst.DbEntity);
				}
			}


			return true;
		}

		/// <summary>
		/// Non-empty names pass through RtfFilter before comparison. A null model name is kept as
		/// null: string.Compare(null, "") is -1, so m_strName becomes null and a notification is
		/// raised.
		/// </summary>
		private bool UpdateName(KmView view)
		{
			if (view != null)
            {
                string text = view.Name;

                if (!string.IsNullOrEmpty(text))
                {
                    text = RtfFilter.Filter(text, Pelvira.Text.Rtf.RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
                }

                if (string.Compare(text, this.m_strName) != 0)
                {
                    this.m_strName = text;
                    this.NotifyPropertyChanged(() => this.Name);
					
					return true;
                }
			}

			return false;
		}

		private bool Update_IsJoint(KmView view)
		{
			if (view != null)
			{
				bool bIsJoint = view.IsJoint;
				if (this.IsJoint != bIsJoint)
				{
					this.IsJoint = bIsJoint;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Non-joint views always get a count of 0. For joints the count comes from the first
		/// instance whose "JointCount" property converts to double; failed conversions fall through
		/// to the next instance. Example: instances A without the property and B with value 3 give
		/// a count of 3. If no instance yields a value, the count is 0.
		/// </summary>
		private bool Update_Count(KmView view)
		{
			if (view != null)
            {
				double count = 0.0;
				if (view.IsJoint)
                {
                    List<KmJointInstance> jointInstances = view.GetJointInstance(false);

                    if ((jointInstances != null) && (jointInstances.Count > 0))
                    {
                        foreach (KmJointInstance jointInst in jointInstances)
                        {
                            if (jointInst != null)
                            {
                                McDynamicProperty prop = jointInst.GetProperty("JointCount");
                                if (prop != null)
                                {
                                    try
                                    {
                                        count = Convert.ToDouble(prop.GetValue());
                                        break;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }

				if (Pelvira.Util.FNE(this.Count, count))
				{
					this.Count = count;
					return true;
				}
            }

			return false;
		}

        /// <summary>
        /// Keeps the property set in step with the joint flag: joint views gain a Count property
        /// and other views lose it. Returns false until InitTypeDescriptor has created the
        /// descriptor.
        /// </summary>
        private bool Update_TypeDescriptor(KmView view)
        {
            if (view == null)
            {
                return false;
            }

            if (this.m_TypeDescriptor == null)
            {
                return false;
            }

            KmView_PropertyDescriptor propertyCount = null;

            // Looks up any existing Count descriptor first, so a joint view never gets a second
            // one on repeated synchronization.
            foreach (PropertyDescriptor propertyDescriptor in this.m_TypeDescriptor.GetProperties())
            {
                if (propertyDescriptor != null)
                {
                    KmView_PropertyDescriptor viewPropertyDescriptor = propertyDescriptor as KmView_PropertyDescriptor;

                    if ((viewPropertyDescriptor != null) && (viewPropertyDescriptor.ViewProperty == KmView_PropertyDescriptor.eViewProperty.eCount))
                    {
                        propertyCount = viewPropertyDescriptor;
                        break;
                    }
                }
            }

            if (view.IsJoint)
            {
                if (propertyCount == null)
                {
                    this.m_TypeDescriptor.AddProperty(new KmView_PropertyDescriptor(this, KmView_PropertyDescriptor.eViewProperty.eCount));
                }
            }

            else 
            { 
                if (propertyCount != null)
                {
                    this.m_TypeDescriptor.RemoveProperty(propertyCount.Name);
                }
            }

            return true;
        }	

        /// <summary>
        /// Built lazily, only once. Name is always added, and Count is decided by
        /// Update_TypeDescriptor from the current model view.
        /// </summary>
        protected override void InitTypeDescriptor()
        {
            if (this.m_TypeDescriptor == null)
            {
                this.m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);
                this.m_TypeDescriptor.AddProperty(new KmView_PropertyDescriptor(this, KmView_PropertyDescriptor.eViewProperty.eName));
                this.Update_TypeDescriptor(GetView());
            }
        }
        
        protected override IEnumerable<ICommandItem> GetContextMenu()
		{
			if (m_ContextMenuCommands == null)
			{
				m_ContextMenuCommands = new List<ICommandItem>();

                // When occurrence creation is allowed, its command and a null entry come first,
                // ahead of the clipboard commands.
                if (KmMain.IsAsmOccAllowed)
				{
					m_ContextMenuCommands.Add(new CommandViewCreateAsmOcc());
                    m_ContextMenuCommands.Add(null);
                }
                
				m_ContextMenuCommands.Add(new CommandCutSelectedNodes());
				m_ContextMenuCommands.Add(new CommandCopySelectedNodes());
				m_ContextMenuCommands.Add(new CommandPasteSelectedNodes());
				m_ContextMenuCommands.Add(null);
				m_ContextMenuCommands.Add(new CommandDeleteSelectedNodes());
			}

			return m_ContextMenuCommands;
		}
		
		protected override ImageSource _GetImageSource()
		{
			return ImageStore.KmView_16x16;
		}
	}
}

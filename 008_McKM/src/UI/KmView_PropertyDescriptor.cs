/*
 * Shows a view's name and, for joint views, a joint count as property grid entries; the
 * eViewProperty value chooses which one. GetValue finds the view from the project node id and
 * reads from it directly. SetValue sends only name changes, through a KmPMHelper command.
 * UpdateProperties sets the display name, the sort order and the read-only flag for the chosen
 * entry.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  // CLASS TO IMPLEMENT TYPE CONVERTER FOR KMVIEW PROPERTIES
  public class KmView_PropertyDescriptor : KmProjectNodePropertyDescriptor
  {
    public enum eViewProperty
    {
      eUndef = 0,
      eName = 1,
      eCount = 2
    }

    private eViewProperty m_ViewProperty;

    /// <summary>
    /// The system name is the name of the enum member; for example, eCount becomes "eCount". The
    /// category is set before UpdateProperties runs.
    /// </summary>
    public KmView_PropertyDescriptor(KmView_ViewModel Owner, eViewProperty property)
      : base(Owner, System.Enum.GetName(typeof(eViewProperty), property), false)
    {
      m_ViewProperty = property;

      m_strCategory = McKM.Resources.Strings.Misc;

      UpdateProperties();
    }

    /// <summary>A property of the view that the derived descriptor reads and sets itself.</summary>
    public KmView_PropertyDescriptor(KmView_ViewModel Owner, string sysName)
      : base(Owner, sysName, false)
    {
      // m_ViewProperty stays eUndef here. Unless a derived class overrides them, GetValue returns
      // null, SetValue does nothing and UpdateProperties changes nothing.
      m_strCategory = McKM.Resources.Strings.Misc;
      UpdateProperties();
    }

    public eViewProperty ViewProperty
    {
      get
      {
        return m_ViewProperty;
      }
    }

    public override Object GetValue(object component)
    {
      KmView view = GetView();
      if (view == null)
        return null;

      switch (m_ViewProperty)
      {
        case eViewProperty.eName:
        {
          return view.Name;
        }
        case eViewProperty.eCount:
        {
          // The count is read from the first non-null joint instance whose "JointCount" converts
          // to double. A failed conversion moves on to the next instance. A view that is not a
          // joint, or an empty list, gives null.
          if (view.IsJoint == false)
            break;

          List<KmJointInstance> lst = view.GetJointInstance(false);
          if (lst == null || lst.Count <= 0)
            break;

          foreach (KmJointInstance jnt in lst)
          {
            if (jnt == null)
              continue;

            McDynamicProperty prop = jnt.GetProperty("JointCount");
            if (prop != null)
            {
              try
              {
                return Convert.ToDouble(prop.GetValue());
              }
              catch
              {
              }
            }
          }

          break;
        }
      }

      return null;
    }

    public override void SetValue(object component, object value)
    {
      if (KmPMHelper.IsInCommand)
        return;

      // Only the name is written. The count entry is read-only and passes through without a
      // command.
      switch (m_ViewProperty)
      {
        case eViewProperty.eName:
        {
          KmPMHelper.Command_DontSynchronizeViewModel = true;
          KmPMHelper.Command = KmProjectManagerCommand.kView_SetName;
          KmPMHelper.Command_ProjectNodeID = this.ProjectNodeID;
          KmPMHelper.Command_SetValue = value;
          KmPMHelper.RunCommand();
          break;
        }
      }
    }

    public override void UpdateProperties()
    {
      switch (m_ViewProperty)
      {
        case eViewProperty.eName:
        {
          iSortOrder = 1;
          Set_DisplayName(McKM.Resources.Strings.Denomination);
          break;
        }

        case eViewProperty.eCount:
        {
          iSortOrder = 2;
          Set_DisplayName(McKM.Resources.Strings.ObjPropCount);
          Set_IsReadOnly(true);
          break;
        }
      }
    }

    // GET VIEW FROM DATABASE
    protected KmView GetView()
    {
      McObjectId objId = this.ProjectNodeID;
      if (objId.IsNull == false)
        return KmPMHelper.GetView(objId);

      return null;
    }
  }
}

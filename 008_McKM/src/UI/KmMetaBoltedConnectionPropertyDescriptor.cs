/*
 * Shows one property of a bolted connection in a property grid. Reads find the connection from the
 * project node id and fetch the named dynamic property from it. Writes are not applied to the
 * object directly; they go through a project manager command. UpdateProperties runs the base
 * refresh and then copies the override flags from the live property.
 */
using Pelvira;
using Pelvira.AplicationServices;

using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  // CLASS TO IMPLEMENT TYPE CONVERTER FOR KMMETABOLTEDCONNECTION PROPERTIES
  public class KmMetaBoltedConnectionPropertyDescriptor : KmProjectNodePropertyDescriptor
  {
    private bool m_CanBeOverriden = false;
    private bool m_IsOverriden = false;

    /// <summary>
    /// The sort order comes from the caller rather than from a name table. property must not be
    /// null, because its name is read in the base call.
    /// </summary>
    public KmMetaBoltedConnectionPropertyDescriptor(KmMetaBoltedConnectionViewModel Owner, McDynamicProperty property, int iPropSortOrder)
      : base(Owner, property.Name, true)
    {
      iSortOrder = iPropSortOrder;
    }

    public bool CanBeOverriden
    {
      get
      {
        return m_CanBeOverriden;
      }
    }

    public bool IsOverrided
    {
      get
      {
        return m_IsOverriden;
      }
    }

    // WRITE VALUE TROUGHT KMCOMMAND
    public override void SetValue(object component, object value)
    {
      // Writes are ignored while KmPMHelper reports that a command is already running.
      if (KmPMHelper.IsInCommand)
        return;

      McDynamicProperty property = this._GetProperty();
      if (property == null)
        return;

      // The command inputs are set on KmPMHelper's shared state, and all of them must be set
      // before RunCommand. Nothing is sent when the connection or the property can't be found.
      KmPMHelper.Command_DontSynchronizeViewModel = true;
      KmPMHelper.Command = KmProjectManagerCommand.kMetaBoltedConnection_SetProperty;
      KmPMHelper.Command_McDynamicProperty = property;
      KmPMHelper.Command_SetValue = value;
      KmPMHelper.RunCommand();
    }

    // READ VALUES
    protected override McDynamicProperty _GetProperty()
    {
      KmMetaBoltedConnection mbc = this.GetKmMetaBoltedConnection();
      if (mbc == null)
        return null;

      return mbc.GetProperty(this.Name);
    }

    // GET STRUCT FROM DATABASE
    protected KmMetaBoltedConnection GetKmMetaBoltedConnection()
    {
      McObjectId objId = this.ProjectNodeID;
      if (objId.IsNull == false)
        return KmPMHelper.GetKmMetaBoltedConnection(objId);
      else
        return null;
    }

    public override void UpdateProperties()
    {
      base.UpdateProperties();

      // The flags change only when the property implements IOverridableMcProperty. Otherwise they
      // keep their last values, which start as false.
      IOverridableMcProperty ovProp = _GetProperty() as IOverridableMcProperty;
      if (ovProp != null)
      {
        m_CanBeOverriden = ovProp.CanBeOverriden;
        m_IsOverriden = ovProp.IsOverrided; ;
      }
    }
  }
}

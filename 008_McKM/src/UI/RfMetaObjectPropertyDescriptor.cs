/*
 * Shows one property of a reinforcing object in a property grid. Reads find the object from the
 * project node id and fetch the named dynamic property. Writes are set on KmPMHelper as a
 * set-property command and run, unless a command is already running or the property is missing.
 * Only the "rfObjType" descriptor subscribes to spec type changes, which rebuild its standard
 * values. No sort order is set here.
 */
using System;

using Pelvira;
using Pelvira.AplicationServices;

using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  // CLASS TO IMPLEMENT TYPE CONVERTER FOR RfMetaObject PROPERTIES
  public class RfMetaObjectPropertyDescriptor : KmProjectNodePropertyDescriptor
  {
    public RfMetaObjectPropertyDescriptor(RfMetaObjectViewModel Owner, McDynamicProperty property)
      : base(Owner, property.Name, true)
    {
      if ("rfObjType" == this.Name)
        KmPMHelper.OnSpecTypesChanged += new EventHandler(this.OnSpecTypesChanged);
    }

    // WRITE VALUE TROUGHT KMCOMMAND
    public override void SetValue(object component, object value)
    {
      if (KmPMHelper.IsInCommand)
        return;

      McDynamicProperty property = this._GetProperty();
      if (property == null)
        return;

      KmPMHelper.Command_DontSynchronizeViewModel = true;
      KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObject_SetProperty;
      KmPMHelper.Command_McDynamicProperty = property;
      KmPMHelper.Command_SetValue = value;
      KmPMHelper.RunCommand();
    }

    // READ VALUES
    protected override McDynamicProperty _GetProperty()
    {
      RfMetaObject obj = this.GetRfMetaObject();
      if (obj == null)
        return null;

      return obj.GetProperty(this.Name);
    }


    // UPDATE STANDARD VALUES
    private void OnSpecTypesChanged(object sender, EventArgs e)
    {
      UpdateStandardValues();
    }

    // GET REINFORCING ELEMENT FROM DATABASE
    protected RfMetaObject GetRfMetaObject()
    {
      // A null node id gives null, so _GetProperty reports no property and SetValue does nothing.
      McObjectId objId = this.ProjectNodeID;
      if (objId.IsNull == false)
        return KmPMHelper.GetRfMetaObject(objId);
      else
        return null;
    }
  }
}

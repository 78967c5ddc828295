/*
 * Shows one property of a fence object in a property grid. The constructor fixes the display order
 * from the property name. For the "objType" property only, it also subscribes to
 * KmPMHelper.OnSpecTypesChanged so that its standard values are rebuilt when the spec types
 * change. Reads find the fence by the project node id and fetch the named dynamic property. Writes
 * are passed to KmPMHelper as a fence set-property command.
 */
using System;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;

using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  // CLASS TO IMPLEMENT TYPE CONVERTER FOR KMMETAFENCE PROPERTIES
  public class KmMetaFencePropertyDescriptor : KmProjectNodePropertyDescriptor
  {
    public KmMetaFencePropertyDescriptor(KmMetaFenceViewModel Owner, McDynamicProperty property)
      : base(Owner, property.Name, true)
    {
      if ("objType" == this.Name)
        KmPMHelper.OnSpecTypesChanged += new EventHandler(this.OnSpecTypesChanged);

      string sPropName = string.Empty;
      if (property != null)
        sPropName = property.Name;

      // Known names get fixed positions from 1 to 10; for example, "prtcount" gives 6. Any other
      // name keeps the inherited sort order and only writes a debug warning.
      if ("feDescr" == sPropName)
        iSortOrder = 1;
      else if ("feDesign" == sPropName)
        iSortOrder = 2;
      else if ("objType" == sPropName)
        iSortOrder = 3;
      else if ("prtpos" == sPropName)
        iSortOrder = 4;
      else if ("_pos" == sPropName)
        iSortOrder = 5;
      else if ("prtcount" == sPropName)
        iSortOrder = 6;
      else if ("fe_Mass" == sPropName)
        iSortOrder = 7;
      else if ("fe_MassAll" == sPropName)
        iSortOrder = 8;
      else if ("L" == sPropName)
        iSortOrder = 9;
      else if ("H" == sPropName)
        iSortOrder = 10;
      else
      {
        StringBuilder sError = new StringBuilder();
        sError.Append("Warning! iSortOrder for KmMetaFence property ");
        sError.Append("\"");
        sError.Append(sPropName);
        sError.Append("\"");
        sError.Append(" is not set.");
        McContext.DebugOutputMessage(sError.ToString());
      }
    }

    // WRITE VALUE TROUGHT KMCOMMAND
    public override void SetValue(object component, object value)
    {
      // A write is dropped while a command is running, or when the fence or its property can't be
      // found. Otherwise the property and the value are set on KmPMHelper before RunCommand.
      if (KmPMHelper.IsInCommand)
        return;

      McDynamicProperty property = this._GetProperty();
      if (property == null)
        return;

      KmPMHelper.Command_DontSynchronizeViewModel = true;
      KmPMHelper.Command = KmProjectManagerCommand.kKmMetaFence_SetProperty;
      KmPMHelper.Command_McDynamicProperty = property;
      KmPMHelper.Command_SetValue = value;
      KmPMHelper.RunCommand();
    }

    // READ VALUES
    protected override McDynamicProperty _GetProperty()
    {
      KmMetaFence metaFence = this.GetKmMetaFence();
      if (metaFence == null)
        return null;

      return metaFence.GetProperty(this.Name);
    }

    // UPDATE STANDARD VALUES
    private void OnSpecTypesChanged(object sender, EventArgs e)
    {
      UpdateStandardValues();
    }

    // GET STRUCT FROM DATABASE
    protected KmMetaFence GetKmMetaFence()
    {
      // A null project node id gives null, and _GetProperty passes that on as a missing property.
      McObjectId objId = this.ProjectNodeID;
      if (objId.IsNull == false)
        return KmPMHelper.GetKmMetaFence(objId);
      else
        return null;
    }
  }
}

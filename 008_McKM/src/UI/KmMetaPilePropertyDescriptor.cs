/*
 * Shows one property of a pile object in a property grid. The constructor fixes the display order
 * from the property name. For the "objType" property only, it also subscribes to
 * KmPMHelper.OnSpecTypesChanged so that its standard values are rebuilt when the spec types
 * change. Reads find the pile by the project node id and fetch the named dynamic property. Writes
 * are passed to KmPMHelper as a pile set-property command.
 */
using System;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;

using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  // CLASS TO IMPLEMENT TYPE CONVERTER FOR KMMETAPILE PROPERTIES
  public class KmMetaPilePropertyDescriptor : KmProjectNodePropertyDescriptor
  {
    public KmMetaPilePropertyDescriptor(KmMetaPileViewModel Owner, McDynamicProperty property)
      : base(Owner, property.Name, true)
    {
      if ("objType" == this.Name)
        KmPMHelper.OnSpecTypesChanged += new EventHandler(this.OnSpecTypesChanged);

      string sPropName = string.Empty;
      if (property != null)
        sPropName = property.Name;

      // Known names get fixed positions from 1 to 10; for example, "pe_mass" gives 6. Any other
      // name keeps the inherited sort order and only writes a debug warning.
      if ("peDescr" == sPropName)
        iSortOrder = 1;
      else if ("peDesign" == sPropName)
        iSortOrder = 2;
      else if ("objType" == sPropName)
        iSortOrder = 3;
      else if ("prtpos" == sPropName)
        iSortOrder = 4;
      else if ("prtcount" == sPropName)
        iSortOrder = 5;
      else if ("pe_mass" == sPropName)
        iSortOrder = 6;
      else if ("pe_massAll" == sPropName)
        iSortOrder = 7;
      else if ("showPnNm" == sPropName)
        iSortOrder = 8;
      else if ("pe_Len" == sPropName)
        iSortOrder = 9;
      else if ("pe_M" == sPropName)
        iSortOrder = 10;
      else
      {
        StringBuilder sError = new StringBuilder();
        sError.Append("Warning! iSortOrder for KmMetaPile property ");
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
      // A write is dropped while a command is running, or when the pile or its property can't be
      // found. Otherwise the property and the value are set on KmPMHelper before RunCommand.
      if (KmPMHelper.IsInCommand)
        return;

      McDynamicProperty property = this._GetProperty();
      if (property == null)
        return;

      KmPMHelper.Command_DontSynchronizeViewModel = true;
      KmPMHelper.Command = KmProjectManagerCommand.kKmMetaPile_SetProperty;
      KmPMHelper.Command_McDynamicProperty = property;
      KmPMHelper.Command_SetValue = value;
      KmPMHelper.RunCommand();
    }

    // READ VALUES
    protected override McDynamicProperty _GetProperty()
    {
      KmMetaPile metaPile = this.GetKmMetaPile();
      if (metaPile == null)
        return null;

      return metaPile.GetProperty(this.Name);
    }

    // UPDATE STANDARD VALUES
    private void OnSpecTypesChanged(object sender, EventArgs e)
    {
      UpdateStandardValues();
    }

    // GET STRUCT FROM DATABASE
    protected KmMetaPile GetKmMetaPile()
    {
      // A null project node id gives null, and _GetProperty passes that on as a missing property.
      McObjectId objId = this.ProjectNodeID;
      if (objId.IsNull == false)
        return KmPMHelper.GetKmMetaPile(objId);
      else
        return null;
    }
  }
}

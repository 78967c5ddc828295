/*
 * Shows one plate property in a property grid. The constructor gives a display order by name and
 * wires refresh events. "objType" listens for spec type changes. "plateMaterial" listens for
 * material standard changes and loads its choices at once. For "plateMaterial" the standard values
 * are the material list of the current standard; other names use the base list. Writes are sent as
 * a plate set-property command that names the node id and the property's system name.
 */
using System;
using System.Collections;

using Pelvira;
using Pelvira.AplicationServices;

using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
  // CLASS TO IMPLEMENT TYPE CONVERTER FOR KMPLATE PROPERTIES
  public class KmPlate_PropertyDescriptor : KmProjectNodePropertyDescriptor
  {
    public KmPlate_PropertyDescriptor(KmPlateViewModel Owner, McDynamicProperty property)
      : base(Owner, property.Name, true)
    {
      if ("objType" == this.Name)
        KmPMHelper.OnSpecTypesChanged += new EventHandler(this.OnSpecTypesChanged);

      // Names are fixed at positions 1 to 13; for example, "platesArea" gives 10. An unknown name
      // is placed last at 14 and logged.
      switch (property.Name)
      {
        case "plateDesignation":
          iSortOrder = 1;
          break;
        case "plateName":
          iSortOrder = 2;
          break;
        case "objType":
          iSortOrder = 3;
          break;
        case "accountAsType":
          iSortOrder = 4;
          break;
        case "prtpos":
          iSortOrder = 5;
          break;
        case "_pos":
          iSortOrder = 6;
          break;
        case "prtcount":
          iSortOrder = 7;
          break;
        case "plateMass1Obj":
          iSortOrder = 8;
          break;
        case "plateMass":
          iSortOrder = 9;
          break;
        case "platesArea":
          iSortOrder = 10;
          break;
        case "plateMStandard":
          iSortOrder = 11;
          break;
        case "plateMaterial":
          // The handler is hooked before the first fill, so any later change of standard refreshes
          // the material list.
          iSortOrder = 12;
          MaterialStore.OnMaterialStandardChanged += new EventHandler(this.OnMaterialStandardChanged);
          // fill in the StandardValues property
          UpdateStandardValues();
          break;
        case "unitsMeas":
          iSortOrder = 13;
          break;
        default:
          iSortOrder = 14;
          McContext.DebugOutputMessage("Warning! iSortOrder for KmMetaPlate property " +
                                       "\"" + property.Name + "\" " + "is not set.");
          break;
      }
    }

    // WRITE VALUE TROUGHT KMCOMMAND
    public override void SetValue(object component, object value)
    {
      // The command carries the node id and the system name rather than a resolved property, so no
      // check that the property exists happens here. Writes are still ignored while a command is
      // running.
      if (KmPMHelper.IsInCommand)
        return;

      KmPMHelper.Command_DontSynchronizeViewModel = true;
      KmPMHelper.Command = KmProjectManagerCommand.kPlate_SetProperty;
      KmPMHelper.Command_ProjectNodeID = this.ProjectNodeID;
      KmPMHelper.Command_PropertySystemName = this.Name;
      KmPMHelper.Command_SetValue = value;
      KmPMHelper.RunCommand();
    }

    // UPDATE STANDARD VALUES
    private void OnSpecTypesChanged(object sender, EventArgs e)
    {
      UpdateStandardValues();
    }

    // READ AND WRITE VALUES ---------------------------------------------
    protected override McDynamicProperty _GetProperty()
    {
      KmMetaPlate plate = this.GetPlate();

      if (plate == null)
        return null;

      return plate.GetProperty(this.Name);
    }

    // GET STRUCT FROM DATABASE
    protected KmMetaPlate GetPlate()
    {
      McObjectId objId = this.ProjectNodeID;
      if (objId.IsNull == false)
        return KmPMHelper.GetPlate(objId);
      else
        return null;
    }

    // GET STANDARD VALUES ------------------------------------------------
    protected override ICollection GetStandardValues()
    {
      // Returns MaterialStore's list for whichever standard is current at the time of the call, so
      // the choices follow a standard change once UpdateStandardValues runs.
      if ("plateMaterial" == this.Name)
        return MaterialStore.MaterialListForCurrentStandard;

      return base.GetStandardValues();
    }

    private void OnMaterialStandardChanged(object sender, EventArgs e)
    {
      // Only the material descriptor refreshes on this event; any other descriptor ignores it.
      if ("plateMaterial" == this.Name)
      {
        // update the StandardValues property
        UpdateStandardValues();
      }
    }
  }
}

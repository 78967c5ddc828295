using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Pelvira.Projects;

namespace Pelvira.DataServices
{
  /// <summary>
  /// A control that chooses elements of the data service's catalogue (the filter of products by
  /// their properties), as the host's filter controller (McNetDBElementFilterCtrl) drives it:
  /// the members that both of 012's filter controls (McsDBFilterCtl and the older DBFilterCtl)
  /// give alike. No file of the host's side of it is in the repository.
  /// </summary>
  public interface INetDbCtl
  {
    /// <summary>Makes the control's window.</summary>
    void CreateCtl();

    /// <summary>The control's window.</summary>
    IntPtr GetHandle();

    /// <summary>Binds the control to the host's controller, which it reports to.</summary>
    void Init(McNetDBElementFilterCtrl pCallBack);

    /// <summary>The host's controller, or null.</summary>
    McNetDBElementFilterCtrl CallBack();

    /// <summary>Where the control looks (a project node or none), for which products, and whether one element is chosen.</summary>
    void InitControl(McPrjNode node, bool allTechnics, int techIndex, bool singleSelection);

    /// <summary>The catalogue of products and their filters.</summary>
    bool InitXML(string xml);

    bool InitXML(XmlDocument doc);

    /// <summary>The elements of the data service to choose from.</summary>
    bool SetContentXML(XmlDocument xml);

    /// <summary>The properties that filter the elements.</summary>
    bool SetFilterProperties(McXmlPropertySrc src);

    /// <summary>The product shown.</summary>
    int GetCurrentTechIndex();

    /// <summary>The progress of the host's reading of elements.</summary>
    void SetProgressValue(int val);

    /// <summary>The host's reading of elements ended.</summary>
    void Stop();

    /// <summary>Shows the control in a dialog of its own.</summary>
    DialogResult ShowCtlAsDialog(IWin32Window owner, string title, System.Windows.Forms.Design.IWindowsFormsEditorService edSvc);

    /// <summary>The elements chosen, as project nodes.</summary>
    List<McPrjNode> GetSelectedAsPNodes();

    /// <summary>All the elements shown, as project nodes.</summary>
    List<McPrjNode> GetAllAsPNodes(bool bUpdatePreviously);
  }
}

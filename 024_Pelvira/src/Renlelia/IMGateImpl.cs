/*
 * Answers a gate interface's queries from the host context: platform id, culture, icons and common
 * images, data paths, layer and linetype names, and colour text. Most members forward to McContext
 * or the object manager, adding bounds or null guards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;

namespace Renlelia {
internal class IMGateImpl : Renlelia.Gate.IMGate {
  public override int GetPlatformId() {
    return (int)McContext.PlatformID;
  }

  public override bool IsFieldsEnabled() {
    // Returns true only for one platform value, and only when the configuration is neither of two
    // excluded ones.
    return McContext.PlatformID == Pelvira.PlatformID.ACAD && McContext.ConfigurationID != Pelvira.ConfigurationID.BricsCAD && McContext.ConfigurationID != Pelvira.ConfigurationID.ZwCAD;
  }

  public override CultureInfo GetCulture() {
    return McContext.GetCulture();
  }

  public override Image GetCommonImage(int image) {
    // Indices outside 0..Count-1, such as -1 or Count itself, yield null instead of throwing.
    return (image >= 0 && image < McContext.CommonImageList.Images.Count) ? McContext.CommonImageList.Images[image] : null;
  }

  public override Image GetCommonDisabledImage(int image) {
    return (image >= 0 && image < McContext.CommonImageListDisabled.Images.Count) ? McContext.CommonImageListDisabled.Images[image] : null;
  }

  public override void CallService(Renlelia.Gate.IMGate.ContextServiceType service, string id, IntPtr parent) {
    // Only Help and Options act; any other service kind does nothing.
    if (service == Renlelia.Gate.IMGate.ContextServiceType.Help) {
      McContext.CallHelp(id, parent);
    } else if (service == Renlelia.Gate.IMGate.ContextServiceType.Options) {
      McParamManager.CallOptions(id, new Pelvira.WindowWrapper(parent));
    }
  }

  public override string GetDataPath(int index) {
    return McContext.GetDataPath((McContext.DataPathType)index);
  }

  public override Icon GetAppIcon() {
    return McContext.MainIcon;
  }

  /// <summary>
  /// The form that 008's colour converters read back: "Цвет (r, g, b)"; the special colours by name.
  /// </summary>
  public override string FormatColorValue(Color color) {
    // Colours are compared by ARGB value, so a colour matches a special one whatever its name. The
    // checks run in this order, so the first equal value wins.
    if (color.ToArgb() == McDbEntity.ByLayer.ToArgb()) return "ByLayer";
    if (color.ToArgb() == McDbEntity.ByBlock.ToArgb()) return "ByBlock";
    if (color.ToArgb() == McDbEntity.ByObject.ToArgb()) return "ByObject";
    if (color.ToArgb() == McDbEntity.ByLineType.ToArgb()) return "ByLineType";
    // Alpha is dropped, and the invariant culture fixes number formatting; for example, R 255, G
    // 0, B 128 gives the prefix followed by (255, 0, 128).
    return string.Format(CultureInfo.InvariantCulture, "Цвет ({0}, {1}, {2})", color.R, color.G, color.B);
  }

  public override ICollection<string> GetLayers() {
    Pelvira.Engine.Drawing drawing = Pelvira.Engine.Database.Active;
    // With no active drawing, an empty list is returned rather than null.
    return drawing == null ? new List<string>() : drawing.Layers.ConvertAll(layer => layer.Name);
  }

  public override ICollection<string> GetLinetypes() {
    List<string> names = new List<string>();
    McStyle style = McObjectManager.CurrentStyle;
    // The loop asks for index 0 first, then names.Count, which is always the next index. The first
    // null ends the list; for example, two names followed by null queries 0, 1 and 2 and returns
    // both names.
    for (string name = style.LineTypeIndexToName(0); name != null; name = style.LineTypeIndexToName(names.Count)) {
      names.Add(name);
    }
    return names;
  }

  /// <summary>
  /// The host's colour dialog is native; the console host has none, so the colour stays.
  /// </summary>
  public override Color ShowNativeColorDialog(Color color, IWin32Window owner) {
    return color;
  }

};
} // namespace Renlelia

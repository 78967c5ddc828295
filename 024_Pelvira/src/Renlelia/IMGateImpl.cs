using System;
using System.Drawing;
using System.Globalization;
using Pelvira.AplicationServices;

namespace Renlelia {
internal class IMGateImpl : Renlelia.Gate.IMGate {
  public override int GetPlatformId() {
    return (int)McContext.PlatformID;
  }

  /// <summary>
  /// True only on the ACAD platform when the configuration is neither BricsCAD nor ZwCAD.
  /// </summary>
  public override bool IsFieldsEnabled() {
    return McContext.PlatformID == Pelvira.PlatformID.ACAD && McContext.ConfigurationID != Pelvira.ConfigurationID.BricsCAD && McContext.ConfigurationID != Pelvira.ConfigurationID.ZwCAD;
  }

  public override CultureInfo GetCulture() {
    return McContext.GetCulture();
  }

  public override Image GetCommonImage(int image) {
    // Out-of-range indexes, including negatives, yield null instead of throwing.
    return (image >= 0 && image < McContext.CommonImageList.Images.Count) ? McContext.CommonImageList.Images[image] : null;
  }

  public override Image GetCommonDisabledImage(int image) {
    return (image >= 0 && image < McContext.CommonImageListDisabled.Images.Count) ? McContext.CommonImageListDisabled.Images[image] : null;
  }

  /// <summary>
  /// Services other than Help and Options are ignored.
  /// </summary>
  public override void CallService(Renlelia.Gate.IMGate.ContextServiceType service, string id, IntPtr parent) {
    if (service == Renlelia.Gate.IMGate.ContextServiceType.Help) {
      McContext.CallHelp(id, parent);
    } else if (service == Renlelia.Gate.IMGate.ContextServiceType.Options) {
      McParamManager.CallOptions(id, parent);
    }
  }

  public override string GetDataPath(int index) {
    // The integer is cast directly to the data path enum with no range check.
    return McContext.GetDataPath((McContext.DataPathType)index);
  }

  public override Icon GetAppIcon() {
    return McContext.MainIcon;
  }

};
} // namespace Renlelia

/*
 * Contract a cuttings view model calls back into, supplying transient graphics and deleting one
 * cutting view model or all cuttings.
 */
using McKM.UI.Interfaces;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Graphics;

namespace McKM.UI.ViewModels;

public interface ICuttingsVMSupport
{
    McTransientGraphics TransientGraphics { get; }
    void DeleteObjectFromCollection(CuttingsKMObjectViewModel objectVM);
    void DeleteAllCuttings();
}

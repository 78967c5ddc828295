/*
 * Declares one read-write visibility flag for viewer objects.
 */
namespace Pelvira.Ifc.IfcViewer
{
    public interface IVisible
    {
        bool IsVisible { get; set; }
    }
}

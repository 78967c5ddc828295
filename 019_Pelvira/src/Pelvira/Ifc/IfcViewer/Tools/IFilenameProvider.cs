/*
 * Supplies a file name on demand through its single method Provide.
 */
namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal interface IFilenameProvider
    {
        string Provide();
    }
}

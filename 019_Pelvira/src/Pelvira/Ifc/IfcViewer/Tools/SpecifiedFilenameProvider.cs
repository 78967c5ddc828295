/*
 * Returns the filename given at construction on every Provide call; Dispose has nothing to
 * release.
 */
namespace Pelvira.Ifc.IfcViewer.Tools
{
    public class SpecifiedFilenameProvider : IFilenameProvider
    {
        private readonly string _filename;

        public SpecifiedFilenameProvider(string filename)
        {
            _filename = filename;
        }

        public string Provide()
        {
            return _filename;
        }

        public void Dispose()
        {
        }
    }
}

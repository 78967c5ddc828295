/*
 * Returns the filename given at construction on every call, with no prompting; a null filename is
 * passed through as is.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    internal class SpecifiedFilenameProvider : IFilenameProvider
    {
        private string _filename;

        public SpecifiedFilenameProvider(string filename)
        {
            _filename = filename;
        }

        public string Provide()
        {
            return _filename;
        }
    }
}

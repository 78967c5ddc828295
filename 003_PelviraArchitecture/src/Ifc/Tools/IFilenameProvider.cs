namespace Pelvira.Architecture.Ifc.Tools
{
    /// <summary>
    /// Provides a filename for .ifc file.
    /// </summary>
    internal interface IFilenameProvider
    {
        /// <summary>
        /// Provides name of file to which the model should be exported
        /// </summary>
        /// <returns>Filename of exist or not yet existing file with correct extension</returns>
        string Provide();
    }
}

using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.IO.Packaging;
using System.IO.Compression;

namespace LorraLix.BcfWpf.BcfInterfaces
{
    /// <summary>
    /// Reads and writes BCF files and reports success or failure as a bool.
    /// </summary>
    internal interface IBcfReadWrite
    {
        /// <summary>
        /// Read the specified BCF file
        /// </summary>
        /// <param name="bcfFilePath">Absolute source file path (including file name)</param>
        /// <returns>True if reading was successful, false if errors occured</returns>
        bool Read(string bcfFilePath);

        /// <summary>
        /// Write the specified BCF file
        /// </summary>
        /// <param name="topics">List of topics to save into the new BCF file</param>
        /// <param name="bcfFilePath">Absolute target file path (including file name)</param>
        /// <param name="bcfVersion">BCF version to use during write</param>
        /// <returns>True if writing was successfull, false if errors occured</returns>
        bool Write(ObservableCollection<BcfElementClasses.CustomTopic> topics, string bcfFilePath, string bcfVersion);
    }
}

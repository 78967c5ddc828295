using System;

namespace LorraLix.BcfWpf.BcfInterfaces {
    /// <summary>
    /// Converts between a BCF archive and a json file on disk, and reports failure through the
    /// return value.
    /// </summary>
    internal interface IBcfJsonConvert
    {
        /// <summary>
        /// Convert the BCF file at 'bcfFilePath' to a json file at 'jsonFilePath'
        /// </summary>
        /// <param name="bcfFilePath">Absolute file path to source bcf file (bcf needs to be of BCF version 2.0)</param>
        /// <param name="jsonFilePath">Absolute target file path to json file (including file name)</param>
        /// <returns>True if conversion was successful, false if errors occured during conversion</returns>
        bool ConvertBcfToJson(string bcfFilePath, string jsonFilePath);

        /// <summary>
        /// Convert the json file stored at 'jsonFilePath' to a BCF file at 'bcfFilePath'
        /// </summary>
        /// <param name="jsonFilePath">Absolute source file path to json file (including file name)</param>
        /// <param name="bcfFilePath">Absolute target file path where BCF file will be stored</param>
        /// <returns>True if conversion was successful, false if errors occured during conversion</returns>
        bool ConvertJsonToBcf(string jsonFilePath, string bcfFilePath);
    }
}

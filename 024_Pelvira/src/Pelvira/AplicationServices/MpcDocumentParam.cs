namespace Pelvira.AplicationServices
{
    /// <summary>The ids of the document's parameters (McParamManager) that plug-ins read.</summary>
    public static class MpcDocumentParam
    {
        /// <summary>The export specification of construction reports: a list whose first item is the path of its file.</summary>
        public const int ExportSpecificationName = 32100;
    }
}

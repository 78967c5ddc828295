/*
 * Holds sixteen property names as string constants, each spelled exactly like its own field.
 */
namespace McKM
{
    /// <summary>The names of the properties of a plate that a plate of a standard part keeps read-only.</summary>
    internal static class K
    {
        /// <summary>
        /// Being const, each value is compiled into the code that uses it; editing a string changes
        /// which property name is matched, while renaming only the field leaves the name unchanged.
        /// </summary>
        public const string plateStdStandard = "plateStdStandard";
        public const string plDes = "plDes";
        public const string plateMaterial = "plateMaterial";
        public const string plateMStandard = "plateMStandard";
        public const string plateLength = "plateLength";
        public const string plateWidth = "plateWidth";
        public const string plateThickness = "plateThickness";
        public const string plateArea = "plateArea";
        public const string plateView = "plateView";
        public const string plateCntTyp = "plateCntTyp";
        public const string objInsAlignType = "objInsAlignType";
        public const string prtMainCentralAxes = "prtMainCentralAxes";
        public const string prtpos = "prtpos";
        public const string plateMass = "plateMass";
        public const string unitsMeas = "unitsMeas";
        /// <summary>
        /// The class is internal, so only this assembly can use these names.
        /// </summary>
        public const string allProfilesArea = "allProfilesArea";
    }
}

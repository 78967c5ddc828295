namespace TestTool
{
    /// <summary>
    /// What the test commands share: the column of a test table where a test writes the handles of
    /// the objects it made and the column of the sample they are compared with (the columns that
    /// T_COMMON_COMPARE_GEOMETRY compares), and the separators of the entries of a cell.
    /// </summary>
    public static class Constant
    {
        public const string HANDLE_RESULT = "Объекты";
        public const string PATTERN = "Образец";

        /// <summary>Between the entries of a cell: the handles that the checks write ("0x1A;0x2B;"), or words.</summary>
        public static readonly char[] CommandEntryDelimeterAny = { ';', ' ' };

        /// <summary>Between the parts of an "object,point" entry.</summary>
        public static readonly char[] CommandEntryDelimeterComma = { ',' };
    }
}

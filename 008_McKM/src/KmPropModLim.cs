namespace McKM
{
    /// <summary>The limits of a property's editing that KmProp.SetReadOnly takes (greater than 0: read only; less than 0: editable; 0: as its source says).</summary>
    public static class KmPropModLim
    {
        public const int NonModifyable = 1;
    }
}

namespace McKM
{
    /// <summary>How the fasteners of a threaded fastening are arrayed (the array of its model: RectangularArray).</summary>
    public enum ThreadedFasteningArrayType
    {
        Rectangular,
    }
}

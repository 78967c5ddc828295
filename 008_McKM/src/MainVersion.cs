namespace McKM
{
    /// <summary>The main version of the stream form of the specification ids.</summary>
    public enum MainVersion : short
    {
        eVersion_1 = 1,
    }

    /// <summary>The sub version of the stream form of the specification ids.</summary>
    public enum SubVersion : short
    {
        eVersion_0 = 0,
    }
}

namespace McKM
{
    /// <summary>The specification of the welds of the drawing: stWeldSpecification makes one and reads nothing of it.</summary>
    public class KmWeldSpecification
    {
    }
}

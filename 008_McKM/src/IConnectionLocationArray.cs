namespace McKM
{
    /// <summary>The places of the fasteners of a connection: their shifts about the array's centre.</summary>
    public interface IConnectionLocationArray : ICenterPoint, IShiftMatrices
    {
    }
}

namespace McKM
{
    /// <summary>The application parameters of the default look of the axes of views: layer, colour, line weight and line type.</summary>
    public enum CommonParameters
    {
        DefViewAxLayer = 33310,
        DefViewAxColor = 33311,
        DefViewAxLineWeight = 33312,
        DefViewAxLinetype = 33313,
    }
}

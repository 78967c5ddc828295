namespace Pelvira.Ifc.IfcViewer
{
    /// <summary>
    /// Visibility flag of a viewer entity.
    /// </summary>
    internal interface IVisible
    {
        bool IsVisible { get; set; }
    }
}

namespace Renlelia.GUI.Controls.McsPropertyGrid.Base
{
    /// <summary>
    /// Use it for update data, when that are in sperated structures.
    /// </summary>
    public delegate void PropertiesValueChangedEventHandler(object sender, PropertiesValueChangedEventArgs e);

    /// <summary>
    /// Represents method that serve for add more to new value - formula editors.
    /// </summary>
    /// <param name="currentValue">Data value before modification.</param>
    /// <param name="additionalParametr">Data added by user.</param>
    /// <returns>Result of calculating.</returns>
    public delegate double GetNewDoubleValue(double currentValue, object additionalParametr);
    /// <summary>
    /// Allow to produce reaction on click on the row image.
    /// </summary>
    /// <param name="sender">PropertyGrid sender object.</param>
    /// <param name="e">Information about event.</param>
    public delegate void RowImageClickEventHandler(object sender, ImageIndexEventArgs e);

    /// <summary>
    /// Raised so a handler can pick the image index for a property grid row.
    /// </summary>
    public delegate void ImageIndexQueryEventHandler(object sender, ImageIndexEventArgs e);

    /// <summary>
    /// Unlike the usual event pattern, these handlers take no sender; the event arguments are the
    /// only parameter.
    /// </summary>
    public delegate void PropertyMouseUpEventHandler(PropertyMouseUpEventArgs e);

    public delegate void PropertyMouseClickEventHandler(PropertyMouseClickEventArgs e);
}

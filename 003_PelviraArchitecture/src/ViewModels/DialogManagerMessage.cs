namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Message that is send via <see cref="IDialogManager"/>
    /// </summary>
    internal class DialogManagerMessage
    {
    }
}

/*
 * Contract for a dialog that receives messages posted by a dialog manager.
 */
namespace Pelvira.Architecture.ViewModels
{
    interface IManagedDialog
    {
        void ReceiveEvent(DialogManagerMessage message);
    }
}

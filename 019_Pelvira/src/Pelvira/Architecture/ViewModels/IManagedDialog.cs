/*
 * Contract for a dialog that accepts DialogManagerMessage events.
 */
namespace Pelvira.Architecture.ViewModels
{
	internal interface IManagedDialog
	{
		void ReceiveEvent(DialogManagerMessage message);
	}
}

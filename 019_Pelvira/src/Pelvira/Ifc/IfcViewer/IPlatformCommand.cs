/*
 * Contract for a platform command that runs with the given CommandFlags.
 */
using Pelvira.Runtime;


namespace Pelvira.Ifc.IfcViewer
{
	internal interface IPlatformCommand
	{
		void Execute(CommandFlags flags);
	}
}

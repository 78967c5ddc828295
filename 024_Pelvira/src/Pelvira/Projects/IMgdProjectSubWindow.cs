/*
 * Extends the base dialog contract with a sub-window that takes an application type and a project
 * and can refresh the project; each call reports success as a one-byte boolean.
 */
using System.Runtime.InteropServices;
using Pelvira.DataServices;
namespace Pelvira.Projects
{
	public interface IMgdProjectSubWindow : IMgdBaseDialog
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetApplicationType(string sAppType);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SetProject(McProject Project);

		[return: MarshalAs(UnmanagedType.U1)]
		bool UpdateProject();
	}
}

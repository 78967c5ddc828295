/*
 * Visibility flag, marshalled as a one-byte bool in both directions.
 */
using Pelvira.Geometry;
using System.Runtime.InteropServices;

namespace Pelvira.Ifc.IfcViewer
{
	public interface IVisible
	{
		bool IsVisible { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	}
}

/*
 * Declares a symbol contract that exchanges a data string, a point collection and a
 * string-variable collection, each through a getter and a setter. Each setter returns a success
 * flag marshalled as one byte, and a version number can be read or checked.
 */
using System.Runtime.InteropServices;

namespace Pelvira.Objects
{
	public interface IWizSymbol
	{
		string getDataString();

		[return: MarshalAs(UnmanagedType.U1)]
		bool setDataString(string s);

		System.Collections.Generic.ICollection<Pelvira.Geometry.Point3d> getPoints();

		[return: MarshalAs(UnmanagedType.U1)]
		bool setPoints(System.Collections.Generic.ICollection<Pelvira.Geometry.Point3d> points);

		System.Collections.Generic.ICollection<string> getVariables();

		[return: MarshalAs(UnmanagedType.U1)]
		bool setVariables(System.Collections.Generic.ICollection<string> p0);

		ushort version();

		[return: MarshalAs(UnmanagedType.U1)]
		bool checkVersion(ushort ver);
	}
}

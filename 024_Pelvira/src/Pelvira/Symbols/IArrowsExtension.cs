/*
 * Declares how a symbol finds its arrows near a point within an aperture, sets one by id, and
 * lists the allowed types.
 */
using System.Runtime.InteropServices;
using Pelvira.Geometry;
namespace Pelvira.Symbols
{
	public interface IArrowsExtension
	{
		int FindArrowID(Point3d pnt, double Apperture);

		Arrows FindArrowType(Point3d pnt, double Apperture);

		/// <summary>
		/// The result crosses interop as a one-byte boolean.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetArrow(Arrows arrow, int id);

		System.Collections.Generic.List<Arrows> GetAllowedArrows();
	}
}

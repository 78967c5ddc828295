using System;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Constants;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Object that provides a solid body
	/// </summary>
	public interface I3dQueryable
	{
		/// <summary>
		/// Get solid body
		/// </summary>
		/// <returns>Solid body</returns>
		SolidBody GetSolidBody();
	}
}

using System;

namespace BcfElementClasses
{
	/// <summary>
	/// The 3D vector of the viewpoint cameras. It takes the place of the WPF vector, so that the
	/// BCF core (adapter and element classes) runs without WPF; it has what the core and the panel
	/// use of it.
	/// </summary>
	[Serializable]
	public struct Vector3D
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public Vector3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Scales the vector to length 1; a zero vector becomes NaN in every coordinate.
		/// </summary>
		public void Normalize()
		{
			var length = Math.Sqrt(X * X + Y * Y + Z * Z);
			X /= length;
			Y /= length;
			Z /= length;
		}

		public static Vector3D operator /(Vector3D vector, double scalar)
		{
			return new Vector3D(vector.X / scalar, vector.Y / scalar, vector.Z / scalar);
		}
	}
}

// Stand-in for the geometric types of the NetC3D kernel binding that 022 calls: points, vectors,
// boxes (MbCube), placements and matrices.
using System.Collections.Generic;

namespace NetC3D
{
	public class MbCartPoint
	{
		public double x, y;

		public MbCartPoint()
		{
		}

		public MbCartPoint(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public class MbCartPoint3D
	{
		public double x, y, z;

		public MbCartPoint3D()
		{
		}

		public MbCartPoint3D(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	/// <summary>A list of points (the kernel's std::vector of points).</summary>
	public class MbCartPoint3D_StdVector : List<MbCartPoint3D>
	{
	}

	public class MbVector3D
	{
		public double x, y, z;

		public MbVector3D(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public double Length()
		{
			return System.Math.Sqrt(x * x + y * y + z * z);
		}

		/// <summary>Makes the vector one long; a zero vector stays as it is.</summary>
		public void Normalize()
		{
			double length = Length();
			if (length > 0)
			{
				x /= length;
				y /= length;
				z /= length;
			}
		}

		/// <summary>The opposite vector.</summary>
		public MbVector3D Invert()
		{
			return -this;
		}

		public static MbVector3D operator -(MbVector3D v)
		{
			return new MbVector3D(-v.x, -v.y, -v.z);
		}
	}

	/// <summary>An axis-aligned box; a new one is empty (its minima above its maxima).</summary>
	public class MbCube
	{
		public double xMin = double.MaxValue, yMin = double.MaxValue, zMin = double.MaxValue;
		public double xMax = double.MinValue, yMax = double.MinValue, zMax = double.MinValue;

		internal bool IsEmpty
		{
			get { return xMin > xMax || yMin > yMax || zMin > zMax; }
		}

		public double lengthX
		{
			get { return IsEmpty ? 0 : xMax - xMin; }
		}

		public double lengthY
		{
			get { return IsEmpty ? 0 : yMax - yMin; }
		}

		public double lengthZ
		{
			get { return IsEmpty ? 0 : zMax - zMin; }
		}

		public double diagonal
		{
			get { return System.Math.Sqrt(lengthX * lengthX + lengthY * lengthY + lengthZ * lengthZ); }
		}

		/// <summary>Widens the box to hold the point.</summary>
		internal void Include(double x, double y, double z)
		{
			xMin = System.Math.Min(xMin, x);
			yMin = System.Math.Min(yMin, y);
			zMin = System.Math.Min(zMin, z);
			xMax = System.Math.Max(xMax, x);
			yMax = System.Math.Max(yMax, y);
			zMax = System.Math.Max(zMax, z);
		}

		/// <summary>Makes this box the union of two boxes (either may be this one).</summary>
		public void Union(MbCube first, MbCube second)
		{
			MbCube[] boxes = { first, second };
			xMin = yMin = zMin = double.MaxValue;
			xMax = yMax = zMax = double.MinValue;
			foreach (MbCube box in boxes)
			{
				if (!box.IsEmpty)
				{
					Include(box.xMin, box.yMin, box.zMin);
					Include(box.xMax, box.yMax, box.zMax);
				}
			}
		}

		/// <summary>Whether the boxes have a point in common (touching boxes do).</summary>
		public bool Intersect(MbCube other)
		{
			return !IsEmpty && !other.IsEmpty && xMin <= other.xMax && other.xMin <= xMax
				&& yMin <= other.yMax && other.yMin <= yMax && zMin <= other.zMax && other.zMin <= zMax;
		}

		/// <summary>Whether each bound of the boxes differs by no more than the accuracy.</summary>
		public bool IsSame(MbCube other, double accuracy)
		{
			return System.Math.Abs(xMin - other.xMin) <= accuracy && System.Math.Abs(yMin - other.yMin) <= accuracy
				&& System.Math.Abs(zMin - other.zMin) <= accuracy && System.Math.Abs(xMax - other.xMax) <= accuracy
				&& System.Math.Abs(yMax - other.yMax) <= accuracy && System.Math.Abs(zMax - other.zMax) <= accuracy;
		}
	}

	/// <summary>A local coordinate system: its origin and its Z axis.</summary>
	public class MbPlacement3D
	{
		public MbCartPoint3D origin = new MbCartPoint3D();
		public MbVector3D axisZ = new MbVector3D(0, 0, 1);

		public MbPlacement3D()
		{
		}

		public MbPlacement3D(MbCartPoint3D origin)
		{
			this.origin = origin;
		}

		/// <summary>Sets the origin and the Z axis (left: a left-handed system).</summary>
		public void Init(MbCartPoint3D origin, MbVector3D axisZ, bool left)
		{
			this.origin = origin;
			this.axisZ = axisZ;
		}
	}

	/// <summary>A transformation matrix; a new one is the identity.</summary>
	public class MbMatrix3D
	{
	}

	/// <summary>The registrator of a copy (the kernel's copy bookkeeping; nothing kept here).</summary>
	public class MbRegDuplicate
	{
	}

	/// <summary>The registrator of a transformation (the kernel's bookkeeping; nothing kept here).</summary>
	public class MbRegTransform
	{
	}
}

// Stand-in for Xbim.Common.Geometry (not served): points, vectors, matrices and boxes, and the
// interfaces of the geometry engine's shapes (which no one makes here).
using System;
using System.Collections.Generic;

namespace Xbim.Common.Geometry
{
	public struct XbimPoint3D
	{
		public XbimPoint3D(double x, double y, double z) { X = x; Y = y; Z = z; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public static XbimPoint3D Zero => new XbimPoint3D(0, 0, 0);
		public static XbimPoint3D operator +(XbimPoint3D p, XbimVector3D v) => new XbimPoint3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
		public static XbimVector3D operator -(XbimPoint3D a, XbimPoint3D b) => new XbimVector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public override string ToString() => $"{X} {Y} {Z}";
	}

	public struct XbimVector3D : IVector3D
	{
		public XbimVector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
		public bool IsInvalid() => double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z);
		public XbimVector3D Normalized() { var l = Length; return l == 0 ? this : new XbimVector3D(X / l, Y / l, Z / l); }
		public XbimVector3D CrossProduct(XbimVector3D v) => new XbimVector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
		public double DotProduct(XbimVector3D v) => X * v.X + Y * v.Y + Z * v.Z;
		public static XbimVector3D operator *(XbimVector3D v, double d) => new XbimVector3D(v.X * d, v.Y * d, v.Z * d);
		public static XbimVector3D operator +(XbimVector3D a, XbimVector3D b) => new XbimVector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static XbimVector3D operator -(XbimVector3D a) => new XbimVector3D(-a.X, -a.Y, -a.Z);
		public override string ToString() => $"{X} {Y} {Z}";
	}

	/// <summary>A 4x4 matrix of row vectors: the last row holds the offset.</summary>
	public struct XbimMatrix3D
	{
		public XbimMatrix3D(double m11, double m12, double m13, double m14, double m21, double m22, double m23, double m24,
			double m31, double m32, double m33, double m34, double offsetX, double offsetY, double offsetZ, double m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34; OffsetX = offsetX; OffsetY = offsetY; OffsetZ = offsetZ; M44 = m44;
		}
		public double M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, OffsetX, OffsetY, OffsetZ, M44;

		public XbimVector3D Translation => new XbimVector3D(OffsetX, OffsetY, OffsetZ);

		public static XbimMatrix3D Identity => new XbimMatrix3D(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

		public static XbimMatrix3D Multiply(XbimMatrix3D a, XbimMatrix3D b) => new XbimMatrix3D(
			a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.OffsetX, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.OffsetY,
			a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.OffsetZ, a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
			a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.OffsetX, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.OffsetY,
			a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.OffsetZ, a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
			a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.OffsetX, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.OffsetY,
			a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.OffsetZ, a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
			a.OffsetX * b.M11 + a.OffsetY * b.M21 + a.OffsetZ * b.M31 + a.M44 * b.OffsetX, a.OffsetX * b.M12 + a.OffsetY * b.M22 + a.OffsetZ * b.M32 + a.M44 * b.OffsetY,
			a.OffsetX * b.M13 + a.OffsetY * b.M23 + a.OffsetZ * b.M33 + a.M44 * b.OffsetZ, a.OffsetX * b.M14 + a.OffsetY * b.M24 + a.OffsetZ * b.M34 + a.M44 * b.M44);

		public static XbimMatrix3D operator *(XbimMatrix3D a, XbimMatrix3D b) => Multiply(a, b);

		public XbimPoint3D Transform(XbimPoint3D p) => new XbimPoint3D(
			p.X * M11 + p.Y * M21 + p.Z * M31 + OffsetX, p.X * M12 + p.Y * M22 + p.Z * M32 + OffsetY, p.X * M13 + p.Y * M23 + p.Z * M33 + OffsetZ);

		public XbimVector3D Transform(XbimVector3D v) => new XbimVector3D(
			v.X * M11 + v.Y * M21 + v.Z * M31, v.X * M12 + v.Y * M22 + v.Z * M32, v.X * M13 + v.Y * M23 + v.Z * M33);
	}

	public struct XbimRect3D
	{
		public XbimRect3D(double x, double y, double z, double sizeX, double sizeY, double sizeZ) { X = x; Y = y; Z = z; SizeX = sizeX; SizeY = sizeY; SizeZ = sizeZ; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public double SizeX { get; set; }
		public double SizeY { get; set; }
		public double SizeZ { get; set; }
		public XbimPoint3D Location => new XbimPoint3D(X, Y, Z);
		public XbimPoint3D Min => new XbimPoint3D(X, Y, Z);
		public XbimPoint3D Max => new XbimPoint3D(X + SizeX, Y + SizeY, Z + SizeZ);
	}

	public interface IVector3D { double X { get; } double Y { get; } double Z { get; } bool IsInvalid(); }

	/// <summary>The geometry engine's store of shapes, read in a transaction.</summary>
	public interface IGeometryStore { IGeometryStoreReader BeginRead(); }
	public interface IGeometryStoreReader : IDisposable { IEnumerable<int> ContextIds { get; } }

	public enum XbimGeometryType : byte { Undefined, Polyhedron, PolyhedronBinary }

	public interface IXbimShapeGeometryData { byte Format { get; } byte[] ShapeData { get; } }
	public interface IXbimVertex { XbimPoint3D VertexGeometry { get; } }
	public interface IXbimWire { IEnumerable<IXbimVertex> Vertices { get; } }
	public interface IXbimFace { IXbimWire OuterBound { get; } IEnumerable<IXbimWire> InnerBounds { get; } }
	public interface IXbimShell { IEnumerable<IXbimFace> Faces { get; } }
	public interface IXbimSolid { IEnumerable<IXbimFace> Faces { get; } }
}

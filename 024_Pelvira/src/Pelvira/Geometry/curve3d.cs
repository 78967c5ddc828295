/*
 * Wraps native geometry objects, reached through raw pointers, in managed classes: a knot vector,
 * spline and NURBS curve bases, and a 3D polyline vertex. Each class keeps a pointer field pUmObj.
 * Most members either call into Module1 or read and write fixed byte offsets in the native block.
 * Dispose passes the pointer to a Module1 call once and then nulls it. Serialization copies native
 * data into SerializationInfo, and the serialization constructors rebuild it. The nested
 * enumerators walk their owner by index and re-read the owner's count on every step.
 */
namespace Pelvira.Geometry {
	using Pelvira;
	using Pelvira.Base;
	using Pelvira.Symbols;
	using Pelvira.DatabaseServices;
	using Pelvira.Runtime;
	using Pelvira.LayoutObjects;
	using Pelvira.Symbols.ParameterElements;
	using Pelvira.Symbols.CustomObjects;
	using Pelvira.AxesObj;
	using Pelvira.Symbols.LayoutElements;
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Collections.Generic;
	using System.Collections;
	using System.Security;
	using System.Windows;
	using mlsp = Pelvira.Symbols.ParameterElements;
	[SerializableAttribute()]
	public unsafe partial class GeomKnotVector : IDisposable, IEnumerable<double>, ISerializable {
		/// <summary>
		/// Walks the knot vector by index. Position starts at -1, so the first MoveNext lands on
		/// index 0; reading Current before that passes -1 to the owner's indexer.
		/// </summary>
		internal class KnotVectorEnumerator : IEnumerator<double> {
			internal GeomKnotVector owner;
			internal int position;
			public KnotVectorEnumerator(GeomKnotVector inOwner) {
				this.owner = inOwner;
				this.position = -1;
			}
			[return: MarshalAs(UnmanagedType.U1)]
			virtual public bool MoveNext() {
				this.position = (this.position + 1);
				// The bound is re-read from owner.Length on every call. With 3 knots this returns
				// true for positions 0, 1 and 2, and false at 3.
				return (this.position < this.owner.Length);
			}
			virtual public void Reset() {
				this.position = -1;
			}
			Object IEnumerator.Current {
				get {
					return this.owner[this.position];
				}
			}
			virtual public double Current {
				get {
					return this.owner[this.position];
				}
			}
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			}
			/// <summary>
			/// The enumerator holds no native data, so Dispose(bool) is empty and this only
			/// satisfies IEnumerator&lt;double&gt;.
			/// </summary>
			public void Dispose() {
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		/// <summary>
		/// The native object that every member below reads or changes. It is null after Dispose,
		/// and also after deserializing a missing or empty knot array.
		/// </summary>
		internal McGeKnotVector* pUmObj;
		/// <summary>
		/// Rebuilds from the "arrDbl" and "Tol" keys that GetObjectData writes. A missing "arrDbl"
		/// is caught and treated as null, and a null or empty array leaves pUmObj null.
		/// </summary>
		protected GeomKnotVector(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			double[] extArr;
			try {
				extArr = (double[])info.GetValue("arrDbl", typeof(double[]));
			}
			catch (SerializationException) {
				extArr = null;
			}
			if (extArr != null) {
				int extSize = extArr.Length;
				if (extSize != 0) {
					int i;
					int extSize1;
					double* pTmp;
					extSize1 = extSize;
					int allocSize;
					// The byte count is count times 8, so 3 knots give 24. At the limit 536870911
					// the int shift wraps to -8, and the unchecked uint cast turns that back into
					// 4294967288. Above the limit, -1 becomes 4294967295.
					if (extSize1 <= 536870911) {
						allocSize = extSize1 << 3;
					}
					else {
						allocSize = -1;
					}
					// The managed array is copied element by element into this buffer, so
					// Module1.inm receives a contiguous double array.
					pTmp = ((double *)(Module1.isd(unchecked((uint)(allocSize)))));
					for (i = 0; i < extSize1; i = (i + 1)) {
						*((double *)(unchecked(i * 8) + (nint)(pTmp))) = extArr[i];
					}
					// The 1E-09 tolerance given at construction is overwritten at once by the
					// stored "Tol" value. The temporary buffer goes to Module1.isn only after inm
					// has used it.
					pUmObj = Module1.inm(((McGeKnotVector *)Module1.@new(24)), extSize, pTmp, 1E-09);
					Module1.ims(this.pUmObj, info.GetDouble("Tol"));
					Module1.isn(((void *)(pTmp)));
				}
			}
		}
		/// <summary>
		/// Every constructor that takes no eps uses 1E-09 as the tolerance.
		/// </summary>
		public GeomKnotVector(int size, int growSize, double eps) {
			pUmObj = Module1.inm(((McGeKnotVector *)Module1.@new(24)), size, growSize, eps);
		}
		public GeomKnotVector(int size, int growSize) {
			pUmObj = Module1.inm(((McGeKnotVector *)Module1.@new(24)), size, growSize, 1E-09);
		}
		public GeomKnotVector(double eps) {
			pUmObj = Module1.inm(((McGeKnotVector *)Module1.@new(24)), eps);
		}
		public GeomKnotVector() {
			pUmObj = Module1.inm(((McGeKnotVector *)Module1.@new(24)), 1E-09);
		}
		/// <summary>
		/// Module1.ino copies from unmanagedPointer only when that pointer is non-null, so a null
		/// pointer still yields a wrapper with its own native object.
		/// </summary>
		internal GeomKnotVector(McGeKnotVector* unmanagedPointer) {
			pUmObj = Module1.inm(((McGeKnotVector *)Module1.@new(24)), 1E-09);
			if (unmanagedPointer != null) {
				Module1.ino(this.pUmObj, unmanagedPointer);
			}
		}
		private void InnerDispose() {
			this.InnerDisposeUnmamaged();
		}
		/// <summary>
		/// Nulling the pointer after the first call means a second Dispose skips Module1.fws.
		/// </summary>
		private void InnerDisposeUnmamaged() {
			if (pUmObj != null) {
				Module1.fws(this.pUmObj, ((uint)(1)));
			}
			pUmObj = null;
		}
		/// <summary>
		/// Lets a double[] be used wherever a GeomKnotVector is expected, through the array-taking
		/// constructor overload.
		/// </summary>
		public static implicit operator GeomKnotVector(double[] extArr) {
			return new GeomKnotVector(extArr);
		}
		/// <summary>
		/// The index goes to Module1.inl without a managed bounds check. The setter writes through
		/// the returned pointer, straight into native storage.
		/// </summary>
		virtual public double this[int cnt] {
			get {
				return *Module1.inl(this.pUmObj, cnt);
			}
			set {
				*Module1.inl(this.pUmObj, cnt) = value;
			}
		}
		virtual public IEnumerator<double> GetEnumerator() {
			return new KnotVectorEnumerator(this);
		}
		virtual public IEnumerator GetEnumerator2() {
			return new KnotVectorEnumerator(this);
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator2();
		}
		public double StartParam {
			get {
				return Module1.inj(this.pUmObj);
			}
		}
		public double EndParam {
			get {
				return Module1.ini(this.pUmObj);
			}
		}
		public int MultiplicityAt(int i) {
			return Module1.inh(this.pUmObj, i);
		}
		public int NumIntervals() {
			return Module1.ing(this.pUmObj);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(double param) {
			return Module1.inc(this.pUmObj, param);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOn(double knot) {
			return Module1.inb(this.pUmObj, knot);
		}
		/// <summary>
		/// Reverse and the editing methods below change this vector in place. They return this only
		/// to allow chaining, not a copy.
		/// </summary>
		public GeomKnotVector Reverse() {
			Module1.ina(this.pUmObj);
			return this;
		}
		public GeomKnotVector RemoveAt(int k) {
			Module1.imz(this.pUmObj, k);
			return this;
		}
		public GeomKnotVector RemoveSubVector(int startIndex, int endIndex) {
			Module1.imy(this.pUmObj, startIndex, endIndex);
			return this;
		}
		public GeomKnotVector InsertAt(int indx, double u) {
			Module1.imx(this.pUmObj, indx, u, 1);
			return this;
		}
		public GeomKnotVector InsertAt(int indx, double u, int multiplicity) {
			Module1.imx(this.pUmObj, indx, u, multiplicity);
			return this;
		}
		public GeomKnotVector Insert(double u) {
			Module1.imw(this.pUmObj, u);
			return this;
		}
		/// <summary>
		/// Appending without a ratio passes 0 as knotRatio to the same Module1.imv call. A null
		/// tail throws NullReferenceException before the native call.
		/// </summary>
		public GeomKnotVector Append(GeomKnotVector tail) {
			if (((object)(tail)) == null) {
				throw new System.NullReferenceException("?arg");
			}
			Module1.imv(this.pUmObj, tail.pUmObj, 0d);
			return this;
		}
		public GeomKnotVector Append(GeomKnotVector tail, double knotRatio) {
			if (((object)(tail)) == null) {
				throw new System.NullReferenceException("?arg");
			}
			Module1.imv(this.pUmObj, tail.pUmObj, knotRatio);
			return this;
		}
		/// <summary>
		/// Unlike the other overloads, this one returns Module1's int result instead of this.
		/// </summary>
		public int Append(double val) {
			return Module1.imv(this.pUmObj, val);
		}
		public GeomKnotVector SetRange(double lower, double upper) {
			Module1.imu(this.pUmObj, lower, upper);
			return this;
		}
		public double Tolerance {
			get {
				return Module1.imt(this.pUmObj);
			}
			set {
				Module1.ims(this.pUmObj, value);
			}
		}
		public int Length {
			get {
				return Module1.imq(this.pUmObj);
			}
		}
		public bool IsEmpty {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return Module1.imp(this.pUmObj);
			}
		}
		public int LogicalLength {
			set {
				Module1.imn(this.pUmObj, value);
			}
			get {
				return Module1.imo(this.pUmObj);
			}
		}
		public int PhysicalLength {
			set {
				Module1.iml(this.pUmObj, value);
			}
			get {
				return Module1.imm(this.pUmObj);
			}
		}
		public int GrowLength {
			set {
				Module1.imj(this.pUmObj, value);
			}
			get {
				return Module1.imk(this.pUmObj);
			}
		}
		/// <summary>
		/// The setter ignores null and empty arrays and leaves the current knots as they are.
		/// Otherwise it copies through a temporary native buffer, with the same byte-count rule as
		/// the serialization constructor and a fixed 1E-09 tolerance.
		/// </summary>
		public double[] Array {
			set {
				int i;
				int tempExtSize;
				double* pTmp;
				if (value != null) {
					int inpSize;
					inpSize = value.Length;
					if (inpSize != 0) {
						tempExtSize = inpSize;
						int allocSize;
						if (tempExtSize <= 536870911) {
							allocSize = tempExtSize << 3;
						}
						else {
							allocSize = -1;
						}
						pTmp = ((double *)(Module1.isd(unchecked((uint)(allocSize)))));
						for (i = 0; i < tempExtSize; i = (i + 1)) {
							*((double *)(unchecked(i * 8) + (nint)(pTmp))) = value[i];
						}
						Module1.imh(this.pUmObj, tempExtSize, pTmp, 1E-09);
						if (pTmp != null) {
							Module1.isn(((void *)(pTmp)));
						}
					}
				}
			}
			// Returns a new array filled with Length values read from the native array. An empty
			// vector or a null native pointer gives null, not an empty array.
			get {
				int i;
				int extSize;
				double[] extArr;
				double* kntVct = Module1.imi(this.pUmObj);
				extSize = Length;
				if (kntVct != null && extSize != 0) {
					extArr = new double[extSize];
					for (i = 0; i < extSize; i = (i + 1)) {
						extArr[i] = *((double *)(unchecked(i * 8) + (nint)(kntVct)));
					}
					return extArr;
				}
				return null;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator == (GeomKnotVector obj, GeomKnotVector obj2) {
			if (object.ReferenceEquals(((object)(obj)), ((object)(obj2)))) {
				return true;
			}
			if (((object)(obj)) != null && ((object)(obj2)) != null) {
				return Module1.ink(obj.pUmObj, obj2.pUmObj);
			}
			return false;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator != (GeomKnotVector obj, GeomKnotVector obj2) {
			return !((obj == obj2));
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			// Accepts GeomKnotVector and its subclasses. Once this check passes, p is non-null, so
			// the comparison reaches Module1.ink.
			if (!(typeof(GeomKnotVector).IsAssignableFrom(obj.GetType()))) {
				return false;
			}
			GeomKnotVector p = obj as GeomKnotVector;
			if (((object)(p)) == null) {
				return false;
			}
			return Module1.ink(pUmObj, p.pUmObj);
		}
		/// <summary>
		/// Writes "arrDbl" and "Tol" only when the native array pointer is non-null. The
		/// serialization constructor reads a missing "arrDbl" as no data.
		/// </summary>
		virtual public void GetObjectData(SerializationInfo info, StreamingContext context) {
			int i, extSize;
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			if (Module1.imi(pUmObj) != null) {
				extSize = Module1.imq(this.pUmObj);
				double[] extArr = new double[extSize];
				double* kntVct = Module1.imi(this.pUmObj);
				for (i = 0; i < extSize; i = (i + 1)) {
					extArr[i] = *((double *)(unchecked(i * 8) + (nint)(kntVct)));
				}
				info.AddValue("arrDbl", extArr);
				info.AddValue("Tol", this.Tolerance);
			}
		}
		[HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				this.InnerDispose();
			}
			else {
				this.InnerDisposeUnmamaged();
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	[SerializableAttribute()]
	public unsafe partial class SplineEnt3d : Curve3d, ICloneable {
		internal SplineEnt3d(SerializationInfo info, StreamingContext context, GeEntityId currID) : base(info, context, currID) {
		}
		/// <summary>
		/// Leaves pUmObj null. The constructed flag makes the finally block call base.Dispose(true)
		/// only if the assignment threw.
		/// </summary>
		protected SplineEnt3d(SerializationInfo info, StreamingContext context) : base(false) {
			bool constructed = false;
			try {
				this.pUmObj = null;
				constructed = true;
			}
			finally {
				if (!constructed) {
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Stores crv directly as the native object. A null crv throws inside the try, so
		/// constructed stays false and base.Dispose(true) runs before the exception leaves the
		/// constructor.
		/// </summary>
		internal SplineEnt3d(McGeSplineEnt3d* crv, [MarshalAs(UnmanagedType.U1)] bool atDel) : base(atDel) {
			bool constructed = false;
			try {
				if (crv == null) {
					// The message appends a space and the runtime type name to a fixed text.
					throw new System.NullReferenceException(string.Concat("\x418\x441\x43A\x43B\x44E\x447\x435\x43D\x438\x435"+
					"\x20\x432\x20\x43A\x43E\x43D\x441\x442\x440\x443\x43A\x442\x43E\x440\x435\x20\x43E\x431\x44A\x435\x43A"+
					"\x442\x430\x20\x442\x438\x43F\x430", " ", this.GetType().ToString()));
				}
				this.pUmObj = crv;
				constructed = true;
			}
			finally {
				if (!constructed) {
					base.Dispose(true);
				}
			}
		}
		internal SplineEnt3d([MarshalAs(UnmanagedType.U1)] bool atDel) : base(atDel) {
		}
	}
	[SerializableAttribute()]
	public unsafe partial class NurbCurve3d : SplineEnt3d, IEnumerable<Point3d>, ICloneable {
		/// <summary>
		/// Yields points through the owner's indexer. The upper bound is chosen by isControlPnts on
		/// each MoveNext.
		/// </summary>
		internal class NurbEnumerator : IEnumerator<Point3d> {
			internal NurbCurve3d owner;
			internal int position;
			public NurbEnumerator(NurbCurve3d inOwner) {
				this.owner = inOwner;
				this.position = -1;
			}
			[return: MarshalAs(UnmanagedType.U1)]
			virtual public bool MoveNext() {
				this.position = (this.position + 1);
				if (this.owner.isControlPnts) {
					return (this.position < this.owner.NumControlPoints);
				}
				return (this.position < this.owner.NumFitPoints);
			}
			virtual public void Reset() {
				this.position = -1;
			}
			Object IEnumerator.Current {
				get {
					return this.owner[this.position];
				}
			}
			virtual public Point3d Current {
				get {
					return this.owner[this.position];
				}
			}
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			}
			public void Dispose() {
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		/// <summary>
		/// When true, NurbEnumerator counts against NumControlPoints; when false, against
		/// NumFitPoints. Only the pointer constructor sets it, so a deserialized curve starts with
		/// false.
		/// </summary>
		internal bool isControlPnts;
		public NurbCurve3d(SerializationInfo info, StreamingContext context) : base(info, context, GeEntityId.geNurbCurve3d) {
		}
		internal NurbCurve3d(McGeNurbCurve3d* pExt, [MarshalAs(UnmanagedType.U1)] bool atDel) : base(atDel) {
			this.isControlPnts = true;
			bool constructed = false;
			try {
				if (pExt == null) {
					throw new System.NullReferenceException(string.Concat("\x418\x441\x43A\x43B\x44E\x447\x435\x43D\x438\x435"+
					"\x20\x432\x20\x43A\x43E\x43D\x441\x442\x440\x443\x43A\x442\x43E\x440\x435\x20\x43E\x431\x44A\x435\x43A"+
					"\x442\x430\x20\x442\x438\x43F\x430", " ", this.GetType().ToString()));
				}
				// Uses the same null check and cleanup pattern as the SplineEnt3d pointer
				// constructor. pExt is stored as is.
				this.pUmObj = pExt;
				constructed = true;
			}
			finally {
				if (!constructed) {
					base.Dispose(true);
				}
			}
		}
		virtual public IEnumerator<Point3d> GetEnumerator() {
			return new NurbEnumerator(this);
		}
		virtual public IEnumerator GetEnumerator2() {
			return new NurbEnumerator(this);
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator2();
		}
	}
	/// <summary>
	/// Fixed-layout native vertex allocated with 112 bytes and accessed at byte offsets: widths at
	/// 0 and 8, bulge at 16, point at 24, normal at 48, DataSave at 72, AutoAdded at 80,
	/// DataPointerUser at 84, DataRealUser at 88, tangent flags at 104 and 105.
	/// </summary>
	[SerializableAttribute()]
	public unsafe class Pline3dVertex : IDisposable, ISerializable {
		internal mcsPline3dVertex* pUmObj;
		public Pline3dVertex() {
			pUmObj = Module1.ima(((mcsPline3dVertex *)Module1.imd(112)));
		}
		/// <summary>
		/// Copies from pExt with Module1.imb only when pExt is non-null.
		/// </summary>
		internal Pline3dVertex(mcsPline3dVertex* pExt) {
			pUmObj = Module1.ima(((mcsPline3dVertex *)Module1.imd(112)));
			if (pExt != null) {
				Module1.imb(this.pUmObj, pExt);
			}
		}
		/// <summary>
		/// Reads back what GetObjectData wrote: the point at offset 24 and the normal at 48 are
		/// written in place, as they have no setters.
		/// </summary>
		protected Pline3dVertex(SerializationInfo info, StreamingContext context) : this() {
			// Only the widths, bulge, point, normal and Data are restored. AutoAdded, the user
			// data fields and the tangent flags keep what the parameterless constructor set.
			double[] arr = (double[])info.GetValue("Widths", typeof(double[]));
			this[0] = arr[0];
			this[1] = arr[1];
			Bulge = info.GetDouble("Blg");
			Point3d pnt = (Point3d)info.GetValue("Pnt", typeof(Point3d));
			Vector3d nrm = (Vector3d)info.GetValue("Nrm", typeof(Vector3d));
			// p[0] to p[2] land at bytes 24, 32 and 40; p[3] to p[5] land at 48, 56 and 64. These
			// match the addresses the Point and Normal getters read.
			double* p = (double *)(unchecked(24) + (nint)(pUmObj));
			p[0] = pnt.X;
			p[1] = pnt.Y;
			p[2] = pnt.Z;
			p[3] = nrm.X;
			p[4] = nrm.Y;
			p[5] = nrm.Z;
			DataSave = info.GetInt64("Data");
		}
		private void InnerDispose() {
			this.InnerDisposeUnmamaged();
		}
		private void InnerDisposeUnmamaged() {
			if (pUmObj != null) {
				Module1.fwt(((mcsPline3dVertex *)this.pUmObj), ((uint)(1)));
			}
			pUmObj = null;
		}
		public EllipArc3d Ellipse {
			set {
				if (((object)(value)) == null) {
					throw new System.NullReferenceException("?arg");
				}
				// The setter hands value's native pointer to Module1.ily. The getter builds a new
				// EllipArc3d wrapper on every call.
				Module1.ily(this.pUmObj, ((McGeEllipArc3d *)value.pUmObj));
			}
			get {
				return new EllipArc3d(Module1.ilz(this.pUmObj));
			}
		}
		public NurbCurve3d Nurb {
			set {
				if (((object)(value)) == null) {
					throw new System.NullReferenceException("?arg");
				}
				// This setter is SetNurb with both tangent flags false.
				Module1.ilw(this.pUmObj, ((McGeNurbCurve3d *)value.pUmObj), false, false);
			}
			get {
				return new NurbCurve3d(Module1.ilx(this.pUmObj));
			}
		}
		public void SetNurb(NurbCurve3d nrb, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd) {
			if (((object)(nrb)) == null) {
				throw new System.NullReferenceException("?arg");
			}
			Module1.ilw(this.pUmObj, ((McGeNurbCurve3d *)nrb.pUmObj), fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsZeroBulge() {
			return Module1.ilv(this.pUmObj);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPoint() {
			return Module1.ilt(this.pUmObj);
		}
		/// <summary>
		/// Same as ConvertToPoint(false).
		/// </summary>
		public void ConvertToPoint() {
			Module1.ils(this.pUmObj, false);
		}
		public void ConvertToPoint([MarshalAs(UnmanagedType.U1)] bool fSetAutoadded) {
			Module1.ils(this.pUmObj, fSetAutoadded);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ConvertCA2EA(Pline3dVertex pNext) {
			// pNext is required; null throws NullReferenceException before the native call.
			if (pNext == null) {
				throw new System.NullReferenceException("?arg");
			}
			return Module1.ilp(this.pUmObj, pNext.pUmObj);
		}
		/// <summary>
		/// Turns the native curve from Module1.izo into a managed Curve3d through
		/// Polyline3d.convertFromNativCurve, passing false.
		/// </summary>
		public Curve3d HeldCurve() {
			return Polyline3d.convertFromNativCurve(Module1.izo(this.pUmObj), false);
		}
		/// <summary>
		/// Only the two width slots, 0 and 1, are valid. Index 1 reads bytes 8 to 15, and any other
		/// index throws IndexOutOfRangeException.
		/// </summary>
		public double this[int idx] {
			get {
				if ((idx <= 1 && idx >= 0)) {
					return *((double *)(unchecked(idx * 8) + (nint)(pUmObj)));
				}
				else {
					throw new System.IndexOutOfRangeException();
				}
			}
			set {
				if ((idx <= 1 && idx >= 0)) {
					*((double *)(unchecked(idx * 8) + (nint)(pUmObj))) = value;
				}
				else {
					throw new System.IndexOutOfRangeException();
				}
			}
		}
		/// <summary>
		/// Stored at byte 16, right after the two widths. GetObjectData reads this slot directly
		/// rather than through the property.
		/// </summary>
		public double Bulge {
			set {
				*((double *)(unchecked(16) + (nint)(pUmObj))) = value;
			}
			get {
				return *((double *)(unchecked(16) + (nint)(pUmObj)));
			}
		}
		/// <summary>
		/// Point and Normal have no setters. In this class, only the serialization constructor
		/// writes their bytes directly.
		/// </summary>
		public Point3d Point {
			get {
				Point3d ret = new Point3d(((McGePoint3d *)(unchecked(24) + (nint)(pUmObj))));
				return ret;
			}
		}
		public Vector3d Normal {
			get {
				Vector3d ret = new Vector3d(((McGeVector3d *)(unchecked(48) + (nint)(pUmObj))));
				return ret;
			}
		}
		public long DataSave {
			set {
				*((long *)(unchecked(72) + (nint)(pUmObj))) = value;
			}
			get {
				return *((long *)(unchecked(72) + (nint)(pUmObj)));
			}
		}
		public bool AutoAdded {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return *((bool*)(unchecked(80) + (nint)(pUmObj)));
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				*((bool*)(unchecked(80) + (nint)(pUmObj))) = value;
			}
		}
		public UIntPtr DataPointerUser {
			set {
				*((uint *)(unchecked(84) + (nint)(pUmObj))) = ((uint)(value));
			}
			get {
				UIntPtr ret = new UIntPtr(*((void **)(unchecked(84) + (nint)(pUmObj))));
				return ret;
			}
		}
		public double DataRealUser {
			set {
				*((double *)(unchecked(88) + (nint)(pUmObj))) = value;
			}
			get {
				return *((double *)(unchecked(88) + (nint)(pUmObj)));
			}
		}
		/// <summary>
		/// NurbTanBefore and NurbTanAfter are adjacent one-byte flags at offsets 104 and 105.
		/// </summary>
		public bool NurbTanBefore {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return *((bool*)(unchecked(104) + (nint)(pUmObj)));
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				*((bool*)(unchecked(104) + (nint)(pUmObj))) = value;
			}
		}
		public bool NurbTanAfter {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return *((bool*)(unchecked(105) + (nint)(pUmObj)));
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				*((bool*)(unchecked(105) + (nint)(pUmObj))) = value;
			}
		}
		/// <summary>
		/// Writes the widths as one two-element array, plus bulge, point, normal and Data. These
		/// are the keys the serialization constructor reads.
		/// </summary>
		virtual public void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			double[] arr = new double[2];
			arr[0] = this[0];
			arr[1] = this[1];
			info.AddValue("Widths", arr);
			info.AddValue("Blg", *((double *)(unchecked(16) + (nint)(pUmObj))));
			Vector3d Temp0 = Normal;
			Point3d Temp1 = Point;
			{
				info.AddValue("Pnt", Temp1);
				info.AddValue("Nrm", Temp0);
				info.AddValue("Data", *((long *)(unchecked(72) + (nint)(pUmObj))));
			}
		}
		[HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				this.InnerDispose();
			}
			else {
				this.InnerDisposeUnmamaged();
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

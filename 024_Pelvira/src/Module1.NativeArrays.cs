/*
 * Copies data between managed collections and objects and native buffers, BSTR-style string
 * wrappers, COM VARIANTs and MSXML interface pointers. Fill helpers size a native array from a
 * managed collection and write each element by index. Read helpers walk a native array by index
 * into a preallocated List. Wrapper and handle structs keep one pointer in their first eight
 * bytes, which these methods read and overwrite directly. The GCHandle helpers let a native slot
 * refer to a managed object through a fixed sequence: allocate empty, set target, read, then free
 * and zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using MSXML2;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Painter;
using Pelvira.Projects;
using Pelvira.ReinforcementsObsolete;

internal partial class Module1
{
	/// <summary>
	/// Reads the data pointer from the wrapper's first eight bytes. An empty wrapper holds a null
	/// pointer and reports length 0 without touching any data block.
	/// </summary>
	internal unsafe static uint ReadBstrLengthAsUInt(BstrWrapper* bstr)
	{
		ulong data = (ulong)(*(long*)bstr);
		if (data != 0L)
		{
			return GetBstrLength((BstrWrapper.Data_t*)data);
		}
		return 0u;
	}

	/// <summary>
	/// Unsigned addition wraps on overflow, and a wrapped sum is smaller than both operands, so
	/// comparing it with uAddend detects the wrap. For example, 0xFFFFFFFF + 2 gives 1, which is
	/// below 2, so the failure code is returned and *puResult is left untouched. The method returns
	/// 0 on success.
	/// </summary>
	internal unsafe static int AddUInt32Checked(uint uAugend, uint uAddend, uint* puResult)
	{
		uint sum = uAugend + uAddend;
		if (sum < uAddend)
		{
			return -2147024362;
		}
		*(int*)puResult = (int)sum;
		return 0;
	}

	/// <summary>
	/// Two 32-bit values multiplied in 64 bits always fit, so the product is exact and only the
	/// range test matters. For example, 70000 × 70000 = 4,900,000,000 is above uint.MaxValue
	/// (4,294,967,295), so the failure code is returned and *puResult is not written.
	/// </summary>
	internal unsafe static int MultiplyUInt32Checked(uint uMultiplicand, uint uMultiplier, uint* puResult)
	{
		ulong product = checked((ulong)uMultiplicand * (ulong)uMultiplier);
		if (product <= uint.MaxValue)
		{
			*puResult = (uint)product;
			return 0;
		}
		return -2147024362;
	}

	/// <summary>
	/// Builds a new 24-byte data block from target and source, then swaps it into target in place
	/// of target's old block.
	/// </summary>
	internal unsafe static BstrWrapper* CopyBstrFromSource(BstrWrapper* target, BstrWrapper* source)
	{
		BstrWrapper.Data_t* data = null;
		BstrWrapper.Data_t* buffer = (BstrWrapper.Data_t*)AllocBytes(24uL);
		bool constructed = false;
		// If ConstructBstrData throws, constructed stays false and the finally block frees the raw
		// buffer so it is not lost. Once construction returns, the block belongs to data and is
		// not freed here.
		try
		{
			if (buffer != null)
			{
				data = ConstructBstrData(buffer, target, source);
				constructed = true;
			}
			else
			{
				data = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)buffer);
			}
		}
		// A failed allocation leaves data null, and that becomes a COM error before target is
		// changed, so target keeps its old block.
		if (data == null)
		{
			_com_issue_error(-2147024882);
		}
		// The old block is released only after the new one exists, and target's pointer is then
		// replaced at once.
		ReleaseBstr(target);
		*(long*)target = (long)data;
		return target;
	}

	/// <summary>
	/// Drops one reference on the data block, if there is one. The pointer in the wrapper is left
	/// as it is, so callers must overwrite it afterwards, as AssignBstr does.
	/// </summary>
	internal unsafe static void ReleaseBstr2(BstrWrapper* bstr)
	{
		ulong data = (ulong)(*(long*)bstr);
		if (data != 0L)
		{
			ReleaseBstrData((BstrWrapper.Data_t*)data);
		}
	}

	[SpecialName]
	internal unsafe static BstrWrapper* AssignBstr(BstrWrapper* left, BstrWrapper* right)
	{
		// The right block gains its reference before the old left one is released, so a
		// wrapper assigned its own block keeps it.
		ulong data = (ulong)(*(long*)right);
		if (data != 0L)
		{
			AddRefBstrData((BstrWrapper.Data_t*)data);
		}
		// ReleaseBstr2 leaves the stale pointer in left. The next line replaces it with right's
		// pointer, which both wrappers then share.
		ReleaseBstr2(left);
		*(long*)left = *(long*)right;
		return left;
	}

	/// <summary>
	/// With fCopy, the variant is initialized and deep-copied through VariantCopy, and a failing
	/// HRESULT is thrown. Without fCopy, the 24 raw bytes are moved and the source's type field is
	/// set to 0 (VT_EMPTY). Ownership of any contained resource then passes to v, and clearing
	/// varSrc later frees nothing.
	/// </summary>
	internal unsafe static _variant_t* CopyOrMoveVariant(_variant_t* v, tagVARIANT* varSrc, [MarshalAs(UnmanagedType.U1)] bool fCopy)
	{
		if (fCopy)
		{
			VariantInit((tagVARIANT*)v);
			ThrowIfFailed(VariantCopy((tagVARIANT*)v, varSrc));
		}
		else
		{
			memcpy_s((void*)v, 24uL, (void*)varSrc, 24uL);
			*(short*)varSrc = 0;
		}
		return v;
	}

	/// <summary>
	/// Stores the interface pointer as given and adds a reference only when fAddRef is set. Pass
	/// false when the caller already owns a reference to hand over. Any pointer already in p is
	/// overwritten without being released.
	/// </summary>
	internal unsafe static NativeSharedHandle* AttachNodePointer(NativeSharedHandle* p, IXMLDOMNode* pInterface, [MarshalAs(UnmanagedType.U1)] bool fAddRef)
	{
		*(long*)p = (long)pInterface;
		if (fAddRef)
		{
			AddRefNode(p);
		}
		return p;
	}

	/// <summary>
	/// Follows the same contract as AttachNodePointer, for node-list interfaces.
	/// </summary>
	internal unsafe static XmlNodeListHandle* AttachNodeListPointer(XmlNodeListHandle* p, IXMLDOMNodeList* pInterface, [MarshalAs(UnmanagedType.U1)] bool fAddRef)
	{
		*(long*)p = (long)pInterface;
		if (fAddRef)
		{
			AddRefNodeList(p);
		}
		return p;
	}

	internal unsafe static void ReleaseNodeList(XmlNodeListHandle* p)
	{
		ReleaseNodeListInterface(p);
	}

	internal unsafe static void ReleaseWrapper(XmlObjectHandle* p)
	{
		ReleaseWrapperInterface(p);
	}

	/// <summary>
	/// Bit 1 of the options word becomes the flag. For options 6 (binary 110), this gives true.
	/// </summary>
	internal static void LoadArrayOptionBit1Group01()
	{
		ArrayOptionBit1Group01 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	/// <summary>
	/// Casting to byte keeps the low eight bits, and &amp; 1 then isolates bit 0. For options 6,
	/// this gives false.
	/// </summary>
	internal static void LoadArrayOptionByte0Group02()
	{
		ArrayOptionByte0Group02 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	/// <summary>
	/// Bit 2 of the options word becomes the flag. For options 6, this gives true.
	/// </summary>
	internal static void LoadArrayOptionBit2Group03()
	{
		ArrayOptionBit2Group03 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// Unlike the other Fill helpers, this one clears the array first and grows it by appending, so
	/// it needs no Count. A null sequence leaves the array empty.
	/// </summary>
	internal unsafe static void FillExValueArray(mcsExValueArray* arr, IEnumerable<ExValue> pValues)
	{
		ResizeExValueArray((NativeRecord86*)arr, 0L, -1L);
		if (pValues != null)
		{
			IEnumerator<ExValue> enumerator = pValues.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					AppendExValue((NativeRecord86*)arr, enumerator.Current.GetImpl());
				}
				while (enumerator.MoveNext());
			}
		}
	}

	internal unsafe static McGeVector3d* FillGeVector3d(McGeVector3d* pthis, Vector3d vec)
	{
		SetGeVector3d(pthis, vec.X, vec.Y, vec.Z);
		return pthis;
	}

	/// <summary>
	/// A null collection empties the array. Otherwise the array is sized to Count first, so every
	/// index written in the loop is already allocated.
	/// </summary>
	internal unsafe static void FillGeomEntArray(mcsGeomEntArray* arr, ICollection<EntityGeometry> collection)
	{
		if (collection == null)
		{
			ResizeGeomEntArray((NativeRecord59*)arr, 0L, -1L);
			return;
		}
		ResizeGeomEntArray((NativeRecord59*)arr, collection.Count, -1L);
		int nextIndex = 0;
		IEnumerator<EntityGeometry> enumerator = collection.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				// nextIndex counts the items already written, so elements land at 0, 1, 2 in
				// enumeration order.
				int index = nextIndex;
				nextIndex++;
				AssignEntityGeometry(GetGeomEntArrayItem((NativeRecord59*)arr, index), (McsEntityGeometry*)enumerator.Current);
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Copies count GUIDs into a list preallocated to that size. The do-while is entered only when
	/// count is positive, so a count of 0 returns an empty list.
	/// </summary>
	internal unsafe static List<Guid> ReadGuidList(NativeRecord75* arr)
	{
		int count = GetGuidArrayCount(arr);
		List<Guid> list = new List<Guid>(count);
		int index = 0;
		if (0 < count)
		{
			do
			{
				Guid item = ConvertToGuid(GetGuidArrayItem(arr, index));
				list.Add(item);
				index++;
			}
			while (index < count);
		}
		return list;
	}

	internal static int HresultToInt(hresult hr)
	{
		return (int)hr;
	}


	/// <summary>
	/// Turns each native string, through its character pointer, into a managed string in index
	/// order. A count of 0 gives an empty list.
	/// </summary>
	internal unsafe static List<string> ReadStringList(NativeRecord63* arr)
	{
		int count = GetStringArrayCount(arr);
		List<string> list = new List<string>(count);
		int index = 0;
		if (0 < count)
		{
			do
			{
				list.Add(PtrToString(GetStringChars(GetStringArrayItem(arr, index))));
				index++;
			}
			while (index < count);
		}
		return list;
	}

	/// <summary>
	/// Delegates to the overload with no TypeConverter.
	/// </summary>
	internal unsafe static object ReadVariantValue(MCSVariant* var)
	{
		return ReadVariantValue(var, (TypeConverter)null);
	}

	/// <summary>
	/// Booleans are stored in the same integer array type used by the integer helpers, as 1 for
	/// true and 0 for false.
	/// </summary>
	internal unsafe static void FillBoolArray(NativeRecord87* arr, ICollection<bool> pValues)
	{
		if (pValues == null)
		{
			ResizeIntArray(arr, 0L, -1L);
			return;
		}
		ResizeIntArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<bool> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetIntArrayItem(arr, index) = (enumerator.Current ? 1 : 0);
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Bytes are written unchanged into the native byte array, one per index.
	/// </summary>
	internal unsafe static void FillByteArray(OpaqueRecordTen* arr, ICollection<byte> pValues)
	{
		if (pValues == null)
		{
			ResizeByteArray(arr, 0L, -1L);
			return;
		}
		ResizeByteArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<byte> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetByteArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Short values widen into the int array with their sign kept, so -5 stays -5.
	/// </summary>
	internal unsafe static void FillShortArray(NativeRecord87* arr, ICollection<short> pValues)
	{
		if (pValues == null)
		{
			ResizeIntArray(arr, 0L, -1L);
			return;
		}
		ResizeIntArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<short> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetIntArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Ushort values widen to non-negative ints, so 65535 is stored as 65535.
	/// </summary>
	internal unsafe static void FillUShortArray(NativeRecord87* arr, ICollection<ushort> pValues)
	{
		if (pValues == null)
		{
			ResizeIntArray(arr, 0L, -1L);
			return;
		}
		ResizeIntArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<ushort> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetIntArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	internal unsafe static void FillIntArray2(NativeRecord87* arr, ICollection<int> pValues)
	{
		if (pValues == null)
		{
			ResizeIntArray(arr, 0L, -1L);
			return;
		}
		ResizeIntArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<int> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetIntArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// The cast reinterprets the 32 bits, so values above int.MaxValue come out negative. For
	/// example, 4294967295 is stored as -1.
	/// </summary>
	internal unsafe static void FillUIntArray(NativeRecord87* arr, ICollection<uint> pValues)
	{
		if (pValues == null)
		{
			ResizeIntArray(arr, 0L, -1L);
			return;
		}
		ResizeIntArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<uint> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetIntArrayItem(arr, index) = (int)enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Sbyte values widen into the int array with their sign kept, so -128 stays -128.
	/// </summary>
	internal unsafe static void FillSByteArray(NativeRecord87* arr, ICollection<sbyte> pValues)
	{
		if (pValues == null)
		{
			ResizeIntArray(arr, 0L, -1L);
			return;
		}
		ResizeIntArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<sbyte> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetIntArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	internal unsafe static void FillDoubleArray(NativeRecord82* arr, ICollection<double> pValues)
	{
		if (pValues == null)
		{
			ResizeDoubleArray(arr, 0L, -1L);
			return;
		}
		ResizeDoubleArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<double> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetDoubleArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Floats widen to double exactly. For example, 0.1f is stored as the double equal to that
	/// float, not as the double nearest 0.1.
	/// </summary>
	internal unsafe static void FillFloatArray(NativeRecord82* arr, ICollection<float> pValues)
	{
		if (pValues == null)
		{
			ResizeDoubleArray(arr, 0L, -1L);
			return;
		}
		ResizeDoubleArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<float> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				double value;
				int index = nextIndex;
				nextIndex++;
				value = enumerator.Current;
				*GetDoubleArrayItem(arr, index) = value;
			}
			while (enumerator.MoveNext());
		}
	}

	internal unsafe static void FillLongArray(NativeRecord78* arr, ICollection<long> pValues)
	{
		if (pValues == null)
		{
			ResizeLongArray(arr, 0L, -1L);
			return;
		}
		ResizeLongArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<long> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetLongArrayItem(arr, index) = enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Ulong values are reinterpreted as long, so values above long.MaxValue are stored as negative
	/// numbers.
	/// </summary>
	internal unsafe static void FillULongArray(NativeRecord78* arr, ICollection<ulong> pValues)
	{
		if (pValues == null)
		{
			ResizeLongArray(arr, 0L, -1L);
			return;
		}
		ResizeLongArray(arr, pValues.Count, -1L);
		int nextIndex = 0;
		IEnumerator<ulong> enumerator = pValues.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				int index = nextIndex;
				nextIndex++;
				*GetLongArrayItem(arr, index) = (long)enumerator.Current;
			}
			while (enumerator.MoveNext());
		}
	}

	/// <summary>
	/// Each later group repeats the same three reads of bits 1, 0 and 2 into its own static flag.
	/// </summary>
	internal static void LoadArrayOptionBit1Group04()
	{
		ArrayOptionBit1Group04 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group05()
	{
		ArrayOptionByte0Group05 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group06()
	{
		ArrayOptionBit2Group06 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal static void LoadArrayOptionBit1Group07()
	{
		ArrayOptionBit1Group07 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group08()
	{
		ArrayOptionByte0Group08 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group09()
	{
		ArrayOptionBit2Group09 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// Resets every vertex in index order. The vertex count is read again on each pass rather than
	/// cached.
	/// </summary>
	internal unsafe static void clearPolylineVertexData(mcsPline3d* polyline)
	{
		int index = 0;
		if (0 < GetPolylineVertexCount(polyline))
		{
			do
			{
				ResetPolylineVertex(polyline, (uint)index, -1L);
				index++;
			}
			while (index < GetPolylineVertexCount(polyline));
		}
	}

	/// <summary>
	/// Constructs the array in place in memory the caller supplies and returns the same pointer.
	/// ReleaseComplexWorkIdArray runs the matching destructor but does not free that memory.
	/// </summary>
	internal unsafe static mcsComplexWorkIDArray* InitComplexWorkIdArray(mcsComplexWorkIDArray* a)
	{
		ComplexWorkIdArrayCtor((OpaqueRecordOne*)a);
		return a;
	}

	internal unsafe static void ReleaseComplexWorkIdArray(mcsComplexWorkIDArray* a)
	{
		ComplexWorkIdArrayDtor((OpaqueRecordOne*)a);
	}

	/// <summary>
	/// Runs the destructor, then frees the memory only when bit 0 of flags is set. This lets one
	/// routine handle both in-place destruction and heap deletion. The pointer is returned in
	/// either case.
	/// </summary>
	internal unsafe static void* DeleteProfileSelectionSink(m3dProfileSelectionSinkEx* sink, uint flags)
	{
		ProfileSelectionSinkDtor(sink);
		if ((flags & 1) != 0)
		{
			delete((void*)sink);
		}
		return (void*)sink;
	}

	/// <summary>
	/// Allocates a GCHandle with no target and stores its value in the slot. SetGcHandleTarget
	/// supplies the object later, and FreeGcHandle releases the handle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static SketchProfileSelectorHandle* AllocGcHandle(SketchProfileSelectorHandle* p)
	{
		IntPtr handleValue = (IntPtr)GCHandle.Alloc(null);
		*(long*)p = (long)handleValue.ToPointer();
		return p;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeGcHandle(SketchProfileSelectorHandle* p)
	{
		// After Free, the slot is zeroed, so it no longer holds the value of a freed handle.
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		gcHandle.Free();
		*(long*)p = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static SketchProfileSelectorHandle* SetGcHandleTarget(SketchProfileSelectorHandle* p, SketchProfileSelector t)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		// Changing the target keeps the same handle, so native code already holding the slot sees
		// the new object.
		gcHandle.Target = t;
		return p;
	}

	/// <summary>
	/// Returns null until a target has been set after AllocGcHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static SketchProfileSelector GetSketchProfileSelectorTarget(SketchProfileSelectorHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		return (SketchProfileSelector)gcHandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static SketchProfileSelector GetSketchProfileSelectorFromHandle(SketchProfileSelectorHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		return (SketchProfileSelector)gcHandle.Target;
	}

	/// <summary>
	/// Wraps each item through WrapGeometryParam in index order. A count of 0 gives an empty list.
	/// </summary>
	internal unsafe static List<McGeomParam> ReadGeomParamList(NativeRecord37* arr)
	{
		int count = GetGeomParamArrayCount(arr);
		List<McGeomParam> list = new List<McGeomParam>(count);
		int index = 0;
		if (0 < count)
		{
			do
			{
				list.Add(WrapGeometryParam(GetGeomParamArrayItem(arr, index)));
				index++;
			}
			while (index < count);
		}
		return list;
	}

	internal unsafe static McGeomParam WrapGeometryParam(McGeometryParam* v)
	{
		return new McGeomParam(v);
	}

	/// <summary>
	/// Follows the same rule as DeleteProfileSelectionSink: destroy first, then free only when bit
	/// 0 of flags is set.
	/// </summary>
	internal unsafe static void* DeleteGmObject(NativeBlock14* p, uint flags)
	{
		GmObjectDtor(p);
		if ((flags & 1) != 0)
		{
			delete((void*)p);
		}
		return (void*)p;
	}

	internal unsafe static void* DeleteComplexWorkId(mcsComplexWorkID* a, uint flags)
	{
		ComplexWorkIdDtor(a);
		if ((flags & 1) != 0)
		{
			delete((void*)a);
		}
		return (void*)a;
	}

	/// <summary>
	/// Each loader reads the options word again when it runs, so its flag reflects the options at
	/// that moment.
	/// </summary>
	internal static void LoadArrayOptionBit1Group10()
	{
		ArrayOptionBit1Group10 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group11()
	{
		ArrayOptionByte0Group11 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group12()
	{
		ArrayOptionBit2Group12 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal static void LoadArrayOptionBit1Group13()
	{
		ArrayOptionBit1Group13 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group14()
	{
		ArrayOptionByte0Group14 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group15()
	{
		ArrayOptionBit2Group15 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal static void LoadArrayOptionBit1Group16()
	{
		ArrayOptionBit1Group16 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group17()
	{
		ArrayOptionByte0Group17 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group18()
	{
		ArrayOptionBit2Group18 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group19()
	{
		ArrayOptionByte0Group19 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group20()
	{
		ArrayOptionBit2Group20 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal unsafe static void NotifyAnalyzerName(IAnalyzerListener* listener, char* szName, ParserVal* pv, char* szQulificator)
	{
	}

	internal unsafe static void NotifyAnalyzerNameAtPos(IAnalyzerListener* listener, char* szName, int pos, ParserVal* pv)
	{
	}

	internal unsafe static void NotifyAnalyzerError(IAnalyzerListener* listener, char* szError, int pos)
	{
	}

	/// <summary>
	/// Does nothing when the provider yields no parser or no handler is set. Otherwise the message
	/// is converted to a string, and the handler runs with the parser as sender and the error
	/// position.
	/// </summary>
	internal unsafe static void RaiseParserSyntaxError(ParserProvider* provider, char* szError, int pos)
	{
		McParser mcParser = GetParserFromProvider(provider);
		if (mcParser != null && mcParser.m_pSyntaxErrorDelegate != null)
		{
			ParserSyntaxErrorEventArgs e = new ParserSyntaxErrorEventArgs(PtrToString(szError), pos);
			mcParser.m_pSyntaxErrorDelegate(mcParser, e);
		}
	}

	internal unsafe static void* DeleteParserProvider(ParserProvider* provider, uint flags)
	{
		ParserProviderDtor(provider);
		if ((flags & 1) != 0)
		{
			delete((void*)provider);
		}
		return (void*)provider;
	}

	internal static ushort IdentityUShort(ushort v)
	{
		return v;
	}

	/// <summary>
	/// Returns 1 when GuidsEqual reports 0, and 0 otherwise.
	/// </summary>
	internal unsafe static int CompareGuids(_GUID* guidOne, _GUID* guidOther)
	{
		return (GuidsEqual(guidOne, guidOther) == 0) ? 1 : 0;
	}

	internal static void LoadArrayOptionBit1Group21()
	{
		ArrayOptionBit1Group21 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group22()
	{
		ArrayOptionByte0Group22 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group23()
	{
		ArrayOptionBit2Group23 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal unsafe static void NotifyPainterCallback(IMcPainterCallback* callback)
	{
	}

	/// <summary>
	/// Follows the same allocate, set-target, read and free sequence as the sketch profile selector
	/// handles, here for McPainter.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static PainterHandle* AllocPainterHandle(PainterHandle* p)
	{
		IntPtr handleValue = (IntPtr)GCHandle.Alloc(null);
		*(long*)p = (long)handleValue.ToPointer();
		return p;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreePainterHandle(PainterHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		gcHandle.Free();
		*(long*)p = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static PainterHandle* SetPainterHandleTarget(PainterHandle* p, McPainter t)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		gcHandle.Target = t;
		return p;
	}

	[SecuritySafeCritical]
	internal unsafe static McPainter GetPainterHandleTarget(PainterHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		return (McPainter)gcHandle.Target;
	}

	/// <summary>
	/// Follows the same flag rule: destroy first, then free only when bit 0 is set.
	/// </summary>
	internal unsafe static void* DeletePuObject(NativeHandle18* a, uint flags)
	{
		PuObjectDtor(a);
		if ((flags & 1) != 0)
		{
			delete((void*)a);
		}
		return (void*)a;
	}

	internal static void LoadArrayOptionBit1Group24()
	{
		ArrayOptionBit1Group24 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group25()
	{
		ArrayOptionByte0Group25 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group26()
	{
		ArrayOptionBit2Group26 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	/// <summary>
	/// The adapter handles follow the same GCHandle lifetime. GetAdapterHandleTarget and
	/// GetAdapterFromHandle read the target the same way.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static ObjectAdapterHandle* AllocAdapterHandle(ObjectAdapterHandle* p)
	{
		IntPtr handleValue = (IntPtr)GCHandle.Alloc(null);
		*(long*)p = (long)handleValue.ToPointer();
		return p;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeAdapterHandle(ObjectAdapterHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		gcHandle.Free();
		*(long*)p = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ObjectAdapterHandle* SetAdapterHandleTarget(ObjectAdapterHandle* p, McObjectAdapter t)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		gcHandle.Target = t;
		return p;
	}

	[SecuritySafeCritical]
	internal unsafe static McObjectAdapter GetAdapterHandleTarget(ObjectAdapterHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		return (McObjectAdapter)gcHandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static McObjectAdapter GetAdapterFromHandle(ObjectAdapterHandle* p)
	{
		IntPtr target = new IntPtr(*(long*)p);
		GCHandle gcHandle = (GCHandle)target;
		return (McObjectAdapter)gcHandle.Target;
	}

	/// <summary>
	/// Reads bits 1, 0 and 2 again, for groups 27 to 29.
	/// </summary>
	internal static void LoadArrayOptionBit1Group27()
	{
		ArrayOptionBit1Group27 = (_eds_GetArrOptions() >>> 1 & 1) != 0;
	}

	internal static void LoadArrayOptionByte0Group28()
	{
		ArrayOptionByte0Group28 = ((byte)_eds_GetArrOptions() & 1) != 0;
	}

	internal static void LoadArrayOptionBit2Group29()
	{
		ArrayOptionBit2Group29 = (_eds_GetArrOptions() >>> 2 & 1) != 0;
	}

	internal static ConvertData CreateConvertData()
	{
		return new ConvertData();
	}
}

/*
 * Connects native ATL, COM, MFC and C++ standard-library objects to managed code. It places
 * reinforcement objects, resolved from McObjectId lists, into the matching ConvertData collection.
 * It reads option bits from _eds_GetArrOptions into static flags and forwards native RTF
 * text-format calls to a managed writer format. Several groups of methods keep managed objects
 * (RTF embeddings, writers, filters, the editor service, the contour builder, rich edit) reachable
 * from native memory through a GCHandle stored in an 8-byte slot, used in the order Alloc, Set,
 * Get, Free. The rest are pointer-level assign, copy, release and allocate helpers that move raw
 * 64-bit values, COM reference counts and HRESULTs between native structures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms.Design;
using ATL;
using Pelvira;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.Text.Rtf;
using std;

internal partial class Module1
{
	/// <summary>
	/// Resolves each ID in listObjectIDs to the type given by typeObject and appends the non-null
	/// results, in list order, to the ConvertData collection for that type. The type must equal one
	/// of nine types exactly, because == on Type does not match subclasses. Returns false when any
	/// argument is null or the type is not one of the nine. Otherwise it returns true, even for an
	/// empty list or when no ID resolves. No duplicate check happens here, so a repeated ID is
	/// added once per occurrence.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AddRFObjects(ConvertData data, Type typeObject, List<McObjectId> listObjectIDs)
	{
		bool result;
		if (data != null && typeObject != null && listObjectIDs != null)
		{
			if (typeObject == typeof(McOrfRod))
			{
				for (int i = 0; i < listObjectIDs.Count; i++)
				{
					// An ID that does not resolve to this type gives null and is skipped; the call
					// does not fail.
					McOrfRod objectOfType = listObjectIDs[i].GetObjectOfType<McOrfRod>();
					if (objectOfType != null)
					{
						data.Rods.Add(objectOfType);
					}
				}
			}
			else if (typeObject == typeof(McOrfDot))
			{
				for (int j = 0; j < listObjectIDs.Count; j++)
				{
					McOrfDot objectOfType2 = listObjectIDs[j].GetObjectOfType<McOrfDot>();
					if (objectOfType2 != null)
					{
						data.Dots.Add(objectOfType2);
					}
				}
			}
			else if (typeObject == typeof(McOrfClamp))
			{
				for (int k = 0; k < listObjectIDs.Count; k++)
				{
					McOrfClamp objectOfType3 = listObjectIDs[k].GetObjectOfType<McOrfClamp>();
					if (objectOfType3 != null)
					{
						data.Clamps.Add(objectOfType3);
					}
				}
			}
			else if (typeObject == typeof(McOrfFrame))
			{
				for (int l = 0; l < listObjectIDs.Count; l++)
				{
					McOrfFrame objectOfType4 = listObjectIDs[l].GetObjectOfType<McOrfFrame>();
					if (objectOfType4 != null)
					{
						data.Frames.Add(objectOfType4);
					}
				}
			}
			else if (typeObject == typeof(McOrfDistribution))
			{
				for (int m = 0; m < listObjectIDs.Count; m++)
				{
					McOrfDistribution objectOfType5 = listObjectIDs[m].GetObjectOfType<McOrfDistribution>();
					if (objectOfType5 != null)
					{
						data.Distributions.Add(objectOfType5);
					}
				}
			}
			else if (typeObject == typeof(McOrfZone))
			{
				for (int n = 0; n < listObjectIDs.Count; n++)
				{
					McOrfZone objectOfType6 = listObjectIDs[n].GetObjectOfType<McOrfZone>();
					if (objectOfType6 != null)
					{
						data.Zones.Add(objectOfType6);
					}
				}
			}
			else if (typeObject == typeof(McOrfSchematicView))
			{
				for (int num = 0; num < listObjectIDs.Count; num++)
				{
					McOrfSchematicView objectOfType7 = listObjectIDs[num].GetObjectOfType<McOrfSchematicView>();
					if (objectOfType7 != null)
					{
						data.SchematicViews.Add(objectOfType7);
					}
				}
			}
			else if (typeObject == typeof(McOrfDistributionZone))
			{
				for (int num2 = 0; num2 < listObjectIDs.Count; num2++)
				{
					McOrfDistributionZone objectOfType8 = listObjectIDs[num2].GetObjectOfType<McOrfDistributionZone>();
					if (objectOfType8 != null)
					{
						data.DistributionZones.Add(objectOfType8);
					}
				}
			}
			else
			{
				// Any type other than the nine ends here with false, before any ID is resolved.
				if (typeObject != typeof(McOrfReinforcedArea))
				{
					return false;
				}
				for (int num3 = 0; num3 < listObjectIDs.Count; num3++)
				{
					McOrfReinforcedArea objectOfType9 = listObjectIDs[num3].GetObjectOfType<McOrfReinforcedArea>();
					if (objectOfType9 != null)
					{
						data.ReinforcedAreas.Add(objectOfType9);
					}
				}
			}
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Sets this flag from bit 1 of the option word. Each Init...Flag method that calls
	/// _eds_GetArrOptions reads a fresh value and tests bit 0, 1 or 2. For an option word of 5
	/// (binary 101), the bit-0 and bit-2 flags become true and the bit-1 flags false.
	/// </summary>
	internal unsafe static void InitJfwFlag()
	{
		HasJfwOption = (_eds_GetArrOptions() >> 1 & 1) != 0;
	}

	internal unsafe static void InitJfzFlag()
	{
		HasJfzOption = (_eds_GetArrOptions() & 1) != 0;
	}

	internal unsafe static void InitJgbFlag()
	{
		HasJgbOption = (_eds_GetArrOptions() >> 2 & 1) != 0;
	}

	/// <summary>
	/// The four Kind methods return fixed codes that tell the embedded RTF items apart: hyperlink
	/// 1, object 2, reference 3, spec-position reference 4. None of them reads its argument.
	/// </summary>
	internal unsafe static int EmbeddedHyperlinkKind(CMcRtfEmbeddedHyperlink* hyperlink)
	{
		return 1;
	}

	/// <summary>
	/// Does nothing with the pointer it is given; the same holds for the other Release methods of
	/// embedded items here.
	/// </summary>
	internal unsafe static void ReleaseEmbeddedObject(IMcRtfEmbeddedObject* embeddedObject)
	{
	}

	internal unsafe static int EmbeddedObjectKind(CMcRtfEmbeddedObject* embeddedObject)
	{
		return 2;
	}

	internal unsafe static void ReleaseEmbeddedReference(IMcRtfEmbeddedReference* reference)
	{
	}

	internal unsafe static int EmbeddedReferenceKind(CMcRtfEmbeddedReference* reference)
	{
		return 3;
	}

	internal unsafe static void ReleaseSpecPositionReference(IMcRtfEmbeddedSpecPositionReference* reference)
	{
	}

	internal unsafe static int SpecPositionReferenceKind(CMcRtfEmbeddedSpecPositionReference* reference)
	{
		return 4;
	}

	/// <summary>
	/// Each getter and setter resolves the managed format through GetWriterTextFormat and converts
	/// between int and the RTF enum, so the native side sees plain integers. An enum cast does not
	/// check the range, so any int is stored as given.
	/// </summary>
	internal unsafe static int GetBaselineAlignment(CMcRtfWriterTextFormat* format)
	{
		return (int)GetWriterTextFormat(format).BaselineAlignment;
	}

	internal unsafe static void SetBaselineAlignment(CMcRtfWriterTextFormat* format, int alignment)
	{
		GetWriterTextFormat(format).BaselineAlignment = (RtfBaselineAlignment)alignment;
	}

	internal unsafe static int GetFontSize(CMcRtfWriterTextFormat* format)
	{
		return GetWriterTextFormat(format).FontSize;
	}

	internal unsafe static void SetFontSize(CMcRtfWriterTextFormat* format, int size)
	{
		GetWriterTextFormat(format).FontSize = size;
	}

	internal unsafe static int GetTextDecorations(CMcRtfWriterTextFormat* format)
	{
		return (int)GetWriterTextFormat(format).TextDecorations;
	}

	internal unsafe static void SetTextDecorations(CMcRtfWriterTextFormat* format, int decorations)
	{
		GetWriterTextFormat(format).TextDecorations = (RtfTextDecorations)decorations;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetTextHidden(CMcRtfWriterTextFormat* format)
	{
		return GetWriterTextFormat(format).TextHidden;
	}

	internal unsafe static void SetTextHidden(CMcRtfWriterTextFormat* format, [MarshalAs(UnmanagedType.U1)] bool hidden)
	{
		GetWriterTextFormat(format).TextHidden = hidden;
	}

	/// <summary>
	/// Colors cross as uint while RtfColor is built from an int. In unchecked code the casts keep
	/// the same 32 bits, so a value above int.MaxValue reaches RtfColor as a negative int.
	/// </summary>
	internal unsafe static uint GetBackgroundColor(CMcRtfWriterTextFormat* format)
	{
		return (uint)GetWriterTextFormat(format).BackgroundColor.ToInt();
	}

	internal unsafe static void SetBackgroundColor(CMcRtfWriterTextFormat* format, uint color)
	{
		GetWriterTextFormat(format).BackgroundColor = new RtfColor((int)color);
	}

	internal unsafe static uint GetForegroundColor(CMcRtfWriterTextFormat* format)
	{
		return (uint)GetWriterTextFormat(format).ForegroundColor.ToInt();
	}

	internal unsafe static void SetForegroundColor(CMcRtfWriterTextFormat* format, uint color)
	{
		GetWriterTextFormat(format).ForegroundColor = new RtfColor((int)color);
	}

	internal unsafe static void FixTextFormat(CMcRtfWriterTextFormat* format)
	{
		GetWriterTextFormat(format).Fix();
	}

	internal unsafe static void ResetTextFormat(CMcRtfWriterTextFormat* format)
	{
		GetWriterTextFormat(format).Reset();
	}

	/// <summary>
	/// Creates a normal GCHandle with no target and writes its IntPtr as a 64-bit value into the
	/// first 8 bytes of the native handle. That slot is what SetRtfEmbeddingTarget,
	/// GetRtfEmbeddingTarget and FreeRtfEmbeddingHandle read later. While the handle exists, its
	/// target stays reachable for the garbage collector even if only native memory refers to it.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static RtfEmbeddingHandle* AllocRtfEmbeddingHandle(RtfEmbeddingHandle* handle)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)handle = (long)intPtr.ToPointer();
		return handle;
	}

	/// <summary>
	/// Frees the GCHandle and zeroes the slot, after which the target can be collected. The slot
	/// must have come from AllocRtfEmbeddingHandle and must not be freed twice. Do not call Set or
	/// Get on it afterwards.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeRtfEmbeddingHandle(RtfEmbeddingHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(long*)handle = 0L;
	}

	/// <summary>
	/// Replaces the target of the existing handle, so this handle stops holding the previous
	/// target. The slot value does not change, so every native copy of it sees the new target.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static RtfEmbeddingHandle* SetRtfEmbeddingTarget(RtfEmbeddingHandle* handle, RtfEmbedding target)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = target;
		return handle;
	}

	/// <summary>
	/// Casts the handle's target back to RtfEmbedding; if no target has been set since Alloc, the
	/// result is null.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static RtfEmbedding GetRtfEmbeddingTarget(RtfEmbeddingHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (RtfEmbedding)gchandle.Target;
	}

	/// <summary>
	/// Reads the same GCHandle as GetRtfEmbeddingTarget and returns the target object itself, not a
	/// duplicate.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static RtfEmbedding GetRtfEmbeddingTargetCopy(RtfEmbeddingHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (RtfEmbedding)gchandle.Target;
	}

	/// <summary>
	/// Uses the same Alloc, Free, Set, Get slot pattern as the embedding handles, here holding an
	/// RtfWriter.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static RtfWriterHandle* AllocRtfWriterHandle(RtfWriterHandle* handle)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)handle = (long)intPtr.ToPointer();
		return handle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeRtfWriterHandle(RtfWriterHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(long*)handle = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static RtfWriterHandle* SetRtfWriterTarget(RtfWriterHandle* handle, RtfWriter target)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = target;
		return handle;
	}

	[SecuritySafeCritical]
	internal unsafe static RtfWriter GetRtfWriterTarget(RtfWriterHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (RtfWriter)gchandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static RtfWriter GetRtfWriterTargetCopy(RtfWriterHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (RtfWriter)gchandle.Target;
	}

	/// <summary>
	/// Uses the same slot pattern, here holding an RtfFilter.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static RtfFilterHandle* AllocRtfFilterHandle(RtfFilterHandle* handle)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)handle = (long)intPtr.ToPointer();
		return handle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeRtfFilterHandle(RtfFilterHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(long*)handle = 0L;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static RtfFilterHandle* SetRtfFilterTarget(RtfFilterHandle* handle, RtfFilter target)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = target;
		return handle;
	}

	[SecuritySafeCritical]
	internal unsafe static RtfFilter GetRtfFilterTarget(RtfFilterHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (RtfFilter)gchandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static RtfFilter GetRtfFilterTargetCopy(RtfFilterHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (RtfFilter)gchandle.Target;
	}

	internal unsafe static void InitJkeFlag()
	{
		HasJkeOption = (_eds_GetArrOptions() >> 1 & 1) != 0;
	}

	internal unsafe static void InitJkgFlag()
	{
		HasJkgOption = (_eds_GetArrOptions() & 1) != 0;
	}

	internal unsafe static void InitJkjFlag()
	{
		HasJkjOption = (_eds_GetArrOptions() >> 2 & 1) != 0;
	}

	/// <summary>
	/// Uses the same slot pattern, holding an IWindowsFormsEditorService; this group offers Alloc,
	/// Free and Set only, with no getter.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static EditorServiceHandle* AllocEditorServiceHandle(EditorServiceHandle* handle)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)handle = (long)intPtr.ToPointer();
		return handle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeEditorServiceHandle(EditorServiceHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(long*)handle = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static EditorServiceHandle* SetEditorServiceTarget(EditorServiceHandle* handle, IWindowsFormsEditorService target)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = target;
		return handle;
	}

	internal unsafe static void InitJyhFlag()
	{
		HasJyhOption = (_eds_GetArrOptions() >> 1 & 1) != 0;
	}

	internal unsafe static void InitJykFlag()
	{
		HasJykOption = (_eds_GetArrOptions() & 1) != 0;
	}

	internal unsafe static void InitJymFlag()
	{
		HasJymOption = (_eds_GetArrOptions() >> 2 & 1) != 0;
	}

	/// <summary>
	/// Accepts the sink's start and end notifications and ignores them; the point is never read.
	/// </summary>
	internal unsafe static void ContourSinkStart(IMcContourBuilderSink* sink, McGePoint3d* point)
	{
	}

	internal unsafe static void ContourSinkEnd(IMcContourBuilderSink* sink, McGePoint3d* point)
	{
	}

	/// <summary>
	/// Assigns by reinterpreting both pointers as OpaqueRecordThree and delegating, which relies on
	/// the two types sharing their layout.
	/// </summary>
	[SpecialName]
	internal unsafe static mcsPolylineArray* AssignPolylineArray(mcsPolylineArray* target, mcsPolylineArray* source)
	{
		AssignOpaqueRecordThree((OpaqueRecordThree*)target, (OpaqueRecordThree*)source);
		return target;
	}

	/// <summary>
	/// Uses the same GCHandle slot pattern, holding an McContourBuilder.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static ContourBuilderHandle2* AllocContourBuilderHandle(ContourBuilderHandle2* handle)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)handle = (long)intPtr.ToPointer();
		return handle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeContourBuilderHandle(ContourBuilderHandle2* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(long*)handle = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ContourBuilderHandle2* SetContourBuilderTarget(ContourBuilderHandle2* handle, McContourBuilder target)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = target;
		return handle;
	}

	[SecuritySafeCritical]
	internal unsafe static McContourBuilder GetContourBuilderTarget(ContourBuilderHandle2* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (McContourBuilder)gchandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static McContourBuilder GetContourBuilderTargetCopy(ContourBuilderHandle2* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (McContourBuilder)gchandle.Target;
	}

	internal unsafe static void InitKceFlag()
	{
		HasKceOption = (_eds_GetArrOptions() >> 1 & 1) != 0;
	}

	internal unsafe static void InitKchFlag()
	{
		HasKchOption = (_eds_GetArrOptions() & 1) != 0;
	}

	internal unsafe static void InitKcjFlag()
	{
		HasKcjOption = (_eds_GetArrOptions() >> 2 & 1) != 0;
	}

	/// <summary>
	/// Converts the count of wide chars into bytes for memmove, since each char takes 2 bytes: _N =
	/// 5 moves 10 bytes. memmove handles overlapping ranges.
	/// </summary>
	internal unsafe static char* wmemmove(char* _S1, char* _S2, ulong _N)
	{
		return (char*)memmove((void*)_S1, (void*)_S2, _N * 2UL);
	}

	/// <summary>
	/// Does not test hr: every path throws. The value checked first goes to the MFC memory
	/// exception. Any other value, including a success code, goes to an OLE exception carrying hr.
	/// So call it only after a failure has already been detected, as AssignBstr does.
	/// </summary>
	internal static void ThrowIfHresultFailed(int hr)
	{
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	/// <summary>
	/// Deletes the Win32 critical section inside the wrapper by reinterpreting the pointer; the
	/// section must not be entered after this. Always returns 0.
	/// </summary>
	internal unsafe static int ReleaseCriticalSection(CComCriticalSection* section)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)section);
		return 0;
	}

	/// <summary>
	/// Passes the raw interface pointer held in the first 8 bytes of source to AssignAtlRawPtr,
	/// which updates the target.
	/// </summary>
	[SpecialName]
	internal unsafe static AtlInterfacePtr* AssignAtlInterfacePtr(AtlInterfacePtr* target, AtlInterfacePtr* source)
	{
		AssignAtlRawPtr((AtlRawPtr*)target, *(long*)source);
		return target;
	}

	[SpecialName]
	internal unsafe static AtlInterfaceHolder* AssignAtlInterfaceHolder(AtlInterfaceHolder* target, AtlInterfaceHolder* source)
	{
		AssignAtlUnknownPtr((AtlUnknownPtr*)target, (IUnknown*)(*(long*)source));
		return target;
	}

	internal unsafe static void ReleaseAtlUnknown(AtlUnknownPtr* pointer)
	{
		ReleaseAtlBasePtr((AtlBasePtr*)pointer);
	}

	/// <summary>
	/// Writes a new BSTR copy into the target's slot without freeing what was there. If the source
	/// held a string but the copy came back null, allocation failed. In that case the value that
	/// ThrowIfHresultFailed maps to the memory exception is raised.
	/// </summary>
	[SpecialName]
	internal unsafe static CComBSTR* AssignBstr(CComBSTR* target, CComBSTR* src)
	{
		*(long*)target = (long)CopyBstr(src);
		if (!IsBstrNull(src) && IsBstrNull(target))
		{
			ThrowIfHresultFailed(-2147024882);
		}
		return target;
	}

	/// <summary>
	/// Returns null for a null BSTR. Otherwise it allocates a new BSTR with the source's byte
	/// length through SysAllocStringByteLen, so embedded null chars and odd byte lengths are kept.
	/// </summary>
	internal unsafe static char* CopyBstr(CComBSTR* bstr)
	{
		char* result;
		if (IsBstrNull(bstr))
		{
			result = null;
		}
		else
		{
			ulong num = (ulong)(*(long*)bstr);
			if (num != 0UL)
			{
				result = (char*)SysAllocStringByteLen(*(long*)bstr, SysStringByteLen(num));
			}
			else
			{
				result = (char*)SysAllocStringByteLen(null, 0U);
			}
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsBstrNull(CComBSTR* bstr)
	{
		return *(long*)bstr == 0L;
	}

	/// <summary>
	/// Zeroes the first 16 bits, the VARIANT type field, so the target counts as VT_EMPTY before
	/// InternalCopyVariant fills it. Without this, leftover bytes would be taken for an existing
	/// value.
	/// </summary>
	[SpecialName]
	internal unsafe static CComVariant* AssignVariant(CComVariant* target, CComVariant* varSrc)
	{
		*(short*)target = 0;
		InternalCopyVariant(target, (tagVARIANT*)varSrc);
		return target;
	}

	/// <summary>
	/// Returns the HRESULT from VariantCopy unchanged, leaving the decision to throw to the caller.
	/// </summary>
	internal unsafe static int CopyVariant(CComVariant* target, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)target, pSrc);
	}

	[SpecialName]
	internal unsafe static CFileTimeSpan* AssignFileTimeSpan(CFileTimeSpan* target, CFileTimeSpan* span)
	{
		*(long*)target = *(long*)span;
		return target;
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}

	/// <summary>
	/// Returns the target unchanged without reading dcSrc; AssignStdRef, AssignStdAny and
	/// AssignStdAllocator behave the same way.
	/// </summary>
	[SpecialName]
	internal unsafe static CDumpContext* AssignDumpContext(CDumpContext* target, CDumpContext* dcSrc)
	{
		return target;
	}

	/// <summary>
	/// Moves rather than copies. The target is cleared, then DetachHandle takes the value out of h
	/// and leaves h at zero, so afterwards only the target holds the OS handle.
	/// </summary>
	[SpecialName]
	internal unsafe static CHandle* AssignHandle(CHandle* target, CHandle* h)
	{
		*(long*)target = 0L;
		SetHandleValue(target, DetachHandle(h));
		return target;
	}

	internal unsafe static void SetHandleValue(CHandle* handle, void* h)
	{
		*(long*)handle = (long)h;
	}

	/// <summary>
	/// Returns the stored value and zeroes the slot, so this wrapper no longer holds it.
	/// </summary>
	internal unsafe static void* DetachHandle(CHandle* handle)
	{
		long num = *(long*)handle;
		*(long*)handle = 0L;
		return (void*)num;
	}

	internal unsafe static CAtlReleaseManagedClassFactories* ReleaseManagedClassFactories(CAtlReleaseManagedClassFactories* factories)
	{
		return factories;
	}

	/// <summary>
	/// Delegates to AssignAtlBase, which copies the pointer and adds a reference, so both wrappers
	/// share one entry.
	/// </summary>
	[SpecialName]
	internal unsafe static AtlBufferPtr* AssignAtlBuffer(AtlBufferPtr* target, AtlBufferPtr* cp)
	{
		AssignAtlBase((AlertEntry*)target, (AlertEntry*)cp);
		return target;
	}

	[SpecialName]
	internal unsafe static _Exception_ptr* AssignExceptionPtr(_Exception_ptr* target, _Exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)target, (void*)_Rhs);
		return target;
	}

	/// <summary>
	/// Both forward with counts in wide chars, not bytes. wmemcpy must not be given overlapping
	/// ranges, so use MoveWideChars when they may overlap.
	/// </summary>
	internal unsafe static char* CopyWideChars(char* _First1, char* _First2, ulong _Count)
	{
		return wmemcpy(_First1, _First2, _Count);
	}

	internal unsafe static char* MoveWideChars(char* _First1, char* _First2, ulong _Count)
	{
		return wmemmove(_First1, _First2, _Count);
	}

	internal unsafe static void CopyWideChar(char* _Left, char* _Right)
	{
		*(short*)_Left = *(short*)_Right;
	}

	internal unsafe static void ResetIteratorBase(_Iterator_base12* iterator)
	{
	}

	[SpecialName]
	internal unsafe static StdRefWrapper* AssignStdRef(StdRefWrapper* target, StdRefWrapper* source)
	{
		return target;
	}

	/// <summary>
	/// Destroys the exception object through DestroyException; nothing is thrown here.
	/// ThrowSystemError and ThrowIosFailure reach this method by casting to their base type.
	/// </summary>
	internal unsafe static void ThrowRuntimeError(runtime_error* error)
	{
		DestroyException((exception*)error);
	}

	/// <summary>
	/// VariantInit makes the target empty first, so VariantCopy does not clear uninitialized bytes.
	/// A failing HRESULT from the copy is passed to ThrowIfFailed.
	/// </summary>
	[SpecialName]
	internal unsafe static _variant_t* AssignVariantT(_variant_t* target, _variant_t* varSrc)
	{
		VariantInit((tagVARIANT*)target);
		ThrowIfFailed(VariantCopy((tagVARIANT*)target, (tagVARIANT*)varSrc));
		return target;
	}

	/// <summary>
	/// Copies the locale's implementation pointer and adds a reference to it, so both locales share
	/// the implementation.
	/// </summary>
	[SpecialName]
	internal unsafe static locale* AssignLocale(locale* target, locale* _Right)
	{
		long num = *(long*)_Right;
		*(long*)target = num;
		AddRefLocaleImpl(num);
		return target;
	}

	internal unsafe static void ThrowSystemError(system_error* error)
	{
		ThrowRuntimeError((runtime_error*)error);
	}

	internal unsafe static void ThrowIosFailure(ios_base.failure* error)
	{
		ThrowSystemError((system_error*)error);
	}

	/// <summary>
	/// Copies a native flag directly rather than reading an option bit.
	/// </summary>
	internal unsafe static void InitKsqFlag()
	{
		McsAssertInRelease = _eds_GetMcsAssertInRelease();
	}

	internal unsafe static void InitKjtFlag()
	{
		HasKjtOption = (_eds_GetArrOptions() & 1) != 0;
	}

	internal unsafe static void InitKjsFlag()
	{
		HasKjsOption = (_eds_GetArrOptions() >> 1 & 1) != 0;
	}

	internal unsafe static void InitKvpFlag()
	{
		HasKvpOption = (_eds_GetArrOptions() >> 2 & 1) != 0;
	}

	internal unsafe static AtlUnknownPtr* AssignAtlUnknownPtr(AtlUnknownPtr* target, IUnknown* unknown)
	{
		AssignAtlBasePtr((AtlBasePtr*)target, unknown);
		return target;
	}

	/// <summary>
	/// Copies the pointer first, then adds the reference through target, which by then points at
	/// the same entry as cp.
	/// </summary>
	[SpecialName]
	internal unsafe static AlertEntry* AssignAtlBase(AlertEntry* target, AlertEntry* cp)
	{
		*(long*)target = *(long*)cp;
		AddRefAlertEntry(target);
		return target;
	}

	internal unsafe static void ReleaseStdBuffer(BasicString* buffer)
	{
		TidyBasicString(buffer, true, 0UL);
	}

	[SpecialName]
	internal unsafe static ByteBuffer* AssignStdAny(ByteBuffer* target, ByteBuffer* source)
	{
		return target;
	}

	internal unsafe static void ResetStdEmpty(NativeCursorBlock* block)
	{
	}

	[SpecialName]
	internal unsafe static AnxPointer* AssignStdAllocator(AnxPointer* target, AnxPointer* source)
	{
		return target;
	}

	/// <summary>
	/// The count is not read; the block is freed with delete whatever its size.
	/// </summary>
	internal unsafe static void DeallocateStd(AnxPointer* allocator, char* _Ptr, ulong count)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static char* AllocateStd(AnxPointer* allocator, ulong _Count)
	{
		return AllocateChars(_Count, null);
	}

	/// <summary>
	/// Reports long.MaxValue (2^63 - 1) as the largest allowed size.
	/// </summary>
	internal unsafe static ulong MaxStdSize(AnxPointer* allocator)
	{
		return 9223372036854775807UL;
	}

	internal unsafe static void ReleaseAtlBase(AlertEntry* entry)
	{
		DestroyAlertEntry(entry);
	}

	/// <summary>
	/// Builds the target as a copy of source through the two-argument record constructor.
	/// InitNoteUnitArray uses the one-argument overload, and DestroyNoteUnitArray ends the array's
	/// life.
	/// </summary>
	[SpecialName]
	internal unsafe static McTNoteUnitArray* CopyNoteUnitArray(McTNoteUnitArray* target, McTNoteUnitArray* source)
	{
		ConstructNativeRecord55((NativeRecord55*)target, (NativeRecord55*)source);
		return target;
	}

	internal unsafe static void DestroyNoteUnitArray(McTNoteUnitArray* array)
	{
		DestroyNativeRecord55((NativeRecord55*)array);
	}

	internal unsafe static McTNoteUnitArray* InitNoteUnitArray(McTNoteUnitArray* array)
	{
		ConstructNativeRecord55((NativeRecord55*)array);
		return array;
	}

	/// <summary>
	/// Reads the first int of the params, where stored values are offset by one: 0 and 1 both give
	/// the enum's zero value, and 3 gives 2. No upper bound is checked.
	/// </summary>
	internal unsafe static mcsHatch.PatternType GetHatchPatternType(PT_HatchParams* hatchParams)
	{
		int num = *(int*)hatchParams;
		mcsHatch.PatternType result;
		if (num == 0)
		{
			result = default(mcsHatch.PatternType);
		}
		else
		{
			result = (mcsHatch.PatternType)(num - 1);
		}
		return result;
	}

	/// <summary>
	/// Assigns through the record type the array is cast to; AssignHoledAreaArray below does the
	/// same through the holed-area buffer.
	/// </summary>
	[SpecialName]
	internal unsafe static PTWallComponentArray* AssignWallComponentArray(PTWallComponentArray* target, PTWallComponentArray* source)
	{
		AssignNativeRecord64((NativeRecord64*)target, (NativeRecord64*)source);
		return target;
	}

	internal unsafe static void DestroyWallComponentArray(PTWallComponentArray* array)
	{
		DestroyNativeRecord64((NativeRecord64*)array);
	}

	internal unsafe static CHoledAreaArray* AssignHoledAreaArray(CHoledAreaArray* target, CHoledAreaArray* source)
	{
		AssignHoledAreaBuffer((HoledAreaBuffer*)target, (HoledAreaBuffer*)source);
		return target;
	}

	/// <summary>
	/// Returns the raw interface pointer without adding a reference. A zero slot raises a COM error
	/// through _com_issue_error instead of returning null; GetXmlDocumentOrThrow works the same
	/// way.
	/// </summary>
	internal unsafe static MSXML2.IXMLDOMAttribute* GetXmlAttributeOrThrow(XmlAttributePtr* attribute)
	{
		ulong num = (ulong)(*(long*)attribute);
		if (num == 0UL)
		{
			_com_issue_error(-2147467261);
		}
		return (MSXML2.IXMLDOMAttribute*)num;
	}

	/// <summary>
	/// Uses the same GCHandle slot pattern, holding an INetRichEdit.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static RichEditHandle* AllocRichEditHandle(RichEditHandle* handle)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)handle = (long)intPtr.ToPointer();
		return handle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeRichEditHandle(RichEditHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(long*)handle = 0L;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static RichEditHandle* SetRichEditTarget(RichEditHandle* handle, INetRichEdit target)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = target;
		return handle;
	}

	[SecuritySafeCritical]
	internal unsafe static INetRichEdit GetRichEditTarget(RichEditHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (INetRichEdit)gchandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static INetRichEdit GetRichEditTargetCopy(RichEditHandle* handle)
	{
		IntPtr value = new IntPtr(*(long*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (INetRichEdit)gchandle.Target;
	}

	/// <summary>
	/// Clears the slot, then creates the instance from the class string. Every failing HRESULT is
	/// raised as a COM error except one value, which is let through. In that case the slot may
	/// still be zero, and GetXmlDocumentOrThrow raises when it later reads a zero slot.
	/// </summary>
	internal unsafe static ComObjectHandle* CreateComObject(ComObjectHandle* handle, char* str, IUnknown* pOuter, uint dwClsContext)
	{
		*(long*)handle = 0L;
		int num = CreateComInstance(handle, str, pOuter, dwClsContext);
		if (num < 0 && num != -2147467262)
		{
			_com_issue_error(num);
		}
		return handle;
	}

	internal unsafe static void ReleaseComObject(ComObjectHandle* handle)
	{
		ReleaseComInstance(handle);
	}

	internal unsafe static MSXML2.IXMLDOMDocument2* GetXmlDocumentOrThrow(ComObjectHandle* handle)
	{
		ulong num = (ulong)(*(long*)handle);
		if (num == 0UL)
		{
			_com_issue_error(-2147467261);
		}
		return (MSXML2.IXMLDOMDocument2*)num;
	}

	internal unsafe static _GUID* GetComInterfaceId()
	{
		return GetComInterfaceGuid();
	}

	/// <summary>
	/// Destroys the item's contents, then frees its memory only when bit 0 of flags is set. Flags 1
	/// destroys and deletes, while flags 0 only destroys. The return value is the input pointer,
	/// which must not be used after a delete.
	/// </summary>
	internal unsafe static void* ReleaseSpcLeaderItem(SpcLeaderItemInfo* item, uint flags)
	{
		DestroySpcLeaderItem(item);
		if ((flags & 1U) != 0U)
		{
			delete((void*)item);
		}
		return item;
	}

	internal unsafe static void* ReleasePtWallComponent(PTWallComponent* component, uint flags)
	{
		DestroyPtWallComponent(component);
		if ((flags & 1U) != 0U)
		{
			delete((void*)component);
		}
		return component;
	}

	internal unsafe static void* ReleasePtWallMaterial(PT_WallMaterial* material, uint flags)
	{
		DestroyPtWallMaterial(material);
		if ((flags & 1U) != 0U)
		{
			delete((void*)material);
		}
		return material;
	}

	/// <summary>
	/// Follows the same flag rule, but frees through DeletePolylineArray rather than delete.
	/// </summary>
	internal unsafe static void* ReleasePolylineArray(mcsPolylineArray* array, uint flags)
	{
		DestroyPolylineArray(array);
		if ((flags & 1U) != 0U)
		{
			DeletePolylineArray((void*)array);
		}
		return array;
	}

	internal unsafe static _GUID* GetComClassId()
	{
		return GetComClassGuid();
	}

	/// <summary>
	/// Releases the interface currently held, then stores the new pointer without an AddRef, so the
	/// stored reference is the one passed in.
	/// </summary>
	internal unsafe static void AssignXmlAttribute(XmlAttributePtr* attribute, MSXML2.IXMLDOMAttribute* pInterface)
	{
		ReleaseXmlAttributeInterface(attribute);
		*(long*)attribute = (long)pInterface;
	}

	internal unsafe static void ReleaseXmlAttribute(XmlAttributePtr* attribute)
	{
		ReleaseXmlAttributeInterface(attribute);
	}

	/// <summary>
	/// Stores the pointer without releasing any earlier value. A reference is added only when
	/// fAddRef is true; otherwise the reference passed in is the one kept.
	/// </summary>
	internal unsafe static ContextHandle* AssignXmlNamedNodeMap(ContextHandle* context, MSXML2.IXMLDOMNamedNodeMap* pInterface, [MarshalAs(UnmanagedType.U1)] bool fAddRef)
	{
		*(long*)context = (long)pInterface;
		if (fAddRef)
		{
			AddRefContextHandle(context);
		}
		return context;
	}
}

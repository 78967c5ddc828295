// Stand-in for the native values of the geometric calculator and of a parametric object's
// parameters, as native memory laid out the way the wrappers read it: ParserVal (a point, a
// vector, a number and a string, with the code of the kind it holds at byte 56, where
// ParserValNt.Value reads it), exValue (a named, flagged ParserVal: the wrappers read it as its
// ParserVal), the native wide string mcsStringW, the native array of parameters mcsExValueArray,
// and the parametric object's native interface IMcStdPart with the two parameter sets (public and
// protected) that the engine keeps for it. The exValue_*/parserVal_* functions are members of the
// wrappers that call them. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.Geometry;

/// <summary>A native wide string: its zero-ended characters in native memory (none for an empty string).</summary>
internal unsafe struct mcsStringW
{
	private char* text;

	internal char* GetString()
	{
		return text;
	}

	internal static string GetString(mcsStringW* s)
	{
		return s == null || s->text == null ? "" : new string(s->text);
	}

	/// <summary>A new native string holding a managed one; the setter it is handed to takes it over.</summary>
	internal static mcsStringW McsWP(string value)
	{
		mcsStringW s = default(mcsStringW);
		s.Set(value);
		return s;
	}

	internal void Set(string value)
	{
		Free();
		if (!string.IsNullOrEmpty(value))
			text = (char*)Marshal.StringToHGlobalUni(value);
	}

	internal void Free()
	{
		if (text != null)
			Marshal.FreeHGlobal((IntPtr)text);
		text = null;
	}
}

/// <summary>A value of the geometric calculator; Type is the ValTps code of what it holds (0 for nothing).</summary>
[StructLayout(LayoutKind.Explicit, Size = 72)]
internal unsafe struct ParserVal
{
	[FieldOffset(0)] internal McGePoint3d Pnt;
	[FieldOffset(24)] internal McGeVector3d Vct;
	[FieldOffset(48)] internal double Num;
	[FieldOffset(56)] internal int Type;
	[FieldOffset(64)] internal mcsStringW Str;

	/// <summary>A new, empty value in native memory.</summary>
	internal static T* Alloc<T>() where T : unmanaged
	{
		T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
		*p = default(T);
		return p;
	}

	/// <summary>Copies another value (its string too).</summary>
	internal void Assign(ParserVal* source)
	{
		string text = mcsStringW.GetString(&source->Str);
		mcsStringW str = Str;
		this = *source;
		Str = str;
		Str.Set(text);
	}
}

/// <summary>An external variable of the calculator (a parameter): its value first, then its name and flag.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct exValue
{
	internal ParserVal Value;
	internal mcsStringW Name;
	internal int LFlag;

	/// <summary>Takes the value, name and flag of another parameter.</summary>
	internal void Assign(exValue* source)
	{
		Value.Assign(&source->Value);
		Name.Set(mcsStringW.GetString(&source->Name));
		LFlag = source->LFlag;
	}

	internal static void Release(exValue* p)
	{
		p->Value.Str.Free();
		p->Name.Free();
		Marshal.FreeHGlobal((IntPtr)p);
	}
}

/// <summary>A native array of parameters: it owns copies of the parameters added to it.</summary>
internal unsafe struct mcsExValueArray
{
	private IntPtr items;

	private List<IntPtr> Items
	{
		get
		{
			if (items == IntPtr.Zero)
				items = GCHandle.ToIntPtr(GCHandle.Alloc(new List<IntPtr>()));
			return (List<IntPtr>)GCHandle.FromIntPtr(items).Target;
		}
	}

	internal uint GetSize()
	{
		return (uint)Items.Count;
	}

	internal exValue* GetAt(int index)
	{
		return (exValue*)Items[index];
	}

	internal void Add(exValue* value)
	{
		exValue* copy = ParserVal.Alloc<exValue>();
		copy->Assign(value);
		Items.Add((IntPtr)copy);
	}
}

/// <summary>Native interface of a parametric object (a standard part): in the engine stand-in, the entity's own pointer.</summary>
internal struct IMcStdPart { }

namespace Pelvira.Engine
{
	/// <summary>What the engine keeps for a parametric object beside its entity: its public and protected parameters.</summary>
	internal static unsafe class StdParts
	{
		private static readonly Dictionary<IntPtr, IntPtr[]> parameters = new Dictionary<IntPtr, IntPtr[]>();

		public static mcsExValueArray* Parameters(IMcStdPart* part, bool isPublic)
		{
			IntPtr[] sets;
			lock (parameters)
			{
				if (!parameters.TryGetValue((IntPtr)part, out sets))
				{
					sets = new[] { (IntPtr)ParserVal.Alloc<mcsExValueArray>(), (IntPtr)ParserVal.Alloc<mcsExValueArray>() };
					parameters.Add((IntPtr)part, sets);
				}
			}
			return (mcsExValueArray*)sets[isPublic ? 0 : 1];
		}
	}
}

internal partial class StdPartHandle
{
	internal unsafe StdPartHandle(IUnknown* unknown)
	{
		Pointer = (IMcStdPart*)unknown;
	}

	private unsafe void ReleaseHandle()
	{
		Pointer = null;
	}
}

internal unsafe partial class Module1
{
	/// <summary>The name of a view of a parametric object (its ViewType flag).</summary>
	internal static mcsStringW VidFlag2StringDyn(int flag)
	{
		return mcsStringW.McsWP(((Pelvira.Objects.McParametricObject.ViewType)flag).ToString());
	}
}

namespace Pelvira.Services
{
	public partial class ParserValNt
	{
		private static unsafe ParserVal* parserVal_new()
		{
			return ParserVal.Alloc<ParserVal>();
		}

		private static unsafe void parserVal_equ(ParserVal* target, ParserVal* source)
		{
			target->Assign(source);
		}

		private static unsafe McGePoint3d* parserVal_pnt(ParserVal* p)
		{
			return &p->Pnt;
		}

		private static unsafe McGeVector3d* parserVal_vct(ParserVal* p)
		{
			return &p->Vct;
		}

		private static unsafe double* parserVal_num(ParserVal* p)
		{
			return &p->Num;
		}

		private static unsafe mcsStringW* parserVal_str(ParserVal* p)
		{
			return &p->Str;
		}

		private static unsafe int* parserVal_typeValue(ParserVal* p)
		{
			return &p->Type;
		}

		private static unsafe void parserVal_setPnt(ParserVal* p, Point3d value)
		{
			double* xyz = (double*)&p->Pnt;
			xyz[0] = value.X;
			xyz[1] = value.Y;
			xyz[2] = value.Z;
			p->Type = (int)ValTps.PNT;
		}

		private static unsafe void parserVal_setVct(ParserVal* p, Vector3d value)
		{
			double* xyz = (double*)&p->Vct;
			xyz[0] = value.X;
			xyz[1] = value.Y;
			xyz[2] = value.Z;
			p->Type = (int)ValTps.VEC;
		}

		private static unsafe void parserVal_setNum(ParserVal* p, double value)
		{
			p->Num = value;
			p->Type = (int)ValTps.NUM;
		}

		/// <summary>Takes over the native string handed in.</summary>
		private static unsafe void parserVal_setStr(ParserVal* p, mcsStringW value)
		{
			p->Str.Free();
			p->Str = value;
			p->Type = (int)ValTps.STR;
		}

		private static unsafe void RcObject_release(ParserVal* p, int count)
		{
			p->Str.Free();
			Marshal.FreeHGlobal((IntPtr)p);
		}
	}
}

namespace Pelvira
{
	public partial class ExValue
	{
		private static unsafe exValue* exValue_new()
		{
			return ParserVal.Alloc<exValue>();
		}

		private static unsafe void exValue_equ(exValue* target, exValue* source)
		{
			target->Assign(source);
		}

		private static unsafe void exValue_setNumVal(exValue* p, double value)
		{
			p->Value.Num = value;
			p->Value.Type = (int)Pelvira.Services.ValTps.NUM;
		}

		private static unsafe void exValue_SetParserVal(ParserVal* p, ParserVal* value)
		{
			p->Assign(value);
		}

		private static unsafe int* exValue_lFlag(exValue* p)
		{
			return &p->LFlag;
		}

		private static unsafe void exValue_setLFlag(exValue* p, int value)
		{
			p->LFlag = value;
		}

		private static unsafe mcsStringW* exValue_strParName(exValue* p)
		{
			return &p->Name;
		}

		private static unsafe void RcObject_release(exValue* p, int count)
		{
			exValue.Release(p);
		}
	}
}

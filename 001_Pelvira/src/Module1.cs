/*
 * Connects native code to managed objects. Each native root struct keeps a GCHandle value in its
 * first four bytes, and the Init, Get/Peek, Set/Assign and Free helpers create, read, retarget and
 * release that handle for each kind of root. A root must be initialised before it is read or
 * retargeted. After Free its slot is zero and must not be read again. ParseScript takes the parser
 * from such a root, runs it and copies its layers and output into native containers. Other helpers
 * find and load assemblies, force garbage collection until native code reports no victims, and
 * compare or convert native GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal static class Module1
{
	/// <summary>
	/// The standard COM failure HRESULT, which ParseScript returns when no parser is set or parsing
	/// fails; it returns 0 on success.
	/// </summary>
	private const int E_FAIL = unchecked((int)0x80004005);

	/// <summary>
	/// Implemented in native code; the U1 marshalling returns the bool as one byte. FreeGCMem polls
	/// it to decide whether another collection pass is needed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool mcHasGCVictims();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void mcReleaseGCVictims();

	/// <summary>
	/// Returns a pointer to the element at index in the native layer array. ParseScript calls it
	/// only after sizing the array to the managed list's count.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe McJsLayer* JsLayerArrayAt(JsLayerArray* array, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void JsLayerArraySetSize(JsLayerArray* array, int newSize, int growBy);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void JsLayerArrayClear(JsLayerArray* array);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void JsOutputClear(McJsOutput* output);

	[SecuritySafeCritical]
	internal static unsafe MethodInfo GetMethodInfo(MethodInfoRoot* root)
	{
		// Reads the first four bytes of the root as a handle value and casts its target. A slot
		// holding null returns null, and a target of another type throws InvalidCastException.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (MethodInfo)handle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe MethodInfo PeekMethodInfo(MethodInfoRoot* root)
	{
		// Has the same body as GetMethodInfo.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (MethodInfo)handle.Target;
	}

	internal static unsafe MethodInfoRoot* AssignMethodInfo(MethodInfoRoot* root, MethodInfoRoot* other)
	{
		// Retargets root's existing handle to the object held by other, so both roots refer to the
		// same MethodInfo while each keeps its own handle; no handle is allocated or freed.
		MethodInfo target = PeekMethodInfo(other);
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeMethodInfoRoot(MethodInfoRoot* root)
	{
		// The slot is zeroed after Free, so a later read through this root fails in
		// GCHandle.FromIntPtr rather than reaching a released handle.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[SpecialName]
	internal static unsafe MethodInfoRoot* InitMethodInfoRoot(MethodInfoRoot* root, MethodInfoRoot* other)
	{
		// Allocates a new normal handle to the other root's target, so the two roots can later be
		// retargeted or freed separately.
		GCHandle source = GCHandle.FromIntPtr(new IntPtr(*(int*)other));
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
		return root;
	}

	internal static unsafe MethodInfoRoot* InitMethodInfoRoot(MethodInfoRoot* root, MethodInfo target)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(target));
		return root;
	}

	/// <summary>
	/// Allocates a handle with a null target that Set or Assign fills in later; each root kind has
	/// an empty initialiser of this form.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe MethodInfoRoot* InitMethodInfoRoot(MethodInfoRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[SecuritySafeCritical]
	internal static unsafe object GetObject(ObjectRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return handle.Target;
	}

	internal static unsafe ObjectRoot* AssignObject(ObjectRoot* root, ObjectRoot* other)
	{
		// Same retargeting as AssignMethodInfo, but for any object.
		object target = GetObject(other);
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeObjectRoot(ObjectRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[SpecialName]
	internal static unsafe ObjectRoot* InitObjectRoot(ObjectRoot* root, ObjectRoot* other)
	{
		GCHandle source = GCHandle.FromIntPtr(new IntPtr(*(int*)other));
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
		return root;
	}

	internal static unsafe ObjectRoot* InitObjectRoot(ObjectRoot* root, object target)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(target));
		return root;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe ObjectRoot* InitObjectRoot(ObjectRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryLoadAssembly(string assemblyFullName, ref Assembly loadedAssembly)
	{
		// Only an existing file path is loaded; otherwise loadedAssembly is left unchanged and
		// false is returned.
		if (File.Exists(assemblyFullName)) {
			Assembly assembly = Assembly.LoadFrom(assemblyFullName);
			loadedAssembly = assembly;
			return assembly != null;
		}
		return false;
	}

	/// <summary>
	/// Removes nLevelsUp trailing backslash-separated segments from sMainPath, appends sSubDirPath
	/// and returns the result only if that directory exists. For example, C:\a\b\app.dll with one
	/// level becomes C:\a\b, then C:\a\b\Xbim\.
	/// </summary>
	internal static string FindSubDirectory(string sMainPath, string sSubDirPath, int nLevelsUp)
	{
		if (sMainPath == null || sSubDirPath == null || nLevelsUp < 1) {
			return null;
		}
		string path = sMainPath;
		for (int level = nLevelsUp; level > 0; level--) {
			int separator = path.LastIndexOf('\\');
			// When the path has no separator, or only one at index 0, it is left as is. Levels
			// beyond that point stop removing segments.
			if (separator > 0) {
				path = path.Remove(separator);
			}
		}
		// sSubDirPath is appended unchanged, so it needs its own leading backslash.
		path = string.Concat(path, sSubDirPath);
		if (Directory.Exists(path)) {
			return path;
		}
		return null;
	}

	internal static string GetXbimPath()
	{
		// The main path comes from AppDomain data. When it is missing the result is an empty
		// string, not null.
		object mainPath = AppDomain.CurrentDomain.GetData("MCS_MAIN_ASSEMBLY_PATH");
		if (mainPath == null) {
			return "";
		}
		string mainPathText = mainPath.ToString();
		string xbimPath = null;
		// Looks for an Xbim folder one, two, then three levels above the main path and stops at
		// the first that exists. Only after all three fail does it try Extern\Xbim three levels
		// up.
		for (int level = 1; level <= 3; level++) {
			xbimPath = FindSubDirectory(mainPathText, "\\Xbim\\", level);
			if (xbimPath != null) {
				break;
			}
		}
		if (xbimPath == null) {
			xbimPath = FindSubDirectory(mainPathText, "\\Extern\\Xbim\\", 3);
		}
		if (xbimPath == null) {
			xbimPath = "";
		}
		return xbimPath;
	}

	internal static void OnAssemblyLoad(object sender, AssemblyLoadEventArgs e)
	{
		// Each newly loaded assembly that the loader recognises is passed to its ProcessAssembly.
		Assembly assembly = e.LoadedAssembly;
		if (Pelvira.AssemblyManaging.gpNetLoader.isOurAssembly(assembly)) {
			Pelvira.AssemblyManaging.gpNetLoader.ProcessAssembly(assembly);
		}
	}

	internal static void FreeGCMem()
	{
		// Each pass releases the native victims, collects, waits for finalizers and collects
		// again, so objects freed by finalizers are reclaimed too. It stops once native code
		// reports no victims or after 10 passes, then releases once more.
		int attempt = 0;
		do {
			mcReleaseGCVictims();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			if (!mcHasGCVictims()) {
				break;
			}
			attempt++;
		} while (attempt < 10);
		mcReleaseGCVictims();
	}

	internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
	{
		byte* first = (byte*)rguid1;
		byte* second = (byte*)rguid2;
		// Compares all 16 bytes in order, returning 0 at the first difference and 1 when every
		// byte matches; GuidsEqual wraps this as a bool.
		for (int i = 0; i < 16; i++) {
			if (first[i] != second[i]) {
				return 0;
			}
		}
		return 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GuidsEqual(_GUID* guidOne, _GUID* guidOther)
	{
		return IsEqualGUID(guidOne, guidOther) != 0;
	}

	internal static unsafe int ParseScript(Pelvira.Bim.McExecScriptParser* parser, char* pszInputScript, JsLayerArray* arJsLayers, McJsOutput* output)
	{
		List<Pelvira.Bim.JsLayer> layers = null;
		Pelvira.Bim.JsOutput result = null;
		// Both native outputs are cleared first, so on any failure the caller sees an empty layer
		// array and a cleared output.
		JsLayerArrayClear(arJsLayers);
		JsOutputClear(output);
		// The parser's root is read from the native parser object at a byte offset of 8.
		ScriptParserRoot* parserRoot = (ScriptParserRoot*)((nint)parser + 8);
		// An empty parser root returns E_FAIL before any managed objects are allocated.
		if (PeekScriptParser(parserRoot) == null) {
			return E_FAIL;
		}
		layers = new List<Pelvira.Bim.JsLayer>();
		result = new Pelvira.Bim.JsOutput();
		// Parse replaces the preallocated list and output through its out parameters. Success
		// needs a true result and both values non-null.
		if (GetScriptParser(parserRoot).Parse(BimCvt.convert(pszInputScript), out layers, out result) && layers != null && result != null) {
			// The native array is sized to the list count before each layer writes itself into the
			// slot at its list position; three layers fill indexes 0, 1 and 2.
			JsLayerArraySetSize(arJsLayers, layers.Count, -1);
			int index = 0;
			foreach (Pelvira.Bim.JsLayer layer in layers) {
				layer.getNative(JsLayerArrayAt(arJsLayers, index));
				index++;
			}
			// The output is written only after every layer has been copied.
			result.getNative(output);
			return 0;
		}
		return E_FAIL;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.INetIfcPureImporter GetIfcImporter(IfcImporterRoot* root)
	{
		// Reads the handle from the root's first four bytes, like the other getters; Get and Peek
		// have identical bodies.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.INetIfcPureImporter)handle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.INetIfcPureImporter PeekIfcImporter(IfcImporterRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.INetIfcPureImporter)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe IfcImporterRoot* SetIfcImporter(IfcImporterRoot* root, Pelvira.Bim.INetIfcPureImporter target)
	{
		// Unlike Assign, Set takes the managed object directly and retargets the existing handle,
		// so the root must already be initialised.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeIfcImporterRoot(IfcImporterRoot* root)
	{
		// Releases the importer's handle and zeroes the slot, as the other Free helpers do.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe IfcImporterRoot* InitIfcImporterRoot(IfcImporterRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.INetExecScriptParser GetScriptParser(ScriptParserRoot* root)
	{
		// Throws InvalidCastException if the root holds an object that does not implement the
		// parser interface.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.INetExecScriptParser)handle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.INetExecScriptParser PeekScriptParser(ScriptParserRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.INetExecScriptParser)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ScriptParserRoot* SetScriptParser(ScriptParserRoot* root, Pelvira.Bim.INetExecScriptParser target)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeScriptParserRoot(ScriptParserRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe ScriptParserRoot* InitScriptParserRoot(ScriptParserRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.McNetModelAccess GetModelAccess(ModelAccessRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		// Casts to the concrete model-access class rather than an interface.
		return (Pelvira.Bim.McNetModelAccess)handle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.McNetModelAccess PeekModelAccess(ModelAccessRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.McNetModelAccess)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ModelAccessRoot* SetModelAccess(ModelAccessRoot* root, Pelvira.Bim.McNetModelAccess target)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeModelAccessRoot(ModelAccessRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe ModelAccessRoot* InitModelAccessRoot(ModelAccessRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[SecuritySafeCritical]
	internal static unsafe WeakReference GetWeakReference(WeakReferenceRoot* root)
	{
		// The root holds the WeakReference object through a normal handle; any weak behaviour
		// comes from the WeakReference, not from the handle.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (WeakReference)handle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe WeakReferenceRoot* SetWeakReference(WeakReferenceRoot* root, WeakReference target)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeWeakReferenceRoot(WeakReferenceRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe WeakReferenceRoot* InitWeakReferenceRoot(WeakReferenceRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.INetModelCheckTool GetModelCheckTool(ModelCheckToolRoot* root)
	{
		// Reads the model-check tool through the same handle pattern as the other roots.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.INetModelCheckTool)handle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe Pelvira.Bim.INetModelCheckTool PeekModelCheckTool(ModelCheckToolRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		return (Pelvira.Bim.INetModelCheckTool)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ModelCheckToolRoot* SetModelCheckTool(ModelCheckToolRoot* root, Pelvira.Bim.INetModelCheckTool target)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Target = target;
		return root;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeModelCheckToolRoot(ModelCheckToolRoot* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
		handle.Free();
		*(int*)root = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe ModelCheckToolRoot* InitModelCheckToolRoot(ModelCheckToolRoot* root)
	{
		*(int*)root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	[SecuritySafeCritical]
	internal static unsafe Guid ToGuid(_GUID* guid)
	{
		byte* bytes = (byte*)guid;
		// Reads the first 4 bytes as a uint and the next two pairs as ushorts in machine byte
		// order, then passes the last 8 bytes one by one, matching the native GUID field layout.
		return new Guid(*(uint*)bytes, *(ushort*)(bytes + 4), *(ushort*)(bytes + 6), bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
	}
}

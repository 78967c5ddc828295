/*
 * Declares the managed contracts for the BIM interop layer: a Guid-keyed container of IfcItem
 * objects, a JSON script parser that produces layers and an output, an IFC file importer, and a
 * model check tool that takes a McNetModelAccess and a callback in Initialize and returns a report
 * string from CheckModel.
 */
using System.Runtime.InteropServices;

namespace Pelvira.Bim {
	public interface IIfcItemsContainter {
		void  Add(IfcItem item);
		void  Remove(IfcItem item);
		IfcItem Get(global::System.Guid id);
		global::System.Collections.Generic.ICollection<IfcItem> Items { get; }
	}
}
namespace Pelvira.Bim {
	public interface INetExecScriptParser : global::System.IDisposable {
		/// <summary>
		/// U1 marshals the bool return as a single byte rather than the default four-byte Win32
		/// BOOL.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool Parse(string sJson, out global::System.Collections.Generic.List<Pelvira.Bim.JsLayer> ResultLayers, out global::Pelvira.Bim.JsOutput output);
	}
}
namespace Pelvira.Bim {
	public interface INetIfcPureImporter : global::System.IDisposable {
		global::Pelvira.Bim.IfcItem Import(string sIfcFilePath, out global::Pelvira.Bim.IIfcItemsContainter container, out string sIfcStructureJson, Pelvira.Bim.McNetCallBack callback, [MarshalAs(UnmanagedType.U1)] bool bArchitecture);
	}
}
namespace Pelvira.Bim {
	public interface INetModelCheckTool : global::System.IDisposable {
		[return: MarshalAs(UnmanagedType.U1)]
		bool Initialize(Pelvira.Bim.McNetModelAccess access, Pelvira.Bim.McNetCallBack callback);
		[return: MarshalAs(UnmanagedType.U1)]
		bool CheckModel(string sModelScript, string sRulesScript, out string sReportScript);
	}
}
namespace Pelvira.Bim {
	public delegate void CallbackDelegate(string sParam);
}

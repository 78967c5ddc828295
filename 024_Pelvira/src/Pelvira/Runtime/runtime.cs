/*
 * Declares command flags, the read-only properties a command-line command exposes, and the
 * initialize and terminate hooks of an extension application. A UI variant of the extension
 * contract adds InitializeUI.
 */
using System;
using System.Runtime.CompilerServices;

namespace Pelvira.Runtime
{
	[Flags]
	public enum CommandFlags : uint
	{
		Properties = 4194304u,
		Redraw = 4u,
		NoCheck = 33554432u,
		Debug = 16777216u,
		NoPrefix = 1048576u,
		NoHistory = 8388608u,
		/// <summary>
		/// Interruptible holds the same bit, 4194304, as Properties, so the two cannot be told
		/// apart by value.
		/// </summary>
		Interruptible = 4194304u,
		Session = 2097152u,
		InProgress = 1024u,
		Undefined = 512u,
		NoPaperSpace = 64u,
		NoTileMode = 32u,
		UsePickSet = 2u,
		Transparent = 1u,
		/// <summary>
		/// Modal is zero, as is None, so a HasFlag test against it always succeeds and a value of 0
		/// simply carries no other flag.
		/// </summary>
		Modal = 0u,
		/// <summary>
		/// Platform is the top bit, 2^31, which fits only because the enum is based on uint.
		/// </summary>
		Platform = 2147483648u,
		// Flags that the plug-ins name; the ones that repeat a flag above share its value, the
		// rest take the free bits.
		None = Modal,
		SESSION = Session,
		NOHISTORY = NoHistory,
		TransparentCommand = Transparent,
		RedrawScreen = Redraw,
		NoBlockEditor = 8u,
		NoUndoMarker = 16u,
		Section = 128u,
		NoInternalLock = 256u,
		NoOem = 2048u,
		NoMultiple = 4096u,
		TestCommand = 8192u,
		Sesvod = 16384u,
		Doc = 32768u,
		/// <summary>
		/// DocExclusiveLock is an alias of Doc, so both names set bit 32768.
		/// </summary>
		DocExclusiveLock = Doc,
		RequiresProjectLoaded = 65536u,
		/// <summary>
		/// The three flags of a recorded-action-free background command; they are always given
		/// together.
		/// </summary>
		NoActionRecording = 131072u,
		NoInternalOverkill = NoActionRecording,
		NoPreviewGeneration = NoActionRecording,
		ExcludeFromLisp = 262144u,
		AnonymousCommand = 524288u,
		Undoable = 67108864u,
		UndoGrouped = 134217728u,
		Special = 268435456u,
		NoActiveDocument = 536870912u,
		RedrawSuppress = 1073741824u
	}
}
namespace Pelvira.Runtime
{
	public interface ICommandLineCallable
	{
		Type ContextMenuExtensionType
		{
			get;
		}

		CommandFlags Flags
		{
			get;
		}

		string GlobalName
		{
			get;
		}

		string GroupName
		{
			get;
		}

		string HelpFileName
		{
			get;
		}

		string HelpTopic
		{
			get;
		}

		string LocalizedNameId
		{
			get;
		}
	}
}
namespace Pelvira.Runtime
{
	public interface IExtensionApplication
	{
		void Initialize();

		void Terminate();
	}
}
namespace Pelvira.Runtime
{
	public interface IUIExtensionApplication : IExtensionApplication
	{
		void InitializeUI();
	}
}

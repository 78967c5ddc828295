using System;
using System.Runtime.CompilerServices;

namespace Pelvira.Runtime
{
	/// <summary>
	/// Properties and Interruptible share 4194304, so testing either flag matches both and ToString
	/// shows only one name. Modal is 0, so HasFlag(Modal) is always true.
	/// </summary>
	[Flags]
	public enum CommandFlags : uint
	{
		Properties = 4194304u,
		Redraw = 4u,
		NoCheck = 33554432u,
		Debug = 16777216u,
		NoPrefix = 1048576u,
		NoHistory = 8388608u,
		Interruptible = 4194304u,
		Session = 2097152u,
		InProgress = 1024u,
		Undefined = 512u,
		NoPaperSpace = 64u,
		NoTileMode = 32u,
		UsePickSet = 2u,
		Transparent = 1u,
		Modal = 0u,
		/// <summary>
		/// Platform uses the top bit 0x80000000, which is why the underlying type is uint.
		/// </summary>
		Platform = 2147483648u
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
	/// <summary>
	/// Initialize and Terminate are a pair, so resources acquired in Initialize are expected to be
	/// released in Terminate.
	/// </summary>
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

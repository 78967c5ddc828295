// Stand-in for the host's project side bar: the core's McProjectCtrl that McProjectManager.GetSideBar
// gives, which keeps the tab (sub window) that a plug-in set on it last as its active one; the
// console host shows none. The host has it from its start, and builds it once the plug-ins that start with it have
// started: then it raises GlobalEvents.CustomEvent with BuildProjectBar, whose handlers add their
// tabs. Compiled into the core.
using System;
using Pelvira.AplicationServices;
using Pelvira.Projects;

namespace Pelvira.Engine
{
	public static partial class NativeHost
	{
		/// <summary>The host's project side bar.</summary>
		internal static readonly McProjectCtrl SideBar = new McProjectCtrl();

		/// <summary>
		/// Builds the side bar: each handler of the host's custom events is told; one that fails
		/// is reported as the loader reports a plug-in that fails to start, and the host goes on.
		/// </summary>
		public static void BuildProjectBar()
		{
			CustomEventEventArgs args = new CustomEventEventArgs(CustomEventEventArgs.CustomEventEnum.BuildProjectBar);
			foreach (EventHandler<CustomEventEventArgs> handler in GlobalEvents.CustomEventHandlers)
			{
				try
				{
					handler(null, args);
				}
				catch (Exception e)
				{
					WriteMessage(handler.Method.DeclaringType.FullName + ": " + (e.InnerException ?? e).Message);
				}
			}
		}
	}
}

// Stand-in for the host's model-check service behind McBimAccess.CheckModel and
// GetIfcCheckingRulesTemplate: the host loaded the model-check tool (a Pelvira.Bim.INetModelCheckTool
// such as 022's CheckTool), initialised it with its model access and a callback, handed each check
// to it and gave the template of its checking rules (the tool's CheckRulesTemplate.json, beside
// its assembly). The host stand-in loads the tool of a plug-in that holds one
// (NativeHost.LoadPlugin); without one a check gives no report and there is no rules template.
// Compiled into the core.
using System;
using System.IO;
using System.Reflection;
using Pelvira.Bim;

namespace Pelvira.Engine
{
	internal static class NativeModelCheck
	{
		private static INetModelCheckTool tool;
		private static string template;

		/// <summary>Creates and initialises the check tool of a plug-in assembly, where it holds one and none is loaded.</summary>
		internal static void Load(Assembly assembly)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type type in types)
			{
				if (tool != null || type == null || type.IsAbstract || !IsCheckTool(type))
					continue;
				INetModelCheckTool loaded = (INetModelCheckTool)Activator.CreateInstance(type);
				if (!loaded.Initialize(new McNetModelAccess(), new McNetCallBack()))
					continue;
				tool = loaded;
				string path = Path.Combine(Path.GetDirectoryName(assembly.Location), "CheckRulesTemplate.json");
				template = File.Exists(path) ? File.ReadAllText(path) : null;
			}
		}

		/// <summary>
		/// Whether a class of the plug-in is a check tool; a class that cannot load (under Mono, one
		/// whose base classes name WPF types) is none.
		/// </summary>
		private static bool IsCheckTool(Type type)
		{
			try
			{
				return typeof(INetModelCheckTool).IsAssignableFrom(type);
			}
			catch (TypeLoadException)
			{
				return false;
			}
		}

		/// <summary>Checks a model against rules; false where no check tool is loaded or the tool fails.</summary>
		internal static bool CheckModel(string modelScript, string rulesScript, out string reportScript)
		{
			reportScript = null;
			return tool != null && tool.CheckModel(modelScript, rulesScript, out reportScript);
		}

		/// <summary>The template of the checking rules of the loaded check tool; null where none is loaded.</summary>
		internal static string RulesTemplate
		{
			get { return template; }
		}
	}
}

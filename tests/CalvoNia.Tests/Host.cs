using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.Engine;
using Xunit;

namespace CalvoNia.Tests
{
	/// <summary>CalvoNia loaded in the host stand-in, with a new drawing and no last placed objects.</summary>
	internal static class Host
	{
		public static void Start()
		{
			NativeHost.Start();
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(Main).Assembly.Location));
			Database.Reset();
			DataService.Reset();
			Database.NewDocument("Drawing1.dwg");
			foreach (int type in new[] { 820, 821, 822 })
				File.Delete(LastPlacedFile(type));
		}

		/// <summary>The file that keeps the last placed object of a data type.</summary>
		public static string LastPlacedFile(int type)
		{
			return Path.Combine(McContext.GetDataPath(McContext.DataPathType.TEMPORARY), "db" + type + ".dat");
		}

		/// <summary>
		/// Runs a command with its prompts answered by the lines typed, a modal screen it opens
		/// handed to the action (renlelia's tests' Host.Run); what the host printed.
		/// </summary>
		public static string Run(string command, string typed, Action<Form> onShown = null)
		{
			return Renlelia.Tests.Host.Run(command, typed, onShown);
		}

		/// <summary>The objects of a class in the drawing, in the order they were added.</summary>
		public static List<T> Objects<T>()
		{
			return Database.Active.Objects.Select(o => o.Managed).OfType<T>().ToList();
		}

		/// <summary>The handle of an object, as it is typed at a prompt that selects objects.</summary>
		public static string Handle(object managed)
		{
			return Database.Active.Objects.Single(o => o.Managed == managed).Handle.ToString("X");
		}

		/// <summary>The nodes of a tree, with the nodes below them.</summary>
		public static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node;
				foreach (TreeNode below in Nodes(node.Nodes))
					yield return below;
			}
		}
	}
}

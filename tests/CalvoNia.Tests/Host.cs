using System;
using System.IO;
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
				File.Delete(Path.Combine(McContext.GetDataPath(McContext.DataPathType.TEMPORARY), "db" + type + ".dat"));
		}

		/// <summary>Runs a command with its prompts answered by the lines typed; what the host printed.</summary>
		public static string Run(string command, string typed)
		{
			StringWriter output = new StringWriter();
			NativeHost.Output = output;
			NativeHost.Input = new StringReader(typed);
			NativeHost.RunCommand(command);
			return output.ToString();
		}
	}
}

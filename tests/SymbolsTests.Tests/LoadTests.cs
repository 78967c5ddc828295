/*
 * Checks the start of the two plug-ins loaded by the host base class. Each prints its start line,
 * every command method found by reflection in either assembly is registered with the flags its
 * attribute declares, and help commands list an area's commands with numbers.
 */
using System;
using System.IO;
using System.Reflection;
using Pelvira.Engine;
using Pelvira.Runtime;
using Xunit;

namespace SymbolsTests.Tests
{
	[Collection("host")]
	public class LoadTests : Host
	{
		[Fact]
		public void BothInitialiseAndRegisterEveryCommandWithItsFlags()
		{
			Assert.Contains("SYMBOLSTESTS INITIALIZED", Printed.ToString());
			Assert.Contains("SPDSTests INITIALIZED", Printed.ToString());
			string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
			int count = 0;
			foreach (string plugin in new[] { "SymbolsTests.dll", "SPDSTests.dll" })
				foreach (Type type in Assembly.LoadFrom(Path.Combine(folder, plugin)).GetTypes())
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
						foreach (CommandMethodAttribute command in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
						{
							Assert.Equal(command.Flags, NativeHost.GetFlags(command.GlobalName));
							count++;
						}
			// This is the total over both assemblies, so adding or removing a command in either
			// one changes the sum.
			Assert.Equal(180 + 48, count);
		}

		[Fact]
		public void HelpListsTheCommandsOfAnArea()
		{
			Assert.Contains("004 T_WELD_CREATE_WJ - ", Run("T_WELD_CREATE"));
			Assert.Contains("014 T_ARCH_WINDOWADD", Run("T_ARCH"));
		}
	}
}

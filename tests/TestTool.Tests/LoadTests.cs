/*
 * Checks that loading TestTool prints its start line, registers commands with the flags their
 * attributes declare, and that TESTTOOL lists them.
 */
using Pelvira.Engine;
using Pelvira.Runtime;
using Xunit;

namespace TestTool.Tests
{
	[Collection("host")]
	public class LoadTests : Host
	{
		[Fact]
		public void InitialisesRegistersItsCommandsWithTheirFlagsAndListsThem()
		{
			Assert.Contains("TESTTOOL INITIALIZE", Printed.ToString());
			Assert.Equal(CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible, NativeHost.GetFlags("TEST_CLOSEALL"));
			Assert.Equal(CommandFlags.NoCheck | CommandFlags.NoPrefix, NativeHost.GetFlags("T_CLOSEACTIVE"));
			// CommonTests holds its commands without being marked a command class.
			Assert.Equal(CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple, NativeHost.GetFlags("T_COMMON_EXPLODE"));
			// The list shows each command name followed by ' - '.
			Assert.Contains("T_DELETE_TEMP_FILE - ", Run("TESTTOOL"));
		}
	}
}

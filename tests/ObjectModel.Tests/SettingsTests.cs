/*
 * Checks parameters and system variables. Values are read back converted to the type asked for,
 * and a rejected set leaves the previous value in place. TestExecuteCommand queues a command and
 * its answers as host input.
 */
using System.IO;
using Pelvira.AplicationServices;
using Pelvira.Engine;
using Xunit;

namespace ObjectModel.Tests
{
	[Collection("host")]
	public class SettingsTests
	{
		[Fact]
		public void ParametersAreReadBackInTheTypeAsked()
		{
			Assert.True(McParamManager.SetParam("42", 19630));
			Assert.Equal(42, McParamManager.GetInt32Param(19630));
			Assert.True(McParamManager.SetParam(true, 1054));
			Assert.True(McParamManager.GetBoolParam(1054));
			// An unknown parameter id reads as an empty string, not null.
			Assert.Equal("", McParamManager.GetStringParam(-1));
			// Setting null is refused, and the 42 stored before is kept.
			Assert.False(McParamManager.SetParam(null, 19630));
			Assert.Equal(42, McParamManager.GetInt32Param(19630));
		}

		[Fact]
		public void SystemVariablesKeepTheirType()
		{
			object echo = McNativeGate.GetSystemVariable(SystemVariable.CMDECHO);
			// The shared host keeps CMDECHO between tests, so the first value is restored in
			// finally.
			try
			{
				Assert.True(McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, false));
				Assert.Equal(false, McNativeGate.GetSystemVariable(SystemVariable.CMDECHO));
				// An integer 5 is stored as the double 5.0, and a string is refused for this
				// variable.
				Assert.True(McNativeGate.SetSystemVariable(SystemVariable.OffsDist, 5));
				Assert.Equal(5.0, McNativeGate.GetSystemVariable(SystemVariable.OffsDist));
				Assert.False(McNativeGate.SetSystemVariable(SystemVariable.OffsDist, "far"));
				Assert.Equal(5.0, McNativeGate.GetSystemVariable(SystemVariable.OffsDist));
			}
			finally
			{
				McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, echo);
			}
		}

		[Fact]
		public void TestExecuteCommandTypesTheCommandAndItsAnswers()
		{
			NativeHost.Output = new StringWriter();
			NativeHost.Input = new StringReader("");
			// Traced: the command name is read first, then 1,2 and T in the order given. After
			// that the input is exhausted and reads return null.
			McContext.TestExecuteCommand("scale", "base=1,2 opt=T");
			Assert.Equal("scale", NativeHost.ReadInput("Command: "));
			Assert.Equal("1,2", NativeHost.ReadInput("Base point: "));
			Assert.Equal("T", NativeHost.ReadInput("Option: "));
			Assert.Null(NativeHost.ReadInput("Command: "));
		}
	}
}

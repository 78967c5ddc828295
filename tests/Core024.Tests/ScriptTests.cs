using System.IO;
using Pelvira.Engine;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class ScriptTests
	{
		/// <summary>
		/// The host starts JSSubSystem, which gives every script the System namespace and the
		/// static members of McContext.
		/// </summary>
		[Fact]
		public void ScriptsReachTheNamespacesAndTheModuleThatJSSubSystemExposes()
		{
			NativeHost.Start();
			StringWriter output = new StringWriter();
			NativeHost.Output = output;
			new NiL.JS.Script("var text = new System.Text.StringBuilder('js '); text.Append(System.Math.Max(2, 3));\n" +
				"McContext.ShowNotification(text.ToString() + ' ' + (System.IO.Path.Combine('a', 'b') != null));").Invoke();
			Assert.Contains("js 3 true", output.ToString());
		}
	}
}

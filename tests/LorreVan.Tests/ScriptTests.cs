using System.Linq;
using LorreVan.Json;
using Xunit;

namespace LorreVan.Tests
{
	/// <summary>The BIM server's script, read by the program's script parser.</summary>
	public class ScriptTests
	{
		[Fact]
		public void AScriptWithItsOutputFirstAndANullCommentKeepsEverySetting()
		{
			Assert.True(new JsonReader().Parse("{\"output\":{\"outfilepath\":\"out.ifc\"},\"layers\":[{\"comment\":null,\"name\":\"Walls\"}]}", out var layers, out var output));
			Assert.Equal("out.ifc", output.Path);
			Assert.Equal("Walls", layers.Single().Name);
		}
	}
}

using System.Drawing;
using Pelvira.Bim;
using Pelvira.Geometry;
using Xunit;

namespace Core024.Tests
{
	public class BimScriptTests
	{
		/// <summary>
		/// A script's layer applies only the settings that the script assigned: each setter sets
		/// its bit, the defaults set none.
		/// </summary>
		[Fact]
		public void LayerFlagsMarkOnlyTheAssignedSettings()
		{
			JsLayer layer = new JsLayer();
			Assert.Equal(0u, layer.Apply.Flags);
			layer.Apply.Color = Color.Red;
			layer.Apply.Visibility = true;
			layer.Apply.Translation.Offset = new Vector3d(1, 0, 0);
			layer.Apply.Camera.FieldOfView = 45;
			Assert.Equal(8u | 4u, layer.Apply.Flags);
			Assert.Equal(1u, layer.Apply.Translation.Flags);
			Assert.Equal(16u, layer.Apply.Camera.Flags);
		}
	}
}

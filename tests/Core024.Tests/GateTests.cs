using System.Drawing;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Units;
using Renlelia.Gate;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class GateTests
	{
		/// <summary>
		/// The gates that the core sets when it starts, as the property grid and 002 and 008 use
		/// them: the layers of the active drawing, the line types of the style, a colour in the
		/// text that 008's converter reads back; the unit formatter of the application.
		/// </summary>
		[Fact]
		public void TheCoreSetsItsGatesWhenItStarts()
		{
			NativeHost.Start();
			Database.NewDocument("Drawing1.dwg");
			McObjectManager.CurrentStyle.CreateLayer("Walls");

			Assert.Equal(new[] { "0", "Walls" }, IMGate.Gate.GetLayers());
			Assert.Contains("Continuous", IMGate.Gate.GetLinetypes());
			Assert.Equal("Цвет (10, 20, 30)", IMGate.Gate.FormatColorValue(Color.FromArgb(10, 20, 30)));
			Assert.NotNull(DefaultUnitFormater.Implementation);
		}
	}
}

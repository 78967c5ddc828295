using Pelvira.DatabaseServices;
using Pelvira.Engine;
using McKM.ConsoleUI;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The console menus (ConsoleUI) that edit an array of threaded fasteners, answered on the host's prompts.</summary>
	[Collection("host")]
	public class MenuTests : Host
	{
		/// <summary>Runs the fastening array's menu with the lines that answer its prompts.</summary>
		private static bool RunMenu(KmThreadedFasteningInstance fastening, params string[] answers)
		{
			NativeHost.Input = new System.IO.StringReader(string.Join("\n", answers) + "\n");
			return new ConsoleMenuFactory(new InputJig(), fastening).Create().Run().Value;
		}

		[Fact]
		public void TheMenuSetsTheTypedValuesAndTheChosenSwitchAndFinishes()
		{
			var fastening = new KmThreadedFasteningInstance();
			// the host's culture is Russian (a decimal comma): a number typed with a point is taken too
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
			try
			{
				Assert.True(RunMenu(fastening, "quantityVertical", "5", "stepHorizontal", "12.5", "ThreadedFasteningArrayType", "Rectangular", "finish"));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(5, fastening.VerticalQuantity);
			Assert.Equal(12.5, fastening.StepHorizontal);
			Assert.Equal(3, fastening.HorizontalQuantity);
		}

		[Fact]
		public void UnderADecimalPointCultureATypedDecimalIsTakenAsIs()
		{
			var fastening = new KmThreadedFasteningInstance();
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			try
			{
				Assert.True(RunMenu(fastening, "stepHorizontal", "12.5", "finish"));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(12.5, fastening.StepHorizontal);
		}

		[Fact]
		public void PickingTheFaceOfTheArrayEndsAtTheFinishKeyword()
		{
			// the property panel's selector asks for a point on a face until one is picked, Enter or finish
			NativeHost.Input = new System.IO.StringReader("finish\n\n");
			new KmThreadedFasteningInstance().RunSelector();
			Assert.Single(Printed.ToString().Split('\n'), l => l.StartsWith("Укажите точку на плоскости для вставки"));
		}

		[Fact]
		public void BackReturnsToTheMainMenuAndUndoEndsItUnfinished()
		{
			var fastening = new KmThreadedFasteningInstance();
			Assert.False(RunMenu(fastening, "rotation", "back", "quantityHorizontal", "x", "undo"));
			Assert.Equal(0.0, fastening.Rotation);
			Assert.Equal(3, fastening.HorizontalQuantity);
		}
	}
}

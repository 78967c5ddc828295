using System;
using System.Linq;
using System.Windows.Forms;
using Pelvira.Engine;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The debug command TestStreamInOut: two objects cloned as a group, the copy of the first referring to the copy of the second.</summary>
	[Collection("host")]
	public class CloneTests : Host
	{
		[Fact]
		public void TestStreamInOutsCopyOfTheFirstObjectRefersToTheCopyOfTheSecond()
		{
			// the command shows its error in a message box: any form shown is closed and counted
			int shown = 0;
			EventHandler idle = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					shown++;
					form.Close();
				}
			};
			Application.Idle += idle;
			try
			{
				Assert.True(Run("TestStreamInOut", out string printed));
				Assert.DoesNotContain("Exception", printed);
				Assert.Equal(0, shown);
			}
			finally
			{
				Application.Idle -= idle;
			}
			// TestStreamInOut2, which the command runs, erased the first object of each class: the copies stay
			TClass1 copy = Database.Active.Objects.Select(o => o.Managed).OfType<TClass1>().Single();
			Assert.Equal(Database.Active.Objects.Select(o => o.Managed).OfType<TClass2>().Single().ID, copy.GetRefObjID());
		}
	}
}

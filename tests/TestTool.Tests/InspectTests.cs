/*
 * Checks the inspection commands on points added to the drawing. They show an object's handle,
 * type and colour given its handle, select objects from handle text, and list the custom
 * properties of the selected object.
 */
using System.Drawing;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Xunit;

namespace TestTool.Tests
{
	[Collection("host")]
	public class InspectTests : Host
	{
		[Fact]
		public void HandleTypeAndColourOfPickedObjectsAreShown()
		{
			McObjectId id = AddPoint(1, 2);
			id.GetObjectOfType<McDbEntity>().Color = Color.Red;
			string handle = Hex(id);
			Assert.Contains(handle, Run("T_GET_HANDLE", handle));
			Assert.Contains(typeof(DbPoint).FullName, Run("TEST_GET_TYPE", handle));
			Assert.Contains("intARGB:" + Color.Red.ToArgb(), Run("TESTTOOL_GET_COLOR", handle));
		}

		[Fact]
		public void SelectReadsHandlesAsHexadecimalWithPrefixOrSuffixAndAsDecimal()
		{
			McObjectId first = AddPoint(0, 0), second = AddPoint(1, 1), third = AddPoint(2, 2);
			long decimalHandle = Test.strHandleToLong(Hex(third));
			// Each handle is given in a different form: 0x-prefixed hex, hex with an 'h' suffix,
			// and decimal, separated by a space and a comma.
			Run("T_SELECT", Hex(first) + " " + Hex(second).Substring(2) + "h," + decimalHandle);
			// The selection keeps the order in which the handles were given.
			Assert.Equal(new[] { first, second, third }, McObjectManager.SelectionSet.CurrentSelection);
		}

		[Fact]
		public void ParamsOfTheSelectedObjectAreListed()
		{
			McObjectId id = AddPoint(0, 0);
			id.GetObjectOfType<McDbEntity>().CustomProperties["Марка"] = "A1";
			McObjectManager.SelectionSet.AddToSelection(id);
			string printed = Run("T_GET_PARAMS");
			Assert.Contains("Марка(Марка-", printed);
			Assert.Contains("A1", printed);
			Assert.Contains("Готово", printed);
		}
	}
}

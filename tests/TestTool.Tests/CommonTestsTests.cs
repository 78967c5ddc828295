/*
 * Tests TestTool's table-driven commands against tables built on layer TEST. Each row names a
 * command or the objects to check, the command goes through the rows, and results come back in
 * cells, cell colours or printed text. PointCommand is compiled into this test assembly and loaded
 * as a plug-in, so rows have a command to run that asks for points.
 */
using System.IO;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using Xunit;

namespace TestTool.Tests
{
	/// <summary>A command of this assembly (loaded as a plug-in) that asks for points until none is given and puts a point at each.</summary>
	public static class PointCommand
	{
		[CommandMethod("TT_POINTS")]
		public static void Points()
		{
			InputJig jig = new InputJig();
			InputResult result;
			// The loop stops at the first result other than Normal, so each point answer adds one
			// point and anything else ends the command.
			while ((result = jig.GetPoint("Point")).Result == InputResult.ResultCode.Normal)
			{
				DbPoint point = new DbPoint();
				point.Position = result.Point;
				point.DbEntity.AddToCurrentDocument();
			}
		}
	}

	[Collection("host")]
	public class CommonTestsTests : Host
	{
		[Fact]
		public void CommonTestRunsTheRowsCommandWithPointsOfHandlesAndArraysAndWritesWhatItMade()
		{
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(PointCommand).Assembly.Location));
			McObjectId at = AddPoint(1, 2);
			// The row answers first with the handle of the point at (1,2), then defines an array
			// ARR of two points and refers to it with #ARR.
			McTable table = Table(new[] { "Команда", "Параметры", "Объекты" }, new[] { "TT_POINTS", "PT=" + Hex(at) + " ARR=5,6;7,8;pt=#ARR", "" });
			Assert.Contains("TESTSUCCES", Run("T_COMMON_TEST", "0"));
			// The handles of the new objects come back in the third column as a ';'-terminated
			// list.
			string[] made = table[1, 2].Value.TrimEnd(';').Split(';');
			Assert.Equal(3, made.Length);
			Point3d[] points = System.Array.ConvertAll(made, h => McObjectId.FromHandle(Test.strHandleToLong(h)).GetObjectOfType<DbPoint>().Position);
			// The handle answer resolves to that point's position, so the first new point sits at
			// (1,2).
			Assert.Equal(new[] { new Point3d(1, 2, 0), new Point3d(5, 6, 0), new Point3d(7, 8, 0) }, points);
			Assert.Equal(Test.trueColor, McObjectId.FromHandle(Test.strHandleToLong(made[0])).GetObjectOfType<McDbEntity>().Color);
		}

		/// <summary>T_COMMON_TEST2 types the row's command and then each answer on its own: the host runs the command when the test has returned, its prompts answered in the row's order.</summary>
		[Fact]
		public void CommonTest2TypesTheRowsCommandAndThenEachAnswerForTheHostToRun()
		{
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(PointCommand).Assembly.Location));
			McObjectId at = AddPoint(1, 2);
			Table(new[] { "Объекты", "Команда", "Параметры" }, new[] { "", "TT_POINTS", Hex(at) + " 5,6" });
			Assert.Contains("TESTSUCCES", Run("T_COMMON_TEST2", "0"));
			// The command is only waiting in the input as typed text; the host runs it here and
			// then reads the answers.
			Assert.Equal("TT_POINTS", NativeHost.ReadInput("Command: "));
			NativeHost.RunCommand("TT_POINTS");
			Point3d[] points = Database.Active.Objects.Select(o => o.Managed).OfType<DbPoint>().Select(p => p.Position).ToArray();
			// The result is the original point plus one point per answer: the handle's (1,2), then
			// 5,6.
			Assert.Equal(new[] { new Point3d(1, 2, 0), new Point3d(1, 2, 0), new Point3d(5, 6, 0) }, points);
		}

		[Fact]
		public void RowThatFailsFailsTheCommandAndIsColoured()
		{
			McTable table = Table(new[] { "Объекты", "Количество объектов" }, new[] { "0x1;0x2;", "2" }, new[] { "0x3;", "2" }, new[] { "", "0" });
			Assert.Contains("TESTERROR", Run("T_COMMON_COMPARE_COUNT", "0"));
			Assert.Equal("0", Windows.GetRegistryValue("resultType"));
			// Row 2 lists one handle but expects 2, so its first cell gets falseColor and
			// resultType becomes "0". Row 1 keeps another colour.
			Assert.Equal(Test.falseColor, table[2, 0].FillColor);
			Assert.NotEqual(Test.falseColor, table[1, 0].FillColor);
			table[2, 0].Value = "0x3;0x4;";
			Assert.Contains("TESTSUCCES", Run("T_COMMON_COMPARE_COUNT", "0"));
		}

		[Fact]
		public void GeometryOfObjectsIsComparedWithTheSampleWhereverItLies()
		{
			McObjectId line = AddLine(0, 0, 10, 0), arm = AddLine(0, 0, 0, 5);
			McObjectId sample = AddLine(100, 50, 110, 50), sampleArm = AddLine(100, 50, 100, 55), other = AddLine(100, 50, 100, 56);
			McTable table = Table(new[] { "Объекты", "Образец" }, new[] { Hex(line) + ";" + Hex(arm) + ";", Hex(sampleArm) + ";" + Hex(sample) });
			// These are equal although the sample lies 100,50 away and lists its lines in the
			// other order.
			Assert.Contains("Все объекты равны", Run("T_COMMON_COMPARE_GEOMETRY", "0"));
			table[1, 1].Value = Hex(other) + ";" + Hex(sample);
			// An arm of length 6 against one of length 5 breaks the equality.
			Assert.Contains("TESTERROR - Объекты не равны", Run("T_COMMON_COMPARE_GEOMETRY", "0"));
			Assert.Contains("Объекты равны", Run("T_COMPARE", Hex(line) + "," + Hex(sample)));
			Assert.Contains("Объекты не равны", Run("T_COMPARE", Hex(arm) + "," + Hex(other)));
		}

		[Fact]
		public void ParamsOfObjectsAreComparedWithTheSample()
		{
			McObjectId id = AddPoint(0, 0);
			id.GetObjectOfType<McDbEntity>().CustomProperties["Марка"] = "A1";
			Table(new[] { "Объекты", "Образец параметров" }, new[] { Hex(id), "Марка#A1" });
			string printed = Run("T_COMMON_COMPARE_PARAMS", "0");
			// The sample gives the property name and its value joined by '#'.
			Assert.Contains("A1 = A1", printed);
			Assert.Contains("Test success", printed);
		}

		[Fact]
		public void IdsOfTheObjectsMadeSinceTheSnapshotAreWritten()
		{
			Test.getListBefore();
			McObjectId made = AddPoint(3, 3);
			McTable table = Table(new[] { "Объекты" }, new[] { "old" });
			Assert.Contains("TESTSUCCES", Run("T_COMMON_WRITE_IDS", "0"));
			Assert.Contains(Hex(made) + ";", table[1, 0].Value);
		}
	}
}

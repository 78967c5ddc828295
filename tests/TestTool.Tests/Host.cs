using System;
using System.IO;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Xunit;

namespace TestTool.Tests
{
	/// <summary>The host stand-in with a new drawing and 018 loaded through the core's loader, as the host program starts it.</summary>
	public abstract class Host : IDisposable
	{
		protected readonly StringWriter Printed = new StringWriter();
		protected readonly string Folder = Path.Combine(Path.GetTempPath(), "TestTool.Tests");

		protected Host()
		{
			NativeHost.Stop();
			NativeHost.Start();
			Database.Reset();
			McDocumentsManager.CreateDocument();
			NativeHost.Output = Printed;
			NativeHost.Input = new StringReader("");
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(Test).Assembly.Location));
			// The host then reads the line that the plug-in typed on its start.
			Assert.Equal("register prj_snapshot", NativeHost.ReadInput("Command: "));
			Directory.CreateDirectory(Folder);
		}

		public void Dispose()
		{
			NativeHost.Stop();
		}

		/// <summary>Runs a command by name with the lines that answer its prompts; what the host printed meanwhile.</summary>
		protected string Run(string command, params string[] answers)
		{
			int start = Printed.GetStringBuilder().Length;
			NativeHost.Input = new StringReader(string.Join("\n", answers) + "\n");
			NativeHost.RunCommand(command);
			return Printed.ToString().Substring(start);
		}

		protected static McObjectId AddPoint(double x, double y)
		{
			DbPoint point = new DbPoint();
			point.Position = new Point3d(x, y, 0);
			point.DbEntity.AddToCurrentDocument();
			return point.ID;
		}

		protected static McObjectId AddLine(double x1, double y1, double x2, double y2)
		{
			DbLine line = new LineSeg3d(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));
			line.DbEntity.AddToCurrentDocument();
			return line.ID;
		}

		protected static string Hex(McObjectId id)
		{
			long handle = 0;
			McObjectId document = McObjectId.Null;
			id.ToHandle(ref handle, ref document);
			return "0x" + handle.ToString("X");
		}

		/// <summary>A test table on layer TEST: the first row names the columns.</summary>
		protected static McTable Table(params string[][] rows)
		{
			McTable table = new McTable();
			table.DbEntity.Layer = "TEST";
			table.Columns.AddRange(0, rows[0].Length);
			table.Rows.AddRange(0, rows.Length);
			for (int i = 0; i < rows.Length; i++)
				for (int j = 0; j < rows[i].Length; j++)
					table[i, j].Value = rows[i][j];
			table.DbEntity.AddToCurrentDocument();
			return table;
		}

		/// <summary>Loads a test table on layer TEST from CSV lines (';'-separated, the first naming the columns) with T_LOADTESTTABLE.</summary>
		protected string LoadTable(string columns, params string[] csv)
		{
			string file = Path.Combine(Folder, "table.csv");
			File.WriteAllLines(file, csv);
			return Run("T_LOADTESTTABLE", file, columns, "0");
		}
	}
}

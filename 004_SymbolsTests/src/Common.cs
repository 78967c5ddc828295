/*
 * Shared state and helpers for table-driven test commands. The constructor loads one Param per
 * table row for the given column names and empties one result column. The caller then walks List,
 * calls showRow for each row, runs a drawing command and passes an id snapshot taken before the
 * run to one of the handleCheck methods. Those methods recolor the newly reported entities and
 * write their handles as "0x" hex text into a cell of that row, or record a failure in testString
 * and testRun. Failures and exceptions from all rows collect in these two fields, and testCheck
 * reports a single result, so it must be called last.
 */
using System;
using System.Collections.Generic;

using TestTool;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Multicad.CustomObjectServices;
using Multicad.CustomObjectServices.ObjectIterators;
using Pelvira.AplicationServices.McPluginStartupInfo;

using Pelvira.Symbols;
using Pelvira.Symbols.Tables;


namespace SymbolsTests
{
	class Common
	{

		/// <summary>
		/// Scratch list that callers fill with scripted input entries; it is created empty once,
		/// and callers clear it themselves for each row.
		/// </summary>
		private List<string> dataList;
		/// <summary>
		/// One Param per table row, as returned by Test.getParams; clearHandles and the test loops
		/// iterate it.
		/// </summary>
		private List<Param> list;
		private string testName;
		private bool localStatus;

		// Параметры для все команд теста
		private bool testRun;
		/// <summary>
		/// testRun starts true and is set false only on failure, never back to true, so one failed
		/// row fails the whole test; testString keeps only the latest failure message, which
		/// testCheck reports.
		/// </summary>
		private string testString;
		/// <summary>
		/// Counter for showRow; it starts at 0, so the first row is announced as 1.
		/// </summary>
		private int rowNumber;


		public string TestName
		{
			get { return testName; }
			set { testName = value; }
		}

		public List<string> DataList
		{
			get { return dataList; }
			set { dataList = value; }
		}

		public List<Param> List
		{
			get { return list; }
			set { list = value; }
		}

		public bool LocalStatus
		{
			get { return localStatus; }
			set { localStatus = value; }
		}

		/// <summary>
		/// objectStr names the result column to empty before the run; an empty string keeps
		/// existing cell values. List must be assigned before clearHandles runs, because
		/// clearHandles iterates it.
		/// </summary>
		public Common (string objectStr, string[] parameters, string testName)
		{
			Test.Initialize();
			this.List = Test.getParams(paramToString(parameters));
			this.DataList = new List<string>();
			this.testString = "";
			this.testRun = true;
			this.rowNumber = 0;
			localStatus = McParamManager.GetBoolParam(1054);
			this.testName = testName;
			this.clearHandles(objectStr);
		}
		/// <summary>
		/// Joins the names with ';' and adds no trailing separator, e.g. {"A","B","C"} gives
		/// "A;B;C"; an empty array gives an empty string.
		/// </summary>
		public string paramToString(string[] parameters)
		{
			string paramRead = "";
			for (int i = 0; i < parameters.Length; i++)
			{
				if (i == parameters.Length - 1)
					paramRead += parameters[i];
				else
					paramRead += parameters[i] + ";";
			}
			return paramRead;
		}
		/// <summary>
		/// Increments before showing, so successive calls display 1, 2, 3 and so on.
		/// </summary>
		public void showRow()
		{
			rowNumber++;
			McContext.ShowNotification("Строка " + rowNumber.ToString());
		}
		public void showDatalist(List<string> dataList) 
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				McContext.ShowNotification(i.ToString() + ": " + dataList[i]);
			}
		}
		/// <summary>
		/// Parses the first three elements as X, Y and Z with double.Parse under the current
		/// culture; fewer than three elements throws IndexOutOfRangeException, non-numeric text
		/// throws FormatException, and extra elements are ignored.
		/// </summary>
		public static Point3d setPoint(string[] pointArray)
		{
			Point3d point=new Point3d(double.Parse(pointArray[0]),double.Parse(pointArray[1]),double.Parse(pointArray[2]));
			return point;
		}
		/// <summary>
		/// Scans every id that Test.GetIds reports against idsBefore and records only two runtime
		/// type names: McHoleFill handles go to column objectFillStr and McDiametralDimension
		/// handles go to column objectDiamStr. Each match is recolored with Test.trueColor and its
		/// handle appended as hex with a trailing ';'. For example, handle 255 appends "0xFF;", and
		/// several matches accumulate as "0xFF;0x100;". Only an empty result marks failure; ids of
		/// other types are skipped without failing.
		/// </summary>
		public void handleCheckFill(string objectFillStr, string objectDiamStr,Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count > 0)
			{
				for (int i = 0; i < idsCreated.Count; i++)
				{
					if (idsCreated[i].GetObject().GetType().Name == "McHoleFill")
					{
						var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
						entity.Color = Test.trueColor;
						entity.Update();
						long handle = 0; McObjectId id = McObjectId.Null;
						entity.ID.ToHandle(out handle, out id);
						McTable table = param.Table.GetObject() as McTable;
						table[param.Row, param.Column[objectFillStr]].Value = table[param.Row, param.Column[objectFillStr]].Value + "0x" + handle.ToString("X") + ";";
						McContext.ShowNotification("\nСОЗДАЛ 1\n");
					}
					if (idsCreated[i].GetObject().GetType().Name == "McDiametralDimension")
					{
						var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
						entity.Color = Test.trueColor;
						entity.Update();
						long handle = 0; McObjectId id = McObjectId.Null;
						entity.ID.ToHandle(out handle, out id);
						McTable table = param.Table.GetObject() as McTable;
						table[param.Row, param.Column[objectDiamStr]].Value = table[param.Row, param.Column[objectDiamStr]].Value + "0x" + handle.ToString("X") + ";";
					}
				}
			}
			else
			{
				// This branch runs only when the count is zero, so the message always reports zero
				// objects.
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ 0\n");
			}
		}
		/// <summary>
		/// Same flow as handleCheckFill, but only entities whose runtime type name is
		/// McDatumIdentifier are recorded, in column objectStr.
		/// </summary>
		public void handleCheckDatum(string objectStr,Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count > 0)
			{
				for (int i = 0; i < idsCreated.Count; i++)
				{
					if (idsCreated[i].GetObject().GetType().Name == "McDatumIdentifier")
					{
						var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
						entity.Color = Test.trueColor;
						entity.Update();
						long handle = 0; McObjectId id = McObjectId.Null;
						entity.ID.ToHandle(out handle, out id);
						McTable table = param.Table.GetObject() as McTable;
						table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
						McContext.ShowNotification("\nСОЗДАЛ 1\n");
					}
				}
			}
			else
			{
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ 0\n");
			}
		}
		/// <summary>
		/// Same flow, with McConeAngle as the only recorded type name.
		/// </summary>
		public void handleCheckCone(string objectStr, Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count > 0)
			{
				for (int i = 0; i < idsCreated.Count; i++)
				{
					if (idsCreated[i].GetObject().GetType().Name == "McConeAngle")
					{
						var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
						entity.Color = Test.trueColor;
						entity.Update();
						long handle = 0; McObjectId id = McObjectId.Null;
						entity.ID.ToHandle(out handle, out id);
						McTable table = param.Table.GetObject() as McTable;
						table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
						McContext.ShowNotification("\nСОЗДАЛ 1\n");
					}
				}
			}
			else
			{
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ 0\n");
			}

		}

		/// <summary>
		/// Same flow, with McCoordSystem as the only recorded type name.
		/// </summary>
		public void handleCheckCoordSystem(string objectStr, Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count > 0)
			{
				for (int i = 0; i < idsCreated.Count; i++)
				{
					if (idsCreated[i].GetObject().GetType().Name == "McCoordSystem")
					{
						var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
						entity.Color = Test.trueColor;
						entity.Update();
						long handle = 0; McObjectId id = McObjectId.Null;
						entity.ID.ToHandle(out handle, out id);
						McTable table = param.Table.GetObject() as McTable;
						table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
						McContext.ShowNotification("\nСОЗДАЛ 1\n");
					}
				}
			}
			else
			{
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ 0\n");
			}
		}
		/// <summary>
		/// Records every reported id with no type filter and no count check, so it never marks the
		/// test as failed; an empty result leaves the cell unchanged.
		/// </summary>
		public void handleCheckFull(string objectStr, Param param, List<McObjectId> idsBefore) 
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);

			for (int i = 0; i < idsCreated.Count; i++)
			{
				var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				long handle = 0; McObjectId id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				McTable table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
				McContext.ShowNotification("\nСОЗДАЛ 1\n");
			}

		}
		/// <summary>
		/// Requires exactly count new ids. On a match, all of them are recolored and appended to
		/// column objectStr in the order GetIds returns. Otherwise nothing is written and the
		/// actual count becomes the failure message; for example, count 1 with two new ids fails
		/// with a count of 2.
		/// </summary>
		public void handleCheck(string objectStr, Param param, List<McObjectId> idsBefore, int count)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count == count)
			{
				for (int i = 0; i < count; i++)
				{
					var entity = idsCreated[i].GetObjectOfType<McDbEntity>();
					entity.Color = Test.trueColor;
					entity.Update();
					long handle = 0; McObjectId id = McObjectId.Null;
					entity.ID.ToHandle(out handle, out id);
					McTable table = param.Table.GetObject() as McTable;
					table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
					McContext.ShowNotification("\nСОЗДАЛ 1\n");
				}
				// Shown once, after the per-entity notifications, to report the total.
				McContext.ShowNotification("\nСОЗДАЛ " + count.ToString() + "\n");
			}
			else
			{
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification(testString);
			}
		}
		/// <summary>
		/// Unlike the other checks, this one overwrites the cell with a single handle and no
		/// trailing ';', e.g. "0x2A", and it succeeds only when exactly one id is reported.
		/// </summary>
		public void handleCheck1(string objectStr, Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count == 1)
			{
				var entity = idsCreated[0].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				long handle = 0; McObjectId id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				McTable table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr]].Value = "0x" + handle.ToString("X");
				McContext.ShowNotification("\nСОЗДАЛ 1\n");

			}
			else
			{
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
			}
		}
		/// <summary>
		/// Expects exactly two ids and maps them in reverse order: the id at index 1 goes to
		/// objectStr and the one at index 0 goes to objectStr2, both appended with ';'.
		/// </summary>
		public void handleCheck2(string objectStr,string objectStr2, Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count == 2)
			{
				var entity = idsCreated[1].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				long handle = 0; McObjectId id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				McTable table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
				McContext.ShowNotification("\nСОЗДАЛ 1\n");

				entity = idsCreated[0].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				handle = 0; id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr2]].Value = table[param.Row, param.Column[objectStr2]].Value + "0x" + handle.ToString("X") + ";";
				McContext.ShowNotification("\nСОЗДАЛ 1\n");
			}
			else
			{
				// testString records the actual count, whatever it is, while the notification text
				// is the same for every mismatch.
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
			}
		}
		/// <summary>
		/// Expects exactly three ids, again mapped in reverse: index 2 goes to objectStr, index 1
		/// to objectStr2 and index 0 to objectStr3.
		/// </summary>
		public void handleCheck3(string objectStr, string objectStr2, string objectStr3, Param param, List<McObjectId> idsBefore)
		{
			List<McObjectId> idsCreated = Test.GetIds(idsBefore);
			if (idsCreated.Count == 3)
			{
				var entity = idsCreated[2].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				long handle = 0; McObjectId id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				McTable table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
				McContext.ShowNotification("\nСОЗДАЛ 1\n");

				entity = idsCreated[1].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				 handle = 0; id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr2]].Value = table[param.Row, param.Column[objectStr2]].Value + "0x" + handle.ToString("X") + ";";
				McContext.ShowNotification("\nСОЗДАЛ 1\n");

				entity = idsCreated[0].GetObjectOfType<McDbEntity>();
				entity.Color = Test.trueColor;
				entity.Update();
				handle = 0; id = McObjectId.Null;
				entity.ID.ToHandle(out handle, out id);
				table = param.Table.GetObject() as McTable;
				table[param.Row, param.Column[objectStr3]].Value = table[param.Row, param.Column[objectStr3]].Value + "0x" + handle.ToString("X") + ";";
				McContext.ShowNotification("\nСОЗДАЛ 1\n");
			}
			else
			{
				testString = "Создано объектов: " + idsCreated.Count.ToString();
				testRun = false;
				McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
			}
		}

		/// <summary>
		/// Empties column objectStr in every row's table; an empty objectStr skips the loop, so no
		/// column lookup is attempted.
		/// </summary>
		public void clearHandles(string objectStr)
		{
			if (objectStr.Length != 0)
			{
				foreach (Param item in List)
				{
					McTable table = item.Table.GetObject() as McTable;
					table[item.Row, item.Column[objectStr]].Value = "";
				}
			}
		}
		/// <summary>
		/// Returns defaultValue for empty text or for a parsed value of zero or less: ("", 5) gives
		/// 5, ("-3", 5) gives 5 and ("7", 5) gives 7. Non-numeric text throws FormatException, and
		/// a null oldValue reaches int.Parse, which throws ArgumentNullException.
		/// </summary>
		public static int setValue(int defaultValue, string oldValue)
		{
			int number;
			if (oldValue == "")
			{
				number = defaultValue;
			}
			else
			{
				number = int.Parse(oldValue);
				if (number <= 0)
					number = defaultValue;
			}
			return number;
		}
		/// <summary>
		/// Reports one outcome for the whole run: testError with the last failure message if any
		/// row failed, otherwise testSuccess.
		/// </summary>
		public void testCheck() 
		{
			if (testRun == false)
			{
				Test.testError(testString);
				McContext.ShowNotification(testString);
			}
			else
				Test.testSuccess("Success");
		}
		public static void addObject(McDbEntity entity)
		{
			entity.AddToCurrentDocument();
			entity.Update();
		}
		/// <summary>
		/// Called from the per-row catch blocks: it marks the run failed and replaces testString
		/// with the exception text, so only the latest exception reaches testCheck.
		/// </summary>
		public void falseTestRun(Exception e)
		{
			this.testRun = false;
			this.testString = "Exception " + e.ToString();
			McContext.ShowNotification(this.testString);
		}
	}
}

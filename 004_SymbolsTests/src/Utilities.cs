/*
 * Test commands for spanchor, driven row by row from a parameter table through Common.
 * T_UTILITS_CREATE_ANCHOR passes the object directly in the command argument string.
 * T_UTILITS_CREATE_ANCHOR_EX instead scripts dialog edits, point picks and Enter through
 * Test.ExecuteCommand. Both expect exactly one new entity per row and report one result at the
 * end.
 */
using System;
using System.Collections.Generic;

using TestTool;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;

using Pelvira.Symbols;
using Pelvira.Symbols.Tables;

namespace SymbolsTests
{
	public class Utilities
	{

		const string T_UTILITS_CREATE_ANCHOR="T_UTILITS_CREATE_ANCHOR";
		const string T_UTILITS_CREATE_ANCHOR_EX="T_UTILITS_CREATE_ANCHOR_EX";

		/// <summary>
		/// Prefixes and key tokens that are combined into the scripted input entries collected in
		/// DataList.
		/// </summary>
		const string cStr="c ", wStr="w ", sStr="s ";
		const string ENT = "{ENTER}", LEFT = "{Left}", ESC = "{ESC}";

		Common testSet;

		/// <summary>
		/// Only shows a notification; it runs no test.
		/// </summary>
		[CommandMethod("T_UTILITS_CREATE", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		public void test000()
		{
			McContext.ShowNotification("001 T_UTILITS_CREATE_ANCHOR - Нет. ");
		}

		[CommandMethod(T_UTILITS_CREATE_ANCHOR, CommandFlags.Redraw | CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		public void TEST_UTILITS_CREATE_ANCHOR()
		{
			string[] parameters = new string[]{ "Стек", "Построение", 
			"Маркер1", "Маркер2", "Стрелка1", "Стрелка2", "А1", "А2", "Б1", "Б2", "Объекты", "Образец"};
			// Clears the "Объекты" column of every row before any row runs.
			testSet = new Common("Объекты",parameters, T_UTILITS_CREATE_ANCHOR);

			foreach (Param param in testSet.List)
			{
				testSet.showRow();
				try
				{

					// Rows missing "Стек" or "Построение" are skipped with a notification and do
					// not fail the test.
					if (param.Value["Стек"].Length != 0 && param.Value["Построение"].Length!=0)
					{
						// The snapshot is taken before zooming and running the command, so
						// handleCheck can find the entities that appeared afterwards.
						var idsBefore = Test.GetIds();
						// Only the part before the first ';' of "Стек" is used for zooming.
						var stack = param.Value["Стек"].Split(';');
						Test.zoom(stack[0]);								// приближение
						
						string executeCommand = "";
						// For "Построение" = X, the argument string becomes "
						// WM=DLG,WM_COMMAND,IDOK OBJ=X".
						executeCommand+=" WM=DLG,WM_COMMAND,IDOK";
						executeCommand +=" OBJ="+ param.Value["Построение"];
						McContext.ShowNotification("spanchor "+ executeCommand);

						McContext.TestExecuteCommand("spanchor", executeCommand);
						testSet.handleCheck("Объекты", param, idsBefore, 1);
					}
					else
					{
						McContext.ShowNotification("Не указано построение");
					}
				
				}
				catch (Exception e)
				{
					// An exception fails the run, but the loop continues with the next row.
					testSet.falseTestRun(e);
				}
			}

			testSet.testCheck();
		}

		[CommandMethod(T_UTILITS_CREATE_ANCHOR_EX, CommandFlags.Redraw | CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		public void TEST_UTILITS_CREATE_ANCHOR_EX()
		{
			string[] parameters = new string[]{ "Стек", "Построение", 
			"Маркер1", "Маркер2", "Стрелка1", "Стрелка2", "А1", "А2", "Б1", "Б2", "Объекты", "Образец"};
			testSet = new Common("Объекты", parameters, T_UTILITS_CREATE_ANCHOR_EX);

			foreach (Param param in testSet.List)
			{
				testSet.showRow();
				try
				{
					if (param.Value["Стек"].Length != 0 && param.Value["Построение"].Length != 0)
					{
						List<string> dataList = testSet.DataList;
						var idsBefore = Test.GetIds();
						// DataList is shared across rows, so it is cleared here to keep the
						// previous row's script out.
						dataList.Clear();
						var stack = param.Value["Стек"].Split(';');
						Test.zoom(stack[0]);								// приближение

						//----- Диалог
						if (param.Value["А1"].Length != 0)
						{
							string data = param.Value["А1"].ToString();
							// The Edit indices are А1 0, А2 2, Б1 1 and Б2 3; an empty value adds
							// no entry.
							dataList.Add(wStr + "Конечные маркеры линий/#32770/0/go>/Edit/0/st" + data);
						}
						if (param.Value["А2"].Length != 0)
						{
							string data = param.Value["А2"].ToString();
							dataList.Add(wStr + "Конечные маркеры линий/#32770/0/go>/Edit/2/st" + data);
						}
						if (param.Value["Б1"].Length != 0)
						{
							string data = param.Value["Б1"].ToString();
							dataList.Add(wStr + "Конечные маркеры линий/#32770/0/go>/Edit/1/st" + data);
						}
						if (param.Value["Б2"].Length != 0)
						{
							string data = param.Value["Б2"].ToString();
							dataList.Add(wStr + "Конечные маркеры линий/#32770/0/go>/Edit/3/st" + data);
						}
						dataList.Add(wStr + "Конечные маркеры линий/#32770/0/go>ОК/Button/0/bc0");
						//-----

						var stackPW = Test.getWorldPositionFromPoint(param.Value["Построение"]);
						// Two picks at the same world point, the second followed by the Left key
						// token; a point of (10, 20) gives "s 10,20" and "s 10,20{Left}".
						dataList.Add(sStr + stackPW.X.ToString() + "," + stackPW.Y.ToString());
						dataList.Add(sStr + stackPW.X.ToString() + "," + stackPW.Y.ToString() + LEFT);
						//----- Указание построения

						dataList.Add(cStr + ENT);
						// The script ends with Enter, and the command name and list go to
						// Test.ExecuteCommand with an empty argument string.
						Test.ExecuteCommand("spanchor","", dataList);
						testSet.handleCheck("Объекты", param, idsBefore,1);
					}
					else
					{
						McContext.ShowNotification("Не указано построение");
					}
				}
				catch (Exception e)
				{
					testSet.falseTestRun(e);
				}
			}

			testSet.testCheck();
		}

	}
}

/*
 * Registers test commands that run drawing commands taken from rows of a test table and check the
 * objects each run creates. Each handler builds a Common test set over the named columns and walks
 * its rows. For each row it rewrites the "Построения" tokens, turning each PT token into explicit
 * pt=x,y,z coordinates. It records the existing object ids, runs the row's "Команда" with the
 * rebuilt arguments, and passes the recorded ids to handleCheckFull. The areas handler also edits
 * created text afterwards, and the GNB handler appends the parent-objects cell to the result cell.
 * All handlers share the testSet field and report through testCheck once every row is processed.
 */
using System;
using System.Collections.Generic;
using TestTool;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Symbols;
using MCG = Pelvira.Geometry;
using MCT = Pelvira.Symbols.Tables;
using Pelvira.DatabaseServices;
using MCS = Pelvira.DatabaseServices.StandardObjects;
using Pelvira.AplicationServices;

namespace SPDSTests
{
    class PPR
    {
        private const string T_PPR = "T_PPR";
        private const string T_PPR_CREATE_AREAS = "T_PPR_CREATE_AREAS";
        private const string T_PPR_CREATE_ROADS = "T_PPR_CREATE_ROADS";
        private const string T_PPR_CREATE_ZONES = "T_PPR_CREATE_ZONES";
        private const string T_PPR_CREATE_CROSSROAD = "T_PPR_CREATE_CROSSROAD";
        private const string T_PPR_CREATE_GNBGRID = "T_PPR_CREATE_GNBGRID";
        private const string T_PPR_CREATE_GNBPROFILE = "T_PPR_CREATE_GNBPROFILE";
        private const string T_PPR_CREATE_GNBTRACE = "T_PPR_CREATE_GNBTRACE";
        private const string T_PPR_CREATE_GNBBUL = "T_PPR_CREATE_GNBBUL";
        private const string T_PPR_CREATE_NORTHDIR = "T_PPR_CREATE_NORTHDIR";
        private const string T_PPR_CREATE_ROADMAKELAYOUT = "T_PPR_CREATE_ROADMAKELAYOUT";
        private const string T_PPR_CREATE_ROADSECTION = "T_PPR_CREATE_ROADSECTION";
        private const string T_PPR_CREATE_WINDROSE = "T_PPR_CREATE_WINDROSE";
        private const string T_PPR_CREATE_SLOPES = "T_PPR_CREATE_SLOPES";

        private const string cStr = "c ";
        private const string wStr = "w ";
        private const string sStr = "s ";
        private const string ENT = "{ENTER}";
        private const string LEFT = "{Left}";
        private const string ESC = "{ESC}";

        /// <summary>
        /// Shared by every handler: each test command replaces it at its start, and showRow,
        /// falseTestRun and testCheck are then called on this instance, so one command's run must
        /// finish before another begins.
        /// </summary>
        Common testSet;

        /// <summary>
        /// Index command that runs nothing and only lists each sub-command with its number and
        /// description as notifications.
        /// </summary>
        [CommandMethod(T_PPR, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        public void test()
        {
            Pelvira.AplicationServices.McContext.ShowNotification("001 T_PPR_CREATE_AREAS - Создание объектов ППР");
            Pelvira.AplicationServices.McContext.ShowNotification("002 T_PPR_CREATE_ROADS - Создание дорог");
            Pelvira.AplicationServices.McContext.ShowNotification("003 T_PPR_CREATE_ZONES - Создание зон");
            Pelvira.AplicationServices.McContext.ShowNotification("004 T_PPR_CREATE_CROSSROAD - Создание перекрестка");
            Pelvira.AplicationServices.McContext.ShowNotification("005 T_PPR_CREATE_GNBGRID - Создание объектов ГНБ");
            Pelvira.AplicationServices.McContext.ShowNotification("006 T_PPR_CREATE_GNBPROFILE - Создание объектов ГНБ");
            Pelvira.AplicationServices.McContext.ShowNotification("007 T_PPR_CREATE_GNBTRACE - Создание объектов ГНБ");
            Pelvira.AplicationServices.McContext.ShowNotification("008 T_PPR_CREATE_GNBBUL - Создание объектов ГНБ");
            Pelvira.AplicationServices.McContext.ShowNotification("009 T_PPR_CREATE_NORTHDIR - Направление на север");
            Pelvira.AplicationServices.McContext.ShowNotification("010 T_PPR_CREATE_ROADMAKELAYOUT - Создание раскладки плит");
            Pelvira.AplicationServices.McContext.ShowNotification("011 T_PPR_CREATE_ROADSECTION - Создание сечения дороги");
            Pelvira.AplicationServices.McContext.ShowNotification("012 T_PPR_CREATE_WINDROSE - Создание розы ветров");
            Pelvira.AplicationServices.McContext.ShowNotification("013 T_PPR_CREATE_SLOPES - Создание откосов");
        }

        [CommandMethod(T_PPR_CREATE_AREAS, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        public void test_T_PPR_CREATE_AREAS()
        {
            // Columns read from the stack table for every row; "Команда" holds the command to run,
            // "Построения" its space-separated arguments, and "Объекты" is the column checked and
            // then read back.
            string[] arrayColumnForReadindingStack = { "Стек", "Команда", "Построения", "Объекты", "Образец" };

            // The first argument names the column that handleCheckFull later checks, and the last
            // one is the test name.
            testSet = new Common("Объекты", arrayColumnForReadindingStack, T_PPR_CREATE_AREAS);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // A row missing either the construction string or the command is only reported
                    // by notification; it is neither run nor passed to falseTestRun.
                    if (row.Value["Построения"].Length != 0 && row.Value["Команда"].Length != 0)
                    {
                        // Taken before any command runs, so handleCheckFull receives the set of
                        // objects that already existed.
                        List<McObjectId> objectBeforeOperation = TestTool.Test.GetIds();

                        string testCommand = row.Value["Команда"];
                        string commandString = "";
                        // Splitting on single spaces means two adjacent spaces give an empty
                        // token, and the character checks below then throw for it; the catch sends
                        // that row to falseTestRun.
                        string[] splitComandString = row.Value["Построения"].Split(' ');

                        for (int i = 0; i < splitComandString.Length; i++)
                        {
                            // Tokens starting with "PT" name a point to resolve; a token of one
                            // character also throws here and fails the row the same way.
                            if (splitComandString[i][0] == 'P' && splitComandString[i][1] == 'T')
                            {
                                // Drops the two-letter marker and the one separator character
                                // after it, leaving only the text handed to getPositionFromPoint.
                                string textToPoint = splitComandString[i].Remove(0, 3);
                                MCG.Point3d getCrd = TestTool.Test.getPositionFromPoint(textToPoint);
                                // ToString follows the current culture, so a decimal comma is
                                // turned into a dot, for example 12,5 becomes 12.5; without this
                                // the coordinate would hold extra commas beside the ones that
                                // separate X, Y and Z.
                                string convertedToPoint = "pt=" + getCrd.X.ToString().Replace(',', '.') + "," + getCrd.Y.ToString().Replace(',', '.') + "," + getCrd.Z.ToString().Replace(',', '.');

                                // Every token is prefixed with a space, so the string starts with
                                // one: tokens "len=5" and a point at (1.5, 2, 0) give " len=5
                                // pt=1.5,2,0".
                                commandString = commandString + " " + convertedToPoint;
                            }
                            else
                            {
                                commandString = commandString + " " + splitComandString[i];
                            }
                        }
                        McContext.ShowNotification(testCommand + " -- " + commandString);
                        // The command is first run with the single argument "opt=Т" and then run
                        // again with the rebuilt arguments; both runs come after the id snapshot,
                        // so the check compares against the state before either.
                        McContext.TestExecuteCommand(testCommand, "opt=Т");
                        McContext.TestExecuteCommand(testCommand, commandString);
                        // The check runs before the text edit below, so it sees the text exactly
                        // as the command created it.
                        testSet.handleCheckFull("Объекты", row, objectBeforeOperation); // Проверка
                        // Reads the "Объекты" cell of this row back from the table as it stands
                        // after handleCheckFull.
                        var getTable = row.Table.GetObject() as MCT.McTable;
                        var getObject = getTable[row.Row, row.Column["Объекты"]].Value;
                        string[] handleString = getObject.Split(';');
                        // Stops one short of the end, so the piece after the final ';' is skipped:
                        // "1A;2B;" splits into three pieces and only the first two handles are
                        // visited.
                        for (int i = 0; i < handleString.Length - 1; i++)
                        {
                            McObjectId getArea = McObjectId.FromHandle(TestTool.Test.strHandleToLong(handleString[i]));
                            // Compares the runtime class name, so only objects whose class is
                            // exactly DbText are edited.
                            if (getArea.GetObject().GetType().Name == "DbText")
                            {
                                McDbEntity lastText = getArea.GetObject().Cast<McDbEntity>();

                                string oldTextString = lastText.ObjectProperties.GetProperty("Text").GetValue().ToString();
                                // Position just after the last space; with no space LastIndexOf
                                // gives -1, this becomes 0, and the whole text is replaced.
                                int textCountInOldString = oldTextString.LastIndexOf(' ') + 1;
                                // Keeps everything up to and including the last space and puts "1"
                                // after it: "Area 12" has its last space at 4, so 5 characters are
                                // kept and the result is "Area 1".
                                string newTextString = oldTextString.Remove(textCountInOldString, oldTextString.Length - textCountInOldString) + "1";

                                lastText.ObjectProperties.GetProperty("Text").SetValue(newTextString);
                                // Writes the changed Text property back to the object.
                                lastText.Update();
                            }
                        }
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение или команда");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the row, from parsing, resolving a point, running the
                    // command or checking, is reported and the loop moves on to the next row.
                    testSet.falseTestRun(ex);
                }
            }
            // Called once after all rows, including rows that failed or were skipped.
            testSet.testCheck(); // Сообщение о результатах теста
        }

        /// <summary>
        /// One handler serves nine commands; what actually runs comes from each row's "Команда"
        /// cell, not from the command name used to start the test.
        /// </summary>
        [CommandMethod(T_PPR_CREATE_ROADS, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_CROSSROAD, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_NORTHDIR, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_ZONES, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_GNBGRID, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_SLOPES, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_WINDROSE, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_ROADSECTION, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_ROADMAKELAYOUT, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        public void test_T_PPR_CREATE_ROADS()
        {
            string[] arrayColumnForReadindingStack = { "Стек", "Команда", "Построения", "Объекты", "Образец" };

            // T_PPR_CREATE_ROADS is passed as the test name whichever of the nine commands started
            // the handler.
            testSet = new Common("Объекты", arrayColumnForReadindingStack, T_PPR_CREATE_ROADS);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (row.Value["Построения"].Length != 0 && row.Value["Команда"].Length != 0)
                    {
                        List<McObjectId> objectBeforeOperation = TestTool.Test.GetIds();

                        string testCommand = row.Value["Команда"];
                        string commandString = "";
                        string[] splitComandString = row.Value["Построения"].Split(' ');

                        for (int i = 0; i < splitComandString.Length; i++)
                        {
                            // Same PT handling as in test_T_PPR_CREATE_AREAS: the marker and one
                            // character are removed and the point becomes pt=x,y,z with dot
                            // decimals.
                            if (splitComandString[i][0] == 'P' && splitComandString[i][1] == 'T')
                            {
                                string textToPoint = splitComandString[i].Remove(0, 3);
                                MCG.Point3d getCrd = TestTool.Test.getPositionFromPoint(textToPoint);
                                string convertedToPoint = "pt=" + getCrd.X.ToString().Replace(',', '.') + "," + getCrd.Y.ToString().Replace(',', '.') + "," + getCrd.Z.ToString().Replace(',', '.');

                                commandString = commandString + " " + convertedToPoint;
                            }
                            else
                            {
                                commandString = commandString + " " + splitComandString[i];
                            }
                        }
                        McContext.ShowNotification(testCommand + " -- " + commandString);
                        // Unlike the areas handler, the command runs once, with the rebuilt
                        // arguments only.
                        McContext.TestExecuteCommand(testCommand, commandString);
                        testSet.handleCheckFull("Объекты", row, objectBeforeOperation); // Проверка
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение или команда");
                    }
                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck(); // Сообщение о результатах теста
        }

        [CommandMethod(T_PPR_CREATE_GNBPROFILE, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_GNBTRACE, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        [CommandMethod(T_PPR_CREATE_GNBBUL, CommandFlags.Modal | CommandFlags.Sesvod | CommandFlags.TestCommand)]
        public void test_T_PPR_CREATE_GNB()
        {
            // Adds the "Родительские объекты" column, whose value is later appended to the result
            // cell.
            string[] arrayColumnForReadindingStack = { "Стек", "Команда", "Построения", "Родительские объекты", "Объекты", "Образец" };

            // T_PPR_CREATE_GNBPROFILE is passed as the test name for all three commands bound to
            // this handler.
            testSet = new Common("Объекты", arrayColumnForReadindingStack, T_PPR_CREATE_GNBPROFILE);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (row.Value["Построения"].Length != 0 && row.Value["Команда"].Length != 0)
                    {
                        List<McObjectId> objectBeforeOperation = TestTool.Test.GetIds();

                        string testCommand = row.Value["Команда"];
                        string commandString = "";
                        string[] splitComandString = row.Value["Построения"].Split(' ');

                        for (int i = 0; i < splitComandString.Length; i++)
                        {
                            if (splitComandString[i][0] == 'P' && splitComandString[i][1] == 'T')
                            {
                                string textToPoint = splitComandString[i].Remove(0, 3);
                                MCG.Point3d getCrd = TestTool.Test.getPositionFromPoint(textToPoint);
                                string convertedToPoint = "pt=" + getCrd.X.ToString().Replace(',', '.') + "," + getCrd.Y.ToString().Replace(',', '.') + "," + getCrd.Z.ToString().Replace(',', '.');

                                commandString = commandString + " " + convertedToPoint;
                            }
                            else
                            {
                                commandString = commandString + " " + splitComandString[i];
                            }
                        }
                        McContext.ShowNotification(testCommand + " -- " + commandString);
                        McContext.TestExecuteCommand(testCommand, commandString);
                        testSet.handleCheckFull("Объекты", row, objectBeforeOperation); // Проверка
                        // The table is read only after handleCheckFull, so the append below acts
                        // on the cell as the check left it.
                        var getTable = row.Table.GetObject() as MCT.McTable;
                        var colChild = getTable[row.Row, row.Column["Родительские объекты"]].Value;
                        // Plain string concatenation with no separator added, so the parent cell's
                        // value is placed directly after the existing "Объекты" text.
                        getTable[row.Row, row.Column["Объекты"]].Value = getTable[row.Row, row.Column["Объекты"]].Value + colChild; // Добавление в результат родительских данных
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение или команда");
                    }
                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            // Reports the combined result for every row of this test set.
            testSet.testCheck(); // Сообщение о результатах теста
        }
    }
}

/*
 * Registers seven test commands that drive the sparea commands (sparea and sparea1 to sparea5) and
 * the spquarters command from table rows. Each test builds a Common over its column list and walks
 * testSet.List. For every row it turns the values into tagged input strings in testSet.DataList
 * (point picks, typed options and dialog entries), runs the command through Test.ExecuteCommand,
 * and calls testCheck once after the last row. The T_AREAS_CREATE_AREA test also builds a
 * command-line argument string whose option keyword comes from switchType. All per-run state goes
 * through the testSet field, which each test replaces when it starts.
 */
using System;
using System.Collections.Generic;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using TestTool;
using System.Runtime;
using Pelvira;

namespace SPDSTests
{
    // Площадь
    public class Area
    {
        /// <summary>
        /// Each name serves twice: as the command that CommandMethod registers and as the third
        /// argument to the Common built by that same test, so the two always match.
        /// </summary>
        private const string T_AREAS_CREATE_quarters = "T_AREAS_CREATE_quarters";
        private const string T_AREAS_CREATE_AREA = "T_AREAS_CREATE_AREA";
        private const string T_AREAS_CREATE_AREA1 = "T_AREAS_CREATE_AREA1";
        private const string T_AREAS_CREATE_AREA2 = "T_AREAS_CREATE_AREA2";
        private const string T_AREAS_CREATE_AREA3 = "T_AREAS_CREATE_AREA3";
        private const string T_AREAS_CREATE_AREA4 = "T_AREAS_CREATE_AREA4";
        private const string T_AREAS_CREATE_AREA5 = "T_AREAS_CREATE_AREA5";

        /// <summary>
        /// Tags that start DataList entries. "c " entries carry a typed option ending in ENT, "s "
        /// entries carry a point as "X,Y", and entries that address dialog controls start with a
        /// literal "w ".
        /// </summary>
        private const string cStr = "c ";
        private const string wStr = "w ";
        private const string sStr = "s ";

        /// <summary>
        /// Brace-wrapped key names appended to entries: ENT follows every typed option, and LEFT
        /// follows the second copy of every point.
        /// </summary>
        private const string ENT = "{ENTER}";
        private const string LEFT = "{Left}";
        private const string ESC = "{ESC}";

        /// <summary>
        /// Holds the Common of whichever test ran last. Each test assigns it before its loop, and
        /// the helpers showRow, DataList, handleCheck, falseTestRun and testCheck are all reached
        /// through it, so two tests never share one instance.
        /// </summary>
        private Common testSet;

        /// <summary>
        /// Maps the "Тип построения" code to the option keyword put after "opt=". Only
        /// T_AREAS_CREATE_AREA calls it. The codes "1", "2", "5" and "3" are recognised, and any
        /// other value, including "4" or an empty cell, falls through to the default.
        /// </summary>
        private static string switchType(string type, Common testSet)
        {
            // LocalStatus picks the keyword set. When it is true, the mixed-case Russian words are
            // used. When it is false, the single Latin letters are used, so a row with type "2"
            // starts the argument string with "opt=R".
            if (testSet.LocalStatus)
            {
                if (type == "1") return "поЛная";
                if (type == "2") return "пРямоугольник";
                if (type == "5") return "Полилиния";
                if (type == "3") return "Контур";
            }
            else
            {
                if (type == "1") return "F";
                if (type == "2") return "R";
                if (type == "5") return "P";
                if (type == "3") return "C";
            }
            // The fallback is the Russian keyword in both modes, so an unknown code yields
            // "opt=поЛная" even when LocalStatus is false.
            return "поЛная";
        }

        /// <summary>
        /// The only test that passes a non-empty argument string to Test.ExecuteCommand. Geometry
        /// and text position go on that string, and the DataList carries only dialog entries.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_AREA, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_AREA()
        {
            // The row dictionary is read below by these exact header strings, so renaming an entry
            // here means renaming the matching row.Value lookup too.
            var columns = new string[]
			{
                "Стек",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Текст1",
                "Текст2",
                "Текст3",
                "Высота текста",
                "Граница",
                "Объекты",
				"Образец"
            };

            // Replacing the field discards any Common left by an earlier test, and from here on
            // the loop and testCheck work on this run's rows only.
            testSet = new Common("Объекты", columns, T_AREAS_CREATE_AREA);

            // Each pass handles one table row on its own. A failing row is reported in the catch
            // below and the loop goes on with the next row.
            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the geometry and the text position are required. A row missing either
                    // one only shows a notification and adds nothing to DataList.
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        // DataList is the list held by testSet, not a copy made here. Clearing it
                        // at the start of every row keeps the previous row's entries out of this
                        // command run.
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        // Built up as space-separated key=value pairs: first the construction
                        // option, then one pair per geometry token, then the text position.
                        string executeCommand = "";

                        string type = row.Value["Тип построения"];
                        executeCommand += "opt=" + switchType(type, testSet);

                        // Tokens are separated by ";" and sent in table order. For example,
                        // "0x..;A;0x.." gives a pt pair, an opt pair and another pt pair, in that
                        // order.
                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            // Only a token that starts with "0x" is treated as a point. A token
                            // shorter than two characters, such as "0" or the empty piece between
                            // ";;", fails the length test before indexing and becomes an opt pair.
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                var pt = Test.getPositionFromPoint(polygons[i]);
                                // Commas are replaced with dots so each coordinate reads as one
                                // number inside the comma-separated triple. On a culture that
                                // writes 1.5 as "1,5", a point (1.5, 2, 0) becomes " pt=1.5,2,0"
                                // instead of an ambiguous "1,5,2,0".
                                executeCommand += " pt=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            }
                            else
                            {
                                // Any non-point token is passed through as typed, with no check
                                // against the keywords switchType produces.
                                executeCommand += " opt="+ polygons[i];
                            }
                        }
                        // The text position always comes last on the string, after every geometry
                        // token, and is formatted with the same comma-to-dot swap.
                        var pos = Test.getPositionFromPoint(row.Value["Положение текста"]);
                        executeCommand += " pt=" + pos.X.ToString().Replace(',', '.') + "," + pos.Y.ToString().Replace(',', '.') + "," + pos.Z.ToString().Replace(',', '.');

                        // The dialog entries that follow are added only for non-empty cells, so an
                        // empty cell leaves that control as the dialog shows it.
                        string height = row.Value["Высота текста"];
                        if (height.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/Edit/0/st" + height);
                        }
                        // The three text cells go to RichEdit20W controls with indexes 1, 0 and 2
                        // in turn, so Текст1 does not go to the control with the lowest index.
                        string text1 = row.Value["Текст1"];
                        if (text1.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/1/st" + text1);
                        }
                        string text2 = row.Value["Текст2"];
                        if (text2.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/0/st" + text2);
                        }
                        string text3 = row.Value["Текст3"];
                        if (text3.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/2/st" + text3);
                        }
                        // Only the exact value "1" adds the boundary checkbox entry. "0", an empty
                        // cell or any other text adds nothing.
                        if (row.Value["Граница"] == "1")
                        {
                            DataList.Add("w Площадь/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        // Added last so that every field entry comes before the OK entry in the
                        // list.
                        DataList.Add("w Площадь/#32770/0/go>ОК/Button/0/bc0");

                        McContext.ShowNotification(executeCommand);//выводим команду в строку состояния

                        // Shows the finished list before the run, so the entries can be compared
                        // with the row that produced them.
                        testSet.showDatalist(DataList);

                        // Both the argument string and the dialog entries go in one call. The
                        // pre-command object list in ids is not used after this in this test.
                        Test.ExecuteCommand("sparea", executeCommand, DataList);
                    }
                    else
                    {
                        // Skipped rows are not passed to falseTestRun, so they reach testCheck
                        // without a recorded failure.
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    // Catches anything thrown while reading the row, building input or running the
                    // command, and hands it to testSet so the remaining rows still run.
                    testSet.falseTestRun(ex);
                }
            }
            // Called once after all rows, whatever each row's outcome, so the run is checked as a
            // whole.
            testSet.testCheck();
        }

        /// <summary>
        /// Gives all input through DataList and passes an empty argument string. Points are world
        /// positions entered as "s" entries, and options are typed as "c" entries.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_AREA1, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_AREA1()
        {
            var columns = new string[]
			{
                "Стек",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Текст1",
                "Текст2",
                "Текст3",
                "Высота текста",
                "Граница",
                "Объекты",
				"Образец"
            };

            testSet = new Common("Объекты", columns, T_AREAS_CREATE_AREA1);

            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        //Масштабируем
                        string[] scales = row.Value["Стек"].Split(';');
                        // Split always returns at least one element, so scales[0] exists even for
                        // an empty "Стек" cell, in which case zoom receives "". Any pieces after
                        // the first ";" are not used.
                        Test.zoom(scales[0]);

                        string type = row.Value["Тип построения"];

                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            // As in the first test, the length check keeps a token shorter than
                            // two characters, such as the empty piece from ";;", from being
                            // indexed past its end. Such a token is typed as an option.
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                // World coordinates are used here instead of getPositionFromPoint.
                                // X and Y go through plain ToString, so the current culture's
                                // decimal separator ends up between the separator commas.
                                var pt = Test.getWorldPositionFromPoint(polygons[i]);
                                // Each point is sent twice, once plain and once followed by LEFT,
                                // so one geometry token always adds two entries.
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                // A non-point token is typed as an option and confirmed with ENT,
                                // for example "A" becomes "c A{ENTER}".
                                DataList.Add(cStr + polygons[i] + ENT);
                            }
                        }
                        // The text position is sent as two "s" entries in the same way, after all
                        // geometry entries and before any dialog entry.
                        var pos = Test.getWorldPositionFromPoint(row.Value["Положение текста"]);
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString());
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString() + LEFT);

                        string height = row.Value["Высота текста"];
                        if (height.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/Edit/0/st" + height);
                        }
                        string text1 = row.Value["Текст1"];
                        if (text1.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/1/st" + text1);
                        }
                        string text2 = row.Value["Текст2"];
                        if (text2.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/0/st" + text2);
                        }
                        string text3 = row.Value["Текст3"];
                        if (text3.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/2/st" + text3);
                        }
                        if (row.Value["Граница"] == "1")
                        {
                            DataList.Add("w Площадь/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        DataList.Add("w Площадь/#32770/0/go>ОК/Button/0/bc0");

                        // The empty argument string leaves DataList as the only input source, so
                        // the order of entries built above is the order the command receives them.
                        Test.ExecuteCommand("sparea1", "", DataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Same body as T_AREAS_CREATE_AREA1. Only the registered name and the command run,
        /// sparea2, differ.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_AREA2, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_AREA2()
        {
            var columns = new string[]
			{
                "Стек",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Текст1",
                "Текст2",
                "Текст3",
                "Высота текста",
                "Граница",
                "Объекты",
				"Образец"
            };

            testSet = new Common("Объекты", columns, T_AREAS_CREATE_AREA2);

            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        //Масштабируем
                        string[] scales = row.Value["Стек"].Split(';');
                        // The view is zoomed before the points are converted, so they are
                        // converted under that zoom.
                        Test.zoom(scales[0]);

                        string type = row.Value["Тип построения"];

                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            // A token qualifies as a point only if its first two characters are
                            // "0x". Anything else becomes a typed option.
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                var pt = Test.getWorldPositionFromPoint(polygons[i]);
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                DataList.Add(cStr + polygons[i] + ENT);
                            }
                        }
                        var pos = Test.getWorldPositionFromPoint(row.Value["Положение текста"]);
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString());
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString() + LEFT);

                        string height = row.Value["Высота текста"];
                        if (height.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/Edit/0/st" + height);
                        }
                        string text1 = row.Value["Текст1"];
                        if (text1.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/1/st" + text1);
                        }
                        string text2 = row.Value["Текст2"];
                        if (text2.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/0/st" + text2);
                        }
                        string text3 = row.Value["Текст3"];
                        if (text3.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/2/st" + text3);
                        }
                        if (row.Value["Граница"] == "1")
                        {
                            DataList.Add("w Площадь/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        DataList.Add("w Площадь/#32770/0/go>ОК/Button/0/bc0");

                        // The row's only input here is what DataList holds, so a row that fills no
                        // dialog fields still ends with the OK entry.
                        Test.ExecuteCommand("sparea2", "", DataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Same body as T_AREAS_CREATE_AREA1. Only the registered name and the command run,
        /// sparea3, differ.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_AREA3, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_AREA3()
        {
            var columns = new string[]
			{
                "Стек",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Текст1",
                "Текст2",
                "Текст3",
                "Высота текста",
                "Граница",
                "Объекты",
				"Образец"
            };

            testSet = new Common("Объекты", columns, T_AREAS_CREATE_AREA3);

            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        //Масштабируем
                        string[] scales = row.Value["Стек"].Split(';');
                        // The zoom comes from the first ";"-separated piece of "Стек" only.
                        Test.zoom(scales[0]);

                        string type = row.Value["Тип построения"];

                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                var pt = Test.getWorldPositionFromPoint(polygons[i]);
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                DataList.Add(cStr + polygons[i] + ENT);
                            }
                        }
                        // The text position is resolved the same way as the geometry points, after
                        // all polygon tokens have been added.
                        var pos = Test.getWorldPositionFromPoint(row.Value["Положение текста"]);
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString());
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString() + LEFT);

                        string height = row.Value["Высота текста"];
                        if (height.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/Edit/0/st" + height);
                        }
                        string text1 = row.Value["Текст1"];
                        if (text1.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/1/st" + text1);
                        }
                        string text2 = row.Value["Текст2"];
                        if (text2.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/0/st" + text2);
                        }
                        string text3 = row.Value["Текст3"];
                        if (text3.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/2/st" + text3);
                        }
                        if (row.Value["Граница"] == "1")
                        {
                            DataList.Add("w Площадь/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        DataList.Add("w Площадь/#32770/0/go>ОК/Button/0/bc0");

                        // Called once per row that passed the guard. A failure inside surfaces in
                        // the catch for this row.
                        Test.ExecuteCommand("sparea3", "", DataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Same body as T_AREAS_CREATE_AREA1. Only the registered name and the command run,
        /// sparea4, differ.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_AREA4, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_AREA4()
        {
            var columns = new string[]
			{
                "Стек",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Текст1",
                "Текст2",
                "Текст3",
                "Высота текста",
                "Граница",
                "Объекты",
				"Образец"
            };

            testSet = new Common("Объекты", columns, T_AREAS_CREATE_AREA4);

            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        //Масштабируем
                        string[] scales = row.Value["Стек"].Split(';');
                        // The zoom runs before any point conversion for this row, and again for
                        // every row.
                        Test.zoom(scales[0]);

                        string type = row.Value["Тип построения"];

                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                var pt = Test.getWorldPositionFromPoint(polygons[i]);
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                // An option token is sent as typed, with a "c " tag in front and
                                // ENT after it.
                                DataList.Add(cStr + polygons[i] + ENT);
                            }
                        }
                        var pos = Test.getWorldPositionFromPoint(row.Value["Положение текста"]);
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString());
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString() + LEFT);

                        string height = row.Value["Высота текста"];
                        if (height.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/Edit/0/st" + height);
                        }
                        string text1 = row.Value["Текст1"];
                        if (text1.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/1/st" + text1);
                        }
                        string text2 = row.Value["Текст2"];
                        if (text2.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/0/st" + text2);
                        }
                        string text3 = row.Value["Текст3"];
                        if (text3.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/2/st" + text3);
                        }
                        if (row.Value["Граница"] == "1")
                        {
                            DataList.Add("w Площадь/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        DataList.Add("w Площадь/#32770/0/go>ОК/Button/0/bc0");

                        // The list passed here is the same instance cleared at the start of the
                        // row.
                        Test.ExecuteCommand("sparea4", "", DataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Same body as T_AREAS_CREATE_AREA1. Only the registered name and the command run,
        /// sparea5, differ.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_AREA5, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_AREA5()
        {
            var columns = new string[]
			{
                "Стек",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Текст1",
                "Текст2",
                "Текст3",
                "Высота текста",
                "Граница",
                "Объекты",
				"Образец"
            };

            testSet = new Common("Объекты", columns, T_AREAS_CREATE_AREA5);

            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        //Масштабируем
                        string[] scales = row.Value["Стек"].Split(';');
                        // An empty "Стек" cell still reaches zoom as "", because Split returns one
                        // empty element.
                        Test.zoom(scales[0]);

                        string type = row.Value["Тип построения"];

                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                var pt = Test.getWorldPositionFromPoint(polygons[i]);
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                DataList.Add(cStr + polygons[i] + ENT);
                            }
                        }
                        var pos = Test.getWorldPositionFromPoint(row.Value["Положение текста"]);
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString());
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString() + LEFT);

                        string height = row.Value["Высота текста"];
                        if (height.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/Edit/0/st" + height);
                        }
                        string text1 = row.Value["Текст1"];
                        if (text1.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/1/st" + text1);
                        }
                        string text2 = row.Value["Текст2"];
                        if (text2.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/0/st" + text2);
                        }
                        string text3 = row.Value["Текст3"];
                        if (text3.Length != 0)
                        {
                            DataList.Add("w Площадь/#32770/0/go>/RichEdit20W/2/st" + text3);
                        }
                        if (row.Value["Граница"] == "1")
                        {
                            DataList.Add("w Площадь/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        DataList.Add("w Площадь/#32770/0/go>ОК/Button/0/bc0");

                        // Nothing is compared after this call inside the loop. Results are left to
                        // testCheck after the last row.
                        Test.ExecuteCommand("sparea5", "", DataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Unlike the area tests, the dialog entries come first in DataList and the geometry
        /// entries after them. This is also the only test that checks the created objects row by
        /// row, against the ids taken before the command.
        /// </summary>
        [CommandMethod(T_AREAS_CREATE_quarters, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public void test_T_AREAS_CREATE_quarters()
        {
            // This list adds the room fields that are read below. Their exact spelling must match
            // the row.Value lookups.
            var columns = new string[]
			{
                "Стек",
                "Маркер",
                "Тип построения",
                "Построение",
                "Положение текста",
                "Категория помещения",
                "Номер",
                "Имя",
                "Высота",
                "Тип пола",
                "Толщина штукатурки",
                "Тип потолка",
                "Дополнительно",
                "Граница",
                "Объекты",
				"Образец"
            };

            testSet = new Common("Объекты", columns, T_AREAS_CREATE_quarters);

            foreach (var row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if ((row.Value["Построение"].Length != 0) && (row.Value["Положение текста"].Length != 0))
                    {
                        var DataList = testSet.DataList;
                        var ids = Test.GetIds();//получаем список объектов текущего чертежа до выполнения команды
                        DataList.Clear();

                        //Масштабируем
                        string[] scales = row.Value["Стек"].Split(';');
                        // The zoom comes first, before any dialog or geometry entry is built for
                        // the row.
                        Test.zoom(scales[0]);

                        string num = row.Value["Номер"];
                        // Every text field is added even when its cell is empty, so an empty cell
                        // is entered as an empty value and does not leave the field untouched.
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/1/st" + num);

                        string name = row.Value["Имя"];
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/2/st" + name);

                        string height = row.Value["Высота"];
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/3/st" + height);

                        string floor = row.Value["Тип пола"];
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/4/st" + floor);

                        string plaster = row.Value["Толщина штукатурки"];
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/5/st" + plaster);

                        string ceil = row.Value["Тип потолка"];
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/6/st" + ceil);

                        string other = row.Value["Дополнительно"];
                        DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/7/st" + other);

                        // The comparison is exact and case-sensitive. Four values press their own
                        // button, and any other value, including an empty cell, takes the last
                        // branch.
                        string cathegory = row.Value["Категория помещения"];
                        if (cathegory == "Служебное")
                        {
                            DataList.Add("w Форма помещения/#32770/0/go>Служебное/Button/0/bc0");
                        }
                        else if (cathegory == "Жилое")
                        {
                            DataList.Add("w Форма помещения/#32770/0/go>Жилое/Button/0/bc0");
                        }
                        else if (cathegory == "Бытовое")
                        {
                            DataList.Add("w Форма помещения/#32770/0/go>Бытовое/Button/0/bc0");
                        }
                        else if (cathegory == "Офисное")
                        {
                            DataList.Add("w Форма помещения/#32770/0/go>Офисное/Button/0/bc0");
                        }
                        else
                        {
                            // An unmatched category presses "Другой" and then types the cell's
                            // text into RichEdit20W index 0. For example, "Склад" produces both
                            // entries.
                            DataList.Add("w Форма помещения/#32770/0/go>Другой/Button/0/bc0");
                            DataList.Add("w Форма помещения/#32770/0/go>/RichEdit20W/0/st" + cathegory);
                        }

                        //галка Отображать Границу
                        if (row.Value["Граница"] == "1")
                        {
                            // As in the area tests, only "1" adds the boundary checkbox entry.
                            DataList.Add("w Форма помещения/#32770/0/go>Отображать границу/Button/0/bc0");
                        }

                        // OK is queued before any point, so the list always has every dialog entry
                        // ahead of the geometry entries.
                        DataList.Add("w Форма помещения/#32770/0/go>ОК/Button/0/bc0");

                        // Tokens are split and classified as in the area tests. Here they are
                        // appended after the dialog's OK entry.
                        string[] polygons = row.Value["Построение"].Split(';');
                        for (int i = 0; i < polygons.Length; i++)
                        {
                            if (polygons[i].Length > 1 && polygons[i][0] == '0' && polygons[i][1] == 'x')
                            {
                                var pt = Test.getWorldPositionFromPoint(polygons[i]);
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                                DataList.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                DataList.Add(cStr + polygons[i] + ENT);
                            }
                        }
                        // The text position is the final pair of "s" entries in the list.
                        var pos = Test.getWorldPositionFromPoint(row.Value["Положение текста"]);
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString());
                        DataList.Add(sStr + pos.X.ToString() + "," + pos.Y.ToString() + LEFT);

                        // The empty argument string leaves the whole list above as the command's
                        // input, in the order it was built.
                        Test.ExecuteCommand("spquarters", "", DataList);

                        // Runs only when the command returned without throwing. It gets the ids
                        // captured before the command along with the row, for the "Объекты" column
                        // with 1 as the last argument.
                        testSet.handleCheck("Объекты", row, ids, 1);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны построение и положение текста");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            // As in the other tests, called once after all rows have been handled.
            testSet.testCheck();
        }
    }
}

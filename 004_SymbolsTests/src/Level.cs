/*
 * Registers test commands that drive the level-mark drawing commands splevel, splevel2 and
 * sppllevel from rows of tabular test data and then check what each run produced. Each test builds
 * a Common from a key column, its column names and its command name, stores it in the shared
 * testSet field, and walks testSet.List row by row. For each row it records the existing object
 * ids, zooms using the first ';' segment of the Стек column, feeds points and dialog input to the
 * drawing command, and passes the old ids to handleCheckFull. Three tests send their input as one
 * parameter string through McContext.TestExecuteCommand. The _EX variants instead fill the
 * DataList with 'c ' point and key entries and 'w ' dialog entries for
 * TestTool.Test.ExecuteCommand. An exception in a row goes to falseTestRun so the loop goes on,
 * and testCheck runs once after all rows.
 */
using System;
using Pelvira.Runtime;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using System.Collections.Generic;
using TestTool;
namespace SymbolsTests
{
    public class Level
    {
        /// <summary>
        /// Command names registered by the CommandMethod attributes below; each one is also passed
        /// to the Common constructor of its own test.
        /// </summary>
        const string T_LEVEL_CREATE = "T_LEVEL_CREATE";
        const string T_LEVEL_CREATE_LEVEL = "T_LEVEL_CREATE_LEVEL";
        const string T_LEVEL_CREATE_LEVEL2 = "T_LEVEL_CREATE_LEVEL2";
        const string T_LEVEL_CREATE_PLLEVEL = "T_LEVEL_CREATE_PLLEVEL";
        const string T_LEVEL_CREATE_LEVEL_EX = "T_LEVEL_CREATE_LEVEL_EX";
        const string T_LEVEL_CREATE_LEVEL2_EX = "T_LEVEL_CREATE_LEVEL2_EX";
        const string T_LEVEL_CREATE_PLLEVEL_EX = "T_LEVEL_CREATE_PLLEVEL_EX";
        /// <summary>
        /// Prefixes for DataList entries in the _EX tests: cStr precedes point coordinates and key
        /// names, and wStr precedes dialog window paths.
        /// </summary>
        const string cStr = "c ";
        const string wStr = "w ";
        /// <summary>
        /// Key names in the braced form used by SendKeys; ENT follows each point, and ESC ends the
        /// input sequence in the _EX tests.
        /// </summary>
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";
        /// <summary>
        /// Shared by all test commands; each command replaces it with a fresh Common before its
        /// loop, so after a run only the state of the last started test remains.
        /// </summary>
        Common testSet;
        [CommandMethod(T_LEVEL_CREATE,CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session)]
        public void test000()
        {
            // Shows one numbered notification per non-EX test; this command runs nothing else.
            McContext.ShowNotification("001 T_LEVEL_CREATE_LEVEL - Нет");
            McContext.ShowNotification("002 T_LEVEL_CREATE_LEVEL2 - Нет");
            McContext.ShowNotification("003 T_LEVEL_CREATE_PLLEVEL - Нет");
        }

        [CommandMethod(T_LEVEL_CREATE_LEVEL, CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.Redraw)]
        public void TEST_LEVEL_CREATE_LEVEL() {
            // Column names of the data table; this test reads only Стек and Выноски, but all names
            // are still passed to Common.
            string[] strNamesKeys = { "Стек", "Отметка уровня", "Примечание", "Выноски", "Объекты", "Образец" };

            // The first argument, the key column, is handed again to handleCheckFull after each
            // run, so both strings must match.
            testSet = new Common("Объекты", strNamesKeys, T_LEVEL_CREATE_LEVEL);

            List<string> aData = testSet.DataList;

            foreach (Param TestValues in testSet.List) {
                testSet.showRow();

                try {
                    // A row with an empty Выноски cell is not run; a notification reports it and
                    // the loop moves on to the next row.
                    if (TestValues.Value["Выноски"].Length != 0) {

                        // Snapshot of object ids taken before the command runs, given to
                        // handleCheckFull so the check has the state from before the run.
                        List<McObjectId> aOldId = TestTool.Test.GetIds();
                        // Empties the DataList for each row so that entries from an earlier row do
                        // not remain in it.
                        aData.Clear();

                        string strCommand = "";
                        // Установка отображенной зоны в зависомости от данных из таблицы
                        string[] strZoom = TestValues.Value["Стек"].Split(';');
                        // Only the first ';'-separated segment of Стек is used; a cell with no ';'
                        // yields the whole cell as that segment.
                        TestTool.Test.zoom(strZoom[0]);

                        // Построение выносок
                        string strLocateLines = TestValues.Value["Выноски"];
                        // Splitting on ';' gives one point reference per entry, so 'A;B;C' yields
                        // three; the first two go before the dialog part and the rest go after it.
                        string[] strLocateLinesList = strLocateLines.Split(';');

                        // Needs at least two entries: with only one, index 1 throws
                        // IndexOutOfRangeException, which the catch below hands to falseTestRun.
                        for (int i = 0; i < 2; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);

                            // Commas become dots, so the number uses a dot whatever the culture's
                            // decimal separator is; for example, (10.5, 20, 0) printed as '10,5'
                            // becomes ' PT=10.5,20,0'. Each piece starts with a space, which keeps
                            // the pieces apart when concatenated.
                            strCommand += " PT=" + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                mPoint.Z.ToString().Replace(',', '.');
                        }

                        // Placed after the first two points and before the rest, so the dialog
                        // part sits between the two point groups in the parameter string.
                        strCommand += " WM=DLG,WM_COMMAND,IDOK ";

                        // Starts at index 2; with exactly two entries this loop adds nothing, and
                        // the string ends after the dialog part.
                        for (int i = 2; i < strLocateLinesList.Length; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);

                            strCommand += " PT=" + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                mPoint.Z.ToString().Replace(',', '.');
                        }

                        // Shows the full parameter string before it runs, which identifies the
                        // input of a row that fails.
                        McContext.ShowNotification("splevel " + strCommand);

                        // Runs splevel with the assembled string; the result of the row is then
                        // checked against the ids taken before the run.
                        McContext.TestExecuteCommand("splevel", strCommand);

                        testSet.handleCheckFull(@"Объекты", TestValues, aOldId);

                    }
                    else {
                        McContext.ShowNotification("Не указаны выноски");
                    }

                }
                catch (Exception e) {
                    // Any exception in a row, such as a bad point reference or a Выноски list that
                    // is too short, is reported here, and the loop continues with the next row.
                    testSet.falseTestRun(e);
                }
            }
            // Called once, after every row has been processed.
            testSet.testCheck();
        }

        /// <summary>
        /// Same flow as TEST_LEVEL_CREATE_LEVEL, but it drives splevel2 and neither fetches nor
        /// clears the DataList.
        /// </summary>
        [CommandMethod(T_LEVEL_CREATE_LEVEL2, CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.Redraw)]
        public void TEST_LEVEL_CREATE_LEVEL2() {
            string[] strNamesKeys = { "Стек", "Отметка уровня", "Примечание", "Выноски", "Объекты", "Образец" };

            testSet = new Common("Объекты", strNamesKeys, T_LEVEL_CREATE_LEVEL2);

            foreach (Param TestValues in testSet.List) {
                testSet.showRow();

                try {
                    if (TestValues.Value["Выноски"].Length != 0) {

                        List<McObjectId> aOldId = TestTool.Test.GetIds();

                        string strCommand = "";
                        // Установка отображенной зоны в зависомости от данных из таблицы
                        string[] strZoom = TestValues.Value["Стек"].Split(';');
                        TestTool.Test.zoom(strZoom[0]);

                        // Построение выносок
                        string strLocateLines = TestValues.Value["Выноски"];
                        string[] strLocateLinesList = strLocateLines.Split(';');

                        for (int i = 0; i < 2; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);

                            strCommand += " PT=" + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                mPoint.Z.ToString().Replace(',', '.');
                        }

                        strCommand += " WM=DLG,WM_COMMAND,IDOK ";

                        for (int i = 2; i < strLocateLinesList.Length; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);

                            strCommand += " PT=" + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                mPoint.Z.ToString().Replace(',', '.');
                        }

                        McContext.ShowNotification("splevel2 " + strCommand);

                        McContext.TestExecuteCommand("splevel2", strCommand);

                        testSet.handleCheckFull(@"Объекты", TestValues, aOldId);

                    }
                    else {
                        McContext.ShowNotification("Не указаны выноски");
                    }

                }
                catch (Exception e) {
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Drives sppllevel: one insertion point, then the dialog part, then optional leader
        /// points, then a trailing OPT= piece.
        /// </summary>
        [CommandMethod(T_LEVEL_CREATE_PLLEVEL, CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.Redraw)]
        public void TEST_LEVEL_CREATE_PLLEVEL() {
            // This table has Значение, Точка вставки and Оформление instead of Отметка уровня and
            // Примечание; this test reads only Стек, Точка вставки and Выноски.
            string[] strNamesKeys = { "Стек", "Значение", "Точка вставки", "Выноски", "Оформление", "Объекты", "Образец" };

            testSet = new Common("Объекты", strNamesKeys, T_LEVEL_CREATE_PLLEVEL);

            List<string> aData = testSet.DataList;

            foreach (Param TestValues in testSet.List) {
                testSet.showRow();

                try {
                    // Rows are gated on Точка вставки rather than Выноски; an empty insertion
                    // point skips the row without a notification.
                    if (TestValues.Value["Точка вставки"].Length != 0) {

                        List<McObjectId> aOldId = TestTool.Test.GetIds();
                        aData.Clear();

                        string strCommand = "";
                        // Установка отображенной зоны в зависомости от данных из таблицы
                        string[] strZoom = TestValues.Value["Стек"].Split(';');
                        TestTool.Test.zoom(strZoom[0]);

                        Point3d mPointInsert = TestTool.Test.getPositionFromPoint(TestValues.Value["Точка вставки"]);


                        strCommand += " PT=" + mPointInsert.X.ToString().Replace(',', '.') + "," + mPointInsert.Y.ToString().Replace(',', '.') + "," +
                            mPointInsert.Z.ToString().Replace(',', '.');



                        // Has no trailing space, unlike the splevel tests; each piece that follows
                        // begins with its own space.
                        strCommand += " WM=DLG,WM_COMMAND,IDOK";

                        // Leaders are optional here: with an empty Выноски the string holds only
                        // the insertion point, the dialog part and OPT=. When present, every entry
                        // is added after the dialog part.
                        if (TestValues.Value["Выноски"].Length > 0) {
                            // Построение выносок
                            string strLocateLines = TestValues.Value["Выноски"];
                            string[] strLocateLinesList = strLocateLines.Split(';');
                            foreach (string Line in strLocateLinesList) {
                                Point3d mPoint = TestTool.Test.getPositionFromPoint(Line);

                                strCommand += " PT=" + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                    mPoint.Z.ToString().Replace(',', '.');
                            }
                        }

                        // Appended on every run, whether or not any leader points were added.
                        strCommand += " OPT=";

                        McContext.ShowNotification("sppllevel " + strCommand);

                        McContext.TestExecuteCommand("sppllevel", strCommand);

                        testSet.handleCheckFull(@"Объекты", TestValues, aOldId);
                    }

                }
                catch (Exception e) {
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Runs splevel through scripted input: two points, three dialog entries, the remaining
        /// points and ESC, handed to ExecuteCommand in DataList order.
        /// </summary>
        [CommandMethod(T_LEVEL_CREATE_LEVEL_EX, CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.Redraw)]
        public void TEST_LEVEL_CREATE_LEVEL_EX() {
            string[] strNamesKeys = { "Стек", "Отметка уровня", "Примечание", "Выноски", "Объекты", "Образец" };

            testSet = new Common("Объекты", strNamesKeys, T_LEVEL_CREATE_LEVEL_EX);

            List<string> aData = testSet.DataList;

            foreach (Param TestValues in testSet.List) {
                testSet.showRow();

                try {
                    if (TestValues.Value["Выноски"].Length != 0) {

                        List<McObjectId> aOldId = TestTool.Test.GetIds();
                        aData.Clear();

                        // Установка отображенной зоны в зависомости от данных из таблицы
                        string[] strZoom = TestValues.Value["Стек"].Split(';');
                        TestTool.Test.zoom(strZoom[0]);



                        // Построение выносок
                        string strLocateLines = TestValues.Value["Выноски"];
                        string[] strLocateLinesList = strLocateLines.Split(';');

                        // The first two leader points are entered before the dialog entries; each
                        // ends with ENT, for example 'c 10.5,20,0{ENTER}'.
                        for (int i = 0; i < 2; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);
                            aData.Add(cStr + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                mPoint.Z.ToString().Replace(',', '.') + ENT);
                        }

                        string mLevelResult = TestValues.Value["Отметка уровня"];
                        // Addresses the RICHEDIT control with index 1 in the Отметка уровня dialog
                        // (#32770 is the standard Windows dialog class); the cell text is appended
                        // directly after the path.
                        aData.Add(wStr + "Отметка уровня/#32770/0/go>/RICHEDIT/1/st" + mLevelResult);

                        string strMessage = TestValues.Value["Примечание"];
                        // Same dialog, RICHEDIT index 0, with the Примечание cell appended; an
                        // empty cell leaves nothing after the path.
                        aData.Add(wStr + "Отметка уровня/#32770/0/go>/RICHEDIT/0/st" + strMessage);

                        // Entries reach ExecuteCommand in list order, so this ОК button entry
                        // comes after both text entries.
                        aData.Add(wStr + "Отметка уровня/#32770/0/go>ОК/Button/0/bc0");

                        // Points from index 2 onward follow the dialog entries; with only two
                        // entries, ESC comes right after the ОК entry.
                        for (int i = 2; i < strLocateLinesList.Length; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);
                            aData.Add(cStr + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," + mPoint.Z.ToString().Replace(',', '.') + ENT);
                        }
                        // ESC closes the input sequence after the last leader point.
                        aData.Add(cStr + ESC);


                        // The second argument is empty; all input for the command comes from
                        // aData.
                        TestTool.Test.ExecuteCommand("splevel", "", aData);

                        testSet.handleCheckFull(@"Объекты", TestValues, aOldId);

                    }
                    else {
                        McContext.ShowNotification("Не указаны выноски");
                    }
                }
                catch (Exception e) {
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Identical to TEST_LEVEL_CREATE_LEVEL_EX except that it drives splevel2.
        /// </summary>
        [CommandMethod(T_LEVEL_CREATE_LEVEL2_EX, CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.Redraw)]
        public void TEST_LEVEL_CREATE_LEVEL2_EX() {
            string[] strNamesKeys = { "Стек", "Отметка уровня", "Примечание", "Выноски", "Объекты", "Образец" };

            testSet = new Common("Объекты", strNamesKeys, T_LEVEL_CREATE_LEVEL2_EX);

            List<string> aData = testSet.DataList;

            foreach (Param TestValues in testSet.List) {
                testSet.showRow();

                try {
                    if (TestValues.Value["Выноски"].Length != 0) {

                        List<McObjectId> aOldId = TestTool.Test.GetIds();
                        aData.Clear();

                        // Установка отображенной зоны в зависомости от данных из таблицы
                        string[] strZoom = TestValues.Value["Стек"].Split(';');
                        TestTool.Test.zoom(strZoom[0]);



                        // Построение выносок
                        string strLocateLines = TestValues.Value["Выноски"];
                        string[] strLocateLinesList = strLocateLines.Split(';');

                        for (int i = 0; i < 2; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);
                            aData.Add(cStr + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," +
                                mPoint.Z.ToString().Replace(',', '.') + ENT);
                        }

                        string mLevelResult = TestValues.Value["Отметка уровня"];
                        aData.Add(wStr + "Отметка уровня/#32770/0/go>/RICHEDIT/1/st" + mLevelResult);

                        string strMessage = TestValues.Value["Примечание"];
                        aData.Add(wStr + "Отметка уровня/#32770/0/go>/RICHEDIT/0/st" + strMessage);

                        aData.Add(wStr + "Отметка уровня/#32770/0/go>ОК/Button/0/bc0");

                        for (int i = 2; i < strLocateLinesList.Length; i++) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(strLocateLinesList[i]);
                            aData.Add(cStr + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," + mPoint.Z.ToString().Replace(',', '.') + ENT);
                        }
                        aData.Add(cStr + ESC);


                        TestTool.Test.ExecuteCommand("splevel2", "", aData);
                        testSet.handleCheckFull("Объекты", TestValues, aOldId);
                    }
                    else {
                        McContext.ShowNotification("Не указаны выноски");
                    }
                }
                catch (Exception e) {
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Scripted sppllevel: the insertion point, the value text, an optional style button, ОК,
        /// every leader point, and then ESC.
        /// </summary>
        [CommandMethod(T_LEVEL_CREATE_PLLEVEL_EX, CommandFlags.NoHistory | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.Redraw)]
        public void TEST_LEVEL_CREATE_PLLEVEL_EX() {
            // The key column name is also passed to Common and handleCheckFull; all three uses
            // must have the same spelling.
            string[] strNamesKeys = { "Стек", "Значение", "Точка вставки", "Выноски", "Оформление", "Объектыы", "Образец" };

            testSet = new Common("Объектыы", strNamesKeys, T_LEVEL_CREATE_PLLEVEL_EX);

            List<string> aData = testSet.DataList;

            foreach (Param TestValues in testSet.List) {
                testSet.showRow();

                try {
                    // Unlike TEST_LEVEL_CREATE_PLLEVEL, both the insertion point and the leaders
                    // must be filled in; otherwise the row is skipped without a notification.
                    if (TestValues.Value["Точка вставки"].Length != 0 && TestValues.Value["Выноски"].Length != 0) {

                        List<McObjectId> aOldId = TestTool.Test.GetIds();
                        aData.Clear();

                        // Установка отображенной зоны в зависомости от данных из таблицы
                        string[] strZoom = TestValues.Value["Стек"].Split(';');
                        TestTool.Test.zoom(strZoom[0]);

                        Point3d mPointInsert = TestTool.Test.getPositionFromPoint(TestValues.Value["Точка вставки"]);
                        // The insertion point is the first entry, written in the same 'c
                        // x,y,z{ENTER}' form as the leader points.
                        aData.Add(cStr + mPointInsert.X.ToString().Replace(',', '.') + "," + mPointInsert.Y.ToString().Replace(',', '.') + "," +
                                mPointInsert.Z.ToString().Replace(',', '.') + ENT);

                        string strLevelValue = TestValues.Value["Значение"];
                        // The Значение cell is appended after the RICHEDIT index 0 path of the
                        // Отметка уровня на плане dialog.
                        aData.Add(wStr + "Отметка уровня на плане/#32770/0/go>/RICHEDIT/0/st" + strLevelValue);

                        string strLevelUnderlined = TestValues.Value["Оформление"];

                        // Оформление picks one of three buttons: '0' for в рамке, '1' for
                        // подчеркнуто and '2' for только текст. Any other value, including an
                        // empty cell, adds no style entry. The & in a label marks the access key
                        // in Windows control text.
                        if (strLevelUnderlined == "0")
                            aData.Add(wStr + "Отметка уровня на плане/#32770/0/go>в &рамке/Button/0/bc0");
                        if (strLevelUnderlined == "1")
                            aData.Add(wStr + "Отметка уровня на плане/#32770/0/go>&подчеркнуто/Button/0/bc0");
                        if (strLevelUnderlined == "2")
                            aData.Add(wStr + "Отметка уровня на плане/#32770/0/go>только &текст/Button/0/bc0");

                        // ОК follows the value and style entries so that they come first in the
                        // list.
                        aData.Add(wStr + "Отметка уровня на плане/#32770/0/go>ОК/Button/0/bc0");

                        // Построение выносок
                        string strLocateLines = TestValues.Value["Выноски"];
                        string[] strLocateLinesList = strLocateLines.Split(';');

                        // Every leader entry, including the first, comes after the dialog entries,
                        // because in this command the dialog opens right after the insertion
                        // point.
                        foreach (string Line in strLocateLinesList) {
                            Point3d mPoint = TestTool.Test.getPositionFromPoint(Line);
                            aData.Add(cStr + mPoint.X.ToString().Replace(',', '.') + "," + mPoint.Y.ToString().Replace(',', '.') + "," + mPoint.Z.ToString().Replace(',', '.') + ENT);
                        }
                        aData.Add(cStr + ESC);

                        // Runs sppllevel with an empty parameter string; the whole input is the
                        // ordered aData list built above.
                        TestTool.Test.ExecuteCommand("sppllevel", "", aData);
                        testSet.handleCheckFull("Объектыы", TestValues, aOldId);
                    }
                }
                catch (Exception e) {
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }
    }
}

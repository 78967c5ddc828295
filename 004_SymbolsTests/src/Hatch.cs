/*
 * Defines test commands for five hatch-drawing commands: spbhatch, spdband, sphisol, spwisol and
 * spgborder. Each test command builds a Common from a field list and a table name, then walks its
 * rows. For each row it checks that the required fields are filled, turns them into input for the
 * target command and runs that command. Any exception goes to falseTestRun, and testCheck is
 * called once after the last row. The first group encodes a row as one argument string of PT=,
 * OPT= and NUM= tokens for McContext.TestExecuteCommand; the second fills the shared DataList with
 * typed entries and window clicks for Test.ExecuteCommand.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Runtime;

using TestTool;

namespace SymbolsTests
{
    /// <summary>
    /// Holds one registered command per test plus the menu command test000; the methods share no
    /// state apart from testSet and the constants below.
    /// </summary>
    public class Hatch
    {
        /// <summary>
        /// Table names passed to Common and shown by test000; each string equals the name of the
        /// command registered with it.
        /// </summary>
        const string T_HATCH_CREATE = "T_HATCH_CREATE";
        const string T_HATCH_CREATE_BHATCH = "T_HATCH_CREATE_BHATCH";
        const string T_HATCH_CREATE_DBAND = "T_HATCH_CREATE_DBAND";
        const string T_HATCH_CREATE_HISOL = "T_HATCH_CREATE_HISOL";
        const string T_HATCH_CREATE_WISOL = "T_HATCH_CREATE_WISOL";
        const string T_HATCH_CREATE_GBORDER = "T_HATCH_CREATE_GBORDER";

        /// <summary>
        /// Table names for the interface tests; the graphic DBAND, HISOL, WISOL and GBORDER tests
        /// also load their rows from these.
        /// </summary>
        const string T_HATCH_CREATE_BHATCH_EX = "T_HATCH_CREATE_BHATCH_EX";
        const string T_HATCH_CREATE_DBAND_EX = "T_HATCH_CREATE_DBAND_EX";
        const string T_HATCH_CREATE_HISOL_EX = "T_HATCH_CREATE_HISOL_EX";
        const string T_HATCH_CREATE_WISOL_EX = "T_HATCH_CREATE_WISOL_EX";
        const string T_HATCH_CREATE_GBORDER_EX = "T_HATCH_CREATE_GBORDER_EX";

        /// <summary>
        /// Prefixes of DataList entries: cStr starts an entry of typed text that ends in ENT, wStr
        /// one followed by a window path such as ".../Button/0/bc0".
        /// </summary>
        const string cStr = "c ";
        const string wStr = "w ";

        /// <summary>
        /// Key names in braces, the form used by SendKeys-style input; ENT closes each typed entry
        /// built below.
        /// </summary>
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";

        /// <summary>
        /// Replaced at the start of every test command, so showRow, falseTestRun and testCheck act
        /// on the instance loaded by the command currently running.
        /// </summary>
        Common testSet;

        /// <summary>
        /// Prints the list of the five graphic test commands, each with a number and a short
        /// Russian caption; it runs nothing itself.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE", CommandFlags.UsePickSet | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test000()
        {
            // Each notification is the number, the command name and its caption, e.g. "001
            // T_HATCH_CREATE_BHATCH - " followed by the caption text.
            McContext.ShowNotification("001 " + T_HATCH_CREATE_BHATCH + " - Граничная штриховка");
            McContext.ShowNotification("002 " + T_HATCH_CREATE_DBAND + " - Штриховая полоса");
            McContext.ShowNotification("003 " + T_HATCH_CREATE_HISOL + " - Теплоизоляция");
            McContext.ShowNotification("004 " + T_HATCH_CREATE_WISOL + " - Гидроизоляция");
            McContext.ShowNotification("005 " + T_HATCH_CREATE_GBORDER + " - Граница грунта");
        }

        #region Графические

        /// <summary>
        /// Graphic test for spbhatch: each row is sent as a single argument string rather than as
        /// scripted input.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_BHATCH", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void TEST_HATCH_CREATE_BHATCH()
        {
            // Column names read from each row; "Объекты" is also passed to Common as its first
            // argument.
            string[] Fields = new string[] { "Траектория", "Полилиния", "Тип", "Сторона", "Объекты", "Образец" };
            // This test loads its rows from T_HATCH_CREATE_BHATCH, the graphic table name, unlike
            // the other graphic tests, which use the _EX names.
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_BHATCH);

            // The same list object belongs to testSet and is cleared at the start of each row, so
            // entries never carry over from one row to the next here.
            List<string> Data = testSet.DataList;

            // Each Param is one table row; param.Value is indexed by column name and every value
            // is used as a string.
            foreach (Param param in testSet.List)
            {
                // Called before the try, so it runs even for rows that later fail validation or
                // throw.
                testSet.showRow();
                try
                {
                    List<McObjectId> ids = TestTool.Test.GetIds();
                    Data.Clear();
                    // A row needs either a trajectory or a polyline; with neither, only the
                    // notification below is shown and the loop moves on to the next row.
                    if ((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                    {
                        string res = "";
                        // Trajectory is a ';'-separated list; a trailing ';' yields an empty last
                        // element, which the loop below turns into a bare " OPT=".
                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string polyline = param.Value["Полилиния"];
                        string type = param.Value["Тип"];
                        string mside = param.Value["Сторона"];

                        if (param.Value["Траектория"].Length != 0)
                        {
                            // Builds one token per element, in order: elements beginning with "0x"
                            // become PT= tokens with the resolved position, others OPT= tokens
                            // carrying their own text. For "0x1F;X2;" res gains " PT=<position of
                            // 0x1F> OPT=X2 OPT=".
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                // The length check guards the [0] and [1] reads below; without it
                                // a one-character element would throw IndexOutOfRangeException.
                                // Such elements produce " OPT=" with no value.
                                if (coordinates[i].Length > 1)
                                {
                                    // Both characters are compared case-sensitively, so an element
                                    // starting with "0X" is sent as an option, not resolved as a
                                    // point.
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                        res += " PT=" + TestTool.Test.getStringPositionFromPoint(coordinates[i]);
                                    else
                                        res += " OPT=" + coordinates[i];
                                }
                                else
                                    res += " OPT=";
                            }
                        }
                        else if (polyline.Length != 0)
                        {
                            // Reached only when Траектория is empty; the polyline value is passed
                            // through unchanged after OBJ=.
                            res += " OPT=Полилиния OBJ=" + polyline;
                        }

                        if (mside == "1")
                            Data.Add(wStr + "/ToolbarWindow32/0/tc4");

                        // Appended after all point and option tokens, so the dialog message
                        // WM_COMMAND with IDOK is always the last item in the argument string.
                        res += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("spbhatch " + res);
                        // TestExecuteCommand receives the command name and the token string; the
                        // notification just above shows the same pair before it runs.
                        McContext.TestExecuteCommand("spbhatch", res);
                    }
                    else McContext.ShowNotification("Не указаны траектория, тип, полилиния");
                }
                catch (System.Exception ex)
                {
                    // Any exception in one row is handed to falseTestRun and the loop continues
                    // with the next row.
                    testSet.falseTestRun(ex);
                }

            }
            // Called once, after every row has been processed.
            testSet.testCheck();
        }

        /// <summary>
        /// Graphic test for spdband: like the spbhatch test, but a row also needs a height and a
        /// stroke step, which are sent as numbers.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_DBAND", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void TEST_HATCH_CREATE_DBAND()
        {
            // Includes "Высота" and "Шаг штриха", both required to be non-empty below.
            string[] Fields = new string[] { "Траектория", "Полилиния", "Сторона", "Высота", "Шаг штриха", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_DBAND_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> ids = TestTool.Test.GetIds();
                    Data.Clear();
                    // All three conditions must hold: a trajectory or polyline, a non-empty step,
                    // and a non-empty height.
                    if ( ((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                        &&(param.Value["Шаг штриха"].Length != 0) && (param.Value["Высота"].Length != 0)  )
                    {
                        string res = "";
                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string polyline = param.Value["Полилиния"];
                        string height = param.Value["Высота"];
                        string step = param.Value["Шаг штриха"];
                        string mside = param.Value["Сторона"];

                        // The two NUM= tokens go ahead of every point token, height first and step
                        // second; with height "5" and step "2" res starts " NUM=5 NUM=2".
                        res += " NUM=" + height;
                        res += " NUM=" + step;

                        // Trajectory wins when both it and Полилиния are filled; the polyline
                        // branch runs only on an empty trajectory.
                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                        res += " PT=" + TestTool.Test.getStringPositionFromPoint(coordinates[i]);
                                    else
                                        res += " OPT=" + coordinates[i];
                                }
                                else
                                    res += " OPT=";
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            res += " OPT=Полилиния OBJ=" + polyline;
                        }

                        // As in the other graphic tests, the dialog token closes the string after
                        // the numbers and points.
                        res += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("spdband " + res);
                        McContext.TestExecuteCommand("spdband", res);
                    }
                    else McContext.ShowNotification("Не указаны траектория, шаг, высота");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
                
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Graphic test for sphisol: one NUM= token for the height, then the points or the
        /// polyline.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_HISOL", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void TEST_HATCH_CREATE_HISOL()
        {
            string[] Fields = new string[] { "Стек", "Траектория", "Полилиния", "Сторона", "Высота", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_HISOL_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Here the check comes first; GetIds and Data.Clear run only for rows that
                    // have a trajectory or polyline and a height.
                    if (((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                        && (param.Value["Высота"].Length != 0) )
                    {
                        List<McObjectId> ids = TestTool.Test.GetIds();
                        Data.Clear();

                        string res = "";
                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string polyline = param.Value["Полилиния"];
                        string height = param.Value["Высота"];
                        string mside = param.Value["Сторона"];

                        // Only the height precedes the points; height "50" makes res start "
                        // NUM=50".
                        res += " NUM=" + height;

                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                        res += " PT=" + TestTool.Test.getStringPositionFromPoint(coordinates[i]);
                                    else
                                        res += " OPT=" + coordinates[i];
                                }
                                else
                                    res += " OPT=";
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            res += " OPT=Полилиния OBJ=" + polyline;
                        }
                        
                        if (mside == "1")
                            Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/0/tc4");

                        res += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("sphisol " + res);
                        McContext.TestExecuteCommand("sphisol", res);
                    }
                    else McContext.ShowNotification("Не указаны траектория, высота");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
                
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Graphic test for spwisol; the value from "Радиус" is sent as the single NUM= token.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_WISOL", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void TEST_HATCH_CREATE_WISOL()
        {
            string[] Fields = new string[] { "Траектория", "Полилиния", "Сторона", "Радиус", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_WISOL_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {           
                     // A row needs a radius plus a trajectory or polyline; otherwise only the
                     // notification is shown.
                     if (((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                        && (param.Value["Радиус"].Length != 0) )
                    {
                        string res = "";
                        List<McObjectId> ids = TestTool.Test.GetIds();
                        Data.Clear();

                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string polyline = param.Value["Полилиния"];
                        string height = param.Value["Радиус"];
                        string mside = param.Value["Сторона"];

                        // The NUM= token precedes all point tokens, as in the sphisol test.
                        res += " NUM=" + height;

                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                        res += " PT=" + TestTool.Test.getStringPositionFromPoint(coordinates[i]);
                                    else
                                        res += " OPT=" + coordinates[i];
                                }
                                else
                                    res += " OPT=";
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            res += " OPT=Полилиния OBJ=" + polyline;
                        }

                        res += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("spwisol " + res);
                        McContext.TestExecuteCommand("spwisol", res);
                    }
                    else McContext.ShowNotification("Не указаны траектория, радиус");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
      
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Graphic test for spgborder; there is no numeric parameter, so res holds only point or
        /// polyline tokens and the closing dialog token.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_GBORDER", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void TEST_HATCH_CREATE_GBORDER()
        {
            string[] Fields = new string[] { "Траектория", "Полилиния", "Сторона", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_GBORDER_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Only a trajectory or polyline is required for this command.
                    if ((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                    {
                        List<McObjectId> ids = TestTool.Test.GetIds();
                        Data.Clear();

                        string res = "";
                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string polyline = param.Value["Полилиния"];
                        string mside = param.Value["Сторона"];

                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                        res += " PT=" + TestTool.Test.getStringPositionFromPoint(coordinates[i]);
                                    else
                                        res += " OPT=" + coordinates[i];
                                }
                                else
                                    res += " OPT=";
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            res += " OPT=Полилиния OBJ=" + polyline;
                        }

                        // With trajectory "0x1F;0x2E" the final string is " PT=<pos1> PT=<pos2>
                        // WM=DLG,WM_COMMAND,IDOK".
                        res += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("spgborder " + res);
                        McContext.TestExecuteCommand("spgborder", res);
                    }
                    else McContext.ShowNotification("Не указана траектория");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
      
            }
            // Called once after the loop, as in every test command here.
            testSet.testCheck();
        }

        #endregion

        #region Интерфейсные

        /// <summary>
        /// Interface test for spbhatch: instead of an argument string it scripts typed input and
        /// window clicks, then runs the command with an empty argument and that script.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_BHATCH_EX", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_HATCH_CREATE_BHATCH_EX()
        {
            // Compared with the graphic version this adds "Стек", whose first ';'-separated
            // element sets the zoom before any input is built.
            string[] Fields = new string[] { "Стек", "Траектория", "Полилиния", "Тип", "Сторона", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_BHATCH_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> ids = TestTool.Test.GetIds();
                    Data.Clear();
                    if ((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                    {
                        // Split always yields at least one element, so [0] exists even when Стек
                        // is empty; in that case "" is passed to zoom.
                        string[] StackZoom = param.Value["Стек"].Split(';');
                        TestTool.Test.zoom(StackZoom[0]);

                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string type = param.Value["Тип"];
                        string mside = param.Value["Сторона"];

                        // Each trajectory element becomes one typed entry ending in ENT, in table
                        // order; short elements are typed as they are, so "C" gives "c C{ENTER}".
                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                    {
                                        // The resolved Point3d is typed as coordinates rather than
                                        // sent as a PT= token.
                                        Point3d point = TestTool.Test.getPositionFromPoint(coordinates[i]);
                                        // Each coordinate's ToString uses the current culture;
                                        // replacing ',' with '.' keeps a dot as the decimal mark,
                                        // so the commas only separate X, Y and Z. In a
                                        // comma-decimal culture, (12.5, 3, 0) gives "c
                                        // 12.5,3,0{ENTER}".
                                        Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                                    }
                                    else
                                    {
                                        Data.Add(cStr + coordinates[i] + ENT);
                                    }
                                }
                                else
                                {
                                    // Elements of zero or one character are typed unchanged; an
                                    // empty element gives "c {ENTER}".
                                    Data.Add(cStr + coordinates[i] + ENT);
                                }
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            // Polyline mode types "P" first, then a point resolved from the
                            // Полилиния value, so here that column holds a point reference, not a
                            // value passed after OBJ=.
                            Data.Add("c P" + ENT);
                            Point3d point = TestTool.Test.getPositionFromPoint(param.Value["Полилиния"]);
                            Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // Selects the type button: the Тип value is appended to the path, so type
                        // "2" clicks ".../ToolbarWindow32/1/tc2". The click comes after all typed
                        // input.
                        Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/1/tc" + type);
                        // Only the exact value "1" adds the click on item tc4 of toolbar 0; any
                        // other value, including empty, leaves it out.
                        if (mside == "1")
                            Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/0/tc4");

                        // The OK button click is always the last entry, after every point and
                        // every toolbar click.
                        Data.Add(wStr + "Граничные формы/#32770/0/go>ОК/Button/0/bc0");
                        // Test resolves to the TestTool class imported above; it receives the
                        // command name, an empty argument string and the script list.
                        Test.ExecuteCommand("spbhatch", "", Data);
                    }
                    else McContext.ShowNotification("Не указаны траектория, тип, полилиния");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Interface test for spdband: height and step are entered as two pairs of points instead
        /// of as numbers.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_DBAND_EX", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_HATCH_CREATE_DBAND_EX()
        {
            string[] Fields = new string[] { "Стек", "Траектория", "Полилиния", "Сторона", "Высота", "Шаг штриха", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_DBAND_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> ids = TestTool.Test.GetIds();
                    Data.Clear();
                    if (((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                        && (param.Value["Шаг штриха"].Length != 0) && (param.Value["Высота"].Length != 0))
                    {
                        string[] StackZoom = param.Value["Стек"].Split(';');
                        TestTool.Test.zoom(StackZoom[0]);

                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string height = param.Value["Высота"];
                        string step = param.Value["Шаг штриха"];
                        string mside = param.Value["Сторона"];

                        // The height is given as the distance between two typed points on the X
                        // axis, starting at the origin; height "5" yields "c 0,0,0{ENTER}" then "c
                        // 5,0,0{ENTER}".
                        Data.Add("c 0,0,0" + ENT);
                        Data.Add(cStr + height + ",0,0" + ENT);

                        // The step follows the height in the same way, so four entries precede any
                        // trajectory or polyline entry.
                        Data.Add("c 0,0,0" + ENT);
                        Data.Add(cStr + step + ",0,0" + ENT);

                        // From here on the trajectory and polyline entries follow the same rules
                        // as in the spbhatch interface test.
                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                    {
                                        Point3d point = TestTool.Test.getPositionFromPoint(coordinates[i]);
                                        Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                                    }
                                    else
                                    {
                                        Data.Add(cStr + coordinates[i] + ENT);
                                    }
                                }
                                else
                                {
                                    Data.Add(cStr + coordinates[i] + ENT);
                                }
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            // In polyline mode the script types "P", then the point resolved from
                            // the Полилиния value.
                            Data.Add("c P" + ENT);
                            Point3d point = TestTool.Test.getPositionFromPoint(param.Value["Полилиния"]);
                            Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // The side click comes after the outline and before OK; only "1" adds it.
                        if (mside == "1")
                            Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/0/tc4");

                        // OK is clicked last so that all earlier input is in place first.
                        Data.Add(wStr + "Граничные формы/#32770/0/go>ОК/Button/0/bc0");
                        Test.ExecuteCommand("spdband", "", Data);
                    }
                    else McContext.ShowNotification("Не указаны траектория, шаг, высота");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }

            }
            testSet.testCheck();
        }

        /// <summary>
        /// Interface test for sphisol: the height is entered as two points before the outline.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_HISOL_EX", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_HATCH_CREATE_HISOL_EX()
        {
            string[] Fields = new string[] { "Стек", "Траектория", "Полилиния", "Сторона", "Высота", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_HISOL_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Validation runs before GetIds, clearing and zoom, so rejected rows touch
                    // none of them.
                    if (((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                        && (param.Value["Высота"].Length != 0) )
                    {
                        List<McObjectId> ids = TestTool.Test.GetIds();
                        Data.Clear();

                        string[] StackZoom = param.Value["Стек"].Split(';');
                        TestTool.Test.zoom(StackZoom[0]);

                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string height = param.Value["Высота"];
                        string mside = param.Value["Сторона"];
     
                        // Height "50" becomes "c 0,0,0{ENTER}" and "c 50,0,0{ENTER}"; the value is
                        // inserted as written in the table, without the ',' to '.' replacement
                        // applied to resolved points.
                        Data.Add("c 0,0,0" + ENT);
                        Data.Add(cStr + height + ",0,0" + ENT);

                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                    {
                                        Point3d point = TestTool.Test.getPositionFromPoint(coordinates[i]);
                                        Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                                    }
                                    else
                                    {
                                        Data.Add(cStr + coordinates[i] + ENT);
                                    }
                                }
                                else
                                {
                                    Data.Add(cStr + coordinates[i] + ENT);
                                }
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Point3d point = TestTool.Test.getPositionFromPoint(param.Value["Полилиния"]);
                            Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                        }

                        if (mside == "1")
                            Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/0/tc4");

                        Data.Add(wStr + "Граничные формы/#32770/0/go>ОК/Button/0/bc0");
                        Test.ExecuteCommand("sphisol", "", Data);
                    }
                    else McContext.ShowNotification("Не указаны траектория, высота");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }

            }
            testSet.testCheck();
        }

        /// <summary>
        /// Interface test for spwisol: the radius is entered as two points, in the same way as the
        /// height in the sphisol test.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_WISOL_EX", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_HATCH_CREATE_WISOL_EX()
        {
            string[] Fields = new string[] { "Стек", "Траектория", "Полилиния", "Сторона", "Радиус", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_WISOL_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                        && (param.Value["Радиус"].Length != 0) )
                    {
                        // Here zoom runs before GetIds and Data.Clear, unlike the other interface
                        // tests, where it follows them.
                        string[] StackZoom = param.Value["Стек"].Split(';');
                        TestTool.Test.zoom(StackZoom[0]);

                        List<McObjectId> ids = TestTool.Test.GetIds();
                        Data.Clear();

                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string height = param.Value["Радиус"];
                        string mside = param.Value["Сторона"];

                        // Radius "3" gives "c 0,0,0{ENTER}" then "c 3,0,0{ENTER}".
                        Data.Add("c 0,0,0" + ENT);
                        Data.Add(cStr + height + ",0,0" + ENT);

                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                    {
                                        Point3d point = TestTool.Test.getPositionFromPoint(coordinates[i]);
                                        Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                                    }
                                    else
                                    {
                                        Data.Add(cStr + coordinates[i] + ENT);
                                    }
                                }
                                else
                                {
                                    Data.Add(cStr + coordinates[i] + ENT);
                                }
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Point3d point = TestTool.Test.getPositionFromPoint(param.Value["Полилиния"]);
                            Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                        }

                        if (mside == "1")
                            Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/0/tc4");

                        Data.Add(wStr + "Граничные формы/#32770/0/go>ОК/Button/0/bc0");
                        // Runs spwisol with an empty argument string and the script in the order
                        // built above: radius, outline, optional side, OK.
                        Test.ExecuteCommand("spwisol", "", Data);
                    }
                    else McContext.ShowNotification("Не указаны траектория, радиус");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }

            }
            testSet.testCheck();
        }

        /// <summary>
        /// Interface test for spgborder: the script holds only the outline input, the optional side
        /// click and OK.
        /// </summary>
        [CommandMethod("T_HATCH_CREATE_GBORDER_EX", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_HATCH_CREATE_GBORDER_EX()
        {
            string[] Fields = new string[] { "Стек", "Траектория", "Полилиния", "Сторона", "Объекты", "Образец" };
            testSet = new Common("Объекты", Fields, T_HATCH_CREATE_GBORDER_EX);

            List<string> Data = testSet.DataList;

            foreach (Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Only a trajectory or polyline is required for this command.
                    if ((param.Value["Траектория"].Length != 0) || (param.Value["Полилиния"].Length != 0))
                    {
                        List<McObjectId> ids = TestTool.Test.GetIds();
                        Data.Clear();

                        // Zoom uses only the first element of Стек; with "A;B" only "A" is passed.
                        string[] StackZoom = param.Value["Стек"].Split(';');
                        TestTool.Test.zoom(StackZoom[0]);

                        string[] coordinates = param.Value["Траектория"].Split(';');
                        string mside = param.Value["Сторона"];

                        if (param.Value["Траектория"].Length != 0)
                        {
                            for (int i = 0; i < coordinates.Length; i++)
                            {
                                if (coordinates[i].Length > 1)
                                {
                                    if ((coordinates[i][0] == '0') && (coordinates[i][1] == 'x'))
                                    {
                                        Point3d point = TestTool.Test.getPositionFromPoint(coordinates[i]);
                                        Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                                    }
                                    else
                                    {
                                        Data.Add(cStr + coordinates[i] + ENT);
                                    }
                                }
                                else
                                {
                                    Data.Add(cStr + coordinates[i] + ENT);
                                }
                            }
                        }
                        else if (param.Value["Полилиния"].Length != 0)
                        {
                            // Types "P" and then the resolved point, as in the other interface
                            // tests.
                            Data.Add("c P" + ENT);
                            Point3d point = TestTool.Test.getPositionFromPoint(param.Value["Полилиния"]);
                            Data.Add(cStr + point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.') + ENT);
                        }

                        if (mside == "1")
                            Data.Add(wStr + "Граничные формы/#32770/0/go>/ToolbarWindow32/0/tc4");

                        // The OK click closes the script, after the optional side click.
                        Data.Add(wStr + "Граничные формы/#32770/0/go>ОК/Button/0/bc0");
                        Test.ExecuteCommand("spgborder", "", Data);
                    }
                    else McContext.ShowNotification("Не указана траектория");
                }
                catch (System.Exception ex)
                {
                    testSet.falseTestRun(ex);
                }

            }
            // Called once after all rows, as in every test command in this class.
            testSet.testCheck();
        }
        #endregion
    }
}

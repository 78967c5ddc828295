/*
 * Drives the host application's axis commands from table-driven test rows and checks what each run
 * leaves behind. Each public method is registered as a command. It creates a Common over a named
 * column list and walks its rows. For every row whose required cells are filled, it turns the
 * cells into a space-separated string of pt=, num=, opt=, obj= or objset= tokens and runs it
 * through McContext.TestExecuteCommand, or through Test.ExecuteCommand together with a list of
 * dialog entries when the command opens a window. Ids are read before each command and passed
 * afterwards to handleCheckFull; a row that throws goes to falseTestRun, and testCheck runs once
 * after the last row.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using TestTool;

namespace SPDSTests
{
    /// <summary>
    /// The only state kept between calls is testSet, and every test method starts by replacing it,
    /// so the tests share nothing but the constant strings.
    /// </summary>
    public class Axis
    {

        /// <summary>
        /// Each of these names is both the registered command name and the test-set name handed to
        /// Common, so changing one changes both.
        /// </summary>
        private const string T_AXIS = @"T_AXIS";
        private const string T_AXIS_CLINE = @"T_AXIS_CLINE";
        private const string T_AXIS_ARCCLINE = @"T_AXIS_ARCCLINE";
        private const string T_AXIS_CIRCCLINE = @"T_AXIS_CIRCCLINE";
        private const string T_AXIS_ADDMARKER = @"T_AXIS_ADDMARKER";
        private const string T_AXIS_SIMILARCLINE = @"T_AXIS_SIMILARCLINE";
        private const string T_AXIS_SPSEPARATEMARKERS = @"T_AXIS_SPSEPARATEMARKERS";
        private const string T_AXIS_CLINEORIENT = @"T_AXIS_CLINEORIENT";


        /// <summary>
        /// Joined with ESC to form the last dialog entry queued by test_T_AXIS_CLINE, after its ОК
        /// press.
        /// </summary>
        private const string cStr = @"c ";
        private const string wStr = @"w ";
        private const string sStr = @"s ";
        private const string ENT = @"{ENTER}";
        private const string LEFT = @"{Left}";
        private const string ESC = @"{ESC}";

        /// <summary>
        /// Reassigned to a fresh Common at the start of every test command, so it always belongs to
        /// the most recently started test.
        /// </summary>
        private Common testSet;

        /// <summary>
        /// Runs no test; it only prints the seven sub-command names with their numbers so the
        /// tester can pick one to run.
        /// </summary>
        [CommandMethod(T_AXIS, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory |CommandFlags.NoInternalLock)]
        public void test()
        {

            McContext.ShowNotification("001 T_AXIS_CLINE - Отдельная ось");
            McContext.ShowNotification("002 T_AXIS_ARCCLINE - Отдельная дуговая ось");
            McContext.ShowNotification("003 T_AXIS_CIRCCLINE - Отдельная круговая ось");
            McContext.ShowNotification("004 T_AXIS_ADDMARKER - Добавление маркера");
            McContext.ShowNotification("005 T_AXIS_SIMILARCLINE - Подобные оси");
            McContext.ShowNotification("006 T_AXIS_SPSEPARATEMARKERS - Раздвинуть маркеры");
            McContext.ShowNotification("007 T_AXIS_CLINEORIENT - Указатель ориентации оси");

        }

        [CommandMethod(T_AXIS_ADDMARKER, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory |CommandFlags.NoInternalLock)]
        public void test_T_AXIS_ADDMARKER()
        {
            // Column names of the row table; every value below is read back from param.Value by
            // one of these exact keys.
            string[] strings = new string[] { @"Стек", @"Объекты", @"Маркер1", @"Маркер2", @"Образец" };

            testSet = new Common("", strings, T_AXIS_ADDMARKER);
            // The DataList belongs to the Common and is reused for every row, so it is cleared
            // before each row's dialog entries are built.
            var wset = testSet.DataList;
            foreach (var param in testSet.List)
            {

             
                testSet.showRow();
                try
                {
                    // A row with an empty Объекты cell is only reported and does not count as a
                    // thrown failure.
                    if (param.Value["Объекты"].Length != 0)
                    {
                        // Ids are read before the command runs, so handleCheckFull receives the
                        // state from before this row's change.
                        var ids = Test.GetIds();
                        wset.Clear();
                        string com = @"";
                        string obj = param.Value["Объекты"];
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Объекты"]);
                        // Only the object reference goes on the command string; no point token is
                        // added for this command.
                        com = @"obj=" + obj;
                        var val = param.Value["Маркер1"];
                        var val2 = param.Value["Маркер2"];
                        // First marker dialog: "#" in Маркер1 means press ОК without typing, and
                        // any other value is typed into the rich-edit box first. Example: Маркер1
                        // "А" queues the typing entry and then ОК, while "#" queues only the ОК
                        // press.
                        if (val != @"#")
                        { wset.Add(@"w Дополнительные маркеры/#32770/0/go>/RICHEDIT/0/st" + val); }
                        wset.Add(@"w Дополнительные маркеры/#32770/0/go>ОК/Button/0/bc0");
                        // A second dialog answer depends on Маркер2: "#" presses ОК without
                        // typing, other text is typed and then confirmed with ОК, and an empty
                        // cell queues an Отмена press instead.
                        if (val2.Length != 0)
                        {
                            if (val2 != @"#")
                            { wset.Add(@"w Дополнительные маркеры/#32770/0/go>/RICHEDIT/0/st" + val2); }
                            wset.Add(@"w Дополнительные маркеры/#32770/0/go>ОК/Button/0/bc0");
                        }
                        else
                            wset.Add(@"w Дополнительные маркеры/#32770/0/go>Отмена/Button/0/bc0");

                        // Echoes the command string and then every queued dialog entry in list
                        // order, so the log shows exactly what will be replayed.
                        McContext.ShowNotification(com);
                        for(int i = 0; i<wset.Count; i++)
                        {
                            McContext.ShowNotification(wset[i]);
                        }
                            // The dialog entries go along with the command string here; the tests
                            // whose commands open no window call McContext.TestExecuteCommand with
                            // the string alone.
                            Test.ExecuteCommand(@"spaddmarker", com, wset);
                        testSet.handleCheckFull(@"Объекты", param, ids);
                    }
                    else
                    { McContext.ShowNotification(@"Не указаны объекты"); }

                }
                catch (Exception e)
                {
                    // The failure is recorded and the foreach continues with the next row.
                    testSet.falseTestRun(e);
                }

            }
            // Runs once after all rows, including rows that were skipped or failed.
            testSet.testCheck();


        }

        [CommandMethod(T_AXIS_ARCCLINE, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory |CommandFlags.NoInternalLock)]
        public void test_T_AXIS_ARCCLINE()
        {
            // Columns for the arc test; only Центр, Радиус, Угол1, Угол2 and Построения feed the
            // command string.
            string[] strings = new string[] { @"Стек", @"Центр", @"Радиус", @"Угол1", @"Угол2", @"Построения", @"Объекты", @"Образец" };
            testSet = new Common(@"Объекты", strings, T_AXIS_ARCCLINE);

            foreach (var param in testSet.List)
            {
                
        
                testSet.showRow();
                try
                {
                    // All four geometry cells must be non-empty; a row missing any of them is only
                    // reported.
                    if (param.Value["Центр"].Length != 0 && param.Value["Радиус"].Length != 0 && param.Value["Угол1"].Length != 0 && param.Value["Угол2"].Length != 0)
                    {
                        var wset = testSet.DataList;
                        var ids = Test.GetIds();
                        wset.Clear();
                        string com = @"";

                        // Центр always goes through getPositionFromPoint, so the string always
                        // starts with a pt= token. Example: a point (10.5, 2, 0) under a
                        // decimal-comma culture becomes "pt=10.5,2,0".
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Центр"]);
                        // Coordinates here are formatted with the current culture, and a decimal
                        // comma is replaced with a dot.
                        com = @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                        // Scratch strings, overwritten before each use.
                        string strnum = "";
                        string stropt = "";

                        // Радиус is either a "0x" reference, turned into a second pt= token, or a
                        // value passed through unchanged as num=. Example: "5000" appends "
                        // num=5000".
                        if (param.Value["Радиус"][0] == '0' && param.Value["Радиус"][1] == 'x')
                        {
                            pt = TestTool.Test.getPositionFromPoint(param.Value["Радиус"]);
                            com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                        }
                        else
                        {
                            strnum = @"num=" + param.Value["Радиус"];
                            com = com + @" " + strnum;
                        }
                        // The Length > 1 guard lets a one-character angle skip the prefix test, so
                        // "0" becomes num=0 directly; any value not starting with "0x" ends up as
                        // num= either way.
                        if (param.Value["Угол1"].Length > 1)
                        {
                            if (param.Value["Угол1"][0] == '0' && param.Value["Угол1"][1] == 'x')
                            {
                                pt = TestTool.Test.getPositionFromPoint(param.Value["Угол1"]);
                                com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                            }
                            else
                            {
                                strnum = @"num=" + param.Value["Угол1"];
                                com = com + @" " + strnum;
                            }
                        }
                        else
                        {
                            strnum = @"num=" + param.Value["Угол1"];
                            com = com + @" " + strnum;
                        }
                        // Same rule as Угол1, appended after it, so the token order is centre,
                        // radius, angle 1, angle 2, then any extra input.
                        if (param.Value["Угол2"].Length > 1)
                        {
                            if (param.Value["Угол2"][0] == '0' && param.Value["Угол2"][1] == 'x')
                            {
                                pt = TestTool.Test.getPositionFromPoint(param.Value["Угол2"]);
                                com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                            }
                            else
                            {
                                strnum = @"num=" + param.Value["Угол2"];
                                com = com + @" " + strnum;
                            }
                        }
                        else
                        {
                            strnum = @"num=" + param.Value["Угол2"];
                            com = com + @" " + strnum;
                        }

                        // Optional extra input split on ';': a "0x" item becomes pt=, an item that
                        // parses as Int32 becomes num=, and anything else becomes opt= with its
                        // text as given.
                        if (param.Value["Построения"].Length != 0)
                        {
                            var arr = param.Value["Построения"].Split(';');

                            for (int i = 0; i < arr.Length; i++)
                            {
                                if (arr[i][0] == '0' && arr[i][1] == 'x')
                                {
                                    pt = TestTool.Test.getPositionFromPoint(arr[i]);
                                    com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                                }
                                else
                                    if (Int32.TryParse(arr[i], out int n))
                                    {
                                        // The number is written from the parsed value, so "007" is
                                        // sent as num=7 and "+3" as num=3, while "2.5" fails to
                                        // parse and goes out as opt=2.5.
                                        strnum = @"num=" + n.ToString();
                                        com = com + @" " + strnum;
                                    }
                                    else
                                    {
                                        stropt = @"opt=" + arr[i];
                                        com = com + @" " + stropt;
                                    }
                            }
                        }
                        // The string always ends with an empty opt= token. Example full string:
                        // "pt=0,0,0 num=5000 num=0 num=90 opt=".
                        com = com + @" opt=";
                        McContext.ShowNotification(com);
                        McContext.TestExecuteCommand("SPARCCLINE ", com);
                        testSet.handleCheckFull(@"Объекты", param, ids);
                    }
                    else
                    {
                        McContext.ShowNotification(@"Не указаны центр, радиус, угол1 и угол2");
                    }

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
            testSet.testCheck();


        }

        [CommandMethod(T_AXIS_CIRCCLINE, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory |CommandFlags.NoInternalLock)]
        public void test_T_AXIS_CIRCCLINE()
        {
            // Columns for the full-circle test: one angle instead of two.
            string[] strings = new string[] { @"Стек", @"Центр", @"Радиус", @"Угол", @"Построения", @"Объекты", @"Образец" };
            testSet = new Common(@"Объекты", strings, T_AXIS_CIRCCLINE);

            foreach (var param in testSet.List)
            {


                testSet.showRow();
                try
                {
                    // Centre, radius and angle are required; a row without them is only reported.
                    if (param.Value["Центр"].Length != 0 && param.Value["Радиус"].Length != 0 && param.Value["Угол"].Length != 0)
                    {
                        var ids = Test.GetIds();
                        string com = @"";

                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Центр"]);
                        // As in the arc test, the centre is always the first pt= token.
                        com = @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                        string strnum = "";
                        string stropt = "";

                        // Unlike the arc test, Радиус has the Length > 1 guard here, so a
                        // one-character radius such as "5" goes straight to num=5.
                        if (param.Value["Радиус"].Length > 1)
                        {
                            if (param.Value["Радиус"][0] == '0' && param.Value["Радиус"][1] == 'x')
                            {
                                pt = TestTool.Test.getPositionFromPoint(param.Value["Радиус"]);
                                com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                            }
                            else
                            {
                                strnum = @"num=" + param.Value["Радиус"];
                                com = com + @" " + strnum;
                            }
                        }
                        else
                        {
                            strnum = @"num=" + param.Value["Радиус"];
                            com = com + @" " + strnum;
                        }
                        // Angle follows the radius rule: a "0x" reference becomes pt=, and any
                        // other value, including a single character, becomes num=.
                        if (param.Value["Угол"].Length > 1)
                        {
                            if (param.Value["Угол"][0] == '0' && param.Value["Угол"][1] == 'x')
                            {
                                pt = TestTool.Test.getPositionFromPoint(param.Value["Угол"]);
                                com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                            }
                            else
                            {
                                strnum = @"num=" + param.Value["Угол"];
                                com = com + @" " + strnum;
                            }
                        }
                        else
                        {
                            strnum = @"num=" + param.Value["Угол"];
                            com = com + @" " + strnum;
                        }

                        // Extra input is parsed exactly as in the arc test: pt= for "0x" items,
                        // num= for integers, opt= for the rest.
                        if (param.Value["Построения"].Length != 0)
                        {
                            var arr = param.Value["Построения"].Split(';');

                            for (int i = 0; i < arr.Length; i++)
                            {
                                if (arr[i][0] == '0' && arr[i][1] == 'x')
                                {
                                    pt = TestTool.Test.getPositionFromPoint(arr[i]);
                                    com = com + @" " + @"pt=" + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                                }
                                else
                                    if (Int32.TryParse(arr[i], out int n))
                                    {
                                        strnum = @"num=" + n.ToString();
                                        com = com + @" " + strnum;
                                    }
                                    else
                                    {
                                        stropt = @"opt=" + arr[i];
                                        com = com + @" " + stropt;
                                    }
                            }
                        }
                        // Closing empty opt=; example result "pt=0,0,0 num=3000 num=45 opt=".
                        com = com + @" opt=";
                        McContext.ShowNotification(com);
                        McContext.TestExecuteCommand("SPCIRCCLINE", com);
                        testSet.handleCheckFull(@"Объекты", param, ids);
                    }
                    else
                    {
                        McContext.ShowNotification(@"Не указаны цуентр, радиус и угол");
                    }

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
            testSet.testCheck();


        }

        [CommandMethod(T_AXIS_CLINEORIENT, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory | CommandFlags.NoInternalLock)]
        public void test_T_AXIS_CLINEORIENT()
        {

            // Columns for the orientation-marker test: Основа names the axis and Построения gives
            // one input.
            string[] strings = new string[] { @"Стек", @"Основа", @"Построения", @"Объекты", @"Образец" };


            testSet = new Common("", strings, T_AXIS_CLINEORIENT);

            foreach (var param in testSet.List)
            {

                testSet.showRow();
                try
                {
                    // Both Построения and Основа must be filled, or the row is only reported.
                    if (param.Value["Построения"].Length != 0 && param.Value["Основа"].Length != 0)
                    {
                        var ids = Test.GetIds();
                        string com = @"";
                        string obj = param.Value["Основа"];

                        // The Основа cell is used verbatim as the obj= value.
                        com = @"obj=" + obj;
                        string val = param.Value["Построения"];

                        // Only a value of two or more characters adds a token: a "0x" reference
                        // becomes pt= and anything else num=. A one-character value adds nothing,
                        // leaving just "obj=... opt=".
                        if (val.Length > 1)
                        {
                            if (val[0] == '0' && val[1] == 'x')
                            {
                                Point3d pt = TestTool.Test.getPositionFromPoint(val);
                                var str = pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                                com = com + @" " + "pt=" + str;
                            }
                            else
                                com = com + @" " + "num=" + val;
                        }
                        // The string ends with an empty opt= token, as in the other axis tests.
                        com = com + @" " + "opt=";
                        McContext.ShowNotification(com);
                        McContext.TestExecuteCommand("spclineorient", com);

                        testSet.handleCheckFull(@"Объекты", param, ids);

                    }
                    else
                    {
                        McContext.ShowNotification(@"Не указаны основа и построения");
                    }


                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
            testSet.testCheck();


        }

        [CommandMethod(T_AXIS_SPSEPARATEMARKERS, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory |CommandFlags.NoInternalLock)]
        public void test_T_AXIS_SPSEPARATEMARKERS()
        {

            // Only the object list feeds this command.
            string[] strings = new string[] { @"Стек", @"Объекты", @"Образец" };
            testSet = new Common("", strings, T_AXIS_SPSEPARATEMARKERS);

            foreach (var param in testSet.List)
            {
                
             
                testSet.showRow();
                try
                {
                    if (param.Value["Объекты"].Length != 0)
                    {
                        var ids = Test.GetIds();
                        // The ';'-separated cell becomes a single comma-joined objset= token.
                        // Example: "a;b;c" gives "objset=a,b,c", one item gives "objset=a", and
                        // "a;;b" keeps the empty slot as "objset=a,,b".
                        string com = @"objset=";
                        var arr = param.Value["Объекты"].Split(';');
                        for (int i = 0; i < arr.Length; i++)
                        {
                            com = com + arr[i];
                            // A comma follows every item except the last, so the token never ends
                            // with a separator.
                            if (i != (arr.Length - 1))
                                com = com + @",";
                        }
            
                        McContext.ShowNotification(com);
                        McContext.TestExecuteCommand("spseparatemarkers", com);
                        testSet.handleCheckFull(@"Объекты", param, ids);
                      
                    }
                    else
                    { McContext.ShowNotification(@"Не указаны объекты"); }
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
            testSet.testCheck();


        }

        [CommandMethod(T_AXIS_SIMILARCLINE, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory | CommandFlags.NoInternalLock)]
        public void test_T_AXIS_SIMILARCLINE()
        {

            string[] strings = new string[] { @"Стек", @"Основа", @"Построения", @"Объекты", @"Образец" };


            // Column list matches the orientation test, but Построения may hold several
            // ';'-separated items here.
            testSet = new Common("Объекты", strings, T_AXIS_SIMILARCLINE);

            foreach (var param in testSet.List)
            {
    
                testSet.showRow();
                try
                {
                    // Both Основа and Построения are required.
                    if (param.Value["Основа"].Length != 0 && param.Value["Построения"].Length != 0)
                    {
                        var ids = Test.GetIds();
                        string com = @"";
                        string obj = param.Value["Основа"];

                        com = @"obj=" + obj;
                        // Each item becomes pt= for a "0x" reference and num= otherwise; no opt=
                        // tokens come from the cell. Example: a "0x" reference followed by 1500
                        // gives "obj=X pt=... num=1500 opt=".
                        var arr = param.Value["Построения"].Split(';');
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (arr[i][0] == '0' && arr[i][1] == 'x')
                            {
                                Point3d pt = TestTool.Test.getPositionFromPoint(arr[i]);
                                var str = pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                                com = com + @" " + "pt=" + str;
                            }
                            else
                            {
                                string val = arr[i];
                                com = com + @" " + "num=" + val;
                            }
                        }
                        // The same empty closing opt= token as the other axis commands.
                        com = com + @" " + "opt=";
                        McContext.ShowNotification(com);
                        McContext.TestExecuteCommand("spsimilarcline", com);
                        testSet.handleCheckFull(@"Объекты", param, ids);

                    }
                    else
                    {
                        McContext.ShowNotification(@"Не указаны основа и построения");
                    }


                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
            testSet.testCheck();


        }

        [CommandMethod(T_AXIS_CLINE, CommandFlags.NoCheck | CommandFlags.NoUndoMarker |
          CommandFlags.NoBlockEditor | CommandFlags.NoHistory |CommandFlags.NoInternalLock)]
        public void test_T_AXIS_CLINE()
        {
            // Columns for the single-axis dialog test; most of them drive the Отдельная ось window
            // rather than the command string.
            string[] strings = new string[] { @"Стек", @"Построение", @"Имя", @"Размерная цепь", @"Группировать размеры",
                @"Общий размер", @"Обозначение пикетажа", @"ПК/КМ", @"Номер", @"Расстояние1", @"Расстояние2", @"Объекты", @"Образец" };
            testSet = new Common(@"Объекты", strings, T_AXIS_CLINE);
            foreach (var param in testSet.List)
            {
                
                
                testSet.showRow();
                try
                {
                    // Only Построение is required; every dialog cell may be empty.
                    if (param.Value["Построение"].Length != 0)
                    {
                        var wset = testSet.DataList;
                        var ids = Test.GetIds();
                        wset.Clear();
                        // Стек is split on ';' and only its first part is passed to zoom, before
                        // any dialog entry is queued.
                        var arrs = param.Value["Стек"].Split(';');
                        TestTool.Test.zoom(arrs[0]);
                        string name = param.Value["Имя"];
                        // The name entry is queued even when Имя is empty, which types nothing
                        // into the rich-edit box.
                        wset.Add(@"w Отдельная ось/#32770/0/go>/RICHEDIT/0/st" + name);
                        // A checkbox is clicked when its cell is not an integer or equals 0, and
                        // any other integer leaves it alone. Examples: "" gives a click, "0" gives
                        // a click, "1" gives none. Clicks are queued in the order Размерная цепь,
                        // Общий размер, Группировать размеры, Обозначение пикетажа, which is not
                        // the column order.
                        if (!Int32.TryParse(param.Value["Размерная цепь"], out int val))
                        { wset.Add(@"w Отдельная ось/#32770/0/go>Размерная цепь/Button/0/bc0"); }
                        else
                        {
                            if (val == 0)
                                wset.Add(@"w Отдельная ось/#32770/0/go>Размерная цепь/Button/0/bc0");
                        }
                        // val is reused; each TryParse overwrites it, so no value carries over
                        // from one checkbox to the next.
                        if (!Int32.TryParse(param.Value["Общий размер"], out val))
                        { wset.Add(@"w Отдельная ось/#32770/0/go>Общий размер/Button/0/bc0"); }
                        else
                        {
                            if (val == 0)
                                wset.Add(@"w Отдельная ось/#32770/0/go>Общий размер/Button/0/bc0");
                        }
                        if (!Int32.TryParse(param.Value["Группировать размеры"], out val))
                        { wset.Add(@"w Отдельная ось/#32770/0/go>Группировать размеры/Button/0/bc0"); }
                        else
                        {
                            if (val == 0)
                                wset.Add(@"w Отдельная ось/#32770/0/go>Группировать размеры/Button/0/bc0");
                        }
                        if (!Int32.TryParse(param.Value["Обозначение пикетажа"], out val))
                        { wset.Add(@"w Отдельная ось/#32770/0/go>Обозначение пикетажа/Button/0/bc0"); }
                        else
                        {
                            if (val == 0)
                                wset.Add(@"w Отдельная ось/#32770/0/go>Обозначение пикетажа/Button/0/bc0");
                        }
                        // Text fields are filled only from non-empty cells: ПК/КМ goes to the edit
                        // inside combo box 1, and Расстояние1 and Расстояние2 go to edit boxes 2
                        // and 3.
                        var s = param.Value["ПК/КМ"];
                        if (s != "")
                        { wset.Add(@"w Отдельная ось/#32770/0/go>/ComboBox/1/go>/Edit/0/st" + s); }
                        var ds1 = param.Value["Расстояние1"];
                        if (ds1 != "")
                        { wset.Add(@"w Отдельная ось/#32770/0/go>/Edit/2/st" + ds1); }
                        var ds2 = param.Value["Расстояние2"];
                        if (ds2 != "")
                        { wset.Add(@"w Отдельная ось/#32770/0/go>/Edit/3/st" + ds2); }
                        // ОК is queued after every field entry, so all values are entered before
                        // the dialog is confirmed.
                        wset.Add(@"w Отдельная ось/#32770/0/go>ОК/Button/0/bc0");

                        // Each Построение item becomes pt= for a "0x" reference and opt= for
                        // anything else; this command gets no num= tokens, so "100" is sent as
                        // opt=100. Every token is prefixed with a space, so the string starts with
                        // one.
                        var arr = param.Value["Построение"].Split(';');
                        string com = @"";
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (arr[i][0] == '0' && arr[i][1] == 'x')
                            {
                                Point3d pt = TestTool.Test.getPositionFromPoint(arr[i]);
                                var str = pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.');
                                com = com + @" " + "pt=" + str;
                            }
                            else
                                com = com + @" " + "opt=" + arr[i];
                        }
                        // Queued last, after the dialog's ОК press.
                        wset.Add(cStr + ESC);
                        McContext.ShowNotification(com);
                        Test.ExecuteCommand(@"spcline", com, wset);

                        // Checks the Объекты cell against the ids read before the command, as in
                        // every other test.
                        testSet.handleCheckFull(@"Объекты", param, ids);

                    }
                    else
                    {
                        McContext.ShowNotification(@"Не указано построение");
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

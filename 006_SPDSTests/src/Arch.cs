/*
 * Registers session-level test commands that each drive one architectural drawing command from a
 * table of test rows held by Common. Every test follows the same order. It builds Common with its
 * column set and test name, then does the following for each row: call showRow, skip the row if a
 * required column is empty, snapshot existing ids with GetIds, build an option/point/object
 * script, show it, run it with McContext.TestExecuteCommand, and pass the row and snapshot to
 * handleCheckFull. Exceptions go to falseTestRun, and testCheck runs once after the loop. Points
 * are resolved with getPositionFromPoint and written with dots as decimal separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using TestTool;

namespace SPDSTests
{
    /// <summary>
    /// Holds the test methods; each CommandMethod attribute binds one command name to one method,
    /// and all of them share the testSet field.
    /// </summary>
    public class Arch
    {
        /// <summary>
        /// Test names passed to Common as its third argument; each test method passes the constant
        /// that matches its own command name.
        /// </summary>
        private const string T_ARCH = "T_ARCH";
        private const string T_ARCH_ROOM = "T_ARCH_ROOM";
        private const string T_ARCH_WALLADD = "T_ARCH_WALLADD";
        private const string T_ARCH_POLYWALLADD = "T_ARCH_POLYWALLADD"; 
        private const string T_ARCH_WALLCONV = "T_ARCH_WALLCONV";
        private const string T_ARCH_WALLMODCONV = "T_ARCH_WALLMODCONV";
        private const string T_ARCH_WALLBREAK = "T_ARCH_WALLBREAK";
        private const string T_ARCH_WALLJOIN = "T_ARCH_WALLJOIN";
        private const string T_ARCH_WALLCORNER = "T_ARCH_WALLCORNER";
        private const string T_ARCH_WINDOWADD = "T_ARCH_WINDOWADD";
        private const string T_ARCH_DOORADD = "T_ARCH_DOORADD";
        private const string T_ARCH_COLUMNADD = "T_ARCH_COLUMNADD";
        private const string T_ARCH_OBJECTADD = "T_ARCH_OBJECTADD";
        private const string T_ARCH_WALLMODADD = "T_ARCH_WALLMODADD";
        private const string T_ARCH_STAIRADD = "T_ARCH_STAIRADD";
        const string cStr = "c ";
        const string wStr = "w ";
        const string sStr = "s ";
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";
        /// <summary>
        /// Assigned at the start of every test method and used for every row of that test's loop;
        /// the next test that runs replaces it.
        /// </summary>
        Common testSet;

        /// <summary>
        /// Only prints the numbered list of the fourteen test commands as notifications; it runs
        /// none of them.
        /// </summary>
        [CommandMethod("T_ARCH", CommandFlags.Session)]
        public void test()
        {
            McContext.ShowNotification("001 T_ARCH_COLUMNADD - Создание колонны");
            McContext.ShowNotification("002 T_ARCH_DOORADD - Создание двери");
            McContext.ShowNotification("003 T_ARCH_OBJECTADD - Создание объекта плана");
            McContext.ShowNotification("004 T_ARCH_POLYWALLADD - Создание полигональной стены");
            McContext.ShowNotification("005 T_ARCH_ROOM - Создание помещения");
            McContext.ShowNotification("006 T_ARCH_STAIRADD - Создание лестницы");
            McContext.ShowNotification("007 T_ARCH_WALLADD - Создание стены");
            McContext.ShowNotification("008 T_ARCH_WALLBREAK - Разбить стену");
            McContext.ShowNotification("009 T_ARCH_WALLCONV - Преобразовывание в стену");
            McContext.ShowNotification("010 T_ARCH_WALLCORNER - Сформировать угол");
            McContext.ShowNotification("011 T_ARCH_WALLJOIN - Объеденить стены");
            McContext.ShowNotification("012 T_ARCH_WALLMODADD - Создание модификатора");
            McContext.ShowNotification("013 T_ARCH_WALLMODCONV - Преобразование в модификатор стены");
            McContext.ShowNotification("014 T_ARCH_WINDOWADD - Создание окна");
        }

        [CommandMethod("T_ARCH_COLUMNADD", CommandFlags.Session)]
        public void test_T_ARCH_COLUMNADD()
        {

            // Column names of the test table handed to Common; this method itself reads only Угол
            // and Точка вставки from each row.
            string[] strSet = new string[5] { "Угол","Точка вставки", 
                                                 "Объекты", "Количество объектов", "Образец" };
            // The first argument, Объекты, is the same column name later passed to handleCheckFull
            // for every row.
            testSet = new Common("Объекты", strSet, T_ARCH_COLUMNADD);

            foreach (Param row in testSet.List)
            {
                // Called once per row before any validation, so rows that are skipped below are
                // still shown.
                testSet.showRow();
                try
                {
                    // Both points are required; a row missing either is reported and skipped with
                    // continue, so it reaches neither handleCheckFull nor falseTestRun.
                    if ((row.Value["Точка вставки"].Length == 0) || (row.Value["Угол"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны координаты");
                        continue;
                    }
                    // The id snapshot must be taken before TestExecuteCommand so handleCheckFull
                    // receives the state the command started from; taken afterwards it would
                    // already include the new objects.
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    Point3d pt = TestTool.Test.getPositionFromPoint(row.Value["Угол"]);
                    // Formatting must not depend on the current culture's decimal comma: under a
                    // culture that writes 12.5 as "12,5", the Replace turns it into "12.5", so
                    // X=12.5, Y=0, Z=-3 becomes "12.5,0,-3", keeping commas only as coordinate
                    // separators.
                    string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," +
                                    pt.Z.ToString().Replace(',', '.');
                    // The corner point follows the opt=У token; the whole script is one string of
                    // space-separated tokens.
                    comm += " opt=У pt=" + strPt + " ";
                    pt = TestTool.Test.getPositionFromPoint(row.Value["Точка вставки"]);
                    strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," +
                                    pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt;
                    // An empty opt= token is appended after the insertion point, so the command
                    // receives an option with no value as its last input.
                    comm += " opt=";
                    
                    McContext.ShowNotification(comm);
                    // The notified text and the executed text are the same string, so the
                    // notification shows exactly what the command receives.
                    McContext.TestExecuteCommand("spcolumnadd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    // Any exception from point parsing, execution or checking is reported through
                    // falseTestRun, and the loop moves on, so one failing row does not stop the
                    // remaining rows.
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            // Runs once after all rows, including when every row was skipped or failed.
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_STAIRADD", CommandFlags.Session)]
        public void test_T_ARCH_STAIRADD()
        {

            // Column names for the stair test; Напрявляющая is read as a yes/no answer and
            // Построения as a list of points.
            string[] strSet = new string[5] {"Напрявляющая","Построения", 
                                                 "Объекты", "Количество объектов", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_STAIRADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Only the construction points are required; an empty Напрявляющая just leaves
                    // out the answer.
                    if (row.Value["Построения"].Length == 0)
                    {
                        McContext.ShowNotification("Не указаны координаты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    // Every semicolon-separated token is taken as a point, in table order; for
                    // "p1;p2" the script gets " pt=x1,y1,z1  pt=x2,y2,z2 ", each point token
                    // wrapped in spaces.
                    var arr = row.Value["Построения"].Split(';');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        Point3d pt = TestTool.Test.getPositionFromPoint(arr[i]);
                        string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                        "," + pt.Z.ToString().Replace(',', '.');	
                        comm += " pt=" + strPt + " ";
                    }
                    // This empty opt= always sits between the last point and the direction answer.
                    comm += " opt=";

                    var drct = row.Value["Напрявляющая"];
                    // Only the exact values Да and Нет add an answer (Y or N); any other value
                    // leaves the script ending in opt=.
                    if (drct == "Да")
                    {
                        comm += " opt=Y";
                    }
                    else if (drct == "Нет")
                    {
                        comm += " opt=N";
                    }

                    McContext.ShowNotification(comm);
                    McContext.TestExecuteCommand("spstairadd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_DOORADD", CommandFlags.Session)]
        public void test_T_ARCH_DOORADD()
        {

            // Column names for the door test; the base object and two points are required per row.
            string[] strSet = new string[6] { "Основа","Точка отсчета", "Точка вставки", 
                                                 "Объекты", "Количество объектов", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_DOORADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // All three inputs are required; missing any one skips the row with a
                    // notification.
                    if ((row.Value["Точка вставки"].Length == 0) || (row.Value["Точка отсчета"].Length == 0) || (row.Value["Основа"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны координаты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    var objId = row.Value["Основа"];
                    // Plain assignment starts the script; the order is opt=П, the base object,
                    // opt=Т, the reference point, then the insertion point.
                    comm = " opt=П ";
                    // The base object value is inserted exactly as written in the table, with no
                    // conversion.
                    comm += " obj=" + objId;
                    comm += " opt=Т ";
                    // The reference point is resolved and written before the insertion point,
                    // matching the token order above.
                    Point3d pt = TestTool.Test.getPositionFromPoint(row.Value["Точка отсчета"]);
                    string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt + " ";
                    pt = TestTool.Test.getPositionFromPoint(row.Value["Точка вставки"]);
                    strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt + " ";
                    McContext.ShowNotification(comm);
                    // The script is executed with spdooradd; the later tests for windows and wall
                    // modifiers send the same token sequence to their own commands.
                    McContext.TestExecuteCommand("spdooradd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_OBJECTADD", CommandFlags.Session)]
        public void test_T_ARCH_OBJECTADD()
        {

            // Column names for the plan-object test, handed to Common along with the test name.
            string[] strSet = new string[7] { "Угол", "Точка вставки", 
                                                 "Объекты", "Количество объектов", "Количество объектов", "Образец", "Образец параметров" };
            testSet = new Common("Объекты", strSet, T_ARCH_OBJECTADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the corner point and the insertion point are required.
                    if ((row.Value["Точка вставки"].Length == 0) || (row.Value["Угол"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны координаты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    Point3d pt = TestTool.Test.getPositionFromPoint(row.Value["Угол"]);
                    string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," +
                                    pt.Z.ToString().Replace(',', '.');
                    comm += " opt=У pt=" + strPt + " ";
                    pt = TestTool.Test.getPositionFromPoint(row.Value["Точка вставки"]);
                    strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," +
                                    pt.Z.ToString().Replace(',', '.');
                    // Unlike the column test, no trailing opt= follows, so the script ends with
                    // the insertion point.
                    comm += " pt=" + strPt;

                    McContext.ShowNotification(comm);
                    // Executed with spobjectadd using the same corner-then-insertion token layout
                    // as the column test.
                    McContext.TestExecuteCommand("spobjectadd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_POLYWALLADD", CommandFlags.Session)]
        public void test_T_ARCH_POLYWALLADD()
        {

            // Column names for the polygonal wall test; Построение mixes points and options in one
            // list.
            string[] strSet = new string[4] { "Построение", 
                                                 "Объекты", "Количество объектов", "Образец"};
            testSet = new Common("Объекты", strSet, T_ARCH_POLYWALLADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // A row with no construction tokens is skipped.
                    if (row.Value["Построение"].Length == 0)
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    // Tokens containing 0x anywhere are resolved as points; all others are passed
                    // verbatim as option values, keeping table order. For "0x1;A;0x2" the script
                    // is " pt=… opt=A pt=…".
                    var arr = row.Value["Построение"].Split(';');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (arr[i].Contains("0x"))
                        {
                            Point3d pt = TestTool.Test.getPositionFromPoint(arr[i]);
                            string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                            "," + pt.Z.ToString().Replace(',', '.');
                            comm += " pt=" + strPt;
                        }
                        else
                        {
                            comm += " opt=" + arr[i];
                        }
                    }
                    McContext.ShowNotification(comm);

                    // No trailing opt= is added here; the script ends with the last construction
                    // token.
                    McContext.TestExecuteCommand("sppolywalladd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_ROOM", CommandFlags.Session)]
        public void test_T_ARCH_ROOM()
        {

            // Column names for the room test; Тип selects the first option token.
            string[] strSet = new string[4] { "Тип", "Построение", 
                                                 "Объекты", "Образец"};
            testSet = new Common("Объекты", strSet, T_ARCH_ROOM);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the type and the construction list are required.
                    if ((row.Value["Построение"].Length == 0) || (row.Value["Тип"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны тип и объекты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    var objId = row.Value["Тип"];
                    // Тип values 1, 2, 3, 0 and 5 each map to one option token; any other value,
                    // such as 4, adds nothing, and the script then starts directly with the
                    // construction tokens.
                    switch (objId)
                    {
                        case "1":
                            // comm is still empty here, so the first token carries no leading
                            // space.
                            comm += "opt=поЛная";
                            break;
                        case "2":
                            comm += "opt=пРямоугольник";
                            break;
                        case "3":
                            comm += "opt=Контур";
                            break;
                        case "0":
                            comm += "opt=Чистая";
                            break;
                        case "5":
                            comm += "opt=Полилиния"; ;
                            break;
                    }

                    var arr = row.Value["Построение"].Split(';');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // Here 0x must be the first two characters, checked only after confirming
                        // the length, so a token such as A0x is sent as an option, whereas the
                        // polygonal wall test would resolve it as a point.
                        if (arr[i].Length > 1 && arr[i][0] == '0' && arr[i][1] == 'x')
                        {
                            Point3d pt = TestTool.Test.getPositionFromPoint(arr[i]);
                            string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                            "," + pt.Z.ToString().Replace(',', '.');
                            comm += " pt=" + strPt;
                        }
                        else
                        {
                            comm += " opt=" + arr[i];
                        }
                    }
                    // An empty opt= closes the script after the construction tokens.
                    comm += " opt=";
                    McContext.ShowNotification(comm);

                    McContext.TestExecuteCommand("sproom", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLADD", CommandFlags.Session)]
        public void test_T_ARCH_WALLADD()
        {

            // Column names for the wall test; Построение holds points and options separated by
            // semicolons.
            string[] strSet = new string[4] { "Стек", "Построение", 
                                                 "Объекты","Образец"};
            testSet = new Common("Объекты", strSet, T_ARCH_WALLADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // A row without construction tokens is skipped before any ids are captured.
                    if (row.Value["Построение"].Length == 0)
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    var arr = row.Value["Построение"].Split(';');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // Tokens of one character or less cannot start with 0x, so they go
                        // straight to opt=; this also keeps the arr[i][1] index in range.
                        if (arr[i].Length > 1)
                        {
                            // A token of two or more characters is a point only when it begins
                            // with 0x; otherwise it is an option value.
                            if (arr[i][0] == '0' && arr[i][1] == 'x')
                            {
                                Point3d pt = TestTool.Test.getPositionFromPoint(arr[i]);
                                string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                                "," + pt.Z.ToString().Replace(',', '.');
                                comm += " pt=" + strPt;
                            }
                            else
                            {
                                comm += " opt=" + arr[i];
                            }
                        }
                        else
                        {
                            comm += " opt=" + arr[i];
                        }
                    }
                    
                    // Two empty opt= tokens follow the construction tokens before execution.
                    comm += " opt=";
                    
                    comm += " opt=";
                    
                    McContext.ShowNotification(comm);

                    // Executed with spwalladd; the row is then checked against the id snapshot.
                    McContext.TestExecuteCommand("spwalladd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLBREAK", CommandFlags.Session)]
        public void test_T_ARCH_WALLBREAK()
        {

            // Column names for the wall break test; the base object and break point are required.
            string[] strSet = new string[5] { "Стек", "Основа", "Точка разбиения",
                                                 "Объекты","Образец"};
            testSet = new Common("Объекты", strSet, T_ARCH_WALLBREAK);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the break point and the base object must be present.
                    if ((row.Value["Точка разбиения"].Length == 0) || (row.Value["Основа"].Length == 0))
                    {
                        McContext.ShowNotification("Не указан объект или координата");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();

                    var objId = row.Value["Основа"];
                    var strid = "";
                    var point = row.Value["Точка разбиения"];
                    Point3d pt = TestTool.Test.getPositionFromPoint(point);
                    string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    // This script joins object and point with a comma, not a space: base X and
                    // point 1,2,0 give obj=X,pt=1,2,0.
                    strid = "obj=" + objId +
                               ",pt=" + strPt;

                    McContext.ShowNotification(strid);

                    // Executed with spwallbreak using the comma-joined script.
                    McContext.TestExecuteCommand("spwallbreak", strid);

                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLCONV", CommandFlags.Session)]
        public void test_T_ARCH_WALLCONV()
        {

            // Column names for converting an object into a wall.
            string[] strSet = new string[5] { "Стек", "Основа", 
                                                 "Объекты", "Количество объектов", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_WALLCONV);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Only the base object is required.
                    if (row.Value["Основа"].Length == 0)
                    {
                        McContext.ShowNotification("Не указан объект");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();

                    var objId = row.Value["Основа"];
                    var strid = "";
                    strid = " obj=" + objId;

                    // opt=N is appended after the object on every row; the table has no column
                    // that changes it.
                    strid += " opt=N";

                    McContext.ShowNotification(strid);

                    // Executed with spwallconv.
                    McContext.TestExecuteCommand("spwallconv", strid);

                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLCORNER", CommandFlags.Session)]
        public void test_T_ARCH_WALLCORNER()
        {

            // Column names for the corner test; two objects are required per row.
            string[] strSet = new string[5] { "Стек", "Объект1","Объект2",
                                                 "Объекты", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_WALLCORNER);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both objects must be present, or the row is skipped.
                    if ((row.Value["Объект1"].Length == 0) || (row.Value["Объект2"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();

                    var objId1 = row.Value["Объект1"];
                    var objId2 = row.Value["Объект2"];
                    var strid = "";
                    // Objects are sent in table order, Объект1 first, separated by a space.
                    strid = "obj=" + objId1 + " obj=" + objId2;

                    McContext.ShowNotification(strid);

                    // Executed with spwallcorner.
                    McContext.TestExecuteCommand("spwallcorner", strid);

                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLJOIN", CommandFlags.Session)]
        public void test_T_ARCH_WALLJOIN()
        {

            // Column names for the wall join test, laid out as in the corner test.
            string[] strSet = new string[5] { "Стек", "Объект1","Объект2",
                                                 "Объекты", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_WALLJOIN);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both objects must be present, or the row is skipped.
                    if ((row.Value["Объект1"].Length == 0) || (row.Value["Объект2"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();

                    var objId1 = row.Value["Объект1"];
                    var objId2 = row.Value["Объект2"];
                    var strid = "";
                    // Same two-object script as the corner test; only the executed command
                    // differs.
                    strid = "obj=" + objId1 + " obj=" + objId2;

                    McContext.ShowNotification(strid);

                    // Executed with spwalljoin.
                    McContext.TestExecuteCommand("spwalljoin", strid);

                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLMODADD", CommandFlags.Session)]
        public void test_T_ARCH_WALLMODADD()
        {

            // Column names for the wall modifier test; the base object and two points are
            // required.
            string[] strSet = new string[7] {"Стек", "Основа","Точка отсчета", "Точка вставки", 
                                                 "Объекты", "Количество объектов", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_WALLMODADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // All three inputs are required; missing any one skips the row.
                    if ((row.Value["Точка вставки"].Length == 0) || (row.Value["Точка отсчета"].Length == 0) || (row.Value["Основа"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны координаты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    var objId = row.Value["Основа"];
                    // Token order matches the door test: opt=П, base object, opt=Т, reference
                    // point, insertion point.
                    comm = " opt=П ";
                    comm += " obj=" + objId;
                    comm += " opt=Т ";
                    // The reference point is resolved first, then the insertion point, in the
                    // order the script needs.
                    Point3d pt = TestTool.Test.getPositionFromPoint(row.Value["Точка отсчета"]);
                    string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt + " ";
                    pt = TestTool.Test.getPositionFromPoint(row.Value["Точка вставки"]);
                    strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt + " ";;
                    McContext.ShowNotification(comm);
                    // Executed with spwallmodadd.
                    McContext.TestExecuteCommand("spwallmodadd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WALLMODCONV", CommandFlags.Session)]
        public void test_T_ARCH_WALLMODCONV()
        {

            // Column names for converting objects into wall modifiers; Объекты преобразования is a
            // semicolon-separated list.
            string[] strSet = new string[5] { "Стек", "Объекты преобразования","Основа",
                                                 "Объекты", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_WALLMODCONV);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the objects to convert and the base must be present.
                    if ((row.Value["Объекты преобразования"].Length == 0) || (row.Value["Основа"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны объекты и основа");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();

                    var objId1 = row.Value["Основа"];
                    // The base goes first in one comma-joined set: base A with objects "B;C" gives
                    // objset=A,B,C.
                    var arr = row.Value["Объекты преобразования"].Split(';');
                    var strid = "";
                    strid = "objset=" + objId1;
                    for (int i = 0; i < arr.Length; i++)
                    {
                        strid += "," + arr[i];
                    }
                    
                    McContext.ShowNotification(strid);

                    // Executed with spwallmodconv.
                    McContext.TestExecuteCommand("spwallmodconv", strid);

                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }

        [CommandMethod("T_ARCH_WINDOWADD", CommandFlags.Session)]
        public void test_T_ARCH_WINDOWADD()
        {

            // Column names for the window test; the base object and two points are required.
            string[] strSet = new string[7] {"Стек","Основа","Точка отсчета", "Точка вставки", 
                                                 "Объекты", "Количество объектов", "Образец" };
            testSet = new Common("Объекты", strSet, T_ARCH_WINDOWADD);

            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // All three inputs are required; missing any one skips the row.
                    if ((row.Value["Точка вставки"].Length == 0) || (row.Value["Точка отсчета"].Length == 0) || (row.Value["Основа"].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны координаты");
                        continue;
                    }
                    var idbefore = TestTool.Test.GetIds();
                    string comm = "";
                    var objId = row.Value["Основа"];
                    // Token order matches the door test: opt=П, base object, opt=Т, reference
                    // point, insertion point.
                    comm = " opt=П ";
                    comm += " obj=" + objId;
                    comm += " opt=Т ";
                    // The reference point is resolved first, then the insertion point.
                    Point3d pt = TestTool.Test.getPositionFromPoint(row.Value["Точка отсчета"]);
                    string strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt + " ";
                    pt = TestTool.Test.getPositionFromPoint(row.Value["Точка вставки"]);
                    strPt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') +
                                    "," + pt.Z.ToString().Replace(',', '.');
                    comm += " pt=" + strPt + " ";;
                    McContext.ShowNotification(comm);
                    // Executed with spwindowadd, then checked against the id snapshot like every
                    // other test.
                    McContext.TestExecuteCommand("spwindowadd", comm);
                    testSet.handleCheckFull("Объекты", row, idbefore);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                    continue;
                }
            }
            testSet.testCheck();
        }
    }
}

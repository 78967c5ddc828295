/*
 * Drives automated tests of the weld commands mcfix, mcweld, mcwleg, mcwj and mcedgepreparation,
 * each test registered as its own command, in three styles. Plain variants build one token script
 * for McContext.TestExecuteCommand. _MCAD variants build objects through the API and hand them to
 * Common.addObject. _EX variants fill the table's DataList with prefixed input lines for
 * TestTool.Test.ExecuteCommand. Every test builds a Common table, then per row marks it, snapshots
 * the drawing's object ids, acts and calls handleCheck1; exceptions go to falseTestRun, and
 * testCheck runs once after the loop. The static A, B, C fields carry LineEquation's result to its
 * caller.
 */
using System;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;

using Pelvira.AplicationServices;

using System.Collections.Generic;

using TestTool;

namespace SymbolsTests
{
    /// <summary>
    /// Instance test methods each assign testSet at their start and use it until their loop ends,
    /// so a command's table lives only until the next command replaces it.
    /// </summary>
    public class Weld
    {
        /// <summary>
        /// Each constant is both the command name registered by a CommandMethod attribute and the
        /// third argument given to Common, so renaming one changes both.
        /// </summary>
        private const string T_WELD_CREATE = "T_WELD_CREATE";
        private const string T_WELD_CREATE_FIX = "T_WELD_CREATE_FIX";
        private const string T_WELD_CREATE_WELD = "T_WELD_CREATE_WELD";
        private const string T_WELD_CREATE_WLEG = "T_WELD_CREATE_WLEG";
        private const string T_WELD_CREATE_WJ = "T_WELD_CREATE_WJ";
        private const string T_WELD_CREATE_EDGEPREPARATION = "T_WELD_CREATE_EDGEPREPARATION";

        /// <summary>
        /// These names register variants that build entities through the object API instead of
        /// scripting the interactive command.
        /// </summary>
        private const string T_WELD_CREATE_FIX_MCAD = "T_WELD_CREATE_FIX_MCAD";
        private const string T_WELD_CREATE_WELD_MCAD = "T_WELD_CREATE_WELD_MCAD";
        private const string T_WELD_CREATE_WLEG_MCAD = "T_WELD_CREATE_WLEG_MCAD";
        private const string T_WELD_CREATE_WJ_MCAD = "T_WELD_CREATE_WJ_MCAD";
        private const string T_WELD_CREATE_EDGEPREPARATION_MCAD = "T_WELD_CREATE_EDGEPREPARATION_MCAD";

        /// <summary>
        /// These names register variants that feed the interactive command a list of input lines
        /// through TestTool.Test.ExecuteCommand.
        /// </summary>
        private const string T_WELD_CREATE_FIX_EX = "T_WELD_CREATE_FIX_EX";
        private const string T_WELD_CREATE_WELD_EX = "T_WELD_CREATE_WELD_EX";
        private const string T_WELD_CREATE_WLEG_EX = "T_WELD_CREATE_WLEG_EX";
        private const string T_WELD_CREATE_WJ_EX = "T_WELD_CREATE_WJ_EX";
        private const string T_WELD_CREATE_EDGEPREPARATION_EX = "T_WELD_CREATE_EDGEPREPARATION_EX";

        /// <summary>
        /// Prefix of the DataList lines that carry coordinates or raw trajectory items; the "w "
        /// lines are written out as literals where they are added.
        /// </summary>
        private const string cStr = "c ";
        private const string wStr = "w ";
        private const string sStr = "s ";

        /// <summary>
        /// Brace-wrapped key names; ENT ends each coordinate line in the _EX variants.
        /// </summary>
        private const string ENT = "{ENTER}";
        private const string LEFT = "{Left}";
        private const string ESC = "{ESC}";

        /// <summary>
        /// Coefficients of the line A*x + B*y + C = 0 from the latest LineEquation call; they are
        /// static and shared, so a second call overwrites the first, and callers copy them out in
        /// between.
        /// </summary>
        private static Double A, B, C;
        /// <summary>
        /// Table of the command now running; each test method replaces it before iterating.
        /// </summary>
        private Common testSet;

        /// <summary>
        /// Fills A, B, C so that both points satisfy A*x + B*y + C = 0, using only X and Y: A is
        /// the Y difference, B the negated X difference, and C equals -x1*A - y1*B written another
        /// way. Example: (0,0) and (2,2) give A = 2, B = -2, C = 0; (0,2) and (2,0) give A = -2, B
        /// = -2, C = 4. Two equal points give A = B = C = 0.
        /// </summary>
        public static void LineEquation (Point3d point1, Point3d point2)
        {
            A = point2.Y - point1.Y;
            B = point1.X - point2.X;
            C = -point1.X * A + point1.Y * (point2.X - point1.X);
        }

        /// <summary>
        /// Solves both line equations by Cramer's rule: the denominator is the determinant a1*b2 -
        /// b1*a2, and cx, cy are the determinants with -c1 and -c2 put in. For LineEquation's
        /// example lines (2,-2,0) and (-2,-2,4): denominator -8, cx -8, cy -8, so the crossing is
        /// (1,1). Parallel or coincident lines give a zero denominator, and double division then
        /// yields infinity or NaN instead of throwing. Z keeps whatever the new Point3d holds.
        /// </summary>
        public static Point3d CrossingPoint(Double a1, Double b1, Double c1, Double a2, Double b2, Double c2)
        {
            Point3d result1 = new Point3d();
             Double znamenatel = a1 * b2 - b1 * a2;
            Double cx = -c1 * b2 + b1 * c2;
            Double cy = -a1 * c2 + c1 * a2;
            Double x = cx / znamenatel;
            Double y = cy / znamenatel;            
            result1.X = x;
            result1.Y = y;
            return result1; // найденные координаты точки пересечения
        }
        #region T_WELD_CREATE
        /// <summary>
        /// Static command that only posts five notification lines, one per sub-test name with the
        /// same status text; it runs none of the tests.
        /// </summary>
        [CommandMethod(T_WELD_CREATE, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public static void TEST_WELD_CREATE()
        {
            McContext.ShowNotification("001 T_WELD_CREATE_FIX - Нет. ");
            McContext.ShowNotification("002 T_WELD_CREATE_WELD - Нет. ");
            McContext.ShowNotification("003 T_WELD_CREATE_WLEG - Нет. ");
            McContext.ShowNotification("004 T_WELD_CREATE_WJ - Нет. ");
            McContext.ShowNotification("005 T_WELD_CREATE_EDGEPREPARATION - Нет. ");
        }
        #endregion
        #region T_WELD_CREATE_FIX
        /// <summary>
        /// Scripts mcfix from a row's points. The connection point always comes first, then either
        /// the break point plus an optional leader point, or the leader point alone, with " OPT="
        /// closing point input whenever only two points are given. The Type column picks one dialog
        /// token, the closed-contour column sets a checkbox token, and IDOK ends the script. Rows
        /// that lack the connection point, or lack both the break and leader points, are skipped
        /// with no notification and no check.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_FIX, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_FIX()
        {            
            /// Инициализация массива колонок с заголовками
            string[] param = { "Точка соединения", "Точка излома", "Точка выноски", "По замкнутому контуру", "Тип", "Объекты", "Количество объектов", "Образец", "Примечание" };
            
            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common( Common.OBJECTS, param, T_WELD_CREATE_FIX);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();
                try
                {                    
                    // Both branches below read at least two points, and this guard makes sure each
                    // point they read is non-empty.
                    if (p.Value["Точка соединения"].Length != 0 && (p.Value["Точка излома"].Length != 0 || p.Value["Точка выноски"].Length != 0))
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();
                        
                        string str = "";
                        Point3d pt = TestTool.Test.getPositionFromPoint(p.Value["Точка соединения"]);
                        // Each coordinate is printed in the current culture and any decimal comma
                        // is turned into a dot, so the commas that remain only separate X, Y and
                        // Z; in a culture that prints 12.5 as "12,5", the point (12.5, 3, 0)
                        // becomes "12.5,3,0".
                        string bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');

                        str += " pt=" + bluppoint + " ";


                        // With a break point the script holds connection, break, then the leader
                        // point or " OPT=" if there is none; connection and break alone give "
                        // pt=... pt=... OPT=".
                        if (p.Value["Точка излома"].Length != 0)
                        {
                            pt = TestTool.Test.getPositionFromPoint(p.Value["Точка излома"]);
                            bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            str += " pt=" + bluppoint + " ";
                            if (p.Value["Точка выноски"].Length != 0)
                            {
                                pt = TestTool.Test.getPositionFromPoint(p.Value["Точка выноски"]);
                                bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                                str += " pt=" + bluppoint + " ";
                            }
                            else str += " OPT="; 


                        }
                        else
                        {
                            // Reached only when the break point is empty, so the guard above
                            // ensures the leader point is present; it fills the second slot and "
                            // OPT=" ends input after two points.
                            pt = TestTool.Test.getPositionFromPoint(p.Value["Точка выноски"]);
                            bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            str += " pt=" + bluppoint + " ";
                            str += " OPT=";
                        }
                        // Each Type value "0" to "7" appends one dialog token that differs from
                        // the others only in its control identifier; any other value, including
                        // empty, appends no type token.
                        switch (p.Value["Тип"])
                        {
                            case "0": 
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B4E,1 ";
                                break;
                            case "1": 
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B4F,1 ";
                                break;
                            case "2": 
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B50,1 ";
                                break;
                            case "3":
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B51,1 ";
                                break;
                            case "4":
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B52,1 ";
                                break;
                            case "5": 
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B53,1 ";
                                break;
                            case "6": 
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B4C,1 ";
                                break;
                            case "7":
                                str += " WM=DLG/0x3B6E/0xA,0x402,0x3B4D,1 ";
                                break;
                        }
                        // Only the exact string "1" checks the closed-contour box; "0", empty or
                        // any other text sends the same token with 0.
                        if (p.Value["По замкнутому контуру"] == "1")
                        {
                            str += " WM=DLG/0x3B6F/0xB,0x402,0x3B85,1 ";
                        }
                        else
                        {
                            str += " WM=DLG/0x3B6F/0xB,0x402,0x3B85,0 ";
                        }
                        // The last token sends WM_COMMAND with IDOK, the Win32 OK command
                        // identifier, after all dialog settings.
                        str += " WM=DLG,WM_COMMAND,IDOK";
                        // The full script is posted before it runs, so a failing row's
                        // notification shows exactly what was sent.
                        McContext.ShowNotification("mcfix " + str);

                        // handleCheck1 then receives the row and the id snapshot taken before this
                        // command ran.
                        McContext.TestExecuteCommand("mcfix", str);
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                }
                catch (System.Exception err)
                {
                    // Any exception from point lookup or the command ends only this row; the loop
                    // goes on with the next row and testCheck still runs.
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();
        }
        #endregion
        
        #region T_WELD_CREATE_WELD
        /// <summary>
        /// Scripts mcweld with the dialog tokens first and the trajectory after them: the
        /// line-display checkbox token, one type token, IDOK, then one token per trajectory item.
        /// Rows with an empty trajectory post a notice and are not checked.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WELD, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_WELD()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Тип", "Отображение линии сварки", "Траектория", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };
            ;
            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WELD);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    // The trajectory is the only required column; an empty type adds no type token
                    // and an empty display value sends 0.
                    if (p.Value["Траектория"].Length != 0)
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();

                        string str = "";

                        // Only "1" turns the weld-line display on; any other value sends 0.
                        if (p.Value["Отображение линии сварки"] == "1")
                        {
                            str += " WM=DLG/0x3B72/0x15,0x402,0x3CF7,1 ";
                        }
                        else
                        {
                            str += " WM=DLG/0x3B72/0x15,0x402,0x3CF7,0 ";
                        }
                        // Types "0" to "15" map to one token each, differing only in the control
                        // identifier; other values add none.
                        switch (p.Value["Тип"])
                        {
                            case "0":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B88,1 ";
                                break;
                            case "1":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B89,1 ";
                                break;
                            case "2":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B8A,1 ";
                                break;
                            case "3":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B8B,1 ";
                                break;
                            case "4":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B8C,1 ";
                                break;
                            case "5":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B8D,1 ";
                                break;
                            case "6":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B8E,1 ";
                                break;
                            case "7":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B8F,1 ";
                                break;
                            case "8":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B90,1 ";
                                break;
                            case "9":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B91,1 ";
                                break;
                            case "10":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B92,1 ";
                                break;
                            case "11":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B93,1 ";
                                break;
                            case "12":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B94,1 ";
                                break;
                            case "13":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B95,1 ";
                                break;
                            case "14":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B96,1 ";
                                break;
                            case "15":
                                str += " WM=DLG/0x3B71/0x14,0x402,0x3B97,1 ";
                                break;
                        }
                        // IDOK is appended before any trajectory token, so in the script all
                        // dialog settings come before the points.
                        str += " WM=DLG,WM_COMMAND,IDOK";

                        // Items containing "0x" are taken as point references and turned into
                        // coordinates; every other item, including the empty one a trailing ';'
                        // produces, becomes " OPT=" plus its text. Example: two point references
                        // followed by ';' yield two pt= tokens and a bare " OPT=".
                        string[] tr = p.Value["Траектория"].Split(';');
                        for (int j = 0; j < tr.Length; j++)
                        {
                            if (tr[j].Contains("0x"))
                            {
                                Point3d pt = TestTool.Test.getPositionFromPoint(tr[j]);
                                string bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                                str += " pt=" + bluppoint + " ";
                            }
                            else
                            {
                                str += " OPT=" + tr[j];
                            }
                        }
                        McContext.ShowNotification("mcweld " + str);

                        McContext.TestExecuteCommand("mcweld", str);
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("\nНе указана траектория\n");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();
        }
        #endregion
        
        #region T_WELD_CREATE_WLEG
        /// <summary>
        /// Scripts mcwleg with the two edge values as obj= tokens; both columns must be non-empty,
        /// otherwise the row only posts a notice.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WLEG, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_WLEG()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Ребро1", "Ребро2", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };
            
            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WLEG);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                {
                    try
                    {
                        if (p.Value["Ребро1"].Length != 0 && p.Value["Ребро2"].Length != 0)
                        {
                            /// Создание списка id, которые были на чертеже до тестирования
                            List<McObjectId> id = TestTool.Test.GetIds();

                            string str = "";
                            // The edge values go in exactly as written in the table, without being
                            // resolved to points or handles first.
                            str += " obj=" + p.Value["Ребро1"];
                            str += " obj=" + p.Value["Ребро2"];

                            McContext.ShowNotification("mcwleg " + str);
                            McContext.TestExecuteCommand("mcwleg", str);
                            testSet.handleCheck1(Common.OBJECTS, p, id);
                        }
                        else
                        {
                            McContext.ShowNotification("Не указаны ребро1 и ребро2");
                        }
                    }
                    catch (System.Exception err)
                    {
                        testSet.falseTestRun(err);
                    }
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();
        }
        #endregion
        
        #region T_WELD_CREATE_WJ
        /// <summary>
        /// Scripts mcwj: one dialog token chosen by Type, IDOK, then obj= tokens for both elements
        /// and the side column, and a closing " opt=". The side column is not part of the guard, so
        /// an empty side yields a bare " obj=".
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WJ, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_WJ()
        {

            /// Инициализация массива колонок с заголовками
            string[] param = { "Элемент1", "Элемент2", "Сторона(точка)", "Тип", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };

            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WJ);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    if (p.Value["Тип"].Length != 0 && p.Value["Элемент1"].Length != 0 && p.Value["Элемент2"].Length != 0 )
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();

                        string str = "";

                        // Types "0" to "14" map to one token each; larger or non-numeric values
                        // pass the guard but add no dialog token.
                        switch (p.Value["Тип"])
                        {
                            case "0":
                                str += " WM=DLG/0x402,0x3E9,1 ";
                                break;
                            case "1":
                                str += " WM=DLG/0x402,0x3EA,1 ";
                                break;
                            case "2":
                                str += " WM=DLG/0x402,0x3EB,1 ";
                                break;
                            case "3":
                                str += " WM=DLG/0x402,0x3ED,1 ";
                                break;
                            case "4":
                                str += " WM=DLG/0x402,0x3EE,1 ";
                                break;
                            case "5":
                                str += " WM=DLG/0x402,0x3EF,1 ";
                                break;
                            case "6":
                                str += " WM=DLG/0x402,0x3F0,1 ";
                                break;
                            case "7":
                                str += " WM=DLG/0x402,0x3F1,1 ";
                                break;
                            case "8":
                                str += " WM=DLG/0x402,0x3F2,1 ";
                                break;
                            case "9":
                                str += " WM=DLG/0x402,0x3F3,1 ";
                                break;
                            case "10":
                                str += " WM=DLG/0x402,0x3F4,1 ";
                                break;
                            case "11":
                                str += " WM=DLG/0x402,0x3F5,1 ";
                                break;
                            case "12":
                                str += " WM=DLG/0x402,0x3F6,1 ";
                                break;
                            case "13":
                                str += " WM=DLG/0x402,0x3F7,1 ";
                                break;
                            case "14":
                                str += " WM=DLG/0x402,0x3F8,1 ";
                                break;
                        }
                        str += " WM=DLG,WM_COMMAND,IDOK";
                        // Element and side values go in verbatim, after the dialog tokens and
                        // IDOK.
                        str += " obj=" + p.Value["Элемент1"];
                        str += " obj=" + p.Value["Элемент2"];
                        str += " obj=" + p.Value["Сторона(точка)"];
                        str += " opt=";

                        McContext.ShowNotification("mcwj " + str);
                        McContext.TestExecuteCommand("mcwj", str);
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны эелемент 1, 2, сторона и тип");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_EDGEPREPARATION        
        /// <summary>
        /// Scripts mcedgepreparation for every row with no column check: IDOK first, then one
        /// OBJSET= token that joins the edge and direction values with a comma, then " OPT=".
        /// </summary>
        [CommandMethod(T_WELD_CREATE_EDGEPREPARATION, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_EDGEPREPARATION()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "ГОСТ", "Тип", "Подтип", "Кромка", "Направление(точка)", Common.OBJECTS };

            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_EDGEPREPARATION);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                {
                    try
                    {
                        {
                            /// Создание списка id, которые были на чертеже до тестирования
                            List<McObjectId> id = TestTool.Test.GetIds();

                            string str = "";

                            str += " WM=DLG,WM_COMMAND,IDOK";
                            // Example: edge "E" and direction "D" give " OBJSET=E,D"; empty values
                            // leave a bare comma such as " OBJSET=,".
                            str += " OBJSET="+p.Value["Кромка"]+","+ p.Value["Направление(точка)"];
                            str += " OPT=";


                            McContext.ShowNotification("mcedgepreparation " + str);
                            McContext.TestExecuteCommand("mcedgepreparation", str);
                            testSet.handleCheck1(Common.OBJECTS, p, id);
                        }
                    }
                    catch (System.Exception err)
                    {
                        testSet.falseTestRun(err);
                    }
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion

        #region T_WELD_CREATE_FIX_MCAD
        /// <summary>
        /// Builds the fix annotation directly as a CalvoNiaFix from the row's points, type and
        /// contour flag, posts its settings, and adds its entity through Common.addObject before
        /// the check. A row that lacks the connection point, or both other points, posts a notice
        /// instead.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_FIX_MCAD, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_FIX_MCAD()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Точка соединения", "Точка излома", "Точка выноски", "По замкнутому контуру", "Тип", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE, "Примечание" };

            /// Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_FIX_MCAD);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();
                try
                {
                    // Same guard as the plain mcfix test, so every point read below is non-empty.
                    if (p.Value["Точка соединения"].Length != 0 && (p.Value["Точка излома"].Length != 0 || p.Value["Точка выноски"].Length != 0))
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();
                        bool boundary = false;
                        CalvoNiaFix test_object = new CalvoNiaFix();
                        
                        test_object.BasePoint = TestTool.Test.getPositionFromPoint(p.Value["Точка соединения"]);

                        // With a break point, the leader fills FixPoint; without one, the leader
                        // fills BreakPoint and FixPoint is never set. So two given points always
                        // occupy BasePoint and BreakPoint.
                        if (p.Value["Точка излома"].Length != 0)
                        {
                            test_object.BreakPoint = TestTool.Test.getPositionFromPoint(p.Value["Точка излома"]);
                            if (p.Value["Точка выноски"].Length != 0)
                            {
                                test_object.FixPoint= TestTool.Test.getPositionFromPoint(p.Value["Точка выноски"]);
                            }
                        }
                        else
                        {
                            if (p.Value["Точка выноски"].Length != 0)
                            {
                                test_object.BreakPoint = TestTool.Test.getPositionFromPoint(p.Value["Точка выноски"]);
                            }
                        }
                        // Only "1" sets Boundary true; any other value keeps the false it starts
                        // with, which the "0" line also sets.
                        if (p.Value["По замкнутому контуру"] == "0") boundary=false;
                        if (p.Value["По замкнутому контуру"] == "1") boundary = true;

                        test_object.Boundary = boundary;
                        
                        // A type outside 0..7 leaves FixType at whatever a new CalvoNiaFix
                        // starts with.
                        switch (p.Value["Тип"])
                        {
                            case "0":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectFilletUp;
                                break;
                            case "1":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectFilletDown;
                                break;
                            case "2":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectFilletNone;
                                break;
                            case "3":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectFilletAll;
                                break;
                            case "4":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectFilletField;
                                break;
                            case "5":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectFilletSite;
                                break;
                            case "6":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectJointNone;
                                break;
                            case "7":
                                test_object.FixType = CalvoNiaFix.FixTypes.ConnectJointAll;
                                break;
                        }
                        // FixPoint is printed even when it was never set, showing whatever a new
                        // CalvoNiaFix holds.
                        McContext.ShowNotification("------------------------\nBasePoint: " + test_object.BasePoint.ToString());
                        McContext.ShowNotification("\nBreakPoint: " + test_object.BreakPoint.ToString());
                        McContext.ShowNotification("\nFixPoint: " + test_object.FixPoint.ToString());
                        McContext.ShowNotification("\nFixType: " + test_object.FixType.ToString());
                        McContext.ShowNotification("\nBoundry: " + test_object.Boundary.ToString() + "\n");

                        // The entity is added only after all its properties are set, and after the
                        // id snapshot, so the snapshot does not contain it.
                        Common.addObject(test_object.DbEntity);
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("\nНет координат начала\n");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_WELD_MCAD
        /// <summary>
        /// Each row runs only the id snapshot and handleCheck1, with no drawing action between
        /// them.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WELD_MCAD, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_WELD_MCAD()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Тип", "Отображение линии сварки", "Траектория", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };
            ;
            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WELD_MCAD);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                   {
                    /// Создание списка id, которые были на чертеже до тестирования
                    List<McObjectId> id = TestTool.Test.GetIds();

                    testSet.handleCheck1(Common.OBJECTS, p, id);
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_WLEG_MCAD
        /// <summary>
        /// Builds a fix annotation from two line edges picked by handle. It reads each edge's start
        /// and end from its properties, intersects the infinite lines through them, and uses the
        /// crossing as BasePoint, the first edge's start as BreakPoint and the second edge's end as
        /// FixPoint. Property names and values are posted along the way.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WLEG_MCAD, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_WLEG_MCAD()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Ребро1", "Ребро2", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };

            /// Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WLEG_MCAD);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    if (p.Value["Ребро1"].Length != 0 && p.Value["Ребро2"].Length != 0)
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();

                        // Handle strings become numbers through strHandleToLong, then object ids;
                        // Cast<McDbEntity>() gives an entity whose ObjectProperties are read
                        // below.
                        long h1 = TestTool.Test.strHandleToLong(p.Value["Ребро1"]);
                        long h2 = TestTool.Test.strHandleToLong(p.Value["Ребро2"]);
                        McObjectId id1 = McObjectId.FromHandle(h1);
                        McDbEntity e1 = id1.GetObject().Cast<McDbEntity>();

                        McObjectId id2 = McObjectId.FromHandle(h2);
                        McDbEntity e2 = id2.GetObject().Cast<McDbEntity>();

                        // Posts every property name of the first edge, then eight named property
                        // values of each edge, before any geometry is built.
                        for (int i = 0; i < e1.ObjectProperties.GetNames().Count; i++)
                            McContext.ShowNotification(e1.ObjectProperties.GetNames()[i].ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("Start X").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("Start Y").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("End X").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("End Y").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("Delta Z").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("Delta Y").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("Length").GetValue().ToString());
                        McContext.ShowNotification(e1.ObjectProperties.GetProperty("Angle").GetValue().ToString());

                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("Start X").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("Start Y").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("End X").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("End Y").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("Delta Z").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("Delta Y").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("Length").GetValue().ToString());
                        McContext.ShowNotification(e2.ObjectProperties.GetProperty("Angle").GetValue().ToString());

                        // Boundary and FixType get fixed values here; only the three points come
                        // from the edges.
                        CalvoNiaFix l = new CalvoNiaFix();
                        l.Boundary = false;
                        l.FixType = CalvoNiaFix.FixTypes.ConnectJointNone;

                        Point3d start1 = new Point3d();
                        Point3d end1 = new Point3d();
                        Point3d start2 = new Point3d();
                        Point3d end2 = new Point3d();
                        // Values are turned into text and parsed back with Double.Parse in the
                        // current culture; text that does not parse throws FormatException, which
                        // the catch below records as a failed row. Only X and Y are read, matching
                        // LineEquation, which ignores Z.
                        start1.X = Double.Parse(e1.ObjectProperties.GetProperty("Start X").GetValue().ToString());
                        start1.Y = Double.Parse(e1.ObjectProperties.GetProperty("Start Y").GetValue().ToString());
                        end1.X = Double.Parse(e1.ObjectProperties.GetProperty("End X").GetValue().ToString());
                        end1.Y = Double.Parse(e1.ObjectProperties.GetProperty("End Y").GetValue().ToString());
                        start2.X = Double.Parse(e2.ObjectProperties.GetProperty("Start X").GetValue().ToString());
                        start2.Y = Double.Parse(e2.ObjectProperties.GetProperty("Start Y").GetValue().ToString());
                        end2.X = Double.Parse(e2.ObjectProperties.GetProperty("End X").GetValue().ToString());
                        end2.Y = Double.Parse(e2.ObjectProperties.GetProperty("End Y").GetValue().ToString());

                        McContext.ShowNotification("start1 " + start1.X + " " + start1.Y);
                        McContext.ShowNotification("end1 " + end1.X + " " + end1.Y);
                        McContext.ShowNotification("start2 " + start2.X + " " + start2.Y);
                        McContext.ShowNotification("end2 " + end2.X + " " + end2.Y);

                        // LineEquation writes the shared static A, B, C, so each result is copied
                        // into locals before the second call overwrites it. Example: edges
                        // (0,0)-(2,2) and (0,2)-(2,0) give (2,-2,0) and (-2,-2,4), crossing at
                        // (1,1).
                        Double A1, B1, C1, A2, B2, C2;
                        LineEquation(start1, end1);
                        A1 = A;
                        B1 = B;
                        C1 = C;
                        LineEquation(start2, end2);
                        A2 = A;
                        B2 = B;
                        C2 = C;
                        // For parallel edges the crossing has infinite or NaN coordinates and is
                        // still assigned as BasePoint.
                        Point3d cpoint = CrossingPoint(A1, B1, C1, A2, B2, C2);
                        l.BasePoint = cpoint;
                        McContext.ShowNotification(cpoint.X.ToString() + " " + cpoint.Y.ToString());
                        McContext.ShowNotification(l.BasePoint.ToString());
                        // BreakPoint takes the first edge's start and FixPoint the second edge's
                        // end, whichever endpoint lies nearer the crossing.
                        l.BreakPoint = (start1);
                        l.FixPoint = (end2);
                        McContext.ShowNotification("Breakpoint=" + l.BreakPoint.ToString());
                        McContext.ShowNotification("Fixpoint=" + l.FixPoint.ToString());
                        Common.addObject(l.DbEntity);
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны ребро1 и ребро2");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_WJ_MCAD
        /// <summary>
        /// Builds a weld joint object directly: sets its joint, preparation and seam types, fills
        /// its pre-cut geometry from the first element's cached geometry, sets an overlay option
        /// and adds its entity through Common.addObject. Type, first and second element must be
        /// non-empty, otherwise the row posts a notice.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WJ_MCAD, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_WJ_MCAD()
        {

            /// Инициализация массива колонок с заголовками
            string[] param = { "Элемент1", "Элемент2", "Сторона(точка)", "Тип", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };

            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WJ_MCAD);

            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    if (p.Value["Тип"].Length != 0 && p.Value["Элемент1"].Length != 0 && p.Value["Элемент2"].Length != 0)
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();

                        // Capacity 3 and a placeholder polyline are set and their count posted,
                        // but Clear() further down empties the list before the element's geometry
                        // is copied in.
                        McWeldJoint mj4 = new McWeldJoint();
                        mj4.BeforeCutGeometry.Capacity = 3;
                        mj4.BeforeCutGeometry.Add( new EntityGeometry( new Polyline3d()));
                        McContext.ShowNotification("wj count " + mj4.BeforeCutGeometry.Count.ToString() + " " + mj4.BeforeCutGeometry.Capacity.ToString());
                        // Type is parsed as an integer and cast straight to WeldJointTypes; a
                        // non-numeric value throws FormatException, while the C# cast accepts any
                        // integer, even one that names no member.
                        mj4.JointType = (McWeldJoint.WeldJointTypes)(Int32.Parse(p.Value["Тип"]));
                        mj4.PreparationType = McWeldJoint.WeldPartPreparationTypes.Standard;
                        mj4.SeamType = McWeldJoint.WeldSeamTypes.Model;

                        long h1 = TestTool.Test.strHandleToLong(p.Value["Элемент1"]);
                        long h2 = TestTool.Test.strHandleToLong(p.Value["Элемент2"]);
                        long h3;
                        if (p.Value["Сторона(точка)"].Length!=0) h3 = TestTool.Test.strHandleToLong(p.Value["Сторона(точка)"]);
                        
                        McObjectId id1 = McObjectId.FromHandle(h1);
                        McDbEntity e1 = id1.GetObject().Cast<McDbEntity>();
                        // After this, the pre-cut geometry holds exactly the entries of the first
                        // element's GeometryCache, in cache order.
                        mj4.BeforeCutGeometry.Clear();
                        for (int i = 0; i < e1.Entity.GeometryCache.Count; i++) {
                            McContext.ShowNotification("count ent list " + e1.Entity.GeometryCache.Count.ToString() + ", geo " + i.ToString() +"  "+ e1.Entity.GeometryCache[i].GeometryType);
                            mj4.BeforeCutGeometry.Add(e1.Entity.GeometryCache[i]);
                        }
                        McContext.ShowNotification("count weldj "+mj4.BeforeCutGeometry.Count.ToString());

                        for (int i = 0; i < mj4.BeforeCutGeometry.Count; i++) McContext.ShowNotification(mj4.BeforeCutGeometry[i].ToString());
                        
                        mj4.OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.OnGroundPlane;

                        Common.addObject(mj4.DbEntity);
                        // This origin point is added after the entity was passed to
                        // Common.addObject, and the count is posted again after it.
                        mj4.BeforeCutGeometry.Add(new EntityGeometry(new Point3d(0.0, 0.0, 0.0)));
                        McContext.ShowNotification("wj count " + mj4.BeforeCutGeometry.Count.ToString());
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны эелемент 1, 2, сторона и тип");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_EDGEPREPARATION_MCAD
        /// <summary>
        /// Parses the row's numeric columns and the edge and direction handles, opens the edge
        /// entity and posts its property names, then runs the check; nothing is added to the
        /// drawing.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_EDGEPREPARATION_MCAD, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void TEST_WELD_CREATE_EDGEPREPARATION_MCAD()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "ГОСТ", "Тип", "Подтип", "Кромка", "Направление(точка)", Common.OBJECTS };

            /// Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_EDGEPREPARATION_MCAD);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;


            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                   {
                    /// Создание списка id, которые были на чертеже до тестирования
                    List<McObjectId> id = TestTool.Test.GetIds();

                    // Int32.Parse throws FormatException on an empty or non-numeric type, GOST or
                    // subtype value, so such a row goes straight to falseTestRun.
                    int a = Int32.Parse(p.Value["Тип"]);
                    int b = Int32.Parse(p.Value["ГОСТ"]);
                    int c = Int32.Parse(p.Value["Подтип"]);

                    long h1 = TestTool.Test.strHandleToLong(p.Value["Кромка"]);
                    long h2 = TestTool.Test.strHandleToLong(p.Value["Направление(точка)"]);

                    McObjectId id1 = McObjectId.FromHandle(h1);
                    McDbEntity e1 = id1.GetObject().Cast<McDbEntity>();

                    for (int i = 0; i < e1.ObjectProperties.GetNames().Count; i++)
                        McContext.ShowNotification(e1.ObjectProperties.GetNames()[i].ToString());


                    testSet.handleCheck1(Common.OBJECTS, p, id);
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion

        #region T_WELD_CREATE_FIX_EX
        /// <summary>
        /// Runs mcfix through TestTool.Test.ExecuteCommand with a list of input lines: "c " lines
        /// carry the points in the same order as the plain variant, then "w " lines address dialog
        /// controls and the OK button. dataStr is the table's own DataList, cleared per row so no
        /// line from an earlier row is sent again.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_FIX_EX, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void test_T_WELD_CREATE_FIX_EX()
        {

            /// Инициализация массива колонок с заголовками
            string[] param = { "Точка соединения", "Точка излома", "Точка выноски", "По замкнутому контуру", "Тип", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE, "Примечание" };

            /// Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_FIX_EX);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;


            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();
                try
                {
                    // Same point guard as the plain mcfix test; rows that fail it are skipped with
                    // no notice and no check.
                    if (p.Value["Точка соединения"].Length != 0 && (p.Value["Точка излома"].Length != 0 || p.Value["Точка выноски"].Length != 0))
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();
                        // Clearing comes right after the id snapshot and before any parsing, so
                        // every row's input starts from an empty list.
                        dataStr.Clear();
                        bool boundary = false;
                        if (p.Value["По замкнутому контуру"] == "0") boundary = false;
                        if (p.Value["По замкнутому контуру"] == "1") boundary = true;
                        // Type is parsed before any point line is added, so a non-numeric type
                        // throws at once; its integer is appended to the end of the type toolbar
                        // path below.
                        int fixType = Int32.Parse(p.Value["Тип"]);

                        Point3d pt = TestTool.Test.getPositionFromPoint(p.Value["Точка соединения"]);
                        string bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');

                        // Example: the point (12.5, 3, 0) becomes the line "c 12.5,3,0{ENTER}".
                        dataStr.Add(cStr + bluppoint + ENT);

                        if (p.Value["Точка излома"].Length != 0)
                        {
                            pt = TestTool.Test.getPositionFromPoint(p.Value["Точка излома"]);
                            bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            dataStr.Add(cStr + bluppoint + ENT);
                            if (p.Value["Точка выноски"].Length != 0)
                            {
                                pt = TestTool.Test.getPositionFromPoint(p.Value["Точка выноски"]);
                                bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                                dataStr.Add(cStr + bluppoint + ENT);
                            }
                            else dataStr.Add("c  "); 


                        }
                        else
                        {
                            pt = TestTool.Test.getPositionFromPoint(p.Value["Точка выноски"]);
                            bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            dataStr.Add(cStr + bluppoint + ENT);
                            // With only two points, a "c " line holding just a space follows the
                            // second point in place of a third coordinate.
                            dataStr.Add("c  ");
                        }
                        // Only when the contour flag is "1" is an extra toolbar line added, with 2
                        // appended to its path; the type line and the OK line follow in every row.
                        if (boundary) dataStr.Add("w Неразъемные соединения/#32770/0/go>/Static/2/go>/ToolbarWindow32/0/tc" + 2);
                        dataStr.Add("w Неразъемные соединения/#32770/0/go>/ToolbarWindow32/0/tc" + fixType.ToString());
                        dataStr.Add("w Неразъемные соединения/#32770/0/go>ОК/Button/0/bc0");

                        // The second argument is empty; all input for the command comes from
                        // dataStr.
                        TestTool.Test.ExecuteCommand ("mcfix", "", dataStr);
                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_WELD_EX
        /// <summary>
        /// Runs mcweld through ExecuteCommand: dialog lines come first, then one "c " line per
        /// trajectory item, then a closing "c {ENTER}". Rows with an empty trajectory post a notice
        /// instead.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WELD_EX, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void test_T_WELD_CREATE_WELD_EX()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Тип", "Отображение линии сварки", "Траектория", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };
            ;
            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WELD_EX);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;


            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    if (p.Value["Траектория"].Length != 0)
                    {

                        int NumOfVariant = 0;
                        bool NeedToViewTheTraies = false;
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();
                        dataStr.Clear();

                        if (p.Value["Отображение линии сварки"] == "1") NeedToViewTheTraies = true;
                        if (p.Value["Отображение линии сварки"] == "0") NeedToViewTheTraies = false;

                        // The display line is added whenever the display column is not "1", so
                        // both "0" and empty add it.
                        if (!NeedToViewTheTraies) dataStr.Add("w Сварные швы/#32770/0/go>/ToolbarWindow32/1/tc3");

                        // An empty type falls back to 0; a non-numeric one throws FormatException
                        // and fails the row.
                        if (p.Value["Тип"].Length != 0) { NumOfVariant = Int32.Parse(p.Value["Тип"]); } else { NumOfVariant = 0; }

                        dataStr.Add("w Сварные швы/#32770/0/go>/Static/0/go>/ToolbarWindow32/0/tc" + NumOfVariant.ToString());
                        dataStr.Add("w Сварные швы/#32770/0/go>ОК/Button/0/bc0");

                        // Items containing "0x" become coordinates; others are sent as typed, so
                        // an item "100,50,0" goes out as "c 100,50,0{ENTER}", and the empty item
                        // left by a trailing ';' as "c {ENTER}".
                        string[] tr = p.Value["Траектория"].Split(';');
                        for (int j = 0; j < tr.Length; j++)
                        {
                            if (tr[j].Contains("0x"))
                            {
                                Point3d pt = TestTool.Test.getPositionFromPoint(tr[j]);
                                string bluppoint = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');

                                dataStr.Add(cStr + bluppoint + ENT);
                            }
                            else
                            {
                                dataStr.Add(cStr + tr[j] + ENT);
                            }
                        }

                        // The closing "c {ENTER}" ends trajectory input after the last item.
                        dataStr.Add("c {ENTER}");
                        TestTool.Test.ExecuteCommand ("mcweld", "", dataStr);

                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("\nНе указана траектория\n");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();
        }
        #endregion
        
        #region T_WELD_CREATE_WLEG_EX
        /// <summary>
        /// Runs mcwleg through ExecuteCommand with an empty input list; the two edge columns only
        /// decide whether the row runs, and neither value is sent.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WLEG_EX, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void test_T_WELD_CREATE_WLEG_EX()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { "Ребро1", "Ребро2", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };

            /// Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WLEG_EX);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;


            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    if (p.Value["Ребро1"].Length != 0 && p.Value["Ребро2"].Length != 0)
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();
                        dataStr.Clear();

                        TestTool.Test.ExecuteCommand ("mcwleg", "", dataStr);

                        testSet.handleCheck1(Common.OBJECTS, p, id);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны ребро1 и ребро2");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_WJ_EX
        /// <summary>
        /// Runs mcwj through ExecuteCommand with two input lines: the dialog's OK button, then one
        /// point on the first element computed from its center and radius properties.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_WJ_EX, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void test_T_WELD_CREATE_WJ_EX()
        {

            /// Инициализация массива колонок с заголовками
            string[] param = { "Элемент1", "Элемент2", "Сторона(точка)", "Тип", Common.OBJECTS, Common.AMOUNT, Common.SAMPLE };

            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_WJ_EX);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;


            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                try
                {
                    // Unlike the plain and _MCAD joint tests, the side column is required here as
                    // well.
                    if (p.Value["Тип"].Length != 0 && p.Value["Элемент1"].Length != 0 && p.Value["Элемент2"].Length != 0 && p.Value["Сторона(точка)"].Length != 0)
                    {
                        /// Создание списка id, которые были на чертеже до тестирования
                        List<McObjectId> id = TestTool.Test.GetIds();
                        dataStr.Clear();
                        int NumOfWm = 0;
                        long h1 = TestTool.Test.strHandleToLong(p.Value["Элемент1"]);
                        long h2 = TestTool.Test.strHandleToLong(p.Value["Элемент2"]);
                        long h3;
                        if (p.Value["Сторона(точка)"].Length!=0) h3 = TestTool.Test.strHandleToLong(p.Value["Сторона(точка)"]);
                        McObjectId id1 = McObjectId.FromHandle(h1);
                        // The first element is opened and its property names posted; center and
                        // radius come from its "Center X/Y/Z" and "Radius" properties, so it must
                        // be an entity that exposes them.
                        McDbEntity e1 = id1.GetObject().Cast<McDbEntity>();
                        CircArc3d a = new CircArc3d();

                        for (int i = 0; i < e1.ObjectProperties.GetNames().Count; i++)
                            McContext.ShowNotification(e1.ObjectProperties.GetNames()[i].ToString());

                        a.Center = new Point3d(Double.Parse(e1.ObjectProperties.GetProperty("Center X").GetValue().ToString()), Double.Parse(e1.ObjectProperties.GetProperty("Center Y").GetValue().ToString()), Double.Parse(e1.ObjectProperties.GetProperty("Center Z").GetValue().ToString()));
                        a.Radius = Double.Parse(e1.ObjectProperties.GetProperty("Radius").GetValue().ToString());
                        // rx is the X of the circle's point straight along +X from the center.
                        // Example: center (10, 5, 0) and radius 3 give rx = 13 and the line "c
                        // 13,5,0{ENTER}".
                        Double rx = a.Center.X + a.Radius;
                        McContext.ShowNotification(rx.ToString());

                        McContext.ShowNotification(a.Center.X.ToString()+" "+a.Center.Y.ToString()+" "+a.Center.Z.ToString());
                        McContext.ShowNotification("raidus " + a.Radius.ToString());

                        dataStr.Add("w Сварное соединение/#32770/0/go>ОК/Button/0/bc0");

                        // Z is written as 0 whatever the center's Z is; commas in X and Y are
                        // turned into dots as in the other point lines.
                        dataStr.Add(cStr+rx.ToString().Replace(',', '.') +","+a.Center.Y.ToString().Replace(',', '.')+",0{ENTER}");
                        TestTool.Test.ExecuteCommand ("mcwj", "", dataStr);
                        testSet.handleCheck1(Common.OBJECTS, p, id);

                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны эелемент 1, 2, сторона и тип");
                    }
                }
                catch (System.Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();

        }
        #endregion
        
        #region T_WELD_CREATE_EDGEPREPARATION_EX        
        /// <summary>
        /// Runs mcedgepreparation through ExecuteCommand for every row, sending only a click on the
        /// dialog's OK button; the table has just the objects column.
        /// </summary>
        [CommandMethod(T_WELD_CREATE_EDGEPREPARATION_EX, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoUndoMarker | CommandFlags.Session | CommandFlags.TransparentCommand)]
        public void test_T_WELD_CREATE_EDGEPREPARATION_EX()
        {
            /// Инициализация массива колонок с заголовками
            string[] param = { Common.OBJECTS };

            ///Создание объекта с данными для тестирования, C - зарезервированное название столица для этого объекта
            testSet = new Common(Common.OBJECTS, param, T_WELD_CREATE_EDGEPREPARATION_EX);

            /// Выделение ссылки на актуальные данные для подстановки 
            List<string> dataStr = testSet.DataList;


            /// Построчное тестирование
            foreach (Param p in testSet.List)
            {
                /// Отметка текущей строки на панели
                testSet.showRow();

                {
                    try
                    {
                        {
                            /// Создание списка id, которые были на чертеже до тестирования
                            List<McObjectId> id = TestTool.Test.GetIds();
                            // Cleared per row, so each run sends exactly the one OK line added
                            // next.
                            dataStr.Clear();
                            dataStr.Add("w Подготовка кромок сварных соединений/#32770/0/go>ОК/Button/0/bc0");
                            TestTool.Test.ExecuteCommand ("mcedgepreparation", "", dataStr);
                            testSet.handleCheck1(Common.OBJECTS, p, id);
                        }
                    }
                    catch (System.Exception err)
                    {
                        testSet.falseTestRun(err);
                    }
                }
            }
            //Финализация выполнения тестовой функции, выводы о результатах
            testSet.testCheck();
        }
        #endregion
    }
}

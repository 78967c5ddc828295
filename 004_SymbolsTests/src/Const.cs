/*
 * Registers drawing commands that test the construction-line commands. Each test reads rows of
 * parameters from a Common test set, turns each row into input for one mcconst* command and runs
 * it, then calls testCheck once all rows are done. The tests use two input styles. The plain tests
 * build one token string of PT=, NUM= and OPT= items and pass it to McContext.TestExecuteCommand.
 * The _EX tests fill the test set's shared DataList with keystroke lines and pass that list to
 * Test.ExecuteCommand. Every test stores its test set in the one testSet field, and a failing row
 * goes to falseTestRun while the loop moves on to the next row.
 */
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using TestTool;
using System.Windows.Forms;
using System.Linq;

namespace SymbolsTests
{
    /// <summary>
    /// Each command name is a constant, so the CommandMethod attribute and the Common constructor
    /// of a test get the same string. Renaming a constant changes both the command typed in the
    /// application and the name handed to the test set.
    /// </summary>
    public class Const //проверка команд построения
    {
        /// <summary>
        /// This command only prints the list of tests. The constants after it are the names shown
        /// in that list; the first six, together with the _EX group, are also the names of the test
        /// commands in this class.
        /// </summary>
        const string T_CONST_CREATE = "T_CONST_CREATE";
        const string T_CONST_CREATE_CONSTHOR = "T_CONST_CREATE_CONSTHOR";
        const string T_CONST_CREATE_CONSTVER = "T_CONST_CREATE_CONSTVER";
        const string T_CONST_CREATE_CONSTCRS = "T_CONST_CREATE_CONSTCRS";
        const string T_CONST_CREATE_CONSTZ = "T_CONST_CREATE_CONSTZ";
        const string T_CONST_CREATE_CONSTHB = "T_CONST_CREATE_CONSTHB";
        const string T_CONST_CREATE_CONSTHW = "T_CONST_CREATE_CONSTHW";
        const string T_CONST_CREATE_CONSTPAR = "T_CONST_CREATE_CONSTPAR";
        const string T_CONST_CREATE_CONSTPAR2 = "T_CONST_CREATE_CONSTPAR2";
        const string T_CONST_CREATE_CONSTLOT2 = "T_CONST_CREATE_CONSTLOT2";
        const string T_CONST_CREATE_CONSTLOT = "T_CONST_CREATE_CONSTLOT";
        const string T_CONST_CREATE_CONSTHM = "T_CONST_CREATE_CONSTHM";
        const string T_CONST_CREATE_CONSTXRAY = "T_CONST_CREATE_CONSTXRAY";
        const string T_CONST_CREATE_CONSTXLINE = "T_CONST_CREATE_CONSTXLINE";
        const string T_CONST_CREATE_CONSTTAN = "T_CONST_CREATE_CONSTTAN";
        const string T_CONST_CREATE_CONSTCC = "T_CONST_CREATE_CONSTCC";
        const string T_CONST_CREATE_CONSTC2 = "T_CONST_CREATE_CONSTC2";
        const string T_CONST_CREATE_CONSTKR = "T_CONST_CREATE_CONSTKR";
        const string T_CONST_CREATE_CONST3T = "T_CONST_CREATE_CONST3T";
        const string T_CONST_CREATE_CONSTCIRCLI = "T_CONST_CREATE_CONSTCIRCLI";
        const string T_CONST_CREATE_CONSTTC = "T_CONST_CREATE_CONSTTC";
        const string T_CONST_CREATE_CONSTCIRCLE = "T_CONST_CREATE_CONSTCIRCLE";


        /// <summary>
        /// These are keystroke variants of the same six commands. They feed typed input lines
        /// through DataList instead of a token string.
        /// </summary>
        const string T_CONST_CREATE_CONSTHOR_EX = "T_CONST_CREATE_CONSTHOR_EX";
        const string T_CONST_CREATE_CONSTVER_EX = "T_CONST_CREATE_CONSTVER_EX";
        const string T_CONST_CREATE_CONSTZ_EX = "T_CONST_CREATE_CONSTZ_EX";
        const string T_CONST_CREATE_CONSTCRS_EX = "T_CONST_CREATE_CONSTCRS_EX";
        const string T_CONST_CREATE_CONSTHB_EX = "T_CONST_CREATE_CONSTHB_EX";
        const string T_CONST_CREATE_CONSTHW_EX = "T_CONST_CREATE_CONSTHW_EX";
        
        /// <summary>
        /// These are the building blocks of the _EX keystroke lines. Each input line is cStr (or
        /// the literal "c ") plus a value plus ENT, and a final "c " + ESC line closes the command.
        /// </summary>
        const string cStr = "c ";
        const string wStr = "w ";
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";

        /// <summary>
        /// Each test replaces this field with a new test set. It supplies the parameter rows, the
        /// shared DataList and the reporting calls showRow, falseTestRun and testCheck, so after a
        /// run it holds the state of the last test executed.
        /// </summary>
        Common testSet; 
        /// <summary>
        /// This command only posts one notification per entry, in numbered order. It runs no
        /// drawing command and builds no test set, and the _EX variants do not appear in its list.
        /// </summary>
        [CommandMethod(T_CONST_CREATE, CommandFlags.NoUndoMarker | CommandFlags.Session)]
        public void test000()
        {
            McContext.ShowNotification("001 T_CONST_CREATE_CONSTHOR - Горизонтальная вспомогательная линия");
            McContext.ShowNotification("002 T_CONST_CREATE_CONSTVER - Вертикальная вспомогательная линия");
            McContext.ShowNotification("003 T_CONST_CREATE_CONSTCRS - Пересекающиеся вспомогательные линии");
            McContext.ShowNotification("004 T_CONST_CREATE_CONSTZ - Вспомогательная линия в направлении Z");
            McContext.ShowNotification("005 T_CONST_CREATE_CONSTHB - Вспомогательная линия по двум точкам и углу");
            McContext.ShowNotification("006 T_CONST_CREATE_CONSTHW - Вспомогательная линия под углом к отрезку");
            // Entries 007 to 021 carry no description in the list, only the marker after the dash.
            McContext.ShowNotification("007 T_CONST_CREATE_CONSTPAR - Нет");
            McContext.ShowNotification("008 T_CONST_CREATE_CONSTPAR2 - Нет");
            McContext.ShowNotification("009 T_CONST_CREATE_CONSTLOT2 - Нет");
            McContext.ShowNotification("010 T_CONST_CREATE_CONSTLOT - Нет");
            McContext.ShowNotification("011 T_CONST_CREATE_CONSTHM - Нет");
            McContext.ShowNotification("012 T_CONST_CREATE_CONSTXRAY - Нет");
            McContext.ShowNotification("013 T_CONST_CREATE_CONSTXLINE - Нет");
            McContext.ShowNotification("014 T_CONST_CREATE_CONSTTAN - Нет");
            McContext.ShowNotification("015 T_CONST_CREATE_CONSTCC - Нет");
            McContext.ShowNotification("016 T_CONST_CREATE_CONSTC2 - Нет");
            McContext.ShowNotification("017 T_CONST_CREATE_CONSTKR - Нет");
            McContext.ShowNotification("018 T_CONST_CREATE_CONST3T - Нет");
            McContext.ShowNotification("019 T_CONST_CREATE_CONSTCIRCLI - Нет");
            McContext.ShowNotification("020 T_CONST_CREATE_CONSTTC - Нет");
            McContext.ShowNotification("021 T_CONST_CREATE_CONSTCIRCLE - Нет");

        }

        //--------1 горизонтальная построечная линия-------------
        [CommandMethod(T_CONST_CREATE_CONSTHOR, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_CONST_CREATE_CONSTHOR()
        {
            // These are the column names of the parameter table. Each row's par.Value is looked up
            // by these exact strings, so a key changed here must also match the row data, or the
            // lookups below will fail for that row.
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Повернуть на 180",
                "Объекты",
                "Образец"
            };

            // A fresh test set per run replaces any earlier one in the shared field. The first
            // argument is one of the column names listed above.
            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTHOR);
            // DataList belongs to the test set and is shared across rows. The plain tests clear it
            // per row but send their command input as a string, not through this list.
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                // This call sits before the try block, so it runs even for rows that later throw.
                testSet.showRow();
                try
                {
                    var idsBefore = Test.GetIds();
                    // The list is cleared per row, so items from an earlier row do not carry over
                    // in the shared list.
                    dataList.Clear();
                    // A row without an insertion point sends no command and only posts a notice. A
                    // rotate option alone is not enough to run the row.
                    if (par.Value["Точка вставки"].Length != 0)
                    {
                        var testStr = "";
                        var opt = par.Value["Повернуть на 180"];
                        // Both the short code and the full list label count as the rotate choice.
                        // Any other value, including an empty one, adds no option token before the
                        // point.
                        if ((opt=="R")||(opt== "R-повернуть луч на 180 градусов"))
                            testStr += " OPT=r";
                        var value = par.Value["Точка вставки"];
                        // For point "10,20" with option "R", testStr becomes " OPT=r PT=10,20
                        // OPT=". Without the option it is " PT=10,20 OPT=".
                        testStr += " PT=" + value;
                        // An empty OPT= item is always the final token of the string.
                        testStr += " OPT=";
                        // The notification echoes exactly the arguments that the next line
                        // executes, so the log shows what each row sent.
                        McContext.ShowNotification("mcconsthor " + testStr);
                        McContext.TestExecuteCommand("mcconsthor", testStr);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    // A failing row is reported here, and the foreach continues with the next row
                    // instead of ending the test.
                    testSet.falseTestRun(ex);
                }
            }
            // This runs once after all rows, whatever each row's outcome was.
            testSet.testCheck();
        }

        //--------2 вертикальная построечная линия-------------
        [CommandMethod(T_CONST_CREATE_CONSTVER, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_CONST_CREATE_CONSTVER()
        {
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Повернуть на 180",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTVER);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Unlike the horizontal test, here the id snapshot and the DataList clear
                    // happen only for rows that have a point.
                    if (par.Value["Точка вставки"].Length != 0)
                    {
                        string testStr = "";
                        var idsBefore = Test.GetIds();
                        dataList.Clear();
                        var opt = par.Value["Повернуть на 180"];
                        // The token order is the same as in the horizontal test, but the rotate
                        // option is sent as upper-case R.
                        if ((opt == "R") || (opt == "R-повернуть луч на 180 градусов"))
                            testStr += " OPT=R";
                        var value = par.Value["Точка вставки"];
                        testStr += " PT=" + value;
                        testStr += " OPT=";
                        McContext.ShowNotification("mcconstver " + testStr);
                        McContext.TestExecuteCommand("mcconstver", testStr);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        //--------3 построечные линии пересекающиеся, под углом------------
        [CommandMethod(T_CONST_CREATE_CONSTCRS, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_CONST_CREATE_CONSTCRS()
        {
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Четверть",
                "Объекты",
                "Образец"
            };

            // The same pattern applies here: a new test set in the shared field, looked up by this
            // command's name.
            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTCRS);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the point and the quarter must be present. A row missing either one
                    // gets the insertion-point notice, even when only the quarter is empty.
                    if ((par.Value["Точка вставки"].Length != 0)&&(par.Value["Четверть"].Length!=0))
                    {
                        var testStr = "";
                        var idsBefore = Test.GetIds();
                        dataList.Clear();
                        // Each quarter is accepted as a letter or as its full label and is sent as
                        // that letter. An unknown non-empty value falls to default, so only PT=
                        // and the closing OPT= are sent. For example, "T-третья четверть" with
                        // point "0,0" gives " OPT=T PT=0,0 OPT=".
                        switch (par.Value["Четверть"]) {
                            case "F":
                            case "F-первая четверть":
                                testStr += " OPT=F";
                                break;
                            case "S":
                            case "S-вторая четверть":
                                testStr += " OPT=S";
                                break;
                            case "T":
                            case "T-третья четверть":
                                testStr += " OPT=T";
                                break;
                            case "O":
                            case "O-четвёртая четверть":
                                testStr += " OPT=O";
                                break;
                            default:
                                break;
                        }
                        var value = par.Value["Точка вставки"];
                        testStr += " PT=" + value;
                        testStr += " OPT=";
                        McContext.ShowNotification("mcconstcrs " + testStr);
                        McContext.TestExecuteCommand("mcconstcrs", testStr);
                    }
                    else
                    {
                        // The same notice covers a missing quarter, because the condition above
                        // joins both checks.
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }


        //--------4 построечная линия в направлении Z-------------
        [CommandMethod(T_CONST_CREATE_CONSTZ, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_CONST_CREATE_CONSTZ()
        {
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Повернуть на 180",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTZ);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // As in the horizontal test, the snapshot and the clear run for every row,
                    // before the point check.
                    var idsBefore = Test.GetIds();
                    dataList.Clear();
                    if (par.Value["Точка вставки"].Length != 0)
                    {
                        var testStr = "";
                        var opt = par.Value["Повернуть на 180"];
                        if ((opt == "R") || (opt == "R-повернуть луч на 180 градусов"))
                            testStr += " OPT=R";
                        var value = par.Value["Точка вставки"];
                        testStr += " PT=" + value;
                        testStr += " OPT=";
                        McContext.ShowNotification("mcconstz " + testStr);
                        // The token string is built exactly as in the vertical test, with
                        // upper-case R, and is sent to mcconstz.
                        McContext.TestExecuteCommand("mcconstz", testStr);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        //--------5 построечная линия по точке и углу-------------
        [CommandMethod(T_CONST_CREATE_CONSTHB, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_CONST_CREATE_CONSTHB()
        {
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Угол",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTHB);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // A row missing the point or the angle is skipped without any notice, because
                    // this test has no else branch.
                    if ((par.Value["Точка вставки"].Length != 0)&&(par.Value["Угол"].Length!=0))
                    {
                        var testStr = "";
                        var idsBefore = Test.GetIds();
                        dataList.Clear();
                       
                        var value = par.Value["Точка вставки"];
                        testStr += " PT=" + value;
                        value = par.Value["Угол"];
                        // An angle starting with "0x" goes through Test.getStringPositionFromPoint
                        // and is sent as a second PT= item. Any other value is sent as NUM=. For
                        // example, point "0,0" with angle "45" gives " PT=0,0 NUM=45 OPT=".
                        if (value.StartsWith("0x")) testStr = testStr+" PT=" + Test.getStringPositionFromPoint(value);
                        else
                            testStr += " NUM=" + value;

                        testStr += " OPT=";
                        McContext.ShowNotification("mcconsthb " + testStr);
                        McContext.TestExecuteCommand("mcconsthb", testStr);
                    }
                    


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }


        //--------6 построечная линия под углом к отрезку-------------
        [CommandMethod(T_CONST_CREATE_CONSTHW, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_CONST_CREATE_CONSTHW()
        {
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Базовый угол",
                "Угол",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTHW);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // The condition uses OR, so a row runs if any one of the three fields is set.
                    // Empty fields are still sent, as a bare PT= or NUM= item, and the notice
                    // appears only when all three fields are empty.
                    if ((par.Value["Точка вставки"].Length != 0)||(par.Value["Базовый угол"].Length != 0)||(par.Value["Угол"].Length != 0))
                    {
                        var testStr = "";
                        var idsBefore = Test.GetIds();
                        dataList.Clear();

                        var value = par.Value["Точка вставки"];
                        testStr += " PT=" + value;
                        // The base angle and the angle each follow the same "0x" rule as the
                        // point-and-angle test, so the string can hold up to three PT= items. For
                        // example, point "5,5", base "30" and angle "60" give " PT=5,5 NUM=30
                        // NUM=60 OPT=".
                        value = par.Value["Базовый угол"];
                        if (value.StartsWith("0x")) testStr = testStr + " PT=" + Test.getStringPositionFromPoint(value);
                        else
                            testStr += " NUM=" + value;
                        value = par.Value["Угол"];
                        if (value.StartsWith("0x")) testStr = testStr + " PT=" + Test.getStringPositionFromPoint(value);
                        else
                            testStr += " NUM=" + value;
                        testStr += " OPT=";
                        McContext.ShowNotification("mcconsthw " + testStr);
                        McContext.TestExecuteCommand("mcconsthw", testStr);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        //1 T_CONST_CREATE_CONSTHOR_EX
        [CommandMethod(T_CONST_CREATE_CONSTHOR_EX, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_CONST_CREATE_CONSTHOR_EX()
        {
            string[] paramList = new string[]
            {
              "Точка вставки",
                "Повернуть на 180",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTHOR_EX);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // DataList is cleared before the point check, so a row without a point leaves
                    // the list empty.
                    var idsBefore = Test.GetIds();
                    dataList.Clear();
                    if (par.Value["Точка вставки"].Length != 0)
                    {
                        var opt = par.Value["Повернуть на 180"];
                        // The rotation keystroke must come before the point, matching the prompt
                        // order. Only "R" is typed, even when the row holds the full label, as in
                        // the vertical test.
                        if ((opt == "R") || (opt == "R-повернуть луч на 180 градусов"))
                            dataList.Add(cStr + "R" + ENT);

                        var value = par.Value["Точка вставки"];
                        // Each value becomes its own line ending in ENT, and the ESC line follows
                        // it. For point "10,20" with option R, the list is "c R{ENTER}", "c
                        // 10,20{ENTER}", "c {ESC}".
                        dataList.Add(cStr + value + ENT);
                        dataList.Add("c " + ESC);
                        // The second argument is empty, so every input for the command is carried
                        // in dataList, in the order it was added.
                        Test.ExecuteCommand("mcconsthor", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }


        //2 T_CONST_CREATE_CONSTVER_EX
        [CommandMethod(T_CONST_CREATE_CONSTVER_EX, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_CONST_CREATE_CONSTVER_EX()
        {
            string[] paramList = new string[]
           {
              "Точка вставки",
                "Повернуть на 180",
                "Объекты",
                "Образец"
           };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTVER_EX);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (par.Value["Точка вставки"].Length != 0)
                    {
                        var idsBefore = Test.GetIds();
                        dataList.Clear();
                        var opt = par.Value["Повернуть на 180"];
                        // This shows the row's raw option value before the keystrokes are built.
                        // The other _EX tests do not post it.
                        McContext.ShowNotification(opt);
                        if ((opt == "R") || (opt == "R-повернуть луч на 180 градусов"))
                            dataList.Add(cStr + "R" + ENT);

                        var value = par.Value["Точка вставки"];
                        dataList.Add(cStr + value + ENT);
                        dataList.Add("c " + ESC);
                        // The keystroke sequence is the same as in the horizontal variant, but it
                        // is sent to mcconstver.
                        Test.ExecuteCommand("mcconstver", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }


        //3 T_CONST_CREATE_CONSTZ_EX
        [CommandMethod(T_CONST_CREATE_CONSTZ_EX, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_CONST_CREATE_CONSTZ_EX()
        {
            string[] paramList = new string[]
          {
              "Точка вставки",
                "Повернуть на 180",
                "Объекты",
                "Образец"
          };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTZ_EX);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // As in the horizontal variant, the snapshot and the clear happen before the
                    // point check.
                    var idsBefore = Test.GetIds();
                    dataList.Clear();
                    if (par.Value["Точка вставки"].Length != 0)
                    {
                        var opt = par.Value["Повернуть на 180"];
                        if ((opt == "R") || (opt == "R-повернуть луч на 180 градусов"))
                            dataList.Add(cStr + "R" + ENT);

                        var value = par.Value["Точка вставки"];
                        dataList.Add(cStr + value + ENT);
                        dataList.Add("c " + ESC);
                        // The sequence of rotate line, point line and ESC line is the same as in
                        // the horizontal variant, here sent to mcconstz.
                        Test.ExecuteCommand("mcconstz", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        //4 T_CONST_CREATE_CONSTCRS_EX
        [CommandMethod(T_CONST_CREATE_CONSTCRS_EX, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_CONST_CREATE_CONSTCRS_EX()
        {
            string[] paramList = new string[]
            {
              "Точка вставки",
                "Четверть",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTCRS_EX);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both the point and the quarter are required, as in the plain version. A row
                    // missing either one gets the insertion-point notice.
                    if ((par.Value["Точка вставки"].Length != 0)&&(par.Value["Четверть"].Length!=0))
                    {
                        var idsBefore = Test.GetIds();
                        dataList.Clear();
                        // The quarter becomes a single-letter line placed before the point. For
                        // "O-четвёртая четверть" with point "0,0", the list is "c O{ENTER}", "c
                        // 0,0{ENTER}", "c {ESC}". An unknown quarter adds no line, so the point
                        // becomes the first input.
                        switch (par.Value["Четверть"])
                        {
                            case "F":
                            case "F-первая четверть":
                                dataList.Add("c F" + ENT);
                                break;
                            case "S":
                            case "S-вторая четверть":
                                dataList.Add("c S" + ENT);
                                break;
                            case "T":
                            case "T-третья четверть":
                                dataList.Add("c T" + ENT);
                                break;
                            case "O":
                            case "O-четвёртая четверть":
                                dataList.Add("c O" + ENT);
                                break;
                            default:
                                break;
                        }
                        var value = par.Value["Точка вставки"];
                        dataList.Add(cStr + value + ENT);
                        dataList.Add("c " + ESC);
                        Test.ExecuteCommand("mcconstcrs", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        //5 T_CONST_CREATE_CONSTHB_EX
        [CommandMethod(T_CONST_CREATE_CONSTHB_EX, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_CONST_CREATE_CONSTHB_EX()
        {
            string[] paramList = new string[]
          {
              "Точка вставки",
                "Угол",
                "Объекты",
                "Образец"
          };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTHB_EX);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // As in the plain version, a row lacking either value is skipped with no
                    // notice.
                    if ((par.Value["Точка вставки"].Length != 0)&&(par.Value["Угол"].Length!=0))
                    {
                        var idsBefore = Test.GetIds();
                        dataList.Clear();

                        var value = par.Value["Точка вставки"];
                        dataList.Add(cStr + value + ENT);
                        // Unlike the plain version, an angle starting with "0x" is not passed
                        // through getStringPositionFromPoint. It is typed exactly as it stands in
                        // the row.
                        value = par.Value["Угол"];
                        // The angle, a point or a plain number, is followed by an ESC to close
                        // the command.
                        dataList.Add(cStr + value + ENT);
                        dataList.Add("c " + ESC);
                        Test.ExecuteCommand("mcconsthb", "", dataList);
                    }
                    

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        //6 T_CONST_CREATE_CONSTHW_EX
        [CommandMethod(T_CONST_CREATE_CONSTHW_EX, CommandFlags.NoUndoMarker | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_CONST_CREATE_CONSTHW_EX()
        {
            string[] paramList = new string[]
            {
             "Точка вставки",
                "Базовый угол",
                "Угол",
                "Объекты",
                "Образец"
            };

            testSet = new Common("Объекты", paramList, T_CONST_CREATE_CONSTHW_EX);
            List<string> dataList = testSet.DataList;
            foreach (Param par in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // The OR condition works as in the plain version: any one non-empty field is
                    // enough, and an empty field is typed as a bare "c {ENTER}" line.
                    if ((par.Value["Точка вставки"].Length != 0) || (par.Value["Базовый угол"].Length != 0) || (par.Value["Угол"].Length != 0))
                    {
                        var idsBefore = Test.GetIds();
                        dataList.Clear();

                        var value = par.Value["Точка вставки"];
                        dataList.Add(cStr + value + ENT);
                        value = par.Value["Базовый угол"];
                        dataList.Add(cStr + value + ENT);
                        value = par.Value["Угол"];
                        dataList.Add(cStr + value + ENT);
                        dataList.Add("c " + ESC);
                        // The command gets three value lines and then the ESC line, in the order
                        // point, base angle, angle. None of the values is converted, even those
                        // starting with "0x".
                        Test.ExecuteCommand("mcconsthw", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указана точка вставки");
                    }


                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }
            // Only here is the whole run checked, after every row has been sent or reported as
            // failed.
            testSet.testCheck();
        }
    }
}

/*
 * Defines four session commands that run table-driven tests of equipment, port and trace
 * insertion. Each test command builds a Common test set from its column list and its own command
 * name, then walks the rows of that set. For each row it turns the cells into a space-separated
 * argument string of "obj=" and "pt=x,y,z" entries and runs a command through
 * McContext.TestExecuteCommand. It then passes the ids captured before that run to
 * handleCheckFull. An exception in a row goes to falseTestRun and the loop moves on; testCheck
 * runs once after the last row.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using TestTool;

namespace SPDSTests
{
    class Communication
    {
        const string T_COMM = "T_COMM";
        const string T_COMM_EQUIPMENT = "T_COMM_EQUIPMENT";
        const string T_COMM_PORT = "T_COMM_PORT";
        const string T_COMM_TRACE = "T_COMM_TRACE";

        /// <summary>
        /// Each test command replaces this with a new Common, so it holds the set of whichever test
        /// ran last.
        /// </summary>
        private Common testSet;

        /// <summary>
        /// Shows the three test command names as notifications and runs no test itself.
        /// </summary>
        [CommandMethod(T_COMM, CommandFlags.Session | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test()
        {
            McContext.ShowNotification("001 " + T_COMM_EQUIPMENT + " - Вставка оборудования");
            McContext.ShowNotification("002 " + T_COMM_PORT + " - Вставка коннектора");
            McContext.ShowNotification("003 " + T_COMM_TRACE + " - Вставка трассы");
        }

        [CommandMethod(T_COMM_EQUIPMENT, CommandFlags.Session | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_COMM_EQUIPMENT()
        {
            string[] col = { "Стек", "Объект привязки", "Точка вставки", "Направление", "Объекты", "Образец" };
            // The indexes used below depend on this order: col[1] anchor object, col[2] insertion
            // point, col[3] direction, col[4] objects, which is also the column handed to Common
            // and handleCheckFull.
            testSet = new Common(col[4], col, T_COMM_EQUIPMENT);

            foreach (var item in testSet.List)
            {
                // showRow comes before the try, so a row is shown even when it is skipped just
                // below.
                testSet.showRow();
                try
                {
                    // A row is skipped when the anchor is empty and either the point or the
                    // direction is empty; an anchor alone, with both other cells empty, still
                    // runs.
                    if (item.Value[col[1]].Length == 0 && (item.Value[col[2]].Length == 0 || item.Value[col[3]].Length == 0))
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }

                    // Captured before the command executes and handed to handleCheckFull after it.
                    List<McObjectId> ids = Test.GetIds();
                    string pars = "";
                    string objParam = item.Value[col[1]];
                    string ptParam = item.Value[col[2]];
                    string direction = item.Value[col[3]];
                    // An anchor of exactly one character matches neither branch, so the command
                    // runs with an empty argument string.
                    if (objParam.Length > 1)
                    {
                        // Only an anchor starting with "0x" is used; any other anchor of two or
                        // more characters also leaves pars empty.
                        if (objParam[0] == '0' && objParam[1] == 'x')
                        {
                            Point3d pt = Test.getPositionFromPoint(ptParam);
                            // Replace(',', '.') turns a comma decimal separator from the current
                            // culture into a dot, so X=1.5, Y=2, Z=0 gives "pt=1.5,2,0". The point
                            // is resolved before the length check below, even when it is not
                            // appended.
                            string ptOP = "pt=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            pars += "obj=" + objParam;
                            // Point and direction are appended only as a pair; otherwise just
                            // "obj=..." is passed.
                            if (ptParam.Length > 0 && direction.Length > 0)
                            {
                                pars += " " + ptOP;
                                pt = Test.getPositionFromPoint(direction);
                                ptOP = "pt=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                                pars += " " + ptOP;
                            }
                        }
                    }
                    else if (objParam.Length == 0)
                    {
                        // The row check above ensures both point and direction are filled here, so
                        // two pt= entries follow: insertion point, then direction.
                        Point3d pt = Test.getPositionFromPoint(ptParam);
                        string ptOP = "pt=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        pars += " " + ptOP;

                        pt = Test.getPositionFromPoint(direction);
                        ptOP = "pt=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        pars += " " + ptOP;
                    }

                    McContext.ShowNotification(pars);
                    McContext.TestExecuteCommand("SPEQUIPMENT", pars);
                    testSet.handleCheckFull(col[4], item, ids);
                }
                catch (Exception e)
                {
                    // Records the failure for this row; the remaining rows still run.
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }

        [CommandMethod(T_COMM_PORT, CommandFlags.Session | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_COMM_PORT()
        {
            string[] col = { "Стек", "Точка вставки", "Направление", "Объекты", "Образец" };
            testSet = new Common(col[3], col, T_COMM_PORT);

            foreach (var item in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // A port row needs both a point and a direction cell.
                    if (item.Value[col[1]].Length == 0 || item.Value[col[2]].Length == 0)
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }

                    List<McObjectId> ids = Test.GetIds();
                    string pars = "";
                    string pt = item.Value[col[1]];
                    string dir = item.Value[col[2]];
                    // pt= entries are added only when both cells start with "0x"; otherwise spport
                    // runs with an empty argument string.
                    if (pt.Length > 1 && dir.Length > 1)
                    {
                        if (pt[0] == '0' && pt[1] == 'x' && dir[0] == '0' && dir[1] == 'x')
                        {
                            Point3d wpt = Test.getPositionFromPoint(pt);
                            string ptOP = "pt=" + wpt.X.ToString().Replace(',', '.') + "," + wpt.Y.ToString().Replace(',', '.') + "," + wpt.Z.ToString().Replace(',', '.');
                            pars += " " + ptOP;
                            wpt = Test.getPositionFromPoint(dir);
                            ptOP = "pt=" + wpt.X.ToString().Replace(',', '.') + "," + wpt.Y.ToString().Replace(',', '.') + "," + wpt.Z.ToString().Replace(',', '.');
                            pars += " " + ptOP;
                        }
                    }

                    McContext.ShowNotification(pars);
                    McContext.TestExecuteCommand("spport", pars);
                    testSet.handleCheckFull(col[3], item, ids);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }
            }
            testSet.testCheck();
        }

        [CommandMethod(T_COMM_TRACE, CommandFlags.Session | CommandFlags.Modal | CommandFlags.NoInternalLock)]
        public void test_T_COMM_TRACE()
        {
            string[] col = { "Стек", "Траектория", "Объекты", "Образец" };
            testSet = new Common(col[2], col, T_COMM_TRACE);

            foreach (var item in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (item.Value["Траектория"].Length == 0)
                    {
                        McContext.ShowNotification("Не указаны объекты");
                        continue;
                    }

                    List<McObjectId> ids = Test.GetIds();
                    string pars = "";
                    // The cell is split on single spaces. A token starting with "PT" loses its
                    // first three characters, and the rest is resolved to a coordinate entry.
                    // Every other token is copied through unchanged, so the order of tokens
                    // becomes the order of arguments.
                    string[] traceParam = item.Value["Траектория"].Split(' ');
                    for (int i = 0; i < traceParam.Length; i++)
                    {
                        // A token shorter than two characters, such as the empty token left by two
                        // adjacent spaces, throws here, and the catch reports the row as failed.
                        if (traceParam[i][0] == 'P'  && traceParam[i][1] == 'T')
                        {
                            string cleanedPoint = traceParam[i].Remove(0, 3);
                            Point3d pt = Test.getPositionFromPoint(cleanedPoint);
                            string ptOP = "pt=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                            pars += " " + ptOP;
                        }
                        else
                        {
                            pars += " " + traceParam[i];
                        }
                    }

                    McContext.ShowNotification(pars);
                    McContext.TestExecuteCommand("sptrace", pars);
                    // Here the objects column is col[2], matching the column given to Common
                    // above.
                    testSet.handleCheckFull(col[2], item, ids);
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }
            }
            // Runs once after all rows, including those skipped or failed.
            testSet.testCheck();
        }

    }
}

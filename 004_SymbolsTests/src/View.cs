/*
 * Runs data-driven tests that create view, section and extra-view designations in three ways. The
 * first way passes one scripted argument string to mcsect, mcview or mceview. The second builds
 * McSectionVS, McEntityView, McNoteVS and McSymbolVS objects directly. The third replays a list of
 * typed input lines through TestTool.Test.ExecuteCommand. Each test command builds a Common from a
 * column list and its own command name, walks testSet.List row by row, takes a snapshot of the
 * existing object ids, creates that row's objects, and passes the row and the snapshot to
 * handleCheckFull. An exception inside a row goes to falseTestRun so the later rows still run, and
 * testCheck is called once after the loop.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Runtime;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Drawing;
using TestTool;

namespace SymbolsTests
{
    /// <summary>
    /// Every public method is registered as a host command through CommandMethod. The methods share
    /// only the testSet field.
    /// </summary>
    class View
    {
        /// <summary>
        /// Command names for the scripted variants, which hand a single argument string to
        /// McContext.TestExecuteCommand. Each name is also passed as the third argument to Common.
        /// </summary>
        const string T_VIEWS_CREATE_SECT = "T_VIEWS_CREATE_SECT";
        const string T_VIEWS_CREATE_VIEW = "T_VIEWS_CREATE_VIEW";
        const string T_VIEWS_CREATE_EVIEW = "T_VIEWS_CREATE_EVIEW";

        /// <summary>
        /// Command names for the variants that build the entities in code and add their DbEntity
        /// through Common.addObject, without running the drawing command.
        /// </summary>
        const string T_VIEWS_CREATE_SECT_MCAD = "T_VIEWS_CREATE_SECT_MCAD";
        const string T_VIEWS_CREATE_VIEW_MCAD = "T_VIEWS_CREATE_VIEW_MCAD";
        const string T_VIEWS_CREATE_EVIEW_MCAD = "T_VIEWS_CREATE_EVIEW_MCAD";

        /// <summary>
        /// Command names for the variants that replay a list of input lines through
        /// TestTool.Test.ExecuteCommand. These type coordinates and set controls in the "Виды,
        /// разрезы, сечения" dialog by window path.
        /// </summary>
        const string T_VIEWS_CREATE_SECT_EX = "T_VIEWS_CREATE_SECT_EX";
        const string T_VIEWS_CREATE_VIEW_EX = "T_VIEWS_CREATE_VIEW_EX";
        const string T_VIEWS_CREATE_EVIEW_EX = "T_VIEWS_CREATE_EVIEW_EX";

        /// <summary>
        /// Prefixes for the replayed input lines. cStr precedes a coordinate triple from
        /// getPositionFromPoint, and sStr precedes the integer X,Y pair from
        /// getWorldPositionFromPoint.
        /// </summary>
        const string cStr = "c ";
        const string wStr = "w ";
        const string sStr = "s ";
        /// <summary>
        /// Key tokens appended after a prefixed value. ENT follows every typed coordinate triple,
        /// and LEFT follows the second copy of a screen position.
        /// </summary>
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";
        /// <summary>
        /// The data set for the running command. Each test command assigns a new Common here before
        /// its loop, so rows are only read from the instance that command created.
        /// </summary>
        Common testSet;

        /// <summary>
        /// Shows the numbered names of the three scripted creation commands as notifications. It
        /// reads no data and creates nothing. Its flags omit Redraw, which every other command here
        /// sets.
        /// </summary>
        [CommandMethod("T_VIEWS_CREATE", CommandFlags.Transparent | CommandFlags.Session | CommandFlags.UsePickSet)]
        public void test000()
        {
            McContext.ShowNotification("001 T_VIEWS_CREATE_SECT - Нет. ");
            McContext.ShowNotification("002 T_VIEWS_CREATE_VIEW - Нет. ");
            McContext.ShowNotification("003 T_VIEWS_CREATE_EVIEW - Нет. ");
        }

        /// <summary>
        /// Scripted section test. For each row it builds one argument string for mcsect from the
        /// trajectory points, the direction point, dialog messages and the designation point, then
        /// runs the command and checks the row.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_SECT, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void TEST_VIEWS_CREATE_SECT()
        {
            // Column names passed to Common. The same literal strings are used below as keys into
            // data.Value, so the two must stay in step.
            string[] columns = {"Траектории", "Направление", 
                          "Разрез/Сечение", "Точка вставки обозначения",
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов","Образец","Примечание" };
            // "Объекты" is also the first argument given to handleCheckFull for every row.
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_SECT);
            // Each Param is one data row, and its Value maps a column name to that cell's text.
            foreach (Param data in testSet.List)
            {
                // Called first for every row, including rows that are later skipped by the
                // empty-cell check or end in an exception.
                testSet.showRow();
                // The try covers one row only. An exception from point parsing, command execution
                // or checking is passed to falseTestRun, and the loop continues with the next row.
                try
                {
                    // Snapshot of the object ids before anything is created. handleCheckFull
                    // receives it with the row, so it must be taken before TestExecuteCommand
                    // runs.
                    List<McObjectId> oldIds = TestTool.Test.GetIds();

                    // The trajectory and direction cells must both be non-empty; otherwise nothing
                    // runs and only a notification is shown. Other cells may be empty and are then
                    // sent as empty text.
                    if (data.Value["Траектории"].Length != 0 && data.Value["Направление"].Length != 0)
                    {
                        // Argument string for mcsect. Tokens are separated by spaces, and the
                        // order of the appends below is the order of the tokens in the string.
                        string str = "";
                        // The trajectory cell holds several points separated by ';', and each one
                        // becomes its own pt= token in cell order. A cell with three parts gives
                        // three tokens.
                        foreach (string p in data.Value["Траектории"].Split(';'))
                        {
                            Point3d point1 = TestTool.Test.getPositionFromPoint(p);
                            // ToString follows the current culture, which may write a decimal
                            // comma. Replacing it with a dot keeps the comma free as the
                            // coordinate separator: X=12,5, Y=3, Z=0 becomes "12.5,3,0".
                            string sp1 = point1.X.ToString().Replace(',', '.') + "," + point1.Y.ToString().Replace(',', '.') + "," + point1.Z.ToString().Replace(',', '.');
                            str += " pt=" + sp1 + " ";
                        }

                        // Appended after the last trajectory point, so the direction point that
                        // follows is separated from the trajectory list.
                        str += " OPT=";

                        Point3d point = TestTool.Test.getPositionFromPoint(data.Value["Направление"]);
                        string sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp + " ";

                        // Only the exact text "1" takes the first branch; any other value,
                        // including an empty cell, takes the default. Each branch unchecks one of
                        // the two controls and checks the other, so exactly one ends up checked.
                        switch (data.Value["Разрез/Сечение"])
                        {
                            case ("1"): str += " WM=DLG/0x1605,BM_SETCHECK,BST_UNCHECKED "; str += " WM=DLG/0x1606,BM_SETCHECK,BST_CHECKED ";
                                break;
                            default: str += " WM=DLG/0x1606,BM_SETCHECK,BST_UNCHECKED "; str += " WM=DLG/0x1605,BM_SETCHECK,BST_CHECKED ";
                                break;
                        }

                        // The rotated and unfolded flags go to the same control with 0x9CE0 and
                        // 0x9CE1 as the third argument. "1" sends 1, and any other text sends 0.
                        switch (data.Value["Повернуто"])
                        {
                            case ("1"): str += " WM=DLG/0x8CA2,0x402,0x9CE0,1 "; break;
                            default: str += " WM=DLG/0x8CA2,0x402,0x9CE0,0 "; break;
                        }

                        switch (data.Value["Развернуто"])
                        {
                            case ("1"): str += " WM=DLG/0x8CA2,0x402,0x9CE1,1 "; break;
                            default: str += " WM=DLG/0x8CA2,0x402,0x9CE1,0 "; break;
                        }

                        // Cell text is inserted unchanged between double quotes. The scale field
                        // is addressed through a two-level path, as control 0x3E9 under 0x1602.
                        str += " WM=DLG/0x1602/0x3E9,WM_SETTEXT,0,\"" + data.Value["Масштаб"] + "\" ";
                        // The letter is written to two controls, and the index is handled the same
                        // way below, so each pair receives identical text.
                        str += " WM=DLG/0x15FC,WM_SETTEXT,0,\"" + data.Value["Буква"] + "\" ";
                        str += " WM=DLG/0x15FE,WM_SETTEXT,0,\"" + data.Value["Буква"] + "\" ";
                        str += " WM=DLG/0x15FD,WM_SETTEXT,0,\"" + data.Value["Индекс"] + "\" ";
                        str += " WM=DLG/0x15FF,WM_SETTEXT,0,\"" + data.Value["Индекс"] + "\" ";
                        // Zone and sheet go in as raw cell text here. The MCAD and EX variants
                        // instead pass the sheet through int.Parse.
                        str += " WM=DLG/0x1603,WM_SETTEXT,0,\"" + data.Value["Зона"] + "\" ";
                        str += " WM=DLG/0x160B,WM_SETTEXT,0,\"" + data.Value["Лист"] + "\" ";
                        // In this variant the checkbox is set unconditionally. The view and
                        // extra-view variants set it only when a designation point is given.
                        str += " WM=DLG/0x1609,BM_SETCHECK,BST_CHECKED ";

                        // WM_COMMAND with IDOK is the standard OK command of a Win32 dialog. Every
                        // dialog field is set before it, and the designation point is appended
                        // after it.
                        str += " WM=DLG,WM_COMMAND,IDOK ";

                        // Parsed for every row in this variant, since the checkbox above is always
                        // checked.
                        Point3d point3 = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                        string sp3 = point3.X.ToString().Replace(',', '.') + "," + point3.Y.ToString().Replace(',', '.') + "," + point3.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp3 + " ";

                        // Echoes the full argument string before running it, so a failing row can
                        // be matched to the exact input it sent.
                        McContext.ShowNotification("mcsect " + str);

                        // The command name and its argument string are passed separately.
                        McContext.TestExecuteCommand("mcsect", str);

                        // Receives the row and the pre-run snapshot. It is reached only after the
                        // command returns without throwing.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Rows missing a trajectory or a direction get no snapshot check and no
                        // handleCheckFull call.
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception e)
                {
                    // Reports the failure for this row only. The loop then continues, so one bad
                    // row does not stop the rest.
                    testSet.falseTestRun(e);
                }

            }
            // Called once after every row has run, been skipped or failed.
            testSet.testCheck();
        }


        /// <summary>
        /// Scripted view test for mcview. The string holds the insertion and direction points, then
        /// the dialog settings and OK, then the designation point only when that cell is filled.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_VIEW, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void TEST_VIEWS_CREATE_VIEW()
        {
            // The section columns without the trajectory and cut/section type, with "Точка
            // вставки" as the first point.
            string[] columns = {
                          "Точка вставки", "Направление", "Точка вставки обозначения",
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_VIEW);
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> oldIds = TestTool.Test.GetIds();

                    // The insertion and direction points are required, and the designation point
                    // is optional in this variant.
                    if (data.Value["Точка вставки"].Length != 0 && data.Value["Направление"].Length != 0)
                    {
                        string str = "";
                        // point and sp are reused for the direction point two lines below. The
                        // first pt= token is appended before they are overwritten, so no
                        // coordinate is lost.
                        Point3d point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки"]);
                        string sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp + " ";
                        point = TestTool.Test.getPositionFromPoint(data.Value["Направление"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');

                        str += " pt=" + sp + " ";

                        // Same rule as in the section test: only "1" sends 1.
                        switch (data.Value["Повернуто"])
                        {
                            case ("1"): str += " WM=DLG/0x8CA2,0x402,0x9CE0,1 "; break;
                            default: str += " WM=DLG/0x8CA2,0x402,0x9CE0,0 "; break;
                        }

                        switch (data.Value["Развернуто"])
                        {
                            case ("1"): str += " WM=DLG/0x8CA2,0x402,0x9CE1,1 "; break;
                            default: str += " WM=DLG/0x8CA2,0x402,0x9CE1,0 "; break;
                        }


                        // The same control paths as the section test, so the letter and index
                        // again each go to two controls.
                        str += " WM=DLG/0x1602/0x3E9,WM_SETTEXT,0,\"" + data.Value["Масштаб"] + "\" ";
                        str += " WM=DLG/0x15FC,WM_SETTEXT,0,\"" + data.Value["Буква"] + "\" ";
                        str += " WM=DLG/0x15FE,WM_SETTEXT,0,\"" + data.Value["Буква"] + "\" ";
                        str += " WM=DLG/0x15FD,WM_SETTEXT,0,\"" + data.Value["Индекс"] + "\" ";
                        str += " WM=DLG/0x15FF,WM_SETTEXT,0,\"" + data.Value["Индекс"] + "\" ";

                        str += " WM=DLG/0x1603,WM_SETTEXT,0,\"" + data.Value["Зона"] + "\" ";
                        str += " WM=DLG/0x160B,WM_SETTEXT,0,\"" + data.Value["Лист"] + "\" ";

                        // The checkbox and the trailing designation point are controlled by the
                        // same empty check, so either both appear in the string or neither does.
                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            str += " WM=DLG/0x1609,BM_SETCHECK,BST_CHECKED ";
                        }

                        // OK follows all field settings. The optional designation point comes
                        // after it.
                        str += " WM=DLG,WM_COMMAND,IDOK ";

                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            Point3d point3 = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            string sp3 = point3.X.ToString().Replace(',', '.') + "," + point3.Y.ToString().Replace(',', '.') + "," + point3.Z.ToString().Replace(',', '.');
                            str += " pt=" + sp3 + " ";
                        }

                        // Echoes the mcview argument string before execution.
                        McContext.ShowNotification("mcview " + str);

                        // Runs mcview with the assembled argument string.
                        McContext.TestExecuteCommand("mcview", str);

                        // Called only when both required points were present and the command
                        // returned.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // A skipped row still got its id snapshot above but is not checked.
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception e)
                {
                    // Failure is recorded for this row, and the loop moves on.
                    testSet.falseTestRun(e);
                }

            }
            // Runs after the loop over all rows.
            testSet.testCheck();
        }


        /// <summary>
        /// Scripted extra-view test for mceview. Three points come before the dialog (insertion,
        /// size, rack), then the dialog settings and OK, then the parametric-object point and the
        /// optional designation point.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_EVIEW, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void test_T_VIEWS_CREATE_EVIEW()
        {
            // Adds size, rack and parametric-object points to the view columns. There is no
            // "Примечание" column here.
            string[] columns = {
                          "Точка вставки", "Размер(точка)", "Точка вставки полки", "Точка вставки обозначения",
                          "Точка вставки пар.объекта", 
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов","Образец" };
            // The column list and this command name go to a fresh Common, which replaces the
            // previous one in testSet.
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_EVIEW);
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // All four point cells must be filled. The designation point stays optional.
                    if (data.Value["Точка вставки"].Length != 0 && data.Value["Точка вставки полки"].Length != 0
                        && data.Value["Точка вставки пар.объекта"].Length != 0 && data.Value["Размер(точка)"].Length != 0)
                    {
                        // Taken inside the check in this variant, so skipped rows take no
                        // snapshot. It still comes before the command runs.
                        List<McObjectId> oldIds = TestTool.Test.GetIds();

                        string str = "";
                        Point3d point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки"]);
                        string sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp + " ";

                        // The size point is sent as an ordinary pt= token between the insertion
                        // point and the rack point.
                        point = TestTool.Test.getPositionFromPoint(data.Value["Размер(точка)"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp + " ";

                        // The rack point is the last point before the dialog messages.
                        point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки полки"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp + " ";

                        // Only "1" counts as set, as in the other scripted tests.
                        switch (data.Value["Повернуто"])
                        {
                            case ("1"): str += " WM=DLG/0x8CA2,0x402,0x9CE0,1 "; break;
                            default: str += " WM=DLG/0x8CA2,0x402,0x9CE0,0 "; break;
                        }

                        switch (data.Value["Развернуто"])
                        {
                            case ("1"): str += " WM=DLG/0x8CA2,0x402,0x9CE1,1 "; break;
                            default: str += " WM=DLG/0x8CA2,0x402,0x9CE1,0 "; break;
                        }

                        // There is no cut/section selection here. The remaining fields use the
                        // same control paths as the view test.
                        str += " WM=DLG/0x1602/0x3E9,WM_SETTEXT,0,\"" + data.Value["Масштаб"] + "\" ";
                        str += " WM=DLG/0x15FC,WM_SETTEXT,0,\"" + data.Value["Буква"] + "\" ";
                        str += " WM=DLG/0x15FE,WM_SETTEXT,0,\"" + data.Value["Буква"] + "\" ";
                        str += " WM=DLG/0x15FD,WM_SETTEXT,0,\"" + data.Value["Индекс"] + "\" ";
                        str += " WM=DLG/0x15FF,WM_SETTEXT,0,\"" + data.Value["Индекс"] + "\" ";

                        str += " WM=DLG/0x1603,WM_SETTEXT,0,\"" + data.Value["Зона"] + "\" ";
                        str += " WM=DLG/0x160B,WM_SETTEXT,0,\"" + data.Value["Лист"] + "\" ";
                        // The checkbox is set only when a designation point will follow after OK.
                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            str += " WM=DLG/0x1609,BM_SETCHECK,BST_CHECKED ";
                        }
                        str += " WM=DLG,WM_COMMAND,IDOK ";

                        // The parametric-object point comes right after OK and before the optional
                        // designation point. The EX variant uses the same order.
                        point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки пар.объекта"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        str += " pt=" + sp + " ";

                        // Appended last and only when filled, matching the checkbox decision
                        // above.
                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                            str += " pt=" + sp + " ";
                        }

                        // Echoes the mceview argument string.
                        McContext.ShowNotification("mceview " + str);

                        // Runs mceview with the assembled string.
                        McContext.TestExecuteCommand("mceview", str);

                        // Checks the row against the snapshot taken after validation.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Shown when any of the four required point cells is empty.
                        McContext.ShowNotification("Не указаны координаты");
                    }
                }
                catch (Exception e)
                {
                    // Per-row failure; the remaining rows still run.
                    testSet.falseTestRun(e);
                }

            }
            // Runs once after the loop.
            testSet.testCheck();
        }

        /// <summary>
        /// Builds a section and its plan-view symbol in code instead of running mcsect. The section
        /// points come from the trajectory, the direction becomes an angle, and the symbol copies
        /// the section's letter, index, zone and sheet.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_SECT_MCAD, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void TEST_VIEWS_CREATE_SECT_MCAD()
        {
            string[] columns = {"Траектории", "Направление", 
                          "Разрез/Сечение", "Точка вставки обозначения",
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов","Образец","Примечание" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_SECT_MCAD);
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Snapshot before either object is added through Common.addObject.
                    List<McObjectId> oldIds = TestTool.Test.GetIds();

                    if (data.Value["Траектории"].Length != 0 && data.Value["Направление"].Length != 0)
                    {
                        // Points are added in cell order, so the section keeps the trajectory
                        // order.
                        McSectionVS section = new McSectionVS();
                        string[] points = data.Value["Траектории"].Split(';');
                        for (int i = 0; i < points.Length; i++)
                        {
                            Point3d point = TestTool.Test.getPositionFromPoint(points[i]);
                            section.Points.Add(point);
                        }
                        // The angle is measured from the last trajectory point, not the first, to
                        // the direction point.
                        Point3d point1 = TestTool.Test.getPositionFromPoint(points[points.Length - 1]);
                        Point3d point2 = TestTool.Test.getPositionFromPoint(data.Value["Направление"]);
                        // Parsed unconditionally, because this variant always creates the symbol.
                        Point3d pointIns = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);

                        // Atan2 returns radians in (-π, π]. A last point of (0,0) with direction
                        // (0,10) gives π/2 ≈ 1.5708, and with direction (-10,0) gives π.
                        double ang = Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);

                        String sheet = "";
                        if (data.Value["Лист"].Length != 0)
                        {
                            // The round trip through int means the sheet must be an integer: "03"
                            // becomes "3", while "A" throws FormatException and the row fails
                            // through falseTestRun.
                            sheet = Convert.ToString(int.Parse(data.Value["Лист"]));
                        }
                        String word = (data.Value["Буква"]);
                        String index = (data.Value["Индекс"]);
                        bool isSection = false;
                        // Any value other than exactly "0" sets the flag, including an empty cell.
                        // The scripted variants treat only "1" as set, so an empty cell behaves
                        // differently there. The same rule applies to the two flags below.
                        if (data.Value["Разрез/Сечение"] == "0") isSection = false; else isSection = true;
                        String zone = (data.Value["Зона"]);
                        String scale = (data.Value["Масштаб"]);
                        bool isUn = false;
                        if (data.Value["Развернуто"] == "0") isUn = false; else isUn = true;
                        bool isTu = false;
                        if (data.Value["Повернуто"] == "0") isTu = false; else isTu = true;

                        section.Dir = ang;
                        // Assigned only when the cell was filled. Otherwise Sheet keeps the value
                        // the new section had, and the symbol copies that value.
                        if (sheet.Length != 0) section.Sheet = int.Parse(sheet);

                        section.Word = word;
                        section.Index = index;
                        section.IsSection = isSection;
                        section.Zone = zone;
                        // A fixed length used for every row; no column feeds it.
                        section.Len = 20;

                        // The designation is a separate McSymbolVS of type PlanView.
                        McSymbolVS symbol = new McSymbolVS();
                        symbol.Type = McEntityVS.VSTypesType.PlanView;

                        // These fields are read back from the section after being set, so both
                        // objects carry the same letter, index, zone and sheet.
                        symbol.Index = section.Index;
                        symbol.Word = section.Word;
                        symbol.Zone = section.Zone;
                        symbol.Sheet = section.Sheet;
                        symbol.Origin = pointIns;
                        symbol.LScale = scale;
                        symbol.IsUnfolded = isUn;
                        symbol.IsTurned = isTu;

                        // Prints the section and symbol properties before they are added, so the
                        // values used can be seen for each row.
                        McContext.ShowNotification("SECTION");
                        McContext.ShowNotification("Pointscont " + section.Points.Count.ToString());
                        McContext.ShowNotification("Zone " + section.Zone.ToString());
                        McContext.ShowNotification("Word " + section.Word.ToString());
                        McContext.ShowNotification("Index " + section.Index.ToString());
                        McContext.ShowNotification("Sheet " + section.Sheet.ToString());
                        McContext.ShowNotification("Dir " + section.Dir.ToString());
                        McContext.ShowNotification("is section " + section.IsSection.ToString());
                        McContext.ShowNotification("SYMBOL");
                        McContext.ShowNotification("isturned " + symbol.IsTurned.ToString());
                        McContext.ShowNotification("isunfolded " + symbol.IsUnfolded.ToString());
                        McContext.ShowNotification("scale" + symbol.LScale.ToString());
                        // The section is added before the symbol, and both go through
                        // Common.addObject using their DbEntity.
                        Common.addObject(section.DbEntity);
                        Common.addObject(symbol.DbEntity);

                        // Checks both added objects against the snapshot.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Nothing is built for this row.
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception e)
                {
                    // Any exception from parsing or adding objects fails this row only.
                    testSet.falseTestRun(e);
                }

            }
            // Runs after all rows.
            testSet.testCheck();
        }


        /// <summary>
        /// Builds an McEntityView directly, with the angle taken from the insertion point to the
        /// direction point. An optional PlanView symbol copies the view's identifying fields.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_VIEW_MCAD, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void TEST_VIEWS_CREATE_VIEW_MCAD()
        {
            string[] columns = {
                          "Точка вставки", "Направление", "Точка вставки обозначения",
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_VIEW_MCAD);
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Taken before the view is added.
                    List<McObjectId> oldIds = TestTool.Test.GetIds();

                    if (data.Value["Точка вставки"].Length != 0 && data.Value["Направление"].Length != 0)
                    {
                        McEntityView view = new McEntityView();
                        Point3d point1 = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки"]);
                        Point3d point2 = TestTool.Test.getPositionFromPoint(data.Value["Направление"]);
                        // The angle runs from the insertion point to the direction point. (10,10)
                        // to (20,10) gives 0, and (10,10) to (10,0) gives -π/2.
                        double ang = Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
                        String word = (data.Value["Буква"]);
                        String index = (data.Value["Индекс"]);
                        String sheet = "";
                        if (data.Value["Лист"].Length != 0)
                        {
                            // Integer round trip, as in the section variant. Non-numeric text
                            // fails the row.
                            sheet = Convert.ToString(int.Parse(data.Value["Лист"]));
                        }
                        String zone = (data.Value["Зона"]);
                        bool isUn = false;
                        // Any value except exactly "0" sets the flag; these flags are applied only
                        // to the symbol.
                        if (data.Value["Развернуто"] == "0") isUn = false; else isUn = true;
                        bool isTu = false;
                        if (data.Value["Повернуто"] == "0") isTu = false; else isTu = true;
                        // Scale is used only by the symbol; the view receives no scale.
                        String scale = (data.Value["Масштаб"]);

                        view.Angle = ang;
                        view.Index = index;
                        view.Origin = point1;
                        // Without a sheet value the view keeps its initial Sheet, which the symbol
                        // then copies.
                        if (sheet.Length != 0) view.Sheet = int.Parse(sheet);
                        view.Word = word;
                        view.Zone = zone;
                        // The view is added before the symbol is created. By then view.Word and
                        // the other fields the symbol reads are already set.
                        Common.addObject(view.DbEntity);

                        // The symbol is created only when a designation point is given, so rows
                        // without one add just the view.
                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            Point3d pointIns = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            McSymbolVS symbol = new McSymbolVS();
                            symbol.Type = McEntityVS.VSTypesType.PlanView;

                            symbol.Origin = pointIns;
                            symbol.Word = view.Word;
                            symbol.Zone = view.Zone;
                            symbol.Sheet = view.Sheet;
                            symbol.Index = view.Index;
                            symbol.LScale = scale;
                            symbol.IsTurned = isTu;
                            symbol.IsUnfolded = isUn;
                            Common.addObject(symbol.DbEntity);
                        }

                        // Checks the view, plus the symbol when one was added, against the
                        // snapshot.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Nothing is added for this row.
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception e)
                {
                    // Per-row failure.
                    testSet.falseTestRun(e);
                }

            }
            // Runs once after the loop.
            testSet.testCheck();
        }

        /// <summary>
        /// Builds an McNoteVS of type EView with a rack and a McParametricObject at the
        /// parametric-object point. An optional PlanView symbol copies the note's fields.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_EVIEW_MCAD, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void TEST_VIEWS_CREATE_EVIEW_MCAD()
        {
            string[] columns = {
                          "Точка вставки", "Размер(точка)", "Точка вставки полки", "Точка вставки обозначения",
                          "Точка вставки пар.объекта", 
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов","Образец" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_EVIEW_MCAD);
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (data.Value["Точка вставки"].Length != 0 && data.Value["Точка вставки полки"].Length != 0
                        && data.Value["Точка вставки пар.объекта"].Length != 0 && data.Value["Размер(точка)"].Length != 0)
                    {
                        // Taken only for rows that pass the check, before any object is added.
                        List<McObjectId> oldIds = TestTool.Test.GetIds();

                        Point3d point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки"]);
                        Point3d pointRack = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки полки"]);
                        Point3d pointEOb = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки пар.объекта"]);
                        Point3d pointSize = TestTool.Test.getPositionFromPoint(data.Value["Размер(точка)"]);
                        // Only X and Y of the size point are used, as the note's radii. A size
                        // point parsed as (30,15,0) gives XRadius 30 and YRadius 15, and Z is
                        // ignored.
                        double x = pointSize.X;
                        double y = pointSize.Y;
                        String word = (data.Value["Буква"]);
                        String index = (data.Value["Индекс"]);
                        String sheet = "";
                        if (data.Value["Лист"].Length != 0)
                        {
                            // Integer round trip; non-numeric text fails the row.
                            sheet = Convert.ToString(int.Parse(data.Value["Лист"]));
                        }
                        String scale = (data.Value["Масштаб"]);
                        String zone = (data.Value["Зона"]);
                        bool isTu = false;
                        // Any value other than exactly "0" counts as set. Both flags reach only
                        // the symbol.
                        if (data.Value["Повернуто"] == "0") isTu = false; else isTu = true;
                        bool isUn = false;
                        if (data.Value["Развернуто"] == "0") isUn = false; else isUn = true;

                        McNoteVS note = new McNoteVS();
                        note.Center = point;
                        // Every note is drawn with a rack, and the rack position comes from the
                        // rack point.
                        note.DrawRack = true;
                        note.Rack = pointRack;
                        note.XRadius = x;
                        note.YRadius = y;
                        note.Type = McNoteVS.TypesViews.EView;
                        note.Index = index;
                        // Assigned only when given. The symbol below copies note.Sheet either way.
                        if (sheet.Length != 0) note.Sheet = int.Parse(sheet);
                        note.Word = word;
                        note.Zone = zone;

                        // Only the origin comes from the data. The direction, name and view type
                        // are the same for every row.
                        McParametricObject pObject = new McParametricObject();

                        pObject.Origin = pointEOb;
                        pObject.Direction = new Vector3d(100, 50, 0);
                        pObject.Name = ("parametric");
                        pObject.ViewInXY = McParametricObject.ViewType.In_ZY;

                        // The note and the parametric object are added first; the symbol follows
                        // only when a designation point is given.
                        Common.addObject(note.DbEntity);
                        Common.addObject(pObject.DbEntity);

                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            Point3d pointIns = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            McSymbolVS symbol = new McSymbolVS();
                            symbol.Type = McEntityVS.VSTypesType.PlanView;

                            // Copied from the note after its fields were set, so the symbol
                            // matches the note's letter, zone, sheet and index.
                            symbol.Word = note.Word;
                            symbol.Zone = note.Zone;
                            symbol.LScale = scale;
                            symbol.Sheet = note.Sheet;
                            symbol.Origin = pointIns;
                            symbol.Index = note.Index;
                            symbol.IsTurned = isTu;
                            symbol.IsUnfolded = isUn;
                            Common.addObject(symbol.DbEntity);
                        }

                        // Checks every object added for this row against the snapshot.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Shown when any required point cell is empty.
                        McContext.ShowNotification("Не указаны координаты");
                    }
                }
                catch (Exception e)
                {
                    // Per-row failure.
                    testSet.falseTestRun(e);
                }

            }
            // Runs after all rows.
            testSet.testCheck();
        }

        /// <summary>
        /// Drives mcsect interactively. Each step becomes an input line in commands, which
        /// TestTool.Test.ExecuteCommand replays: typed coordinates, screen positions and control
        /// settings in the dialog addressed by window path.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_SECT_EX, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void test_T_VIEWS_CREATE_SECT_EX()
        {
            string[] columns = {"Траектории", "Направление", 
                          "Разрез/Сечение", "Точка вставки обозначения",
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов","Образец","Примечание" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_SECT_EX);
            // The list is owned by testSet and reused for every row, so it is cleared at the start
            // of each row.
            List<string> commands = testSet.DataList;
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> oldIds = TestTool.Test.GetIds();
                    // Cleared before the empty-cell check, so the list is empty for a skipped row.
                    commands.Clear();

                    if (data.Value["Траектории"].Length != 0 && data.Value["Направление"].Length != 0)
                    {
                        string[] points = data.Value["Траектории"].Split(';');
                        String sheet = "";
                        if (data.Value["Лист"].Length != 0)
                        {
                            // The integer round trip makes a non-numeric sheet fail the row before
                            // any input is replayed.
                            sheet = Convert.ToString(int.Parse(data.Value["Лист"]));
                        }
                        String word = (data.Value["Буква"]);
                        String index = (data.Value["Индекс"]);
                        bool isSection = false;
                        // Any value except exactly "0" counts as set, as in the MCAD variants.
                        if (data.Value["Разрез/Сечение"] == "0") isSection = false; else isSection = true;
                        String zone = (data.Value["Зона"]);
                        String scale = (data.Value["Масштаб"]);
                        bool isUn = false;
                        if (data.Value["Развернуто"] == "0") isUn = false; else isUn = true;
                        bool isTu = false;
                        if (data.Value["Повернуто"] == "0") isTu = false; else isTu = true;

                        // Each trajectory point is typed as cStr, the coordinates and {ENTER}, in
                        // cell order.
                        for (int i = 0; i < points.Length; i++)
                        {
                            Point3d point = TestTool.Test.getPositionFromPoint(points[i]);
                            string sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                            commands.Add(cStr + sp + ENT);
                        }

                        // Enter with no coordinates after the last trajectory point; this is the
                        // same as cStr followed by ENT.
                        commands.Add("c {ENTER}");

                        // The direction is given as an integer System.Drawing.Point, so only X and
                        // Y are sent. The Replace calls keep the usual pattern and leave integer
                        // text unchanged.
                        Point screenPoint = TestTool.Test.getWorldPositionFromPoint(data.Value["Направление"]);
                        string sc = screenPoint.X.ToString().Replace(',', '.') + "," + screenPoint.Y.ToString().Replace(',', '.');
                        commands.Add(sStr + sc);
                        // The same screen position is sent twice, the second time followed by the
                        // Left key token.
                        commands.Add(sStr + sc + LEFT);

                        // The path names the dialog by title and by #32770, the standard Win32
                        // dialog class, then a control class and index. The cell value is appended
                        // right after the trailing "st". Edit indexes 1, 2, 5 and 6 receive the
                        // letter, index, zone and sheet.
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/1/st" + word);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/2/st" + index);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/5/st" + zone);
                        // sheet is already a string, and it is empty when the cell was empty, so
                        // empty text is written.
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/6/st" + sheet.ToString());

                        // Scale goes into the Edit inside ComboBox 0.
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ComboBox/0/go>/Edit/0/st" + scale);

                        // Toolbar buttons are sent only for a set flag. Nothing is sent for a
                        // cleared flag, so that option stays as the dialog had it.
                        if (isTu) commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ToolbarWindow32/1/tc0");
                        if (isUn) commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ToolbarWindow32/1/tc1");

                        // Buttons are found by caption: "Сечение" when isSection is true,
                        // otherwise "Разрез".
                        if (isSection) commands.Add("w Виды, разрезы, сечения/#32770/0/go>Сечение/Button/0/bc0"); else commands.Add("w Виды, разрезы, сечения/#32770/0/go>Разрез/Button/0/bc0");
                        // The designation button is pressed before OK, and its point is typed only
                        // after OK.
                        if (data.Value["Точка вставки обозначения"].Length != 0) commands.Add("w Виды, разрезы, сечения/#32770/0/go>Вставить обозначение/Button/0/bc0");
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>ОК/Button/0/bc0");
                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            Point3d point3 = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            string sp3 = point3.X.ToString().Replace(',', '.') + "," + point3.Y.ToString().Replace(',', '.') + "," + point3.Z.ToString().Replace(',', '.');
                            commands.Add(cStr + sp3 + ENT);
                        }

                        // mcsect gets an empty argument, and all its input comes from the list.
                        TestTool.Test.ExecuteCommand("mcsect", "", commands);

                        // Checks the row after the replay, using the snapshot taken at the top of
                        // the row.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // The cleared list is left empty for this row.
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception e)
                {
                    // Per-row failure; the list is cleared again on the next row.
                    testSet.falseTestRun(e);
                }

            }
            // Runs after all rows.
            testSet.testCheck();
        }


        /// <summary>
        /// Drives mcview interactively. The insertion point is typed, the direction is given as a
        /// screen position, the dialog fields are set and OK is pressed, and then the optional
        /// designation point is typed.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_VIEW_EX, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void test_T_VIEWS_CREATE_VIEW_EX()
        {
            string[] columns = {
                          "Точка вставки", "Направление", "Точка вставки обозначения",
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_VIEW_EX);
            // A shared list reused across rows and cleared per row.
            List<string> commands = testSet.DataList;
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> oldIds = TestTool.Test.GetIds();
                    // Cleared before the check, as in the section variant.
                    commands.Clear();

                    if (data.Value["Точка вставки"].Length != 0 && data.Value["Направление"].Length != 0)
                    {
                        String word = (data.Value["Буква"]);
                        String index = (data.Value["Индекс"]);
                        String sheet = "";
                        if (data.Value["Лист"].Length != 0)
                        {
                            // Integer round trip; non-numeric text fails the row.
                            sheet = Convert.ToString(int.Parse(data.Value["Лист"]));
                        }
                        String zone = (data.Value["Зона"]);
                        bool isUn = false;
                        if (data.Value["Развернуто"] == "0") isUn = false; else isUn = true;
                        bool isTu = false;
                        if (data.Value["Повернуто"] == "0") isTu = false; else isTu = true;
                        String scale = (data.Value["Масштаб"]);

                        // The insertion point is typed with a dot decimal separator and a comma
                        // between coordinates, followed by {ENTER}.
                        Point3d point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки"]);
                        string sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        commands.Add(cStr + sp + ENT);

                        // Integer screen position, sent twice with the second copy followed by
                        // {Left}, as in the section variant.
                        Point screenPoint = TestTool.Test.getWorldPositionFromPoint(data.Value["Направление"]);
                        string sc = screenPoint.X.ToString().Replace(',', '.') + "," + screenPoint.Y.ToString().Replace(',', '.');
                        commands.Add(sStr + sc);
                        commands.Add(sStr + sc + LEFT);

                        // The same Edit indexes as the section dialog: 1 letter, 2 index, 5 zone,
                        // 6 sheet.
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/1/st" + word);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/2/st" + index);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/5/st" + zone);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/6/st" + sheet.ToString());

                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ComboBox/0/go>/Edit/0/st" + scale);

                        // Toggled only for a set flag.
                        if (isTu) commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ToolbarWindow32/1/tc0");
                        if (isUn) commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ToolbarWindow32/1/tc1");

                        // There is no cut/section choice for views. The designation button and the
                        // trailing point depend on the same cell.
                        if (data.Value["Точка вставки обозначения"].Length != 0) commands.Add("w Виды, разрезы, сечения/#32770/0/go>Вставить обозначение/Button/0/bc0");
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>ОК/Button/0/bc0");
                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            Point3d point3 = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            string sp3 = point3.X.ToString().Replace(',', '.') + "," + point3.Y.ToString().Replace(',', '.') + "," + point3.Z.ToString().Replace(',', '.');
                            commands.Add(cStr + sp3 + ENT);
                        }

                        // mcview runs with an empty argument and takes all its input from the
                        // list.
                        TestTool.Test.ExecuteCommand("mcview", "", commands);

                        // Checks the row against its snapshot.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Shown when the insertion or direction point is missing.
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception e)
                {
                    // Per-row failure.
                    testSet.falseTestRun(e);
                }

            }
            // Runs once after the loop.
            testSet.testCheck();
        }

        /// <summary>
        /// Drives mceview interactively. Insertion, size and rack points are typed, the dialog is
        /// filled and confirmed, and then the parametric-object point and the optional designation
        /// point are typed.
        /// </summary>
        [CommandMethod(T_VIEWS_CREATE_EVIEW_EX, CommandFlags.Transparent | CommandFlags.Session | CommandFlags.Redraw | CommandFlags.UsePickSet)]
        public void test_T_VIEWS_CREATE_EVIEW_EX()
        {
            string[] columns = {
                          "Точка вставки", "Размер(точка)", "Точка вставки полки", "Точка вставки обозначения",
                          "Точка вставки пар.объекта", 
                          "Буква", "Индекс", "Масштаб", "Повернуто", "Развернуто", "Зона", "Лист", 
                          "Объекты", "Количество объектов","Образец" };
            testSet = new Common("Объекты", columns, T_VIEWS_CREATE_EVIEW_EX);
            // A shared list reused across rows.
            List<string> commands = testSet.DataList;
            foreach (Param data in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (data.Value["Точка вставки"].Length != 0 && data.Value["Точка вставки полки"].Length != 0
                        && data.Value["Точка вставки пар.объекта"].Length != 0 && data.Value["Размер(точка)"].Length != 0)
                    {
                        List<McObjectId> oldIds = TestTool.Test.GetIds();
                        // Cleared inside the check in this variant, so a skipped row leaves the
                        // previous row's lines in the list. They are not replayed, because
                        // ExecuteCommand is reached only inside the check.
                        commands.Clear();

                        String word = (data.Value["Буква"]);
                        String index = (data.Value["Индекс"]);
                        String sheet = "";
                        if (data.Value["Лист"].Length != 0)
                        {
                            // Integer round trip; non-numeric text fails the row.
                            sheet = Convert.ToString(int.Parse(data.Value["Лист"]));
                        }
                        String scale = (data.Value["Масштаб"]);
                        String zone = (data.Value["Зона"]);
                        bool isTu = false;
                        if (data.Value["Повернуто"] == "0") isTu = false; else isTu = true;
                        bool isUn = false;
                        if (data.Value["Развернуто"] == "0") isUn = false; else isUn = true;

                        // The three points are typed in the same order as the scripted variant:
                        // insertion, size, rack.
                        Point3d point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки"]);
                        string sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        commands.Add(cStr + sp + ENT);

                        point = TestTool.Test.getPositionFromPoint(data.Value["Размер(точка)"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        commands.Add(cStr + sp + ENT);

                        point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки полки"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        commands.Add(cStr + sp + ENT);

                        // Scale is written to ComboBox 0 itself here, not to an inner Edit, and it
                        // is set before the text fields.
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ComboBox/0/st" + scale);

                        if (isTu) commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ToolbarWindow32/1/tc0");
                        if (isUn) commands.Add("w Виды, разрезы, сечения/#32770/0/go>/ToolbarWindow32/1/tc1");

                        // Edit indexes 1, 2, 5 and 6 again receive the letter, index, zone and
                        // sheet.
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/1/st" + word);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/2/st" + index);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/5/st" + zone);
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>/Edit/6/st" + sheet.ToString());

                        // The designation button is pressed before OK only when a designation
                        // point is given.
                        if (data.Value["Точка вставки обозначения"].Length != 0) commands.Add("w Виды, разрезы, сечения/#32770/0/go>Вставить обозначение/Button/0/bc0");
                        commands.Add("w Виды, разрезы, сечения/#32770/0/go>ОК/Button/0/bc0");

                        // Typed after OK and before the optional designation point, the same order
                        // as the scripted variant.
                        point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки пар.объекта"]);
                        sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                        commands.Add(cStr + sp + ENT);


                        if (data.Value["Точка вставки обозначения"].Length != 0)
                        {
                            point = TestTool.Test.getPositionFromPoint(data.Value["Точка вставки обозначения"]);
                            sp = point.X.ToString().Replace(',', '.') + "," + point.Y.ToString().Replace(',', '.') + "," + point.Z.ToString().Replace(',', '.');
                            commands.Add(cStr + sp + ENT);
                        }

                        // mceview runs with an empty argument; all its input comes from the list.
                        TestTool.Test.ExecuteCommand("mceview", "", commands);

                        // Checks the row against the snapshot taken after validation.
                        testSet.handleCheckFull("Объекты", data, oldIds);
                    }
                    else
                    {
                        // Shown when any of the four required point cells is empty.
                        McContext.ShowNotification("Не указаны координаты");
                    }
                }
                catch (Exception e)
                {
                    // Per-row failure.
                    testSet.falseTestRun(e);
                }

            }
            // Runs after all rows.
            testSet.testCheck();
        }
    }
}

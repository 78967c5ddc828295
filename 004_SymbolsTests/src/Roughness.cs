/*
 * Registers command methods that run table-driven tests of surface-roughness sign creation in
 * three ways. The first passes a prompt string to the mcsurfold or mcsurf command. The second
 * builds McOldRoughness or McRoughness objects in code. The third scripts the command dialog
 * through a list of cursor and window-control steps. Each test command builds a Common from its
 * column names, walks its rows, skips rows without an insertion point, records ids with
 * Test.GetIds, creates the sign, and hands the row and those ids to handleCheck1. A failing row
 * goes to falseTestRun inside its own try block, and testCheck is called once after the loop.
 */
using System;
using System.Collections.Generic;
using Pelvira.Runtime;
using Pelvira;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using MPoint = Pelvira.Geometry.Point3d;
using TestTool;
using Pelvira.AplicationServices;

namespace SymbolsTests {
    /// <summary>
    /// Holds the roughness test commands; every command name doubles as the data-set name passed as
    /// the third argument to Common.
    /// </summary>
    class Roughness {
        /// <summary>
        /// Each constant is used twice: in its CommandMethod attribute and when the matching test
        /// builds its Common, so renaming one changes both the command and the data set it reads.
        /// </summary>
        const string T_ROUGHNESS_CREATE_OLD = "T_ROUGHNESS_CREATE_OLD";
        const string T_ROUGHNESS_CREATE_NEW = "T_ROUGHNESS_CREATE_NEW";
        const string T_ROUGHNESS_CREATE_OLD_EX = "T_ROUGHNESS_CREATE_OLD_EX";
        const string T_ROUGHNESS_CREATE_NEW_EX = "T_ROUGHNESS_CREATE_NEW_EX";
        const string T_ROUGHNESS_CREATE_OLD_MCAD = "T_ROUGHNESS_CREATE_OLD_MCAD";
        const string T_ROUGHNESS_CREATE_NEW_MCAD = "T_ROUGHNESS_CREATE_NEW_MCAD";

        /// <summary>
        /// Step prefixes for the dialog scripts built in the EX tests: cStr starts a step that
        /// carries a point or key text, and wStr starts a step that addresses a dialog control by a
        /// slash-separated path.
        /// </summary>
        const string cStr = "c ";
        const string wStr = "w ";
        const string sStr = "s ";

        /// <summary>
        /// Key names appended to cursor steps; ENT closes each typed point.
        /// </summary>
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";

        /// <summary>
        /// Shared by all commands and reassigned at the start of each, so a command's rows, display
        /// and final result always come from the instance it created itself.
        /// </summary>
        Common testSet;

        /// <summary>
        /// Доступ к старой шероховатости через комманды
        /// </summary>
        [CommandMethod("T_ROUGHNESS_CREATE", CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void test000() {

            // test000 only lists two command names as notifications; it runs neither test.
            McContext.ShowNotification("001 T_ROUGHNESS_CREATE_OLD - Нет. Создание старой штриховки");
            McContext.ShowNotification("002 T_ROUGHNESS_CREATE_NEW - Нет. Создание новой штриховки");
        }

        #region ---------- Команды создания шероховаток через диалоги ----------

        /// <summary>
        /// Создание старых шероховаток
        /// </summary>
        [CommandMethod(T_ROUGHNESS_CREATE_OLD,
            CommandFlags.Redraw | CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void TEST_ROUGHNESS_CREATE_OLD() {
            // Column names the data set must supply for this command; "Объекты" is also passed
            // first to Common and later to handleCheck1.
            string[] arrObj = { "Точка вставки", "Параметр1", "Параметр2", "Метод обработки", "Базовая длина", "Длина полки", "Положение знака(точка)", "Тип", "Главный тип", "Выноски", "Объекты" };
            testSet = new Common("Объекты", arrObj, T_ROUGHNESS_CREATE_OLD);
            foreach (Param test in testSet.List) {
                testSet.showRow();
                try {
                    // Rows with an empty insertion point are skipped and add nothing to the
                    // result.
                    if (test.Value["Точка вставки"].Length != 0) {
                        String exec = "";
                        List<McObjectId> ids = Test.GetIds();
                        // Splitting an empty cell yields one empty element, so plims[0] is used
                        // only after the length check below confirms the cell has content.
                        string[] plims = test.Value["Выноски"].Split(';'); // выноски
                        // With a leader, three points are passed: the first leader point, the
                        // insertion point and the sign position. Without one, the insertion point
                        // is followed by an empty OPT= token. Leader points after the first are
                        // not passed in this variant.
                        if (test.Value["Выноски"].Length != 0) {
                            exec += " PT=" + plims[0];
                            exec += " PT=" + test.Value["Точка вставки"];
                            exec += " PT=" + test.Value["Положение знака(точка)"];
                        } else {
                            exec += " PT=" + test.Value["Точка вставки"];
                            exec += " OPT=";
                        }
                        // Every prompt string ends with the same WM token, placed after all point
                        // tokens.
                        exec += " WM=DLG,WM_COMMAND,IDOK";
                        
                        McContext.ShowNotification("mcsurfold " + exec);

                        // ids were captured before the command ran, so handleCheck1 receives the
                        // state from before creation together with the row.
                        McContext.TestExecuteCommand("mcsurfold", exec);
                        testSet.handleCheck1("Объекты", test, ids);

                    }
                } catch (Exception ex) {
                    // Catching per row keeps the loop going: a bad cell or a failing command marks
                    // only that row, and the next row still runs.
                    testSet.falseTestRun(ex);
                }
            }
            // Called once, after every row has been processed.
            testSet.testCheck();
        }

        /// <summary>
        /// Создание новой шероховаток
        /// </summary>
        [CommandMethod(T_ROUGHNESS_CREATE_NEW,
            CommandFlags.Redraw | CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void TEST_ROUGHNESS_CREATE_NEW() {

            // Adds "Угол", "Параметр3", "Припуск" and "Стрелка" compared with the old-sign test,
            // though this prompt-string variant reads only the point and leader columns.
            string[] arrObj = { "Точка вставки", "Угол", "Параметр1", "Параметр2", "Параметр3", "Метод обработки", "Припуск", "Тип", "Главный тип", "Длина полки", "Положение знака(точка)", "Выноски", "Объекты", "Стрелка" };
            testSet = new Common("Объекты", arrObj, T_ROUGHNESS_CREATE_NEW);

            foreach (Param test in testSet.List) {
                try {
                    testSet.showRow();
                    String exec = "";
                    // Unlike the old-sign test, ids and exec are taken before the insertion-point
                    // check, and showRow runs inside the try.
                    List<McObjectId> ids = Test.GetIds();
                    if (test.Value["Точка вставки"].Length != 0) {
                        string[] plims = test.Value["Выноски"].Split(';'); // выноски
                        if (test.Value["Выноски"].Length != 0) {
                            exec += " PT=" + plims[0];
                            exec += " PT=" + test.Value["Точка вставки"];
                            // An empty sign position becomes an empty NUM= token. Example: leaders
                            // "10,10;20,20", insertion "0,0" and an empty position give " PT=10,10
                            // PT=0,0 NUM= WM=DLG,WM_COMMAND,IDOK".
                            if (test.Value["Положение знака(точка)"] != "") {
                                exec += " PT=" + test.Value["Положение знака(точка)"];
                            } else {
                                exec += " NUM=";
                            }
                        } else {
                            exec += " PT=" + test.Value["Точка вставки"];
                            exec += " OPT=";
                        }
                        exec += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("mcsurf " + exec);
                        McContext.TestExecuteCommand("mcsurf", exec);
                        testSet.handleCheck1("Объекты", test, ids);
                    }
                } catch (Exception ex) {
                    testSet.falseTestRun(ex);
                }
            }

            // Shown only in debug runs, just before the result is returned.
            if (Test.IsDebug()) McContext.ShowNotification("Возвращаем результат теста");
            testSet.testCheck();
        }

        #endregion ---------- Команды создания шероховаток через диалоги ----------

        #region ---------- Команды создания шероховаток через код ----------

        /// <summary>
        /// Создание старых шероховаток на объекте(тестирование mcsurfold
        /// )
        /// </summary>
        [CommandMethod(T_ROUGHNESS_CREATE_OLD_MCAD,
            CommandFlags.Redraw | CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void TEST_ROUGHNESS_CREATE_OLD_MCAD() {
            // Reads "Положение знака" as a number rather than the point column used by the dialog
            // tests, because SurfPos is assigned a double.
            string[] arrObj = { "Точка вставки", "Угол", "Параметр1", "Параметр2", "Метод обработки", "Базовая длина", "Длина полки", "Положение знака", "Тип", "Главный тип", "Выноски", "Объекты" };
            testSet = new Common("Объекты", arrObj, T_ROUGHNESS_CREATE_OLD_MCAD);
            List<String> listExec = testSet.DataList;
            foreach (Param test in testSet.List) {
                testSet.showRow();
                try {
                    #region Блок тестирования
                    if (test.Value["Точка вставки"].Length != 0) {
                        List<McObjectId> ids = Test.GetIds();
                        McOldRoughness mrg = new McOldRoughness();
                        // Common.setPoint receives the comma-split pieces, so "10,20,0" arrives as
                        // ["10","20","0"].
                        mrg.Origin = Common.setPoint(test.Value["Точка вставки"].Split(','));
                        // double.Parse and int.Parse throw on an empty or malformed cell; the
                        // catch below turns that into a failed row. Parsing follows the current
                        // culture's decimal separator, so cells must use it.
                        mrg.Angle = double.Parse(test.Value["Угол"]);
                        mrg.FirstParam = test.Value["Параметр1"];
                        mrg.SecondParam = test.Value["Параметр2"];
                        mrg.ProcessingMethod = test.Value["Метод обработки"];
                        mrg.BaseLength = test.Value["Базовая длина"];
                        mrg.RackLen = double.Parse(test.Value["Длина полки"]);
                        mrg.SurfPos = double.Parse(test.Value["Положение знака"]);
                        mrg.Type = int.Parse(test.Value["Тип"]);
                        // The cast accepts any integer without checking that it names a defined
                        // EDirectionType member.
                        mrg.DirectionType = (McOldRoughness.EDirectionType)int.Parse(test.Value["Главный тип"]);

                        // Each segment added below ends at mrg.Origin, so Origin must be assigned
                        // before the leader loop runs.
                        McBaseLeader Lp = mrg.Leader;
                        // Every leader cell entry becomes a segment from that point to the origin.
                        // An empty leader cell adds no segment.
                        if (test.Value["Выноски"].Trim() != "") {
                            foreach (string str in test.Value["Выноски"].Split(';')) {
                                McBLSegment BLG = Lp.AddSegment(Common.setPoint(str.Split(',')), mrg.Origin);
                            }
                        }
                        // Arrows are set on every row here, even when the leader cell was empty
                        // and no segment was added.
                        Lp.SetArrows(Arrows.Arrow, 5);
                        // The entity is added only after its leader is finished; handleCheck1 then
                        // gets the ids taken before the add.
                        Common.addObject(mrg.DbEntity);
                        testSet.handleCheck1("Объекты", test, ids);
                    }
                    #endregion Блок тестирования
                } catch (Exception ex) {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Создание новых шероховаток на объекте(тестирование mcsurfnew)
        /// </summary>
        [CommandMethod(T_ROUGHNESS_CREATE_NEW_MCAD,
            CommandFlags.Redraw | CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void TEST_ROUGHNESS_CREATE_NEW_MCAD() {
            // Same columns as the new-sign dialog test, except that the sign position is a number.
            // "Главный тип" is listed but not read below.
            string[] arrObj = { "Точка вставки", "Угол", "Параметр1", "Параметр2", "Параметр3", "Метод обработки", "Припуск", "Тип", "Главный тип", "Длина полки", "Положение знака", "Выноски", "Объекты", "Стрелка" };
            testSet = new Common("Объекты", arrObj, T_ROUGHNESS_CREATE_NEW_MCAD);
            List<String> listExec = testSet.DataList;
            foreach (Param test in testSet.List) {
                testSet.showRow();
                try {
                    #region Блок тестирования
                    if (test.Value["Точка вставки"].Length != 0) {
                        List<McObjectId> ids = Test.GetIds();
                        McRoughness mrg = new McRoughness();
                        mrg.Origin = Common.setPoint(test.Value["Точка вставки"].Split(','));
                        mrg.Angle = double.Parse(test.Value["Угол"]);
                        mrg.FirstParam = test.Value["Параметр1"];
                        mrg.SecondParam = test.Value["Параметр2"];
                        mrg.ThirdParam = test.Value["Параметр3"];
                        mrg.Method = test.Value["Метод обработки"];
                        mrg.Allowance = test.Value["Припуск"];
                        mrg.Type = int.Parse(test.Value["Тип"]);
                        mrg.RackLen = double.Parse(test.Value["Длина полки"]);
                        mrg.RougPos = double.Parse(test.Value["Положение знака"]);
                        // The sign's own Arrow takes the cell as an Arrows cast. The leader arrows
                        // below are chosen separately from the same cell.
                        mrg.Arrow = (Arrows)int.Parse(test.Value["Стрелка"]);

                        McBaseLeader Lp = mrg.Leader;
                        // Unlike the old-sign path, SetArrows runs only when the leader cell has
                        // content. A value of 1 gives Arrows.Arrow and any other integer gives
                        // Arrows.None, both with 5 as the second argument.
                        if (test.Value["Выноски"].Trim() != "") {
                            foreach (string str in test.Value["Выноски"].Split(';')) {
                                McBLSegment BLG = Lp.AddSegment(Common.setPoint(str.Split(',')), mrg.Origin);
                            }
                            if (int.Parse(test.Value["Стрелка"]) == 1) {
                                Lp.SetArrows(Arrows.Arrow, 5);
                            } else {
                                Lp.SetArrows(Arrows.None, 5);
                            }
                        }
                        Common.addObject(mrg.DbEntity);
                        testSet.handleCheck1("Объекты", test, ids);
                    }
                    #endregion Блок тестирования
                } catch (Exception ex) {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }
        #endregion ---------- Команды создания шероховаток через код ----------

        #region ---------- Команды создания шероховаток через интерфейс диалога ----------

        /// <summary>
        /// Создание старых шероховаток через интерфейс диалога
        /// </summary>
        [CommandMethod(T_ROUGHNESS_CREATE_OLD_EX,
            CommandFlags.Redraw | CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void test_T_ROUGHNESS_CREATE_OLD_EX() {
            // Column set matches the old prompt-string test; here each filled column adds dialog
            // steps.
            string[] arrObj = { "Точка вставки", "Параметр1", "Параметр2", "Метод обработки", "Базовая длина", "Длина полки", "Положение знака(точка)", "Тип", "Главный тип", "Выноски", "Объекты" };
            testSet = new Common("Объекты", arrObj, T_ROUGHNESS_CREATE_OLD_EX);
            // DataList is reused as the step list and cleared at the start of every processed row,
            // so no steps carry over from the previous row.
            List<String> listExec = testSet.DataList;
            foreach (Param test in testSet.List) {
                testSet.showRow();
                try {
                    #region Блок тестирования
                    if (test.Value["Точка вставки"].Length != 0) {

                        listExec.Clear();
                        List<McObjectId> ids = Test.GetIds();
                        #region установка курсора
                        // The first leader point, the insertion point and the sign position are
                        // typed as cursor steps. Without leaders, the insertion point is followed
                        // by a step with only ENT.
                        string[] plims = test.Value["Выноски"].Split(';'); // выноски
                        if (test.Value["Выноски"].Length != 0) {
                            listExec.Add(cStr + plims[0] + ENT);
                            listExec.Add(cStr + test.Value["Точка вставки"] + ENT);
                            listExec.Add(cStr + test.Value["Положение знака(точка)"] + ENT);
                        } else {
                            listExec.Add(cStr + test.Value["Точка вставки"] + ENT);
                            listExec.Add(cStr + ENT);
                        }
                        #endregion

                        #region Тип
                        if (test.Value["Тип"].Length != 0) {
                            //Тип создаваемого обозначения шероховатости
                            //		  0 - Базовый
                            //		  1 - Вариация
                            //		  2 - Начало
                            //		  4 - Конец
                            //		  8 - Обработку производить с одной стороны (знак открытый)
                            //		 16 - Обработку производить со всех сторон (знак закрытый)
                            //        32 - Обработку производить со всех сторон отдельно для каждого требования(знак закрытый пунктирный)
                            //		 64 - Обработку производить с одной стороны (знак открытый пунктирный)
                            int tip = int.Parse(test.Value["Тип"]);
                            // Тип is split into a low part, the remainder by 4, which presses
                            // buttons tc1 to tc3. The rest presses tc4, tc5 and tc6 in
                            // combination. Example: 13 gives baz 1 and rest 12, so tc1, then tc4
                            // and tc5 are pressed. Only rests of 4, 8, 12, 24 and 28 add steps;
                            // any other rest, such as 16, adds none.
                            int baz = tip % 4;
                            tip -= baz;
                            // The type buttons sit on toolbar index 1 in this dialog, while the
                            // new-sign test addresses the same buttons on toolbar index 0.
                            if (baz != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc" + baz.ToString());
                            if (tip != 0) {
                                if (tip == 8) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc5");
                                }
                                if (tip == 24) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc5");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc6");
                                }
                                if (tip == 4) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc4");
                                }
                                if (tip == 12) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc4");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc5");
                                }
                                if (tip == 28) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc4");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc5");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/1/tc6");
                                }
                            }
                        }
                        #endregion Тип

                        #region главный тип
                        // A non-zero main type presses the button whose index is the cell text, on
                        // a toolbar inside a nested dialog. Zero or an empty cell adds no step.
                        if (test.Value["Главный тип"].Length != 0) {
                            if (int.Parse(test.Value["Главный тип"]) != 0) {
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/#32770/0/go>/ToolbarWindow32/0/tc" + test.Value["Главный тип"]);
                            }
                        }
                        #endregion главный тип

                        #region Выноски
                        // The first leader point was already given as a cursor step, so only
                        // points from index 1 on are added, each as a toolbar 3 button press
                        // followed by a cursor point. For "0,0;5,5;9,9", two such pairs are added.
                        if (plims.Length > 1) {
                            for (int i = 1; i < plims.Length; i++) {
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/3/tc1");
                                listExec.Add(cStr + plims[i] + ENT);
                            }
                        }
                        #endregion

                        #region параметры
                        // Empty cells add no step and leave that Edit field untouched. Edit 0 to 3
                        // receive the two parameters, the method and the base length.
                        if (test.Value["Параметр1"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/Edit/0/st" + test.Value["Параметр1"]);
                        if (test.Value["Параметр2"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/Edit/1/st" + test.Value["Параметр2"]);
                        if (test.Value["Метод обработки"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/Edit/2/st" + test.Value["Метод обработки"]);
                        if (test.Value["Базовая длина"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/Edit/3/st" + test.Value["Базовая длина"]);
                        #endregion  параметры
                        // The OK step comes last, so every field is filled before the dialog is
                        // closed.
                        listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>ОК/Button/0/bc0");

                        // The whole step list goes with the command; handleCheck1 then receives
                        // the row and the ids from before.
                        Test.ExecuteCommand("mcsurfold", "", listExec);
                        testSet.handleCheck1("Объекты", test, ids);
                    }


                    #endregion Блок тестирования
                } catch (Exception ex) {
                    testSet.falseTestRun(ex);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Создание новых шероховаток через интерфейс диалога
        /// </summary>
        [CommandMethod(T_ROUGHNESS_CREATE_NEW_EX,
            CommandFlags.Redraw | CommandFlags.Session | CommandFlags.NoTileMode | CommandFlags.NoBlockEditor)]
        public void test_T_ROUGHNESS_CREATE_NEW_EX() {
            // Same columns as the new prompt-string test, but here all of them are read, including
            // "Стрелка".
            string[] arrObj = { "Точка вставки", "Угол", "Параметр1", "Параметр2", "Параметр3", "Метод обработки", "Припуск", "Тип", "Главный тип", "Длина полки", "Положение знака(точка)", "Выноски", "Объекты", "Стрелка" };
            testSet = new Common("Объекты", arrObj, T_ROUGHNESS_CREATE_NEW_EX);
            List<String> listExec = testSet.DataList;
            foreach (Param test in testSet.List) {
                testSet.showRow();
                try {
                    testSet.showRow();
                    #region Блок тестирования
                    // The step list and ids are reset before the insertion-point check, so a
                    // skipped row still leaves the list empty.
                    listExec.Clear();
                    List<McObjectId> ids = Test.GetIds();
                    if (test.Value["Точка вставки"].Length != 0) {

                        #region установка курсора
                        string[] plims = test.Value["Выноски"].Split(';'); // выноски
                        if (test.Value["Выноски"].Length != 0) {
                            listExec.Add(cStr + plims[0] + ENT);
                            listExec.Add(cStr + test.Value["Точка вставки"] + ENT);
                            // An empty sign position is sent as the literal step "c  " instead of
                            // a point followed by ENT; the no-leader branch sends the same step.
                            if (test.Value["Положение знака(точка)"] != "") {
                                listExec.Add(cStr + test.Value["Положение знака(точка)"] + ENT);
                            } else {
                                listExec.Add("c  ");
                            }
                        } else {
                            listExec.Add(cStr + test.Value["Точка вставки"] + ENT);
                            listExec.Add("c  ");
                        }
                        #endregion

                        #region Тип
                        if (test.Value["Тип"].Length != 0) {
                            //Тип создаваемого обозначения шероховатости
                            //		  0 - Базовый
                            //		  1 - Вариация
                            //		  2 - Начало
                            //		  4 - Конец
                            //		  8 - Обработку производить с одной стороны (знак открытый)
                            //		 16 - Обработку производить со всех сторон (знак закрытый)
                            //        32 - Обработку производить со всех сторон отдельно для каждого требования(знак закрытый пунктирный)
                            //		 64 - Обработку производить с одной стороны (знак открытый пунктирный)

                            int tip = int.Parse(test.Value["Тип"]);
                            // Same split of Тип as in the old dialog test. Example: 25 gives baz 1
                            // and rest 24, so tc1, tc5 and tc6 are pressed, here on toolbar 0.
                            int baz = tip % 4;
                            tip -= baz;
                            if (baz != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc" + baz.ToString());
                            if (tip != 0) {
                                if (tip == 8) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc5");
                                }
                                if (tip == 24) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc5");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc6");
                                }
                                if (tip == 4) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc4");
                                }
                                if (tip == 12) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc4");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc5");
                                }
                                if (tip == 28) {
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc4");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc5");
                                    listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/0/tc6");
                                }
                            }
                        }
                        #endregion Тип

                        #region главный тип
                        // For a non-zero main type, button tc0 on toolbar 3 is pressed first, then
                        // the numbered button in the nested dialog.
                        if (test.Value["Главный тип"].Length != 0) {
                            if (int.Parse(test.Value["Главный тип"]) != 0) {
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/3/tc0");
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/#32770/0/go>/ToolbarWindow32/0/tc" + test.Value["Главный тип"]);
                            }
                        }
                        #endregion главный тип

                        #region Стрелка
                        if (test.Value["Стрелка"].Length != 0) {
                            // Any arrow value other than 1 adds two steps: button tc4 on toolbar
                            // 2, then a button inside a Static control. A value of 1 or an empty
                            // cell adds none; a non-numeric value throws and fails the row.
                            if (int.Parse(test.Value["Стрелка"]) != 1) {
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/2/tc4");
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/Static/0/go>/ToolbarWindow32/0/tc0");
                            }
                        }
                        #endregion Стрелка

                        #region Выноски
                        // Extra leader points use button tc1 on toolbar 2 here, where the old
                        // dialog uses toolbar 3.
                        if (plims.Length > 1) {
                            for (int i = 1; i < plims.Length; i++) {
                                listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/ToolbarWindow32/2/tc1");
                                listExec.Add(cStr + plims[i] + ENT);
                            }
                        }
                        #endregion

                        #region параметры
                        // Fields are RichEdit20W controls addressed by index: the method is 0, the
                        // three parameters are 1 to 3 and the allowance is 4. Empty cells add no
                        // step.
                        if (test.Value["Параметр1"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/RichEdit20W/1/st" + test.Value["Параметр1"]);
                        if (test.Value["Параметр2"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/RichEdit20W/2/st" + test.Value["Параметр2"]);
                        if (test.Value["Параметр3"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/RichEdit20W/3/st" + test.Value["Параметр3"]);
                        if (test.Value["Метод обработки"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/RichEdit20W/0/st" + test.Value["Метод обработки"]);
                        if (test.Value["Припуск"].Length != 0) listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>/RichEdit20W/4/st" + test.Value["Припуск"]);
                        #endregion  параметры

                        listExec.Add(wStr + "Шероховатость поверхности/#32770/0/go>ОК/Button/0/bc0");

                        // Unlike the old dialog test, this call passes two further numeric
                        // arguments, both 1000.
                        Test.ExecuteCommand("mcsurf", "", listExec, 1000, 1000);
                        testSet.handleCheck1("Объекты", test, ids);
                    }
                    #endregion Блок тестирования
                } catch (Exception ex) {
                    testSet.falseTestRun(ex);
                }
            }

            if (Test.IsDebug()) McContext.ShowNotification("Возвращаем результат теста");
            testSet.testCheck();
        }
        #endregion ---------- Команды создания шероховаток через интерфейс диалога ----------
    }
}

namespace SymbolsTests
{
    using System;
    using System.Collections.Generic;
    using TestTool;

    using Pelvira;

    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Runtime;
    using Pelvira.AplicationServices;
    using Pelvira.DatabaseServices.StandardObjects;

    public class SPDS
    {
        private const string T_SPDSSYMBOLS_CREATE_NODE = "T_SPDSSYMBOLS_CREATE_NODE";
        private const string T_SYMBOLS_CREATE_FRAG = "T_SYMBOLS_CREATE_FRAG";
        private const string T_SPDSSYMBOLS_CREATE_CORRMRK = "T_SPDSSYMBOLS_CREATE_CORRMRK";
        private const string T_SPDSSYMBOLS_CREATE_MRKU = "T_SPDSSYMBOLS_CREATE_MRKU";
        private const string T_SPDSSYMBOLS_CREATE_STATIONING = "T_SPDSSYMBOLS_CREATE_STATIONING";
        private const string T_SPDSSYMBOLS_CREATE_NODE_EX = "T_SPDSSYMBOLS_CREATE_NODE_EX";
        private const string T_SYMBOLS_CREATE_FRAG_EX = "T_SYMBOLS_CREATE_FRAG_EX";
        private const string T_SPDSSYMBOLS_CREATE_CORRMRK_EX = "T_SPDSSYMBOLS_CREATE_CORRMRK_EX";
        private const string T_SPDSSYMBOLS_CREATE_MRKU_EX = "T_SPDSSYMBOLS_CREATE_MRKU_EX";
        private const string T_SPDSSYMBOLS_CREATE_STATIONING_EX = "T_SPDSSYMBOLS_CREATE_STATIONING_EX";
        private const string cStr = "c ";
        private const string wStr = "w ";
        private const string sStr = "s ";
        private const string ENT = "{ENTER}";
        private const string LEFT = "{Left}";
        private const string ESC = "{ESC}";

        Common testSet;

        [CommandMethod("T_SPDS_CREATE", CommandFlags.Modal | CommandFlags.Session)]
        public void test000()
        {
            McContext.ShowNotification("001 T_SPDSSYMBOLS_CREATE_NODE - Нет. ");
            McContext.ShowNotification("002 T_SYMBOLS_CREATE_FRAG - Нет. ");
            McContext.ShowNotification("003 T_SPDSSYMBOLS_CREATE_CORRMRK - Нет. ");
            McContext.ShowNotification("004 T_SPDSSYMBOLS_CREATE_MRKU - Нет. ");
            McContext.ShowNotification("005 T_SPDSSYMBOLS_CREATE_STATIONING - Нет. ");
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_NODE, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SPDSSYMBOLS_CREATE_NODE()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Точка вставки", "Текст", "Страница", "Объекты" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_NODE);
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м
                    if (item.Value["Точка вставки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        // 2.1. Точка вставки, м
                        var s = "";
                        var pt = Test.getPositionFromPoint(item.Value["Точка вставки"]);
                        // Each coordinate is turned to text with the current culture and any
                        // decimal comma is swapped for a dot, so a value of 12,5 goes into the
                        // script as PT=12.5. Point strings must use dots whatever the locale.
                        s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        s = s + " OPT=";
                        McContext.ShowNotification("spnode " + s);

                        // The command reads the script in order: the PT= point answers the
                        // insertion prompt, and OPT= with nothing after it ends the option prompt.
                        McContext.TestExecuteCommand("spnode", s);

                        // check results
                        testSet.handleCheckFull(tag, item, idsPrior);

                        // Корректировка созданного геометрического объекта Node
                        {
                            s = "";
                            // 2.2. Текст
                            s = s + " WM=DLG/0x1B58,WM_SETTEXT,0,\"" + item.Value["Текст"] + "\" ";
                            // 2.3. Страница
                            s = s + " WM=DLG/0x1B59,WM_SETTEXT,0,\"" + item.Value["Страница"] + "\" ";
                            s = s + " WM=DLG,WM_COMMAND,IDOK ";

                            // Only ids that did not exist before the command are returned. Index 0
                            // assumes the command created at least one entity; if nothing was
                            // created, this line throws and the catch records the row as failed.
                            var idsAfter = Test.GetIds(idsPrior);
                            var obj = idsAfter[0].GetObjectOfType<McDbEntity>();
                            // The entity is added to the selection and then made the selection, so
                            // "edit" opens the dialog for this one object and not for anything
                            // selected earlier.
                            McObjectManager.SelectionSet.AddToSelection(obj.ID);
                            McObjectManager.SelectionSet.SetSelection(obj.ID);
                            // The WM= steps run against the dialog that "edit" opens: first the
                            // two text fields are filled, then IDOK confirms. IDOK must stay last,
                            // otherwise the fields set after it never reach the dialog.
                            McContext.TestExecuteCommand("edit", s);
                        }
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты вставки");
                    }
                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }


        [CommandMethod(T_SYMBOLS_CREATE_FRAG, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_FRAG()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Точка1", "Точка2", "Текст", "Положение полки", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SYMBOLS_CREATE_FRAG);
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м

                    if (item.Value["Точка1"].Length != 0 && item.Value["Точка2"].Length != 0 && item.Value["Положение полки"].Length !=0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();


                        // 2.1. Точка вставки, м
                        var s = "";

                        // This test only creates the callout. It has no handleCheckFull and no
                        // edit step, so a row passes unless an exception is thrown.
                        var pt = Test.getPositionFromPoint(item.Value["Точка1"]);
                        s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');

                        pt = Test.getPositionFromPoint(item.Value["Точка2"]);
                        s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        // The dialog text is set and OK is pressed between the second point and
                        // the shelf point, because the command asks for the text before it asks
                        // for the shelf position.
                        s = s + " WM=DLG/0x1B97,WM_SETTEXT,0,\"" + item.Value["Текст"] + "\" ";
                        s = s + " WM=DLG,WM_COMMAND,IDOK ";
                        // The shelf position is only given when the text is not empty. This
                        // matches a command that skips the shelf prompt when the text is blank;
                        // sending a point anyway would shift every answer after it.
                        if (item.Value["Текст"].Length != 0)
                        {
                            pt = Test.getPositionFromPoint(item.Value["Положение полки"]);
                            s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        }
                        s = s + " OPT=";

                        McContext.ShowNotification("spfr " + s);
                        McContext.TestExecuteCommand("spfr", s);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки 1,2 и текст");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_CORRMRK, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SPDSSYMBOLS_CREATE_CORRMRK()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Положение отметки", "Выноски", "Номер", "Примечание", "Угол(град)", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_CORRMRK);
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м
                    if (item.Value["Положение отметки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        // 2.1. Точка вставки, м
                        var s = "";
                        var pt = Test.getPositionFromPoint(item.Value["Положение отметки"]);
                        s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        // 2.6. Выноски
                        foreach (var strpoint in item.Value["Выноски"].Split(';'))
                        {
                            pt = Test.getPositionFromPoint(strpoint);
                            s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        }
                        // No OPT= terminator is sent, so after the last leader point the command
                        // ends its input some other way.
                        McContext.ShowNotification("spcorrmrk " + s);
                        McContext.TestExecuteCommand("spcorrmrk", s);

                        // check results
                        testSet.handleCheckFull(tag, item, idsPrior);

                        // Корректировка созданного геометрического объекта CorrectionMark
                        {
                            s = "";
                            // 2.5. Объекты - страшно.
                            // при создании это то, что создалось... а при редактировании - то, что выделено, и выделено по-страшненькому!
                            var idsAfter = Test.GetIds(idsPrior);
                            var obj = idsAfter[0].GetObjectOfType<McDbEntity>();
                            McObjectManager.SelectionSet.AddToSelection(obj.ID);
                            McObjectManager.SelectionSet.SetSelection(obj.ID);

                            var num = item.Value["Номер"];
                            s = s + " WM=DLG/0x1B5A,WM_SETTEXT,0,\"" + num + "\" ";
                            var title = item.Value["Примечание"];
                            s = s + " WM=DLG/0x1B5B,WM_SETTEXT,0,\"" + title + "\" ";

                            // The angle cell has to match one of the listed degree strings
                            // exactly. Each value maps to a combo index, for example "30" gives
                            // index 2. Any other value leaves the combo box as it is.
                            switch (item.Value["Угол(град)"]) {
                            case "0":
                                s = s + " WM=DLG/0x36B4,CB_SETCURSEL,0 ";
                                break;
                            case "15":
                                s = s + " WM=DLG/0x36B4,CB_SETCURSEL,1 ";
                                break;
                            case "30":
                                s = s + " WM=DLG/0x36B4,CB_SETCURSEL,2 ";
                                break;
                            case "45":
                                s = s + " WM=DLG/0x36B4,CB_SETCURSEL,3 ";
                                break;
                            case "90":
                                s = s + " WM=DLG/0x36B4,CB_SETCURSEL,4 ";
                                break;
                            default:
                                break;
                            }

                            s = s + " WM=DLG,WM_COMMAND,IDOK ";

                            McContext.ShowNotification("edit " + s);
                            McContext.TestExecuteCommand("edit", s);
                        }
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

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_MRKU, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SPDSSYMBOLS_CREATE_MRKU()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Точка вставки", "Форма", "Позиция", "Размер маркера", "Высота текста", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_MRKU);
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м
                    if (item.Value["Точка вставки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        // 2.1. Точка вставки, м
                        var s = "";
                        // pt and s give the insertion point script passed to the create command.
                        var pt = Test.getPositionFromPoint(item.Value["Точка вставки"]);
                        s = s + " PT=" + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        s = s + " OPT=";
                        McContext.ShowNotification("spmrku " + s);
                        // The insertion point script is the whole argument string of the create
                        // command; the marker size is set in the edit step below.
                        McContext.TestExecuteCommand("spmrku", s);

                        // check results
                        testSet.handleCheckFull(tag, item, idsPrior);

                        // Корректировка созданного геометрического объекта PosMark
                        {
                            s = "";
                            // 2.5. Объекты - страшно.
                            // при создании это то, что создалось... а при редактировании - то, что выделено, и выделено по-страшненькому!
                            var idsAfter = Test.GetIds(idsPrior);
                            var obj = idsAfter[0].GetObjectOfType<McDbEntity>();
                            McObjectManager.SelectionSet.AddToSelection(obj.ID);
                            McObjectManager.SelectionSet.SetSelection(obj.ID);
                            // 2.2. Форма
                            var form = item.Value["Форма"];
                            // The form cell picks one of three toolbar command ids sent to the
                            // dialog. No leading space is added here, so this piece joins right
                            // onto whatever s holds before it. Values other than "0", "1" or "2"
                            // add nothing.
                            if (form == "0") s = s + "WM=DLG/0xE800,WM_COMMAND,0x8003,0";
                            if (form == "1") s = s + "WM=DLG/0xE800,WM_COMMAND,0x8004,0";
                            if (form == "2") s = s + "WM=DLG/0xE800,WM_COMMAND,0x8005,0";
                            // 2.3. Позиция
                            var pos = item.Value["Позиция"];
                            s = s + " WM=DLG/0x1B5E,WM_SETTEXT,0,\"" + pos + "\" ";
                            // 2.4. Размер маркера
                            var mrkSize = item.Value["Размер маркера"];
                            s = s + " WM=DLG/0x1B5F,WM_SETTEXT,0,\"" + mrkSize + "\" ";
                            // Высота текста
                            var hText = item.Value["Высота текста"];
                            s = s + " WM=DLG/0x1B60,WM_SETTEXT,0,\"" + hText + "\" ";
                            s = s + " WM=DLG,WM_COMMAND,IDOK ";

                            McContext.ShowNotification("edit " + s);
                            McContext.TestExecuteCommand("edit", s);
                        }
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

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_STATIONING, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SPDSSYMBOLS_CREATE_STATIONING()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Текст", "ПК/КМ", "Номер ПК", "Расстояние", "Расстояние между ПК", "Тип выноски", "Выноски", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_STATIONING);
            // Non-EX tests build one argument string for TestExecuteCommand and do not read this
            // list, so this reference goes unused here; the EX variants fill the same DataList
            // with scripted input instead.
            var list_input = testSet.DataList;
            // This Common is built with T_SPDSSYMBOLS_CREATE_STATIONING, like the other non-EX
            // tests, so the data set it loads is the one keyed by that name.
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // get objects prior
                    var idsPrior = Test.GetIds();

                    list_input.Clear();

                    var s = "";

                    // 2.4. Номер ПК
                    var num = item.Value["Номер ПК"];
                    s = s + " WM=DLG/0x1B5A,WM_SETTEXT,0,\"" + num + "\" ";
                    // 2.5. Расстояние
                    var d = item.Value["Расстояние"];
                    s = s + " WM=DLG/0x3E9,WM_SETTEXT,0,\"" + d + "\" ";
                    // 2.6. Расстояние между ПК
                    var dk = item.Value["Расстояние между ПК"];
                    s = s + " WM=DLG/0x1C13,WM_SETTEXT,0,\"" + dk + "\" ";
                    // 2.2. Текст
                    var txt = item.Value["Текст"];
                    s = s + " WM=DLG/0x1C18,WM_SETTEXT,0,\"" + txt + "\" ";
                    // 2.3. ПК/КМ
                    var pkKm = item.Value["ПК/КМ"];
                    // Only "0" and "1" select an item in the combo box; any other value leaves the
                    // dialog default in place.
                    if (pkKm == "0") s = s + " WM=DLG/0x36B4,CB_SETCURSEL,0 ";
                    if (pkKm == "1") s = s + " WM=DLG/0x36B4,CB_SETCURSEL,1 ";
                    // 2.7. Тип выноски (маркер перелома начала/конца, ...)
                    if (item.Value["Тип выноски"] == "0")
                    {
                        // Type 0 sends a check to 0xE2B4 and a clear to 0xE2B5, and type 1 does
                        // the reverse, so the two options exclude each other. The order of the two
                        // messages is kept the same within each pair.
                        s = s + " WM=DLG/0x1C17/0xE800,0x402,0xE2B4,1 ";
                        s = s + " WM=DLG/0x1C17/0xE800,0x402,0xE2B5,0 ";
                    }
                    if (item.Value["Тип выноски"] == "1")
                    {
                        s = s + " WM=DLG/0x1C17/0xE800,0x402,0xE2B5,1 ";
                        s = s + " WM=DLG/0x1C17/0xE800,0x402,0xE2B4,0 ";
                    }
                    // The dialog is confirmed before the leader points, because spstationing shows
                    // its dialog first and asks for points after it is closed.
                    s = s + " WM=DLG,WM_COMMAND,IDOK";

                    // 2.8. Выноски
                    foreach (var strpoint in item.Value["Выноски"].Split(';'))
                    {
                        var pts = strpoint.Split('#');
                        var pt0 = Test.getPositionFromPoint(pts[0]);
                        s = s + " PT=" + pt0.X.ToString().Replace(',', '.') + "," + pt0.Y.ToString().Replace(',', '.') + "," + pt0.Z.ToString().Replace(',', '.');
                        var pt1 = Test.getPositionFromPoint(pts[1]);
                        s = s + " PT=" + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.');
                    }
                    s = s + " OPT=";

                    McContext.ShowNotification("spstationing " + s);
                    McContext.TestExecuteCommand("spstationing", s);

                    // check results
                    testSet.handleCheckFull(tag, item, idsPrior);

                    // Корректировка созданного геометрического объекта Pikets
                    // не нужна

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_NODE_EX, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SPDSSYMBOLS_CREATE_NODE_EX()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Точка вставки", "Текст", "Страница", "Объекты" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_NODE_EX);
            var list_input = testSet.DataList;
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м
                    if (item.Value["Точка вставки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        // DataList is shared by every row, so it is cleared at the start of each
                        // row. Otherwise earlier answers would be replayed in front of this row's
                        // input.
                        list_input.Clear();

                        // 2.2. Текст
                        var txt = item.Value["Текст"];
                        // 2.1. Точка вставки, м
                        var pt = Test.getPositionFromPoint(item.Value["Точка вставки"]);
                        // "c " marks a command-line entry and ENT ends it, so each point is typed
                        // in as "x,y,z" followed by Enter.
                        list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);
                        // This extra empty Enter ends the spnode prompts after the insertion
                        // point.
                        list_input.Add("c " + ENT);

                        Test.ExecuteCommand("spnode", "", list_input);

                        // check results
                        testSet.handleCheck1(tag, item, idsPrior);

                        // Корректировка созданного геометрического объекта Node
                        {
                            // 2.5. Объекты - страшно.
                            // при создании это то, что создалось... а при редактировании - то, что выделено, и выделено по-страшненькому!
                            var idsAfter = Test.GetIds(idsPrior);
                            var obj = idsAfter[0].GetObjectOfType<McDbEntity>();
                            McObjectManager.SelectionSet.AddToSelection(obj.ID);
                            McObjectManager.SelectionSet.SetSelection(obj.ID);

                            obj.ObjectProperties["Text"] = txt;
                            if (item.Value["Страница"].Length != 0)
                            {
                                // Страница has to be an integer. Anything else makes int.Parse
                                // throw, and the row fails after the node has already been
                                // created.
                                int page = int.Parse(item.Value["Страница"]);
                                obj.ObjectProperties["Comment"] = page.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Only the missing insertion point leads here; an empty Страница does not,
                        // because it is checked separately above.
                        McContext.ShowNotification("Не указаны координаты вставки или не указана страница");
                    }
                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }


        [CommandMethod(T_SYMBOLS_CREATE_FRAG_EX, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_FRAG_EX()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Точка1", "Точка2", "Текст", "Положение полки", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SYMBOLS_CREATE_FRAG_EX);
            var list_input = testSet.DataList;
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м

                    if (item.Value["Точка1"].Length != 0 && item.Value["Точка2"].Length != 0 && item.Value["Положение полки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        list_input.Clear();


                        Point3d pt;
                        string txt;

                        pt = Test.getPositionFromPoint(item.Value["Точка1"]);
                        list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);

                        pt = Test.getPositionFromPoint(item.Value["Точка2"]);
                        list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);

                        txt = item.Value["Текст"];
                        // Steps starting with "w " target a control inside the window whose
                        // caption is given. Here that is the RICHEDIT control of the "Фрагмент"
                        // dialog, and the text is set in it before the OK button is clicked.
                        list_input.Add("w Фрагмент/#32770/0/go>/RICHEDIT/0/st"+ txt);
                        list_input.Add("w Фрагмент/#32770/0/go>ОК/Button/0/bc0");

                        pt = Test.getPositionFromPoint(item.Value["Положение полки"]);
                        list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);
                        // The closing Enter finishes spfr after the shelf point. This test sends
                        // the shelf point even when Текст is empty.
                        list_input.Add("c " + ENT);

                        Test.ExecuteCommand("spfr", "", list_input);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки 1,2 и текст");
                    }

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_CORRMRK_EX, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SPDSSYMBOLS_CREATE_CORRMRK_EX()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Положение отметки", "Выноски", "Номер", "Примечание", "Угол(град)", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_CORRMRK_EX);
            var list_input = testSet.DataList;
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м
                    if (item.Value["Положение отметки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        list_input.Clear();

                        Point3d pt;

                        pt = Test.getPositionFromPoint(item.Value["Положение отметки"]);
                        list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);

                        foreach (var strpoint in item.Value["Выноски"].Split(';'))
                        {
                            pt = Test.getPositionFromPoint(strpoint);
                            list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);
                        }
                        
                        // Two Enters are needed here. The first ends the list of leader points,
                        // and the second ends the command.
                        list_input.Add("c " + ENT);
                        list_input.Add("c " + ENT);
                        Test.ExecuteCommand("spcorrmrk", "", list_input);
                        // The list is cleared so that only the dialog steps below are sent to
                        // "edit", and the creation input is not replayed.
                        list_input.Clear();
                        // check results
                        testSet.handleCheck1(tag, item, idsPrior);

                        // Корректировка созданного геометрического объекта CorrectionMark
                        {
                            // 2.5. Объекты - страшно.
                            // при создании это то, что создалось... а при редактировании - то, что выделено, и выделено по-страшненькому!
                            var idsAfter = Test.GetIds(idsPrior);
                            var obj = idsAfter[0].GetObjectOfType<McDbEntity>();
                            McObjectManager.SelectionSet.AddToSelection(obj.ID);
                            McObjectManager.SelectionSet.SetSelection(obj.ID);

                            var num = item.Value["Номер"];
                            // RICHEDIT index 0 is the number field and index 1 is the note field.
                            // In EX mode the angle is not set at all.
                            list_input.Add("w Маркер изменения/#32770/0/go>/RICHEDIT/0/st" + num);

                            var title = item.Value["Примечание"];
                            list_input.Add("w Маркер изменения/#32770/0/go>/RICHEDIT/1/st" + title);

                            list_input.Add("w Маркер изменения/#32770/0/go>ОК/Button/0/bc0");

                            Test.ExecuteCommand("edit", "", list_input);
                        }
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

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_MRKU_EX, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SPDSSYMBOLS_CREATE_MRKU_EX()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Точка вставки", "Форма", "Позиция", "Размер маркера", "Высота текста", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_MRKU_EX);
            var list_input = testSet.DataList;
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // required params: 
                    // 2.1. Точка вставки, м
                    if (item.Value["Точка вставки"].Length != 0)
                    {
                        // get objects prior
                        var idsPrior = Test.GetIds();

                        list_input.Clear();

                        Point3d pt;
                        pt = Test.getPositionFromPoint(item.Value["Точка вставки"]);
                        list_input.Add(cStr + pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.') + ENT);
                        
                        list_input.Add("c " + ENT);
                        Test.ExecuteCommand("spmrku", "", list_input);
                        list_input.Clear();
                        // check results
                        testSet.handleCheck1(tag, item, idsPrior);

                        // Корректировка созданного геометрического объекта PosMark
                        {
                            // 2.5. Объекты - страшно.
                            // при создании это то, что создалось... а при редактировании - то, что выделено, и выделено по-страшненькому!
                            var idsAfter = Test.GetIds(idsPrior);
                            var obj = idsAfter[0].GetObjectOfType<McDbEntity>();
                            McObjectManager.SelectionSet.AddToSelection(obj.ID);
                            McObjectManager.SelectionSet.SetSelection(obj.ID);

                            // 2.2. Форма
                            var form = item.Value["Форма"];
                            // The form value is mapped to toolbar button index 0, 1 or 2 in the
                            // dialog. Any other value leaves the form as it is.
                            if (form == "0") list_input.Add("w Позиционный маркер/#32770/0/go>/ToolbarWindow32/0/tc0");
                            if (form == "1") list_input.Add("w Позиционный маркер/#32770/0/go>/ToolbarWindow32/0/tc1");
                            if (form == "2") list_input.Add("w Позиционный маркер/#32770/0/go>/ToolbarWindow32/0/tc2");

                            // 2.3. Позиция
                            var pos = item.Value["Позиция"];
                            list_input.Add("w Позиционный маркер/#32770/0/go>/RICHEDIT/0/st" + pos);

                            // 2.4. Размер маркера
                            var mrkSize = item.Value["Размер маркера"];
                            // The marker size goes into the first plain Edit control. The position
                            // and the text height go into RichEdit controls 0 and 1.
                            list_input.Add("w Позиционный маркер/#32770/0/go>/Edit/0/st" + mrkSize);

                            // Высота текста
                            var hText = item.Value["Высота текста"];
                            list_input.Add("w Позиционный маркер/#32770/0/go>/RICHEDIT/1/st" + hText);

                            list_input.Add("w Позиционный маркер/#32770/0/go>ОК/Button/0/bc0");

                            Test.ExecuteCommand("edit", "", list_input);

                        }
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

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

        [CommandMethod(T_SPDSSYMBOLS_CREATE_STATIONING_EX, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SPDSSYMBOLS_CREATE_STATIONING_EX()
        {
            // получить набор данных-образцов и описание
            string[] heads = { "Текст", "ПК/КМ", "Номер ПК", "Расстояние", "Расстояние между ПК", "Тип выноски", "Выноски", "Объекты", "Образец" };
            // В зависимости от cCommName, определить набор данных для проверки 
            string tag = "Объекты";

            // Операции с набором данных - создать, заполнить данными, выполнить цикл проверок  ( функция, в которой цикл : перебор построчно foreach (Param item in list); и проверка для каждой строки, завершение функции testCheck и т.п.
            testSet = new Common(tag, heads, T_SPDSSYMBOLS_CREATE_STATIONING_EX);
            var list_input = testSet.DataList;
            foreach (Param item in testSet.List)
            {
                testSet.showRow();

                try
                {
                    // get objects prior
                    var idsPrior = Test.GetIds();

                    list_input.Clear();

                    // 2.4. Номер ПК
                    var num = item.Value["Номер ПК"];
                    // The Edit controls are picked by index: 2 is the chainage number, 3 is the
                    // distance, and 1 is the distance between chainages. These indices depend on
                    // the dialog's control order and must follow it if the layout changes.
                    list_input.Add("w Обозначение пикетажа/#32770/0/go>/Edit/2/st" + num);

                    // 2.5. Расстояние
                    var d = item.Value["Расстояние"];
                    list_input.Add("w Обозначение пикетажа/#32770/0/go>/Edit/3/st" + d);
                    
                    // 2.6. Расстояние между ПК
                    var dk = item.Value["Расстояние между ПК"];
                    list_input.Add("w Обозначение пикетажа/#32770/0/go>/Edit/1/st" + dk);

                    // 2.2. Текст
                    var txt = item.Value["Текст"];
                    list_input.Add("w Обозначение пикетажа/#32770/0/go>/RichEdit20W/0/st" + txt);

                    // 2.3. ПК/КМ
                    var pkKm = item.Value["ПК/КМ"];
                    // Value "0" picks КМ and "1" picks ПК, set as the combo box text. This is not
                    // the same as the string test, where "0" and "1" are sent as item indices.
                    if (pkKm == "0") list_input.Add("w Обозначение пикетажа/#32770/0/go>/ComboBox/1/stКМ");
                    if (pkKm == "1") list_input.Add("w Обозначение пикетажа/#32770/0/go>/ComboBox/1/stПК");
                    
                    // 2.7. Тип выноски (маркер перелома начала/конца, ...)
                    
                    if (item.Value["Тип выноски"] == "1") {
                        list_input.Add("w Обозначение пикетажа/#32770/0/go>/Static/1/go>/ToolbarWindow32/0/tc4");
                    }

                    list_input.Add("w Обозначение пикетажа/#32770/0/go>ОК/Button/0/bc0");

                    // 2.8. Выноски
                    foreach (var strpoint in item.Value["Выноски"].Split(';'))
                    {
                        var pts = strpoint.Split('#');
                        var pt0 = Test.getPositionFromPoint(pts[0]);
                        list_input.Add(cStr + pt0.X.ToString().Replace(',', '.') + "," + pt0.Y.ToString().Replace(',', '.') + "," + pt0.Z.ToString().Replace(',', '.') + ENT);
                        var pt1 = Test.getPositionFromPoint(pts[1]);
                        list_input.Add(cStr + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.') + ENT);
                    }

                    // One closing Enter ends the leader input after all the point pairs have been
                    // sent.
                    list_input.Add("c " + ENT);
                    
                    Test.ExecuteCommand("spstationing", "", list_input);

                    // check results
                    testSet.handleCheck1(tag, item, idsPrior);

                    // Корректировка созданного геометрического объекта Pikets
                    // не нужна

                }
                catch (Exception ex)
                {
                    testSet.falseTestRun(ex);
                }
            }

            // закончить проверки, пререйти к следующей группе(заменить команду)
            testSet.testCheck();
        }

    }
}

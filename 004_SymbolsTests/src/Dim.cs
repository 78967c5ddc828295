/*
 * Registers one host command per dimension test. Each command reads table rows through Common,
 * turns a row's cells into input for a dimension command, runs it and passes the row to
 * handleCheckFull. The dim* methods without _EX pack all input into one space-separated string
 * such as "obj=A1,pt=10.5,20,0 " and send it through McContext.TestExecuteCommand. The mdim*
 * methods and every _EX method instead fill DataList with c-, s- and w-prefixed entries and send
 * it through TestTool.Test.ExecuteCommand. For a row with its required cells filled, GetIds is
 * called first, then the input is built and the command runs; exceptions go to falseTestRun, and
 * testCheck runs once after the loop.
 */
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using TestTool;

namespace SymbolsTests
{
    /// <summary>
    /// Every public method here carries a CommandMethod attribute, so the host runs it under that
    /// command name. The methods share only the testSet field and the string constants declared at
    /// the top of the class.
    /// </summary>
    class Dim
    {
        /// <summary>
        /// Where a test name constant is used, it does two jobs: it is the command name in the
        /// CommandMethod attribute and the test name passed to new Common. Changing a value
        /// therefore changes both the command the host registers and the name Common receives. Each
        /// value equals its identifier, so T_DIM_CREATE_DIM registers the command T_DIM_CREATE_DIM.
        /// </summary>
        const string T_DIM_CREATE = "T_DIM_CREATE";
        const string T_DIM_CREATE_LDIM = "T_DIM_CREATE_LDIM";
        const string T_DIM_CREATE_DIM_EX = "T_DIM_CREATE_DIM_EX";
        const string T_DIM_CREATE_DIM = "T_DIM_CREATE_DIM";
        const string T_DIM_CREATE_DIM1_EX = "T_DIM_CREATE_DIM1_EX";
        const string T_DIM_CREATE_DIM1 = "T_DIM_CREATE_DIM1";
        const string T_DIM_CREATE_DIMALIGNED_EX = "T_DIM_CREATE_DIMALIGNED_EX";
        const string T_DIM_CREATE_DIMALIGNED = "T_DIM_CREATE_DIMALIGNED";
        const string T_DIM_CREATE_DIMHORIZONTAL_EX = "T_DIM_CREATE_DIMHORIZONTAL_EX";
        const string T_DIM_CREATE_DIMHORIZONTAL = "T_DIM_CREATE_DIMHORIZONTAL";
        const string T_DIM_CREATE_DIMVERTICAL_EX = "T_DIM_CREATE_DIMVERTICAL_EX";
        const string T_DIM_CREATE_DIMVERTICAL = "T_DIM_CREATE_DIMVERTICAL";
        const string T_DIM_CREATE_DIMANGULAR_EX = "T_DIM_CREATE_DIMANGULAR_EX";
        const string T_DIM_CREATE_DIMANGULAR = "T_DIM_CREATE_DIMANGULAR";
        const string T_DIM_CREATE_DIMRADIUS_EX = "T_DIM_CREATE_DIMRADIUS_EX";
        const string T_DIM_CREATE_DIMRADIUS = "T_DIM_CREATE_DIMRADIUS";
        const string T_DIM_CREATE_DIMAORD_EX = "T_DIM_CREATE_DIMAORD_EX";
        const string T_DIM_CREATE_DIMAORD = "T_DIM_CREATE_DIMAORD";
        const string T_DIM_CREATE_DIMARC_EX = "T_DIM_CREATE_DIMARC_EX";
        const string T_DIM_CREATE_DIMARC = "T_DIM_CREATE_DIMARC";
        const string T_DIM_CREATE_DIMDIAMETER_EX = "T_DIM_CREATE_DIMDIAMETER_EX";
        const string T_DIM_CREATE_DIMDIAMETER = "T_DIM_CREATE_DIMDIAMETER";
        const string T_DIM_CREATE_DIMGROUP_EX = "T_DIM_CREATE_DIMGROUP_EX";
        const string T_DIM_CREATE_DIMGROUP = "T_DIM_CREATE_DIMGROUP";
        const string T_DIM_CREATE_DIMHRAD_EX = "T_DIM_CREATE_DIMHRAD_EX";
        const string T_DIM_CREATE_DIMHRAD = "T_DIM_CREATE_DIMHRAD";
        const string T_DIM_CREATE_DIMJOGGED_EX = "T_DIM_CREATE_DIMJOGGED_EX";
        const string T_DIM_CREATE_DIMJOGGED = "T_DIM_CREATE_DIMJOGGED";
        const string T_DIM_CREATE_DIMLINEAR_EX = "T_DIM_CREATE_DIMLINEAR_EX";
        const string T_DIM_CREATE_DIMLINEAR = "T_DIM_CREATE_DIMLINEAR";
        const string T_DIM_CREATE_DIMOFFSET_EX = "T_DIM_CREATE_DIMOFFSET_EX";
        const string T_DIM_CREATE_DIMOFFSET = "T_DIM_CREATE_DIMOFFSET";
        const string T_DIM_CREATE_DIMORDINATE_EX = "T_DIM_CREATE_DIMORDINATE_EX";
        const string T_DIM_CREATE_DIMORDINATE = "T_DIM_CREATE_DIMORDINATE";
        const string T_DIM_CREATE_MDIM = "T_DIM_CREATE_MDIM";
        const string T_DIM_CREATE_MDIMALI = "T_DIM_CREATE_MDIMALI";
        const string T_DIM_CREATE_MDIMHOR = "T_DIM_CREATE_MDIMHOR";
        const string T_DIM_CREATE_MDIMVER = "T_DIM_CREATE_MDIMVER";
        const string T_DIM_CREATE_MDIMANG = "T_DIM_CREATE_MDIMANG";
        const string T_DIM_CREATE_MDIMDIA = "T_DIM_CREATE_MDIMDIA";
        const string T_DIM_CREATE_MDIMARC = "T_DIM_CREATE_MDIMARC";
        const string T_DIM_CREATE_MDIMRAD = "T_DIM_CREATE_MDIMRAD";

        /// <summary>
        /// These names belong to the mdim methods placed after the divider near the end of the
        /// class. Like the other constants, each serves as both the command name and the name given
        /// to Common.
        /// </summary>
        const string T_DIM_CREATE_MDIM_EX = "T_DIM_CREATE_MDIM_EX";
        const string T_DIM_CREATE_MDIMALI_EX = "T_DIM_CREATE_MDIMALI_EX";
        const string T_DIM_CREATE_MDIMHOR_EX = "T_DIM_CREATE_MDIMHOR_EX";
        const string T_DIM_CREATE_MDIMVER_EX = "T_DIM_CREATE_MDIMVER_EX";
        const string T_DIM_CREATE_MDIMANG_EX = "T_DIM_CREATE_MDIMANG_EX";
        const string T_DIM_CREATE_MDIMDIA_EX = "T_DIM_CREATE_MDIMDIA_EX";
        const string T_DIM_CREATE_MDIMARC_EX = "T_DIM_CREATE_MDIMARC_EX";
        const string T_DIM_CREATE_MDIMRAD_EX = "T_DIM_CREATE_MDIMRAD_EX";


        // Константы строк вывода
        const string cStr = "c ";
        /// <summary>
        /// cStr, sStr and the literal "w " prefixes mark the kind of each DataList entry. cStr
        /// entries carry coordinate or option text followed by ENT. sStr entries carry integer X,Y
        /// pairs. w-entries carry the dialog strings in the mdim tests. How each kind is used is
        /// decided inside TestTool.Test.ExecuteCommand.
        /// </summary>
        const string wStr = "w ";
        const string sStr = "s ";

        // Константы команд - clipboard новый
        const string ENT = "{ENTER}";
        /// <summary>
        /// ENT and ESC are appended to c-entries, and LEFT is appended to the second copy of every
        /// s-entry. A point at (412,300) yields "s 412,300" followed by "s 412,300{Left}". The
        /// braced text is passed on unchanged to ExecuteCommand.
        /// </summary>
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";

        /// <summary>
        /// Each command method creates a new Common here before its loop. The method then reads
        /// rows from List, fills DataList where it uses one, and calls testCheck on the same
        /// instance at the end. The value is only valid for the command that last ran.
        /// </summary>
        private Common testSet;

        #region Все тесты
        /// <summary>
        /// Only shows 24 notifications, numbered 001 to 024. Each gives a command constant's text
        /// and a short Russian label. Nothing is read from a table and no dimension command runs.
        /// The _EX commands are not in the list.
        /// </summary>
        [CommandMethod(T_DIM_CREATE, CommandFlags.Modal)]
        public void test000()
        {
            McContext.ShowNotification("001 T_DIM_CREATE_DIM - Размеры");
            McContext.ShowNotification("002 T_DIM_CREATE_DIM1 - Размер");
            McContext.ShowNotification("003 T_DIM_CREATE_DIMALIGNED - Параллельный");
            McContext.ShowNotification("004 T_DIM_CREATE_DIMHORIZONTAL - Горизонтальный");
            McContext.ShowNotification("005 T_DIM_CREATE_DIMVERTICAL - Вертикальный");
            McContext.ShowNotification("006 T_DIM_CREATE_DIMANGULAR - Угловой");
            McContext.ShowNotification("007 T_DIM_CREATE_DIMRADIUS - Радиальный");
            McContext.ShowNotification("008 T_DIM_CREATE_DIMAORD - Ординатный");
            McContext.ShowNotification("009 T_DIM_CREATE_DIMARC - Дуговой");
            McContext.ShowNotification("010 T_DIM_CREATE_DIMDIAMETER - Диаметральный");
            McContext.ShowNotification("011 T_DIM_CREATE_DIMGROUP - Групповой");
            McContext.ShowNotification("012 T_DIM_CREATE_DIMHRAD - Большой радиус");
            McContext.ShowNotification("013 T_DIM_CREATE_DIMJOGGED - С изломом");
            McContext.ShowNotification("014 T_DIM_CREATE_DIMLINEAR - Линейный");
            McContext.ShowNotification("015 T_DIM_CREATE_DIMOFFSET - Размер-подобие");
            McContext.ShowNotification("016 T_DIM_CREATE_DIMORDINATE - Ординатный");
            McContext.ShowNotification("017 T_DIM_CREATE_MDIM - Нет");
            McContext.ShowNotification("018 T_DIM_CREATE_MDIMALI - Нет");
            McContext.ShowNotification("019 T_DIM_CREATE_MDIMHOR - Нет");
            McContext.ShowNotification("020 T_DIM_CREATE_MDIMVER - Нет");
            McContext.ShowNotification("021 T_DIM_CREATE_MDIMANG - Нет");
            McContext.ShowNotification("022 T_DIM_CREATE_MDIMDIA - Нет");
            McContext.ShowNotification("023 T_DIM_CREATE_MDIMARC - Нет");
            McContext.ShowNotification("024 T_DIM_CREATE_MDIMRAD - Нет");
        }


        /// <summary>
        /// Runs the dim command once for each usable row. All input goes into one string, built in
        /// this order: an obj=/pt= token per object, then optional opt=T, opt=M and opt=N tokens,
        /// then the mark position.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIM, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIM()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // item.Value is read through Columns[i] with a zero-based i, while the //n comments in
            // the array count from one. So Columns[1] is "Объекты размера" and Columns[5] is "Угол
            // текста". Reordering the array changes which cell every lookup below reads.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIM);


            // Each Param is one table row. item.Value is indexed by column name and yields the
            // cell text used below.
            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    // DataList is cleared further down but is not what this method sends; the
                    // command input here is the obj string.
                    var Data = testSet.DataList;

                    // Only the object list and the mark position are required. The stack cell is
                    // read further down without a check. Split on an empty string still returns
                    // one empty element, so arr[0] exists and zoom then receives an empty string.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Called before the command runs, so handleCheckFull receives the ids as
                        // they were before this row's dim command.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // Only the first part of the stack cell is used, as the argument to zoom.
                        // The remaining parts are not read in this method.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string obj = "";
                        // Each part of the object cell names one object. The name is written
                        // as-is, and getPositionFromPoint turns it into coordinates.
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        string pText = "";
                        // Each part adds "obj=<name>,pt=<x,y,z> " with a trailing space, so tokens
                        // stay apart. A part A1 at (10.5, 20, 0) adds "obj=A1,pt=10.5,20,0 ".
                        for (int i = 0; i < objects.Length; i++)
                        {
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            // ToString follows the current culture and may write 10.5 as "10,5".
                            // Replacing every comma with a period keeps the comma free to separate
                            // X, Y and Z, so X=10,5 Y=20 Z=0 becomes "10.5,20,0".
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + objects[i] + @",pt=" + pText + " ";
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // Options are added in a fixed order, T (тЕкст) then M (Мтекст) then N
                        // (Угол текста), whatever the column order. Each is added only when its
                        // cell is not empty, as "opt=<letter> num=<cell> ".
                        if (tekst != "")
                        {
                            obj = obj + @"opt=T num=" + tekst + @" ";
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        // A non-empty Мтекст cell adds "opt=M num=<cell> " after any T option.
                        if (mtekst != "")
                        {
                            obj = obj + @"opt=M num=" + mtekst + @" ";
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle option is written with letter N in this test and in the dim1
                        // test.
                        if (angle != "")
                        {
                            obj = obj + @"opt=N num=" + angle + @" ";
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark position is resolved like an object point. Its token is
                        // appended last, after all options.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        // No trailing space follows this token; it is the final token in the
                        // string.
                        obj = obj + @"obj=" + position + @"pt=" + pText;


                        // Выполнение команды
                        McContext.TestExecuteCommand("dim", obj);
                        // The check runs right after the command, with the same row and the ids
                        // taken before it.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);


                        #endregion 
                    }
                    else
                    {
                        // A row without objects or a mark position is not run and is not reported
                        // to handleCheckFull or falseTestRun; only this notification is shown.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from this row's steps ends up here, whether from cell lookups,
                    // Split, point resolution or the command. falseTestRun receives it and the
                    // loop continues with the next row.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after every row has been handled, whether rows passed, failed or were
            // skipped.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIM


        /// <summary>
        /// Builds exactly the same string as the dim test above: object tokens, then T, M and N
        /// options, then the mark. The only differences are that it is sent to dim1 and that Common
        /// gets this test's name.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIM1, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIM1()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // The column layout matches the dim test, so the Columns indexes below read the same
            // cells.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIM1);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    var Data = testSet.DataList;

                    // The object list and mark position decide whether the row runs. The stack
                    // cell may be empty; zoom then gets an empty string.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dim1 runs, so the check afterwards can use the ids from
                        // before this row's command.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets only the text before the first delimiter of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string obj = "";
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        string pText = "";
                        // One "obj=<name>,pt=<x,y,z> " token per part, in cell order. The point
                        // text uses periods as the decimal mark and commas between coordinates.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + objects[i] + @",pt=" + pText + " ";
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // The тЕкст option goes first, even though its column comes after Мтекст.
                        if (tekst != "")
                        {
                            obj = obj + @"opt=T num=" + tekst + @" ";
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        if (mtekst != "")
                        {
                            obj = obj + @"opt=M num=" + mtekst + @" ";
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle cell is sent as "opt=N num=<cell> ".
                        if (angle != "")
                        {
                            obj = obj + @"opt=N num=" + angle + @" ";
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark position becomes the last token, after the options.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + position + @"pt=" + pText;


                        // Выполнение команды
                        McContext.TestExecuteCommand("dim1", obj);
                        // handleCheckFull gets the result column name, the row and the ids
                        // captured before dim1 ran.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);


                        #endregion
                    }
                    else
                    {
                        // Rows missing objects or a mark position are only reported by
                        // notification.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the exception for this row, and the next row follows.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once, after the loop has visited every row.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIM1


        /// <summary>
        /// Sends dimaligned a string in which objects appear only as bare points. The options are
        /// T, M and A (not N), and the mark is written as an obj=,pt= pair.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMALIGNED, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMALIGNED()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Columns has the same layout as the dim test, so Columns[4] is тЕкст and Columns[5]
            // is Угол текста.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMALIGNED);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    var Data = testSet.DataList;

                    // Objects and mark position must both be non-empty for the row to run.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Called before any command for this row, and passed unchanged to
                        // handleCheckFull afterwards.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // The first part of the stack cell is passed to zoom before the points are
                        // resolved.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string obj = "";
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        string pText = "";
                        // Here each object part adds only "pt=<x,y,z> ", with no obj= name. Parts
                        // at (0,0,0) and (100,0,0) give "pt=0,0,0 pt=100,0,0 ".
                        for (int i = 0; i < objects.Length; i++)
                        {
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"pt=" + pText + " ";
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];
                        // тЕкст goes first as opt=T, then Мтекст as opt=M; each is skipped when
                        // its cell is empty.
                        if (tekst != "")
                        {
                            obj = obj + @"opt=T num=" + tekst + @" ";
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        if (mtekst != "")
                        {
                            obj = obj + @"opt=M num=" + mtekst + @" ";
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle option uses letter A here, where the dim and dim1 tests use N.
                        if (angle != "")
                        {
                            obj = obj + @"opt=A num=" + angle + @" ";
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark is written as "obj=<name>,pt=<x,y,z>", the same shape as an
                        // object token in the dim test, and it ends the string.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + position + @",pt=" + pText;

                        // Выполнение команды
                        McContext.TestExecuteCommand("dimaligned", obj);
                        // The row is checked against the ids taken before dimaligned ran.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);


                        #endregion
                    }
                    else
                    {
                        // Skipped rows produce only a notification; the test outcome is not
                        // touched.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // An exception ends this row only; falseTestRun is told and the loop goes on.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Called once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMALIGNED


        /// <summary>
        /// The Тип cell picks one of two layouts for dimangular. Type "3" sends bare points after a
        /// leading "opt= ". Any other type sends obj=&lt;name&gt;,pt=&lt;x,y,z&gt; pairs, each
        /// built from a name and a point reference. The Мтекст, Текст, Угол and Квадрант columns
        /// are listed for Common but not read here.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMANGULAR, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMANGULAR()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Тип"                               //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "Текст"                           //5
                    , "Угол"                            //6
                    , "Квадрант"                        //7
                    , TestTool.Constant.HANDLE_RESULT   //8
                    , TestTool.Constant.PATTERN         //9
            };


            // Columns[0] here is Тип rather than Стек, so this test calls no zoom.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMANGULAR);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Only objects and mark position are required. The Тип cell may be empty, and
                    // it then follows the pair layout.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before the string is built and the command runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";

                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // The comparison is exact text. "3" selects the point layout and prepends
                        // "opt= ", an option token with no letter. " 3" or an empty cell takes the
                        // pair layout.
                        if (item.Value[Columns[0]] == "3")
                        {
                            obj = "opt= ";
                        }

                        // Each part of the object cell is handled with the same Тип test as the
                        // prefix above, so all parts use one layout.
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            if (item.Value[Columns[0]] == "3")
                            {
                                // In the point layout each part is itself a point name, written as
                                // "pt=<x,y,z> ".
                                Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                                var pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                                obj = obj + @"pt=" + pText + " ";
                            }
                            else
                            {
                                // Заполнение обекта
                                var arrObj = objects[i].Split(Constant.CommandEntryDelimeterComma);
                                // In the pair layout each part must hold a name and a point
                                // reference separated by CommandEntryDelimeterComma. A part with
                                // only one piece makes arrObj[1] throw IndexOutOfRangeException,
                                // and the catch then fails the row.
                                var o1 = arrObj[0];
                                var o2 = arrObj[1];

                                // Only the second piece is resolved to coordinates; the first goes
                                // into obj= unchanged.
                                Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(o2);
                                var pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                                obj = obj + @"obj=" + o1 + @",pt=" + pText + " ";
                            }

                            #endregion 

                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark's coordinates are formatted once and used by both branches
                        // below.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        var ptText2 = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');


                        // Type 3 ends with "obj=<mark>,pt=<x,y,z> "; other types end with only
                        // "pt=<x,y,z> ". For three points P1, P2, P3 and mark M, type 3 gives
                        // "opt= pt=.. pt=.. pt=.. obj=M,pt=.. ".
                        if (item.Value[Columns[0]] == "3")
                        {
                            obj = obj + @"obj=" + position + @",pt=" + ptText2 + " ";
                        }
                        else
                            obj = obj + @"pt=" + ptText2 + " ";

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the exact string that dimangular
                        // receives.
                        McContext.TestExecuteCommand("dimangular", obj);
                        // Checked right after dimangular, with the ids taken before it.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                    }
                    else
                    {
                        // Rows without objects or a mark are skipped with only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // Missing pair pieces and any other exception are recorded here, and the next
                    // row follows.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Final step of the command, after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMANGULAR


        /// <summary>
        /// The Тип cell selects the layout for dimaord. "0" sends each part as a bare point; any
        /// other value sends obj=&lt;name&gt;,pt=&lt;x,y,z&gt; pairs. In both cases the mark
        /// position ends the string as "pt=&lt;x,y,z&gt; " with no name.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMAORD, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMAORD()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Тип"                               //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , TestTool.Constant.HANDLE_RESULT   //4
                    , TestTool.Constant.PATTERN         //5
            };


            // Columns has only Тип, objects, mark and the two TestTool columns, so Columns[2] is
            // the mark position.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMAORD);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark position are required; Тип may be empty, which means the
                    // pair layout.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimaord runs for this row.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";

                        // Each part is handled per the Тип value, which is rechecked for every
                        // part but is the same for all of them.
                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        var pText = "";
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            // Exact match on "0"; any other text, including "00" or an empty cell,
                            // goes to the pair branch.
                            if (item.Value[Columns[0]] == "0")
                            {
                                Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                                pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                                obj = obj + @"pt=" + pText + " ";
                            }
                            else
                            {
                                // Заполнение обекта
                                var arrObj = objects[i].Split(Constant.CommandEntryDelimeterComma);
                                // The pair branch needs two pieces in every part; arrObj[1] on a
                                // single-piece part throws, and the row fails in the catch.
                                var o1 = arrObj[0];
                                var o2 = arrObj[1];

                                // The second piece is the point reference, resolved and formatted
                                // with periods for decimals.
                                Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(o2);
                                pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                                obj = obj + @"obj=" + o1 + @",pt=" + pText + " ";
                            }


                            #endregion

                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark goes last, with no obj= name in either layout.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The string was shown just before, so the notification matches what
                        // dimaord receives.
                        McContext.TestExecuteCommand("dimaord", obj);
                        // Compared with the ids captured before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows missing objects or a mark are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception, and processing continues.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMAORD


        /// <summary>
        /// Sends dimarc one obj=&lt;name&gt;,pt=&lt;x,y,z&gt; pair per part of the object cell,
        /// then the mark as "pt=&lt;x,y,z&gt; ". This table has no Стек or Тип column, so
        /// Columns[0] is the object list, Columns[1] is the mark, and no zoom is done. The text,
        /// angle, Частичный and Выноска columns are not read.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMARC, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMARC()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , "Мтекст"                          //3
                    , "Текст"                           //4
                    , "Угол"                            //5
                    , "Частичный"                       //6
                    , "Выноска"                         //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Both columns after Угол carry the //6 comment, but in the array they are Columns[5]
            // Частичный and Columns[6] Выноска.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMARC);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are the first two columns here, so the required-cell check
                    // reads Columns[0] and Columns[1].
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimarc runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";

                        // Every part must be a pair; there is no bare-point form in this test.
                        var objects = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);

                        var pText = "";
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA


                            // Заполнение обекта
                            var arrObj = objects[i].Split(Constant.CommandEntryDelimeterComma);
                            // If a part lacks the second piece, indexing arrObj[1] throws and the
                            // row fails through the catch.
                            var o1 = arrObj[0];
                            var o2 = arrObj[1];

                            // The second piece of each pair is resolved to coordinates; decimal
                            // commas become periods.
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(o2);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + o1 + @",pt=" + pText + " ";


                            #endregion

                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark position follows all object pairs.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification before this call shows the exact string sent.
                        McContext.TestExecuteCommand("dimarc", obj);
                        // Checked against the ids taken before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows produce only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // The row's exception goes to falseTestRun, and the next row follows.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once at the end.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMARC


        /// <summary>
        /// Sends dimdiameter a single obj=&lt;name&gt;,pt=&lt;x,y,z&gt; pair for the object cell,
        /// then the mark as "pt=&lt;x,y,z&gt; ". The object cell is split only on
        /// CommandEntryDelimeterComma, so it names one object.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMDIAMETER, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMDIAMETER()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , "Мтекст"                          //3
                    , "Текст"                           //4
                    , "Угол"                            //5
                    , "Квадрант"                        //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // The Мтекст, Текст, Угол and Квадрант columns are passed to Common but not read by
            // this method.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMDIAMETER);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark position are Columns[0] and Columns[1] here; both must be
                    // non-empty.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimdiameter runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";

                        var pText = "";

                        #region Заполнение DATA

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The whole object cell is one pair. Without a second piece, arrObj[1]
                        // throws and the row fails.
                        var o1 = arrObj[0];
                        var o2 = arrObj[1];

                        // Общая форма записи
                        Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(o2);
                        // Coordinates use periods as the decimal mark, so they don't collide with
                        // the commas between X, Y and Z.
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + o1 + @",pt=" + pText + " ";


                        #endregion

                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark follows the object pair and carries no name.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the string that dimdiameter receives.
                        McContext.TestExecuteCommand("dimdiameter", obj);
                        // Checked right after the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows without objects or a mark are skipped with only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions for this row are handed to falseTestRun.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMDIAMETER


        /// <summary>
        /// Sends dimgroup one objset= token listing the object names, followed by the mark point.
        /// Each part of the object cell is a name and point-reference pair, but only the names go
        /// into the string.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMGROUP, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMGROUP()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , TestTool.Constant.HANDLE_RESULT   //3
                    , TestTool.Constant.PATTERN         //4
            };


            // Columns holds only objects, mark and the TestTool columns.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMGROUP);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Both the object list and the mark position must be non-empty.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimgroup runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = @"objset=";

                        // The string starts as "objset=" and gets one name per part.
                        var arrObjects = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);

                        var pText = "";


                        #region Заполнение DATA


                        // Заполнение обекта
                        foreach (var subObj in arrObjects)
                        {
                            // Every part must contain two pieces; a part without the second piece
                            // throws on arrObj[1] and the row fails.
                            var arrObj = subObj.Split(Constant.CommandEntryDelimeterComma);
                            var o1 = arrObj[0];
                            var o2 = arrObj[1];

                            // Общая форма записи
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(o2);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            // Each name is followed by a comma, so names collected as A and B give
                            // "objset=A,B,".
                            obj = obj + o1 + @",";
                        }

                        // Removes the last comma, so "objset=A,B," becomes "objset=A,B". Split
                        // always yields at least one part, so at least one comma exists here.
                        obj = obj.Remove(obj.LastIndexOf(','), 1);

                        #endregion 


                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark point follows, after a separating space, as " pt=<x,y,z> ".
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @" pt=" + pText + " ";


                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the exact string that dimgroup
                        // receives.
                        McContext.TestExecuteCommand("dimgroup", obj);
                        // Checked against the ids taken before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows produce only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // The row's exception goes to falseTestRun, and the loop continues.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after every row.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMGROUP


        /// <summary>
        /// Sends dimhorizontal the same layout as the dim test: object tokens, then T, M and an
        /// angle option, then the mark. Unlike dim, the stack cell is also required, and the angle
        /// option letter is A.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMHORIZONTAL, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMHORIZONTAL()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Column layout as in the dim test, so Columns[3] is Мтекст and Columns[4] is тЕкст.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMHORIZONTAL);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    var Data = testSet.DataList;

                    // Stack, objects and mark position are all required here.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    // If any of the three is empty, the row is skipped with a notification.
                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dimhorizontal runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell, which the check above
                        // guarantees is non-empty text.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string obj = "";
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        string pText = "";
                        // One "obj=<name>,pt=<x,y,z> " token per object part, in cell order.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + objects[i] + @",pt=" + pText + " ";
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // The тЕкст option is added before Мтекст, each only when its cell is
                        // filled.
                        if (tekst != "")
                        {
                            obj = obj + @"opt=T num=" + tekst + @" ";
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        if (mtekst != "")
                        {
                            obj = obj + @"opt=M num=" + mtekst + @" ";
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle goes in as "opt=A num=<cell> ".
                        if (angle != "")
                        {
                            obj = obj + @"opt=A num=" + angle + @" ";
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark comes last, after the options, with no trailing space.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + position + @"pt=" + pText;


                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the string about to be sent.
                        McContext.TestExecuteCommand("dimhorizontal", obj);
                        // Checked against the ids from before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the three-cell check are only announced.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMHORIZONTAL


        /// <summary>
        /// Sends dimhrad three pieces in order: an obj=&lt;name&gt;,pt=&lt;x,y,z&gt; pair for the
        /// object, the line position as pt=, then the jog position as pt=. The text, angle and
        /// Количество объектов columns are not read here.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMHRAD, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMHRAD()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение линии"                 //2
                    , "Положение излома"                //3
                    , "Мтекст"                          //4
                    , "Текст"                           //5
                    , "Угол"                            //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , "Количество объектов"             //8
                    , TestTool.Constant.PATTERN         //9
            };


            // In this array HANDLE_RESULT comes before Количество объектов, so PATTERN is
            // Columns[8].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMHRAD);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Object, line position and jog position must all be non-empty.
                    var notEmptyCrnt = item.Value[Columns[0]].Length != 0;
                    var notEmptySsrc1 = item.Value[Columns[1]].Length != 0;
                    var notEmptySsrc2 = item.Value[Columns[2]].Length != 0;

                    // A row missing any of the three is skipped with a notification.
                    if (notEmptyCrnt && notEmptySsrc1 && notEmptySsrc2)
                    {
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";

                        var pText = "";


                        Pelvira.Geometry.Point3d ptObj;

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The object cell must be a name and point-reference pair; a missing
                        // second piece throws on arrObj[1].
                        var o1 = arrObj[0];
                        var o2 = arrObj[1];

                        // Общая форма записи
                        ptObj = TestTool.Test.getPositionFromPoint(o2);
                        // Only the second piece is resolved to coordinates; the name goes into
                        // obj= as written.
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + o1 + @",pt=" + pText + " ";


                        // Заполнение Положение линии
                        var position = item.Value[Columns[1]];

                        // The line position follows the object pair.
                        ptObj = TestTool.Test.getPositionFromPoint(position);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";


                        // Заполнение Положение излома
                        var position2 = item.Value[Columns[2]];

                        // The jog position comes last; ptObj is reused for each of the three
                        // points.
                        ptObj = TestTool.Test.getPositionFromPoint(position2);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";


                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the string sent.
                        McContext.TestExecuteCommand("dimhrad", obj);
                        // Checked right after dimhrad, with the ids taken before it.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // The row's exception is handed to falseTestRun.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMHRAD


        /// <summary>
        /// Sends dimjogged the object as "obj=&lt;name&gt; " with no point, then three pt= tokens
        /// in order: center, line position, jog position. All four cells are required.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMJOGGED, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMJOGGED()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение центра"                //2
                    , "Положение линии"                 //3
                    , "Положение излома"                //4
                    , "Мтекст"                          //5
                    , "Текст"                           //6
                    , "Угол"                            //7
                    , TestTool.Constant.HANDLE_RESULT   //8
                    , TestTool.Constant.PATTERN         //9
            };


            // The Мтекст, Текст and Угол columns are not read by this method.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMJOGGED);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Each of the first four columns must hold text; an empty one skips the row.
                    var notEmptySsrc = item.Value[Columns[0]].Length != 0;
                    var notEmptySsrc1 = item.Value[Columns[1]].Length != 0;
                    var notEmptySsrc2 = item.Value[Columns[2]].Length != 0;
                    var notEmptySsrc3 = item.Value[Columns[3]].Length != 0;

                    if (
                        notEmptySsrc
                        && notEmptySsrc1
                        && notEmptySsrc2
                        && notEmptySsrc3
                        )
                    {
                        // Taken before dimjogged runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";
                        string pText = "";

                        Pelvira.Geometry.Point3d ptObj;

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The object cell must still be a two-piece pair, because arrObj[1] is
                        // read; a single piece throws.
                        var o1 = arrObj[0];
                        var o2 = arrObj[1];

                        // Общая форма записи
                        ptObj = TestTool.Test.getPositionFromPoint(o2);
                        // Only the name is written here, followed by a space; no pt= goes with it.
                        obj = obj + @"obj=" + o1 + @" ";


                        // Заполнение Положение центра
                        var positionA = item.Value[Columns[1]];

                        // The center position is the first pt= token.
                        ptObj = TestTool.Test.getPositionFromPoint(positionA);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";


                        // Заполнение Положение линии
                        var positionB = item.Value[Columns[2]];

                        // The line position follows the center.
                        ptObj = TestTool.Test.getPositionFromPoint(positionB);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";


                        // Заполнение Положение излома
                        var positionC = item.Value[Columns[3]];

                        // The jog position is the last token.
                        ptObj = TestTool.Test.getPositionFromPoint(positionC);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";


                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the exact string.
                        McContext.TestExecuteCommand("dimjogged", obj);
                        // Checked against the ids from before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows missing any of the four cells are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun receives the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMJOGGED


        /// <summary>
        /// Sends dimlinear a string that starts and ends with the mark position. In between come
        /// the object points, "opt= " if there is exactly one object, then the H, V and R options.
        /// With one object L1 and H set, the result is "obj=M,pt=.. obj=L1,pt=.. opt= opt=H
        /// obj=M,pt=.. ".
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMLINEAR, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMLINEAR()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Горизонтальный"                  //3
                    , "Вертикальный"                    //4
                    , "Повернутый"                      //5
                    , "Положение знака"                 //6
                    , "Мтекст"                          //7
                    , "Текст"                           //8
                    , "Угол"                            //9
                    , TestTool.Constant.HANDLE_RESULT   //10
                    , TestTool.Constant.PATTERN         //11
            };


            // The mark position is Columns[5] in this layout, after the three orientation columns.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMLINEAR);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and Columns[5] (mark position) are required; the orientation
                    // and text cells are optional.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyAsrc = item.Value[Columns[1]].Length != 0;
                    var notEmptySsrc = item.Value[Columns[5]].Length != 0;

                    // If any required cell is empty, the row is skipped with a notification.
                    if (notEmptyStack && notEmptyAsrc && notEmptySsrc)
                    {
                        // Taken before dimlinear runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        // zoom gets the first part of the stack cell.
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        var obj = "";
                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        var pText = "";


                        // Заполнение Положение знака
                        var position = item.Value[Columns[5]];

                        // The mark is resolved once here, and its obj=,pt= token opens the string.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + position + @",pt=" + pText + " ";


                        // One "obj=<name>,pt=<x,y,z> " token per object part.
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + objects[i] + @",pt=" + pText + " ";

                            // With exactly one object part, "opt= " follows its token. Two or more
                            // parts add no empty option.
                            if (objects.Length == 1)
                            {
                                obj = obj + @"opt= ";
                            }

                            #endregion 


                        }

                        // Заполнение Горизонтальный
                        if (item.Value[Columns[2]] == "1")
                        {
                            // The cell must be exactly "1" to add opt=H; the same rule applies to
                            // V below.
                            obj = obj + @"opt=H ";
                        }

                        // Заполнение Вертикальный
                        if (item.Value[Columns[3]] == "1")
                        {
                            // H and V are checked separately, so a row with both set to "1" gets
                            // both tokens, H first.
                            obj = obj + @"opt=V ";
                        }


                        // Заполнение Повернутый
                        var aR = item.Value[Columns[4]];
                        // Any non-empty Повернутый cell adds "opt=R num=<cell> ".
                        if (aR.Length != 0)
                        {
                            obj = obj + @"opt=R num=" + aR + @" ";
                        }

                        // Повторное указание Положение знака
                        ptMark = TestTool.Test.getPositionFromPoint(position);
                        // The mark point is resolved again from the same cell and written again
                        // with the same format.
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        // This second mark token ends the string.
                        obj = obj + @"obj=" + position + @",pt=" + pText + " ";

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the string sent.
                        McContext.TestExecuteCommand("dimlinear", obj);
                        // Checked against the ids taken before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMLINEAR


        /// <summary>
        /// Sends dimoffset object names as "obj=&lt;name&gt; " tokens. Then comes the start point,
        /// or "opt= " when the start cell is empty, then the end point if given, then the mark. The
        /// Тип column is not read here.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMOFFSET, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMOFFSET()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Тип"                             //2
                    , "Объекты размера"                 //3
                    , "Начальная точка"                 //4
                    , "Конечная точка"                  //5
                    , "Положение знака"                 //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Objects are Columns[2], start and end points Columns[3] and Columns[4], and the mark
            // Columns[5].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMOFFSET);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark position are required; start and end points are
                    // optional.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyAsrc = item.Value[Columns[2]].Length != 0;
                    var notEmptyStartSsrc = item.Value[Columns[5]].Length != 0;

                    if (notEmptyStack
                        && notEmptyAsrc
                        && notEmptyStartSsrc)
                    {
                        // Cleared below, though the command input here is the obj string.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        var obj = "";
                        var objects = item.Value[Columns[2]].Split(Constant.CommandEntryDelimeterAny);

                        var pText = "";
                        // Each object part adds only its name, as "obj=<name> ".
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + objects[i] + @" ";

                            #endregion 


                        }


                        // Заполнение Начальная точка
                        if (item.Value[Columns[3]].Length != 0)
                        {
                            // A filled start cell is resolved and written as
                            // "obj=<name>,pt=<x,y,z> ".
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(item.Value[Columns[3]]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + item.Value[Columns[3]] + @",pt=" + pText + " ";
                        }
                        else
                        {
                            // An empty start cell is replaced by an empty option token, so a token
                            // still stands in that position.
                            obj = obj + @"opt= ";
                        }


                        // Заполнение Конечная точка
                        if (item.Value[Columns[4]].Length != 0)
                        {
                            // A filled end cell adds its obj=,pt= token; an empty one adds
                            // nothing.
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(item.Value[Columns[4]]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + item.Value[Columns[4]] + @",pt=" + pText + " ";
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[5]];

                        // The mark is resolved last.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        // The mark token ends the string, with a trailing space.
                        obj = obj + @"obj=" + position + @",pt=" + pText + " ";


                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the exact string.
                        McContext.TestExecuteCommand("dimoffset", obj);
                        // Checked against the ids from before dimoffset ran.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows produce only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // The row's exception goes to falseTestRun.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMOFFSET


        /// <summary>
        /// Sends dimordinate the insertion point as an obj=,pt= pair, an X or Y option when the X/Y
        /// cell holds exactly that letter, and then the leader position as an obj=,pt= pair. The
        /// text and angle columns are not read.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMORDINATE, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMORDINATE()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Точка вставки"                   //2
                    , "Положение полки"                 //3
                    , "X/Y значение"                    //4
                    , "Мтекст"                          //5
                    , "Текст"                           //6
                    , "Угол"                            //7
                    , TestTool.Constant.HANDLE_RESULT   //8
                    , TestTool.Constant.PATTERN         //9
            };


            // Columns[1] is the insertion point, Columns[2] the leader position and Columns[3] the
            // X/Y choice.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMORDINATE);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, insertion point and leader position are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Cleared below; the command input in this method is the obj string.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        var obj = "";
                        var pText = "";


                        #region Заполнение DATA

                        // The insertion point cell is a single point name, resolved to
                        // coordinates.
                        Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(item.Value[Columns[1]]);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        // Written as "obj=<name>,pt=<x,y,z> " to open the string.
                        obj = obj + @"obj=" + item.Value[Columns[1]] + @",pt=" + pText + " ";


                        // Заполнение X/Y значение
                        if (item.Value[Columns[3]] == "X")
                        {
                            // Exact match on "X"; a lowercase x or any other text adds nothing.
                            obj = obj + @"opt=X ";
                        }

                        // A cell can't equal both letters, so at most one of the two options is
                        // added.
                        if (item.Value[Columns[3]] == "Y")
                        {
                            obj = obj + @"opt=Y ";
                        }


                        // Заполнение Положение полки
                        var position = item.Value[Columns[2]];
                        // The leader position is resolved after the option.
                        ptObj = TestTool.Test.getPositionFromPoint(position);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        // The leader token ends the string.
                        obj = obj + @"obj=" + position + @",pt=" + pText + " ";

                        #endregion 

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows what dimordinate receives.
                        McContext.TestExecuteCommand("dimordinate", obj);
                        // Checked against the ids from before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMORDINATE


        /// <summary>
        /// Sends dimradius one obj=&lt;name&gt;,pt=&lt;x,y,z&gt; pair for the object, then the mark
        /// as "pt=&lt;x,y,z&gt; ". The text and angle columns are not read.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMRADIUS, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMRADIUS()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , "Мтекст"                          //3
                    , "Текст"                           //4
                    , "Угол"                            //5
                    , TestTool.Constant.HANDLE_RESULT   //6
                    , TestTool.Constant.PATTERN         //7
            };


            // Objects are Columns[0] and the mark is Columns[1]; there is no stack column, so no
            // zoom.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMRADIUS);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Both cells must be non-empty.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimradius runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        string obj = "";

                        var pText = "";


                        Pelvira.Geometry.Point3d ptObj;

                        #region Заполнение DATA

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The object cell must have two pieces; a missing second piece throws on
                        // arrObj[1].
                        var o1 = arrObj[0];
                        var o2 = arrObj[1];

                        // Общая форма записи
                        ptObj = TestTool.Test.getPositionFromPoint(o2);
                        // Only the point reference is resolved; the name goes into obj= as
                        // written.
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + o1 + @",pt=" + pText + " ";


                        #endregion

                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark follows and carries no name.
                        ptObj = TestTool.Test.getPositionFromPoint(position);
                        pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                        obj = obj + @"pt=" + pText + " ";

                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the string.
                        McContext.TestExecuteCommand("dimradius", obj);
                        // Checked right after the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // The row's exception goes to falseTestRun.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMRADIUS


        /// <summary>
        /// Builds the same string as the dimhorizontal test, including the angle letter A and the
        /// required stack cell, and sends it to dimvertical.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_DIMVERTICAL, CommandFlags.Section | CommandFlags.Modal)]
        public void test_T_DIM_CREATE_DIMVERTICAL()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Column layout matches the dim test.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMVERTICAL);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    var Data = testSet.DataList;

                    // Stack, objects and mark are all required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    // A row missing any of them is skipped with a notification.
                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimvertical runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string obj = "";
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        string pText = "";
                        // One obj=,pt= token per object part, in cell order.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            Pelvira.Geometry.Point3d ptObj = TestTool.Test.getPositionFromPoint(objects[i]);
                            pText = ptObj.X.ToString().Replace(',', '.') + "," + ptObj.Y.ToString().Replace(',', '.') + "," + ptObj.Z.ToString().Replace(',', '.');
                            obj = obj + @"obj=" + objects[i] + @",pt=" + pText + " ";
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // тЕкст first, then Мтекст, each only when filled.
                        if (tekst != "")
                        {
                            obj = obj + @"opt=T num=" + tekst + @" ";
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        if (mtekst != "")
                        {
                            obj = obj + @"opt=M num=" + mtekst + @" ";
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle is sent as "opt=A num=<cell> ".
                        if (angle != "")
                        {
                            obj = obj + @"opt=A num=" + angle + @" ";
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark is the last token, with no trailing space.
                        Pelvira.Geometry.Point3d ptMark = TestTool.Test.getPositionFromPoint(position);
                        pText = ptMark.X.ToString().Replace(',', '.') + "," + ptMark.Y.ToString().Replace(',', '.') + "," + ptMark.Z.ToString().Replace(',', '.');
                        obj = obj + @"obj=" + position + @"pt=" + pText;


                        // Выполнение команды
                        McContext.ShowNotification(obj.ToString());
                        // The notification just before shows the string.
                        McContext.TestExecuteCommand("dimvertical", obj);
                        // Checked against the ids from before the command.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // test_T_DIM_CREATE_DIMVERTICAL


        /// <summary>
        /// Fills DataList and runs mdim through TestTool.Test.ExecuteCommand. Each filled text
        /// field adds three entries: a fixed opening c-entry, a w-entry ending with the cell text,
        /// and a w-entry naming ОК. Next come two s-entries per object point and two for the mark,
        /// then a final "c  " entry. The loop stops after the first row that passes the check.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIM, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIM()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Of the 14 columns, Символ, the two arrows and Полка are not read; Рамка is
            // Columns[11].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIM);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required; all text fields are optional.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling so the list holds only this row's entries.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var tekst = item.Value[Columns[5]];
                        // The field trios are added in this order: Текст, Посфикс, Префикс,
                        // Подразмерный текст, Рамка. This differs from the column order. Each
                        // w-entry's control index differs by field: 1 here, 5 for the postfix, 0
                        // for the prefix and 3 for the under-dimension text.
                        if (tekst.Length != 0)
                        {
                            Data.Add("c С{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + tekst);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // A filled postfix adds a trio whose middle entry uses control index 5 and
                        // ends with the cell text.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c С{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // The prefix trio uses index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c С{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // The under-dimension text trio uses index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c С{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка adds its trio only when the cell is exactly "1"; its middle entry
                        // carries no cell text.
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c С{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // getWorldPositionFromPoint returns a System.Drawing.Point with integer X
                        // and Y, so no decimal separator needs replacing.
                        System.Drawing.Point pointObj;
                        foreach (var obj in objects)
                        {
                            pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            // Each point is added twice, plain and then with LEFT appended. A
                            // point at (412,300) gives "s 412,300" and "s 412,300{Left}".
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark follows all object points, with the same two-entry pattern.
                        pointObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);


                        // The final c-entry is "c" followed by two spaces.
                        Data.Add(@"c  ");


                        // Displays the assembled entries before they are sent.
                        testSet.showDatalist(Data);
                        // The second argument is passed as an empty string; all input goes through
                        // Data.
                        TestTool.Test.ExecuteCommand(@"mdim", "", Data);

                        // Checked against the ids taken before mdim ran.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        // Leaves the loop after the first row that passed the check, so later rows
                        // are not visited. Rows skipped before it only got notifications.
                        break;
                    }
                    else
                    {
                        // Rows failing the check are only announced, and the loop moves on to the
                        // next one.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception, and the loop continues, since
                    // break only runs after a successful command.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once, after the break or after the last row.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIM


        /// <summary>
        /// Fills DataList with the same field trios as the mdim test, each opened by "c P{ENTER}".
        /// Before the points it adds a fixed "c ЛИ{ENTER}" entry, and it ends with "c {ESC}". The
        /// result goes to mdimali, and every row is processed (no break).
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMALI, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMALI()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Layout as in the mdim test, so Рамка is Columns[11].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMALI);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Имеет значение последовательность

                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    // Stack, objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Cleared before filling so only this row's entries are sent.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Each trio here opens with "c P{ENTER}"; the text trio's middle entry
                        // uses control index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Postfix trio, control index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Prefix trio, control index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Under-dimension text trio, control index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка adds its trio only when the cell is exactly "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // This fixed entry goes after all field trios and before the first point.
                        Data.Add("c ЛИ{ENTER}");


                        System.Drawing.Point mPoint3d;
                        // Two s-entries per object point, plain and with LEFT, in cell order.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            mPoint3d = TestTool.Test.getWorldPositionFromPoint(objects[i]);

                            // Заполнение точек
                            Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString());
                            Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark's two entries follow the object points.
                        mPoint3d = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString());
                        Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString() + LEFT);


                        // Closes the list with an escape entry.
                        Data.Add(@"c {ESC}");

                        // All input goes through Data; the second argument is empty.
                        TestTool.Test.ExecuteCommand(@"mdimali", "", Data);

                        // Checked against the ids taken before mdimali ran.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMALI


        /// <summary>
        /// Builds the same entry list as the mdimali test, including the fixed entry before the
        /// points and the closing escape, and sends it to mdimhor for every row that passes the
        /// check.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMHOR, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMHOR()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Рамка is Columns[11] in this layout.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMHOR);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Trio for Текст, control index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Trio for Посфикс, control index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Trio for Префикс, control index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Trio for Подразмерный текст, control index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // The Рамка trio is added only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Placed after the trios and before the points.
                        Data.Add("c ЛИ{ENTER}");

                        System.Drawing.Point mPoint3d;
                        // Each object point yields a plain and a LEFT-suffixed s-entry.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            mPoint3d = TestTool.Test.getWorldPositionFromPoint(objects[i]);

                            // Заполнение точек
                            Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString());
                            Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark is added after the object points.
                        mPoint3d = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString());
                        Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add(@"c {ESC}");

                        // Data carries all the input; the second argument is empty.
                        TestTool.Test.ExecuteCommand(@"mdimhor", "", Data);

                        // Checked against the ids from before mdimhor.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMHOR


        /// <summary>
        /// Same entry list as the mdimali and mdimhor tests, sent to mdimver for every row that
        /// passes the check.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMVER, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMVER()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Рамка is Columns[11].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMVER);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // The fixed entry precedes the points, as in mdimali.
                        Data.Add("c ЛИ{ENTER}");

                        System.Drawing.Point mPoint3d;
                        // Two s-entries per object point.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            mPoint3d = TestTool.Test.getWorldPositionFromPoint(objects[i]);

                            // Заполнение точек
                            Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString());
                            Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries come after the objects.
                        mPoint3d = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString());
                        Data.Add(sStr + mPoint3d.X.ToString() + @"," + mPoint3d.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add(@"c {ESC}");

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimver", "", Data);

                        // Checked against the ids from before mdimver.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMVER


        /// <summary>
        /// Same field trios as mdimali, but no fixed entry is added before the points. The
        /// assembled list is shown with showDatalist and sent to mdimang for every row that passes
        /// the check.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMANG, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMANG()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Рамка is Columns[11].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMANG);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // Points follow the trios directly, with no entry between them.
                        System.Drawing.Point pointObj;
                        foreach (var obj in objects)
                        {
                            pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark's two entries come after the objects.
                        pointObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add(@"c {ESC}");

                        // Displays the list before it is sent.
                        testSet.showDatalist(Data);
                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimang", "", Data);

                        // Checked against the ids from before mdimang.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMANG


        /// <summary>
        /// Same entries as the mdimang test, without the showDatalist display, sent to mdimarc for
        /// every row that passes the check.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMARC, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMARC()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Рамка is Columns[11].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMARC);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // Points follow the trios directly.
                        System.Drawing.Point pointObj;
                        foreach (var obj in objects)
                        {
                            pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries come after the objects.
                        pointObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add(@"c {ESC}");

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimarc", "", Data);

                        // Checked against the ids from before mdimarc.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }


            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMARC


        /// <summary>
        /// Same entries as the mdimarc test, sent to mdimdia for every row that passes the check.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMDIA, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMDIA()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Рамка is Columns[11].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMDIA);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Points follow the trios directly.
                        System.Drawing.Point pointObj;
                        foreach (var obj in objects)
                        {
                            pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries come after the objects.
                        pointObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add(@"c {ESC}");

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimdia", "", Data);

                        // Checked against the ids from before mdimdia.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }


            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMDIA


        /// <summary>
        /// Same entries as the mdimarc test, sent to mdimrad. This table has one arrow column
        /// instead of two, so every column after Подразмерный текст sits one place earlier.
        /// </summary>
        [CommandMethod(T_DIM_CREATE_MDIMRAD, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMRAD()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка2"                        //9
                    , "Полка"                           //10
                    , "Рамка"                           //11
                    , TestTool.Constant.HANDLE_RESULT   //12
                    , TestTool.Constant.PATTERN         //13
            };


            // With only Стрелка2 present, Полка is Columns[9] and Рамка is Columns[10].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMRAD);

            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Columns[10] is Рамка in this layout, the same column that Columns[11]
                        // reads in the other mdim tests.
                        if (item.Value[Columns[10]] == "1")
                        {
                            Data.Add("c P{ENTER}");
                            Data.Add("w Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Points follow the trios directly.
                        System.Drawing.Point pointObj;
                        foreach (var obj in objects)
                        {
                            pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries come after the objects.
                        pointObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                        Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add(@"c {ESC}");

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimrad", "", Data);

                        // Checked against the ids from before mdimrad.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMRAD



        // ========================   ЭКСТЕРН  ================================



        [CommandMethod(T_DIM_CREATE_DIM_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIM_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dim through DataList instead of a string. Each object point becomes "c
            // x,y,z{ENTER}". Each filled option adds a fixed c-entry followed by a c-entry with
            // the cell text. The mark point and a closing "c {ESC}" end the list. Options go in
            // the order тЕкст, Мтекст, angle.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIM_EX);


            // Rows come from Common's List; each passing row refills DataList from scratch.
            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    var Data = testSet.DataList;

                    // Only objects and mark are required; an empty stack cell passes an empty
                    // string to zoom.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dim runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // One c-entry per object part, in cell order.
                        foreach (var obj in objects)
                        {
                            Pelvira.Geometry.Point3d pt = TestTool.Test.getPositionFromPoint(obj);
                            // Point3d coordinates may print with a decimal comma, so commas become
                            // periods. A point (10,5; 20; 0) gives "c 10.5,20,0{ENTER}".
                            Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // A filled тЕкст cell adds two entries: the fixed option entry, then the
                        // cell text with ENT.
                        if (tekst != "")
                        {
                            Data.Add(@"c E" + ENT);
                            Data.Add(cStr + tekst + ENT);
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        // Мтекст follows with its own fixed entry and the cell text.
                        if (mtekst != "")
                        {
                            Data.Add(@"c Мтекст" + ENT);
                            Data.Add(cStr + mtekst + ENT);
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle option adds a fixed entry and then the cell text.
                        if (angle != "")
                        {
                            Data.Add(@"c Г" + ENT);
                            Data.Add(cStr + angle + ENT);
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];
                        // The mark is resolved after all options.
                        Pelvira.Geometry.Point3d pt2 = TestTool.Test.getPositionFromPoint(position);

                        // The mark's c-entry is the last input before the closing escape.
                        Data.Add(cStr + pt2.X.ToString().Replace(',', '.') + @"," + pt2.Y.ToString().Replace(',', '.') + @"," + pt2.Z.ToString().Replace(',', '.') + ENT);
                        // The escape entry closes the list.
                        Data.Add(@"c {ESC}");


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dim",
                            "",
                            Data);

                        // Checked against the ids taken before dim ran.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        #endregion 
                    }
                    else
                    {
                        // Rows without objects or mark are only announced.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIM_EX


        [CommandMethod(T_DIM_CREATE_DIM1_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIM1_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Same entries as the dim _EX test, except that no closing escape entry follows the
            // mark; the list goes to dim1.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIM1_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    var Data = testSet.DataList;

                    // Objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dim1 runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // One "c x,y,z{ENTER}" entry per object part.
                        foreach (var obj in objects)
                        {
                            Pelvira.Geometry.Point3d pt = TestTool.Test.getPositionFromPoint(obj);
                            // Decimal commas become periods, so the commas in the entry separate
                            // only coordinates.
                            Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // тЕкст adds its fixed entry and the cell text.
                        if (tekst != "")
                        {
                            Data.Add(@"c E" + ENT);
                            Data.Add(cStr + tekst + ENT);
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        // Мтекст adds its fixed entry and the cell text.
                        if (mtekst != "")
                        {
                            Data.Add(@"c Мтекст" + ENT);
                            Data.Add(cStr + mtekst + ENT);
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle adds its fixed entry and the cell text.
                        if (angle != "")
                        {
                            Data.Add(@"c Г" + ENT);
                            Data.Add(cStr + angle + ENT);
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];
                        // The mark is resolved last.
                        Pelvira.Geometry.Point3d pt2 = TestTool.Test.getPositionFromPoint(position);

                        // The mark entry is the final entry; no escape follows in this test.
                        Data.Add(cStr + pt2.X.ToString().Replace(',', '.') + @"," + pt2.Y.ToString().Replace(',', '.') + @"," + pt2.Z.ToString().Replace(',', '.') + ENT);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dim1",
                             "",
                             Data);


                        // Checked against the ids from before dim1.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        #endregion 
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIM1_EX


        [CommandMethod(T_DIM_CREATE_DIMALIGNED_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMALIGNED_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dimaligned through DataList: object c-entries, then a text option and an
            // angle option, then the mark. The Мтекст column is not read, and no escape entry
            // follows.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMALIGNED_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    var Data = testSet.DataList;

                    // Objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dimaligned runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // One c-entry per object point, in cell order.
                        foreach (var obj in objects)
                        {
                            Pelvira.Geometry.Point3d pt = TestTool.Test.getPositionFromPoint(obj);
                            // Coordinates use periods for decimals and commas between values.
                            Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // A filled тЕкст cell adds the option entry and then the cell text.
                        if (tekst != "")
                        {
                            // The fixed option text here differs from the one the dim _EX test
                            // uses for the same column.
                            Data.Add(@"c Тeкст" + ENT);
                            Data.Add(cStr + tekst + ENT);
                        }


                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // A filled angle cell adds its option entry and then the cell text.
                        if (angle != "")
                        {
                            // The verbatim string's doubled quotes yield literal quote marks, so
                            // the entry text is c "Угол" followed by ENT.
                            Data.Add(@"c ""Угол""" + ENT);
                            Data.Add(cStr + angle + ENT);
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];
                        // The mark is resolved after the options.
                        Pelvira.Geometry.Point3d pt2 = TestTool.Test.getPositionFromPoint(position);

                        // The mark entry closes the list.
                        Data.Add(cStr + pt2.X.ToString().Replace(',', '.') + @"," + pt2.Y.ToString().Replace(',', '.') + @"," + pt2.Z.ToString().Replace(',', '.') + ENT);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimaligned",
                             "",
                             Data);
                        // Checked against the ids from before dimaligned.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        #endregion 
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMALIGNED_EX


        [CommandMethod(T_DIM_CREATE_DIMANGULAR_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMANGULAR_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Тип"                               //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "Текст"                           //5
                    , "Угол"                            //6
                    , "Квадрант"                        //7
                    , TestTool.Constant.HANDLE_RESULT   //8
                    , TestTool.Constant.PATTERN         //9
            };


            // Drives dimangular through DataList with integer s-entries. Type "3" starts with an
            // empty c-entry carrying only ENT and sends each part as a point. Other types send the
            // second piece of each pair as a point. Two s-entries per point, the mark's two, then
            // an escape entry. No zoom is done.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMANGULAR_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are required; Тип may be empty, which selects the pair
                    // layout.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimangular runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling so the list holds only this row's entries.
                        Data.Clear();

                        // Parts of the object cell, handled per Тип below.
                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // Exact match on "3"; the leading entry is "c " followed by ENT.
                        if (item.Value[Columns[0]] == "3")
                        {
                            Data.Add(@"c " + ENT);
                        }

                        // The Тип test inside the loop gives the same result for every part.
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            if (item.Value[Columns[0]] == "3")
                            {
                                // In the point layout each part is resolved to an integer
                                // screen-type point.
                                System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(objects[i]);
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                                // The second copy carries LEFT, as for every s-entry.
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                // Заполнение обекта
                                var arrObj = objects[i].Split(Constant.CommandEntryDelimeterComma);
                                // In the pair layout only the second piece is used; the name is
                                // not sent. A part without it throws here, and the row fails.
                                var o2 = arrObj[1];

                                // The resolved point is added as the usual plain and LEFT pair of
                                // s-entries.
                                System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(o2);
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                            }

                            #endregion

                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark's two s-entries follow the object points.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);
                        // The escape entry closes the list.
                        Data.Add(@"c " + ESC);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimangular",
                             "",
                             Data);
                        // Checked against the ids from before dimangular.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMANGULAR_EX


        [CommandMethod(T_DIM_CREATE_DIMAORD_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMAORD_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Тип"                               //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , TestTool.Constant.HANDLE_RESULT   //4
                    , TestTool.Constant.PATTERN         //5
            };


            // Drives dimaord through DataList. Type "0" sends each part as a point; other types
            // send each pair's second piece. Then come the mark's two s-entries and a closing
            // c-entry carrying only ENT.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMAORD_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimaord runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        // Parts of the object cell, each handled per Тип.
                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            // Exact match on "0"; any other value takes the pair branch.
                            if (item.Value[Columns[0]] == "0")
                            {
                                // Each part is resolved directly and added as two s-entries.
                                System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(objects[i]);
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                            }
                            else
                            {
                                // Заполнение обекта
                                var arrObj = objects[i].Split(Constant.CommandEntryDelimeterComma);
                                // Pair branch: the second piece is required, or arrObj[1] throws
                                // and the row fails.
                                var o2 = arrObj[1];

                                // The point reference is resolved and added as two s-entries.
                                System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(o2);
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                                Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                            }


                            #endregion

                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark follows all object points.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);
                        // The list ends with ENT rather than an escape entry.
                        Data.Add(@"c " + ENT);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimaord",
                             "",
                             Data);
                        // Checked against the ids from before dimaord.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMAORD_EX


        [CommandMethod(T_DIM_CREATE_DIMARC_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMARC_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , "Мтекст"                          //3
                    , "Текст"                           //4
                    , "Угол"                            //5
                    , "Частичный"                       //6
                    , "Выноска"                         //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dimarc through DataList. Every part is a pair whose second piece is sent as
            // two s-entries. Then come the mark's two entries and an escape. No zoom is done, and
            // the text, angle, Частичный and Выноска columns are not read.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMARC_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are Columns[0] and Columns[1], and both must be non-empty.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimarc runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        // Each part of the object cell is expected to be a pair.
                        var objects = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);

                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA


                            // Заполнение обекта
                            var arrObj = objects[i].Split(Constant.CommandEntryDelimeterComma);
                            // A part without a second piece throws on arrObj[1], and the catch
                            // fails the row.
                            var o2 = arrObj[1];

                            // Only the point reference is sent; the name piece is not used.
                            System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(o2);
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);

                            #endregion

                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark's two s-entries follow the object points.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);
                        // The escape entry closes the list.
                        Data.Add(@"c " + ESC);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimarc",
                             "",
                             Data);
                        // Checked against the ids from before dimarc.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMARC_EX


        [CommandMethod(T_DIM_CREATE_DIMDIAMETER_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMDIAMETER_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , "Мтекст"                          //3
                    , "Текст"                           //4
                    , "Угол"                            //5
                    , "Квадрант"                        //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dimdiameter through DataList: the point from the single object pair, then the
            // mark, then an escape entry. The object cell is not split into several parts.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMDIAMETER_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimdiameter runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        #region Заполнение DATA

                        // The whole object cell is split once into name and point reference.
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // A missing second piece throws here, and the row fails in the catch.
                        var o2 = arrObj[1];


                        // Общая форма записи
                        System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(o2);
                        // The point becomes a plain and a LEFT-suffixed s-entry.
                        Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                        Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);


                        #endregion

                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark follows the object point.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);
                        // The escape entry closes the list.
                        Data.Add(@"c " + ESC);

                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimdiameter",
                             "",
                             Data);
                        // Checked against the ids from before dimdiameter.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMDIAMETER_EX


        [CommandMethod(T_DIM_CREATE_DIMGROUP_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMGROUP_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , TestTool.Constant.HANDLE_RESULT   //3
                    , TestTool.Constant.PATTERN         //4
            };


            // Drives dimgroup through DataList: two s-entries for each pair's point, then a
            // c-entry carrying only ENT, then the mark's two s-entries. No entry follows the mark.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMGROUP_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimgroup runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        // Each part is a name and point-reference pair.
                        var arrObjects = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);


                        #region Заполнение DATA


                        // Заполнение обекта
                        foreach (var subObj in arrObjects)
                        {
                            // Split on the comma delimiter into name and point reference.
                            var arrObj = subObj.Split(Constant.CommandEntryDelimeterComma);
                            // Only the second piece is used; a part without it throws, and the row
                            // fails.
                            var o2 = arrObj[1];

                            // Общая форма записи
                            System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(o2);
                            // Each object's point goes in as the plain and LEFT pair of s-entries.
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                        }

                        // This ENT entry separates the object points from the mark.
                        Data.Add(@"c " + ENT);

                        #endregion 


                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark's two s-entries end the list.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimgroup",
                             "",
                             Data);
                        // Checked against the ids from before dimgroup.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMGROUP_EX


        [CommandMethod(T_DIM_CREATE_DIMHORIZONTAL_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMHORIZONTAL_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dimhorizontal through DataList: object c-entries, then тЕкст, Мтекст and
            // angle options, each a fixed entry plus the cell text, then the mark and an escape
            // entry. The stack cell is required but zoom is not called here.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMHORIZONTAL_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    // Fetched before the check; cleared only for rows that pass it.
                    var Data = testSet.DataList;

                    // Stack, objects and mark must all be non-empty.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    // A row missing any of the three is skipped with a notification.
                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dimhorizontal runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // One c-entry per object part, in cell order.
                        foreach (var obj in objects)
                        {
                            Pelvira.Geometry.Point3d pt = TestTool.Test.getPositionFromPoint(obj);
                            // Commas in the number text become periods, so "c 10.5,20,0{ENTER}"
                            // keeps three coordinates.
                            Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // тЕкст adds its option entry and then the cell text.
                        if (tekst != "")
                        {
                            Data.Add(@"c тEкст" + ENT);
                            Data.Add(cStr + tekst + ENT);
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        // Мтекст adds its option entry and then the cell text.
                        if (mtekst != "")
                        {
                            Data.Add(@"c Мтекст" + ENT);
                            Data.Add(cStr + mtekst + ENT);
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle adds its option entry and then the cell text.
                        if (angle != "")
                        {
                            Data.Add(@"c Угол текста" + ENT);
                            Data.Add(cStr + angle + ENT);
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];
                        // The mark is resolved after the options.
                        Pelvira.Geometry.Point3d pt2 = TestTool.Test.getPositionFromPoint(position);

                        Data.Add(cStr + pt2.X.ToString().Replace(',', '.') + @"," + pt2.Y.ToString().Replace(',', '.') + @"," + pt2.Z.ToString().Replace(',', '.') + ENT);

                        // The escape entry follows the mark's c-entry.
                        Data.Add(@"c " + ESC);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimhorizontal",
                             "",
                             Data);
                        // Checked against the ids from before dimhorizontal.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        #endregion 
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMHORIZONTAL_EX


        [CommandMethod(T_DIM_CREATE_DIMHRAD_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMHRAD_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение линии"                 //2
                    , "Положение излома"                //3
                    , "Мтекст"                          //4
                    , "Текст"                           //5
                    , "Угол"                            //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , "Количество объектов"             //8
                    , TestTool.Constant.PATTERN         //9
            };


            // Drives dimhrad through DataList: two s-entries each for the object pair's point, the
            // line position and the jog position, then an escape entry. The text, angle and
            // Количество объектов columns are not read.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMHRAD_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Object, line position and jog position are required.
                    var notEmptyCrnt = item.Value[Columns[0]].Length != 0;
                    var notEmptySsrc1 = item.Value[Columns[1]].Length != 0;
                    var notEmptySsrc2 = item.Value[Columns[2]].Length != 0;

                    if (notEmptyCrnt && notEmptySsrc1 && notEmptySsrc2)
                    {
                        // Taken before dimhrad runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        // Reused for each of the three points.
                        System.Drawing.Point ptObj;


                        #region Заполнение DATA

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The object cell must be a pair; a missing second piece throws here, and
                        // the row fails.
                        var o2 = arrObj[1];

                        // Общая форма записи
                        ptObj = TestTool.Test.getWorldPositionFromPoint(o2);
                        // The object's point goes in as a plain and a LEFT-suffixed s-entry.
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        #endregion

                        // Заполнение Положение линии
                        var position = item.Value[Columns[1]];

                        // The line position follows the object point.
                        ptObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        // Заполнение Положение излома
                        var position2 = item.Value[Columns[2]];

                        // The jog position comes third.
                        ptObj = TestTool.Test.getWorldPositionFromPoint(position2);
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);

                        // The escape entry closes the list.
                        Data.Add(@"c " + ESC);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimhrad",
                             "",
                             Data);
                        // Checked against the ids from before dimhrad.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMHRAD_EX


        [CommandMethod(T_DIM_CREATE_DIMJOGGED_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMJOGGED_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение центра"                //2
                    , "Положение линии"                 //3
                    , "Положение излома"                //4
                    , "Мтекст"                          //5
                    , "Текст"                           //6
                    , "Угол"                            //7
                    , TestTool.Constant.HANDLE_RESULT   //8
                    , TestTool.Constant.PATTERN         //9
            };


            // Drives dimjogged through DataList with four points in order: the object pair's
            // point, center, line position, jog position. Each is sent as two s-entries, and no
            // terminating entry follows.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMJOGGED_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // All four position cells must be non-empty.
                    var notEmptySsrc = item.Value[Columns[0]].Length != 0;
                    var notEmptySsrc1 = item.Value[Columns[1]].Length != 0;
                    var notEmptySsrc2 = item.Value[Columns[2]].Length != 0;
                    var notEmptySsrc3 = item.Value[Columns[3]].Length != 0;

                    // A row missing any of the four is skipped with a notification.
                    if (
                        notEmptySsrc
                        && notEmptySsrc1
                        && notEmptySsrc2
                        && notEmptySsrc3
                        )
                    {
                        // Taken before dimjogged runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        System.Drawing.Point ptObj;

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The object cell must be a pair; a missing second piece throws here.
                        var o2 = arrObj[1];

                        // Общая форма записи
                        ptObj = TestTool.Test.getWorldPositionFromPoint(o2);
                        // Unlike the string version, this sends the object as its point, not as
                        // its name.
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        // Заполнение Положение центра
                        var positionA = item.Value[Columns[1]];

                        // The center position is the second point.
                        ptObj = TestTool.Test.getWorldPositionFromPoint(positionA);
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        // Заполнение Положение линии
                        var positionB = item.Value[Columns[2]];

                        // The line position is the third point.
                        ptObj = TestTool.Test.getWorldPositionFromPoint(positionB);
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        // Заполнение Положение излома
                        var positionC = item.Value[Columns[3]];

                        // The jog position is the last entry pair in the list.
                        ptObj = TestTool.Test.getWorldPositionFromPoint(positionC);
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimjogged",
                             "",
                             Data);
                        // Checked against the ids from before dimjogged.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMJOGGED_EX


        [CommandMethod(T_DIM_CREATE_DIMLINEAR_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMLINEAR_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Горизонтальный"                  //3
                    , "Вертикальный"                    //4
                    , "Повернутый"                      //5
                    , "Положение знака"                 //6
                    , "Мтекст"                          //7
                    , "Текст"                           //8
                    , "Угол"                            //9
                    , TestTool.Constant.HANDLE_RESULT   //10
                    , TestTool.Constant.PATTERN         //11
            };


            // Drives dimlinear through DataList: object points, an ENT entry after a lone object,
            // H, V and R option entries, then the mark. Unlike the string version, the mark is
            // sent once, at the end.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMLINEAR_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and Columns[5] (mark position) are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyAsrc = item.Value[Columns[1]].Length != 0;
                    var notEmptySsrc = item.Value[Columns[5]].Length != 0;

                    // If any required cell is empty, the row is skipped with a notification.
                    if (notEmptyStack && notEmptyAsrc && notEmptySsrc)
                    {
                        // Taken before dimlinear runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        // zoom gets the first part of the stack cell.
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // One pair of s-entries per object part.
                        for (int i = 0; i < objects.Length; i++)
                        {

                            #region Заполнение DATA

                            // Points are integer pairs, so no decimal separator is involved.
                            System.Drawing.Point ptObj = TestTool.Test.getWorldPositionFromPoint(objects[i]);
                            Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                            Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);

                            // With exactly one object part, an ENT-only c-entry follows its point;
                            // two or more parts add none.
                            if (objects.Length == 1)
                            {
                                Data.Add(@"c " + ENT);
                            }

                            #endregion 


                        }

                        // Заполнение Горизонтальный
                        if (item.Value[Columns[2]] == "1")
                        {
                            // The Горизонтальный cell must be exactly "1".
                            Data.Add(@"c H" + ENT);
                        }

                        // Заполнение Вертикальный
                        if (item.Value[Columns[3]] == "1")
                        {
                            // Checked independently of H, so both entries can be added, H first.
                            Data.Add(@"c V" + ENT);
                        }


                        // Заполнение Повернутый
                        var aR = item.Value[Columns[4]];
                        // A filled Повернутый cell adds the option entry and then the cell text as
                        // a c-entry.
                        if (aR.Length != 0)
                        {
                            Data.Add(@"c R" + ENT);
                            Data.Add(cStr + aR + ENT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[5]];

                        // The mark's two s-entries end the list.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);

                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimlinear",
                             "",
                             Data);
                        // Checked against the ids from before dimlinear.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMLINEAR_EX


        [CommandMethod(T_DIM_CREATE_DIMOFFSET_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMOFFSET_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Тип"                             //2
                    , "Объекты размера"                 //3
                    , "Начальная точка"                 //4
                    , "Конечная точка"                  //5
                    , "Положение знака"                 //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dimoffset through DataList. Object points come first, then the start point or
            // an ENT entry when the start cell is empty, then the end point if given, then the
            // mark and a closing ENT entry.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMOFFSET_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark position are required; start and end points are
                    // optional.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyAsrc = item.Value[Columns[2]].Length != 0;
                    var notEmptyStartSsrc = item.Value[Columns[5]].Length != 0;

                    if (notEmptyStack
                        && notEmptyAsrc
                        && notEmptyStartSsrc)
                    {
                        // Fetched only for rows that pass the check, then emptied.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        var objects = item.Value[Columns[2]].Split(Constant.CommandEntryDelimeterAny);

                        // Each object part is resolved and added as two s-entries.
                        foreach (var obj in objects)
                        {
                            // Here the objects are sent as points, whereas the string version
                            // sends only their names.
                            System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(obj);
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                        }


                        // Заполнение Начальная точка
                        if (item.Value[Columns[3]].Length != 0)
                        {
                            // A filled start cell is resolved and added as two s-entries.
                            System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(item.Value[Columns[3]]);
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                        }
                        else
                        {
                            // An empty start cell is replaced by an ENT-only entry.
                            Data.Add(@"c " + ENT);
                        }


                        // Заполнение Конечная точка
                        if (item.Value[Columns[4]].Length != 0)
                        {
                            // A filled end cell adds its two s-entries; an empty one adds nothing.
                            System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(item.Value[Columns[4]]);
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString());
                            Data.Add(sStr + pt.X.ToString() + @"," + pt.Y.ToString() + LEFT);
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[5]];

                        // The mark follows the start and end entries.
                        System.Drawing.Point ptMark = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString());
                        Data.Add(sStr + ptMark.X.ToString() + @"," + ptMark.Y.ToString() + LEFT);

                        // The list ends with ENT.
                        Data.Add(@"c " + ENT);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimoffset",
                             "",
                             Data);
                        // Checked against the ids from before dimoffset.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMOFFSET_EX


        [CommandMethod(T_DIM_CREATE_DIMORDINATE_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMORDINATE_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Точка вставки"                   //2
                    , "Положение полки"                 //3
                    , "X/Y значение"                    //4
                    , "Мтекст"                          //5
                    , "Текст"                           //6
                    , "Угол"                            //7
                    , TestTool.Constant.HANDLE_RESULT   //8
                    , TestTool.Constant.PATTERN         //9
            };


            // Drives dimordinate through DataList with 3D c-entries: the insertion point, an X or
            // Y option entry, then the leader position. The list is shown with showDatalist before
            // it is sent.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMORDINATE_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, insertion point and leader position are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Fetched only for passing rows, then emptied.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // The insertion point cell is a single point name.
                        Pelvira.Geometry.Point3d pt = TestTool.Test.getPositionFromPoint(item.Value[Columns[1]]);
                        // Written as "c x,y,z{ENTER}" with periods for decimals.
                        Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);


                        // Заполнение X/Y значение
                        if (item.Value[Columns[3]] == "X")
                        {
                            // Added only for an exact "X".
                            Data.Add(@"c X" + ENT);
                        }

                        // Added only for an exact "Y"; at most one of the two can match.
                        if (item.Value[Columns[3]] == "Y")
                        {
                            Data.Add(@"c Y" + ENT);
                        }


                        // Заполнение Положение полки
                        var position = item.Value[Columns[2]];
                        // The same Point3d variable is reused for the leader position.
                        pt = TestTool.Test.getPositionFromPoint(position);
                        Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);

                        // Displays the entries before they are sent.
                        testSet.showDatalist(Data);
                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimordinate",
                             "",
                             Data);
                        // Checked against the ids from before dimordinate.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMORDINATE_EX


        [CommandMethod(T_DIM_CREATE_DIMRADIUS_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMRADIUS_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Объекты размера"                   //1
                    , "Положение знака"                 //2
                    , "Мтекст"                          //3
                    , "Текст"                           //4
                    , "Угол"                            //5
                    , TestTool.Constant.HANDLE_RESULT   //6
                    , TestTool.Constant.PATTERN         //7
            };


            // Drives dimradius through DataList: the object pair's point, then the mark, each as
            // two s-entries, with no terminating entry. The text and angle columns are not read.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMRADIUS_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Objects and mark are Columns[0] and Columns[1]; both must be non-empty.
                    var notEmptyPrevPoint = item.Value[Columns[0]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[1]].Length != 0;

                    if (notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Taken before dimradius runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        var Data = testSet.DataList;
                        // Emptied before filling.
                        Data.Clear();

                        System.Drawing.Point ptObj;

                        #region Заполнение DATA

                        // Заполнение обекта
                        var arrObj = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterComma);
                        // The object cell must be a pair; a missing second piece throws here.
                        var o2 = arrObj[1];

                        // Общая форма записи
                        ptObj = TestTool.Test.getWorldPositionFromPoint(o2);
                        // Only the point reference is sent, as two s-entries.
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);


                        #endregion

                        // Заполнение Положение знака
                        var position = item.Value[Columns[1]];

                        // The mark's two s-entries end the list.
                        ptObj = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString());
                        Data.Add(sStr + ptObj.X.ToString() + @"," + ptObj.Y.ToString() + LEFT);

                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimradius",
                             "",
                             Data);
                        // Checked against the ids from before dimradius.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 
        } // TEST_DIM_CREATE_DIMRADIUS_EX


        [CommandMethod(T_DIM_CREATE_DIMVERTICAL_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_DIMVERTICAL_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Мтекст"                          //4
                    , "тЕкст"                           //5
                    , "Угол текста"                     //6
                    , TestTool.Constant.HANDLE_RESULT   //7
                    , TestTool.Constant.PATTERN         //8
            };


            // Drives dimvertical through DataList with the same entry order as the dimhorizontal
            // _EX test, but it calls zoom, and the angle option entry has its own fixed text.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_DIMVERTICAL_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {
                    #region Заполнение DATA

                    var Data = testSet.DataList;

                    // Stack, objects and mark must all be non-empty.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    // A row missing any of the three is skipped with a notification.
                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {

                        // Taken before dimvertical runs.
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);

                        // Заполнение объектов
                        var objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // One "c x,y,z{ENTER}" entry per object part.
                        foreach (var obj in objects)
                        {
                            Pelvira.Geometry.Point3d pt = TestTool.Test.getPositionFromPoint(obj);
                            Data.Add(cStr + pt.X.ToString().Replace(',', '.') + @"," + pt.Y.ToString().Replace(',', '.') + @"," + pt.Z.ToString().Replace(',', '.') + ENT);
                        }

                        // Заполнение тЕкст
                        var tekst = item.Value[Columns[4]];

                        // тЕкст adds its option entry and then the cell text.
                        if (tekst != "")
                        {
                            Data.Add(@"c тEкст" + ENT);
                            Data.Add(cStr + tekst + ENT);
                        }

                        // Заполнение Мтекст
                        var mtekst = item.Value[Columns[3]];
                        // Мтекст adds its option entry and then the cell text.
                        if (mtekst != "")
                        {
                            Data.Add(@"c Мтекст" + ENT);
                            Data.Add(cStr + mtekst + ENT);
                        }

                        // Заполнение Угол текста
                        var angle = item.Value[Columns[5]];
                        // The angle adds its option entry and then the cell text.
                        if (angle != "")
                        {
                            Data.Add(@"c A" + ENT);
                            Data.Add(cStr + angle + ENT);
                        }


                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];
                        // The mark is resolved after the options.
                        Pelvira.Geometry.Point3d pt2 = TestTool.Test.getPositionFromPoint(position);

                        Data.Add(cStr + pt2.X.ToString().Replace(',', '.') + @"," + pt2.Y.ToString().Replace(',', '.') + @"," + pt2.Z.ToString().Replace(',', '.') + ENT);

                        // The escape entry follows the mark.
                        Data.Add(@"c " + ESC);


                        // Выполнение команды
                        TestTool.Test.ExecuteCommand("dimvertical",
                             "",
                             Data);
                        // Checked against the ids from before dimvertical.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        #endregion 
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны точки");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_DIMVERTICAL_EX


        [CommandMethod(T_DIM_CREATE_MDIM_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIM_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Builds the same entries as the mdim test: field trios, object and mark s-entries,
            // and the final "c" plus two spaces. It also shows the list, runs mdim, and leaves the
            // loop after the first row that passes the check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIM_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio: opening entry, w-entry with control index 1 and the cell
                        // text, then the ОК entry.
                        if (text.Length != 0)
                        {
                            Data.Add(@"c С" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add(@"c С" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add(@"c С" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add(@"c С" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // The Рамка trio is added only for an exact "1" in Columns[11].
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add(@"c С" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // Two s-entries per object point.
                        foreach (var obj in objects)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark's entries follow the objects.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Final entry: "c" followed by two spaces.
                        Data.Add(@"c  ");

                        // Displays the list before it is sent.
                        testSet.showDatalist(Data);
                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdim", "", Data);

                        // Checked against the ids from before mdim.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);

                        // Ends the loop after the first row that passes the check; later rows are
                        // not visited.
                        break;
                    }
                    else
                    {
                        // Rows failing the check are announced, and the loop tries the next row.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // After an exception the loop continues, because break is reached only after a
                    // successful command.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once, after the break or the last row.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIM_EX


        [CommandMethod(T_DIM_CREATE_MDIMALI_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMALI_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Same entries as the mdimali test: P-opened trios, a fixed entry before the points,
            // points, mark, and escape. Sent to mdimali for every row that passes the check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMALI_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Имеет значение последовательность

                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    // Stack, objects and mark are required.
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Placed between the trios and the first point.
                        Data.Add(@"c ЛИ" + ENT);


                        // Two s-entries per object point, in cell order.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(objects[i]);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // The mark's entries follow the objects.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimali", "", Data);

                        // Checked against the ids from before mdimali.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMALI_EX


        [CommandMethod(T_DIM_CREATE_MDIMHOR_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMHOR_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Same entries as the mdimali _EX test, sent to mdimhor for every row that passes the
            // check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMHOR_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Fixed entry before the points.
                        Data.Add(@"c ЛИ" + ENT);

                        // Two s-entries per object point.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(objects[i]);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries follow.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimhor", "", Data);

                        // Checked against the ids from before mdimhor.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }


            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMHOR_EX


        [CommandMethod(T_DIM_CREATE_MDIMVER_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMVER_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Same entries as the mdimali _EX test, sent to mdimver for every row that passes the
            // check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMVER_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Fixed entry before the points.
                        Data.Add(@"c ЛИ" + ENT);

                        // Two s-entries per object point.
                        for (int i = 0; i < objects.Length; i++)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(objects[i]);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries follow.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimver", "", Data);

                        // Checked against the ids from before mdimver.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMVER_EX


        [CommandMethod(T_DIM_CREATE_MDIMANG_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMANG_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Same entries as the mdimang test, with no fixed entry before the points. The list is
            // shown, then sent to mdimang for every row that passes the check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMANG_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // Points follow the trios directly.
                        foreach (var obj in objects)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries follow the objects.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // Displays the list before it is sent.
                        testSet.showDatalist(Data);
                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimang", "", Data);

                        // Checked against the ids from before mdimang.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMANG_EX


        [CommandMethod(T_DIM_CREATE_MDIMARC_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMARC_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Same entries as the mdimarc test, sent to mdimarc for every row that passes the
            // check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMARC_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);
                        // Points follow the trios directly.
                        foreach (var obj in objects)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries follow.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimarc", "", Data);

                        // Checked against the ids from before mdimarc.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }


            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMARC_EX


        [CommandMethod(T_DIM_CREATE_MDIMDIA_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMDIA_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка1"                        //9
                    , "Стрелка2"                        //10
                    , "Полка"                           //11
                    , "Рамка"                           //12
                    , TestTool.Constant.HANDLE_RESULT   //13
                    , TestTool.Constant.PATTERN         //14
            };


            // Same entries as the mdimdia test, sent to mdimdia for every row that passes the
            // check.
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMDIA_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Рамка trio only for an exact "1".
                        if (item.Value[Columns[11]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Points follow the trios directly.
                        foreach (var obj in objects)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries follow.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimdia", "", Data);

                        // Checked against the ids from before mdimdia.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Rows failing the check are only announced.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }


            } // [ перебор строк с таблицы ]


            // Runs once after all rows.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMDIA_EX


        [CommandMethod(T_DIM_CREATE_MDIMRAD_EX, CommandFlags.Section | CommandFlags.Modal)]
        public void TEST_DIM_CREATE_MDIMRAD_EX()
        {
            #region Подготовка Полей и проверка изменения знака

            // Инициализация
            string[] Columns = {
                    "Стек"                              //1
                    , "Объекты размера"                 //2
                    , "Положение знака"                 //3
                    , "Префикс"                         //4
                    , "Символ"                          //5
                    , "Текст"                           //6
                    , "Посфикс"                         //7
                    , "Подразмерный текст"              //8
                    , "Стрелка2"                        //9
                    , "Полка"                           //10
                    , "Рамка"                           //11
                    , TestTool.Constant.HANDLE_RESULT   //12
                    , TestTool.Constant.PATTERN         //13
            };


            // Same entries as the mdimrad test, sent to mdimrad. Because this table has only one
            // arrow column, Рамка is Columns[10].
            testSet = new Common(TestTool.Constant.HANDLE_RESULT, Columns, T_DIM_CREATE_MDIMRAD_EX);


            foreach (Param item in testSet.List)
            {

                // Show Name
                testSet.showRow();

                // Data Source
                try
                {

                    // Stack, objects and mark are required.
                    var notEmptyStack = item.Value[Columns[0]].Length != 0;
                    var notEmptyPrevPoint = item.Value[Columns[1]].Length != 0;
                    var notEmptyCurrPoint = item.Value[Columns[2]].Length != 0;

                    if (notEmptyStack && notEmptyPrevPoint && notEmptyCurrPoint)
                    {
                        // Emptied before filling.
                        var Data = testSet.DataList;
                        var ids = TestTool.Test.GetIds();

                        // Добавление информации в стек
                        Data.Clear();

                        // zoom gets the first part of the stack cell.
                        var arr = item.Value[Columns[0]].Split(Constant.CommandEntryDelimeterAny);
                        TestTool.Test.zoom(arr[0]);


                        // Заполнение Текст
                        var text = item.Value[Columns[5]];
                        // Текст trio, index 1.
                        if (text.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/1/st" + text);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Посфикс
                        var postfics = item.Value[Columns[6]];
                        // Посфикс trio, index 5.
                        if (postfics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/5/st" + postfics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Префикс
                        var prefics = item.Value[Columns[3]];
                        // Префикс trio, index 0.
                        if (prefics.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/0/st" + prefics);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Заполнение Подразмерный текст
                        var pod = item.Value[Columns[7]];
                        // Подразмерный текст trio, index 3.
                        if (pod.Length != 0)
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/RichEdit20W/3/st" + pod);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }


                        // Columns[10] is Рамка in this layout; an exact "1" adds its trio.
                        if (item.Value[Columns[10]] == "1")
                        {
                            Data.Add("c P" + ENT);
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>/ToolbarWindow32/2/tc1");
                            Data.Add("w " + @"Редактировать размер/#32770/0/go>ОК/Button/0/bc0");
                        }

                        // Заполнение объектов
                        string[] objects = item.Value[Columns[1]].Split(Constant.CommandEntryDelimeterAny);

                        // Points follow the trios directly.
                        foreach (var obj in objects)
                        {
                            System.Drawing.Point pointObj = TestTool.Test.getWorldPositionFromPoint(obj);

                            // Заполнение точек
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString());
                            Data.Add(sStr + pointObj.X.ToString() + @"," + pointObj.Y.ToString() + LEFT);
                        }

                        // Заполнение Положение знака
                        var position = item.Value[Columns[2]];

                        // Mark entries follow the objects.
                        System.Drawing.Point pointObj2 = TestTool.Test.getWorldPositionFromPoint(position);
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString());
                        Data.Add(sStr + pointObj2.X.ToString() + @"," + pointObj2.Y.ToString() + LEFT);


                        // Closing escape entry.
                        Data.Add("c " + ESC);

                        // All input goes through Data.
                        TestTool.Test.ExecuteCommand(@"mdimrad", "", Data);

                        // Checked against the ids from before mdimrad.
                        testSet.handleCheckFull(TestTool.Constant.HANDLE_RESULT, item, ids);
                    }
                    else
                    {
                        // Skipped rows get only this notification.
                        McContext.ShowNotification("Не указаны данные");
                    }

                }
                catch (Exception ex)
                {
                    // falseTestRun records the row's exception.
                    testSet.falseTestRun(ex);
                    continue;   // SET ON MANUALLY OR AUTO
                }

            } // [ перебор строк с таблицы ]


            // Runs once after the loop.
            testSet.testCheck();


            #endregion 

        } // TEST_DIM_CREATE_MDIMRAD_EX
        #endregion
    }
}

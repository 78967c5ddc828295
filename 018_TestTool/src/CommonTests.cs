/*
 * Registers table-driven test commands for a CAD drawing, plus static helpers that compare
 * geometry. Most commands follow the same path. A Common is built over named table columns. For
 * each row (a Param), the ';'-separated handles in a cell become the current selection, and point
 * cells are turned into "x,y,z" strings. The command and its answers are then sent in prompt order
 * through McContext.TestExecuteCommand, and the Common check methods run. The geometry commands
 * collect EntityGeometry pieces from handles, shift each side by its own lowest corner, and match
 * the pieces type by type with coordinates rounded to three decimals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;

using Pelvira.Runtime;
using System.Reflection;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.DatabaseServices.StandardObjects;


namespace TestTool
{
    /// <summary>
    /// Holds command handlers and static comparison helpers. Its only instance state is testSet,
    /// which each handler that builds a Common overwrites, so testSet always describes the command
    /// that ran last.
    /// </summary>
    class CommonTests
    {

        //#################################################################

        //Имена команд и виды проверок
        private const string T_COMMON_COPY = "T_COMMON_COPY";
        /// <summary>
        /// Each constant is the name under which one handler below is registered through
        /// CommandMethod. Most handlers also pass their constant to Common as the test name.
        /// </summary>
        private const string T_COMMON_COPYBASE = "T_COMMON_COPYBASE";
        private const string T_COMMON_COPYCLIP = "T_COMMON_COPYCLIP";
        private const string T_COMMON_MOVE = "T_COMMON_MOVE";
        private const string T_COMMON_ROTATE = "T_COMMON_ROTATE";
        private const string T_COMMON_MIRROR = "T_COMMON_MIRROR";
        private const string T_COMMON_OFFSET = "T_COMMON_OFFSET";
        private const string T_COMMON_SCALE = "T_COMMON_SCALE";
        private const string T_COMMON_COMPARE_GEOMETRY = "T_COMMON_COMPARE_GEOMETRY";
        private const string T_COMMON_COMPARE_GEOMETRY_F = "T_COMMON_COMPARE_GEOMETRY_F";
        private const string T_COMMON_COMPARE_COUNT = "T_COMMON_COMPARE_COUNT";
        private const string T_COMMON_COMPARE_COUNT_F = "T_COMMON_COMPARE_COUNT_F";
        private const string T_COMMON_COMPARE_PARAMS = "T_COMMON_COMPARE_PARAMS";
        private const string T_COMMON_WRITE_IDS = "T_COMMON_WRITE_IDS";
        private const string T_COMMON_WRITE_IDS_F = "T_COMMON_WRITE_IDS_F";
        /// <summary>
        /// The registered command name is the string value, not the constant's identifier. This
        /// handler is invoked as T_COMMON_TEST, and the next one as T_COMMON_TEST2.
        /// </summary>
        private const string T_COMMON_WORK_TEST = "T_COMMON_TEST";
        private const string T_COMMON_WORK_TEST2 = "T_COMMON_TEST2";
        private const string T_COMMON_EXPLODE = "T_COMMON_EXPLODE";
        //#################################################################



        private Common testSet;


        /// <summary>
        /// Selects the objects listed in one table column and runs explode once per row. The column
        /// is asked for first, and an empty answer keeps "Объекты". The outcome is reported once
        /// after all rows through Test.testSuccess or Test.testError, not through
        /// testSet.testCheck.
        /// </summary>
        [CommandMethod(T_COMMON_EXPLODE, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_EXPLODE()
        {
            string column = "Объекты";
            Pelvira.DatabaseServices.InputJig jig = new Pelvira.DatabaseServices.InputJig();

            // The typed name may carry "%20" for each space, which is turned back into a space.
            // For example, "Объекты%20копия" selects the column "Объекты копия".
            string str = jig.GetText("Введите колонку");
            if (str.Length != 0)
                column = str.Replace("%20", " ");

            string[] arrayColumn = { column };
            // The first argument to Common is empty here, while the WRITE_IDS commands pass the
            // column name in that position.
            testSet = new Common("", arrayColumn, T_COMMON_EXPLODE);

            bool result = true;
            // When the row list is empty the loop is skipped, and because result starts true the
            // command still reports success.
            if (testSet.List.Count != 0)
            {
                foreach (Param param in testSet.List)
                {
                    try
                    {
                        // A row with an empty cell only shows a notification and does not change
                        // result.
                        if (param.Value[column].Length != 0)
                        {
                            Test.getListBefore();
                            List<McObjectId> list = Test.listBefore;

                            string strSelect = param.Value[column];
                            string[] arrayObjects = strSelect.Split(';');
                            // The selection is cleared before each row so that handles from the
                            // previous row are not still selected when explode runs.
                            Pelvira.DatabaseServices.McObjectManager.SelectionSet.ClearSelection();
                            McObjectId entId = new McObjectId();
                            foreach (string str1 in arrayObjects)
                            {
                                // Empty pieces, such as the one after the trailing ';' of a handle
                                // list, are skipped here. The other commands that build a
                                // selection skip them as well.
                                if (str1.Length != 0)
                                {
                                    // Each piece is read in the "0x" plus hex form that the
                                    // commands in this class write to tables, for example "0x1A"
                                    // for handle 26. Test.strHandleToLong turns it into the number
                                    // that FromHandle needs.
                                    entId = McObjectId.FromHandle(Test.strHandleToLong(str1));
                                    Pelvira.DatabaseServices.McObjectManager.SelectionSet.AddToSelection(entId);
                                }
                            }

                            // explode runs right after the selection is built and receives an
                            // empty argument string, so the selection is its only input from this
                            // method.
                            McContext.TestExecuteCommand("explode", "");
                        }
                        else
                            McContext.ShowNotification("Не указаны объекты");
                    }
                    catch (Exception e)
                    {
                        // One failing row marks the whole run as failed, but the loop continues,
                        // so every row is still tried and each exception reaches falseTestRun.
                        result = false;
                        testSet.falseTestRun(e);
                    }
                }
            }
            if (result)
                Test.testSuccess();
            else
                Test.testError();

        }

        /// <summary>
        /// For each row with columns Команда, Параметры and Объекты, runs the command with a
        /// parameter string built from Параметры. It then colors every object reported by
        /// Test.GetIds with Test.trueColor and appends their handles to the row's Объекты cell.
        /// Rows are read through Test.getParams directly instead of through Common.
        /// </summary>
        [CommandMethod(T_COMMON_WORK_TEST, CommandFlags.Transparent | CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_WORK_TEST()
        {
            bool testResult = true;
            string errorStr = "";

            // Test.Initialize runs before Test.getParams here and in compare_count, the two places
            // in this class that read rows without Common.
            Test.Initialize();

            //Определяем таблицы
            List<string> tableTemp;
            // The column names are passed as one ';'-joined string: "Команда;Параметры;Объекты".
            List<Param> tableList = Test.getParams("Команда;Параметры"
                                                       + ";" + "Объекты"
                                                   );
            tableTemp = new List<string>();

            if (tableList.Count != 0)
            {
                foreach (Param param in tableList)
                {

                    try
                    {
                        // Rows with an empty Команда cell are skipped without any notification.
                        if (param.Value["Команда"].Length != 0)
                        {
                            //Получения списка объектов чертежа до  
                            Test.getListBefore();
                            List<McObjectId> list = Test.listBefore;

                            //Получения списка командных строк
                            List<string> listStr = param.Value["Параметры"]
                                                         .Split(
                                                                    new char[] { ' ' }
                                                               )
                                                         .ToList<string>();
                            // paramStr collects each converted token. Because parseParam ends
                            // every piece with one space, "PT=0x1A OBJ=0x2B" is rebuilt as two
                            // space-terminated pieces.
                            string paramStr = "";
                            foreach (string lineStr in listStr)
                            {
                                // A token starting with "ARR=" (in any letter case) expands into
                                // one parameter per listed item. The last ';' piece is a template,
                                // and each earlier piece replaces "#ARR" in it. Example:
                                // "ARR=0x1A;0x2B;PT=#ARR" splits into ["0x1A","0x2B","PT=#ARR"],
                                // rE is 2, and the loop sends "PT=0x1A" and then "PT=0x2B" through
                                // parseParam.
                                if (lineStr.ToUpper().IndexOf("ARR=") == 0)
                                {
                                    string[] arrayStr = lineStr.Substring(4).Split(new char[] { ';' });
                                    // When there is no ';' after "ARR=", the split gives one
                                    // piece, rE is 0, and this token adds nothing to paramStr.
                                    int rE = arrayStr.Length - 1;
                                    for (int rC = 0; rC < rE; rC++)
                                    {
                                        paramStr += parseParam(arrayStr[rE].Replace("#ARR", arrayStr[rC]));
                                    }
                                }
                                else
                                {
                                    // Any other token, including an empty one left by two adjacent
                                    // spaces, goes through parseParam and gains a trailing space.
                                    paramStr += parseParam(lineStr);
                                }
                            }

                            //Выполнение исполняемой команды
                            McContext.TestExecuteCommand(param.Value["Команда"]
                                                        , paramStr
                                                        );

                            // Test.GetIds receives the list captured before the command ran. Each
                            // id it returns is treated as produced by this row's command: it is
                            // recolored and its handle recorded.
                            List<McObjectId> ids = Test.GetIds(list);/// Получение списка объектов 
                            for (int i = 0; i < ids.Count; i++)
                            {

                                McDbEntity ent = ids[i].GetObjectOfType<McDbEntity>();
                                ent.Color = Test.trueColor;
                                ent.Update();

                                // ToHandle fills handle (and entId) by reference, and only handle
                                // is used. It is written as "0x" plus uppercase hex, so handle 26
                                // is appended as "0x1A;".
                                long handle = 0;
                                McObjectId entId = McObjectId.Null;
                                //получи handle
                                ent.ID.ToHandle(ref handle, ref entId);

                                McTable table = param.Table.GetObject() as McTable;
                                // The cell is extended with +=, so running the test again on the
                                // same table appends new handles after the old ones instead of
                                // replacing them. The table object is fetched again for each
                                // entity.
                                table[param.Row, param.Column["Объекты"]].Value += "0x" + handle.ToString("X") + ";";
                            }

                        }

                    }
                    catch (System.Exception e)
                    {
                        // Only the message of the last failing row is kept, because each new
                        // failure overwrites errorStr. The loop continues with the next row.
                        errorStr = e.Message;
                        testResult = false;
                    }
                }
            }
            else
            {
                // A table without matching rows counts as a failure here, unlike
                // test_T_COMMON_EXPLODE, which reports success on an empty list.
                testResult = false;
            }

            //Проверка правильности результата выполнения команды
            if (testResult)
                Test.testSuccess();
            else
                Test.testError(errorStr);
        }

        /// <summary>
        /// Converts one command-line token for test_T_COMMON_WORK_TEST. "PT=0x…" becomes "PT=" plus
        /// the result of Test.getStringPositionFromPoint for the handle text. "OBJ=…PT=0x…" keeps
        /// everything before "PT=" and converts the rest the same way. Any other token is returned
        /// unchanged. Every result ends with exactly one space. A token cannot start with both
        /// "PT=" and "OBJ=", so at most one of the two blocks rewrites it.
        /// </summary>
        public string parseParam(string param)
        {
            string returnString = param + " ";

            //если входящая строка является точкой
            if (param.ToUpper().IndexOf("PT=") == 0)
            {
                string[] sstr = param.Split(new char[] { '=' });
                // The "PT=" prefix test ignores case, but the handle test is case-sensitive:
                // "pt=0x1A" is converted, while "PT=0X1A" passes through as written. Split('=')
                // hands on only the text between the first and second '='.
                if (sstr[1].IndexOf("0x") == 0)
                {
                    // The prefix is rewritten in uppercase, so "pt=0x1A" comes out as "PT="
                    // followed by the position.
                    returnString = "PT=" + Test.getStringPositionFromPoint(sstr[1]) + " ";
                }
            }

            //если входящая строка является объектом
            if (param.ToUpper().IndexOf("OBJ=") == 0)
            {
                //Сначала проверяем есть ли у нас точки
                int index = param.ToUpper().IndexOf("PT=");
                // IndexOf returns -1 when "PT=" is absent, so an OBJ token without a point keeps
                // its default form. Example: in "OBJ=3PT=0x2B", index is 5, preStr is "OBJ=3" and
                // objectStr is "0x2B".
                if (index != -1)
                {
                    string objectStr = param.Substring(index + 3);
                    string preStr = param.Substring(0, index);
                    //получаем список id объектов
                    if (objectStr.IndexOf("0x") == 0)
                        returnString = preStr
                                     + "PT=" + Test.getStringPositionFromPoint(objectStr)
                                     + " ";
                }
            }

            return returnString;
        }

        /// <summary>
        /// Sends the command and then each parameter as separate command-line inputs, instead of
        /// one parameter string. Tokens starting with "0x" are replaced by the result of
        /// Test.getStringPositionFromPoint, and other tokens go as written. Unlike
        /// test_T_COMMON_WORK_TEST, objects created by the command are neither recolored nor
        /// recorded.
        /// </summary>
        [CommandMethod(T_COMMON_WORK_TEST2, CommandFlags.Transparent | CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_WORK_TEST2()
        {
            bool result = true;

            string[] arrayColumn = { "Объекты"
                                    ,"Команда"
                                    ,"Параметры"
                                    };

            testSet = new Common("Объекты", arrayColumn, T_COMMON_WORK_TEST2);
            if (testSet.List.Count != 0)
            {

                foreach (Param param in testSet.List)
                {

                    try
                    {
                        if (param.Value["Команда"].Length != 0)
                        {
                            //Получения списка объектов чертежа до  
                            Test.getListBefore();
                            List<McObjectId> list = Test.listBefore;

                            //Получения списка командных строк
                            List<string> listStr = param.Value["Параметры"]
                                                         .Split(new char[] { ' ' })
                                                         .ToList<string>();
                            // listParams[0] is the command itself, so the execution loop sends it
                            // first and then the tokens in their original order. Example: command
                            // "line" with "0x1A 0x2B" becomes three calls: "line", the position of
                            // 0x1A, and the position of 0x2B. Splitting on single spaces keeps
                            // empty tokens, so an empty Параметры cell or a double space sends an
                            // "" input.
                            List<string> listParams = new List<string>();
                            listParams.Add(param.Value["Команда"]);
                            string s;
                            foreach (string lineStr in listStr)
                            {
                                s = lineStr;
                                if (lineStr.IndexOf("0x") == 0)
                                {
                                    s = Test.getStringPositionFromPoint(lineStr);
                                }
                                listParams.Add(s);

                            }
                            //Выполнение исполняемой команды
                            for (int i = 0; i < listParams.Count; i++)
                            {
                                McContext.TestExecuteCommand(listParams[i], "");
                            }

                        }

                    }
                    catch (System.Exception e)
                    {

                        // The exception is recorded for the row and the remaining rows still run;
                        // result then stays false for the final report.
                        testSet.falseTestRun(e);
                        result = false;
                    }

                }
            }
            else
            {
                // An empty row list fails this command, as in test_T_COMMON_WORK_TEST.
                result = false;
            }

            //Проверка правильности результата выполнения команды
            if (result)
                Test.testSuccess();
            else
                Test.testError();
        }


        /// <summary>
        /// Команда записи id объектов в таблицу
        /// </summary>
        [CommandMethod(T_COMMON_WRITE_IDS_F, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_WRITE_IDS_F()
        {
            //Объявление используемых колонок в табице
            string column = "Объекты";
            // Asks for the column to check. An empty answer keeps "Объекты", and "%20" is turned
            // into a space as in test_T_COMMON_EXPLODE.
            Pelvira.DatabaseServices.InputJig jig = new Pelvira.DatabaseServices.InputJig();

            string str = jig.GetText("Введите колонку");
            if (str.Length != 0)
                column = str.Replace("%20", " ");

            string[] arrayColumn = { column };

            // Common receives the chosen column both as its first argument and as the only listed
            // column.
            testSet = new Common(column, arrayColumn, T_COMMON_WRITE_IDS_F);
            // When testSet.List is empty the body never runs, so neither showRow nor testCheck is
            // called and nothing is reported.
            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                try
                {
                    //Получения списка объектов чертежа после
                    Test.getListAfter();
                    // Test.listAfter is captured fresh for each row, after showRow, and passed
                    // with the row to handleCheckWithCount.
                    List<McObjectId> list = Test.listAfter;

                    testSet.handleCheckWithCount(column, param, list);

                    //Проверка правильности результата выполнения команды
                    testSet.testCheck();

                }
                catch (Exception e)
                {
                    // An exception in the check skips testCheck for that row. The exception goes
                    // to falseTestRun and the next row is processed.
                    testSet.falseTestRun(e);
                }

            }
        }
        /// <summary>
        /// Команда записи id объектов в таблицу
        /// </summary>
        [CommandMethod(T_COMMON_WRITE_IDS, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_WRITE_IDS()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты" };

            // Fixed-column form of test_T_COMMON_WRITE_IDS_F that always uses "Объекты".
            testSet = new Common("Объекты", arrayColumn, T_COMMON_WRITE_IDS);
            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                try
                {
                    //Получения списка объектов чертежа после
                    Test.getListAfter();
                    List<McObjectId> list = Test.listAfter;

                    testSet.handleCheckWithCount("Объекты", param, list);

                    //Проверка правильности результата выполнения команды
                    testSet.testCheck();
                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
        }


        /// <summary>
        /// Checks object properties against expected values. Образец параметров holds ';'-separated
        /// "name#value" pairs. Each handle in Объекты is resolved, all its properties are fetched,
        /// and each named property's value, converted with ToString, must equal the expected text
        /// exactly. Example: the pair "A#5" passes only if property A prints as "5"; "5.0" or "5 "
        /// fail.
        /// </summary>
        [CommandMethod(T_COMMON_COMPARE_PARAMS, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COMPARE_PARAMS()
        {

            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Образец параметров"
                                    };

            testSet = new Common("", arrayColumn, T_COMMON_COMPARE_PARAMS);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    // A row missing either cell only shows a notification and still reaches
                    // testCheck below.
                    if (param.Value["Образец параметров"].Length != 0 && param.Value["Объекты"].Length != 0)
                    {


                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;


                        // result is declared inside the row branch, so each row starts as passing.
                        bool result = true;

                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        for (int i = 0; i < arrayObjects.Length; ++i)
                        {
                            // Empty pieces, such as the one after a trailing ';', are skipped
                            // before any lookup.
                            if (arrayObjects[i] != "")
                            {
                                McObjectId entId = McObjectId.FromHandle(Test.strHandleToLong(arrayObjects[i]));
                                McEntity ent = entId.GetObjectOfType<McEntity>();
                                McProperties prop = ent.DbEntity.GetProperties(McProperties.PropertyType.All);
                                // The pattern is split again for each object, and every object is
                                // checked against the same pairs.
                                string[] arrString = param.Value["Образец параметров"].Split(';');
                                foreach (string str in arrString)
                                {
                                    string[] arrStr = str.Split('#');
                                    // An empty name is skipped. A piece without '#' has no
                                    // arrStr[1], so it throws IndexOutOfRangeException, which the
                                    // catch below passes to falseTestRun.
                                    if (arrStr[0] != "")
                                    {
                                        string propValue = prop.GetProperty(arrStr[0]).GetValue().ToString();
                                        // Each comparison is shown as actual value first, then
                                        // expected value.
                                        McContext.ShowNotification(propValue + " = " + arrStr[1]);
                                        if (propValue != arrStr[1])
                                        {
                                            result = false;
                                            // break leaves only the loop over pairs for the
                                            // current object. The remaining objects are still
                                            // read, but result stays false.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (result)
                        {
                            McContext.ShowNotification("Test success");

                        }
                        else
                        {
                            McContext.ShowNotification("Test failure");
                            // This exception is caught by the catch of the same method, so a
                            // mismatch reaches falseTestRun and skips testCheck for this row.
                            throw new Exception("Test failure");
                        }

                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                    //Проверка правильности результата выполнения команды
                    testSet.testCheck();


                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }



        }


        /// <summary>
        /// Selects the row's objects and runs scale, answering with the base point and then the
        /// factor. The base point comes from Test.getPositionFromPoint on the cell. Results are
        /// checked once, after all rows, by testCheck; no check runs per row.
        /// </summary>
        [CommandMethod(T_COMMON_SCALE, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_SCALE()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Базовая точка"
                                    ,"Масштаб"
                                    };

            testSet = new Common("", arrayColumn, T_COMMON_SCALE);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Базовая точка"].Length != 0 && param.Value["Объекты"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        Pelvira.Geometry.Point3d pointBase = Test.getPositionFromPoint(param.Value["Базовая точка"]);
                        // Each coordinate is printed in the current culture, and any decimal comma
                        // is replaced by a dot before the three values are joined with ','.
                        // Example: (12.5, 3, 0) in a comma culture prints X as "12,5" and gives
                        // "12.5,3,0". Without the replacement, a comma inside a number could not
                        // be told apart from the comma that separates coordinates.
                        string pointBaseStr = pointBase.X.ToString().Replace(',', '.') + "," +
                                              pointBase.Y.ToString().Replace(',', '.') + "," +
                                              pointBase.Z.ToString().Replace(',', '.');
                        // The factor gets the same comma-to-dot change, so "0,5" is sent as "0.5".
                        // The guard above does not test Масштаб, so an empty cell is sent as "".
                        string strScale = param.Value["Масштаб"].Replace(',', '.');
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            // Each handle in the cell is added to the selection. Empty pieces,
                            // such as the one after a trailing ';', are skipped.
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // These three inputs must stay in this order: command name, then base
                        // point, then factor. The selection built above is already in place when
                        // scale starts.
                        McContext.TestExecuteCommand("scale", "");
                        McContext.TestExecuteCommand(pointBaseStr, "");
                        McContext.TestExecuteCommand(strScale, "");

                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    // A failing row is recorded, and the loop continues with the next row before
                    // the single testCheck.
                    testSet.falseTestRun(e);
                }







            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_SCALE

        /// <summary>
        /// Selects the row's objects and runs offset, answering with the distance, then a point
        /// built from Точка смещения, then "Выход". Results are checked once after all rows by
        /// testCheck.
        /// </summary>
        [CommandMethod(T_COMMON_OFFSET, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_OFFSET()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Точка смещения"
                                    ,"Расстояние"
                                    ,"Объекты копия"
                                    ,"Количество копия"
                                    };

            testSet = new Common("Объекты копия", arrayColumn, T_COMMON_OFFSET);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    // All three cells must be non-empty; otherwise the row only shows a
                    // notification.
                    if (param.Value["Объекты"].Length != 0 && param.Value["Точка смещения"].ToString().Length != 0 && param.Value["Расстояние"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        Pelvira.Geometry.Point3d point = Test.getPositionFromPoint(param.Value["Точка смещения"]);
                        string pointStr = point.X.ToString().Replace(',', '.') + "," +
                                              point.Y.ToString().Replace(',', '.') + "," +
                                              point.Z.ToString().Replace(',', '.');
                        // Unlike the scale factor, the distance is sent without comma-to-dot
                        // replacement, so the cell must already be in the form the command
                        // accepts.
                        string strDist = param.Value["Расстояние"];
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // Input order is command, distance, point, then "Выход" as the last
                        // answer. Reordering these calls changes which prompt each value answers.
                        McContext.TestExecuteCommand("offset", "");
                        McContext.TestExecuteCommand(strDist, "");
                        McContext.TestExecuteCommand(pointStr, "");
                        McContext.TestExecuteCommand("Выход", "");


                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }



            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_OFFSET

        /// <summary>
        /// Selects the row's objects and runs mirror with two points taken from Точка1 and Точка2,
        /// then answers the last prompt with "Нет". Results are checked once after all rows.
        /// </summary>
        [CommandMethod(T_COMMON_MIRROR, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_MIRROR()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Точка1"
                                    ,"Точка2"
                                    ,"Объекты копия"
                                    ,"Количество копия"
                                    };

            testSet = new Common("Объекты копия", arrayColumn, T_COMMON_MIRROR);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Объекты"].Length != 0 && param.Value["Точка1"].Length != 0 && param.Value["Точка2"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        string pointStr = "";
                        // Both points go through Test.getPositionFromPoint and the same
                        // comma-to-dot formatting as the other commands.
                        Pelvira.Geometry.Point3d point = Test.getPositionFromPoint(param.Value["Точка1"]);
                        string point1Str = point.X.ToString().Replace(',', '.') + "," +
                                              point.Y.ToString().Replace(',', '.') + "," +
                                              point.Z.ToString().Replace(',', '.');
                        Pelvira.Geometry.Point3d point2 = Test.getPositionFromPoint(param.Value["Точка2"]);
                        string point2Str = point2.X.ToString().Replace(',', '.') + "," +
                                              point2.Y.ToString().Replace(',', '.') + "," +
                                              point2.Z.ToString().Replace(',', '.');
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // Input order is command, first point, second point, then "Нет".
                        McContext.TestExecuteCommand("mirror", "");
                        McContext.TestExecuteCommand(point1Str, "");
                        McContext.TestExecuteCommand(point2Str, "");
                        McContext.TestExecuteCommand("Нет", "");

                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }



            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_MIRROR


        /// <summary>
        /// Selects the row's objects and runs rotate around a base point. The Угол cell is either
        /// sent as typed or, when it starts with "0x", replaced by the position of that handle.
        /// Each row is then checked with handleCheckFull against the list captured before the
        /// command.
        /// </summary>
        [CommandMethod(T_COMMON_ROTATE, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_ROTATE()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Базовая точка"
                                    ,"Угол"
                                    };

            testSet = new Common("", arrayColumn, T_COMMON_ROTATE);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Объекты"].Length != 0 && param.Value["Базовая точка"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        string pointStr = "";
                        Pelvira.Geometry.Point3d pointBase = Test.getPositionFromPoint(param.Value["Базовая точка"]);
                        string pointTemp = pointBase.X.ToString().Replace(',', '.') + "," +
                                              pointBase.Y.ToString().Replace(',', '.') + "," +
                                              pointBase.Z.ToString().Replace(',', '.');
                        // Testing Length > 1 first keeps the [0] and [1] lookups in range: a
                        // one-character angle such as "9" goes straight to the else branch. Only a
                        // lowercase "0x" prefix selects the handle path, so "0X1A" is sent as
                        // literal text.
                        if (param.Value["Угол"].Length > 1)
                        {
                            if (param.Value["Угол"][0] == '0' && param.Value["Угол"][1] == 'x')
                            {
                                // The point string built from the handle is sent as the second
                                // answer in place of a number.
                                Pelvira.Geometry.Point3d point = Test.getPositionFromPoint(param.Value["Угол"]);
                                pointStr = point.X.ToString().Replace(',', '.') + "," +
                                                      point.Y.ToString().Replace(',', '.') + "," +
                                                      point.Z.ToString().Replace(',', '.');
                            }
                            else
                            {
                                pointStr = param.Value["Угол"];
                            }
                        }
                        else
                        {
                            pointStr = param.Value["Угол"];
                        }
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // Shows the base point and the second answer before rotate runs.
                        McContext.ShowNotification(pointTemp + " --  " + pointStr);
                        McContext.TestExecuteCommand("rotate", "");
                        McContext.TestExecuteCommand(pointTemp, "");
                        McContext.TestExecuteCommand(pointStr, "");
                        // handleCheckFull runs after the last input, with an empty first argument
                        // and the before-list. It sits inside the try, so its exceptions reach
                        // falseTestRun.
                        testSet.handleCheckFull("", param, list);

                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }

            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_ROTATE

        /// <summary>
        /// Selects the row's objects and runs move from Базовая точка to Точка вставки, ending with
        /// "Выход". It then runs handleCheckFull on the row with the list captured before the move.
        /// </summary>
        [CommandMethod(T_COMMON_MOVE, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_MOVE()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Базовая точка"
                                    ,"Точка вставки"
                                    };

            testSet = new Common("", arrayColumn, T_COMMON_MOVE);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Объекты"].Length != 0 && param.Value["Базовая точка"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string strSelect = "";
                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        // Both points are resolved before the selection is built, so a bad point
                        // cell throws before anything is selected.
                        Pelvira.Geometry.Point3d pointBase = Test.getPositionFromPoint(param.Value["Базовая точка"]);
                        Pelvira.Geometry.Point3d pointInsert = Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pointBaseStr = pointBase.X.ToString().Replace(',', '.') + "," +
                                              pointBase.Y.ToString().Replace(',', '.') + "," +
                                              pointBase.Z.ToString().Replace(',', '.');
                        string pointInsertStr = pointInsert.X.ToString().Replace(',', '.') + "," +
                                              pointInsert.Y.ToString().Replace(',', '.') + "," +
                                              pointInsert.Z.ToString().Replace(',', '.');
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // Input order is command, base point, insertion point, then "Выход".
                        // handleCheckFull follows in the same try.
                        McContext.TestExecuteCommand("move", "");
                        McContext.TestExecuteCommand(pointBaseStr, "");
                        McContext.TestExecuteCommand(pointInsertStr, "");
                        McContext.TestExecuteCommand("Выход", "");
                        testSet.handleCheckFull("", param, list);

                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }
            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_MOVE


        /// <summary>
        /// Selects the row's objects and runs movecopy from Базовая точка to Точка вставки, ending
        /// with "Выход". Common receives "Объекты копия" as its first argument. No per-row handle
        /// check runs here; testCheck runs once after all rows.
        /// </summary>
        [CommandMethod(T_COMMON_COPY, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COPY()
        {
            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Базовая точка"
                                    ,"Точка вставки"
                                    ,"Объекты копия"
                                    ,"Количество копия"
                                    };

            testSet = new Common("Объекты копия", arrayColumn, T_COMMON_COPY);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Объекты"].Length != 0 && param.Value["Базовая точка"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string strSelect = "";
                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        Pelvira.Geometry.Point3d pointBase = Test.getPositionFromPoint(param.Value["Базовая точка"]);
                        Pelvira.Geometry.Point3d pointInsert = Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pointBaseStr = pointBase.X.ToString().Replace(',', '.') + "," +
                                              pointBase.Y.ToString().Replace(',', '.') + "," +
                                              pointBase.Z.ToString().Replace(',', '.');
                        string pointInsertStr = pointInsert.X.ToString().Replace(',', '.') + "," +
                                              pointInsert.Y.ToString().Replace(',', '.') + "," +
                                              pointInsert.Z.ToString().Replace(',', '.');
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // Input order is command, base point, insertion point, then "Выход".
                        McContext.TestExecuteCommand("movecopy", "");
                        McContext.TestExecuteCommand(pointBaseStr, "");
                        McContext.TestExecuteCommand(pointInsertStr, "");
                        McContext.TestExecuteCommand("Выход", "");
                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }






            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_COPY


        /// <summary>
        /// Copies the row's objects with copybase at Базовая точка, then pastes them with pasteclip
        /// at Точка вставки. Each row is checked with handleCheckFull against "Объекты копия" and
        /// the before-list.
        /// </summary>
        [CommandMethod(T_COMMON_COPYBASE, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COPYBASE()
        {

            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Базовая точка"
                                    ,"Точка вставки"
                                    ,"Объекты копия"
                                    };

            testSet = new Common("Объекты копия", arrayColumn, T_COMMON_COPYBASE);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Объекты"].Length != 0 && param.Value["Базовая точка"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {
                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string strSelect = "";
                        Pelvira.Geometry.Point3d pointBase = Test.getPositionFromPoint(param.Value["Базовая точка"]);
                        string pointBaseStr = pointBase.X.ToString().Replace(',', '.') + "," +
                                              pointBase.Y.ToString().Replace(',', '.') + "," +
                                              pointBase.Z.ToString().Replace(',', '.');
                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        Pelvira.Geometry.Point3d pointInsert = Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pointInsertStr = pointInsert.X.ToString().Replace(',', '.') + "," +
                                              pointInsert.Y.ToString().Replace(',', '.') + "," +
                                              pointInsert.Z.ToString().Replace(',', '.');
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // Two commands run back to back: copybase takes the base point, and
                        // pasteclip takes the insertion point. handleCheckFull receives the column
                        // name "Объекты копия" instead of "".
                        McContext.TestExecuteCommand("copybase", "");
                        McContext.TestExecuteCommand(pointBaseStr, "");
                        McContext.TestExecuteCommand("pasteclip", "");
                        McContext.TestExecuteCommand(pointInsertStr, "");
                        testSet.handleCheckFull("Объекты копия", param, list);
                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }


            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_COPYBASE


        #region Копирование в буфер обмена с параметрами

        /// <summary>
        /// Copies the row's objects with copyclip and pastes them with pasteclip at Точка вставки.
        /// Each row is then checked with handleCheckFull against "Объекты копия".
        /// </summary>
        [CommandMethod(T_COMMON_COPYCLIP, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COPYCLIP()
        {

            //Объявление используемых колонок в табице
            string[] arrayColumn = { "Объекты"
                                    ,"Базовая точка"
                                    ,"Точка вставки"
                                    ,"Объекты копия"
                                    };

            testSet = new Common("Объекты копия", arrayColumn, T_COMMON_COPYCLIP);

            foreach (Param param in testSet.List)
            {
                //Отображение строчки с которой работает команда
                testSet.showRow();

                //Выполнение исполняемой команды
                try
                {
                    if (param.Value["Объекты"].Length != 0 && param.Value["Базовая точка"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {


                        //Получения списка объектов чертежа до  
                        Test.getListBefore();
                        List<McObjectId> list = Test.listBefore;

                        string strSelect = "";
                        string[] arrayObjects = param.Value["Объекты"].Split(';');
                        Pelvira.Geometry.Point3d pointInsert = Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pointInsertStr = pointInsert.X.ToString().Replace(',', '.') + "," +
                                              pointInsert.Y.ToString().Replace(',', '.') + "," +
                                              pointInsert.Z.ToString().Replace(',', '.');
                        McObjectManager.SelectionSet.ClearSelection();
                        McObjectId entId = new McObjectId();
                        foreach (string str in arrayObjects)
                        {
                            if (str.Length == 0) continue;
                            entId = McObjectId.FromHandle(Test.strHandleToLong(str));
                            McObjectManager.SelectionSet.AddToSelection(entId);
                        }

                        // copyclip gets no answer here; the only point sent is the insertion
                        // point, as the answer to pasteclip.
                        McContext.TestExecuteCommand("copyclip", "");
                        McContext.TestExecuteCommand("pasteclip", "");
                        McContext.TestExecuteCommand(pointInsertStr, "");
                        testSet.handleCheckFull("Объекты копия", param, list);


                    }//if
                    else
                        McContext.ShowNotification("Не указаны параметры");

                }
                catch (Exception e)
                {
                    testSet.falseTestRun(e);
                }


            }
            //Проверка правильности результата выполнения команды
            testSet.testCheck();
        }//test_T_COMMON_COPYCLIP

        #endregion


        #region Сравнение геометрии объектов
        /// Сравнение геометрии объектов
        /// 
        [CommandMethod(T_COMMON_COMPARE_GEOMETRY, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COMPARE_GEOMETRY()
        {
            // Uses the fixed columns "Объекты" and "Образец".
            compare_geometry("Объекты", "Образец", T_COMMON_COMPARE_GEOMETRY);
        }
        /// <summary>
        /// Asks for both column names. An empty answer keeps the default, and "%20" is turned into
        /// a space as in the other _F commands.
        /// </summary>
        [CommandMethod(T_COMMON_COMPARE_GEOMETRY_F, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COMPARE_GEOMETRY_F()
        {
            string column1 = "Объекты";
            string column2 = "Образец";
            Pelvira.DatabaseServices.InputJig jig = new Pelvira.DatabaseServices.InputJig();

            string str = jig.GetText("Введите первую колонку");
            if (str.Length != 0)
                column1 = str.Replace("%20", " ");


            str = jig.GetText("Введите вторую колонку");
            if (str.Length != 0)
                column2 = str.Replace("%20", " ");



            compare_geometry(column1, column2, T_COMMON_COMPARE_GEOMETRY_F);
        }
        /// <summary>
        /// For each row, collects the geometry pieces of the objects in one column and of the
        /// sample in another, then requires every object piece to match some sample piece of the
        /// same type. Both sides are first shifted by their own lowest corner, so equal shapes
        /// drawn in different places compare equal. One failure in any row fails the whole command,
        /// and a single success or error message is shown at the end.
        /// </summary>
        public void compare_geometry(string objectStr, string sampleStr, string testName)
        {

            // result starts false, so an empty row list fails with "Пустой список". It becomes
            // true once rows exist, and only failures set it back to false.
            bool result = false;
            string errorStr = "Объекты не равны";

            //Объявление используемых колонок в табице
            string[] arrayColumn = { objectStr, sampleStr };

            testSet = new Common("", arrayColumn, testName);

            if (testSet.List.Count != 0)
            {
                result = true;
                foreach (Param param in testSet.List)
                {
                    // Rows with an empty object cell are skipped and do not affect result.
                    if (param.Value[objectStr].Length != 0)
                    {
                        //Получения геометрии всех объектов
                        List<EntityGeometry> mainEntityGeometryList = new List<EntityGeometry>();
                        List<EntityGeometry> entityGeometryList = new List<EntityGeometry>();

                        //Объекты для сравнения
                        string[] arrayObjects = param.Value[objectStr].Split(';');

                        entityGeometryList.Clear();
                        // mainEntityGeometryList is scratch space that setList fills for each
                        // handle. entityGeometryList receives the pieces of all listed objects, in
                        // handle order.
                        entityGeometryList = setList(arrayObjects, mainEntityGeometryList, entityGeometryList);

                        //Образец
                        List<EntityGeometry> mainEntityGeometrySampleList = new List<EntityGeometry>();//Образец
                        mainEntityGeometrySampleList.Clear();
                        // The sample cell is split by the same rules. An empty sample cell yields
                        // no pieces, so the count check below fails for any non-empty object.
                        arrayObjects = param.Value[sampleStr].Split(';');
                        mainEntityGeometrySampleList = setList(arrayObjects, mainEntityGeometryList, mainEntityGeometrySampleList);

                        // When both sides yield no pieces, the row fails with "Пустые объекты".
                        if (entityGeometryList.Count + mainEntityGeometrySampleList.Count != 0)
                        {
                            // Counts are compared on geometry pieces, not objects. A group of
                            // three lines against three separate lines passes this check.
                            if (entityGeometryList.Count == mainEntityGeometrySampleList.Count)
                            {
                                //К (0, 0)
                                Pelvira.Geometry.Point3d minPointObject = getMinPoint(entityGeometryList);
                                // Each side is shifted by its own component-wise minimum of
                                // bounding-box base points. Example: an object with minimum
                                // (10,20) and a sample with minimum (110,20) turn lines
                                // (10,20)-(15,20) and (110,20)-(115,20) into (0,0)-(5,0) on both
                                // sides. Reaching this line guarantees both lists are non-empty,
                                // which getMinPoint needs.
                                Pelvira.Geometry.Point3d minPointSample = getMinPoint(mainEntityGeometrySampleList);

                                // Matching runs in one direction only. Each object piece needs
                                // some sample piece of the same type that matches it. One sample
                                // piece may satisfy several object pieces, and sample pieces are
                                // checked only through the count above.
                                foreach (EntityGeometry objectGeom in entityGeometryList)
                                {
                                    // rrrr records whether the current object piece has found a
                                    // match among the sample pieces.
                                    bool rrrr = false;
                                    foreach (EntityGeometry sampleGeom in mainEntityGeometrySampleList)
                                    {
                                        //===================================
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kPlaneSegment && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kPlaneSegment)
                                        {
                                            // A plane segment matches any other plane segment
                                            // without a coordinate check.
                                            rrrr = true;
                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kCircArc && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kCircArc)
                                        {

                                            if (CompareCircArc(objectGeom.CircArc, minPointObject, sampleGeom.CircArc, minPointSample))
                                                rrrr = true;
                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kLine && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kLine)
                                        {

                                            if (CompareLine(objectGeom.LineSeg, minPointObject, sampleGeom.LineSeg, minPointSample))
                                                rrrr = true;

                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kEllipticArc && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kEllipticArc)
                                        {

                                            if (CompareEllipArc(objectGeom.EllipArc, minPointObject, sampleGeom.EllipArc, minPointSample))
                                                rrrr = true;
                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kPolyline && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kPolyline)
                                        {

                                            if (ComparePolyLine(objectGeom.Polyline, minPointObject, sampleGeom.Polyline, minPointSample))
                                                rrrr = true;
                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kText && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kText)
                                        {

                                            if (CompareTextGeom(objectGeom.Text, minPointObject, sampleGeom.Text, minPointSample))
                                                rrrr = true;

                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kPoint && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kPoint)
                                        {
                                            // Points are compared in X and Y only, with Z set to 0
                                            // on both sides, while lines and arcs keep their Z
                                            // offsets.
                                            Pelvira.Geometry.Point3d point1 = new Pelvira.Geometry.Point3d(objectGeom.Point.X - minPointObject.X, objectGeom.Point.Y - minPointObject.Y, 0);
                                            Pelvira.Geometry.Point3d point2 = new Pelvira.Geometry.Point3d(sampleGeom.Point.X - minPointSample.X, sampleGeom.Point.Y - minPointSample.Y, 0);

                                            if (ComparePoint(point1, point2))
                                                rrrr = true;
                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kSpline && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kSpline)
                                        {

                                            // The spline and hatch helpers take both shapes first
                                            // and both offsets second, unlike the other helpers.
                                            if (CompareSpline(objectGeom.Nurb, sampleGeom.Nurb, minPointObject, minPointSample))
                                                rrrr = true;

                                        }
                                        if (objectGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kHatch && sampleGeom.GeometryType == Pelvira.Geometry.EntityGeomType.kHatch)
                                        {

                                            if (CompareHatch(objectGeom.HatchGeom, sampleGeom.HatchGeom, minPointObject, minPointSample))
                                                rrrr = true;

                                        }

                                    }
                                    // A piece whose type has no branch above keeps rrrr false, so
                                    // it fails. result is only ever set to false here, never back
                                    // to true, so one unmatched piece fails the whole command
                                    // across all rows.
                                    if (!rrrr)
                                    {
                                        result = rrrr;

                                    }
                                }
                            }
                            else
                            {
                                // errorStr keeps the last message assigned. A row that fails only
                                // through unmatched pieces does not change it, so "Объекты не
                                // равны" is reported only when no count or empty-row failure
                                // occurred.
                                result = false;
                                errorStr = "Не совпадает количество сущностей объектов";
                            }
                        }
                        else
                        {
                            result = false;
                            errorStr = "Пустые объекты";
                        }
                    }

                }//foreach
            }
            else
            {
                errorStr = "Пустой список";
            }

            if (result)
                Test.testSuccess("Все объекты равны");
            else
                Test.testError(errorStr);

        }

        /// <summary>
        /// Appends to list the geometry pieces of every non-empty handle in array, and returns that
        /// list. A group or block reference on layer "TEST" (in any letter case) is expanded into
        /// its members' geometry. Anything else identified as an McEntity contributes its own
        /// GeometryCache. testList is scratch space, cleared for each handle.
        /// </summary>
        private List<EntityGeometry> setList(string[] array, List<EntityGeometry> testList, List<EntityGeometry> list)
        {

            foreach (string strObject in array)
            {
                if (strObject.Length != 0)
                {
                    //получение объекта
                    McObjectId groupId = McObjectId.FromHandle(Test.strHandleToLong(strObject), McDocument.ActiveDocument.ID);
                    testList.Clear();

                    //Получения геометрии всех объектов
                    McEntity ent = groupId.GetObjectOfType<McEntity>();
                    // ent is fetched as an McEntity before the type tests, and its layer decides
                    // whether a group or block is expanded. A group or block on another layer
                    // falls through to the later branches.
                    if (groupId.IdentifiesObjectOfType<Pelvira.Symbols.McGroup>() && ent.DbEntity.Layer.ToUpper() == "TEST")
                    {
                        testList = getEntityGeometryFromGroup(groupId.GetObjectOfType<Pelvira.Symbols.McGroup>());
                    }
                    else if (groupId.IdentifiesObjectOfType<Pelvira.DatabaseServices.StandardObjects.McBlockRef>() && ent.DbEntity.Layer.ToUpper() == "TEST")
                    {
                        // For a block reference, getEntityGeometryFromBlock calls Decompose to get
                        // member ids and reads their geometry.
                        testList = getEntityGeometryFromBlock(groupId.GetObjectOfType<Pelvira.DatabaseServices.StandardObjects.McBlockRef>());
                    }
                    else if (groupId.IdentifiesObjectOfType<McEntity>())
                    {
                        McEntity obj = groupId.GetObjectOfType<McEntity>();
                        testList = obj.GeometryCache;
                    }
                    // When no branch matched, testList has just been cleared, so this handle adds
                    // nothing.
                    foreach (EntityGeometry objectToTest in testList)
                    {
                        list.Add(objectToTest);
                    }
                }
            }
            return list;
        }
        #endregion




        #region Сравнение количества объектов в таблице и в баллуне

        [CommandMethod(T_COMMON_COMPARE_COUNT, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COMPARE_COUNT()
        {
            // Uses the fixed columns "Объекты" and "Количество объектов".
            compare_count("Объекты", "Количество объектов");
        }

        [CommandMethod(T_COMMON_COMPARE_COUNT_F, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal | CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.NoMultiple)]
        public void test_T_COMMON_COMPARE_COUNT_F()
        {
            string column1 = "Объекты";
            string column2 = "Количество объектов";
            // Asks for both column names; empty answers keep the defaults, and "%20" becomes a
            // space.
            Pelvira.DatabaseServices.InputJig jig = new Pelvira.DatabaseServices.InputJig();

            string str = jig.GetText("Введите первую колонку");
            if (str.Length != 0)
                column1 = str.Replace("%20", " ");


            str = jig.GetText("Введите вторую колонку");
            if (str.Length != 0)
                column2 = str.Replace("%20", " ");



            compare_count(column1, column2);
        }

        /// <summary>
        /// Checks, for each row, that the number of handles in one column equals the number stored
        /// in another. It reads rows through Test.getParams, colors failing rows, and reports one
        /// result for all rows.
        /// </summary>
        private static void compare_count(string objectsStr,string objectCountStr)
        {
            //Инициализация
            Test.Initialize();
            bool result = false;
            // The two column names are joined with ';' into the single string that Test.getParams
            // takes.
            List<Param> list = Test.getParams("" + objectsStr
                                                  + ";" + objectCountStr);
            //Если таблица чертежа содержит нужные таблицы
            if (list.Count != 0)
            {
                // A row passes when the number of ';' pieces minus one equals the parsed count.
                // Example: "0x1A;0x2B;" splits into three pieces, the last one empty, giving 2, so
                // it passes with "2". The same handles written without the trailing ';' give 1.
                // int.Parse throws FormatException on an empty or non-numeric count cell, and
                // nothing in this method catches it.
                result = true;
                //Перебираем все строчки таблицы
                foreach (Param param in list)
                {
                    //Если строка пустая то возвращает true, то есть число ноль
                    if ((param.Value[objectsStr].Split(';').Length - 1) != int.Parse(param.Value[objectCountStr]))
                    {
                        result = false;
                        // Only failing rows are recolored, with Test.falseColor. The loop does not
                        // stop at the first failure, so every failing row is marked.
                        Test.setColorTable(param, Test.falseColor);
                    }
                }
            }

            //Конец теста, при необходимости сообщаем о результате
            if (result)
                Test.testSuccess();
            else
                Test.testError();
        }
        #endregion



        #region Сравнение Координат

        /// <summary>
        /// Сравнение координат точек
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool ComparePoint(Pelvira.Geometry.Point3d point1, Pelvira.Geometry.Point3d point2)
        {
            // Coordinates are equal when they round to the same three decimals. Example: 1.0004
            // and 0.9996 both give 1.000 and match, while 1.0004 and 1.0006 give 1.000 and 1.001
            // and differ, although they are only 0.0002 apart. Math.Round with a digit count uses
            // round-half-to-even by default.
            return (Math.Round(point1.X, 3) == Math.Round(point2.X, 3) && Math.Round(point1.Y, 3) == Math.Round(point2.Y, 3) && Math.Round(point1.Z, 3) == Math.Round(point2.Z, 3));

        }
        /// <summary>
        /// Compares two hatches contour by contour and, within each contour, point by point by
        /// index, after subtracting the given offsets and dropping Z. It returns true only when the
        /// contour counts are equal, no point differs, and at least one contour has points. A
        /// notification is shown at each step and for each point pair.
        /// </summary>
        public static bool CompareHatch(Pelvira.Geometry.Hatch hatch1, Pelvira.Geometry.Hatch hatch2, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.Point3d point2)
        {
            bool result = false;

            Pelvira.Geometry.Point3d po1 = new Pelvira.Geometry.Point3d(hatch1.Origin.X - point1.X, hatch1.Origin.Y - point1.Y, 0);
            Pelvira.Geometry.Point3d po2 = new Pelvira.Geometry.Point3d(hatch2.Origin.X - point2.X, hatch2.Origin.Y - point2.Y, 0);


            if (hatch1.Contours.Count == hatch2.Contours.Count)
            {
                Pelvira.AplicationServices.McContext.ShowNotification("if1");
                for (int i = 0; i < hatch1.Contours.Count; ++i)
                {
                    Pelvira.AplicationServices.McContext.ShowNotification("for1");
                    // When any contour pair has unequal point counts, the method returns false at
                    // once.
                    if (hatch1.Contours[i].Points.Count == hatch2.Contours[i].Points.Count)
                    {
                        Pelvira.AplicationServices.McContext.ShowNotification("if2");
                        bool pointsEqual = false;
                        bool pointsDiffer = false;
                        for (int j = 0; j < hatch1.Contours[i].Points.Count; ++j)
                        {
                            Pelvira.AplicationServices.McContext.ShowNotification("for2");
                            Pelvira.Geometry.Point3d p1 = new Pelvira.Geometry.Point3d(hatch1.Contours[i].Points[j].X - point1.X, hatch1.Contours[i].Points[j].Y - point1.Y, 0);
                            Pelvira.Geometry.Point3d p2 = new Pelvira.Geometry.Point3d(hatch2.Contours[i].Points[j].X - point2.X, hatch2.Contours[i].Points[j].Y - point2.Y, 0);
                            Pelvira.AplicationServices.McContext.ShowNotification(p1.ToString() + "==" + p2.ToString());
                            if (ComparePoint(p1, p2))
                                pointsEqual = true;
                            else
                                pointsDiffer = true;

                        }
                        // A contour with no points sets neither flag, so it leaves result
                        // unchanged. Two hatches whose contours are all empty therefore return
                        // false.
                        if (pointsEqual && !pointsDiffer)
                        {
                            Pelvira.AplicationServices.McContext.ShowNotification("true");
                            result = true;
                        }

                        // Any contour with a differing point or a different point count fails
                        // the hatch.
                        if (pointsDiffer)
                        {
                            Pelvira.AplicationServices.McContext.ShowNotification("false");
                            return false;
                        }
                    }
                    else
                        return false;
                }
            }

            return result;
        }
        /// <summary>
        /// Two splines match when they have the same number of control points, the same closedness,
        /// and matching shifted start and end points, and when every control point nurb1[i] matches
        /// nurb2[i] by index. With zero control points pointsEqual is never set, so the result is
        /// false.
        /// </summary>
        public static bool CompareSpline(Pelvira.Geometry.NurbCurve3d nurb1, Pelvira.Geometry.NurbCurve3d nurb2, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.Point3d point2)
        {
            bool result = false;

            Pelvira.Geometry.Point3d po1 = new Pelvira.Geometry.Point3d(nurb1.StartPoint.X - point1.X, nurb1.StartPoint.Y - point1.Y, 0);
            Pelvira.Geometry.Point3d po2 = new Pelvira.Geometry.Point3d(nurb2.StartPoint.X - point2.X, nurb2.StartPoint.Y - point2.Y, 0);

            Pelvira.Geometry.Point3d pof1 = new Pelvira.Geometry.Point3d(nurb1.EndPoint.X - point1.X, nurb1.EndPoint.Y - point1.Y, 0);
            Pelvira.Geometry.Point3d pof2 = new Pelvira.Geometry.Point3d(nurb2.EndPoint.X - point2.X, nurb2.EndPoint.Y - point2.Y, 0);

            if (nurb1.NumControlPoints == nurb2.NumControlPoints && nurb1.IsClosed() == nurb2.IsClosed() && ComparePoint(po1, po2) && ComparePoint(pof1, pof2))
            {
                bool pointsEqual = false;
                bool pointsDiffer = false;
                for (int i = 0; i < nurb1.NumControlPoints; ++i)
                {
                    Pelvira.Geometry.Point3d p1 = new Pelvira.Geometry.Point3d(nurb1[i].X - point1.X, nurb1[i].Y - point1.Y, 0);
                    Pelvira.Geometry.Point3d p2 = new Pelvira.Geometry.Point3d(nurb2[i].X - point2.X, nurb2[i].Y - point2.Y, 0);
                    if (ComparePoint(p1, p2))
                        pointsEqual = true;
                    else
                        pointsDiffer = true;

                }
                if (pointsEqual && !pointsDiffer)
                {
                    result = true;
                }

                if (pointsDiffer)
                {
                    result = false;
                }
            }

            return result;
        }
        /// <summary>
        /// Сравнение координат сегмента
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="point1"></param>
        /// <param name="line2"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool CompareLine(Pelvira.Geometry.LineSeg3d line1, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.LineSeg3d line2, Pelvira.Geometry.Point3d point2)
        {
            // A line segment matches in either direction. Example: (0,0)-(5,0) against (5,0)-(0,0)
            // fails the first test but passes the second. Z is part of each shifted point.
            bool result = false;
            Pelvira.Geometry.Point3d p11 = new Pelvira.Geometry.Point3d();
            Pelvira.Geometry.Point3d p12 = new Pelvira.Geometry.Point3d();
            Pelvira.Geometry.Point3d p21 = new Pelvira.Geometry.Point3d();
            Pelvira.Geometry.Point3d p22 = new Pelvira.Geometry.Point3d();

            p11 = new Pelvira.Geometry.Point3d(line1.StartPoint.X - point1.X, line1.StartPoint.Y - point1.Y, line1.StartPoint.Z - point1.Z);
            p12 = new Pelvira.Geometry.Point3d(line1.EndPoint.X - point1.X, line1.EndPoint.Y - point1.Y, line1.EndPoint.Z - point1.Z);
            p21 = new Pelvira.Geometry.Point3d(line2.StartPoint.X - point2.X, line2.StartPoint.Y - point2.Y, line2.StartPoint.Z - point2.Z);
            p22 = new Pelvira.Geometry.Point3d(line2.EndPoint.X - point2.X, line2.EndPoint.Y - point2.Y, line2.EndPoint.Z - point2.Z);

            if (ComparePoint(p11, p21) && ComparePoint(p12, p22)) result = true;
            if (ComparePoint(p11, p22) && ComparePoint(p12, p21)) result = true;

            return result;
        }

        /// <summary>
        /// Сравнение координат дуги
        /// </summary>
        /// <param name="circle1"></param>
        /// <param name="point1"></param>
        /// <param name="circle2"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool CompareCircArc(Pelvira.Geometry.CircArc3d circle1, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.CircArc3d circle2, Pelvira.Geometry.Point3d point2)
        {
            // An arc matches when the shifted centers agree and the two end points agree in either
            // order.
            bool result = false;

            Pelvira.Geometry.Point3d cen1 = new Pelvira.Geometry.Point3d(circle1.Center.X - point1.X, circle1.Center.Y - point1.Y, circle1.Center.Z - point1.Z);
            Pelvira.Geometry.Point3d cen2 = new Pelvira.Geometry.Point3d(circle2.Center.X - point2.X, circle2.Center.Y - point2.Y, circle2.Center.Z - point2.Z);

            Pelvira.Geometry.Point3d p11 = new Pelvira.Geometry.Point3d(circle1.StartPoint.X - point1.X, circle1.StartPoint.Y - point1.Y, circle1.StartPoint.Z - point1.Z);
            Pelvira.Geometry.Point3d p12 = new Pelvira.Geometry.Point3d(circle1.EndPoint.X - point1.X, circle1.EndPoint.Y - point1.Y, circle1.EndPoint.Z - point1.Z);
            Pelvira.Geometry.Point3d p21 = new Pelvira.Geometry.Point3d(circle2.StartPoint.X - point2.X, circle2.StartPoint.Y - point2.Y, circle2.StartPoint.Z - point2.Z);
            Pelvira.Geometry.Point3d p22 = new Pelvira.Geometry.Point3d(circle2.EndPoint.X - point2.X, circle2.EndPoint.Y - point2.Y, circle2.EndPoint.Z - point2.Z);

            if (ComparePoint(p11, p21) && ComparePoint(p12, p22) && ComparePoint(cen1, cen2)) result = true;
            if (ComparePoint(p11, p22) && ComparePoint(p12, p21) && ComparePoint(cen1, cen2)) result = true;

            return result;

        }

        /// <summary>
        /// Сравнение координат эллиптической дуги
        /// </summary>
        /// <param name="circle1"></param>
        /// <param name="point1"></param>
        /// <param name="circle2"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool CompareEllipArc(Pelvira.Geometry.EllipArc3d circle1, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.EllipArc3d circle2, Pelvira.Geometry.Point3d point2)
        {
            // An elliptic arc uses the same rule as CompareCircArc: shifted centers equal, and end
            // points equal in either order.
            bool result = false;

            Pelvira.Geometry.Point3d cen1 = new Pelvira.Geometry.Point3d(circle1.Center.X - point1.X, circle1.Center.Y - point1.Y, circle1.Center.Z - point1.Z);
            Pelvira.Geometry.Point3d cen2 = new Pelvira.Geometry.Point3d(circle2.Center.X - point2.X, circle2.Center.Y - point2.Y, circle2.Center.Z - point2.Z);

            Pelvira.Geometry.Point3d p11 = new Pelvira.Geometry.Point3d(circle1.StartPoint.X - point1.X, circle1.StartPoint.Y - point1.Y, circle1.StartPoint.Z - point1.Z);
            Pelvira.Geometry.Point3d p12 = new Pelvira.Geometry.Point3d(circle1.EndPoint.X - point1.X, circle1.EndPoint.Y - point1.Y, circle1.EndPoint.Z - point1.Z);
            Pelvira.Geometry.Point3d p21 = new Pelvira.Geometry.Point3d(circle2.StartPoint.X - point2.X, circle2.StartPoint.Y - point2.Y, circle2.StartPoint.Z - point2.Z);
            Pelvira.Geometry.Point3d p22 = new Pelvira.Geometry.Point3d(circle2.EndPoint.X - point2.X, circle2.EndPoint.Y - point2.Y, circle2.EndPoint.Z - point2.Z);

            if (ComparePoint(p11, p21) && ComparePoint(p12, p22) && ComparePoint(cen1, cen2)) result = true;
            if (ComparePoint(p11, p22) && ComparePoint(p12, p21) && ComparePoint(cen1, cen2)) result = true;

            return result;

        }

        /// <summary>
        /// Сравнение координат полилинии
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="point1"></param>
        /// <param name="line2"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool ComparePolyLine(Pelvira.Geometry.Polyline3d line1, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.Polyline3d line2, Pelvira.Geometry.Point3d point2)
        {
            // Vertices are compared by index in their stored order, so a polyline traced in
            // reverse does not match, unlike a single line segment. Different vertex counts give
            // false, and two empty polylines give true.
            bool result = false;

            List<Pelvira.Geometry.Point3d> p1 = line1.Points.ToList<Pelvira.Geometry.Point3d>();
            List<Pelvira.Geometry.Point3d> p2 = line2.Points.ToList<Pelvira.Geometry.Point3d>();

            if (p1.Count == p2.Count)
            {
                result = true;

                for (int i = 0; i < p1.Count; ++i)
                {
                    Pelvira.Geometry.Point3d p11 = new Pelvira.Geometry.Point3d(p1[i].X - point1.X, p1[i].Y - point1.Y, p1[i].Z - point1.Z);
                    Pelvira.Geometry.Point3d p22 = new Pelvira.Geometry.Point3d(p2[i].X - point2.X, p2[i].Y - point2.Y, p2[i].Z - point2.Z);
                    if (!ComparePoint(p11, p22)) result = false;
                }
            }
            return result;
        }



        /// <summary>
        /// Сравнение координат текста
        /// </summary>
        /// <param name="text1"></param>
        /// <param name="point1"></param>
        /// <param name="text2"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool CompareTextGeom(Pelvira.Geometry.TextGeom text1, Pelvira.Geometry.Point3d point1, Pelvira.Geometry.TextGeom text2, Pelvira.Geometry.Point3d point2)
        {
            // Text matches when the shifted origins agree to three decimals, the heights round to
            // the same value, the strings are equal (case-sensitive, ordinal), and the directions
            // compare equal with ==.
            bool result = false;


            Pelvira.Geometry.Point3d po1 = new Pelvira.Geometry.Point3d(text1.Origin.X - point1.X, text1.Origin.Y - point1.Y, text1.Origin.Z - point1.Z);
            Pelvira.Geometry.Point3d po2 = new Pelvira.Geometry.Point3d(text2.Origin.X - point2.X, text2.Origin.Y - point2.Y, text2.Origin.Z - point2.Z);
            if (ComparePoint(po1, po2) && Math.Round(text1.Height, 3) == Math.Round(text2.Height, 3) && text1.Text == text2.Text && text1.Direction == text2.Direction)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Список геометрией объектов в списке
        /// </summary>
        /// <param name="listId"></param>
        /// <returns></returns>
        public static List<EntityGeometry> getEntityGeometry(List<McObjectId> listId)
        {
            // Flattens the GeometryCache of every id into one list, keeping id order and each
            // object's piece order.
            List<EntityGeometry> list = new List<EntityGeometry>();
            foreach (McObjectId id in listId)
            {
                McEntity ent = id.GetObjectOfType<McEntity>();
                List<EntityGeometry> subList = ent.GeometryCache;
                foreach (EntityGeometry g in subList)
                {
                    list.Add(g);
                }
            }
            return list;
        }

        /// <summary>
        /// Список геометрией объектов в группе
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static List<EntityGeometry> getEntityGeometryFromGroup(Pelvira.Symbols.McGroup group)
        {
            // When GetObjects returns false, the method returns an empty list.
            List<EntityGeometry> list = new List<EntityGeometry>();

            List<Pelvira.McObjectId> idMoveList = null;
            if (group.GetObjects(out idMoveList))
            {
                list = getEntityGeometry(idMoveList);
            }
            return list;
        }

        /// <summary>
        /// Список геометрией объектов в блоке
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static List<EntityGeometry> getEntityGeometryFromBlock(Pelvira.DatabaseServices.StandardObjects.McBlockRef block)
        {
            // Decompose fills idMoveList with member ids. When it adds none, an empty list is
            // returned.
            List<EntityGeometry> list = new List<EntityGeometry>();

            List<McObjectId> idMoveList = new List<McObjectId>();

            block.Decompose(idMoveList);

            if (idMoveList.Count != 0)
            {
                list = getEntityGeometry(idMoveList);
            }

            return list;
        }

        /// <summary>
        /// Поиск точки самого левого нижнего объекта в списке
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static Pelvira.Geometry.Point3d getMinPoint(List<EntityGeometry> list)
        {
            // Starts from the first base point and lowers each axis separately, so the result need
            // not be any real object's point. Example: base points (2,5,0) and (1,7,0) give
            // (1,5,0). An empty list throws ArgumentOutOfRangeException at list[0].
            Pelvira.Geometry.Point3d point = list[0].BndBlock.BasePoint;
            Pelvira.Geometry.Point3d xyzbegin;
            foreach (EntityGeometry entry in list)
            {
                xyzbegin = entry.BndBlock.BasePoint;
                if (xyzbegin.X < point.X) point.X = xyzbegin.X;
                if (xyzbegin.Y < point.Y) point.Y = xyzbegin.Y;
                if (xyzbegin.Z < point.Z) point.Z = xyzbegin.Z;
            }
            return point;
        }
        #endregion


        /// <summary>
        /// Writes the handles of every id in Test.listAfter into the given column of the row, as
        /// "0x" plus hex followed by ';'. For example, handles 26 and 43 give "0x1A;0x2B;", the
        /// trailing-';' form that compare_count counts correctly. Returns true when at least one id
        /// was written.
        /// </summary>
        public static bool idsToTable(Param param, string column)
        {
            bool result = false;
            //Получения списка объектов чертежа после
            Test.getListAfter();
            List<McObjectId> list = Test.listAfter;


            string strAdd = "";
            if (list.Count != 0)
                result = true;

            foreach (McObjectId objId in list)
            {
                long code = 0;
                McObjectId id = McObjectId.Null;
                //получи handle
                objId.ToHandle(ref code, ref id);
                strAdd += "0x" + code.ToString("X") + ";";
            }

            McTable table = param.Table.GetObject() as McTable;
            // This assignment replaces the cell's content, unlike the += in
            // test_T_COMMON_WORK_TEST. The table entity is updated after the write.
            table[param.Row, param.Column[column]].Value = strAdd;
            table.DbEntity.Update();

            return result;
        }

    }
}

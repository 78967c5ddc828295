/*
 * Records which drawing objects a test step created and writes their handles into a table cell.
 * The constructor loads the run's parameter rows from the joined command-line arguments and blanks
 * one named column in each of them. Test code then calls one of the handleCheck methods with a
 * list of earlier ids, and Test.GetIds turns that list into the ids to process. For each id it
 * records, the method recolors the entity, updates it and appends the entity's hexadecimal handle
 * to the row's cell. When the count is wrong, the method stores a failure message instead. The
 * testRun flag and the testString message are shared by all these methods and by falseTestRun, and
 * testCheck reads them at the end to report either success or the stored error.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using TestTool;
using Pelvira.AplicationServices;
using Pelvira.Symbols.Tables;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;

namespace SPDSTests
{
    /// <summary>
    /// Holds per-run state: the constructor sets testRun to true and every other method can only
    /// set it to false. A new instance is therefore needed to start a clean run, and testString
    /// keeps the message of the latest failure.
    /// </summary>
    class Common
    {
        private List<string> dataList;
        /// <summary>
        /// Parameter rows for the run, each giving a table, a row and a column-name lookup;
        /// clearHandles and every handleCheck method address their cell through these three.
        /// </summary>
        private List<TestTool.Param> list;
        private string testName;
        /// <summary>
        /// Loaded in the constructor from the boolean setting with id 1054 and only exposed through
        /// LocalStatus.
        /// </summary>
        private bool localStatus;

        public string TestName
        { get { return testName; } set { testName = value; } }

        public List<string> DataList
        { get { return dataList; } set { dataList = value; } }

        public List<TestTool.Param> List
        { get { return list; } set { list = value; } }

        public bool LocalStatus
        { get { return localStatus; } set { localStatus = value; }}
                

        /// <summary>
        /// Конструктор класса, получающего данные из файла тестов, записывающего их в таблицу, и чистящий нужную колонку
        /// </summary>
        /// <param name="objectStr"></param> Колонка, в которой очищаются хэндлы
        /// <param name="parameters"></param> Массив командной строки
        /// <param name="testName"></param>
        public Common(string objectStr, string[] parameters, string testName)
        {
            // Test.Initialize is called before Test.getParams reads the parameter rows.
            Test.Initialize();
            // List must be assigned before clearHandles at the end, which walks every row in it;
            // the arguments are joined with semicolons first, so {"a","b"} reaches Test.getParams
            // as "a;b".
            this.List = Test.getParams(paramToString(parameters));
            this.DataList = new List<string>();
            // A fresh run starts as passing with an empty message and a row counter of zero, so
            // the first showRow call reports 1.
            testString = "";
            testRun = true;
            rowNumber = 0;
            
            localStatus = McParamManager.GetBoolParam(1054);
            this.testName = testName;
            // An empty column name leaves the tables untouched; otherwise the named cell is
            // blanked in every row so the handleCheck methods can append to it from scratch.
            clearHandles(objectStr);
        }
        /// <summary>
        /// Метод объединяющий массив командной строки в строку
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string paramToString(string[] parameters)
        {
            string parameterString = "";
             // Adds ';' only between elements: {"x","y","z"} gives "x;y;z", a single element comes
             // back unchanged, and an empty array gives an empty string.
             for(int i = 0; i < parameters.Length; i++)
            {
                if(i == parameters.Length - 1)
                {
                    parameterString += parameters[i];
                }
                else parameterString += parameters[i] + ";";
            }
            return parameterString;
        }

        /// <summary>
        /// Shared run state: testString holds the failure message, testRun turns false on a failed
        /// check or an exception and never back, and rowNumber counts showRow calls.
        /// </summary>
        private string testString;
        private bool testRun;
        private int rowNumber;
        /// <summary>
        /// Метод, засекающий сколько строчек было выполнено.
        /// </summary>
        public void showRow()
        {
            // Incremented before display, so the numbering shown starts at 1.
            rowNumber++;
            McContext.ShowNotification("Строка " + rowNumber.ToString());
        }
        
        /// <summary>
        /// Метод, выводящий список пригодных для тестирования объектов
        /// </summary>
        /// <param name="dataList"></param>
        public void showDatalist(List<string> dataList)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                // Each item is shown with its zero-based index, for example the first as "0: "
                // followed by its text.
                McContext.ShowNotification(i.ToString() + ": " + dataList[i]);
            }
        }

        /// <summary>
        /// Метод, возвращающий точку
        /// </summary>
        /// <param name="pointArray"></param>
        /// <returns></returns>
        public static Point3d setPoint(string[] pointArray)
        {
            // Reads only the first three elements as X, Y and Z; fewer than three throws
            // IndexOutOfRangeException, and double.Parse uses the current culture, so the decimal
            // separator must match it.
            Point3d point = new Point3d(double.Parse(pointArray[0]),
                double.Parse(pointArray[1]), double.Parse(pointArray[2]));
            return point;
        }

        /// <summary>
        ///Метод, записывающий хэндлы созданных заливок и диаметральных размеров в таблицу
        /// </summary>
        /// <param name="objectFillStr"></param>
        /// <param name="objectDiamStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheckFill(string objectFillStr, string objectDiamStr, 
            TestTool.Param param, List<McObjectId> idsBefore)
        {
            // Only the ids returned by Test.GetIds for the given earlier list are examined below.
            List<McObjectId> ids = Test.GetIds(idsBefore);

            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Matched by the runtime type's short name, so only objects whose class is
                    // named exactly McHoleFill or McDiametralDimension are written; any other
                    // returned object is skipped without failing the check.
                    if(ids[i].GetObject().GetType().Name == "McHoleFill")
                    {
                        McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                        // Every recorded entity is recolored to Test.trueColor and updated before
                        // its handle is read.
                        obj.Color = Test.trueColor;
                        obj.Update();
                        long handle = 0;
                        McObjectId over = McObjectId.Null;
                        // ToHandle fills handle through its ref argument; the value is then
                        // written in uppercase hexadecimal.
                        obj.ID.ToHandle(ref handle, ref over);
                        McTable table = param.Table.GetObject() as McTable;
                        // Appends rather than overwrites: a cell holding "0x1A;" plus a handle of
                        // 43 becomes "0x1A;0x2B;", which is why the constructor clears the column
                        // first.
                        table[param.Row, param.Column[objectFillStr]].Value = table[param.Row, param.Column[objectFillStr]].Value + "0x"+ handle.ToString("X") + ";";
                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                    if (ids[i].GetObject().GetType().Name == "McDiametralDimension")
                    {
                        McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                        obj.Color = Test.trueColor;
                        obj.Update();
                        long handle = 0;
                        McObjectId over = McObjectId.Null;
                        obj.ID.ToHandle(ref handle, ref over);
                        McTable table = param.Table.GetObject() as McTable;
                        // Diametral dimensions go to their own column, given by objectDiamStr, in
                        // the same row.
                        table[param.Row, param.Column[objectDiamStr]].Value = table[param.Row, param.Column[objectDiamStr]].Value + "0x" + handle.ToString("X") + ";";
                    }
                }
            }
            else
            {
                // Only an empty result counts as failure here; a non-empty result containing
                // neither type still passes.
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        ///Метод, записывающий хэндлы созданных обозначений баз в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheckDatum(string objectStr, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Same recording as handleCheckFill, restricted to the type name
                    // McDatumIdentifier; zero returned ids is the only failure.
                    if (ids[i].GetObject().GetType().Name == "McDatumIdentifier")
                    {
                        McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                        obj.Color = Test.trueColor;
                        obj.Update();
                        long handle = 0;
                        McObjectId over = McObjectId.Null;
                        obj.ID.ToHandle(ref handle, ref over);
                        McTable table = param.Table.GetObject() as McTable;
                        table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                }
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        
        /// <summary>
        ///Метод, записывающий хэндлы созданных обозначений конусности в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheckCone(string objectStr, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Same recording, restricted to the type name McConeAngle; other returned
                    // objects are ignored.
                    if (ids[i].GetObject().GetType().Name == "McConeAngle")
                    {
                        McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                        obj.Color = Test.trueColor;
                        obj.Update();
                        long handle = 0;
                        McObjectId over = McObjectId.Null;
                        obj.ID.ToHandle(ref handle, ref over);
                        McTable table = param.Table.GetObject() as McTable;
                        table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                }
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        ///Метод, записывающий хэндлы созданных систем координат в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheckCoordSystem(string objectStr, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Same recording, restricted to the type name McCoordSystem; other returned
                    // objects are ignored.
                    if (ids[i].GetObject().GetType().Name == "McCoordSystem")
                    {
                        McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                        obj.Color = Test.trueColor;
                        obj.Update();
                        long handle = 0;
                        McObjectId over = McObjectId.Null;
                        obj.ID.ToHandle(ref handle, ref over);
                        McTable table = param.Table.GetObject() as McTable;
                        table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                        McContext.ShowNotification("\nСОЗДАЛ 1\n");
                    }
                }
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ 0\n");
            }
        }

        /// <summary>
        ///Метод, записывающий хэндлы всех созданных объектов в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheckFull(string objectStr, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

                // No count check: every returned id is recorded, nothing is marked as failed, and
                // an empty result simply writes nothing.
                for (int i = 0; i < ids.Count; i++)
                {
                            McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                            obj.Color = Test.trueColor;
                            obj.Update();
                            long handle = 0;
                            McObjectId over = McObjectId.Null;
                            obj.ID.ToHandle(ref handle, ref over);
                            McTable table = param.Table.GetObject() as McTable;
                            table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                            McContext.ShowNotification("\nСОЗДАЛ 1\n");
                }
        }

        /// <summary>
        ///Метод, проверяющий число созданных объектов и записывающий их хэндлы в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        /// <param name="count"></param>
        public void handleCheck(string objectStr, TestTool.Param param, List<McObjectId> idsBefore, int count)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            // Requires exactly count ids; for example, count 2 with three returned ids stores
            // "Создано объектов: 3" and fails the run.
            if (ids.Count == count)
            {
                // Looping to count covers all ids, because the two counts are equal inside this
                // branch.
                for (int i = 0; i < count; i++)
                {
                    McDbEntity obj = ids[i].GetObjectOfType<McDbEntity>();
                    obj.Color = Test.trueColor;
                    obj.Update();
                    long handle = 0;
                    McObjectId over = McObjectId.Null;
                    obj.ID.ToHandle(ref handle, ref over);
                    McTable table = param.Table.GetObject() as McTable;
                    table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                    McContext.ShowNotification("\nСОЗДАЛ 1\n");
                }
                // A summary notification with the count follows the one shown per object.
                McContext.ShowNotification("\nСОЗДАЛ " + count + "\n");
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification(testString);
            }
        }

        /// <summary>
        ///Метод, проверяющий создание одного объекта и записывающий его хэндл в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheck1(string objectStr, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            // Exactly one id is required; zero or several both fail.
            if (ids.Count == 1)
            {
                    McDbEntity obj = ids[0].GetObjectOfType<McDbEntity>();
                    obj.Color = Test.trueColor;
                    obj.Update();
                    long handle = 0;
                    McObjectId over = McObjectId.Null;
                    obj.ID.ToHandle(ref handle, ref over);
                    McTable table = param.Table.GetObject() as McTable;
                    // Unlike the other methods this overwrites the cell and adds no trailing
                    // semicolon, so the cell holds a single value such as "0xFF".
                    table[param.Row, param.Column[objectStr]].Value =  "0x" + handle.ToString("X");
                    McContext.ShowNotification("\nСОЗДАЛ 1\n");
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
            }
        }

        /// <summary>
        ///Метод, проверяющий создание двух объектов и записывающий их хэндлы в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="objectStr2"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheck2(string objectStr, string objectStr2, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            if (ids.Count == 2)
            {
                // Ids are written in reverse order: the second id goes to objectStr and the first
                // to objectStr2.
                McDbEntity obj = ids[1].GetObjectOfType<McDbEntity>();
                obj.Color = Test.trueColor;
                obj.Update();
                long handle = 0;
                McObjectId over = McObjectId.Null;
                obj.ID.ToHandle(ref handle, ref over);
                McTable table = param.Table.GetObject() as McTable;
                table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                McContext.ShowNotification("\nСОЗДАЛ 1\n");

                obj = ids[0].GetObjectOfType<McDbEntity>();
                obj.Color = Test.trueColor;
                obj.Update();
                handle = 0;
                over = McObjectId.Null;
                obj.ID.ToHandle(ref handle, ref over);
                // The table is read again from the same param.Table, so both handles land in the
                // same row, only in different columns.
                table = param.Table.GetObject() as McTable;
                table[param.Row, param.Column[objectStr2]].Value = table[param.Row, param.Column[objectStr2]].Value + "0x" + handle.ToString("X") + ";";
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
            }
        }

        /// <summary>
        ///Метод, проверяющий создание трёх объектов и записывающий их хэндлы в таблицу
        /// </summary>
        /// <param name="objectStr"></param>
        /// <param name="objectStr2"></param>
        /// <param name="objectStr3"></param>
        /// <param name="param"></param>
        /// <param name="idsBefore"></param>
        public void handleCheck3(string objectStr, string objectStr2, string objectStr3, TestTool.Param param, List<McObjectId> idsBefore)
        {
            List<McObjectId> ids = Test.GetIds(idsBefore);

            if (ids.Count == 3)
            {
                // Reverse order again: ids[2] goes to objectStr, ids[1] to objectStr2 and ids[0]
                // to objectStr3, each appended with a trailing semicolon.
                McDbEntity obj = ids[2].GetObjectOfType<McDbEntity>();
                obj.Color = Test.trueColor;
                obj.Update();
                long handle = 0;
                McObjectId over = McObjectId.Null;
                obj.ID.ToHandle(ref handle, ref over);
                McTable table = param.Table.GetObject() as McTable;
                table[param.Row, param.Column[objectStr]].Value = table[param.Row, param.Column[objectStr]].Value + "0x" + handle.ToString("X") + ";";
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
                obj = ids[1].GetObjectOfType<McDbEntity>();
                obj.Color = Test.trueColor;
                obj.Update();
                handle = 0;
                over = McObjectId.Null;
                obj.ID.ToHandle(ref handle, ref over);
                table = param.Table.GetObject() as McTable;
                table[param.Row, param.Column[objectStr2]].Value = table[param.Row, param.Column[objectStr2]].Value + "0x" + handle.ToString("X") + ";";
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
                obj = ids[0].GetObjectOfType<McDbEntity>();
                obj.Color = Test.trueColor;
                obj.Update();
                handle = 0;
                over = McObjectId.Null;
                obj.ID.ToHandle(ref handle, ref over);
                table = param.Table.GetObject() as McTable;
                table[param.Row, param.Column[objectStr3]].Value = table[param.Row, param.Column[objectStr3]].Value + "0x" + handle.ToString("X") + ";";
                McContext.ShowNotification("\nСОЗДАЛ 1\n");
            }
            else
            {
                testString = "Создано объектов: " + ids.Count.ToString();
                testRun = false;
                McContext.ShowNotification("\nСОЗДАЛ НЕСКОЛЬКО\n");
            }
        }

        /// <summary>
        /// Метод, очищающий хэндлы
        /// </summary>
        /// <param name="objectStr"></param> Столбец, который надо очистить
        public void clearHandles(string objectStr)
        {
            // An empty column name skips clearing entirely; a null name throws on Length.
            if(objectStr.Length != 0)
            foreach (Param a in List)
            {
                McTable table = a.Table.GetObject() as McTable;
                // Each parameter row names its own table, so the cell is blanked row by row
                // through that row's table.
                table[a.Row, a.Column[objectStr]].Value = "";
            }
        }

        /// <summary>
        /// Метод, возвращающий либо значение представленное в номере столбца в исходном файле, либо значение по умолчанию
        /// </summary>
        /// <param name="defaultValue"></param> Умолчание
        /// <param name="oldValue"></param> Значение в ячейке
        /// <returns></returns>
        public static int setValue(int defaultValue, string oldValue)
        {
            int answer;
            // An empty cell or a parsed value of zero or less falls back to the default:
            // setValue(5, "") and setValue(5, "-2") give 5, setValue(5, "3") gives 3. Non-numeric
            // text makes int.Parse throw FormatException.
            if (oldValue == "")
                answer = defaultValue;
            else
            {
                answer = int.Parse(oldValue);
                if (answer <= 0)
                    answer = defaultValue;
            }
            return answer;
        }

        /// <summary>
        /// Проверка тестового запуска на провал
        /// </summary>
        public void testCheck()
        {
            // Reads the state left by the checks and by falseTestRun: a failure sends the latest
            // testString to Test.testError and shows it, otherwise Test.testSuccess is reported.
            if (!testRun)
            {
                Test.testError(testString);
                McContext.ShowNotification(testString);
            }
            else Test.testSuccess("Success");
        }

        /// <summary>
        /// Помещает объект на экран
        /// </summary>
        /// <param name="entity"></param>
        public static void addObject(McDbEntity entity)
        {
            // The entity is added to the current document first and only then updated.
            entity.AddToCurrentDocument();
            entity.Update();
        }

        /// <summary>
        /// Выводит сообщение об ошибке
        /// </summary>
        /// <param name="e"></param>
        public void falseTestRun(Exception e)
        {
            // Marks the run as failed and keeps the full exception text, replacing any earlier
            // failure message, so testCheck reports this one.
            testRun = false;
            testString = "Exception " + e.ToString();
            McContext.ShowNotification(testString);
        }
    }
}

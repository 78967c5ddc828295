/*
 * Provides static helpers for scripted tests that run inside the CAD automation API. Test cases
 * come from tables on layer TEST: loadTestTable builds such a table from a CSV file, and getParams
 * reads its rows into Param records stored in listParams. Later calls write values, object handles
 * and colours back into the row of listParams[0]. ExecuteCommand starts a command while a
 * background thread replays window and console input built by helpers such as
 * getCmdClickPointFromHandle. Results go out through testSuccess or testError, and GetIds
 * snapshots let a test find which objects an action created.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.Resources;                             // необходимо подключить для работы с ресурсами
using System.Globalization;                         // для получения констант 
using System.Windows.Forms;                         // для базовых функций окон
using System.Runtime;
using System.Timers;

using System.Runtime.InteropServices;

using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Security.Cryptography.X509Certificates;

//Подключаем классы автоматизации Multicad
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;

using System.Drawing;

namespace TestTool
{
    public class Test
    {
        /// <summary>
        /// Row fill colours a caller can pass to setColorTable or setColorRowParam to mark a test
        /// row as passed, failed or used.
        /// </summary>
        public static Color trueColor = Color.GreenYellow;
        public static Color falseColor = Color.Red;
        public static Color usedColor = Color.Aqua;


        /// <summary>
        /// Snapshots of object ids taken by getListBefore and getListAfter; listAfter holds only
        /// objects missing from listBefore, so getListBefore must run first.
        /// </summary>
        public static List<McObjectId> listBefore = new List<McObjectId>();
        public static List<McObjectId> listAfter = new List<McObjectId>();

        /// <summary>
        /// Selected test row number set by getParams; 0 selects every data row and 1 is the
        /// default.
        /// </summary>
        public static int rowIndex = 1;


        public static List<Param> listParams = new List<Param>();


        /// <summary>
        /// Takes a full snapshot of every object in the drawing, before the action under test runs.
        /// </summary>
        public static void getListBefore()
        {
            listBefore = GetIds();
        }

        /// <summary>
        /// Stores only the ids that appeared since getListBefore, keeping the drawing's order.
        /// </summary>
        public static void getListAfter()
        {
            listAfter = GetIds(listBefore);
        }

        /// <summary>
        /// Asks for a row number, then scans every table on layer TEST whose header row contains
        /// all the ';'-separated column names in text, and returns one cloned Param per selected
        /// data row. A single Param instance is reused and cloned per row, so each result is a
        /// snapshot of its table, row and values.
        /// </summary>
        public static List<Param> getParams(string text)
        {
            InputJig input = new InputJig();
            string index = input.GetText("Номер строки параметров, 0 - все (1)");
            // Empty or non-numeric input falls back to row 1.
            if (index != "")
            {
                try
                {
                    rowIndex = Int32.Parse(index);
                }
                catch (System.Exception)
                {
                    rowIndex = Int32.Parse("1");
                }
            }
            else rowIndex = Int32.Parse("1");

            // The index goes through the TESTINDEX registry value and is read back below as
            // testIndex, so it also persists for later runs.
            Windows.SetRegistryValue("TESTINDEX", rowIndex.ToString());

            List<Param> res = new List<Param>();
            string[] strSplit = text.Split(';');
            Param param = new Param();
            McContext.ShowNotification("----------");
            McContext.ShowNotification("Используемые колонки:");
            foreach (string s in strSplit)
            {
                McContext.ShowNotification(s);
                param.Key.Add(s);
            }
            McContext.ShowNotification("----------");

            // Only tables on layer TEST are searched, which is the layer loadTestTable places its
            // tables on.
            List<McObjectId> lid = GetIds(McTable.TypeID, "TEST");
            string strInd = Windows.GetRegistryValue("TESTINDEX");
            int testIndex = 0;
            if (strInd != "") testIndex = Int32.Parse(strInd);
            int count = 0;

            if (lid.Count != 0)
            {

                foreach (McObjectId id in lid)
                {
                    param.Table = id;
                    foreach (string k in param.Key)
                    {
                        // Reset for each table, so a column found in an earlier table can't leak
                        // into this one.
                        param.Column[k] = -1;
                    }
                    McTable table = (id.GetObject() as McTable);
    
                    // Row 0 is the header row; if two header cells share a name, the later column
                    // index wins.
                    McTable.Row row = table.Rows[0];
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        bool fl_cont = false;
                        foreach (string k in param.Key)
                        {
                            if (row.Cells[i].Value == k)
                            {
                                fl_cont = true;
                            }
                        }
                        if (fl_cont)
                        {
                            param.Column[row.Cells[i].Value] = i;
                        }
                    }
                    bool fl_column = true;
                    foreach (string k in param.Key)
                    {
                        if (param.Column[k] == -1) fl_column = false;
                    }
                    if (fl_column)
                    {
                        // Data rows start at 1. count runs across all tables, so the index is
                        // global. Example: tables with 3 and 2 data rows and testIndex 4 select
                        // row 1 of the second table.
                        for (int i = 1; i < table.Rows.Count; i++)
                        {
                            count++;
                            bool fl_row = true;
                            if (testIndex != 0)
                            {
                                if (count != testIndex) fl_row = false;
                            }
                            if (fl_row)
                            {
                                param.Row = i;
                                McTable.Row rowTableRecord = table.Rows[i];
                                foreach (string k in param.Key)
                                {
                                    if (param.Column[k] != -1)
                                    {
                                        // All keys have a column here, since fl_column guarantees
                                        // it, so the "" branch below is never taken in this loop.
                                        param.Value[k] = rowTableRecord.Cells[param.Column[k]].Value;
                                    }
                                    else
                                    {
                                        param.Value[k] = "";
                                    }
                                }
                                res.Add((Param)param.Clone());
                            }
                        }
                    }
                    else
                    {
                        // A table lacking any requested column is skipped whole, and the search
                        // goes on with the next table.
                        McContext.ShowNotification("Ошибка - Не все Используемые колонки существуют");
                    }
                }
            }
            // listParams is replaced even when nothing matched, leaving it empty.
            listParams = res;
            return res;
        }


        /// <summary>
        /// Builds a new table on layer TEST from the ';'-separated header text and the CSV rows.
        /// Rows that already match an existing test row are skipped. The table is added to the
        /// document only when at least one row was copied.
        /// </summary>
        public static void loadTestTable(string CSV, string text)
        {
            // Ensures layer TEST exists before the table is assigned to it.
            Initialize();

            McTable table = new McTable();
            table.DbEntity.Layer = "TEST";
            string[] header = text.Split(';');
            // инициализация таблицы
            table.Columns.AddRange(0, header.Length);
            table.Rows.AddRange(0, 1);
            int i = 0;
            for (i = 0; i < header.Length; i++)
            {
                table[0, i].Value = header[i];
            }

            string strParams = "";
            for (i = 0; i < header.Length; i++)
            {
                // A header "Name#Val" becomes parameter "Name"; the text after '#' is filled in as
                // a fixed value near the end of this method.
                int isFind = header[i].IndexOf("#");
                if (isFind != -1)
                {
                    strParams += header[i].Substring(0, isFind) + ";";
                }
                else
                {
                    strParams += header[i] + ";";
                }
            }
            string[] param = strParams.Split(';');

            // Reads the rows already present in TEST tables, so CSV lines duplicating them can be
            // filtered out below. This also prompts for a row index and updates listParams.
            List<Param> lParams = getParams(strParams.TrimEnd(';'));

            // Read with the system's default ANSI code page; the first line must be the CSV
            // header.
            StreamReader CSVfile = new StreamReader(CSV, Encoding.Default);
            try
            {
                string line = CSVfile.ReadLine();
                string[] sheader = line.Split(';');
                // определяем индексы необходимых столбцов
                i = 0;
                int[] lInd = new int[0];
                // lInd maps each CSV column to its table column index, or -1 when the CSV column
                // has no header entry. Example: CSV "B;X;A" against header "A;B" gives {1,-1,0}.
                Array.Resize(ref lInd, sheader.Length);
                for (i = 0; i < sheader.Length; i++)
                {
                    lInd[i] = -1;
                    for (int j = 0; j < header.Length; j++)
                    {
                        if (sheader[i] == header[j])
                        {
                            lInd[i] = j;
                        }
                    }

                }

                i = 0;
                while ((line = CSVfile.ReadLine()) != null)
                {
                    string[] sline = line.Split(';');

                    bool fl1 = true;
                    foreach (Param p in lParams)
                    {
                        int count = 0;
                        for (int j = 0; j < lInd.Length; j++)
                        {
                            if (lInd[j] != -1)
                            {
                                // Unmapped CSV columns count as matches, so a row is rejected when
                                // every mapped column equals this Param's value.
                                if (sline[j] == p.Value[header[lInd[j]]]) count++;
                            }
                            else count++;
                        }
                        // A line matching any one existing Param is dropped; with no existing
                        // Params every line is kept.
                        if (count == lInd.Length) fl1 = false;
                    }
                    bool filter = fl1;




                    if (filter == true)
                    {
                        // i tracks the new row's index, which is one past the header.
                        table.Rows.Add();
                        i++;
                        for (int j = 0; j < lInd.Length; j++)
                        {
                            if (lInd[j] != -1)
                            {
                                table[i, lInd[j]].Value = sline[j];
                            }
                        }

                    }
                }
            }
            finally
            {
                // Closes the CSV file even when a line fails to split or index.
                if (CSVfile != null) CSVfile.Dispose();
            }


            for (i = 0; i < header.Length; i++)
            {
                int isFind = header[i].IndexOf("#");
                if (isFind != -1)
                {
                    // Replaces the "Name#Val" header with "Name" and writes "Val" into that column
                    // of every data row, overwriting CSV values.
                    table[0, i].Value = header[i].Substring(0,isFind);
                    string vis = header[i].Substring(isFind + 1, header[i].Length - isFind - 1);
                    for (int j = 1; j < table.Rows.Count; j++)
                    {
                        table[j, i].Value = vis;
                    }
                }
            }

            // With only the header row the table is never added to the document.
            if (table.Rows.Count > 1) table.DbEntity.AddToCurrentDocument();
        }


        //-------------Работа с таблицей-----------------
        public static void setValueTable(Param param, string column, string value)
        {
            // Writes into the row and column recorded in param; column must be one of the names
            // getParams was called with.
            McTable table = (param.Table.GetObject() as McTable);
            table[param.Row, param.Column[column]].Value = value;

        }

        /// <summary>
        /// Fills every cell of param's row with color; the debug message always says TrueColor,
        /// whatever colour is passed.
        /// </summary>
        public static void setColorTable(Param param, Color color)
        {
            McTable table = (param.Table.GetObject() as McTable);
            if (Test.IsDebug()) McContext.ShowNotification("TrueColor в " + param.Row.ToString() + " строке");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                table[param.Row, i].FillColor = color;
            }
            // принудительное обновление после записи цветов
            table.DbEntity.Update();
        }

        /// <summary>
        /// Same as setColorTable, but for the first row selected by the last getParams call.
        /// </summary>
        public static void setColorRowParam(Color color)
        {
            Param param = listParams[0];
            McTable table = (param.Table.GetObject() as McTable);
            if (Test.IsDebug()) McContext.ShowNotification(color.ToString() + " в " + param.Row.ToString() + " строке");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                    table[param.Row, i].FillColor = color;
            }
            // принудительное обновление после записи цветов
            table.DbEntity.Update();
        }

        /// <summary>
        /// Errors such as an unknown column name are caught, and are shown only in debug mode.
        /// </summary>
        public static void setTextToTable(string column, string text)
        {
            Param param = listParams[0];
            McTable table = param.Table.GetObject() as McTable;
            if (table != null)
            {
                try
                {
                    if (Test.IsDebug()) McContext.ShowNotification("Заполняем: " + param.Row.ToString() + ":" + param.Column[column].ToString());
                    table[param.Row, param.Column[column]].Value = text;
                }
                catch (System.Exception err)
                {
                    if (Test.IsDebug()) McContext.ShowNotification(err.Message);
                }
            }
            else if (Test.IsDebug()) McContext.ShowNotification("Не подсоеденились к таблице");
        }


        /// <summary>
        /// Resolves ID to an entity and records its handle in the first selected test row.
        /// </summary>
        public static void setHandleToTable(string column, McObjectId ID)
        {
            McDbEntity dbObj = ID.GetObjectOfType<McDbEntity>();
            Param param = listParams[0];
            setHandleToTable(param, column, dbObj);
        }

        /// <summary>
        /// Appends the entity's handle in hex to the cell, so several objects can be recorded in
        /// one cell. Example: a cell holding "0x1A" plus handle 43 becomes "0x1A;0x2B".
        /// </summary>
        public static void setHandleToTable(Param param, string column, McDbEntity dbObj)
        {
            long longHandle = 0;
            McObjectId foo = McObjectId.Null;
            if (dbObj != null)
            {
                // получаем хэндл вставленной фигуры
                dbObj.ID.ToHandle(ref longHandle, ref foo);
                if (Test.IsDebug()) McContext.ShowNotification("Хендл:0x" + longHandle.ToString("X"));
                // запоминаем для дальшей работы в таблице
                McTable table = param.Table.GetObject() as McTable;
                if (table != null)
                {
                    try
                    {
                        if (Test.IsDebug()) McContext.ShowNotification("Заполняем: " + param.Row.ToString() + ":" + param.Column[column]);
                        string oldS = table[param.Row, param.Column[column]].Value;
                        if (oldS != "") table[param.Row, param.Column[column]].Value = oldS + ";0x" + longHandle.ToString("X");
                        else table[param.Row, param.Column[column]].Value = "0x" + longHandle.ToString("X");
                    }
                    catch (System.Exception err)
                    {
                        if (Test.IsDebug()) McContext.ShowNotification(err.Message);
                    }
                }
                else if (Test.IsDebug()) McContext.ShowNotification("Не подсоеденились к таблице");
            }
            else if (Test.IsDebug()) McContext.ShowNotification("Не найден объект для добавления в таблицу");
        }

        /// <summary>
        /// Overload that takes an id; the entity lookup happens here before delegating.
        /// </summary>
        public static void setHandleToTable(Param param, string column, McObjectId id)
        {
            McDbEntity dbObj = id.GetObjectOfType<McDbEntity>();
            setHandleToTable(param, column, dbObj);
        }
        //-------------END-----------------

        public static void testError(string text)
        {
            // Reports failure three ways: a notification, registry values resultType "0" and
            // resultMessage, and "0" on the console.
            McContext.ShowNotification("TESTERROR - " + text);
            Windows.SetRegistryValue("resultType", "0");
            Windows.SetRegistryValue("resultMessage", text);
            Console.Write("0");
        }

        public static void testError()
        {
            testError("");
        }

        public static void testSuccess(string text)
        {
            // Counterpart of testError: resultType "1" and "1" on the console.
            McContext.ShowNotification("TESTSUCCES - " + text);
            Windows.SetRegistryValue("resultType", "1");
            Windows.SetRegistryValue("resultMessage", text);
            Console.Write("1");
        }
        public static void testSuccess()
        {
            testSuccess("");
        }


        /// <summary>
        /// Returns ids of all objects, optionally narrowed by type and layer. When idsBefore is
        /// given, only ids absent from it are returned, in the order the filter yields them.
        /// </summary>
        public static List<McObjectId> GetIds(List<McObjectId> idsBefore, Guid TypeID, string Layer)
        {
            // производим фильтрацию по типу и слою объекта
            ObjectFilter objectFilter = new ObjectFilter();
            objectFilter.AllObjects = true;
            // Guid.Empty and a null layer mean no type or layer restriction.
            if (TypeID != Guid.Empty)
            {
                objectFilter.AddType(TypeID);
            }
            if (Layer != null)
            {
                objectFilter.AddLayer(Layer);
            }

            // получаем отфильтрованный список
            List<McObjectId> idsAll = objectFilter.GetObjects();
            List<McObjectId> newIds = new List<McObjectId>();

            // No baseline means a plain listing, used by the overloads without idsBefore.
            if (idsBefore == null)
            {
                return idsAll;
            }

            // ищем объекты, которых не было в начальном списке
            HashSet<McObjectId> oldSet = new HashSet<McObjectId>(idsBefore);
            foreach (McObjectId curId in idsAll)
            {
                if (!oldSet.Contains(curId))
                    newIds.Add(curId);
            }
            return newIds;
        }

        public static List<McObjectId> GetIds(List<McObjectId> idsBefore, Guid TypeID)
        {
            return GetIds(idsBefore, TypeID, null);
        }
        public static List<McObjectId> GetIds(List<McObjectId> idsBefore, string Layer)
        {
            return GetIds(idsBefore, Guid.Empty, Layer);
        }
        public static List<McObjectId> GetIds(Guid TypeID, string Layer)
        {
            return GetIds(null, TypeID, Layer);
        }
        public static List<McObjectId> GetIds(List<McObjectId> idsBefore)
        {
            return GetIds(idsBefore, Guid.Empty, null);
        }
        public static List<McObjectId> GetIds(Guid TypeID)
        {
            return GetIds(null, TypeID, null);
        }
        public static List<McObjectId> GetIds(string Layer)
        {
            return GetIds(null, Guid.Empty, Layer);
        }
        public static List<McObjectId> GetIds()
        {
            return GetIds(null, Guid.Empty, null);
        }

        /// <summary>
        /// Resets the colour of every entity and the fill of every table cell. The two passes are
        /// in separate try blocks, so a failure among entities stops only that pass, and tables are
        /// still reset.
        /// </summary>
        public static void ClearColorStyle()
        {
            try
            {
                List<McObjectId> lid2 = GetIds();
                foreach (McObjectId id in lid2)
                {
                    McObjectId p = id;
                    McDbEntity ent = p.GetObjectOfType<McDbEntity>();
                    ent.Color = Color.FromArgb(-33554432);//сброс
                    ent.Update();
                }
            }
            catch (System.Exception err)
            {
                McContext.ShowNotification("Error clear color style:" + err.Message);
            }

            try
            {

                List<McObjectId> lid2 = GetIds(McTable.TypeID);
                foreach (McObjectId id in lid2)
                {
                    McObjectId p = id;
                    McTable tab = p.GetObjectOfType<McTable>();
                    for (int i = 0; i < tab.Rows.Count; i++)
                    {
                        for (int j = 0; j < tab.Columns.Count; j++)
                        {
                            tab[i, j].FillColor = Color.FromArgb(-2);   // сброс
                        }
                    }
                    tab.DbEntity.Update();
                }
            }
            catch (System.Exception err)
            {
                McContext.ShowNotification("Error clear color style table:" + err.Message);
            }
        }
        /// <summary>
        /// Accepts a handle with or without a "0x" prefix. Example: "0x1A" splits on 'x' into "1A",
        /// giving 26; "1A" also gives 26.
        /// </summary>
        public static long strHandleToLong(string str)
        {
            int isFind = str.IndexOf("0x");
            if (isFind == -1) return Int64.Parse(str, System.Globalization.NumberStyles.HexNumber);
            else
            {
                string[] res = str.Split('x');
                return Int64.Parse(res[1], System.Globalization.NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// True when each object in the first list equals some object in the second. An empty first
        /// list gives true, and extra objects in the second list are ignored.
        /// </summary>
        public static bool compareObjects(List<McObjectId> lObjID1, List<McObjectId> lObjID2)
        {
            bool res = true;
            foreach (McObjectId id1 in lObjID1)
            {
                bool res2 = false;
                foreach (McObjectId id2 in lObjID2)
                {
                    if(id1.GetObject().Equals(id2.GetObject())) res2 = true;
                }
                res = (res && res2);
            }
            return res;
        }


        /// <summary>
        /// Creates layer TEST in blue if it is missing; called by loadTestTable before it assigns
        /// tables to that layer.
        /// </summary>
        public static void Initialize()
        {
            //Создаем слой TEST, если не существует

            McLayer layer = McObjectManager.CurrentStyle.GetLayer("TEST");
            if (null == layer)
            {
                layer = McObjectManager.CurrentStyle.CreateLayer("TEST");
                layer.Color = Color.Blue;
            }

            //Отключаем вывод диалога закрытия чертежа
            McNativeGate.SetSystemVariable(SystemVariable.CMDDIA, 0);
        }



        // тут api для дальнейших функций
        public static bool getIssueStatus(int idIssue)
        {
            // Without a stored API key the check gives false and sends no request.
            string strapi = Windows.GetRegistryValue("RedmineAPI");
            if (strapi == "") return false;
            // получаем статусы, закрывающие задание
            List<int> closeStatus = new List<int>();
            // The first request collects the ids of every status flagged as closed.
            HttpWebRequest _webrequest = (HttpWebRequest)WebRequest.Create("https://redmine.company.example/issue_statuses.json?key=" + strapi);
            HttpWebResponse _response = (HttpWebResponse)_webrequest.GetResponse();
            if (_response.StatusCode == HttpStatusCode.OK)
            {
                Stream _responseStream = _response.GetResponseStream();
                StreamReader _responseStreamReader = new StreamReader(_responseStream);

                String json = _responseStreamReader.ReadToEnd();

                _responseStreamReader.Close();
                _responseStream.Close();

                JavaScriptSerializer ser = new JavaScriptSerializer();
                Statuses statuses = ser.Deserialize<Statuses>(json);
                List<Status> quotes = statuses.issue_statuses;

                foreach (var quote in quotes)
                    if(quote.is_closed)closeStatus.Add(quote.id);
            }
            else if (_response.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }
            _response.Close();



            // получаем статус текущей задачи
            _webrequest = (HttpWebRequest)WebRequest.Create("https://redmine.company.example/issues/"
                + idIssue.ToString() + ".json?key=" + strapi);
            // The second request reads the issue's current status; the result is true only if it
            // is one of the closing statuses.
            _response = (HttpWebResponse)_webrequest.GetResponse();
            if (_response.StatusCode == HttpStatusCode.OK)
            {
                Stream _responseStream = _response.GetResponseStream();
                StreamReader _responseStreamReader = new StreamReader(_responseStream);

                String json = _responseStreamReader.ReadToEnd();

                _responseStreamReader.Close();
                _responseStream.Close();

                JavaScriptSerializer ser = new JavaScriptSerializer();
                Issues issue = ser.Deserialize<Issues>(json);

                // выполняем проверку статуса с таковыми, закрывающими задание
                foreach (var st in closeStatus)
                    if(st == issue.issue.status.id) 
                        return true;

                return false;
            }
            else if (_response.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }

            _response.Close();
            return false;
        }



        /// <summary>
        /// Replays scripted steps after an initial wait ms, pausing wait2 ms before each one. Each
        /// entry is a one-letter kind plus one separator character, with the payload after that:
        /// "w" runs a window action whose result is appended to the return value, "c" executes a
        /// command, "s" selects an object. Example: "c LINE" sends "LINE". Other letters are
        /// ignored, and entries must not be empty.
        /// </summary>
        public static string winParams(List<string> list, int wait, int wait2)
        {
            string res = "";
            // нужная задержка, чтобы попасть в окно
            System.Threading.Thread.Sleep(wait);

            foreach (string l in list)
            {
                System.Threading.Thread.Sleep(wait2);
                if (l[0] == 'w')
                {
                    res += Windows.winAction(l.Substring(2));
                }
                if (l[0] == 'c')
                {
                    Windows.executeCommand(l.Substring(2));
                }
                if (l[0] == 's')
                {
                    Windows.selectObject(l.Substring(2));
                }

            }
            return res;
        }

        /// <summary>
        /// Console variant of winParams: only "w" and "c" entries are handled, and "s" entries are
        /// ignored.
        /// </summary>
        public static string winParamsConsole(List<string> list, int wait, int wait2)
        {
            string res = "";
            // нужная задержка, чтобы попасть в окно
            System.Threading.Thread.Sleep(wait);

            foreach (string l in list)
            {
                System.Threading.Thread.Sleep(wait2);
                if (l[0] == 'w')
                {
                    res += Windows.winActionConsole(l.Substring(2));
                }
                if (l[0] == 'c')
                {
                    Windows.executeCommandConsole(l.Substring(2));
                }

            }
            return res;
        }

        
        public static string ExecuteCommand(string command, string param, List<string> list, int wait, int wait2)
        {
            string res = "";
            // The thread's result is written to res through the closure and read only after Join,
            // so the read sees the final value.
            System.Threading.Thread xThread = new System.Threading.Thread(delegate() { res = winParams(list, wait, wait2); });

            // Start up the thread, give it some initial data and make it go.
            xThread.Start();

            // The input thread is already running when the command starts, so scripted input can
            // reach windows the command opens; an empty command just replays the input.
            if (command != "") McContext.TestExecuteCommand(command, param);

            // this blocks until the thread finishes execution
            xThread.Join();

            return res;
        }

        /// <summary>
        /// Overloads default both waits to 100 ms, an empty parameter string and, in the last one,
        /// no command at all.
        /// </summary>
        public static string ExecuteCommand(string command, string param, List<string> list, int wait)
        {
            return ExecuteCommand(command, param, list, wait, 100);
        }

        public static string ExecuteCommand(string command, string param, List<string> list)
        {
            return ExecuteCommand(command, param, list, 100, 100);
        }

        public static string ExecuteCommand(string command, List<string> list)
        {
            return ExecuteCommand(command, "", list, 100, 100);
        }
        public static string ExecuteCommand(List<string> list)
        {
            return ExecuteCommand("", "", list, 100, 100);
        }



        /// <summary>
        /// Parses "x,y,z" with the current culture. Example: "1,2,3" gives (1,2,3). At least three
        /// parts are needed.
        /// </summary>
        public static Point3d PointFromStr(string point)
        {
            string[] strp = point.Split(',');
            Point3d p = new Point3d(double.Parse(strp[0]), double.Parse(strp[1]), double.Parse(strp[2]));
            return p;
        }

        /// <summary>
        /// Example: 90 gives π/2, about 1.5708.
        /// </summary>
        public static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }


        /// <summary>
        /// Sends text straight to the command console.
        /// </summary>
        public static void Send(string text)
        {
            Windows.executeCommandConsole(text);
        }

        /// <summary>
        /// Runs text through cmd /c and waits for it to finish, discarding the output.
        /// </summary>
        public static void winExec(string text)
        {
            System.Diagnostics.ProcessStartInfo procStartInfo =
                new System.Diagnostics.ProcessStartInfo();
            procStartInfo.FileName = "cmd.exe";
            procStartInfo.Arguments = "/c " + text;
            procStartInfo.RedirectStandardOutput = true;
            procStartInfo.UseShellExecute = false;

            // Запускаем процесс
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(procStartInfo);
            // The output is read to the end before WaitForExit, so a full output buffer can't
            // stall the child process while this waits.
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();

        }



        /// <summary>
        /// Debug mode is held by Windows; IsDebug gates the diagnostic notifications throughout
        /// this class.
        /// </summary>
        public static void DebugOn()
        {
            Windows.DebugOn();
        }

        public static void DebugOff()
        {
            Windows.DebugOff();
        }

        public static bool IsDebug()
        {
            return Windows.IsDebug();
        }

        /// <summary>
        /// Builds a winParams step that picks the object. A point is clicked at its screen
        /// position, e.g. "s 512,300{Left}". A circle's centre is typed as world coordinates, e.g.
        /// "c 1.5,2,0{Enter}". Any other object's handle is typed as given.
        /// </summary>
        public static string getCmdClickPointFromHandle(string handle)
        {
            McObjectId id = McObjectId.FromHandle(strHandleToLong(handle),McDocument.ActiveDocument.ID);
            if (id.IdentifiesObjectOfType<DbPoint>())
            {
                return "s " + getStringWorldPositionFromPoint(handle) + "{Left}";
            }
            if (id.IdentifiesObjectOfType<DbCircle>())
            {
                return "c " + getStringPositionFromPoint(handle) + "{Enter}";
            }
            return "c " + handle + "{Enter}";
        }

        /// <summary>
        /// Converts the point's position or the circle's centre to device coordinates of the active
        /// view, then offsets by the view window's top-left to get screen coordinates. Other object
        /// types fall back to the world origin.
        /// </summary>
        public static System.Drawing.Point getWorldPositionFromPoint(string handle)
        {
            McDocument doc = McDocumentsManager.GetActiveSheet();
            NativeView view = doc.ActiveView;
            System.Drawing.Point p = new System.Drawing.Point(0, 0);
            Point3d pos = new Point3d(0.0, 0.0, 0.0);
            
            McObjectId id = McObjectId.FromHandle(strHandleToLong(handle), McDocument.ActiveDocument.ID);
            if (id.IdentifiesObjectOfType<DbPoint>())
            {
                DbPoint ent = id.GetObjectOfType<DbPoint>();
                pos = ent.Position;
            }
            if (id.IdentifiesObjectOfType<DbCircle>())
            {
                DbCircle ent = id.GetObjectOfType<DbCircle>();
                pos = ent.Center;
            }
            view.WorldToDc(pos, out p);
            Windows.RECT rect;
            Windows.GetWindowRect(view.Handle, out rect);
            p.X += rect.left;
            p.Y += rect.top;
            return p;
        }

        public static string getStringWorldPositionFromPoint(string handle)
        {
            System.Drawing.Point p = getWorldPositionFromPoint(handle);
            string str = p.X.ToString() + ";" + p.Y.ToString();
            // Turns "X;Y" into "X,Y": decimal commas become dots first, then the separator becomes
            // a comma.
            return str.Replace(",", ".").Replace(";", ",");
        }

        /// <summary>
        /// Returns the world position of a point or the centre of a circle; any other handle yields
        /// (0,0,0).
        /// </summary>
        public static Point3d getPositionFromPoint(string handle)
        {
            Point3d pos = new Point3d(0.0, 0.0, 0.0);
            McObjectId id = McObjectId.FromHandle(strHandleToLong(handle), McDocument.ActiveDocument.ID);
            if (id.IdentifiesObjectOfType<DbPoint>())
            {
                DbPoint ent = id.GetObjectOfType<DbPoint>();
                pos = ent.Position;
            }
            if (id.IdentifiesObjectOfType<DbCircle>())
            {
                DbCircle ent = id.GetObjectOfType<DbCircle>();
                pos = ent.Center;
            }
            
            return pos;
        }

        public static string getStringPositionFromPoint(string handle)
        {
            Point3d pos = getPositionFromPoint(handle);
            string str = pos.X.ToString() + ";" + pos.Y.ToString() + ";" + pos.Z.ToString();
            // Example: with a comma decimal separator, (1,5; 2; 0) becomes "1.5;2;0" and then
            // "1.5,2,0".
            return str.Replace(",", ".").Replace(";", ",");
        }

        /// <summary>
        /// Scrolls or zooms the active view so the object with this handle is visible.
        /// </summary>
        public static void zoom(string handle)
        {
            McDocument doc = McDocumentsManager.GetActiveSheet();
            NativeView view = doc.ActiveView;

            McObjectId id = McObjectId.FromHandle(strHandleToLong(handle), McDocument.ActiveDocument.ID);
            McDbEntity ent = id.GetObjectOfType<McDbEntity>();
            view.MakeObjectVisible(ent.ID, 1);
        }
    }
}

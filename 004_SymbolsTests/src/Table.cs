/*
 * Registers host commands that create tables from rows of test parameters, one table per row. For
 * each row from a Common test set, rows with an empty or zero column or row count are skipped.
 * Otherwise the code snapshots the existing object ids and converts the row values, filling in
 * defaults where needed. It builds a script that fills the table creation dialog, presses OK and
 * answers one command-line prompt. It then runs the "table" command with that script and passes
 * the row and snapshot to handleCheck1. After the last row, testCheck runs once.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using TestTool;

namespace SymbolsTests
{
    class Table
    {
        /// <summary>
        /// Command and data-set names; each command method passes its own name to the attribute and
        /// to the Common constructor.
        /// </summary>
        const String TEST_TABLE_CREATE = "TEST_TABLE_CREATE";
        const String T_TABLE_CREATE_TABLEBYPARAMS = "T_TABLE_CREATE_TABLEBYPARAMS";
        const String T_TABLE_CREATE_TABLEBYIMPORT = "T_TABLE_CREATE_TABLEBYIMPORT";
        const String T_TABLE_CREATE_TABLEBYPARAMS_MCAD = "T_TABLE_CREATE_TABLEBYPARAMS_MCAD";
        const String T_TABLE_CREATE_TABLEBYIMPORT_MCAD = "T_TABLE_CREATE_TABLEBYIMPORT_MCAD";
        const String T_TABLE_CREATE_TABLEBYPARAMS_EX = "T_TABLE_CREATE_TABLEBYPARAMS_EX";
        /// <summary>
        /// Key tokens and line prefixes for script entries: "w " lines act on dialog controls, "c "
        /// lines are command-line input.
        /// </summary>
        const String ENT = "{ENTER}";
        const String LEFT = "{Left}";
        const String ESC = "{ESC}";
        const String cStr = "c ";
        const String wStr = "w ";
        /// <summary>
        /// Fallbacks passed to Common.setValue for the optional row fields; column and row counts
        /// have none and must parse.
        /// </summary>
        const int columnWidthDefault = 25;
        const int headerHeightDefault = 12;
        const int footerHeightDefault = 12;
        const int rowHeightDefault = 8;
        const int headerCountDefault = 0;
        const int footerCountDefault = 0;
        /// <summary>
        /// Shared by both parameter commands; each run replaces it with a new Common for its own
        /// data set.
        /// </summary>
        private Common testSet;

        /// <summary>
        /// Prints the nine values in a fixed five-line layout; the parameter order (rows before
        /// columns, counts before heights) differs from the display order, so callers must match
        /// it.
        /// </summary>
        private static void showParameters(string rowCount, string columnCount, string columnWidth, string rowHeight, string headerCount, string footerCount, string headerHeight, string footerHeight, string tableName)
        {
            McContext.ShowNotification("\n-------------------\n1) Name: " + tableName + "\n");
            McContext.ShowNotification("2) Columns Width: " + columnWidth + ", Rows Height: " + rowHeight + "\n");
            McContext.ShowNotification("3) Columns Count: " + columnCount + ", Rows Count: " + rowCount + "\n");
            McContext.ShowNotification("4) Header Height: " + headerHeight + ", Header Count: " + headerCount + "\n");
            McContext.ShowNotification("5) Footer Height: " + footerHeight + ", Footer Count: " + footerCount + "\n");
        }

        /// <summary>
        /// Splits a "%VAR%rest" string on the first and last percent signs and prefixes the rest
        /// with the variable's value; e.g. "%HOME%\a.txt" gives Substring(0, 5) = "%HOME", trimmed
        /// to "HOME", plus "\a.txt".
        /// </summary>
        private static string getPath(string filePath)
        {
            string env;
            string fileName;
            env = filePath.Substring(filePath.IndexOf('%'), filePath.LastIndexOf('%')).Trim('%');
            fileName = filePath.Substring(filePath.LastIndexOf('%')).Trim('%');
            // An undefined variable yields null, and concatenating null leaves only the file part.
            return Environment.GetEnvironmentVariable(env) + fileName;
        }

        /// <summary>
        /// Only prints a notification; it runs no table creation.
        /// </summary>
        [CommandMethod(TEST_TABLE_CREATE, CommandFlags.NoCheck | CommandFlags.NoPrefix)]
        public static void test_TEST_TABLE_CREATE()
        {
            McContext.ShowNotification("001 T_TABLE_CREATE_TABLEBYPARAMS - Нет. ");
        }

		/// <summary>
		/// Runs every parameter row through the table dialog; each row succeeds or fails on its
		/// own.
		/// </summary>
		[CommandMethod(T_TABLE_CREATE_TABLEBYPARAMS, CommandFlags.NoCheck | CommandFlags.NoPrefix | CommandFlags.Redraw)]
		public void TEST_TABLE_CREATE_TABLEBYPARAMS()
        {
            String[] items =
            {
                "Наименование", "Колонка количество", "Колонка ширина", "Строка количество", 
                "Строка высота", "Верх.кол количество", "Верх.кол высота", "Ниж.кол количество",
                "Ниж.кол высота", "Объекты"
            };
            // "Объекты" is the key column also handed to handleCheck1; the items array lists the
            // columns each row must provide.
            testSet = new Common("Объекты", items, T_TABLE_CREATE_TABLEBYPARAMS);
            // The list is taken once and cleared for each row, so one row's script never leaks
            // into the next.
            List<String> dataList = testSet.DataList;
            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Length is checked before the "0" text, so an empty or "0" count skips the
                    // row; values such as "00" or " 0" pass this test and reach Convert.ToInt32.
                    if (row.Value["Колонка количество"].Length == 0 ||
                        row.Value["Строка количество"].Length == 0 ||
                        row.Value["Колонка количество"].ToString() == "0" ||
                        row.Value["Строка количество"].ToString() == "0")
                    {
                        McContext.ShowNotification("\nНет строк или колонок\n НЕ СОЗДАЛ \n");
                        continue;
                    }

                    // Taken before the command runs so that handleCheck1 can tell new objects from
                    // ones that already existed.
                    List<McObjectId> testEntBeforeRun = Test.GetIds();
                    dataList.Clear();

                    // First call shows the raw row text; the second call further down shows the
                    // values actually typed after defaults are applied.
                    showParameters(
                        row.Value["Строка количество"],
                        row.Value["Колонка количество"],
                        row.Value["Колонка ширина"],
                        row.Value["Строка высота"],
                        row.Value["Верх.кол количество"],
                        row.Value["Ниж.кол количество"],
                        row.Value["Верх.кол высота"],
                        row.Value["Ниж.кол высота"],
                        row.Value["Наименование"]
                        );

                    //Наименование таблицы
                    String name = row.Value["Наименование"];
                    //Количество колонок
                    int columnCount = Convert.ToInt32(row.Value["Колонка количество"]);
                    //Количество строк
                    int rowCount = Convert.ToInt32(row.Value["Строка количество"]);
                    //Высота строк
                    int rowHeight = Common.setValue(rowHeightDefault, row.Value["Строка высота"]);
                    //Ширина колонки
                    int columnWidth = Common.setValue(columnWidthDefault, row.Value["Колонка ширина"]);
                    //Высота шапки (вверх)
                    int uHeaderHeight = Common.setValue(headerHeightDefault, row.Value["Верх.кол высота"]);
                    //Количество шапок (вверх)
                    int uHeaderCount = Common.setValue(headerCountDefault, row.Value["Верх.кол количество"]);
                    //Высота подвала (низ)
                    int lFooterHeight = Common.setValue(footerHeightDefault, row.Value["Ниж.кол высота"]);
                    //Количество подвалов (низ)
                    int lFooterCount = Common.setValue(footerCountDefault, row.Value["Ниж.кол количество"]);
                    
                    //ввод всех параметров
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/RichEdit20W/0/st" + name);
                    // Edit indexes do not follow the field order: column count is Edit/4 and row
                    // count Edit/5, while header count is Edit/6 and header height Edit/10.
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/4/st" + columnCount);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/5/st" + rowCount);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/8/st" + rowHeight);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/9/st" + columnWidth);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/10/st" + uHeaderHeight);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/6/st" + uHeaderCount);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/11/st" + lFooterHeight);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/7/st" + lFooterCount);
                    // The OK click comes after every field entry, so the dialog closes only once
                    // all values are set.
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>ОК/Button/0/bc0");

                    showParameters(rowCount.ToString(), columnCount.ToString(), columnWidth.ToString(), rowHeight.ToString(),
                        uHeaderCount.ToString(), lFooterCount.ToString(), uHeaderHeight.ToString(),
                        lFooterHeight.ToString(), name);

                    // After the dialog, the command expects a point on the command line; "0,0,0"
                    // plus Enter answers it.
                    dataList.Add(cStr + "0,0,0" + ENT);
                    //cmd
                    Test.ExecuteCommand("table", "", dataList);
                    // Compares the document against the snapshot for the row's expected objects.
                    testSet.handleCheck1("Объекты", row, testEntBeforeRun);
                }
                catch (Exception exc)
                {
                    // A parse failure from Convert.ToInt32 or a failure in the command lands here;
                    // the loop then moves on to the next row.
                    testSet.falseTestRun(exc);
                }
            }
            // Runs once after all rows, including skipped and failed ones.
            testSet.testCheck();
        }

		/// <summary>
		/// Same flow as the previous command, reading rows from the T_TABLE_CREATE_TABLEBYPARAMS_EX
		/// data set instead.
		/// </summary>
		[CommandMethod(T_TABLE_CREATE_TABLEBYPARAMS_EX, CommandFlags.NoCheck | CommandFlags.NoPrefix | CommandFlags.Redraw)]
		public void test_T_TABLE_CREATE_TABLEBYPARAMS_EX()
        {
            String[] items =
            {
                "Наименование", "Колонка количество", "Колонка ширина", "Строка количество", 
                "Строка высота", "Верх.кол количество", "Верх.кол высота", "Ниж.кол количество",
                "Ниж.кол высота", "Объекты"
            };
            // Replaces any test set left in the field by an earlier command run.
            testSet = new Common("Объекты", items, T_TABLE_CREATE_TABLEBYPARAMS_EX);
            List<String> dataList = testSet.DataList;
            foreach (Param row in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // A row with no column or row count is reported and skipped without touching
                    // the document or the script list.
                    if (row.Value["Колонка количество"].Length == 0 ||
                        row.Value["Строка количество"].Length == 0 ||
                        row.Value["Колонка количество"].ToString() == "0" ||
                        row.Value["Строка количество"].ToString() == "0")
                    {
                        McContext.ShowNotification("\nНет строк или колонок\n НЕ СОЗДАЛ \n");
                        continue;
                    }

                    // Snapshot of the ids present before this row's table is created.
                    List<McObjectId> testEntBeforeRun = Test.GetIds();
                    dataList.Clear();

                    showParameters(
                        row.Value["Строка количество"],
                        row.Value["Колонка количество"],
                        row.Value["Колонка ширина"],
                        row.Value["Строка высота"],
                        row.Value["Верх.кол количество"],
                        row.Value["Ниж.кол количество"],
                        row.Value["Верх.кол высота"],
                        row.Value["Ниж.кол высота"],
                        row.Value["Наименование"]
                        );

                    //Наименование таблицы
                    String name = row.Value["Наименование"];
                    //Количество колонок
                    int columnCount = Convert.ToInt32(row.Value["Колонка количество"]);
                    //Количество строк
                    int rowCount = Convert.ToInt32(row.Value["Строка количество"]);
                    //Высота строк
                    int rowHeight = Common.setValue(rowHeightDefault, row.Value["Строка высота"]);
                    //Ширина колонки
                    int columnWidth = Common.setValue(columnWidthDefault, row.Value["Колонка ширина"]);
                    //Высота шапки (вверх)
                    int uHeaderHeight = Common.setValue(headerHeightDefault, row.Value["Верх.кол высота"]);
                    //Количество шапок (вверх)
                    int uHeaderCount = Common.setValue(headerCountDefault, row.Value["Верх.кол количество"]);
                    //Высота подвала (низ)
                    int lFooterHeight = Common.setValue(footerHeightDefault, row.Value["Ниж.кол высота"]);
                    //Количество подвалов (низ)
                    int lFooterCount = Common.setValue(footerCountDefault, row.Value["Ниж.кол количество"]);
                    
                    //ввод всех параметров
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/RichEdit20W/0/st" + name);
                    // Each entry names the dialog window, the control class and its index, then
                    // the text to type; numbers are typed in their int form after conversion.
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/4/st" + columnCount);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/5/st" + rowCount);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/8/st" + rowHeight);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/9/st" + columnWidth);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/10/st" + uHeaderHeight);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/6/st" + uHeaderCount);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/11/st" + lFooterHeight);
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>/Edit/7/st" + lFooterCount);
                    // Confirms the dialog; entries after this line go to the command line.
                    dataList.Add(wStr + "Создание таблицы/#32770/0/go>ОК/Button/0/bc0");

                    showParameters(rowCount.ToString(), columnCount.ToString(), columnWidth.ToString(), rowHeight.ToString(),
                        uHeaderCount.ToString(), lFooterCount.ToString(), uHeaderHeight.ToString(),
                        lFooterHeight.ToString(), name);

                    // The only command-line answer in the script; any further prompt is left
                    // without input.
                    dataList.Add(cStr + "0,0,0" + ENT);
                    //cmd
                    Test.ExecuteCommand("table", "", dataList);
                    // Checks this row's result against the snapshot taken before the command.
                    testSet.handleCheck1("Объекты", row, testEntBeforeRun);
                }
                catch (Exception exc)
                {
                    // Records the failure and continues, so one bad row does not stop the data
                    // set.
                    testSet.falseTestRun(exc);
                }
            }
            // Final verdict for the whole data set, issued after the loop ends.
            testSet.testCheck();
        }
    }
}

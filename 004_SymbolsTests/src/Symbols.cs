/*
 * Registers a set of test commands, each of which runs the rows of a data set and creates one kind
 * of drawing symbol per row. The symbols come in three families. The plain-named methods pass an
 * option string to McContext.TestExecuteCommand. The _MCAD methods build Pelvira.Symbols objects
 * in code. The _EX methods replay a scripted list of input entries through
 * TestTool.Test.ExecuteCommand. Every method rebinds the shared testSet to a new Common built from
 * its own column headers, then calls showRow for each TestTool.Param row. Most rows snapshot the
 * current ids with TestTool.Test.GetIds before creating anything, so a handleCheck* call can be
 * given that snapshot afterwards. Exceptions are caught per row and reported through falseTestRun,
 * and testCheck runs once after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using TestTool;

namespace SymbolsTests
{
    /// <summary>
    /// Holds only constant command names, scripted-input tokens and the current Common instance;
    /// every public method is a separate registered command.
    /// </summary>
    class Symbols
    {
        /// <summary>
        /// Names of the seven tests that drive the real symbol commands through an option string.
        /// Each constant serves both as the CommandMethod name and as the third argument to the
        /// Common constructor.
        /// </summary>
        const string T_SYMBOLS_CREATE_FILL = "T_SYMBOLS_CREATE_FILL";
        const string T_SYMBOLS_CREATE_HOLECHART = "T_SYMBOLS_CREATE_HOLECHART";
        const string T_SYMBOLS_CREATE_GRAD = "T_SYMBOLS_CREATE_GRAD";
        const string T_SYMBOLS_CREATE_TOL = "T_SYMBOLS_CREATE_TOL";
        const string T_SYMBOLS_CREATE_DATID = "T_SYMBOLS_CREATE_DATID";
        const string T_SYMBOLS_CREATE_POS = "T_SYMBOLS_CREATE_POS";
        const string T_SYMBOLS_CREATE_MARK = "T_SYMBOLS_CREATE_MARK";

        /// <summary>
        /// _MCAD names: the same seven symbol kinds, created through Pelvira.Symbols classes rather
        /// than through the interactive command.
        /// </summary>
        const string T_SYMBOLS_CREATE_FILL_MCAD = "T_SYMBOLS_CREATE_FILL_MCAD";
        const string T_SYMBOLS_CREATE_HOLECHART_MCAD = "T_SYMBOLS_CREATE_HOLECHART_MCAD";
        const string T_SYMBOLS_CREATE_GRAD_MCAD = "T_SYMBOLS_CREATE_GRAD_MCAD";
        const string T_SYMBOLS_CREATE_TOL_MCAD = "T_SYMBOLS_CREATE_TOL_MCAD";
        const string T_SYMBOLS_CREATE_DATID_MCAD = "T_SYMBOLS_CREATE_DATID_MCAD";
        const string T_SYMBOLS_CREATE_POS_MCAD = "T_SYMBOLS_CREATE_POS_MCAD";
        const string T_SYMBOLS_CREATE_MARK_MCAD = "T_SYMBOLS_CREATE_MARK_MCAD";

        /// <summary>
        /// _EX names: the same seven symbol kinds, created by replaying a list of entries through
        /// TestTool.Test.ExecuteCommand.
        /// </summary>
        const string T_SYMBOLS_CREATE_FILL_EX = "T_SYMBOLS_CREATE_FILL_EX";
        const string T_SYMBOLS_CREATE_HOLECHART_EX = "T_SYMBOLS_CREATE_HOLECHART_EX";
        const string T_SYMBOLS_CREATE_GRAD_EX = "T_SYMBOLS_CREATE_GRAD_EX";
        const string T_SYMBOLS_CREATE_TOL_EX = "T_SYMBOLS_CREATE_TOL_EX";
        const string T_SYMBOLS_CREATE_DATID_EX = "T_SYMBOLS_CREATE_DATID_EX";
        const string T_SYMBOLS_CREATE_POS_EX = "T_SYMBOLS_CREATE_POS_EX";
        const string T_SYMBOLS_CREATE_MARK_EX = "T_SYMBOLS_CREATE_MARK_EX";

        /// <summary>
        /// Key tokens appended to scripted entries. ENT follows a typed value or stands alone to
        /// finish input. LEFT is appended to the second copy of each world-position entry.
        /// </summary>
        const string ENT = "{ENTER}";
        const string LEFT = "{Left}";
        const string ESC = "{ESC}";
        /// <summary>
        /// Every entry the _EX methods add to a data list starts with one of these three prefixes,
        /// followed by a point, a key token or a dialog control path.
        /// </summary>
        const string cStr = "c ";
        const string wStr = "w ";
        const string sStr = "s ";

        /// <summary>
        /// Shared by all commands. Each method replaces it at its start, so showRow, falseTestRun,
        /// testCheck and the handleCheck* calls act on the Common of whichever command ran last.
        /// </summary>
        Common testSet;

        /// <summary>
        /// Only prints the numbered names of the seven base tests as notifications; it neither
        /// builds a Common nor runs any row.
        /// </summary>
        [CommandMethod("T_SYMBOLS_CREATE", CommandFlags.NoOem | CommandFlags.Session)]
        public void test000()
        {
            McContext.ShowNotification("001 T_SYMBOLS_CREATE_FILL - Нет. ");
            McContext.ShowNotification("002 T_SYMBOLS_CREATE_HOLECHART - Нет. ");
            McContext.ShowNotification("003 T_SYMBOLS_CREATE_GRAD - Нет. ");
            McContext.ShowNotification("004 T_SYMBOLS_CREATE_TOL - Нет. ");
            McContext.ShowNotification("005 T_SYMBOLS_CREATE_DATID - Нет. ");
            McContext.ShowNotification("006 T_SYMBOLS_CREATE_POS - Нет. ");
            McContext.ShowNotification("007 T_SYMBOLS_CREATE_MARK - Нет. ");
        }

        /// <summary>
        /// Runs mcfill on the objects listed in the 'Окружности' column and confirms its dialog
        /// with IDOK. No id snapshot or handleCheck call follows, so here a row reaches
        /// falseTestRun only through an exception.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_FILL, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_FILL()
        {
            // Column names given to Common. Every key this method reads through param.Value is in
            // this array.
            string[] header = { "Окружности", "Номер", "Описание", "Стандарт", "Шероховатость", "Шаг резьбы", "Представление", "Сектора", "Обозначение центра", "Объекты", "Количество объектов", "Образец", "Примечание" };
            // The first argument, "Объекты", is the same column name that the other methods pass
            // to their handleCheck* calls.
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_FILL);

            foreach (TestTool.Param param in testSet.List)
            {
                // showRow is called outside the try, so an exception from it ends the whole
                // command instead of being recorded for this row.
                testSet.showRow();
                try
                {
                    // All four columns must be non-empty, otherwise the row only shows a
                    // notification. Of the four, only 'Окружности' feeds the option string.
                    if (param.Value["Окружности"].Length != 0 && param.Value["Представление"].Length != 0
                        && param.Value["Сектора"].Length != 0 && param.Value["Обозначение центра"].Length != 0)
                    {
                        string coord = "";
                        // Example: 'Окружности' = "2A;2B" gives arr {"2A","2B"}. The loop then
                        // builds " OBJSET=2A,2B," and the Remove below cuts the final comma.
                        string[] arr = param.Value["Окружности"].Split(';');
                        coord += " OBJSET=";
                        for (int i = 0; i < arr.Length; i++)
                        {
                            coord += arr[i] + ",";
                        }
                        // Split returns at least one element, so the loop always appended at least
                        // one comma and LastIndexOf cannot return -1 here.
                        coord = coord.Remove(coord.LastIndexOf(','));
                        // Sends WM_COMMAND with IDOK to the command's dialog after the object set
                        // has been given.
                        coord += " WM=DLG,WM_COMMAND,IDOK";
                        // Shows the exact command name and options before they are executed.
                        McContext.ShowNotification("mcfill "+coord);
                        McContext.TestExecuteCommand("mcfill", coord);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны данные");
                    }
                }
                catch (Exception err)
                {
                    // Any failure in this row, whether parsing, object lookup or the command
                    // itself, is passed to falseTestRun, and the loop continues with the next row.
                    testSet.falseTestRun(err);
                }
            }
            // Called once, after every row has been attempted.
            testSet.testCheck();
        }

        /// <summary>
        /// Runs mcholechart with an origin point, the rotation-angle column, the hole object and an
        /// IDOK token. It then checks the new coordinate-system object against the row.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_HOLECHART, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_HOLECHART()
        {
            string[] header = { "Начало координат", "Угол поворота(град)", "Отверстия", "Декартова/Скалярная", "Имя", "Нумеровать отверстия", 
                                  "Перечень координат", "Таблица отверстий", "Таблица обозначений", "Объекты", "Количество объектов", "Образец", "Примечание"};
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_HOLECHART);

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Only the origin column is required. The angle and hole columns are inserted
                    // into the options as they stand, even when blank.
                    if (param.Value["Начало координат"].Length != 0)
                    {
                        // Ids present before the command. handleCheckCoordSystem receives this
                        // snapshot after the command has run.
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        string options = "";
                        // Example: origin "0,0,0", angle "30" and holes "2A" give " PT=0,0,0
                        // NUM=30 OBJ=2A WM=DLG,WM_COMMAND,IDOK".
                        options += " PT=" + param.Value["Начало координат"];
                        options += " NUM=" + param.Value["Угол поворота(град)"];
                        options += " OBJ=" + param.Value["Отверстия"];
                        options += " WM=DLG,WM_COMMAND,IDOK";
                        bool perechen = false;
                        // Only the exact text "1" turns it on. Blank or any other value leaves it
                        // off.
                        if (param.Value["Перечень координат"] == "1") perechen = true;
                        if (perechen)
                        {
                            // The extra point is appended after the IDOK token, so it comes after
                            // the dialog has been confirmed in the option sequence.
                            options += " PT=0,0,0";
                        }
                        McContext.ShowNotification("mcholechart "+options);
                        McContext.TestExecuteCommand("mcholechart", options);
                        testSet.handleCheckCoordSystem("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты начала");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Creates a symbol with mcgrad from three points, checks it, then opens it with the edit
        /// command to set leader text and view through dialog messages.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_GRAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_GRAD()
        {
            string[] header = { "Точка вставки", "Угол", "Положение текста", "Обозначение уклона", "Представление", "Текст на полке", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_GRAD);

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // The text position and insertion point are required. The 'Угол' column is not
                    // checked, although it is read as a point below.
                    if (param.Value["Положение текста"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        string options = "";
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        // Point3d coordinates are formatted with the current culture. Replacing
                        // ',' with '.' keeps commas free to separate coordinates. Example: (12.5,
                        // 3, 0) in a comma-decimal culture becomes "12,5", so the token becomes
                        // "pt=12.5,3,0".
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += "pt=" + pnt + " ";
                        // The 'Угол' column is turned into a point as well and supplies the second
                        // pt token.
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Угол"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += "pt=" + pnt + " ";
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Положение текста"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += "pt=" + pnt + " ";
                        // An empty OPT= token follows the three points.
                        options += " OPT=";
                        McContext.ShowNotification("mcgrad " + options);
                        McContext.TestExecuteCommand("mcgrad", options);
                        // The check runs straight after creation and before the edit below, so it
                        // sees the object as mcgrad left it.
                        testSet.handleCheckCone("Объекты", param, mcObjectIds);
                        // Second option string, this time for the edit command. It is built before
                        // the entity is selected but sent only after selection.
                        options = "";
                        options += " WM=DLG/0x1BA4/0xE802,0x402,0xE294,0 ";
                        // The 'Текст на полке' value is placed inside double quotes as the
                        // WM_SETTEXT text.
                        options += " WM=DLG/0x2D03,WM_SETTEXT,0,\"" + param.Value["Текст на полке"] + "\" ";
                        // View values are multiples of 16 mapped to combo index value/16, so "48"
                        // gives CB_SETCURSEL,3. Any other value, including blank, adds no
                        // selection token.
                        switch (param.Value["Представление"])
                        {
                            case "0": options += " WM=DLG/0x1B9D,CB_SETCURSEL,0 "; break;
                            case "16": options += " WM=DLG/0x1B9D,CB_SETCURSEL,1 "; break;
                            case "32": options += " WM=DLG/0x1B9D,CB_SETCURSEL,2 "; break;
                            case "48": options += " WM=DLG/0x1B9D,CB_SETCURSEL,3 "; break;
                            case "64": options += " WM=DLG/0x1B9D,CB_SETCURSEL,4 "; break;
                            case "80": options += " WM=DLG/0x1B9D,CB_SETCURSEL,5 "; break;
                        }
                        options += " WM=DLG,WM_COMMAND,IDOK";
                        // GetIds is called with the earlier snapshot, and its first entry is taken
                        // as the symbol to edit. An empty result makes ids[0] throw
                        // ArgumentOutOfRangeException, which the catch reports.
                        List<McObjectId> ids = TestTool.Test.GetIds(mcObjectIds);
                        McDbEntity dbobj = ids[0].GetObjectOfType<McDbEntity>();
                        // The entity is both added to the selection and set as the selection
                        // before edit runs, so edit starts with it selected.
                        McObjectManager.SelectionSet.AddToSelection(dbobj.ID);
                        McObjectManager.SelectionSet.SetSelection(dbobj.ID);
                        McContext.ShowNotification("edit " + options);
                        McContext.TestExecuteCommand("edit", options);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Runs mctol through the points of the 'Траектория' column. There is no emptiness guard,
        /// so every row runs the command.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_TOL, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_TOL()
        {
            string[] header = { "Траектория", "Стороны/Углы", "Допуск/База", "Линии выноски", "Значение1", "Значение2", "Значение3", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_TOL);

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                    string options = "";
                    // Points are separated by ';'. A blank column still yields one empty string,
                    // which is passed to getPositionFromPoint.
                    foreach (string point in param.Value["Траектория"].Split(';'))
                    {
                        Point3d pt = TestTool.Test.getPositionFromPoint(point);
                        // Same culture handling as elsewhere: the decimal comma becomes '.' so
                        // commas only separate X, Y and Z.
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += " pt=" + pnt + " ";
                    }
                    // An empty OPT= token follows, then IDOK for the dialog.
                    options += " OPT=";
                    options += " WM=DLG,WM_COMMAND,IDOK";
                    McContext.ShowNotification("mctol " + options);
                    McContext.TestExecuteCommand("mctol", options);
                    // The snapshot taken before mctol is what handleCheck1 compares against.
                    testSet.handleCheck1("Объекты", param, mcObjectIds);
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Runs mcdatid with an insertion point and a sign position. Unlike the other option
        /// strings, it has neither an OPT= nor an IDOK token.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_DATID, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_DATID()
        {
            string[] header = { "Точка вставки", "Положение знака", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_DATID);

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Both point columns must be non-empty, otherwise the row only shows a
                    // notification.
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение знака"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        string options = "";
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        // The first token has no leading space, so two points give "pt=1,2,0
                        // pt=5,6,0 ".
                        options += "pt=" + pnt + " ";
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Положение знака"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += "pt=" + pnt + " ";
                        McContext.ShowNotification("mcdatid " + options);
                        McContext.TestExecuteCommand("mcdatid", options);
                        // Checked with handleCheckDatum against the snapshot taken just before
                        // mcdatid.
                        testSet.handleCheckDatum("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Creates a symbol with mcpos, checks it, then selects it and runs edit to set its text
        /// and arrow type. The command is registered with UsePickSet in addition to the usual
        /// flags.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_POS, CommandFlags.NoOem | CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_POS()
        {
            string[] header = { "Точка вставки", "Положение текста", "Текст", "Стрелка", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_POS);

             foreach (TestTool.Param param in testSet.List)
             {
                 testSet.showRow();
                 try
                 {
                     // Both point columns are required. 'Текст' and 'Стрелка' are used as given,
                     // even when blank.
                     if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение текста"].Length != 0)
                     {
                         List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                         string options = "";
                         Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                         string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                         // Each point becomes " pt=x,y,z ", with decimal commas turned into '.'.
                         options += " pt=" + pnt + " ";
                         pt = TestTool.Test.getPositionFromPoint(param.Value["Положение текста"]);
                         pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                         options += " pt=" + pnt + " ";
                         options += " OPT=";
                         McContext.ShowNotification("mcpos " + options);
                         McContext.TestExecuteCommand("mcpos", options);
                         // The check runs before the edit, so it covers the object as mcpos
                         // created it.
                         testSet.handleCheck1("Объекты", param, mcObjectIds);
                         // The first id returned for the earlier snapshot is selected for the
                         // edit. An empty list throws in ids[0] and fails the row.
                         List<McObjectId> ids = TestTool.Test.GetIds(mcObjectIds);
                         McDbEntity dbobj = ids[0].GetObjectOfType<McDbEntity>();
                         McObjectManager.SelectionSet.AddToSelection(dbobj.ID);
                         McObjectManager.SelectionSet.SetSelection(dbobj.ID);
                         options = "";
                         // The 'Текст' value goes into the dialog inside double quotes through
                         // WM_SETTEXT.
                         options += " WM=DLG/0x1B58,WM_SETTEXT,0,\"" + param.Value["Текст"] + "\" ";
                         // "0" to "5" each send a different WM_COMMAND id to the same dialog
                         // control. Any other value adds no token.
                         switch (param.Value["Стрелка"])
                         {
                             case "0": options += "WM=DLG/0x1BAF,WM_COMMAND,0x3CF4,0 "; break;
                             case "1": options += "WM=DLG/0x1BAF,WM_COMMAND,0x3BAA,0 "; break;
                             case "2": options += "WM=DLG/0x1BAF,WM_COMMAND,0x3CF0,0 "; break;
                             case "3": options += "WM=DLG/0x1BAF,WM_COMMAND,0x3BAC,0 "; break;
                             case "4": options += "WM=DLG/0x1BAF,WM_COMMAND,0x3CF1,0 "; break;
                             case "5": options += "WM=DLG/0x1BAF,WM_COMMAND,0x3CF2,0 "; break;
                         }
                         // IDOK closes the dialog once the text and arrow messages are in the
                         // option string.
                         options += " WM=DLG,WM_COMMAND,IDOK ";
                         McContext.ShowNotification("edit " + options);
                         McContext.TestExecuteCommand("edit", options);
                     }
                     else
                     {
                         McContext.ShowNotification("Не указаны точки вставки");
                     }
                 }
                 catch (Exception err)
                 {
                     testSet.falseTestRun(err);
                 }
             }
 
            testSet.testCheck();
        }

        /// <summary>
        /// Runs mcmark with two points, optional flag tokens and two combo selections, then checks
        /// the result with handleCheck1.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_MARK, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_MARK()
        {
            string[] header = { "Точка вставки", "Положение знака", "Маркирование/Клеймение", "Стрелка/Точка", "Содержание", "Способ нанесения", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_MARK);

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение знака"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        string options = "";
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += " pt=" + pnt + " ";
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Положение знака"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        options += " pt=" + pnt + " ";
                        // Each of these two flags adds its token only for the exact text "1". The
                        // two tokens differ only in their third field.
                        if (param.Value["Стрелка/Точка"] == "1")
                        {
                            options += " WM=DLG/0x8CA0,0x402,0x9C7D,1 ";
                        }
                        if (param.Value["Маркирование/Клеймение"] == "1")
                        {
                            options += " WM=DLG/0x8CA0,0x402,0x808A,1 ";
                        }
                        // 'Содержание' and 'Способ нанесения' are appended unchanged as
                        // CB_SETCURSEL indices, so they need to be integer text for a meaningful
                        // selection.
                        options += " WM=DLG/0x17FD,CB_SETCURSEL," + param.Value["Содержание"];
                        options += " WM=DLG/0x17FD,CB_SETCURSEL," + param.Value["Способ нанесения"];
                        // IDOK is sent last, after all selection messages.
                        options += " WM=DLG,WM_COMMAND,IDOK";
                        McContext.ShowNotification("mcmark " + options);
                        McContext.TestExecuteCommand("mcmark", options);
                        testSet.handleCheck1("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Builds one McHoleFill per circle handle in code. It copies each circle's radius and
        /// centre from its property list and checks after each addition, instead of running mcfill.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_FILL_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_VIEWS_CREATE_FILL_MCAD()
        {
            string[] header = { "Окружности", "Номер", "Описание", "Стандарт", "Шероховатость", "Шаг резьбы", "Представление", "Сектора", "Обозначение центра", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_FILL_MCAD);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    // Same four required columns as the plain fill test. Here 'Сектора' and
                    // 'Представление' are parsed as integer bit masks.
                    if (param.Value["Окружности"].Length != 0 && param.Value["Представление"].Length != 0
                        && param.Value["Сектора"].Length != 0 && param.Value["Обозначение центра"].Length != 0)
                    {
                        // Snapshot of the existing ids. It is taken once per row and reused for
                        // every circle check below.
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        // Each ';'-separated entry is a handle string. strHandleToLong turns it
                        // into a long, which McObjectId.FromHandle resolves further down.
                        string[] arr = param.Value["Окружности"].Split(';');
                        long[] cir = new long[arr.Length];
                        for (int i = 0; i < cir.Length; i++)
                        {
                            cir[i] = TestTool.Test.strHandleToLong(arr[i]);
                        }
                        // Optional text columns below default to an empty string when blank.
                        string number = "";
                        if (param.Value["Номер"].Length != 0)
                        {
                            number = param.Value["Номер"];
                        }
                        string description = "";
                        if (param.Value["Описание"].Length != 0)
                        {
                            description = param.Value["Описание"];
                        }
                        string standard = "";
                        if (param.Value["Стандарт"].Length != 0)
                        {
                            standard = param.Value["Стандарт"];
                        }
                        string roughness = "";
                        if (param.Value["Шероховатость"].Length != 0)
                        {
                            roughness = param.Value["Шероховатость"];
                        }
                        // A blank 'Шаг резьбы' leaves 0. Otherwise double.Parse uses the current
                        // culture, so the decimal separator in the data must match it or
                        // FormatException fails the row.
                        double threadRadius = 0;
                        if (param.Value["Шаг резьбы"].Length != 0)
                        {
                            threadRadius = double.Parse(param.Value["Шаг резьбы"]);
                        }
                        // Both values must be integer text, since Int32.Parse throws
                        // FormatException otherwise and the row fails in the catch.
                        int showParam = Int32.Parse(param.Value["Сектора"]);
                        int view = Int32.Parse(param.Value["Представление"]);
                        // 0 is the fallback centre mark. A non-blank value is cast to the enum
                        // without range checking, so integers outside its named members pass
                        // through unchanged.
                        Pelvira.Symbols.McHoleFill.CenterMarkName cm = 0;
                        if (param.Value["Обозначение центра"].Length != 0)
                        {
                            cm = (Pelvira.Symbols.McHoleFill.CenterMarkName)Int32.Parse(param.Value["Обозначение центра"]);
                        }
                        for (int i = 0; i < cir.Length; i++)
                        {
                            // A new McHoleFill per circle. All circles in one row share the same
                            // number, description, standard, roughness, thread value and centre
                            // mark.
                            Pelvira.Symbols.McHoleFill hf = new Pelvira.Symbols.McHoleFill();
                            hf.CenterMark = cm;
                            hf.Description = description;
                            hf.Number = number;
                            hf.Roughness = roughness;
                            hf.StandardName = standard;
                            hf.ThreadRadiusInc = threadRadius;
                            McObjectId circleid = McObjectId.FromHandle(cir[i]);
                            McDbEntity circle = circleid.GetObject().Cast<McDbEntity>();
                            // Radius and the three centre coordinates are read as property objects
                            // from the circle and converted through ToString and double.Parse,
                            // both using the current culture.
                            double radius = double.Parse(circle.ObjectProperties.GetProperty("Radius").GetValue().ToString());
                            hf.Radius = radius;
                            double xc = double.Parse(circle.ObjectProperties.GetProperty("Center X").GetValue().ToString());
                            double yc = double.Parse(circle.ObjectProperties.GetProperty("Center Y").GetValue().ToString());
                            double zc = double.Parse(circle.ObjectProperties.GetProperty("Center Z").GetValue().ToString());
                            hf.Center = new Point3d(xc, yc, zc);
                            // Bits 0 to 3 of showParam switch on HF1 to HF4. Example: 5 → 5/1%2=1
                            // sets HF1, 5/2%2=0, 5/4%2=1 sets HF3, 5/8%2=0. These four are only
                            // ever set to true, so a 0 bit leaves the new object's own value. A
                            // negative mask sets none.
                            if ((showParam / 1) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HF1").SetValue(true);
                            if ((showParam / 2) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HF2").SetValue(true);
                            if ((showParam / 4) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HF3").SetValue(true);
                            if ((showParam / 8) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HF4").SetValue(true);

                            // The five view flags are first forced off, so the bits of
                            // 'Представление' alone decide which of them end up on.
                            hf.DbEntity.ObjectProperties.GetProperty("HFShowHole").SetValue(false);
                            hf.DbEntity.ObjectProperties.GetProperty("HFShowText").SetValue(false);
                            hf.DbEntity.ObjectProperties.GetProperty("HFAxes").SetValue(false);
                            hf.DbEntity.ObjectProperties.GetProperty("HFThread").SetValue(false);
                            hf.DbEntity.ObjectProperties.GetProperty("HFDiamDimension").SetValue(false);
                            // Bits 0 to 4 of view map to HFShowHole, HFShowText, HFAxes, HFThread
                            // and HFDiamDimension. Example: 18 → 18/2%2=1 turns on HFShowText and
                            // 18/16%2=1 turns on HFDiamDimension; 18/1, 18/4 and 18/8 give 0. Bits
                            // from 32 upward have no effect.
                            if ((view / 1) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HFShowHole").SetValue(true);
                            if ((view / 2) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HFShowText").SetValue(true);
                            if ((view / 4) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HFAxes").SetValue(true);
                            if ((view / 8) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HFThread").SetValue(true);
                            if ((view / 16) % 2 == 1) hf.DbEntity.ObjectProperties.GetProperty("HFDiamDimension").SetValue(true);
                            // The fill is fully configured before Common.addObject receives its
                            // DbEntity.
                            Common.addObject(hf.DbEntity);
                            // This call sits inside the circle loop and uses the same snapshot. A
                            // row with two circles is therefore checked twice, the second time
                            // after both fills have been added.
                            testSet.handleCheckFull("Объекты", param, mcObjectIds);
                        }
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны данные");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Builds an McCoordSystem in code from the row's origin, angle, name and table flags, adds
        /// it, and checks it with handleCheckCoordSystem.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_HOLECHART_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_HOLECHART_MCAD()
        {
            string[] header = { "Начало координат", "Угол поворота(град)", "Отверстия", "Декартова/Скалярная", "Имя", "Нумеровать отверстия", 
                                  "Перечень координат", "Таблица отверстий", "Таблица обозначений", "Объекты"};
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_HOLECHART_MCAD);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Начало координат"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        // The origin column is split on ',' and turned into a Point3d by
                        // Common.setPoint.
                        string[] arr = param.Value["Начало координат"].Split(',');
                        Point3d origin = Common.setPoint(arr);
                        string name = "";
                        if (param.Value["Имя"].Length != 0)
                        {
                            name = param.Value["Имя"];
                        }
                        double angle = 0;
                        if (param.Value["Угол поворота(град)"].Length != 0)
                        {
                            // A blank angle leaves 0 degrees. Otherwise double.Parse follows the
                            // current culture.
                            angle = double.Parse(param.Value["Угол поворота(град)"]);
                        }
                        bool cartesian = false;
                        // Each boolean column counts as set only when its text is exactly "1".
                        if (param.Value["Декартова/Скалярная"] == "1") cartesian = true;
                        bool chart = false;
                        if (param.Value["Таблица обозначений"] == "1") chart = true;
                        bool table = false;
                        if (param.Value["Таблица отверстий"] == "1") table = true;
                        bool coords = false;
                        if (param.Value["Перечень координат"] == "1") coords = true;
                        bool numbers = false;
                        if (param.Value["Нумеровать отверстия"] == "1") numbers = true;
                        // The 'Отверстия' column holds a handle string, which is converted to a
                        // long, resolved to an McObjectId and opened as an McDbEntity.
                        long hole = TestTool.Test.strHandleToLong(param.Value["Отверстия"]);
                        McObjectId holeid = McObjectId.FromHandle(hole);
                        McDbEntity holeChart = holeid.GetObject().Cast<McDbEntity>();
                        Pelvira.Symbols.McCoordSystem cs = new Pelvira.Symbols.McCoordSystem();
                        cs.Cartesian = cartesian;
                        cs.Angle = angle;
                        cs.Name = name;
                        cs.Origin = origin;
                        // Both display flags are switched on for every row, whatever its columns
                        // say.
                        cs.ShowCoordSystem = true;
                        cs.ShowOriginIndicator = true;
                        // Hole numbering and the three tables are applied in a fixed order
                        // (numbering, designation table, hole table, list of coordinates), each
                        // only when its column is "1".
                        if (numbers) cs.NumberHoles(true);
                        if (chart) { cs.CreateTable(Pelvira.Symbols.McCoordSystem.TableTypes.kttDesignationTable); }
                        if (table) { cs.CreateTable(Pelvira.Symbols.McCoordSystem.TableTypes.kttHoleTable); }
                        if (coords) { cs.CreateTable(Pelvira.Symbols.McCoordSystem.TableTypes.kttListOfCoordinates); }
                        // All properties and tables are set on cs before its DbEntity is added.
                        Common.addObject(cs.DbEntity);
                        testSet.handleCheckCoordSystem("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты начала");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Builds an McConeAngle in code from the row's points and options, adds it, and checks it
        /// with handleCheckCone.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_GRAD_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_GRAD_MCAD()
        {
            string[] header = { "Точка вставки", "Угол", "Положение текста", "Обозначение уклона", "Представление", "Текст на полке", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_GRAD_MCAD);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Положение текста"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        // The text position and insertion point both go through
                        // getPositionFromPoint, like the plain test.
                        Point3d textPos = TestTool.Test.getPositionFromPoint(param.Value["Положение текста"]);
                        Point3d positionPoint = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        double angleRadian = TestTool.Test.DegreeToRadian(0);
                        Point3d fromPoint = TestTool.Test.getPositionFromPoint(param.Value["Угол"]);
                        // Direction takes the 'Угол' point's X and Y as a vector from the origin
                        // and drops Z. For example, a point (10,5,3) gives (10,5,0). It is not
                        // made relative to the insertion point.
                        Vector3d vec = new Vector3d(fromPoint.X, fromPoint.Y, 0);
                        bool leader = false;
                        // In this method 'Текст на полке' is a flag: only "1" turns the leader on.
                        if (param.Value["Текст на полке"] == "1") leader = true;
                        // A blank 'Обозначение уклона' keeps ConeType 0. Otherwise the integer is
                        // cast to the enum without range checking.
                        Pelvira.Symbols.McConeAngle.ConeType coneType = 0;
                        if (param.Value["Обозначение уклона"].Length != 0)
                        {
                            coneType = (Pelvira.Symbols.McConeAngle.ConeType)int.Parse(param.Value["Обозначение уклона"]);
                        }
                        // The default view combines cvSymbolRight and cvPointTextBottom. A
                        // non-blank 'Представление' replaces the whole value with its parsed
                        // integer rather than adding bits to the default.
                        Pelvira.Symbols.McConeAngle.ConeView coneView = Pelvira.Symbols.McConeAngle.ConeView.cvSymbolRight|Pelvira.Symbols.McConeAngle.ConeView.cvPointTextBottom;
                        if (param.Value["Представление"].Length != 0)
                        {
                            coneView = (Pelvira.Symbols.McConeAngle.ConeView)int.Parse(param.Value["Представление"]);
                        }
                        Pelvira.Symbols.McConeAngle cone = new Pelvira.Symbols.McConeAngle();
                        cone.Direction = vec;
                        cone.Leader = leader;
                        cone.TextPos = textPos;
                        cone.Position = positionPoint;
                        cone.Type = coneType;
                        cone.View = coneView;
                        cone.RightToLeft = false;
                        // All cone properties are assigned before the DbEntity is added and
                        // checked.
                        Common.addObject(cone.DbEntity);
                        testSet.handleCheckCone("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Builds an McTolerance at the origin with fixed upper text, optional leader segments and
        /// three values taken from the row, then adds it.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_TOL_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_TOL_MCAD()
        {
            string[] header = { "Траектория", "Стороны/Углы", "Допуск/База", "Линии выноски", "Значение1", "Значение2", "Значение3", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_TOL_MCAD);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    Pelvira.Symbols.McTolerance tol = new Pelvira.Symbols.McTolerance();
                    tol.Origin = new Point3d(0, 0, 0);
                    tol.UpperText = "uppertext";
                    // The leader object is read from tol once, and every segment below is added to
                    // it.
                    Pelvira.Symbols.McBaseLeader leader = tol.Leader;
                    // Trim keeps a column of only spaces from adding a leader. Otherwise the
                    // points are separated by '#', each is parsed by PointFromStr and joined to
                    // tol.Origin by AddSegment.
                    if (param.Value["Линии выноски"].Trim() != "")
                    {
                        string[] arrLeader = param.Value["Линии выноски"].Split('#');
                        foreach (string pnt in arrLeader)
                        {
                            Pelvira.Symbols.McBLSegment seg = leader.AddSegment(TestTool.Test.PointFromStr(pnt), tol.Origin);
                        }
                    }
                    // The three 'Значение' columns are copied as text into Unit1, Unit2 and Unit3,
                    // blank or not.
                    tol.Unit1.Value = param.Value["Значение1"];
                    tol.Unit2.Value = param.Value["Значение2"];
                    tol.Unit3.Value = param.Value["Значение3"];
                    Common.addObject(tol.DbEntity);
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Builds an McDatumIdentifier in code from two row points, adds it, and checks it with
        /// handleCheckDatum.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_DATID_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_DATID_MCAD()
        {
            string[] header = { "Точка вставки", "Положение знака", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_DATID_MCAD);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение знака"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        Pelvira.Symbols.McDatumIdentifier dat = new Pelvira.Symbols.McDatumIdentifier();
                        // ObjectPoint and MiddlePoint both come from 'Точка вставки', so the two
                        // coincide for every row.
                        dat.ObjectPoint = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        dat.MiddlePoint = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        dat.SignPoint = TestTool.Test.getPositionFromPoint(param.Value["Положение знака"]);
                        Common.addObject(dat.DbEntity);
                        testSet.handleCheckDatum("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Parses the insertion and text points and creates an McArrow whose Type is cast from the
        /// 'Стрелка' column.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_POS_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_POS_MCAD()
        {
            string[] header = { "Точка вставки", "Положение текста", "Текст", "Стрелка", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_POS_MCAD);
            List<string> dataList = testSet.DataList;

             foreach (TestTool.Param param in testSet.List)
             {
                 testSet.showRow();
                 try
                 {
                     // Point columns are split on ',' and passed to Common.setPoint here, unlike
                     // the getPositionFromPoint calls in most other tests.
                     string[] arrPnt = param.Value["Точка вставки"].Split(',');
                     Point3d start = Common.setPoint(arrPnt);
                     arrPnt = param.Value["Положение текста"].Split(',');
                     Point3d textPos = Common.setPoint(arrPnt);
                     Pelvira.Symbols.McArrow pos = new Pelvira.Symbols.McArrow();
                     // int.Parse throws FormatException for a blank or non-numeric 'Стрелка',
                     // which falseTestRun receives. A parsed integer is cast to
                     // Pelvira.Geometry.Arrows without range checking.
                     pos.Type = (Pelvira.Geometry.Arrows)int.Parse(param.Value["Стрелка"]);
                 }
                 catch (Exception err)
                 {
                     testSet.falseTestRun(err);
                 }
             }
            testSet.testCheck();
        }

        /// <summary>
        /// Builds an McMark in code with a one-segment leader from the insertion point to the sign
        /// position, adds it, and checks it with handleCheck1.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_MARK_MCAD, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void TEST_SYMBOLS_CREATE_MARK_MCAD()
        {
            string[] header = { "Точка вставки", "Положение знака", "Маркирование/Клеймение", "Стрелка/Точка", "Содержание", "Способ нанесения", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_MARK_MCAD);

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение знака"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        string[] arrPnt = param.Value["Точка вставки"].Split(',');
                        // Both positions used for the mark come from getPositionFromPoint.
                        Point3d place = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        arrPnt = param.Value["Положение знака"].Split(',');
                        Point3d signPos = TestTool.Test.getPositionFromPoint(param.Value["Положение знака"]);
                        bool arrow = false;
                        // The two flag columns read "1" in opposite senses. 'Стрелка/Точка' = "1"
                        // sets Point to true, while 'Маркирование/Клеймение' = "1" sets Mark to
                        // false.
                        if (param.Value["Стрелка/Точка"] == "1") arrow = true;
                        bool mark = true;
                        if (param.Value["Маркирование/Клеймение"] == "1") mark = false;
                        string cont = "";
                        if (param.Value["Содержание"].Length != 0)
                        {
                            cont = param.Value["Содержание"];
                        }
                        string method = "";
                        if (param.Value["Способ нанесения"].Length != 0)
                        {
                            method = param.Value["Способ нанесения"];
                        }
                        Pelvira.Symbols.McMark m = new Pelvira.Symbols.McMark();
                        m.Point = arrow;
                        m.Contents = cont;
                        m.Mark = mark;
                        m.Method = method;
                        // Origin is assigned before the leader segment is added, because
                        // AddSegment below reads m.Origin as the segment's second point.
                        m.Origin = signPos;
                        Pelvira.Symbols.McBaseLeader bl = m.Leader;
                        // One segment, from 'Точка вставки' to the sign position.
                        Pelvira.Symbols.McBLSegment branch = bl.AddSegment(place, m.Origin);
                        Common.addObject(m.DbEntity);
                        testSet.handleCheck1("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Replays mcfill from a scripted list in which each circle appears as a world position
        /// entered twice, followed by a final ENT entry.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_FILL_EX, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_VIEWS_CREATE_FILL_EX()
        {
            string[] header = { "Окружности", "Номер", "Описание", "Стандарт", "Шероховатость", "Шаг резьбы", "Представление", "Сектора", "Обозначение центра", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_FILL_EX);
            // The data list comes from the Common just built, and entries are appended to it for
            // each row.
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Окружности"].Length != 0 && param.Value["Представление"].Length != 0
                        && param.Value["Сектора"].Length != 0 && param.Value["Обозначение центра"].Length != 0)
                    {
                        // Each ';'-separated item is converted on its own. Example: world point
                        // (120,340) adds "s 120,340" and then "s 120,340{Left}".
                        foreach (string item in param.Value["Окружности"].Split(';'))
                        {
                            // getWorldPositionFromPoint returns a System.Drawing.Point, so X and Y
                            // are whole numbers.
                            System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(item);
                            string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.');
                            dataList.Add(sStr + pnt); 
                            dataList.Add(sStr + pnt + LEFT);
                        }
                        // A cStr entry carrying ENT follows all picked points.
                        dataList.Add(cStr + ENT);
                        TestTool.Test.ExecuteCommand("mcfill", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны данные");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Replays mcholechart from a scripted list that types the origin and angle, picks the
        /// hole, drives the dialog's controls by path, and ends with a typed point. It then checks
        /// the coordinate system with handleCheckCoordSystem.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_HOLECHART_EX, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_HOLECHART_EX()
        {
            string[] header = { "Начало координат", "Угол поворота(град)", "Отверстия", "Декартова/Скалярная", "Имя", "Нумеровать отверстия", 
                                  "Перечень координат", "Таблица отверстий", "Таблица обозначений", "Объекты"};
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_HOLECHART_EX);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Начало координат"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        // Cleared for each row so earlier entries do not carry into this script.
                        dataList.Clear();
                        string name = "";
                        if (param.Value["Имя"].Length != 0)
                        {
                            // The name is typed into the dialog's edit field below; a blank column
                            // types nothing after the path.
                            name = param.Value["Имя"];
                        }
                        double angle = 0;
                        if (param.Value["Угол поворота(град)"].Length != 0)
                        {
                            angle = double.Parse(param.Value["Угол поворота(град)"]);
                        }
                        bool cartesian = false;
                        if (param.Value["Декартова/Скалярная"] == "1") cartesian = true;
                        bool chart = false;
                        if (param.Value["Таблица обозначений"] == "1") chart = true;
                        bool table = false;
                        if (param.Value["Таблица отверстий"] == "1") table = true;
                        bool coords = false;
                        if (param.Value["Перечень координат"] == "1") coords = true;
                        bool numbers = false;
                        if (param.Value["Нумеровать отверстия"] == "1") numbers = true;
                        // The hole handle is resolved and opened the same way as in the _MCAD
                        // variant.
                        long hole = TestTool.Test.strHandleToLong(param.Value["Отверстия"]);
                        McObjectId holeid = McObjectId.FromHandle(hole);
                        McDbEntity holeChart = holeid.GetObject().Cast<McDbEntity>(); 
                        // Origin and angle are typed as given in their columns, each closed by
                        // ENT.
                        dataList.Add(cStr + param.Value["Начало координат"]+ENT);
                        dataList.Add(cStr + param.Value["Угол поворота(град)"]+ENT);

                        // The hole is picked from its world position, entered twice as in the
                        // other _EX scripts, then ENT finishes the selection.
                        System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(param.Value["Отверстия"]);
                        string pnt = pt.X.ToString()+ "," + pt.Y.ToString() ;
                        dataList.Add(sStr + pnt);
                        dataList.Add(sStr + pnt + LEFT);
                        dataList.Add(cStr + ENT);
                        
                        // Dialog entries address controls by a path that starts with the window
                        // title and the standard dialog class #32770. The 'Имя' value is appended
                        // to the path of the edit control.
                        dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/Edit/0/st" + name);
                        // Exactly one of these two entries is added, chosen by whether
                        // 'Декартова/Скалярная' is "1".
                        if (cartesian) dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/ToolbarWindow32/0/tc0");
                        if (!cartesian) dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/ToolbarWindow32/0/tc1");
                        bool coord = false;
                        // When the coordinate list is requested, its entry is followed straight
                        // away by the typed point 0,0,0, and coord records that this point was
                        // given.
                        if (coords)
                        {
                            dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/ToolbarWindow32/0/tc3");
                            dataList.Add(cStr + @"0,0,0" + ENT);
                            coord = true;
                        }
                        if (numbers) dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/ToolbarWindow32/0/tc7");
                        // The designation table and hole table each add their control entry plus a
                        // typed placement point, 100,0,0 and 100,100,0 respectively.
                        if (chart)
                        {
                            dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/ToolbarWindow32/0/tc5");
                            dataList.Add(cStr + @"100,0,0" + ENT);
                        }
                        if (table)
                        {
                            dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>/ToolbarWindow32/0/tc4");
                            dataList.Add(cStr + @"100,100,0" + ENT);
                        }
                        // The OK button entry always follows all option entries.
                        dataList.Add(wStr + @"Таблица отверстий/#32770/0/go>ОК/Button/0/bc0");
                        // Without the coordinate list, 0,0,0 is typed after OK instead, so every
                        // script contains exactly one 0,0,0 entry. Example: coords "1", numbers
                        // "0", chart "1", table "0" gives …tc3, c 0,0,0{ENTER}, tc5, c
                        // 100,0,0{ENTER}, OK.
                        if (!coord)
                        {
                            dataList.Add(cStr + @"0,0,0" + ENT);
                        }
                        // Shows the complete script before it is replayed.
                        testSet.showDatalist(dataList);
                        TestTool.Test.ExecuteCommand("mcholechart", "", dataList);
                        testSet.handleCheckCoordSystem("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты начала");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Replays mcgrad from three double-entered world positions, checks the symbol, then
        /// selects it and replays a short edit script for the leader option.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_GRAD_EX, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_GRAD_EX()
        {
            string[] header = { "Точка вставки", "Угол", "Положение текста", "Обозначение уклона", "Представление", "Текст на полке", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_GRAD_EX);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Положение текста"].Length != 0 && param.Value["Точка вставки"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        // Cleared at the start of each row so only this row's points are replayed.
                        dataList.Clear();
                        System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(param.Value["Точка вставки"]);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.');
                        // Insertion point, 'Угол' point and text position are added in that order,
                        // each once plain and once with LEFT.
                        dataList.Add(sStr + pnt);
                        dataList.Add(sStr + pnt + LEFT);
                        pt = TestTool.Test.getWorldPositionFromPoint(param.Value["Угол"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.');
                        dataList.Add(sStr + pnt);
                        dataList.Add(sStr + pnt + LEFT);
                        pt = TestTool.Test.getWorldPositionFromPoint(param.Value["Положение текста"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.');
                        dataList.Add(sStr + pnt);
                        dataList.Add(sStr + pnt + LEFT);
                        // A final ENT entry ends point input for mcgrad.
                        dataList.Add(cStr + ENT);
                        TestTool.Test.ExecuteCommand("mcgrad", "", dataList);
                        // The check runs on the object as mcgrad created it, before the edit.
                        testSet.handleCheckCone("Объекты", param, mcObjectIds);
                        // The first id returned for the snapshot is selected before edit. If the
                        // list is empty, ids[0] throws and the row fails.
                        List<McObjectId> ids = TestTool.Test.GetIds(mcObjectIds);
                        McDbEntity dbobj = ids[0].GetObjectOfType<McDbEntity>();
                        McObjectManager.SelectionSet.AddToSelection(dbobj.ID);
                        McObjectManager.SelectionSet.SetSelection(dbobj.ID);
                        // Cleared again so the edit script holds only dialog steps.
                        dataList.Clear();
                        bool leader = false;
                        if (param.Value["Текст на полке"] == "1") leader = true;
                        // The leader button entry is added only when 'Текст на полке' is not "1".
                        // The OK entry is added in both cases.
                        if (!leader) dataList.Add(wStr + @"Уклон/#32770/0/go>&Текст на полке/Button/0/bc0");
                        dataList.Add(wStr + @"Уклон/#32770/0/go>ОК/Button/0/bc0");
                        TestTool.Test.ExecuteCommand("edit", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны координаты");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Replays mctol from double-entered world positions, then fills three dialog text fields
        /// and presses OK.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_TOL_EX, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_TOL_EX()
        {
            string[] header = { "Траектория", "Стороны/Углы", "Допуск/База", "Линии выноски", "Значение1", "Значение2", "Значение3", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_TOL_EX);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                    // Cleared for each row so only this row's trajectory is replayed.
                    dataList.Clear();
                    // Same ';'-separated 'Траектория' format as the plain test, but each point
                    // becomes two world-position entries.
                    foreach (string item in param.Value["Траектория"].Split(';'))
                    {
                        System.Drawing.Point pt = TestTool.Test.getWorldPositionFromPoint(item);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.');
                        dataList.Add(sStr + pnt);
                        dataList.Add(sStr + pnt + LEFT);
                    }
                    // ENT ends point input before the dialog entries.
                    dataList.Add(cStr + ENT);
                    // Values go into the RichEdit20W controls with indices 3, 4 and 5, in that
                    // order, before OK.
                    dataList.Add(wStr + @"Допуск формы и расположения поверхности/#32770/0/go>/RichEdit20W/3/st" + param.Value["Значение1"]);
                    dataList.Add(wStr + @"Допуск формы и расположения поверхности/#32770/0/go>/RichEdit20W/4/st" + param.Value["Значение2"]);
                    dataList.Add(wStr + @"Допуск формы и расположения поверхности/#32770/0/go>/RichEdit20W/5/st" + param.Value["Значение3"]);
                    dataList.Add(wStr + @"Допуск формы и расположения поверхности/#32770/0/go>ОК/Button/0/bc0");
                    
                    TestTool.Test.ExecuteCommand("mctol", "", dataList);
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            testSet.testCheck();
        }

        /// <summary>
        /// Replays mcdatid by typing two three-coordinate points rather than picking world
        /// positions, then checks with handleCheckDatum.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_DATID_EX, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_DATID_EX()
        {
            string[] header = { "Точка вставки", "Положение знака", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_DATID_EX);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение знака"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        dataList.Clear();
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        // Each point becomes a cStr entry such as "c 1.5,2,0{ENTER}", with culture
                        // decimal commas turned into '.'.
                        dataList.Add(cStr + pnt + ENT);
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Положение знака"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        dataList.Add(cStr + pnt + ENT);
                        TestTool.Test.ExecuteCommand("mcdatid", "", dataList);
                        testSet.handleCheckDatum("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Replays mcpos by typing two points, checks the symbol, then selects it and replays an
        /// edit script that sets the arrow type and text.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_POS_EX, CommandFlags.NoOem | CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_POS_EX()
        {
            string[] header = { "Точка вставки", "Положение текста", "Текст", "Стрелка", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_POS_EX);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение текста"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        dataList.Clear();
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        dataList.Add(cStr + pnt + ENT);
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Положение текста"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        dataList.Add(cStr + pnt + ENT);
                        // A bare ENT entry follows the two typed points.
                        dataList.Add(cStr + ENT);
                        TestTool.Test.ExecuteCommand("mcpos", "", dataList);
                        // The check runs before the edit, on the object as mcpos created it.
                        testSet.handleCheck1("Объекты", param, mcObjectIds);
                        // The first id returned for the snapshot is selected for the edit that
                        // follows. An empty list throws and fails the row.
                        List<McObjectId> ids = TestTool.Test.GetIds(mcObjectIds);
                        McDbEntity dbobj = ids[0].GetObjectOfType<McDbEntity>();
                        McObjectManager.SelectionSet.AddToSelection(dbobj.ID);
                        McObjectManager.SelectionSet.SetSelection(dbobj.ID);
                        dataList.Clear();
                        // "0" to "5" choose toolbar entries tc0 to tc5 with the same number. Any
                        // other value adds no entry.
                        switch (param.Value["Стрелка"])
                        {
                            case "0": dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/ToolbarWindow32/0/tc0"); break;
                            case "1": dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/ToolbarWindow32/0/tc1"); break;
                            case "2": dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/ToolbarWindow32/0/tc2"); break;
                            case "3": dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/ToolbarWindow32/0/tc3"); break;
                            case "4": dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/ToolbarWindow32/0/tc4"); break;
                            case "5": dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/ToolbarWindow32/0/tc5"); break;
                        }
                        // The 'Текст' value is typed into the RICHEDIT control, then OK is
                        // pressed.
                        dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>/RICHEDIT/0/st" + param.Value["Текст"]);
                        dataList.Add(wStr + @"Обозначение позиции/#32770/0/go>ОК/Button/0/bc0");
                        TestTool.Test.ExecuteCommand("edit", "", dataList);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }

            testSet.testCheck();
        }

        /// <summary>
        /// Replays mcmark by typing two points, then sets the toolbar options and the two combo-box
        /// texts before OK. It checks the result with handleCheck1.
        /// </summary>
        [CommandMethod(T_SYMBOLS_CREATE_MARK_EX, CommandFlags.NoOem | CommandFlags.Redraw | CommandFlags.Session)]
        public void test_T_SYMBOLS_CREATE_MARK_EX()
        {
            string[] header = { "Точка вставки", "Положение знака", "Маркирование/Клеймение", "Стрелка/Точка", "Содержание", "Способ нанесения", "Объекты", "Количество объектов", "Образец", "Примечание" };
            testSet = new Common("Объекты", header, T_SYMBOLS_CREATE_MARK_EX);
            List<string> dataList = testSet.DataList;

            foreach (TestTool.Param param in testSet.List)
            {
                testSet.showRow();
                try
                {
                    if (param.Value["Точка вставки"].Length != 0 && param.Value["Положение знака"].Length != 0)
                    {
                        List<McObjectId> mcObjectIds = TestTool.Test.GetIds();
                        dataList.Clear();
                        // Both flags start true and become false when their column is "1", so each
                        // toolbar entry below is added only for "1". Example: 'Стрелка/Точка' "1"
                        // and 'Маркирование/Клеймение' "0" add tc4 only.
                        bool arrow = true;
                        if (param.Value["Стрелка/Точка"] == "1") arrow = false;
                        bool mark = true;
                        if (param.Value["Маркирование/Клеймение"] == "1") mark = false;
                        string cont = "";
                        if (param.Value["Содержание"].Length != 0)
                        {
                            cont = param.Value["Содержание"];
                        }
                        string method = "";
                        if (param.Value["Способ нанесения"].Length != 0)
                        {
                            method = param.Value["Способ нанесения"];
                        }

                        // Points are typed as three-coordinate text with ENT, like the datum and
                        // position scripts.
                        Point3d pt = TestTool.Test.getPositionFromPoint(param.Value["Точка вставки"]);
                        string pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        dataList.Add(cStr + pnt + ENT);
                        pt = TestTool.Test.getPositionFromPoint(param.Value["Положение знака"]);
                        pnt = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                        dataList.Add(cStr + pnt + ENT);
                        if (!mark) dataList.Add(wStr + @"Маркирование и клеймение/#32770/0/go>/ToolbarWindow32/0/tc1");
                        if (!arrow) dataList.Add(wStr + @"Маркирование и клеймение/#32770/0/go>/ToolbarWindow32/0/tc4");
                        // Contents and method are typed as text into the edit fields of combo
                        // boxes 0 and 1. A blank column types nothing after the path.
                        dataList.Add(wStr + @"Маркирование и клеймение/#32770/0/go>/ComboBox/0/go>/Edit/0/st" + cont);
                        dataList.Add(wStr + @"Маркирование и клеймение/#32770/0/go>/ComboBox/1/go>/Edit/0/st" + method);
                        dataList.Add(wStr + @"Маркирование и клеймение/#32770/0/go>ОК/Button/0/bc0");
                        TestTool.Test.ExecuteCommand("mcmark", "", dataList);
                        testSet.handleCheck1("Объекты", param, mcObjectIds);
                    }
                    else
                    {
                        McContext.ShowNotification("Не указаны точки вставки");
                    }
                }
                catch (Exception err)
                {
                    testSet.falseTestRun(err);
                }
            }
            // Runs once, after the last row.
            testSet.testCheck();
        }
    }
}

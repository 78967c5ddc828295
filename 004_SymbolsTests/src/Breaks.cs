/*
 * Two command-bound test routines read table rows through Common, keyed by the column names each
 * one passes in. For each row that has all three point cells, they build input for a break
 * command. One routine queues reply lines ("c " plus a value plus {ENTER}) into the shared
 * DataList and runs them with TestTool.Test.ExecuteCommand. The other packs the same values into
 * one option string of pt= and cmdid= tokens for McContext.TestExecuteCommand. A row's exception
 * goes to falseTestRun so the loop continues, and testCheck runs once after all rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using TestTool;
using Pelvira.AplicationServices;

namespace SymbolsTests {
  public class Breaks {
    const string T_BREAKS_CREATE_BREAK_EX = "T_BREAKS_CREATE_BREAK_EX";
    const string T_BREAKS_CREATE_BREAK = "T_BREAKS_CREATE_BREAK";
    const string T_BREAKS_CREATE = "T_BREAKS_CREATE";
    const string cStr = "c ";
    const string wStr = "w ";
    const string sStr = "s ";
    const string ENT = "{ENTER}";
    const string LEFT = "{Left}";
    const string ESC = "{ESC}";
    Common testSet;

    /// <summary>
    /// Only shows a notification naming the suite; it builds and runs nothing.
    /// </summary>
    [CommandMethod(T_BREAKS_CREATE, CommandFlags.NoCheck | CommandFlags.NoPrefix | CommandFlags.NoBlockEditor)]
    public void test000() {
      McContext.ShowNotification("001 T_BREAKS_CREATE_BREAK - Разрывы, обрывы");
    }

    [CommandMethod(T_BREAKS_CREATE_BREAK_EX, CommandFlags.NoCheck | CommandFlags.NoPrefix | CommandFlags.NoBlockEditor | CommandFlags.Redraw)]
    public void TEST_BREAKS_CREATE_BREAK_EX() {
      string[] test0 = {"Стек", "Команда", "Точка вставки", "Тип", "Длина(точка)", "Свободно/Ортогонально", "Ширина(точка)", "Объекты", "Образец" };
      testSet = new Common("Объекты", test0, T_BREAKS_CREATE_BREAK_EX);
      var testlist = testSet.DataList;
      foreach (var test in testSet.List) {
        testSet.showRow();
        try {
          // A row missing any of the three point cells is not run; only a notification is shown
          // and the loop moves on.
          if (test.Value["Точка вставки"].Length != 0
            && test.Value["Длина(точка)"].Length != 0
            && test.Value["Ширина(точка)"].Length != 0
          ) {
            var oldId = TestTool.Test.GetIds();
            testlist.Clear();
            // Only the first ';'-separated field of "Стек" is used, and the view is zoomed to it
            // before any input is built.
            string[] stek = test.Value["Стек"].Split(';');
            Test.zoom(stek[0]);

            // An empty "Команда" cell keeps "spbreak"; a cell such as "break2" gives "spbreak2".
            string HTCMDName = "spbreak";
            if (test.Value["Команда"].Length != 0)
              HTCMDName = "sp" + test.Value["Команда"];


            Point3d pt1 = TestTool.Test.getPositionFromPoint(test.Value["Точка вставки"]);
            // ToString uses the current culture, so commas are turned into dots, e.g. X=1,5 Y=2
            // Z=0 becomes "c 1.5,2,0{ENTER}".
            testlist.Add(cStr + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.') + ENT);


            string stg = "Л";
            // Codes "0" to "4" each pick one letter; any other value, empty included, keeps the
            // default "Л".
            switch (test.Value["Тип"]) {
            case "0":
              stg = "Л";
              break;
            case "1":
              stg = "Р";
              break;
            case "2":
              stg = "К";
              break;
            case "3":
              stg = "В";
              break;
            case "4":
              stg = "Ц";
              break;
            }
            testlist.Add(cStr + stg + ENT);


            pt1 = TestTool.Test.getPositionFromPoint(test.Value["Длина(точка)"]);
            testlist.Add(cStr + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.') + ENT);



            stg = "F";
            // Only "1" answers "O"; "0" or any other value answers "F".
            switch (test.Value["Свободно/Ортогонально"]) {
            case "0":
              stg = "F";
              break;
            case "1":
              stg = "O";
              break;
            }
            testlist.Add(cStr + stg + ENT);



            pt1 = TestTool.Test.getPositionFromPoint(test.Value["Ширина(точка)"]);
            testlist.Add(cStr + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.') + ENT);

            // Replies are consumed in the order queued: insertion point, type, length point, mode,
            // width point.
            TestTool.Test.ExecuteCommand(HTCMDName, "", testlist);
          } else McContext.ShowNotification("Не указана точка вставки");
        }
        catch (System.Exception e) {
          // A failure is recorded against the current row and the next row still runs.
          testSet.falseTestRun(e);
        }
      }
      // Runs once after every row has been tried.
      testSet.testCheck();
    }



    [CommandMethod(T_BREAKS_CREATE_BREAK, CommandFlags.NoCheck | CommandFlags.NoPrefix | CommandFlags.NoBlockEditor | CommandFlags.Redraw)]
    public void TEST_BREAKS_CREATE_BREAK() {
      string[] test0 = {"Команда", "Точка вставки", "Тип", "Длина(точка)", "Свободно/Ортогонально", "Ширина(точка)", "Объекты", "Образец" };
      testSet = new Common("Объекты", test0, T_BREAKS_CREATE);
      var testlist = testSet.DataList;
      foreach (var test in testSet.List) {
        testSet.showRow();
        try {
          if (test.Value["Точка вставки"].Length != 0
            && test.Value["Длина(точка)"].Length != 0
            && test.Value["Ширина(точка)"].Length != 0
          ) {
            var oldId = TestTool.Test.GetIds();
            testlist.Clear();

            string HTCMDName = "spbreak";
            if (test.Value["Команда"].Length != 0)
              HTCMDName = "sp" + test.Value["Команда"];

            // Each token is appended with a leading space, so opt starts with a space, e.g. "
            // pt=0,0,0 cmdid=1 pt=5,0,0 cmdid=2 pt=5,1,0".
            string opt = "";

            Point3d pt1 = TestTool.Test.getPositionFromPoint(test.Value["Точка вставки"]);
            string stg = "pt=" + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.');
            opt += " " + stg;



            string stg_ = "";
            // Codes "0" to "4" become cmdid 1 to 5; for any other value no cmdid token is added
            // between the first two points.
            switch (test.Value["Тип"]) {
            case "0":
              stg_ = "1";
              break;
            case "1":
              stg_ = "2";
              break;
            case "2":
              stg_ = "3";
              break;
            case "3":
              stg_ = "4";
              break;
            case "4":
              stg_ = "5";
              break;
            }
            if (stg_.Length != 0) {
              opt += " " + "cmdid=" + stg_;
            }



            pt1 = TestTool.Test.getPositionFromPoint(test.Value["Длина(точка)"]);
            stg = "pt=" + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.');
            opt += " " + stg;

            // "0" gives cmdid=1 and "1" gives cmdid=2; any other value leaves "F", producing
            // "cmdid=F".
            stg_ = "F";
            switch (test.Value["Свободно/Ортогонально"]) {
            case "0":
              stg_ = "1";
              break;
            case "1":
              stg_ = "2";
              break;
            }
            opt += " " + "cmdid=" + stg_;




            pt1 = TestTool.Test.getPositionFromPoint(test.Value["Ширина(точка)"]);
            stg = "pt=" + pt1.X.ToString().Replace(',', '.') + "," + pt1.Y.ToString().Replace(',', '.') + "," + pt1.Z.ToString().Replace(',', '.');
            opt += " " + stg;

            // Shows the full command name and option string before it runs, e.g. "spbreak--
            // pt=...".
            McContext.ShowNotification(HTCMDName + "--" + opt);

            // All values go in one option string here, rather than as queued reply lines as in
            // TEST_BREAKS_CREATE_BREAK_EX.
            McContext.TestExecuteCommand(HTCMDName, opt);
          } else McContext.ShowNotification("Не указана точка вставки");
        }
        catch (System.Exception e) {
          testSet.falseTestRun(e);
        }
      }
      testSet.testCheck();
    }

  }
}

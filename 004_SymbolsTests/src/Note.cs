/*
 * Registers one listing command and twenty-one data-driven test commands. These create seven kinds
 * of note annotation, each kind in three ways. The first way passes a script of WM=DLG entries to
 * McContext.TestExecuteCommand. The second builds the object directly through McNote, McNoteComb
 * and the related classes and hands its DbEntity to Common.addObject. The third runs a list of
 * window-automation entries through TestTool.Test.ExecuteCommand. Every test method follows the
 * same loop: build a Common from its column names and test name, store it in the shared testSet
 * field, walk testSet.List, skip rows missing required columns, snapshot existing ids with
 * Test.GetIds before creating anything, and then pass the row and the snapshot to a handleCheck
 * method. An exception in a row goes to falseTestRun and the loop moves on, while testCheck runs
 * once after all rows. The automation variants reuse testSet.DataList as their command list and
 * carry a lastCommand list from one row into the next.
 */
using Pelvira;
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using TestTool;
using Pelvira.Symbols;

namespace SymbolsTests
{
  /// <summary>
  /// Holds only command entry points. The one piece of instance state is testSet, which each
  /// command replaces with its own Common before looping, so two commands never share row data.
  /// </summary>
  class Note
  {
      #region Константы
      /// <summary>
      /// Each T_NOTE_CREATE_* string is used twice: as the registered command name in the
      /// CommandMethod attribute and as the test name passed to Common. The two uses must stay
      /// identical. The plain names drive the WM=DLG script tests, _MCAD drives direct object
      /// construction and _EX drives window automation.
      /// </summary>
      const string T_NOTE_CREATE = @"T_NOTE_CREATE";
      const string T_NOTE_CREATE_NOTE = @"T_NOTE_CREATE_NOTE";
      const string T_NOTE_CREATE_NOTEC = @"T_NOTE_CREATE_NOTEC";
      const string T_NOTE_CREATE_NOTEH = @"T_NOTE_CREATE_NOTEH";
      const string T_NOTE_CREATE_NOTEK = @"T_NOTE_CREATE_NOTEK";
      const string T_NOTE_CREATE_NOTEM = @"T_NOTE_CREATE_NOTEM";
      const string T_NOTE_CREATE_NOTEP = @"T_NOTE_CREATE_NOTEP";
      const string T_NOTE_CREATE_NOTES = @"T_NOTE_CREATE_NOTES";
      const string T_NOTE_CREATE_NOTE_EX = @"T_NOTE_CREATE_NOTE_EX";
      const string T_NOTE_CREATE_NOTEC_EX = @"T_NOTE_CREATE_NOTEC_EX";
      const string T_NOTE_CREATE_NOTEH_EX = @"T_NOTE_CREATE_NOTEH_EX";
      const string T_NOTE_CREATE_NOTEK_EX = @"T_NOTE_CREATE_NOTEK_EX";
      const string T_NOTE_CREATE_NOTEM_EX = @"T_NOTE_CREATE_NOTEM_EX";
      const string T_NOTE_CREATE_NOTEP_EX = @"T_NOTE_CREATE_NOTEP_EX";
      const string T_NOTE_CREATE_NOTES_EX = @"T_NOTE_CREATE_NOTES_EX";
      const string T_NOTE_CREATE_NOTE_MCAD = @"T_NOTE_CREATE_NOTE_MCAD";
      const string T_NOTE_CREATE_NOTEC_MCAD = @"T_NOTE_CREATE_NOTEC_MCAD";
      const string T_NOTE_CREATE_NOTEH_MCAD = @"T_NOTE_CREATE_NOTEH_MCAD";
      const string T_NOTE_CREATE_NOTEK_MCAD = @"T_NOTE_CREATE_NOTEK_MCAD";
      const string T_NOTE_CREATE_NOTEM_MCAD = @"T_NOTE_CREATE_NOTEM_MCAD";
      const string T_NOTE_CREATE_NOTEP_MCAD = @"T_NOTE_CREATE_NOTEP_MCAD";
      const string T_NOTE_CREATE_NOTES_MCAD = @"T_NOTE_CREATE_NOTES_MCAD";
      /// <summary>
      /// Prefixes for automation entries. sStr starts every picked-point entry in the _EX methods
      /// except NOTES_EX, which uses cStr followed by a three-coordinate point and ENT.
      /// </summary>
      const string cStr = "c ";
      const string wStr = "w ";
      const string sStr = "s ";
      /// <summary>
      /// ENT closes the coordinate entries in NOTES_EX. LEFT is appended to the second copy of
      /// every point entry that begins with sStr, so each point is queued twice, once plain and
      /// once with {Left}.
      /// </summary>
      const string ENT = "{ENTER}";
      const string LEFT = "{Left}";
      const string ESC = "{ESC}";
      #endregion

      /// <summary>
      /// Replaced by every test command at its start. It supplies the row list (List), the shared
      /// automation list (DataList) and the per-row reporting calls (showRow, handleCheck1,
      /// handleCheckFull, falseTestRun, testCheck).
      /// </summary>
      Common testSet;

      /// <summary>
      /// Only prints the numbered list of the seven WM=DLG script commands through
      /// McContext.ShowNotification. It creates nothing and reads no data.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test000()
      {
          McContext.ShowNotification("001 T_NOTE_CREATE_NOTE - Нет. Создание универсальной выноски");
          McContext.ShowNotification("002 T_NOTE_CREATE_NOTEC - Нет. Создание гребенчатой выноски");
          McContext.ShowNotification("003 T_NOTE_CREATE_NOTEH - Нет. Создание цепной выноски");
          McContext.ShowNotification("004 T_NOTE_CREATE_NOTEK - Нет. Создание узловой выноски");
          McContext.ShowNotification("005 T_NOTE_CREATE_NOTEM - Нет. Создание многослойных конструкций выноски");
          McContext.ShowNotification("006 T_NOTE_CREATE_NOTEP - Нет. Создание позиционной выноски");
          McContext.ShowNotification("007 T_NOTE_CREATE_NOTES - Нет. Создание узловой секущей выноски");
      }

      /// <summary>
      /// Builds one WM=DLG script per row for the "note" command. The script holds two picked
      /// points, a type choice, three on/off flags, arrow, alignment and dulling choices, then the
      /// text lines, and ends with an IDOK command entry.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTE, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTE()
      {
          // These strings are also the keys used in par.Value below, so a column renamed here must
          // be renamed in every lookup as well. Both lists are passed to Common in the next step.
          string[] names = new string[] {
              "Точка вставки","Тип", "Тексты","Выноски","Притупление","Стрелка","Многострочный текст","Рамка",
              "Последняя строка без полки","Выравнивание",            
              "Объекты","Количество объектов","Образец","Коментарий"
          };
          // "Объекты" is passed both here and to the check call after execution. The test name
          // picks this command's data set.
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTE);
          foreach (Param par in testSet.List)
          {
              // Called once per row before any work, so the row is announced even when it is
              // skipped by the guard below.
              testSet.showRow();
              try
              {
                  // Rows with no insertion point or no leader points are skipped silently. They do
                  // not reach handleCheckFull and are not reported as failures.
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {
                      // The snapshot is taken before the command runs, so objects created by this
                      // row are not in it. The check after execution receives it together with the
                      // row.
                      List<McObjectId> oldIds = Test.GetIds();
                      string res = "";
                      // Only Arrs[0] is used in this variant. Further leader points after the
                      // first ';' are ignored by the script.
                      string[] Arrs = par.Value["Выноски"].Split(';');
                      string[] arr;
                      Point3d pt;
                      string pt1;

                      //Point
                      pt = Test.getPositionFromPoint(Arrs[0]);
                      // Coordinates are formatted with the current culture and any decimal comma
                      // is turned into a dot, because ',' separates X, Y and Z in the entry.
                      // Example: (12.5, 3, 0) under a comma-decimal culture gives "12,5" → "12.5",
                      // producing "pt=12.5,3,0 ".
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + pt1 + " ";
                      //Curve
                      pt = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                      // The leader point is emitted first and the insertion point second, so the
                      // "note" command receives them in that order.
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + pt1 + " ";
                      //Type
                      switch (par.Value["Тип"])
                      {
                          // "0", an empty cell and any unlisted value all fall into this branch
                          // and send the same single entry. A type value must therefore be one of
                          // "0"–"4" to select anything else.
                          case "0":
                          default:
                              res = res + "WM=DLG/0x8CA0,0x402,0x806E,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x8074,1 ";
                              break;

                          // Types 2, 3 and 4 first send the same entry as type 0 and then a second
                          // entry with their own parameter. Type 1 sends only its own entry.
                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x806E,1 ";
                              res = res + "WM=DLG/0x8CA0,0x402,0x80A4,1 ";
                              break;

                          case "3":
                              res = res + "WM=DLG/0x8CA0,0x402,0x806E,1 ";
                              res = res + "WM=DLG/0x8CA0,0x402,0x80A3,1 ";
                              break;

                          case "4":
                              res = res + "WM=DLG/0x8CA0,0x402,0x806E,1 ";
                              res = res + "WM=DLG/0x8CA0,0x402,0x80A9,1 ";
                              break;                                                       
                      }
                      //mulyiline
                      if (par.Value["Многострочный текст"] == "1")
                      {
                          // Only the exact string "1" sets the flag to 1. "0", "", "true" or "2"
                          // all send 0. The frame and last-line flags below follow the same rule.
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,0 ";
                      }
                      //Rectangle
                      if (par.Value["Рамка"] == "1")
                      {
                          // Same on/off pattern as the multiline flag: only "1" sends 1.
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,0 ";
                      }
                      //last line without arrow
                      if (par.Value["Последняя строка без полки"] == "1")
                      {
                          // Only "1" sends 1 for "Последняя строка без полки". Any other value
                          // sends 0.
                          res = res + "WM=DLG/0x8CA0,0x402,0x6D,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x6D,0 ";
                      }

                      //Arrow
                      switch (par.Value["Стрелка"])
                      {
                          case "0":
                          default:
                              // Arrow values "0", "1", "2", "5" and "6" each pick one entry.
                              // Anything else, including an empty cell, is treated as "0". The
                              // same mapping is repeated in the other script variants, and NOTEM
                              // adds "8".
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C79,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7A,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7D,1 ";
                              break;

                          case "5":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7B,1 ";
                              break;

                          case "6":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7C,1 ";
                              break;
                      }

                      //Align
                      switch (par.Value["Выравнивание"])
                      {
                          case "0":
                          default:
                              // Alignment "1" and "2" pick their own entries. "0", an empty cell
                              // and anything else send the "0" entry.
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                              break;
                      }

                      //obliteration
                      if (par.Value["Притупление"] == "1")
                      {
                          // The dulling flag is addressed to 0x8CA1, while every other toggle in
                          // this method goes to 0x8CA0. As elsewhere, only "1" sends 1.
                          res = res + "WM=DLG/0x8CA1,0x402,0x3A,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA1,0x402,0x3A,0 ";
                      }

                      //Text

                      arr = par.Value["Тексты"].Split(';');

                      if (arr.Length == 0)
                      {
                          res = res + "WM=DLG/0x1F40,WM_SETTEXT,0,\"" + par.Value["Тексты"] + "\" ";
                      }
                      else
                      {
                        // The first text always goes to 0x1F40 (8000). The loop below starts at
                        // the second text.
                        res = res + "WM=DLG/0x1F40,WM_SETTEXT,0,\"" + arr[0] + "\" ";
                        // Worked trace for "A;B;C": "A" goes to 0x1F40. Then id becomes 8001 and
                        // "B" goes to 0x1F41, then 8002 and "C" goes to 0x1F42. id.ToString("X")
                        // gives upper-case hex without a prefix, so "0x" is added by hand.
                        int id = 8000;
                        for (int n = 1; n < arr.Length; n++)
                        {
                              // Before each extra text a WM_COMMAND 0x61 entry is sent to 0x8CA0,
                              // so every text after the first is preceded by that entry.
                              res = res + "WM=DLG/0x8CA0,WM_COMMAND,0x61,0 ";
                              id = Convert.ToInt32(id) + 1;
                              string ids = "0x" + id.ToString("X");
                              res = res + "WM=DLG/" + ids + ",WM_SETTEXT,0,\"" + arr[n] + "\" ";                      
                        }                      
                      }
                      // The IDOK entry is appended last, after every setting and text, so it is
                      // the final step of the script.
                      res = res + "WM=DLG,WM_COMMAND,IDOK ";


                      // The full script is shown as a notification before it runs. This lets a
                      // failing row be matched to the exact entries sent.
                      McContext.ShowNotification("note " + res);
                      McContext.TestExecuteCommand("note", res);
                      // This method is the only one here that checks with handleCheckFull. Every
                      // other test uses handleCheck1.
                      testSet.handleCheckFull("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  // Any exception thrown while building, running or checking a row is reported for
                  // that row, and the foreach continues with the next row.
                  testSet.falseTestRun(e);
              }

          }

          // Runs once after every row has been processed or skipped.
          testSet.testCheck();
      }

      /// <summary>
      /// Same WM=DLG script approach for "notec". Here every leader point is sent, then an "opt= "
      /// separator, then the insertion point and the shelf point, followed by the toggles, arrow,
      /// alignment and texts.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTEC, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEC()
      {
          string[] names = new string[] {
              "Точка вставки","Полка", "Тексты","Стрелка","Выноски","Шаг угла наклона","Объекты",
              "Многострочный текст","Рамка","Ориентация гребня","Выравнивание",
              "Количество объектов","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEC);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      string res = "";

                      // Linders
                      string[] Arrs = par.Value["Выноски"].Split(';');
                      // Every ';'-separated leader point becomes its own "pt=" entry. For "P1;P2"
                      // two entries precede "opt= ".
                      foreach (string leaderPoint in Arrs)
                      {
                          Point3d pt = Test.getPositionFromPoint(leaderPoint);
                          // The decimal comma is turned into a dot, as in the other script
                          // variants, so each coordinate stays one token between the ','
                          // separators.
                          string pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                          res = res + "pt=" + pt1 + " ";
                      }
                                                                  
                      // "opt= " separates the leader points from the insertion and shelf points
                      // that follow.
                      res = res + "opt= ";
                      //Point
                      Point3d p = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                      string p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";
                      //Polka
                      p = Test.getPositionFromPoint(par.Value["Полка"]);
                      p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";

                      
                      //mulyiline
                      if (par.Value["Многострочный текст"] == "1")
                      {
                          // Only "1" sets the multiline flag. Every other value sends 0, and the
                          // frame flag below follows the same rule.
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,0 ";
                      }

                      //rectangle
                      if (par.Value["Рамка"] == "1")
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,0 ";
                      }                    

                      //Arrow
                      switch (par.Value["Стрелка"])
                      {
                          case "0":
                          default:
                              // Same arrow mapping as in the "note" script: "0", "1", "2", "5" and
                              // "6" are recognised, and anything else falls to "0".
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C79,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7A,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7D,1 ";
                              break;

                          case "5":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7B,1 ";
                              break;

                          case "6":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7C,1 ";
                              break;
                      }

                      //Align
                      switch (par.Value["Выравнивание"])
                      {
                          case "0":
                          default:
                              // Same alignment mapping as in the "note" script. Unknown or empty
                              // values send the "0" entry.
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                              break;
                      }

                      //Text
                      string[] arr = par.Value["Тексты"].Split(';');
                      
                      if (arr.Length == 0)
                      {
                          res = res + "WM=DLG/0x15C0,WM_SETTEXT,0,\"" + par.Value["Тексты"] + "\" ";
                      }
                      else
                      {
                          // Texts are written to consecutive ids starting at 5568, which is
                          // 0x15C0. "A;B" sends "A" to 0x15C0 and "B" to 0x15C1, with no
                          // WM_COMMAND entries between them, unlike the "note" script.
                          int id = 5568;
                          for (int n = 0; n < arr.Length; n++)
                          {
                              string ids = "0x" + id.ToString("X");
                              int intid = Convert.ToInt32(id) + 1;
                              id = intid;
                              res = res + "WM=DLG/" + ids + ",WM_SETTEXT,0,\"" + arr[n] + "\" ";
                          }
                      }
                      
                      // The IDOK entry ends the script after all texts.
                      res = res + "WM=DLG,WM_COMMAND,IDOK ";

                      McContext.ShowNotification("notec " + res);
                      McContext.TestExecuteCommand("notec", res);
                      // The snapshot from before the command and the row are passed to
                      // handleCheck1 with the same "Объекты" column name given to Common.
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }
              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }

      /// <summary>
      /// WM=DLG script for "noteh". Leaders are sent as one "objset=" list of object names rather
      /// than as points, followed by "opt= ", the insertion point and the settings.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTEH, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEH()
      {
          string[] names = new string[] { 
              "Точка вставки","Тексты","Выравнивание",
              "Многострочный текст","Рамка",
              "Стрелка","Выноски",
              "Объекты","Количество объектов","Образец","Коментарий"               
              };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEH);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      string res = "";
                      string[] arrs = par.Value["Выноски"].Split(';');
                      // Each leader cell is "name,point". Only the part before the first ',' is
                      // kept. For "L1,p1;L2,p2" the loop appends "L1," then "L2,", giving
                      // "objset=L1,L2," before the trim below.
                      res = res + "objset=";
                      for (int i = 0; i < arrs.Length; i++)
                      {
                          string[] parts = arrs[i].Split(',');
                          res = res + parts[0] + ",";
                      }
                      // Drops the trailing comma left by the loop, giving "objset=L1,L2" in the
                      // example above. The guard on "Выноски" ensures at least one comma exists
                      // here.
                      res = res.Remove(res.LastIndexOf(','), 1);
                      // The separator follows the object list, so the insertion point is the first
                      // "pt=" entry.
                      res = res + " opt= ";
                      // Curve
                      Point3d pt = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                      // Coordinates are joined with ',' after turning any decimal comma into a
                      // dot, as in the other script variants.
                      string pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + pt1 + " ";
                      //Mulyiline
                      if (par.Value["Многострочный текст"] == "1")
                      {
                          // Only "1" turns multiline on. Every other value sends 0, and the frame
                          // flag below follows the same rule.
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,0 ";
                      }

                      //Rectangle
                      if (par.Value["Рамка"] == "1")
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,0 ";
                      }

                      //Arrow
                      switch (par.Value["Стрелка"])
                      {
                          case "0":
                          default:
                              // Same arrow mapping as in the other scripts. Unknown values fall to
                              // the "0" entry.
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C79,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7A,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7D,1 ";
                              break;

                          case "5":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7B,1 ";
                              break;

                          case "6":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7C,1 ";
                              break;
                      }

                      //Align
                      switch (par.Value["Выравнивание"])
                      {
                          case "0":
                          default:
                              // Same alignment mapping. Unknown or empty values fall to "0".
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                              break;
                      }

                      //Text
                      string[] arr = par.Value["Тексты"].Split(';');

                      if (arr.Length == 0)
                      {
                          res = res + "WM=DLG/0x15C9,WM_SETTEXT,0,\"" + par.Value["Тексты"] + "\" ";
                      }
                      else
                      {
                          // Texts go to consecutive ids starting at 5577, which is 0x15C9. "A;B"
                          // sends "A" to 0x15C9 and "B" to 0x15CA.
                          int id = 5577;
                          for (int n = 0; n < arr.Length; n++)
                          {
                              string ids = "0x" + id.ToString("X");
                              int intid = Convert.ToInt32(id) + 1;
                              id = intid;
                              res = res + "WM=DLG/" + ids + ",WM_SETTEXT,0,\"" + arr[n] + "\" ";                             
                          }
                      }
                                                                 
                      // Unlike the "note" script, this closing entry has no trailing space. It is
                      // the last entry, so nothing follows it.
                      res = res + "WM=DLG,WM_COMMAND,IDOK";

                      McContext.ShowNotification("noteh " + res);
                      McContext.TestExecuteCommand("noteh", res);
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }

      /// <summary>
      /// WM=DLG script for "notek". It sends three points, an alignment choice, three text fields
      /// and a combo selection for the angle step.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTEK, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEK()
      {
          string[] names = new string[] {
              "Точка полки","Центр овала","Размер овала(точка)",
              "Выравнивание","Шаг угла наклона",
              "Номер узла","Номер листа","Адрес узла",
              "Объекты","Количество","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEK);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Both the shelf point and the oval centre must be present. "Размер
                  // овала(точка)" is used without a check.
                  if (par.Value["Точка полки"].Length != 0 && par.Value["Центр овала"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      string res = "";


                      // Points are emitted in the order oval centre, oval size point, shelf point.
                      // Changing that order changes which point the command receives for each
                      // prompt.
                      Point3d p = Test.getPositionFromPoint(par.Value["Центр овала"]);
                      string p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";

                      p = Test.getPositionFromPoint(par.Value["Размер овала(точка)"]);
                      p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";

                      p = Test.getPositionFromPoint(par.Value["Точка полки"]);
                      p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";

                      //Align
                      switch (par.Value["Выравнивание"])
                      {
                          case "0":
                          default:
                              // Same alignment mapping as in the other scripts. Unknown values
                              // fall to "0".
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                              break;
                      }

                      // The three texts are always sent, even when empty, so an empty cell sets an
                      // empty string on its target. "Номер узла" goes to 0x15CD, "Адрес узла" to
                      // 0x15D1 and "Номер листа" to 0x15CE.
                      string NumberKnot = par.Value["Номер узла"];
                      res = res + "WM=DLG/0x15CD,WM_SETTEXT,0,\"" + NumberKnot + "\" ";

                      string AddressKnot = par.Value["Адрес узла"];
                      res = res + "WM=DLG/0x15D1,WM_SETTEXT,0,\"" + AddressKnot + "\" ";

                      string NumberSheet = par.Value["Номер листа"];
                      res = res + "WM=DLG/0x15CE,WM_SETTEXT,0,\"" + NumberSheet + "\" ";                      

                     // The angle-step cell selects a combo index. "0" and "Произвольный" both give
                     // 0, "15" gives 1, "30" gives 2, "45" gives 3 and "90" gives 4. Any other
                     // value, including an empty cell, adds no selection entry at all.
                     switch (par.Value["Шаг угла наклона"])
                     {
                         case "0":
                             res = res + "WM=DLG/0x15CF,CB_SETCURSEL,0 ";
                             break;

                         case "Произвольный":
                             res = res + "WM=DLG/0x15CF,CB_SETCURSEL,0 ";
                             break;

                         case "15":
                             res = res + "WM=DLG/0x15CF,CB_SETCURSEL,1 ";
                             break;

                         case "30":
                             res = res + "WM=DLG/0x15CF,CB_SETCURSEL,2 ";
                             break;

                         case "45":
                             res = res + "WM=DLG/0x15CF,CB_SETCURSEL,3 ";
                             break;

                         case "90":
                             res = res + "WM=DLG/0x15CF,CB_SETCURSEL,4 ";
                             break;
                     }
                     
                      // The IDOK entry is appended last.
                      res = res + "WM=DLG,WM_COMMAND,IDOK";
                       
                      McContext.ShowNotification("notek " + res);
                      McContext.TestExecuteCommand("notek", res);
                      // The row and the pre-creation snapshot are passed to handleCheck1.
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }

      /// <summary>
      /// WM=DLG script for "notem". It sends the insertion point and shelf point, the arrow and
      /// alignment choices and four on/off flags. It then blanks five text targets before writing
      /// the texts.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTEM, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEM()
      {
          string[] names = new string[] {
              "Точка вставки","Положение полки","Стрелка","Выравнивание","Тексты",
              "Граница первой строки","Многострочный текст","Рамка",
              "Последняя строка без полки","Объекты","Количество объектов",
              "Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEM);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Only the insertion point is required. "Положение полки" is resolved without a
                  // check.
                  if (par.Value["Точка вставки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      string res = "";
                      //Point
                      Point3d p = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                      string p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";
                      //Polka
                      p = Test.getPositionFromPoint(par.Value["Положение полки"]);
                      p1 = p.X.ToString().Replace(',', '.') + "," + p.Y.ToString().Replace(',', '.') + "," + p.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + p1 + " ";

                      //Arrow
                      switch (par.Value["Стрелка"])
                      {
                          case "0":
                          default:
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C79,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7A,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7D,1 ";
                              break;

                          case "5":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7B,1 ";
                              break;

                          case "6":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7C,1 ";
                              break;

                          // This variant also accepts arrow "8", which sends an entry with its own
                          // parameter. Other values behave as in the other scripts.
                          case "8":
                              res = res + "WM=DLG/0x8CA0,0x402,0x14A7,1 ";
                              break;
                      }

                      //Align
                      switch (par.Value["Выравнивание"])
                      {
                          case "0":
                          default:
                              // Same alignment mapping as the other scripts.
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                              break;

                          case "1":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                              break;

                          case "2":
                              res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                              break;
                      }

                      //mulyiline
                      if (par.Value["Многострочный текст"] == "1")
                      {
                          // Only "1" sets multiline. Frame, last-line and first-line-border below
                          // follow the same only-"1" rule.
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,1 ";
                      }
                      else 
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x14F0,0 ";
                      }
                      //rectangle
                      if (par.Value["Рамка"] == "1")
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x5B,0 ";
                      }
                      //last line without arrow
                      if (par.Value["Последняя строка без полки"] == "1")
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x6D,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x6D,0 ";
                      }
                      //first line border
                      if (par.Value["Граница первой строки"] == "1")
                      {
                          // The first-line-border flag is sent after the frame and last-line
                          // flags. Only "1" sends 1.
                          res = res + "WM=DLG/0x8CA0,0x402,0x3B,1 ";
                      }
                      else
                      {
                          res = res + "WM=DLG/0x8CA0,0x402,0x3B,0 ";
                      }
                      //texts
                      int id = 36100;
                      // Blanks five consecutive targets before any text is written. ids 36100 to
                      // 36104 become 0x8D04 to 0x8D08, each set to "".
                      for (int n = 0; n < 5; n++)
                      {
                          string ids = "0x" + id.ToString("X");
                          int intid = Convert.ToInt32(id) + 1;
                          id = intid;
                          res = res + "WM=DLG/" + ids + ",WM_SETTEXT,0,\"\" ";
                      }

                      string[] arr = par.Value["Тексты"].Split(';');

                      if (arr.Length == 0)
                          {
                              res = res + "WM=DLG/0x8D04,WM_SETTEXT,0,\"" + par.Value["Тексты"] + "\" ";
                          }
                      else
                      {
                              // Restarts at 36100 (0x8D04) so the texts overwrite the blanked
                              // targets in order. "A;B;C" fills 0x8D04, 0x8D05 and 0x8D06 and
                              // leaves the other two blank. A sixth text would go to 0x8D09,
                              // outside the blanked block.
                              id = 36100;
                              for (int n = 0; n < arr.Length; n++)
                              {
                                  string ids = "0x" + id.ToString("X");
                                  int intid = Convert.ToInt32(id) + 1;
                                  id = intid;
                                  res = res + "WM=DLG/" + ids + ",WM_SETTEXT,0,\"" + arr[n] + "\" ";
                              }                      
                      }

                      // The IDOK entry ends the script. The notification and execution follow.
                      res = res + "WM=DLG,WM_COMMAND,IDOK";
                     McContext.ShowNotification("notem " + res);
                     McContext.TestExecuteCommand("notem", res);
                     testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }

      /// <summary>
      /// WM=DLG script for "notep". It sends the insertion point, one leader point, the arrow and
      /// alignment choices, two flags, an angle-step combo index and two fixed text fields.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTEP, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEP()
      {          
          string[] names = new string[] {
              "Точка вставки","Текст1","Текст2","Выравнивание",
              "Многострочный текст","Рамка",
              "Шаг угла наклона","Стрелка","Выноски",
              "Объекты","Количество объектов","Образец","Коментарий"                          
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEP);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {                  
                  // Both the insertion point and "Выноски" must be non-empty for the row to run.
                  if (par.Value["Точка вставки"].Length != 0 
                      && par.Value["Выноски"].Length != 0
                      )
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      string[] Arrs = par.Value["Выноски"].Split(';');
                      string res = "";
                  // Curve
                  Point3d pt = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                  // The insertion point is emitted before the leader point here, the reverse of
                  // the "note" script. Only Arrs[0] is sent, so extra leader points in the cell
                  // have no effect.
                  string pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                  res = res + "pt=" + pt1 + " ";

                  // Linders
                      pt = Test.getPositionFromPoint(Arrs[0]);
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + pt1 + " ";
                  
              //Arrow
              switch (par.Value["Стрелка"])
              {
                  case "0":
                  default:
                      // Same arrow mapping as in the other scripts.
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C79,1 ";
                      break;

                  case "1":
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C7A,1 ";
                      break;

                  case "2":
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C7D,1 ";
                      break;

                  case "5":
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C7B,1 ";
                      break;

                  case "6":
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C7C,1 ";
                      break; 
              }

              //Align
              switch (par.Value["Выравнивание"])
              {
                  case "0":
                  default:
                      // Same alignment mapping as in the other scripts.
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                      break;
                  
                  case "1":
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                      break;
                  
                  case "2":
                      res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                      break;
              }

              //mulyiline
              if (par.Value["Многострочный текст"] == "1")
              {
                  // Only "1" turns a flag on, for both multiline and frame.
                  res = res + "WM=DLG/0x8CA0,0x402,0x14F0,1 ";
              }
              else
              {
                  res = res + "WM=DLG/0x8CA0,0x402,0x14F0,0 ";
              }
              //rectangle
              if (par.Value["Рамка"] == "1")
              {
                  res = res + "WM=DLG/0x8CA0,0x402,0x5B,1 ";
              }
              else
              {
                  res = res + "WM=DLG/0x8CA0,0x402,0x5B,0 ";
              }
              
              //Angle
              switch (par.Value["Шаг угла наклона"])
              {
                  // The same angle-to-index table as the "notek" script, but aimed at 0x15E8. A
                  // value outside the table adds no selection entry.
                  case "0":
                    res = res + "WM=DLG/0x15E8,CB_SETCURSEL,0 ";
                  break;

                  case "Произвольный":
                    res = res + "WM=DLG/0x15E8,CB_SETCURSEL,0 ";
                  break;

                  case "15":
                    res = res + "WM=DLG/0x15E8,CB_SETCURSEL,1 ";
                  break;

                  case "30":
                    res = res + "WM=DLG/0x15E8,CB_SETCURSEL,2 ";
                  break;

                  case "45":
                    res = res + "WM=DLG/0x15E8,CB_SETCURSEL,3 ";
                  break;

                  case "90":
                    res = res + "WM=DLG/0x15E8,CB_SETCURSEL,4 ";
                  break;
              }
              
              // "Текст1" goes to 0x15E6 and "Текст2" to 0x15E7. Both are always sent, so an empty
              // cell writes an empty string.
              string text1 = par.Value["Текст1"];
              res = res + "WM=DLG/0x15E6,WM_SETTEXT,0,\"" + text1 + "\" ";

              string text2 = par.Value["Текст2"];
              res = res + "WM=DLG/0x15E7,WM_SETTEXT,0,\"" + text2 + "\" ";                                          

              // The leading space only doubles the separator before the final IDOK entry.
              res = res + " WM=DLG,WM_COMMAND,IDOK";
              
              McContext.ShowNotification("notep " + res);
              McContext.TestExecuteCommand("notep", res);

              // The row and the pre-creation snapshot are passed to handleCheck1.
              testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          testSet.testCheck();
      }

      /// <summary>
      /// WM=DLG script for "notes". Each stroke is sent as an object name paired with a point, then
      /// the shelf point, the stroke mode, the alignment and three text fields.
      /// </summary>
      [CommandMethod(T_NOTE_CREATE_NOTES, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTES()
      {
          string[] names = new string[] {   
              "Точка полки", "Первый штрих(точка)","Второй штрих(точка)","Один штрих","Выравнивание",
              "Номер узла","Номер листа","Адрес узла",
              "Объекты","Количество объектов","Образец","Коментарий"            
                          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTES);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {                  
                  // Only the shelf point is required. Both stroke cells must still hold
                  // "name,point" pairs, or indexing arr[1] throws and the row is reported through
                  // falseTestRun.
                  if (par.Value["Точка полки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      string res = "";
                      // Curve

                      string[] arr = par.Value["Первый штрих(точка)"].Split(',');
                      // Example: "Line1,P1" splits into ["Line1","P1"]. P1 is resolved to
                      // coordinates and the entry becomes "obj=Line1,pt=x,y,z ".
                      Point3d pt = Test.getPositionFromPoint(arr[1]);
                      string pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "obj=" + arr[0] + ",pt=" + pt1 + " ";

                      arr = par.Value["Второй штрих(точка)"].Split(',');
                      pt = Test.getPositionFromPoint(arr[1]);
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "obj=" + arr[0] + ",pt=" + pt1 + " ";                            

                      // The shelf point comes after both stroke entries.
                      pt = Test.getPositionFromPoint(par.Value["Точка полки"]);
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      res = res + "pt=" + pt1 + " ";                              

                   //One Stroke
                   switch (par.Value["Один штрих"])
                   {
                       // "1" picks the single-stroke entry. "0", an empty cell and anything else
                       // pick the other entry.
                       case "0":
                       default:
                           res = res + "WM=DLG/0x8CA0,0x402,0x9CD1,1 ";
                           break;
                       case "1":
                           res = res + "WM=DLG/0x8CA0,0x402,0x9CD0,1 ";
                           break;
                   }

                  //Align
                  switch (par.Value["Выравнивание"])
                  {
                      case "0":
                      default:
                          // Same alignment mapping as in the other scripts.
                          res = res + "WM=DLG/0x8CA0,0x402,0x9C7F,1 ";
                          break;

                      case "1":
                          res = res + "WM=DLG/0x8CA0,0x402,0x9C80,1 ";
                          break;

                      case "2":
                          res = res + "WM=DLG/0x8CA0,0x402,0x9C81,1 ";
                          break;
                  }

                  // The three fields are always sent. Here "Номер узла" goes to 0x15DA, "Адрес
                  // узла" to 0x15D9 and "Номер листа" to 0x15DB, which differ from the "notek"
                  // targets.
                  string NumberKnot = par.Value["Номер узла"];
                  res = res + "WM=DLG/0x15DA,WM_SETTEXT,0,\"" + NumberKnot + "\" ";

                  string AddressKnot = par.Value["Адрес узла"];
                  res = res + "WM=DLG/0x15D9,WM_SETTEXT,0,\"" + AddressKnot + "\" ";

                  string NumberSheet = par.Value["Номер листа"];
                  res = res + "WM=DLG/0x15DB,WM_SETTEXT,0,\"" + NumberSheet + "\" ";

                  // The IDOK entry is appended last.
                  res = res + "WM=DLG,WM_COMMAND,IDOK";
                  

                  McContext.ShowNotification("notes " + res);
                  McContext.TestExecuteCommand("notes", res);

                  testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }
          testSet.testCheck();
      }

      #region Модельное тестироване
      // Modelirovania testirovania
      [CommandMethod(T_NOTE_CREATE_NOTE_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTE_MCAD()
      {
          // Creates the universal note directly through McNote instead of running a command. It
          // sets the origin, adds leader segments, sets the arrow, dulling and type, adds text
          // items and registers the DbEntity with Common.addObject.
          string[] names = new string[] {
              "Точка вставки","Тип", "Тексты","Выноски","Притупление","Стрелка","Многострочный текст","Рамка",
              "Последняя строка без полки","Выравнивание",            
              "Объекты","Количество объектов","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTE_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Both the insertion point and "Выноски" must be non-empty, so the whitespace
                  // check further down only rejects a cell made entirely of spaces.
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      
                      // The new note is only in memory until Common.addObject receives its
                      // DbEntity at the end of the row.
                      McNote note = new McNote();
                      
                      // Curve
                      Point3d pt = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                      // Origin is set before the leaders because every segment added below ends at
                      // note.Origin.
                      note.Origin = pt;                      
                      
                      // Linders
                      McBaseLeader leader = note.Leader;
                      
                      // A cell of only spaces skips both the segments and SetArrows.
                      if (par.Value["Выноски"].Trim() != "")
                      {
                        string[] Arrs = par.Value["Выноски"].Split(';');
                                             
                        foreach (string arr in Arrs)
                        {                          
                            // One leader segment per ';'-separated point, each running from that
                            // point to the note origin.
                            McBLSegment mcBLSegment = leader.AddSegment(Test.getPositionFromPoint(arr), note.Origin);
                        }
                        
                        // The arrow cell is parsed as an integer and cast to Arrows. A non-numeric
                        // cell makes int.Parse throw, and the row is reported through
                        // falseTestRun. SetArrows is called once after all segments exist.
                        leader.SetArrows((Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]), 5);                                           
                      }
                      
                      // "Стрелка", "Притупление" and "Тип" must all hold integers. Dulling is on
                      // only for exactly 1, and the type number is cast directly to
                      // McNote.NoteType.
                      note.Arrow = (Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]);
                      note.IsDulling = (int.Parse(par.Value["Притупление"])==1);
                      note.Type = (Pelvira.Symbols.McNote.NoteType)int.Parse(par.Value["Тип"]);
                      // Any existing text items are removed, so the note holds only the texts
                      // added below.
                      note.Items.Clear();
                      
                      if (par.Value["Тексты"].Trim() != "")
                      {
                          string[] arr;
                          arr = par.Value["Тексты"].Split(';');

                              // The number of lines kept depends on the type. Type 0 keeps 2, type
                              // 1 keeps all, and any other type keeps 1, always capped at the
                              // number of texts. Examples: type 0 with "A;B;C" keeps A and B; type
                              // 1 keeps all three; type 3 keeps only A; type 0 with just "A" is
                              // capped to 1.
                              int count = 1;
                              if (int.Parse(par.Value["Тип"]) == 0) count = 2;
                              if (int.Parse(par.Value["Тип"]) == 1) count = arr.Length;
                              if (count > arr.Length) count = arr.Length;
                              for (int n = 0; n < count; n++)
                              {
                                note.Items.Add(arr[n]);
                                // Alignment is applied to the item just added, so every item gets
                                // the same alignment: "1" gives Center, "2" gives Right and
                                // anything else gives Left.
                                if (par.Value["Выравнивание"] == "1")
                                {
                                  note.Items[note.Items.Count - 1].HorizontalAligment = Pelvira.Geometry.HorizTextAlign.Center;
                                }
                                else
                                  if (par.Value["Выравнивание"] == "2")
                                  {
                                    note.Items[note.Items.Count - 1].HorizontalAligment = Pelvira.Geometry.HorizTextAlign.Right;
                                  }
                                else
                                  {
                                    note.Items[note.Items.Count - 1].HorizontalAligment = Pelvira.Geometry.HorizTextAlign.Left;
                                  }                                                                                        
                              }
                      }
                      
                      // The entity is added to the drawing first, and the check then runs against
                      // the snapshot taken before the note was built.
                      Common.addObject(note.DbEntity);
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }
      
      [CommandMethod(T_NOTE_CREATE_NOTEC_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEC_MCAD()
      {
          // Creates a comb note directly through McNoteComb, setting the start and end points,
          // arrow, text lines, alignment, leader segments and angle step, then adding it.
          string[] names = new string[] {
              "Точка вставки","Полка", "Тексты","Стрелка","Выноски","Шаг угла наклона","Объекты",
              "Многострочный текст","Рамка","Ориентация гребня","Выравнивание",
              "Количество объектов","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEC_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Only the insertion point is required here, so rows with an empty "Выноски"
                  // still create a comb without leader segments.
                  if (par.Value["Точка вставки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      McNoteComb mcNoteComb = new McNoteComb();

                      // End comes from "Полка" and Start from the insertion point. This is the
                      // same pair of points the script variant sends after "opt= ".
                      mcNoteComb.End = Test.getPositionFromPoint(par.Value["Полка"]);
                      mcNoteComb.Start = Test.getPositionFromPoint(par.Value["Точка вставки"]);

                      mcNoteComb.Arrow = (Pelvira.Geometry.Arrows) int.Parse(par.Value["Стрелка"]);

                      // After the loop, FirstLine holds the first text and SecondLine the second.
                      // Texts after the second are not used, and a single text leaves SecondLine
                      // at its default.
                      string[] Texts = par.Value["Тексты"].Split(';');
                      for (int i = 0; i < Texts.Length; i++)
                      {
                        mcNoteComb.FirstLine = Texts[0];
                        if (i == 1)
                        {
                          mcNoteComb.SecondLine = Texts[i];
                        }
                      }

                      // "Выравнивание" must be an integer. It is cast directly to HorizTextAlign
                      // with no range check.
                      mcNoteComb.Align = (Pelvira.Geometry.HorizTextAlign)int.Parse(par.Value["Выравнивание"]);
                      
                      // Linders
                      McBaseLeader leader = mcNoteComb.Leader;

                      if (par.Value["Выноски"].Trim() != "")
                      {
                          string[] Arrs = par.Value["Выноски"].Split(';');

                          foreach (string arr in Arrs)
                          {
                              // The insertion point is resolved again for every leader point, so
                              // each segment runs from its leader point to the same start point.
                              Point3d pt1 = Test.getPositionFromPoint(par.Value["Точка вставки"]);
                              Point3d pt2 = Test.getPositionFromPoint(arr);
                              McBLSegment mcBLSegment = leader.AddSegment(pt2, pt1);
                              // Start and End are set explicitly on the returned segment after
                              // AddSegment, using the same two points passed to it.
                              mcBLSegment.Start = pt2;
                              mcBLSegment.End = pt1;
                          }

                          // Arrows are applied once, after all segments are added.
                          leader.SetArrows((Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]), 5);
                      }

                      // The angle step is parsed as a number of degrees and converted to radians.
                      // Example: "30" becomes 30° in radians. A non-numeric value such as
                      // "Произвольный", or an empty cell, makes double.Parse throw, and the row is
                      // reported through falseTestRun.
                      mcNoteComb.LineAngleStep = Test.DegreeToRadian(double.Parse(par.Value["Шаг угла наклона"]));

                      // The entity is added to the drawing, and then the row is checked against
                      // the earlier snapshot.
                      Common.addObject(mcNoteComb.DbEntity);
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          testSet.testCheck();
      }

      [CommandMethod(T_NOTE_CREATE_NOTEH_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEH_MCAD()
      {
          // Creates a chain note directly through McNoteChain: origin, alignment, leader segments
          // from the point halves of "Выноски", arrow and up to two text lines.
          string[] names = new string[] { 
              "Точка вставки","Тексты","Выравнивание",
              "Многострочный текст","Рамка",
              "Стрелка","Выноски",
              "Объекты","Количество объектов","Образец","Коментарий"               
              };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEH_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Only the insertion point is required. "Выравнивание" and "Стрелка" must still
                  // be integers.
                  if (par.Value["Точка вставки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();
                      McNoteChain mcNoteChain = new McNoteChain();
                      
                      // Curve
                      mcNoteChain.Origin = Test.getPositionFromPoint(par.Value["Точка вставки"]);

                      // Align
                      mcNoteChain.Align = (Pelvira.Geometry.HorizTextAlign)int.Parse(par.Value["Выравнивание"]);

                      // Linders
                      McBaseLeader leader = mcNoteChain.Leader;

                      if (par.Value["Выноски"].Trim() != "")
                      {
                          // Splitting on both ';' and ',' flattens "L1,p1;L2,p2" into
                          // ["L1","p1","L2","p2"]. Starting at index 1 and stepping by 2 picks p1
                          // and p2, the point halves.
                          string[] arrs = par.Value["Выноски"].Split(';', ',');
                          for (int i = 1; i < arrs.Length; i += 2)
                          {
                              string arr = arrs[i];
                              // Each segment ends at the origin set above, so the origin must be
                              // assigned before this loop.
                              McBLSegment mcBLSegment = leader.AddSegment(Test.getPositionFromPoint(arr), mcNoteChain.Origin);
                          }
                          leader.SetArrows((Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]), 5);
                      }

                      //Arrow
                      mcNoteChain.Arrow = (Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]);
                      
                      string[] Texts = par.Value["Тексты"].Split(';');
                      
                      // The first text is always assigned, even when empty. The second is assigned
                      // only when a ';' is present, and any further texts are ignored.
                      mcNoteChain.FirstLine = Texts[0];
                      
                      if (Texts.Length > 1)
                      {
                          mcNoteChain.SecondLine = Texts[1];
                      }


                      // The entity is added to the drawing, and then the row is checked.
                      Common.addObject(mcNoteChain.DbEntity);
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }

      [CommandMethod(T_NOTE_CREATE_NOTEK_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEK_MCAD()
      {
          // Creates a knot note directly through McNoteKnot. It sets the centre, the shelf point,
          // the angle step, the alignment and the three texts, and derives the oval radii from the
          // size point.
          string[] names = new string[] {
              "Точка полки","Центр овала","Размер овала(точка)",
              "Выравнивание","Шаг угла наклона",
              "Номер узла","Номер листа","Адрес узла",
              "Объекты","Количество","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEK_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Only the shelf point is checked. "Центр овала" and "Размер овала(точка)" are
                  // resolved without a check.
                  if (par.Value["Точка полки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();

                      McNoteKnot mcNoteKnot = new McNoteKnot();

                      // The centre is set first because both radii below are measured from
                      // mcNoteKnot.Center.
                      mcNoteKnot.Center = Test.getPositionFromPoint(par.Value["Центр овала"]);
                      mcNoteKnot.Rack = Test.getPositionFromPoint(par.Value["Точка полки"]);

                      // Задаем угол
                      double angl = 0;
                      // An empty cell or "Произвольный" leaves the angle at 0. Any other text must
                      // parse as degrees, or double.Parse throws and the row fails.
                      if (par.Value["Шаг угла наклона"].Length != 0)
                      {
                        if (par.Value["Шаг угла наклона"] != "Произвольный")
                        {
                          angl = double.Parse(par.Value["Шаг угла наклона"]);
                        }
                      }
                      // The value is stored in radians. "45" becomes 45° converted by
                      // Test.DegreeToRadian.
                      mcNoteKnot.DAngl = Test.DegreeToRadian(angl);

                      // Align Устанавливаем выравнивание
                      mcNoteKnot.Align = (Pelvira.Geometry.HorizTextAlign)int.Parse(par.Value["Выравнивание"]);
                      
                      // Задаем тексты - номер узла,адрес, лист
                      mcNoteKnot.Knot = par.Value["Номер узла"];
                      // "Номер узла" goes to Knot, "Адрес узла" to Note and "Номер листа" to
                      // Sheet.
                      mcNoteKnot.Note = par.Value["Адрес узла"];
                      mcNoteKnot.Sheet = par.Value["Номер листа"];                      
                      
                      // Устанавливаем радиус овала
                      mcNoteKnot.XRadius = Math.Abs(Test.getPositionFromPoint(par.Value["Размер овала(точка)"]).X - mcNoteKnot.Center.X);
                      // The radii are the absolute X and Y distances from the size point to the
                      // centre. Example: centre (0,0) and size point (10,5) give XRadius 10 and
                      // YRadius 5, and a size point of (-5,5) gives 5 and 5.
                      mcNoteKnot.YRadius = Math.Abs(Test.getPositionFromPoint(par.Value["Размер овала(точка)"]).Y - mcNoteKnot.Center.Y);
                      
                      // Equal radii turn on Circle. In the examples above, (10,5) leaves it false
                      // and (-5,5) sets it true. Because the comparison is exact, a tiny floating
                      // difference counts as unequal.
                      if(mcNoteKnot.XRadius == mcNoteKnot.YRadius)
                      {
                          mcNoteKnot.Circle = true;                          
                      }
                      else
                      {                          
                          mcNoteKnot.Circle = false;
                      }
                      
                      // The entity is added to the drawing, and then the row is checked.
                      Common.addObject(mcNoteKnot.DbEntity);
                      
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }

      [CommandMethod(T_NOTE_CREATE_NOTEM_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEM_MCAD()
      {
          // Creates a multilayer note directly through McNoteMultilayer: arrow, start and end
          // points, two flags and one text unit per ';'-separated text.
          string[] names = new string[] {
              "Точка вставки","Положение полки","Стрелка","Выравнивание","Тексты",
              "Граница первой строки","Многострочный текст","Рамка",
              "Последняя строка без полки","Объекты","Количество объектов",
              "Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEM_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Only the insertion point is required. "Стрелка", "Граница первой строки" and
                  // "Рамка" must still hold integers, or int.Parse throws.
                  if (par.Value["Точка вставки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();

                      // The multiline and last-line columns are not read in this variant.
                      McNoteMultilayer mcNoteMultilayer = new McNoteMultilayer();

                      //Arrow
                      mcNoteMultilayer.Arrow = (Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]);

                      //Point
                      mcNoteMultilayer.Start = Test.getPositionFromPoint(par.Value["Точка вставки"]);

                      //Polka
                      mcNoteMultilayer.End = Test.getPositionFromPoint(par.Value["Положение полки"]);

                      //first line border
                      mcNoteMultilayer.IsOnUpCorner = (int.Parse(par.Value["Граница первой строки"]) == 1);

                      //rectangle
                      mcNoteMultilayer.IsVerticalLine = (int.Parse(par.Value["Рамка"]) == 1);

                      //Align
                      Pelvira.Geometry.HorizTextAlign align = 0;
                      // A blank alignment cell leaves align at 0. Otherwise the cell must be an
                      // integer and is cast directly.
                      if (par.Value["Выравнивание"].Trim() != "")
                      {
                          align = (Pelvira.Geometry.HorizTextAlign)int.Parse(par.Value["Выравнивание"]);
                      }

                      // Existing units are cleared, so the object holds only the texts added
                      // below. With a blank "Тексты" it ends up with no units.
                      McNoteUnit.McNoteUnitCollection units = mcNoteMultilayer.Units;
                      units.Clear();
                      
                      //Texts
                      if (par.Value["Тексты"].Trim() != "")
                      {
                          string[] arr = par.Value["Тексты"].Split(';');
                          foreach (string Str in arr)
                          {
                            // Every text becomes its own unit, all with the same alignment.
                            // "A;B;C" gives three units.
                            units.Add(new McNoteUnit(Str,align));
                          }

                      }
                      
                      
                      // The entity is added to the drawing, and then the row is checked.
                      Common.addObject(mcNoteMultilayer.DbEntity);
                      
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          testSet.testCheck();
      }
      
      [CommandMethod(T_NOTE_CREATE_NOTEP_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTEP_MCAD()
      {
          // Creates a position note directly through McNotePosition: origin, leader segments,
          // arrow, angle step, two text lines and alignment.
          string[] names = new string[] {
              "Точка вставки","Текст1","Текст2","Выравнивание",
              "Многострочный текст","Рамка",
              "Шаг угла наклона","Стрелка","Выноски",
              "Объекты","Количество объектов","Образец","Коментарий"                          
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEP_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();

                      McNotePosition mcNotePosition = new McNotePosition();

                      // The origin is set before the leaders because each segment ends at
                      // mcNotePosition.Origin.
                      mcNotePosition.Origin = Test.getPositionFromPoint(par.Value["Точка вставки"]);

                      // Linders
                      McBaseLeader leader = mcNotePosition.Leader;

                      if (par.Value["Выноски"].Trim() != "")
                      {
                          string[] Arrs = par.Value["Выноски"].Split(';');

                          foreach (string arr in Arrs)
                          {
                              // Every leader point is used here, unlike the script variant, which
                              // sends only the first.
                              McBLSegment mcBLSegment = leader.AddSegment(Test.getPositionFromPoint(arr), mcNotePosition.Origin);
                          }

                          leader.SetArrows((Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]), 5);
                      }

                      //Arrow
                      mcNotePosition.Arrow = (Pelvira.Geometry.Arrows)int.Parse(par.Value["Стрелка"]);

                      // Angle Step
                      double angl = 0;
                      // Same angle rule as the knot variant. An empty cell or "Произвольный" gives
                      // 0, and anything else must parse as degrees.
                      if (par.Value["Шаг угла наклона"].Length != 0)
                      {
                        if (par.Value["Шаг угла наклона"] != "Произвольный")
                        {
                          angl = double.Parse(par.Value["Шаг угла наклона"]);
                        }
                      }
                      // The angle step is stored in radians.
                      mcNotePosition.LeaderAngleStep = Test.DegreeToRadian(angl);

                      //Texts
                      mcNotePosition.FirstLine = par.Value["Текст1"];
                      // Both lines are assigned as-is, so an empty cell gives an empty line.
                      mcNotePosition.SecondLine = par.Value["Текст2"];

                      //Align
                      mcNotePosition.Align = (Pelvira.Geometry.HorizTextAlign)int.Parse(par.Value["Выравнивание"]);
                      
                      // The entity is added to the drawing, and then the row is checked.
                      Common.addObject(mcNotePosition.DbEntity);
                      
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          testSet.testCheck();
      }
      
      [CommandMethod(T_NOTE_CREATE_NOTES_MCAD, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void TEST_NOTE_CREATE_NOTES_MCAD()
      {
          // Creates a secant knot note directly through McNoteSecant: two stroke points, a shelf
          // point, the stroke mode, alignment and three texts.
          string[] names = new string[] {   
              "Точка полки", "Первый штрих(точка)","Второй штрих(точка)","Один штрих","Выравнивание",
              "Номер узла","Номер листа","Адрес узла",
              "Объекты","Количество объектов","Образец","Коментарий"
                          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTES_MCAD);
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка полки"].Length != 0)
                  {
                      List<McObjectId> oldIds = Test.GetIds();

                      McNoteSecant mcNoteSecant = new McNoteSecant();

                      // Only the part after the first ',' of each stroke cell is used as the
                      // point. The object name in front is ignored here, unlike the script
                      // variant, which sends it as "obj=".
                      mcNoteSecant.FirstPnt = Test.getPositionFromPoint(par.Value["Первый штрих(точка)"].Split(',')[1]);
                      mcNoteSecant.SecondPnt = Test.getPositionFromPoint(par.Value["Второй штрих(точка)"].Split(',')[1]);
                      // Rack takes the shelf point, the only column checked by the row guard.
                      mcNoteSecant.Rack = Test.getPositionFromPoint(par.Value["Точка полки"]);

                      //One Stroke
                      mcNoteSecant.SingleStroke = (int.Parse(par.Value["Один штрих"]) == 1);
                      
                       //Align
                      mcNoteSecant.Align = (Pelvira.Geometry.HorizTextAlign)int.Parse(par.Value["Выравнивание"]);

                      // Same text mapping as the knot variant: "Номер узла" goes to Knot, "Адрес
                      // узла" to Note and "Номер листа" to Sheet.
                      mcNoteSecant.Knot = par.Value["Номер узла"];

                      mcNoteSecant.Note = par.Value["Адрес узла"];

                      mcNoteSecant.Sheet = par.Value["Номер листа"];
                      
                      // The entity is added to the drawing, and then the row is checked.
                      Common.addObject(mcNoteSecant.DbEntity);
                                            
                      testSet.handleCheck1("Объекты", par, oldIds);
                      
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }
          testSet.testCheck();
      }

      #endregion
      #region Ручное тестирование
      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTE_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTE_EX()
      {
          // Drives the "note" command through window-automation entries. It picks the points,
          // replays the previous row's queued steps, sets the toolbar choices, adds extra leaders,
          // fills the text editors and presses the ОК button.
          string[] names = new string[] {
              "Точка вставки","Тип", "Тексты","Выноски","Притупление","Стрелка","Многострочный текст","Рамка",
              "Последняя строка без полки","Выравнивание",            
              "Объекты","Количество объектов","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTE_EX);
          // listCommand is the Common's own DataList, not a copy, so clearing and filling it
          // changes the list held by testSet. lastCommand outlives each row and carries steps into
          // the next processed row.
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {

                      List<McObjectId> oldIds = Test.GetIds();
                      // The shared list is emptied for every processed row. A skipped row leaves
                      // it and lastCommand untouched.
                      listCommand.Clear();

                      // выноски
                      string[] Arrs = par.Value["Выноски"].Split(';');
                      // The first leader point is queued twice, once plain and once with LEFT,
                      // followed by the insertion point in the same two forms.
                      Point pt = Test.getWorldPositionFromPoint(Arrs[0]);
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);

                      // кривая
                      pt = Test.getWorldPositionFromPoint(par.Value["Точка вставки"]);
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);

                      // Steps queued by the previous processed row are inserted after the points
                      // and before this row's toolbar entries, then forgotten. A toggle pressed in
                      // one row is therefore pressed a second time at the start of the next row's
                      // settings.
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();
                      // линии
                      for (int i = 0; i < 10; i++)
                      {
                          // Ten identical tc1 entries on toolbar 0 are queued before any setting.
                          listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                      }
                      // первая строка без разрыва без полки
                      int ind = 0;
                      // The tc3 entry on toolbar 0 is always queued, whatever the type.
                      listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc3");                   
                      // первая строка без разрыва без полки
                      ind = int.Parse(par.Value["Тип"]);
                      // ind was parsed from "Тип" on the line above, before this length test, so
                      // an empty "Тип" throws there and the row fails. ind is reused later to
                      // decide how many texts are written.
                      if (par.Value["Тип"].Length != 0)
                      {
                          // Type 1 queues tc4 on toolbar 0 and is not replayed in the next row.
                          if (ind == 1) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc4");
                          // Types 2, 3 and 4 queue tc3, tc4 or tc5 on toolbar 1 and queue the same
                          // entry for the next row. Type 0 adds nothing here.
                          if (ind == 2) 
                          { 
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc3");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc3");
                          }
                          if (ind == 3) 
                          { 
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc4");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc4");
                          }
                          if (ind == 4)
                          {
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc5");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc5");
                          }
                      }
                      // притупить
                      if (par.Value["Притупление"].Length != 0)
                      {
                          // Any non-zero dulling value presses tc7 on toolbar 1 and queues it
                          // again for the next row.
                          if (int.Parse(par.Value["Притупление"]) != 0)
                          {
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc7");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/1/tc7");
                          }
                      }

                      // стрелки по умолчанию
                      listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc11");                      
                      // tc11 is always pressed first. Arrow 1 leaves it at that, while 0, 2, 5 and
                      // 6 follow with tc10, tc12, tc13 or tc14. Other values add nothing after
                      // tc11.
                      if (par.Value["Стрелка"].Length != 0)
                      {
                          int arrow = int.Parse(par.Value["Стрелка"]);                          
                          if (arrow != 1)
                          {
                              if (arrow == 0) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc10");
                              if (arrow == 2) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc12");
                              if (arrow == 5) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc13");
                              if (arrow == 6) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc14");
                          }
                      }
                      // выравнивание текста
                      listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc16");   
                      // tc16 is always pressed first. Alignment 1 adds tc17 and 2 adds tc18, and 0
                      // or other values stop at tc16.
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 0)
                          {
                              if(int.Parse(par.Value["Выравнивание"]) == 1) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc17");
                              if(int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc18");
                          }
                      }
                      // многострочный текст
                      if (par.Value["Многострочный текст"].Length != 0)
                      {
                          // Each non-zero flag presses its button now and queues the same press
                          // for the next row: multiline tc6, frame tc7, last line tc8. A zero or
                          // empty cell adds nothing.
                          if (int.Parse(par.Value["Многострочный текст"]) != 0)
                          {
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc6");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc6");
                          }
                      }
                      // рамка
                      if (par.Value["Рамка"].Length != 0)
                      {
                          if (int.Parse(par.Value["Рамка"]) != 0)
                          {
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc7");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc7");
                          }
                      }
                      // Последняя строка без полки
                      if (par.Value["Последняя строка без полки"].Length != 0)
                      {
                          if (int.Parse(par.Value["Последняя строка без полки"]) != 0)
                          {
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc8");
                              lastCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc8");
                          }
                      }
                      //доп выноски
                      if (Arrs.Length > 1)
                      {
                          // Only when there is more than one leader: tc22 is pressed, every point
                          // from index 1 on is queued in the same two forms, and "c {ENTER}" ends
                          // the list. A single leader adds none of this.
                          listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc22");
                          for (int i = 1; i < Arrs.Length; i++)
                          {
                              pt = Test.getWorldPositionFromPoint(Arrs[i]);
                              listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                              listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                          }
                          listCommand.Add("c {ENTER}");

                      }
                      //Tex Edit
                      if (par.Value["Тексты"].Trim() != "")
                      {
                          // тексты 
                          string[] arr = par.Value["Тексты"].Split(';');
                          // Same count rule as the direct variant, using ind from "Тип": type 0
                          // keeps 2, type 1 keeps all, and other types keep 1, capped at the
                          // number of texts. Type 0 with "A;B;C" gives Count 2.
                          int Count = 1;
                          if (ind == 0) Count = 2;
                          if (ind == 1) Count = arr.Length;
                          if (Count > arr.Length) Count = arr.Length;
                          if (Count > 1)
                          {
                              // tc0 is pressed Count−1 times before any text is typed. With Count
                              // 2 that is one press.
                              for (int i = 1; i < Count; i++)
                              {
                                  listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                              }
                          }
                          for (int i = 0; i < Count; i++)
                          {
                              // Text i is typed into editor instance i, so "A;B" puts A in
                              // RICHEDIT50W/0 and B in RICHEDIT50W/1.
                              listCommand.Add("w Универсальная выноска/#32770/0/go>/RICHEDIT50W/" + i.ToString() + "/st" + arr[i]);
                          }
                      }
                          
                      // нажимаем кнопку ок
                      listCommand.Add("w Универсальная выноска/#32770/0/go>ОК/Button/0/bc0");
                      

                      // Наша команда
                      TestTool.Test.ExecuteCommand("note", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          // Runs once after the loop over all rows.
          testSet.testCheck();
      }
      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTEC_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTEC_EX()
      {
          // Drives the "notec" command through window-automation entries: optional leader points,
          // the insertion and shelf points, the replayed steps, arrow, alignment, toggles, texts
          // and angle step, then the ОК button.
          string[] names = new string[] {
              "Точка вставки","Полка", "Тексты","Стрелка","Выноски","Шаг угла наклона","Объекты",
              "Многострочный текст","Рамка","Ориентация гребня","Выравнивание",
              "Количество объектов","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEC_EX);
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {

                      // The shared list is emptied only for rows that pass the guard.
                      listCommand.Clear();
                      List<McObjectId> oldIds = Test.GetIds();

                      // выноски
                      string[] Arrs = par.Value["Выноски"].Split(';');
                      // доп выноски
                      if (Arrs.Length > 1)
                      {
                          // Leader points are queued only when the cell holds more than one. In
                          // that case all of them are sent, including index 0, followed by "c
                          // {ENTER}". A single leader point sends nothing.
                          for (int i = 0; i < Arrs.Length; i++)
                          {
                              Point pt = Test.getWorldPositionFromPoint(Arrs[i]);
                              listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                              listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                          }
                          listCommand.Add("c {ENTER}");
                      }
                      // кривая
                      Point p = Test.getWorldPositionFromPoint(par.Value["Точка вставки"]);
                      // The insertion point and then the shelf point follow, each queued plain and
                      // with LEFT.
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString());
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString() + LEFT);
                      // полка
                      p = Test.getWorldPositionFromPoint(par.Value["Полка"]);
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString());
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString() + LEFT);
                      // Steps queued by the previous processed row go in after the points and
                      // before this row's settings.
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();

                      int ind = 0;
                      if (par.Value["Стрелка"].Length != 0)
                      {
                          // "Стрелка" must be an integer when not empty. 0, 2, 5 and 6 each press
                          // one button, and 1 presses nothing.
                          ind = int.Parse(par.Value["Стрелка"]);
                          if (ind != 1)
                          {
                              if (ind == 0) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc3");
                              if (ind == 1) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc4");
                              if (ind == 2) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc5");
                              if (ind == 5) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc6");
                              if (ind == 6) listCommand.Add("w Универсальная выноска/#32770/0/go>/ToolbarWindow32/0/tc7");
                          }
                      }
                      // выравнивание текста
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 0)
                          {
                              if (int.Parse(par.Value["Выравнивание"]) == 0) listCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc9");
                              // Alignment 1 presses tc10 and 2 presses tc11. Alignment 0 or an
                              // empty cell presses nothing.
                              if (int.Parse(par.Value["Выравнивание"]) == 1) listCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc10");
                              if (int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc11");
                          }
                      }
                      // многострочный текст
                      if (par.Value["Многострочный текст"].Length != 0)
                      {
                          if (int.Parse(par.Value["Многострочный текст"]) != 0)
                          {
                              // Non-zero multiline presses tc0 and non-zero frame presses tc1.
                              // Each press is also queued for the next row.
                              listCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                              lastCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                          }
                      }
                      // рамка
                      if (par.Value["Рамка"].Length != 0)
                      {
                          if (int.Parse(par.Value["Рамка"]) != 0)
                          {
                              listCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                              lastCommand.Add("w Гребенчатая выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                          }
                      }

                      //Tex Edit
                      if (par.Value["Тексты"].Trim() != "")
                      {
                          // верхняя строка
                          listCommand.Add("w Гребенчатая выноска/#32770/0/go>/RichEdit20W/0/st");
                          // нижня строка
                          listCommand.Add("w Гребенчатая выноска/#32770/0/go>/RichEdit20W/1/st");

                          // тексты 
                          string[] arr = par.Value["Тексты"].Split(';');
                          // Both editors were emptied just above. Every text is then typed into
                          // the editor with its own index, so "A;B" fills editors 0 and 1.
                          int Count = arr.Length;
                          for (int i = 0; i < Count; i++)
                          {
                              listCommand.Add("w Гребенчатая выноска/#32770/0/go>/RichEdit20W/" + i.ToString() + "/st" + arr[i]);
                          }
                      }


                    // угол наклона
                     if (par.Value["Шаг угла наклона"].Length != 0)
                     {
                         // The angle text starts as "15". "0" becomes "Произвольный" and any other
                         // value is used as-is. Example: "30" types 30 now and queues 15 for the
                         // next row. A cell of "15" queues nothing.
                         string angl = "15";
                         if (par.Value["Шаг угла наклона"].Length != 0)
                         {
                           if (par.Value["Шаг угла наклона"] != "0")
                           {
                             angl = par.Value["Шаг угла наклона"];
                           }
                           else
                           {
                             angl = "Произвольный";
                           }
                         }
                       if (angl != "15")
                       {
                         listCommand.Add("w Гребенчатая выноска/#32770/0/go>/ComboBox/0/go>/Edit/0/st" + angl);
                         // The next processed row first types 15 into the combo's edit before its
                         // own settings.
                         lastCommand.Add("w Гребенчатая выноска/#32770/0/go>/ComboBox/0/go>/Edit/0/st15");
                       }
                     }

                      // нажимаем кнопку ок
                      listCommand.Add("w Гребенчатая выноска/#32770/0/go>ОК/Button/0/bc0");


                      // Наша команда
                      TestTool.Test.ExecuteCommand("notec", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          // Runs once after all rows.
          testSet.testCheck();
      }

      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTEH_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTEH_EX()
      {
          // Drives the "noteh" command through window-automation entries: leader points, the
          // insertion point, the replayed steps, arrow, alignment, toggles, texts and the ОК
          // button.
          string[] names = new string[] { 
              "Точка вставки","Тексты","Выравнивание",
              "Многострочный текст","Рамка",
              "Стрелка","Выноски",
              "Объекты","Количество объектов","Образец","Коментарий"               
              };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEH_EX);
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {
                      listCommand.Clear();
                      List<McObjectId> oldIds = Test.GetIds();

                      // выноски
                      string[] arrs = par.Value["Выноски"].Split(';', ',');
                      // With the ';' and ',' split, a single "L1,p1" already gives two elements,
                      // so one leader is sent. The loop takes the odd indexes, the point halves,
                      // and "c {ENTER}" follows.
                      if (arrs.Length > 1)
                      {
                          for (int i = 1; i < arrs.Length; i += 2)
                          {
                              Point p = Test.getWorldPositionFromPoint(arrs[i]);
                              listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString());
                              listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString() + LEFT);
                          }
                          listCommand.Add("c {ENTER}");
                      }
                      // кривая
                      Point pt = Test.getWorldPositionFromPoint(par.Value["Точка вставки"]);
                      // The insertion point is queued plain and with LEFT. The steps queued by the
                      // previous row follow.
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();

                      int ind = 0;
                      if (par.Value["Стрелка"].Length != 0)
                      {
                          // "Стрелка" must be an integer when not empty. 0, 2, 5 and 6 press one
                          // button each, and 1 presses nothing.
                          ind = int.Parse(par.Value["Стрелка"]);
                          if (ind != 1)
                          {
                              if (ind == 0) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc3");
                              if (ind == 1) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc4");
                              if (ind == 2) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc5");
                              if (ind == 5) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc6");
                              if (ind == 6) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc7");
                          }
                      }
                      // выравнивание текста
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 0)
                          {
                              // Alignment 1 presses tc10 and 2 presses tc11. Alignment 0 leads to
                              // no press.
                              if (int.Parse(par.Value["Выравнивание"]) == 1) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc10");
                              if (int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc11");
                              if (int.Parse(par.Value["Выравнивание"]) == 0) listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc9");
                          }
                      }
                      // многострочный текст
                      if (par.Value["Многострочный текст"].Length != 0)
                      {
                          if (int.Parse(par.Value["Многострочный текст"]) != 0)
                          {
                              // Non-zero multiline (tc0) and frame (tc1) are pressed and queued
                              // for the next row.
                              listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                              lastCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                          }
                      }
                      // рамка
                      if (par.Value["Рамка"].Length != 0)
                      {
                          if (int.Parse(par.Value["Рамка"]) != 0)
                          {
                              listCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                              lastCommand.Add("w Цепная выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                          }
                      }             

                      //Tex Edit
                      if (par.Value["Тексты"].Trim() != "")
                      {
                          // верхняя строка
                          listCommand.Add("w Цепная выноска/#32770/0/go>/RichEdit20W/0/st");
                          // нижня строка
                          listCommand.Add("w Цепная выноска/#32770/0/go>/RichEdit20W/1/st");

                          // тексты 
                          string[] arr = par.Value["Тексты"].Split(';');
                          // Both editors are emptied first, then text i goes to editor i.
                          int Count = arr.Length;
                          for (int i = 0; i < Count; i++)
                          {
                              listCommand.Add("w Цепная выноска/#32770/0/go>/RichEdit20W/" + i.ToString() + "/st" + arr[i]);
                          }
                      }
                                                
                      // нажимаем кнопку ок
                      listCommand.Add("w Цепная выноска/#32770/0/go>ОК/Button/0/bc0");


                      // Наша команда
                      TestTool.Test.ExecuteCommand("noteh", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          // Runs once after all rows.
          testSet.testCheck();
      }

      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTEK_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTEK_EX()
      {
          // Drives the "notek" command through window-automation entries: the oval centre, size
          // and shelf points, alignment, three texts and the angle step, then the ОК button.
          string[] names = new string[] {
              "Точка полки","Центр овала","Размер овала(точка)",
              "Выравнивание","Шаг угла наклона",
              "Номер узла","Номер листа","Адрес узла",
              "Объекты","Количество","Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEK_EX);
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Both the shelf point and the oval centre are required, matching the script
                  // variant.
                  if (par.Value["Точка полки"].Length != 0 && par.Value["Центр овала"].Length != 0)
                  {
                      listCommand.Clear();
                      List<McObjectId> oldIds = Test.GetIds();

                      // центр овала
                      Point pt = Test.getWorldPositionFromPoint(par.Value["Центр овала"]);
                      // The order is oval centre, size point, shelf point, each queued plain and
                      // with LEFT. The previous row's queued steps follow.
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                      // размер овала
                      pt = Test.getWorldPositionFromPoint(par.Value["Размер овала(точка)"]);
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                      // точка полки
                      pt = Test.getWorldPositionFromPoint(par.Value["Точка полки"]);
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();

                      // tc1 is always pressed. Alignment 0 adds tc0 and 2 adds tc2, so 1 or an
                      // empty cell stops at tc1.
                      listCommand.Add("w Узловая выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 1)
                          {
                              if (int.Parse(par.Value["Выравнивание"]) == 0) listCommand.Add("w Узловая выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                              if (int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Узловая выноска/#32770/0/go>/ToolbarWindow32/0/tc2");
                          }
                      }



                      // текст
                      if (par.Value["Номер узла"].Length != 0)                          
                      {
                          // Editor 0 gets "Номер узла", editor 1 "Номер листа" and editor 2 "Адрес
                          // узла". Empty cells are not typed at all.
                          listCommand.Add("w Узловая выноска/#32770/0/go>/RichEdit20W/0/st" + par.Value["Номер узла"]);
                      }
                      if (par.Value["Номер листа"].Length != 0)
                      {
                          listCommand.Add("w Узловая выноска/#32770/0/go>/RichEdit20W/1/st" + par.Value["Номер листа"]);
                      }
                      if (par.Value["Адрес узла"].Length != 0)
                      {
                          listCommand.Add("w Узловая выноска/#32770/0/go>/RichEdit20W/2/st" + par.Value["Адрес узла"]);
                      }
                      // угол наклона
                      if (par.Value["Шаг угла наклона"].Length != 0)
                      {
                          // Same angle rule as the comb automation. The default is "15", "0"
                          // becomes "Произвольный", and any non-"15" value is typed now with 15
                          // queued for the next row.
                          string angl = "15";

                          if (par.Value["Шаг угла наклона"].Length != 0)
                          {
                            if (par.Value["Шаг угла наклона"] != "0")
                            {
                              angl = par.Value["Шаг угла наклона"];
                            }
                            else
                            {
                              angl = "Произвольный";
                            }
                          }

                          if (angl != "15")
                          {                            
                            listCommand.Add("w Узловая выноска/#32770/0/go>/ComboBox/0/go>/Edit/0/st" + angl);
                            lastCommand.Add("w Узловая выноска/#32770/0/go>/ComboBox/0/go>/Edit/0/st15");
                          }                          
                      }
                      // нажимаем кнопку ок
                      listCommand.Add("w Узловая выноска/#32770/0/go>ОК/Button/0/bc0");


                      // Наша команда
                      TestTool.Test.ExecuteCommand("notek", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          // Runs once after all rows.
          testSet.testCheck();
      }

      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTEM_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTEM_EX()
      {
          // Drives the "notem" command through window-automation entries: the insertion and shelf
          // points, the replayed steps, a preset sequence of presses, arrow, alignment, four
          // flags, texts and the ОК button.
          string[] names = new string[] {
              "Точка вставки","Положение полки","Стрелка","Выравнивание","Тексты",
              "Граница первой строки","Многострочный текст","Рамка",
              "Последняя строка без полки","Объекты","Количество объектов",
              "Образец","Коментарий"
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEM_EX);
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  // Only the insertion point is required. "Положение полки" is resolved without a
                  // check.
                  if (par.Value["Точка вставки"].Length != 0)
                  {
                      listCommand.Clear();
                      List<McObjectId> oldIds = Test.GetIds();

                      // кривая
                      Point p = Test.getWorldPositionFromPoint(par.Value["Точка вставки"]);
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString());
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString() + LEFT);
                      // полка
                      p = Test.getWorldPositionFromPoint(par.Value["Положение полки"]);
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString());
                      listCommand.Add(sStr + p.X.ToString() + "," + p.Y.ToString() + LEFT);
                      // Steps queued by the previous processed row run after the two points and
                      // before this row's presses.
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();
                      // сброс текста, первая строка с разрывом, без полки
                      
                      listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc0");
                      
         
                      // линии
                      for (int i = 0; i < 10; i++)
                      {
                          // After one tc0 press, ten tc1 presses follow, then editor 0 is emptied.
                          listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc1");
                      }

                      // текст
                      listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/RICHEDIT50W/0/st");
                     
                      // стрелки по умолчанию
                      listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc9");  
                      // tc9 is always pressed first. Arrow 1 stops there, while 0, 2, 5, 6 and 8
                      // follow with tc8, tc10, tc11, tc12 or tc13.
                      if (par.Value["Стрелка"].Length != 0)
                      {
                          int ind = int.Parse(par.Value["Стрелка"]);
                          if (ind != 1)
                          {
                              if(ind == 0) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc8");
                              if(ind == 2) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc10");
                              if(ind == 5) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc11");
                              if(ind == 6) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc12");
                              if(ind == 8) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc13");                              
                          }
                      }
                      // выравнивание текста
                      listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc15"); 
                      // tc15 is always pressed first. Alignment 1 adds tc16 and 2 adds tc17.
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 0)
                          {
                              if(int.Parse(par.Value["Выравнивание"]) == 1) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc16");
                              if (int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc17");
                          }
                      }
                      // многострочный текст
                      if (par.Value["Многострочный текст"].Length != 0)
                      {
                          if (int.Parse(par.Value["Многострочный текст"]) != 0)
                          {
                              // Each non-zero flag is pressed now and queued for the next row:
                              // multiline tc3, first-line border tc4, frame tc5, last line tc6.
                              listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc3");
                              lastCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc3");
                          }
                      }
                      // первая строка без разрыва
                      if (par.Value["Граница первой строки"].Length != 0)
                      {
                          if (int.Parse(par.Value["Граница первой строки"]) != 0)
                          {
                              listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc4");
                              lastCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc4");
                          }
                      }
                      // рамка
                      if (par.Value["Рамка"].Length != 0)
                      {
                          if (int.Parse(par.Value["Рамка"]) != 0)
                          {
                              listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc5");
                              lastCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc5");
                          }
                      }
                      // Последняя строка без полки
                      if (par.Value["Последняя строка без полки"].Length != 0)
                      {
                          if (int.Parse(par.Value["Последняя строка без полки"]) != 0)
                          {
                              listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc6");
                              lastCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc6");
                          }
                      }

                      if (par.Value["Тексты"].Trim() != "")
                      {
                          // тексты 
                          string[] arr = par.Value["Тексты"].Split(';');
                          // Every text is used here, with no type-based limit. tc0 is pressed
                          // Count−1 times, and then text i is typed into editor i. "A;B;C" gives
                          // two presses and three editors.
                          int Count = arr.Length;
                          // нижняя строка
                          if (Count > 1)
                          {
                              for (int i = 1; i < Count; i++)
                              {
                                  listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/ToolbarWindow32/0/tc0");
                              }
                          }
                          for (int i = 0; i < Count; i++)
                          {  
                            listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>/RICHEDIT50W/" + i.ToString() + "/st" + arr[i]);
                          }
                      }

                      // нажимаем кнопку ок
                      listCommand.Add("w Выноска для многослойных конструкций/#32770/0/go>ОК/Button/0/bc0");


                      // Наша команда
                      TestTool.Test.ExecuteCommand("notem", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          // Runs once after all rows.
          testSet.testCheck();
      }

      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTEP_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTEP_EX()
      {
          // Drives the "notep" command through window-automation entries: the first leader and
          // insertion points, arrow, alignment, angle, toggles, extra leaders, two texts and the
          // ОК button.
          string[] names = new string[] {
              "Точка вставки","Текст1","Текст2","Выравнивание",
              "Многострочный текст","Рамка",
              "Шаг угла наклона","Стрелка","Выноски",
              "Объекты","Количество объектов","Образец","Коментарий"                          
          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTEP_EX);
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {
                  if (par.Value["Точка вставки"].Length != 0 && par.Value["Выноски"].Length != 0)
                  {                      
                      listCommand.Clear();
                      List<McObjectId> oldIds = Test.GetIds();

                      // выноски
                      string[] Arrs = par.Value["Выноски"].Split(';');
                      // The first leader point is queued before the insertion point, and the
                      // previous row's queued steps follow both.
                      Point pt = Test.getWorldPositionFromPoint(Arrs[0]);
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);

                      pt = Test.getWorldPositionFromPoint(par.Value["Точка вставки"]);
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                      listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();
                      
                      // сброс стрелки по умолчанию
                      listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc4");  
                      // tc4 is always pressed first. Arrow 1 stops there, while 0, 2, 5 and 6
                      // follow with tc3, tc5, tc6 or tc7.
                      if (par.Value["Стрелка"].Length != 0)
                      {
                          int ind = int.Parse(par.Value["Стрелка"]);
                          if (ind != 1)
                          {
                              if (ind == 0) listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc3");
                              if (ind == 2) listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc5");
                              if (ind == 5) listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc6");
                              if (ind == 6) listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc7");
                          }
                      }
                      // выравнивание текста
                      listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc10");   
                      // tc10 is always pressed first. Alignment 0 adds tc9 and 2 adds tc11, so 1
                      // stops at tc10.
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 1)
                          {
                              if (int.Parse(par.Value["Выравнивание"]) == 0) listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc9");
                              if (int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc11");
                          }
                      }
                      // угол наклона полки
                      if (par.Value["Шаг угла наклона"].Length != 0)
                      {
                          // Here the default text is "Произвольный" and "0" keeps it. Any other
                          // value is typed as-is.
                          string angl = "Произвольный";

                          if (par.Value["Шаг угла наклона"].Length != 0)
                          {
                            if (par.Value["Шаг угла наклона"] != "0")
                            {
                              angl = par.Value["Шаг угла наклона"];
                            }
                          }
                          
                            // Whenever the cell is non-empty the combo text is typed, even for
                            // "Произвольный", and the next row first resets it to "Произвольный".
                            listCommand.Add("w Позиционная выноска/#32770/0/go>/ComboBox/0/go>/Edit/0/st" + angl);
                            lastCommand.Add("w Позиционная выноска/#32770/0/go>/ComboBox/0/go>/Edit/0/stПроизвольный");
                      }
                      // многострочный текст
                      if (par.Value["Многострочный текст"].Length != 0)
                      {
                          if (int.Parse(par.Value["Многострочный текст"]) != 0)
                          {
                              // Non-zero multiline (tc0) and frame (tc1) are pressed and queued
                              // for the next row.
                              listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                              lastCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                          }
                      }
                      // рамка
                      if (par.Value["Рамка"].Length != 0)
                      {
                          if (int.Parse(par.Value["Рамка"]) != 0)
                          {
                              listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                              lastCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                          }
                      }                      
                      //доп выноски
                      if (Arrs.Length > 1)
                      {
                          // With more than one leader, tc14 is pressed, the points from index 1 on
                          // are queued, and "c {ENTER}" ends the list.
                          listCommand.Add("w Позиционная выноска/#32770/0/go>/ToolbarWindow32/0/tc14");
                          for (int i = 1; i < Arrs.Length; i++)
                          {
                              pt = Test.getWorldPositionFromPoint(Arrs[i]);
                              listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString());
                              listCommand.Add(sStr + pt.X.ToString() + "," + pt.Y.ToString() + LEFT);
                          }
                          listCommand.Add("c {ENTER}");

                      }
                     //Tex Edit
                      if (par.Value["Текст1"].Trim() != "")                      
                      {
                          // текст1
                        listCommand.Add("w Позиционная выноска/#32770/0/go>/RichEdit20W/0/st" + par.Value["Текст1"]);
                      }
                      // "Текст1" goes to editor 0 and "Текст2" to editor 1. A blank cell is
                      // skipped rather than typed.
                      if (par.Value["Текст2"].Trim() != "")                      
                      {
                          // текст2
                        listCommand.Add("w Позиционная выноска/#32770/0/go>/RichEdit20W/1/st" + par.Value["Текст2"]);
                      }                      
                      
                      
                      // нажимаем кнопку ок
                      listCommand.Add("w Позиционная выноска/#32770/0/go>ОК/Button/0/bc0");

                      // Наша команда
                      TestTool.Test.ExecuteCommand("notep", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }


              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }

          }

          // Runs once after all rows.
          testSet.testCheck();
      }

      // ExecuteCommand  Test
      [CommandMethod(T_NOTE_CREATE_NOTES_EX, CommandFlags.Session | CommandFlags.Transparent | CommandFlags.NoBlockEditor)]
      public void test_T_NOTE_CREATE_NOTES_EX()
      {
          // Drives the "notes" command through window-automation entries: two stroke points and
          // the shelf point as coordinate entries, then alignment, stroke mode, three texts and
          // the ОК button.
          string[] names = new string[] {   
              "Точка полки", "Первый штрих(точка)","Второй штрих(точка)","Один штрих","Выравнивание",
              "Номер узла","Номер листа","Адрес узла",
              "Объекты","Количество объектов","Образец","Коментарий"
                          };
          testSet = new Common("Объекты", names, T_NOTE_CREATE_NOTES_EX);
          List<string> listCommand = testSet.DataList;
          List<string> lastCommand = new List<string>();
          foreach (Param par in testSet.List)
          {
              testSet.showRow();
              try
              {                  
                  // Only the shelf point is required. Each stroke cell must still contain a ',' or
                  // arr[1] throws and the row fails.
                  if (par.Value["Точка полки"].Length != 0)
                  {
                      // Чистим список
                      listCommand.Clear();
                      List<McObjectId> oldIds = Test.GetIds();

                      // точки на вухсекущих
                      string[] arr = par.Value["Первый штрих(точка)"].Split(','); 
                      // Only the point half of the "name,point" cell is used. The object name is
                      // dropped.
                      string str = arr[1];
                      Point3d pt = Test.getPositionFromPoint(str);
                      // These entries carry X, Y and Z with dot decimals behind the "c " prefix,
                      // closed by {ENTER}. Example: (10.5, 2, 0) under a comma-decimal culture
                      // becomes "c 10.5,2,0{ENTER}".
                      string pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      listCommand.Add(cStr + pt1 + ENT);

                      arr = par.Value["Второй штрих(точка)"].Split(',');
                      str = arr[1];
                      pt = Test.getPositionFromPoint(str);
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      listCommand.Add(cStr + pt1 + ENT);

                      // полка
                      pt = Test.getPositionFromPoint(par.Value["Точка полки"]);
                      pt1 = pt.X.ToString().Replace(',', '.') + "," + pt.Y.ToString().Replace(',', '.') + "," + pt.Z.ToString().Replace(',', '.');
                      listCommand.Add(cStr + pt1 + ENT);

                      // выход в группу
                      listCommand.AddRange(lastCommand);
                      lastCommand.Clear();

                      // tc1 is always pressed. Alignment 0 adds tc0 and 2 adds tc2, so 1 stops at
                      // tc1.
                      listCommand.Add("w Узловая секущая выноска/#32770/0/go>/ToolbarWindow32/0/tc1");
                      
                      // выравнивание текста
                      if (par.Value["Выравнивание"].Length != 0)
                      {
                          if (int.Parse(par.Value["Выравнивание"]) != 1)
                          {
                              if (int.Parse(par.Value["Выравнивание"]) == 0) listCommand.Add("w Узловая секущая выноска/#32770/0/go>/ToolbarWindow32/0/tc0");
                              if (int.Parse(par.Value["Выравнивание"]) == 2) listCommand.Add("w Узловая секущая выноска/#32770/0/go>/ToolbarWindow32/0/tc2");
                          }
                      }
                        // одна линия
                      listCommand.Add("w Узловая секущая выноска/#32770/0/go>/ToolbarWindow32/0/tc5"); 
                      // tc5 is always pressed first. A non-zero "Один штрих" adds tc4.
                      if (par.Value["Один штрих"].Length != 0)
                      {
                          if (int.Parse(par.Value["Один штрих"]) != 0)
                          {                              
                              listCommand.Add("w Узловая секущая выноска/#32770/0/go>/ToolbarWindow32/0/tc4");
                          }
                      }

                      // текст
                      if (par.Value["Номер узла"].Length != 0)
                      {
                          // The editor order differs from the knot automation. Editor 1 gets
                          // "Номер узла", editor 2 "Номер листа" and editor 0 "Адрес узла". Empty
                          // cells are skipped.
                          listCommand.Add("w Узловая секущая выноска/#32770/0/go>/RichEdit20W/1/st" + par.Value["Номер узла"]);
                      }
                      if (par.Value["Номер листа"].Length != 0)
                      {
                          listCommand.Add("w Узловая секущая выноска/#32770/0/go>/RichEdit20W/2/st" + par.Value["Номер листа"]);
                      }
                      if (par.Value["Адрес узла"].Length != 0)
                      {
                          listCommand.Add("w Узловая секущая выноска/#32770/0/go>/RichEdit20W/0/st" + par.Value["Адрес узла"]);
                      }
                      // нажимаем кнопку ок
                      listCommand.Add("w Узловая секущая выноска/#32770/0/go>ОК/Button/0/bc0");


                      // Наша команда
                      TestTool.Test.ExecuteCommand("notes", "", listCommand);

                      // Обработка результата
                      testSet.handleCheck1("Объекты", par, oldIds);
                  }

              }
              catch (Exception e)
              {
                  testSet.falseTestRun(e);
              }
          }

          // Runs once after all rows.
          testSet.testCheck();
      }
      #endregion

  }
}

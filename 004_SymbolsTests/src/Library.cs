/*
 * Places size variants of a library element from the connected data source as parametric objects
 * in the drawing. Both commands open a Connection, fetch an element's data tables, read every row
 * and create a McParametricObject per row, setting each parameter from the row's cells. The first
 * command starts from an object the user picks and copies its view settings onto every copy,
 * grouping rows by one numeric column. The second reads element UIDs, column filters and grid
 * periods through Test.getParams and places one object per distinct combination of the kept
 * columns. Layout is tracked in local X/Y counters, so placement depends on the row order that
 * SortBy gives.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Runtime;
using Pelvira.Objects;
using Pelvira.Geometry;
using TestTool;
using Pelvira.AplicationServices;
using Pelvira.DataServices;

namespace SymbolsTests
{
    /// <summary>
    /// Has no fields, so each command keeps its layout state in locals and nothing carries over
    /// between runs.
    /// </summary>
    class Library
    {

        /// <summary>
        /// Only shows a notification whose text starts with the T_LIBRARY_CREATE_ALLSIZE command
        /// name; it creates nothing.
        /// </summary>
        [CommandMethod("T_LIBRARY_CREATE", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
        public void test000()
        {
            McContext.ShowNotification("T_LIBRARY_CREATE_ALLSIZE - Вставляет все типоразмеры указанного объекта.Сортировка по первой колонке таблицы ресурсов.");
        }

        /// <summary>
        /// Places one copy of the picked object's element for each table row, set to that row's
        /// values. Rows are grouped by the first column whose lValueType is 1. Each new value in
        /// that column starts a new column of objects shifted right, and rows within a group stack
        /// upward.
        /// </summary>
        [CommandMethod("T_LIBRARY_CREATE_ALLSIZE", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
        public void test001()
        {
            Test.Initialize();
            Pelvira.DataServices.Connection connection = new Pelvira.DataServices.Connection();

            // With no open connection the command does nothing and reports nothing.
            if (connection.IsOpen)
            {
                McObjectId[] ids = Pelvira.DatabaseServices.McObjectManager.SelectObjects("Выберите объект");
                if (ids == null || ids.Length == 0) return;

                // Only the first selected object is used. A selection that is not a
                // McParametricObject ends the command silently.
                Pelvira.Objects.McParametricObject par = ids[0].GetObject() as Pelvira.Objects.McParametricObject;
                if (par == null) return;
                // The view settings are captured here so they can be copied onto each new object
                // later. RealView and ViewInXY are also shown to the user.
                McParametricObject.ViewType myViewType = par.RealView;
                bool mydm = par.DimensionView;
                string myLi = par.LocalizedImplementation;
                bool myssection = par.SectionView;
                bool mySimpleView = par.SimpleView;
                    McParametricObject.ViewType realviewxy = par.ViewInXY;
                    McContext.ShowNotification(myViewType.ToString() + "-" + realviewxy.ToString());

                string strImp = par.Implementation;
                long ElementID = par.ElementID;
                // Placement starts at the picked object's X and 100 units above its Y, so the
                // first copy does not overlap the original.
                double newX = par.Origin.X;
                double newY = par.Origin.Y + 100;
                Element el;
                ICollection<DBTable> tables;
                // Any exception ends the whole command with no message. The remaining tables and
                // rows are skipped, and objects already placed stay.
                try
                {
                    el = connection.GetElement(ElementID);
                    tables = el.GetDataTables();
                    foreach (DBTable t in tables)
                    {
                        double yy = 0;
                        int iPosition=0;
                        t.LoadAll();
                        t.ResetSorting();

                        List<string> stringsName = new List<string>();
                        List<int> ls = new List<int>();

                        if (t.ColumnCount != 0)
                        {
                            for (int i = 0; i < t.ColumnCount; i++)
                            {
                                DBTableColumnInfo col = t.getColData(i);
                                stringsName.Add(col.strName);
                                ls.Add(col.lValueType);
                            }
                            // Scanning from the last column down leaves iPosition at the lowest
                            // index whose lValueType is 1. If no column has that type, it stays 0.
                            // For types [0,1,0,1] the result is 1.
                            for (int i = t.ColumnCount - 1; i >= 0; i--)
                                if (ls[i] == 1) iPosition=i;
                            // yy becomes the largest value in any type-1 column, plus 50, and
                            // serves as both the X and the Y step. E.g. cells 40, 120 and 80 give
                            // yy = 170. If every value is negative, or there is no type-1 column,
                            // yy is 50.
                            for (int i = 0; i < t.RowsCount; i++)
                            {
                                for (int j = 0; j < t.ColumnCount; j++)
                                {
                                    if (ls[j] == 1)
                                    if ((double)t.GetCell(i, j) > yy)
                                    {
                                        yy = (double)t.GetCell(i, j);
                                    }
                                }
                            }
                            yy += 50;
                            McContext.ShowNotification(iPosition.ToString());
                            McContext.ShowNotification(yy.ToString());
                            // oldPosition is read from row 0 while the table is still in its reset
                            // order, before the first SortBy below.
                            double oldPosition = (double)t.GetCell(0, iPosition);
                            for (int i = 0; i < t.RowsCount; i++)
                            {
                                List<McObjectId> old = Test.GetIds();
                                McParametricObject par1 = new McParametricObject();
                                par1.Initialize(el.ID);
                                // The sort is reapplied before each row's cells are read, so row i
                                // is taken in the order SortBy gives for the grouping column.
                                t.ResetSorting();
                                t.SortBy(iPosition);
                                string parameters="";
                                double newPosition = (double)t.GetCell(i, iPosition);
                                // A change in the grouping value opens a new column of objects: X
                                // moves right by yy and Y returns to the start height. E.g.
                                // grouping values 10, 10, 20 put the third object at X + yy, back
                                // at the base Y.
                                if (oldPosition != newPosition)
                                {
                                    newX += yy;
                                    newY = par.Origin.Y + 100;
                                    oldPosition = newPosition;
                                }
                                // Every column of the row is applied, not only the grouping
                                // column. parameters collects name=value pairs for the failure
                                // message.
                                for (int j = 0; j < t.ColumnCount; j++)
                                {
                                    
                                    par1.Change(new ExValue(stringsName[j], t.GetCell(i, j)), true);
                                    parameters =parameters+ stringsName[j]+"="+t.GetCell(i, j).ToString() + ";";
                                }
                                par1.Origin = new Pelvira.Geometry.Point3d(newX, newY, 0);
                                par1.DbEntity.Color = Test.trueColor;
                                par1.Direction = new Pelvira.Geometry.Vector3d(1, 0, 0);
                                par1.PlaceObject(Pelvira.DatabaseServices.McEntity.PlaceFlags.All);
                                par1.SetImplementationAndProcess(strImp);
                                par1.RealView = myViewType;
                                par1.ViewInXY = realviewxy;
                                par1.InvalidateView();
                                par1.DimensionView = mydm;
                                par1.SectionView = myssection;
                                par1.SimpleView = mySimpleView;
                                // The ids listed before creating the object are passed back to
                                // Test.GetIds. If the result is empty, a notification reports the
                                // row index and its name=value list, and the loop goes on to the
                                // next row.
                                List<McObjectId> new1 = Test.GetIds(old);
                                if (new1.Count == 0)
                                {
                                    McContext.ShowNotification("Не создан("+i.ToString()+"):"+parameters);

                                }
                                // Y advances by yy for every row, including reported ones, so a
                                // failed row still leaves its gap.
                                newY = newY + yy;
                            }
                        }    
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Lays the listed elements out in a grid. Each element gets its own column, perX to the
        /// right of the previous one. Within that column there is one object per distinct
        /// combination of the kept column values, stacked perY apart upward from Y = 100.
        /// </summary>
        [CommandMethod("TEST_LIBRARY_CREATE_ELEMENT", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
        public void test002()
        {
            Test.Initialize();
            Pelvira.DataServices.Connection connection = new Pelvira.DataServices.Connection();

            if (connection.IsOpen)
            {
                List<string> names = new List<string>();
                // The argument names the fields read from each Param.Value. x accumulates across
                // elements, while y is reset for each element.
                List<Param> values = Test.getParams("UID;Период X;Период Y;Параметры+;Параметры-");
                double x = 0;
                double y = 100;
                foreach (Param value in values)
                {
                    try
                    {
                        // Entries with an empty UID are skipped without moving x. The try sits
                        // inside the loop, so an exception, for example from double.Parse on a
                        // non-numeric period, drops only the current entry.
                        if (value.Value["UID"].Length != 0)
                        {
                            names.Clear();
                            string[] parOut = value.Value["Параметры+"].Split(';');
                            string[] parIn = value.Value["Параметры-"].Split(';');
                            double perX = double.Parse(value.Value["Период X"]);
                            double perY = double.Parse(value.Value["Период Y"]);
                            // x is advanced before placement, so the first element lands at X =
                            // perX, not 0.
                            x += perX;
                            y = 100;
                            Element el = connection.GetElement(Test.strHandleToLong(value.Value["UID"]));
                            ICollection<DBTable> tables = el.GetDataTables();
                            foreach (DBTable t in tables)
                            {
                                t.LoadAll();
                                t.ResetSorting();
                                List<int> ls = new List<int>();
                                List<string> stringsName = new List<string>();
                                List<int> lsPos = new List<int>();
                                if (t.ColumnCount != 0)
                                {
                                    for (int i = 0; i < t.ColumnCount; i++)
                                    {
                                        DBTableColumnInfo col = t.getColData(i);
                                        Boolean flag = false;
                                        // An empty Параметры+ value splits into one empty string,
                                        // and IndexOf with an empty string returns 0, so every
                                        // column is then kept. Otherwise a column is kept when its
                                        // strDesc contains any listed fragment.
                                        if (parOut.Length != 0)
                                        {
                                            for (int j = 0; j < parOut.Length; j++)
                                            {
                                                if (col.strDesc.IndexOf(parOut[j]) != -1) flag = true;
                                            }
                                        }
                                        else
                                        {
                                            flag = true;
                                        }
                                        if (flag)
                                        {
                                            ls.Add(i);
                                            stringsName.Add(col.strName);
                                            lsPos.Add(col.lValueType);
                                        }
                                    }
                                }
                                else
                                {
                                    McContext.ShowNotification("Таблицы не найдены");
                                }
                                // ls, stringsName and lsPos are parallel lists. They must stay
                                // index-aligned, which is why the removal below deletes the same
                                // index from all three.
                                if (ls.Count != 0)
                                {
                                    // The sort uses the first kept column before the Параметры-
                                    // exclusions, so rows stay ordered by it even if that column
                                    // is then removed.
                                    t.SortBy(ls[0]);
                                    foreach(string s in parIn)
                                    {
                                        // Walking backward keeps RemoveAt from shifting indices
                                        // not yet checked. Names here must match exactly, unlike
                                        // the substring match used for Параметры+.
                                        for (int i = ls.Count - 1; i >= 0; i--)
                                        {
                                            if (stringsName[i].Equals(s))
                                            {
                                                ls.RemoveAt(i);
                                                stringsName.RemoveAt(i);
                                                lsPos.RemoveAt(i);
                                            }
                                        }
                                    }
                                    
                                    // In the first pass, each row's key joins the remaining
                                    // selected cells with "/". repeat ends as the index of the
                                    // last row whose key differs from the row before, which is the
                                    // first row of the last run. Keys A/, A/, B/, B/ give repeat =
                                    // 2.
                                    int repeat = 0;
                                    String sOld="";
                                    for(int i = 0; i < t.RowsCount; i++)
                                    {
                                        string s = "";
                                        for (int j = 0; j < ls.Count; j++)
                                        {
                                            s = s+ t.GetCell(i, ls[j]).ToString()+"/";
                                        }
                                        if (!s.Equals(sOld))
                                        {
                                            sOld = s;
                                            repeat = i;
                                        }
                                    }
                                    sOld = "";
                                    // In the second pass, every row gets a new McParametricObject
                                    // with the remaining columns applied. Only rows whose key
                                    // differs from the previous row's are placed, so consecutive
                                    // duplicates left after dropping the Параметры- columns yield
                                    // one placed object.
                                    for (int i = 0; i < t.RowsCount; i++)
                                    {
                                        Pelvira.Objects.McParametricObject par = new McParametricObject();
                                        par.Initialize(el.ID);
                                        string s = "";
                                        for (int j = 0; j < ls.Count; j++)
                                        {
                                            par.Change(new ExValue(stringsName[j], t.GetCell(i, ls[j])), true);
                                            s=s+t.GetCell(i, ls[j]).ToString() + "/";
                                        }
                                        if (!s.Equals(sOld))
                                        {
                                            sOld = s;
                                           
                                            par.Origin = new Pelvira.Geometry.Point3d(x, y, 0);
                                            par.Direction = new Pelvira.Geometry.Vector3d(1, 0, 0);
                                            par.PlaceObject(Pelvira.DatabaseServices.McEntity.PlaceFlags.All);
                                            // At the first row of the last run, a line of length
                                            // perX is drawn one perY above this object's position,
                                            // with Test.trueColor and line weight 1.
                                            if( i==repeat)
                                            {
                                                DbLine line = new DbLine();
                                                line.Line = new Pelvira.Geometry.LineSeg3d(new Pelvira.Geometry.Point3d(x, y+perY, 0), new Pelvira.Geometry.Point3d(x + perX, y+perY, 0));
                                                line.DbEntity.Color = Test.trueColor;
                                                line.DbEntity.LineWeight = 1;
                                                ((McDbObject)line.DbEntity).AddToCurrentDocument();
                                            }
                                            // y advances only for placed rows, so skipped
                                            // duplicates leave no gap.
                                            y += perY;
                                        }

                                    }
                                }
                                else
                                {
                                    McContext.ShowNotification("Столбцы не найдены");
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
        }
    }
}

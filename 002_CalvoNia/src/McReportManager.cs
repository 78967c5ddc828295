/*
 * Provides a report manager layered on the virtual-level manager; its IsReady and Init only defer
 * to the base class. ShowAllNetworkPaths gathers the scheme's connector and equipment points and
 * asks the math manager for a link path between every pair. It turns each path into geometry
 * through the scheme manager and writes each kept route's link IDs to debug output. It then
 * highlights the routes one at a time in the active view, waiting for a click between them.
 * ListViewItemExTag is a list view item that carries a source net ID and lists of target net and
 * custom IDs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;

namespace CalvoNia
{
    class ListViewItemExTag : ListViewItem
    {
        internal uint NetIdFrom;
        internal List<uint> IdsNetTo = new List<uint>();

        internal List<uint> IdsCustomTo = new List<uint>(); 
    }

    public class McReportManager : McVirtualLevelManager
    {
        public McReportManager(McTopManager TopMgr)
            : base(TopMgr)
        {
        }


        public override bool IsReady()
        {
            if (!base.IsReady())
            {
                return (false);
            }

            return (true);
        }

        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            return (true);
        }


        /// <summary>
        /// Отображение всех маршрутов
        /// </summary>
        public bool ShowAllNetworkPaths()
        {
            if (!TryReady())
            {
                return false;
            }

            // index = 1 на схеме применяется равным 1
            uint netSchemeIndex = 1;

            // 1.Соберем все точки схемы
            List<McSchemePoint> coll = m_TopMgr.MgrProject.GetSchemeConnectors(ref netSchemeIndex);

            if (null == coll) return false;

            // Equipment points are appended after the connectors, so pairs span both kinds; a null
            // equipment list leaves only connectors.
            List<McSchemePoint> listKS = m_TopMgr.MgrProject.GetSchemeEquipment(ref netSchemeIndex);

            if (null != listKS)
            {
                coll.AddRange(listKS);
            }

            // With a single point the pair loops run zero times, and the method returns true
            // without painting anything.
            if (0 == coll.Count) return false;

            // строим все маршруты
            List<List<EntityGeometry>> allPaths = new List<List<EntityGeometry>>();
            List<List<uint>> allPathLinks = new List<List<uint>>();
            List<List<uint>> allPathObjs = new List<List<uint>>();

            // Each unordered pair is visited once; with 4 points, i = 0 pairs with 1, 2, 3, i = 1
            // with 2, 3 and i = 2 with 3, giving 6 path queries.
            for (int i = 0; i < coll.Count - 1; ++i)
            {
                McSchemePoint itemFrom = coll[i];

                for (int j = i+1; j < coll.Count; ++j)
                {
                    McSchemePoint itemTo = coll[j];

                    // i-й а j-й маршруты
                    List<uint> lschlinks = m_TopMgr.MgrMath.GetSchemePointsPath(itemFrom.SchemeId, itemTo.SchemeId);

                    List<uint> schetest;
                    List<EntityGeometry> lines = null;

                    // A pair is kept only when the link list, count and both output lists are all
                    // usable. The three lists are appended together, so index k in each refers to
                    // the same route.
                    int cnt = m_TopMgr.MgrScheme.GetGeometryPath(lschlinks, out lines, out schetest);
                    
                    if ((null != lschlinks) && (0 != cnt) && (null !=schetest) && (null != lines))
                    {
                        allPaths.Add(lines);
                        allPathLinks.Add(lschlinks);
                        allPathObjs.Add(schetest);

                        // The debug line holds the 1-based route number taken after adding, then
                        // the first and last link IDs, then every link ID, e.g. "2 : 7-12 : 7, 9,
                        // 12, ".
                        string strPath = string.Format(McContext.GetCulture(),
                                                       "{0} : {1}-{2} : ", allPaths.Count, lschlinks[0],
                                                       lschlinks[lschlinks.Count - 1]);

                        foreach (uint Id in lschlinks)
                        {
                            strPath += string.Format(McContext.GetCulture(), "{0}, ", Id);
                        }
                        McContext.DebugOutputMessage(strPath, true);
                    }
                }
            }

            #region Дебажим маршруты

            if (allPaths.Count > 0)
            {
                // 1.Показать все пути с запросом единичного просмотра
                // Подсветка линии
                Pelvira.Painter.McPainter painter = new Pelvira.Painter.McPainter();

                painter.Init(McDocumentsManager.GetActiveDoc().ActiveView, Pelvira.Painter.OverlayTypes.OverDCNonBuf,
                             Pelvira.Painter.DrawingModes.GDI);

                Pelvira.DatabaseServices.InputJig entInputJig = new Pelvira.DatabaseServices.InputJig();

                for (int i = 0; i < allPaths.Count; ++i)
                {
                    List<EntityGeometry> lineCollection = allPaths[i];

                    // Выделяем цветом линии маршрута
                    for (int j = 0; j < lineCollection.Count; j++)
                    {
                        // The route geometry is changed in place, so the colour, line type and
                        // weight set here stay on the objects in allPaths.
                        EntityGeometry curLine = lineCollection[j];

                        curLine.Color = Main.ColorHL;
                        curLine.LineType = 1;
                        curLine.Weight = 50;
                    }

                    // Clearing before each add shows only the current route; Cancel at the prompt
                    // ends the walk early.
                    painter.RemoveAll();
                    painter.AddCustom(lineCollection);
                    painter.Update();

                    string strCursor = string.Format(McContext.GetCulture(), "{0} : Click to continue", i+1);

                    var resInput = entInputJig.GetPoint(strCursor);

                    if (InputResult.ResultCode.Cancel == resInput.Result)
                    {
                        break;
                    }
                }

                // Runs after the last route or after Cancel, removing the highlight before the
                // painter is disposed.
                painter.RemoveAll();
                painter.Update();

                painter.Dispose();
            }
            #endregion Дебажим маршруты

            return true;
        }

    }
}

using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;

namespace McKM.Tests
{
    /// <summary>
    /// The choice of the welds of a seam on the selected solids: the seam nearest the pointer
    /// (found by WeldBuilder along the line of sight through it) is shown with its marker beside
    /// the welds chosen so far; a pick adds it to the seam's welds (replacing the welds it covers)
    /// or takes it out when it is already there; Enter or Escape ends the choice.
    /// </summary>
    class WeldDataSelectionService
    {
        /// <summary>How many times the search around the line of sight may double from the seam's width.</summary>
        private const double MaxCheckWidthFactor = 16;

        private readonly ICollection<McObjectId> m_objIds;

        public WeldDataSelectionService(ICollection<McObjectId> objIds)
        {
            m_objIds = objIds;
        }

        /// <summary>Lets the user choose the welds of data; true when it ends with some.</summary>
        public bool Edit(WeldData data)
        {
            if (m_objIds == null || m_objIds.Count == 0)
                return false;

            McTransientGraphics tg = new McTransientGraphics();
            EditingState state = new EditingState();
            WeldBuilder builder = new WeldBuilder(m_objIds, tg, state, data);
            builder.SetWeldData(data);

            using (InputJig jig = new InputJig())
            {
                jig.For3d = true;
                jig.MouseMove = (s, a) =>
                {
                    bool found = FindWeld(builder, a.Point, data);
                    Show(builder, tg, state, data, found);
                };
                while (true)
                {
                    InputResult result = jig.GetPoint(McKM.Resources.Strings.SelectObjects);
                    if (result.Result != InputResult.ResultCode.Normal)
                        break;
                    if (FindWeld(builder, result.Point, data))
                        Toggle(builder, state.ChooseWeld, data);
                    Show(builder, tg, state, data, false);
                }
            }
            tg.HideAll();
            return data.mWelds.Count > 0;
        }

        /// <summary>The seam nearest the line of sight through the point (EditingState.ChooseWeld).</summary>
        private static bool FindWeld(WeldBuilder builder, Point3d point, WeldData data)
        {
            Vector3d lookDir = McDocumentsManager.GetActiveSheet().ActiveView.Camera.LookDir;
            LineSeg3d sight = new LineSeg3d(point, point + lookDir);
            return builder.BuildWeldByLine(sight, data.mWidth, data.mWidth * MaxCheckWidthFactor);
        }

        private static void Toggle(WeldBuilder builder, Weld weld, WeldData data)
        {
            PairId key = weld.ParentsId;
            if (data.mWelds.ContainsKey(key))
            {
                data.mWelds.Remove(key);
                return;
            }
            List<PairId> covered;
            if (builder.ExistIn(data.mWelds, weld, out covered))
                return;
            foreach (PairId coveredKey in covered)
                data.mWelds.Remove(coveredKey);
            data.mWelds.Add(new PairId(key), new Weld(weld));
        }

        private static void Show(WeldBuilder builder, McTransientGraphics tg, EditingState state, WeldData data, bool showChosen)
        {
            tg.HideAll();
            foreach (Weld weld in data.mWelds.Values)
                builder.DrawWeld(weld);
            if (showChosen)
            {
                builder.DrawWeld(state.ChooseWeld);
                builder.DrawMark(state.ChooseWeld);
            }
        }
    }
}

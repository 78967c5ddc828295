using System.Globalization;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using McKM.Tests;

namespace McKM
{
    /// <summary>
    /// A welded seam between solids (the 3D weld command): the welds of the seam (WeldData: each
    /// weld's curve by the pair of faces or edges it joins, and the seam's width), drawn as their
    /// curves. A view's copy of the seam is made 2D (Make2D) and drawn schematically or exactly
    /// (with the seam's width) as the view presents its objects; the seam may show a note of its
    /// width.
    /// </summary>
    [CustomEntity("{4045EA35-EEF1-46A3-90AD-BE5400BE52B4}", "KmWeldInst", "McKM.Resources.Strings.resources/Welded")]
    public class KmWeldInst : McOverlappedBase
    {
        const short CurrentVersion = 1;
        const short CurrentSubVersion = 0;

        /// <summary>How a view draws the seam: as a line, or with its width.</summary>
        public enum DisplayType2D
        {
            eSchematic,
            eExact
        }

        /// <summary>How the seam is shown in 3D: its own solid, or (in a view's copy) on the faces and in the projection's outlines.</summary>
        public enum DisplayType3D
        {
            Solid,
            SolidOnFacesAndProjDours
        }

        /// <summary>What the seam's note shows.</summary>
        public enum WeldNoteTypes
        {
            Width,
            WidthAndLength
        }

        private WeldData m_weldData = new WeldData(1.0);
        private DisplayType2D m_displayType2D = DisplayType2D.eSchematic;
        private DisplayType3D m_displayType3D = DisplayType3D.Solid;
        private bool m_b2D;
        private bool m_bShowWeldNote;
        private WeldNoteTypes m_weldNoteType = WeldNoteTypes.Width;
        private McObjectId m_markNoteID = McObjectId.Null;

        public KmWeldInst()
        {
        }

        internal WeldData WeldData
        {
            get { return m_weldData; }
            set
            {
                TryModify(0);
                m_weldData = value ?? new WeldData(1.0);
            }
        }

        public DisplayType2D WeldDisplayType2D
        {
            get { return m_displayType2D; }
            set
            {
                TryModify(0);
                m_displayType2D = value;
            }
        }

        public DisplayType3D WeldDisplayType3D
        {
            get { return m_displayType3D; }
            set
            {
                TryModify(0);
                m_displayType3D = value;
            }
        }

        public bool ShowWeldNote
        {
            get { return m_bShowWeldNote; }
            set
            {
                TryModify(0);
                m_bShowWeldNote = value;
            }
        }

        public WeldNoteTypes WeldNoteType
        {
            get { return m_weldNoteType; }
            set
            {
                TryModify(0);
                m_weldNoteType = value;
            }
        }

        /// <summary>The note of the seam (null when it shows none).</summary>
        public McObjectId MarkNoteID
        {
            get { return m_markNoteID; }
        }

        /// <summary>The text mark of the seam: the seam marks itself with a note (MarkNoteID), so it has none.</summary>
        public McObjectId MarkTextID
        {
            get { return McObjectId.Null; }
        }

        /// <summary>The seam becomes a view's flat copy, drawn as DisplayType2D says.</summary>
        public void Make2D()
        {
            TryModify(0);
            m_b2D = true;
        }

        /// <summary>
        /// Makes the seam's note anew (the old one is erased): at the middle of the first weld, the
        /// width of the seam (and the length of its welds); none when the seam shows no note.
        /// </summary>
        public void RebuildNote(bool bUpdate)
        {
            if (!m_markNoteID.IsNull)
            {
                McObjectManager.Erase(m_markNoteID);
                m_markNoteID = McObjectId.Null;
            }
            Weld first = m_weldData.mWelds.Values.FirstOrDefault(w => w.WeldGeom != null);
            if (!m_bShowWeldNote || first == null || DbEntity.Document == null)
                return;

            string text = m_weldData.mWidth.ToString(CultureInfo.CurrentCulture);
            if (m_weldNoteType == WeldNoteTypes.WidthAndLength)
            {
                double length = m_weldData.mWelds.Values.Where(w => w.WeldGeom != null)
                    .Sum(w => w.WeldGeom.Length(w.WeldGeom.GetInterval().Lower, w.WeldGeom.GetInterval().Upper));
                text += " L=" + length.ToString("F0", CultureInfo.CurrentCulture);
            }

            double scale = DbEntity.Scale;
            Point3d ptWeld = first.WeldGeom.MidPoint;
            var note = new McNotePosition();
            note.DbEntity.Scale = scale;
            note.Origin = ptWeld + new Vector3d(10 * scale, 10 * scale, 0);
            note.Leader.AddSegment(ptWeld, note.Origin);
            note.DbEntity.ObjectProperties["String1"] = text;
            DbEntity.Document.AddObject(note.DbEntity);
            note.DbEntity.AddReactor(ID, true);
            m_markNoteID = note.ID;
            if (bUpdate)
                note.DbEntity.Update();
        }

        /// <summary>Adds the seam to the drawing; a seam without welds is not placed.</summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            if (m_weldData.mWelds.Count == 0)
                return hresult.e_Fail;
            if (DbEntity.DocumentID.IsNull && !DbEntity.AddToCurrentDocument())
                return hresult.e_Fail;
            DbEntity.Update();
            return hresult.s_Ok;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            dc.Clear();
            dc.Is3d = !m_b2D;
            // The exact view and the 3D seam show the width of the seam (line weights are in
            // hundredths of a millimetre).
            if (!m_b2D || m_displayType2D == DisplayType2D.eExact)
                dc.LineWidth = (int)(m_weldData.mWidth * 100);
            foreach (Weld weld in m_weldData.mWelds.Values)
            {
                if (weld.WeldGeom != null)
                    dc.DrawGeometry(new EntityGeometry(weld.WeldGeom));
            }
        }

        public override void OnTransform(Matrix3d tfm)
        {
            TryModify(0);
            foreach (Weld weld in m_weldData.mWelds.Values)
                weld.WeldGeom?.TransformBy(tfm);
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        public override hresult write(McStream stream)
        {
            stream.WriteVersionBlockStart(CurrentVersion, CurrentSubVersion);
            stream.PutInt((int)m_displayType2D);
            stream.PutInt((int)m_displayType3D);
            stream.PutBool(m_b2D);
            stream.PutBool(m_bShowWeldNote);
            stream.PutInt((int)m_weldNoteType);
            stream.PutId(m_markNoteID);
            m_weldData.write(stream);
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public override hresult read(McStream stream)
        {
            short version, subVersion;
            int displayType2D, displayType3D, weldNoteType;
            if (!stream.ReadVersionBlockStart(out version, out subVersion) || version != CurrentVersion
                || !stream.GetInt(out displayType2D) || !stream.GetInt(out displayType3D)
                || !stream.GetBool(out m_b2D) || !stream.GetBool(out m_bShowWeldNote)
                || !stream.GetInt(out weldNoteType) || !stream.GetId(ref m_markNoteID))
                return hresult.e_Fail;
            m_displayType2D = (DisplayType2D)displayType2D;
            m_displayType3D = (DisplayType3D)displayType3D;
            m_weldNoteType = (WeldNoteTypes)weldNoteType;
            WeldData weldData = new WeldData(1.0);
            hresult res = weldData.read(stream);
            if (res != hresult.s_Ok)
                return res;
            m_weldData = weldData;
            return stream.ReadVersionBlockEnd() ? hresult.s_Ok : hresult.e_Fail;
        }
    }
}

/*
 * Lets the user pick connectors one click at a time with an input jig. On each mouse move the
 * object under the cursor resolves to a connector, or to equipment's nearest connector or the
 * equipment itself, which is highlighted with its markers and marked by a start-place drawing on
 * Main.DocPainter. GetObjects adds the current selection at each accepted point and stops on any
 * other result, then clears the highlight and the painter. Dispose also clears Main.DocPainter and
 * disposes the jig.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;

namespace CalvoNia
{
    public class McConnectorSelector : IDisposable
    {
        private InputJig m_jig;
        private McObjectId m_idSelected;
        /// <summary>
        /// Set together with m_idSelected and passed to Main.DrawStartPlace.
        /// </summary>
        private Point3d m_ptStart;  // start location
        private Vector3d m_vStart;  // start direction

        #region " --- constructor / destructor --- "
        public McConnectorSelector()
        {
            m_jig = new InputJig();
            m_jig.MouseMove += OnJigMouseMove;
            m_jig.For3d = true;
            m_idSelected = McObjectId.Null;
            m_vStart = Vector3d.Identity;
            m_ptStart = Point3d.Origin;
        }

        public void Dispose()
        {
            Main.DocPainter = null;
            m_jig.Dispose();
            m_jig = null;
        }
        #endregion

        /// <summary>
        /// Sets highlighting on the selected object and, for a dynamic-property object, on each of
        /// its Markers; returns false when nothing is selected.
        /// </summary>
        private bool HighlightSelectedObject(bool bHighlight)
        {
            if (m_idSelected.IsNull)
                return false;

            Main.HighlightObject(m_idSelected, bHighlight);
            if (m_idSelected.GetObject() as McDynPropObject2 != null)
            {
                foreach (McObjectId item in (m_idSelected.GetObject() as McDynPropObject2).Markers.Values)
                {
                    Main.HighlightObject(item, bHighlight);
                }
            }
            return true;
        }
        /// <summary>
        /// Returns distinct ids in click order; clicks with nothing selected add nothing, and after
        /// Dispose the list is empty.
        /// </summary>
        public List<McObjectId> GetObjects()
        {
            List<McObjectId> objs = new List<McObjectId>();
            if (null != m_jig)
            {
                InputResult res = null;
                do
                {
                    res = m_jig.GetPoint(CalvoNia.Properties.Resources.IDS_SELECT_CONNECTOR);
                    if (InputResult.ResultCode.Normal == res.Result)
                        if (!m_idSelected.IsNull)
                            if (!objs.Contains(m_idSelected))
                                objs.Add(m_idSelected);
                }
                while (InputResult.ResultCode.Normal == res.Result);
            }
            HighlightSelectedObject(false);
            Main.DocPainter = null;
            return objs;
        }

        void OnJigMouseMove(object sender, InputEventArgs args)
        {
            McObjectId idUnderPoint = args.ObjectId;
            if (idUnderPoint.IsNull)
                if (!args.SnapedObjectId.IsNull) idUnderPoint = args.SnapedObjectId;

            // The painter is cleared on each move so only the current start-place drawing remains.
            if (null != Main.DocPainter) 
                Main.DocPainter.RemoveAll();
            // The selection follows the cursor: moving to another object, or to none, drops and
            // unhighlights it.
            if (m_idSelected != idUnderPoint)
            {
                HighlightSelectedObject(false);
                m_idSelected = McObjectId.Null;
            }
            if (!idUnderPoint.IsNull)
            {
                McEntity ent = idUnderPoint.GetObject() as McEntity;
                // For equipment, the connector nearest the cursor is preferred; without one the
                // equipment itself is selected, with its X axis as start direction.
                if (null != ent as McEquipmentObj2)
                {
                    McEquipmentObj2 eqObj = (ent as McEquipmentObj2);
                    McConnectorObj2 connObj = eqObj.GetNearestConnector(args.Point, null);
                    if (null != connObj)
                    {
                        m_idSelected = connObj.ID;
                        m_ptStart = connObj.ucsOrigin;
                        m_vStart = connObj.Direction.GetNormal();
                    }
                    else if (null != eqObj)
                    {
                        m_idSelected = idUnderPoint;
                        m_ptStart = eqObj.ucsOrigin;
                        m_vStart = eqObj.ucsX.GetNormal();
                    }
                }
                else if (null != ent as McConnectorObj2)
                {
                    McConnectorObj2 connObj = (ent as McConnectorObj2);
                    m_idSelected = idUnderPoint;
                    m_ptStart = connObj.ucsOrigin;
                    m_vStart = connObj.Direction.GetNormal();
                }

                // Nothing is drawn when the object under the cursor is neither equipment nor a
                // connector.
                if (!m_idSelected.IsNull)
                {
                    HighlightSelectedObject(true);
                    Main.DrawStartPlace(Main.DocPainter, m_ptStart, m_vStart);
                }
            }
            if (null != Main.DocPainter)
                Main.DocPainter.Update();
        }
    }
}

/*
 * Supplies the nested types that a bolted connection instance works with. Enums name the connector
 * kind, the query targets, the 3D and 2D view modes and the mark note parts, and an interface sets
 * the contract for components such as nuts, washers and the connector. ViewGeometry2D sets every
 * parametric object to each of six projections in turn, explodes the objects that match component
 * element ids, and moves the pieces so they sit around the origin, keyed by element id and view.
 * CircArcIppData exposes radius, step angle and count as editable dynamic properties.
 * PlacementMode2D rotates the connection, then moves it with the cursor in a jig until a point is
 * picked or the input is cancelled.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Runtime;
using McKM.Resources;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows.Controls;

namespace McKM
{
    public partial class KmBoltedConnectionInstance : McOverlappedBase, IKmGenericObjInst, IKmSolidBodyFeatureBuiltEventReceiver, IKmObjectWithSolidBody, IMcDynamicProperties, I3dQueryable, IRfDependedObjectsUpdater
    {
        #region Nested enums

        /// <summary>
        /// Type of the bolted connection's connector (juncture consequently)
        /// </summary>
        public enum ConnectorType
        {
            Bolt,
            TieStud,
        }

        /// <summary>
        /// Parts of bolted connection to target for a query
        /// </summary>
        public enum TargetParts
        {
            None,
            All,
            BaseElement,
            AttachedElement,
            PartsPackage,
        }

        /// <summary>
        /// 3D archetype view types
        /// </summary>
        public enum ViewType3D
        {
            Axial,
            Holes,
            Full,
            /// <summary>Not shown (the projections test for it; nothing sets it yet).</summary>
            Invisible,
        }

        /// <summary>
        /// 2D archetype view types
        /// </summary>
        public enum ViewType2D
        {
            Full,
            TempBolts,
            HighDurableBolts,
            PermanentBolts,
            SelfTappingBolts,
            Holes,
            /// <summary>Not shown (the projections test for it; nothing sets it yet).</summary>
            Invisible,
        }

        /// <summary>
        /// Mark note composition mode
        /// </summary>
        public enum MarkNoteType
        {
            None,
            Common,
            Comb,
        }

        /// <summary>
        /// Mark note fields
        /// </summary>
        [Flags]
        public enum MarkNoteFlags
        {
            /// <summary>
            /// Each field is its own bit, so fields combine with bitwise OR. For example, Standard
            /// | Count gives 0x0102, and a test against a combined mask checks each field on its
            /// own.
            /// </summary>
            None = 0x0,
            ObjectType = 0x0001,
            Standard = 0x0002,
            Denomination = 0x0004,
            MetaDenomination = 0x0008,
            TechParams = 0x0010,
            Mark = 0x0020,
            MetaMark = 0x0040,
            MetaDesignation = 0x0080,
            Count = 0x0100,
        }
        #endregion

        #region IBoltedConnectionComponent interface
        /// <summary>
        /// The connector and the items from GetNutsAndWashers are handled through this contract.
        /// ViewGeometry2D uses only GetElementId, to match each component to its parametric object.
        /// </summary>
        public interface IBoltedConnectionComponent
        {
            /// <summary>
            /// Returns the description of a component
            /// </summary>
            /// <returns>The description string</returns>
            string GetDescription();

            /// <summary>
            /// Returns the order of components
            /// </summary>
            /// <returns>The order</returns>
            int GetOrder();

            /// <summary>
            /// Returns the count of component inside composite component
            /// </summary>
            /// <param name="idx">Index number of component</param>
            /// <returns>The count of the component</returns>
            int GetCount(int idx);

            /// <summary>
            /// rOffs is passed by ref, so the caller's offset value can be read and changed by the
            /// call.
            /// </summary>
            bool GetOffsetMatrix(Vector3d vDir, ref double rOffs, out Matrix3d tfm);
            long GetElementId();

            bool SetOrder(int value);
            bool SetCount(int idx, int value);
            SolidBody CreateSolidBody(bool bChamfers);
            bool IsSimilarTo(IBoltedConnectionComponent other);
            MarkNoteFlags GetMarkFlags();
            bool SetMarkFlags(MarkNoteFlags value);
            ComponentDymanicData GetDynamicData();
        }
        #endregion IBoltedConnectionComponent interface

        #region Support some code outside of class declaration portions
        #region class ViewGeometry2D
        /// <summary>
        /// Holds the exploded and recentred geometry of one element in one projection.
        /// </summary>
        private class ViewGeometry2D
        {
            /// <summary>
            /// The list passed to the constructor is stored by reference, so the caller and this
            /// object share the same list.
            /// </summary>
            private List<EntityGeometry> m_geomsList;
            public long ElementId { get; private set; }
            public McParametricObject.ViewType ViewType { get; private set; }
            public List<EntityGeometry> GeomList => m_geomsList;

            public ViewGeometry2D(long eltId, McParametricObject.ViewType viewType, List<EntityGeometry> geomList)
            {
                m_geomsList = geomList;
                ElementId = eltId;
                ViewType = viewType;
            }

            /// <summary>
            /// Returns an empty dictionary for a null list. When two entries for the same view
            /// share an element id, the later one overwrites the earlier one.
            /// </summary>
            public static Dictionary<long, List<EntityGeometry>> GetCacheForViewType(List<ViewGeometry2D> geomList,
                McParametricObject.ViewType viewType)
            {
                Dictionary<long, List<EntityGeometry>> cache = new Dictionary<long, List<EntityGeometry>>();
                if (geomList == null)
                {
                    return cache;
                }
                foreach (var data in geomList)
                {
                    if (data.ViewType == viewType)
                        cache[data.ElementId] = data.GeomList;
                }
                return cache;
            }

            /// <summary>
            /// Builds geometry for the Front, Bottom, Left, Back, Right and Top views in that
            /// order, so each element id can appear up to six times, once per view. A null list of
            /// parametric objects gives an empty result.
            /// </summary>
            public static List<ViewGeometry2D> Rebuild2dGeometryCache(List<McParametricObject> paramObjs, BoltedConnectionData bcData)
            {
                List<ViewGeometry2D> toRet = new List<ViewGeometry2D>();
                if (paramObjs == null)
                {
                    return toRet;
                }
                // nuts and washers and screw.
                List<IBoltedConnectionComponent> components = bcData.GetNutsAndWashers();
                // The connector is appended after the nuts and washers, so its element id is the
                // last one passed on.
                components.Add(bcData.m_connector);
                var EltIds = components.Select(x => x.GetElementId()).ToList();
                // True for every connector type except TieStud. In this enum that means Bolt, and
                // it turns on the screw centring rule below.
                bool BoltType = (bcData.m_connector.m_type != ConnectorType.TieStud);

                // Need rebuild cache
                toRet.AddRange(BuildCacheForProjection(paramObjs, McParametricObject.ViewType.Front, EltIds, BoltType));
                toRet.AddRange(BuildCacheForProjection(paramObjs, McParametricObject.ViewType.Bottom, EltIds, BoltType));
                toRet.AddRange(BuildCacheForProjection(paramObjs, McParametricObject.ViewType.Left, EltIds, BoltType));
                toRet.AddRange(BuildCacheForProjection(paramObjs, McParametricObject.ViewType.Back, EltIds, BoltType));
                toRet.AddRange(BuildCacheForProjection(paramObjs, McParametricObject.ViewType.Right, EltIds, BoltType));
                toRet.AddRange(BuildCacheForProjection(paramObjs, McParametricObject.ViewType.Top, EltIds, BoltType));
                return toRet;
            }

            /// <summary>
            /// Returns at most one entry per distinct element id. An id is skipped when no
            /// parametric object has it or when exploding that object yields no geometry.
            /// </summary>
            public static List<ViewGeometry2D> BuildCacheForProjection(List<McParametricObject> paramObjs,
                McParametricObject.ViewType viewType, List<long> elementIds, bool bIsBolt)
            {
                List<ViewGeometry2D> toRet = new List<ViewGeometry2D>();

                // Some conditions to stop building cache
                if (paramObjs == null || elementIds == null)
                    return toRet;

                // Every object is switched to the requested view and updated before any of them is
                // exploded, so the exploded geometry comes from that projection. Objects already
                // in the view are left alone.
                foreach(McParametricObject obj in paramObjs)
                {
                    if (obj.ViewInXY != viewType)
                    {
                        obj.ViewInXY = viewType;
                        obj.DbEntity.Update();
                    }
                }

                foreach (var eltId in elementIds)
                {
                    // Already in geom list
                    if (toRet.Any(x => x.ElementId == eltId))
                        continue;

                    // Find returns the first parametric object with this element id.
                    var obj = paramObjs.Find(x => x.ElementID == eltId);
                    if (obj == null)
                        continue;

                    var tempGeoms = obj.DbEntity.Explode();
                    if (tempGeoms == null || tempGeoms.Count == 0)
                        continue;

                    // The merged bounding block of all exploded pieces gives the anchor point for
                    // the element.
                    BoundBlock tempBb = BoundBlock.Merge(tempGeoms.Select(g => g.BndBlock).ToArray(), false);

                    // Correct central point
                    Point3d ptCenter = tempBb.Center;
                    // For a bolt's screw, only the Z part of the centre is kept. For example, a
                    // centre of (3,4,10) becomes (0,0,10), so the pieces shift by (0,0,-10) and
                    // their X and Y positions do not change.
                    if (obj.ClassName == "Screw" && bIsBolt)
                    {
                        ptCenter.X = 0d;
                        ptCenter.Y = 0d;
                    }

                    // Transform all objs to align with root
                    Matrix3d matAlign = Matrix3d.Displacement(-ptCenter.GetAsVector());
                    foreach (var g in tempGeoms)
                        g.TransformBy(matAlign);

                    ViewGeometry2D geom2D = new ViewGeometry2D(eltId, viewType, tempGeoms);
                    toRet.Add(geom2D);
                }
                return toRet;
            }
        }
        #endregion class ViewGeometry2D

        #region class CircArcIppData
        public partial class CircArcIppData : IppDefinitionData
        {
            /// <summary>
            /// Lists the three properties in a fixed order by calling GetProperty. Each name here
            /// must match a case there, or the list gets a null entry.
            /// </summary>
            public override List<McDynamicProperty> GetProperties()
            {
                return new List<McDynamicProperty>
                {
                    GetProperty("Radius"),
                    GetProperty("Angle"),
                    GetProperty("Count1")
                };
            }

            /// <summary>
            /// Any name other than the three handled here returns null.
            /// </summary>
            public override McDynamicProperty GetProperty(string name)
            {
                switch (name)
                {
                case "Radius":
                    // The getter lambdas read the current value each time they are called, and
                    // edits go through the Set methods instead of writing fields directly.
                    return new RfDoubleProperty(name, Strings.Radius, Strings.View, () => Radius, SetRadius);
                case "Angle":
                    return new RfDoubleProperty(name, Strings.RotationAngle, Strings.View, () => StepAngle, SetStepAngle);
                case "Count1":
                    return new RfIntProperty(name, Strings.StepsCount, Strings.View, () => Count, SetCount);
                default:
                    break;
                }
                return null;
            }
        }
        #endregion
        #endregion Support some code outside of class declaration portions

        #region Support classes inside

        #region PlacementMode2d
        /// <summary>
        /// Drives interactive 2D placement of one bolted connection with a single InputJig, created
        /// once when the mode is built.
        /// </summary>
        private class PlacementMode2D
        {
            private KmBoltedConnectionInstance m_boltedConn;
            private InputJig m_jig;

            public PlacementMode2D(KmBoltedConnectionInstance boltedConn)
            {
                m_boltedConn = boltedConn;
                m_jig = new InputJig();
            }

            public void RunMode()
            {
                _RunMode();
            }

            #region Private Methods
            /// <summary>
            /// The connection's own id is excluded from the jig, and mouse moves are routed to
            /// OnMouseMove. The entity is then rotated about the world Z axis by Util.AtoR(180),
            /// through the point its ECS maps the origin to, before the point prompt starts.
            /// </summary>
            private void _RunMode()
            {
                List<McObjectId> ids = new List<McObjectId>();
                ids.Add(m_boltedConn.ID);
                m_jig.ExcludeObjects(ids);
                m_jig.OnCommand = null;
                m_jig.MouseMove = OnMouseMove;
                m_boltedConn.GetECS(out Matrix3d mECS);
                Point3d ptTranslate = Point3d.Origin.TransformBy(mECS);
                m_boltedConn.DbEntity.Transform(Matrix3d.Rotation(Util.AtoR(180), new Vector3d(0, 0, 1), ptTranslate));

                // If the user cancels, the entity is erased, so nothing is left in place. On any
                // other result the method returns and the entity stays where the last mouse move
                // put it.
                InputResult iResult = m_jig.GetPoint(Strings.SpecifyFirstPoint);
                if (iResult.Result == InputResult.ResultCode.Cancel)
                {
                    m_boltedConn.DbEntity.Erase();
                    return;
                }
                if (iResult.Result == InputResult.ResultCode.Cancel)
                {
                    m_boltedConn.DbEntity.Erase();
                    return;
                }
            }

            /// <summary>
            /// On each mouse move, the displacement is the vector from the current ECS origin to
            /// the cursor point. For example, an origin at (1,2,0) and a cursor at (5,2,0) give a
            /// shift of (4,0,0). The entity is then updated so the move shows.
            /// </summary>
            private void OnMouseMove(object sender, InputEventArgs e)
            {
                m_boltedConn.GetECS(out Matrix3d mECS);
                Point3d ptOrigin = Point3d.Origin;
                Vector3d vXAxis = Vector3d.XAxis, vYAxis = Vector3d.YAxis, vZAxis = Vector3d.ZAxis;
                // Only the origin from this call is used; the three axis vectors are read but not
                // used.
                mECS.GetCoordinateSystem(ref ptOrigin, ref vXAxis, ref vYAxis, ref vZAxis);
                Vector3d vPos = e.Point - ptOrigin;
                m_boltedConn.DbEntity.Transform(Matrix3d.Displacement(vPos));
                m_boltedConn.DbEntity.Update();
            }
            #endregion
        }
        #endregion PlacementMode2d
        #endregion Support classes inside
    }
}

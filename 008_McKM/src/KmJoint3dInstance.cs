/*
 * Implements a custom 3D joint entity that groups structural profiles, plates and cutting tools
 * into a tree of components, places its own frame from those profiles and drives component
 * properties from scripts. Include methods add components and register the joint id and a reactor
 * on each member; changes go through TryModify, which records update flags that OnUpdate consumes
 * in order: re-rank the tree, reposition, run the joint and component scripts, then refresh
 * extensions. write/read persist the joint. MakeTemplate serializes the joint and its component
 * objects into a template that ApplyTemplate replays in two passes and Copy places interactively
 * on other profiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using McKM.UI.Joint3DEditor;
using KmJoint3dLocation = McKM.KmJoint3dLocation;
using Renlelia.Types.Generics;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Runtime;
using static McKM.Resources.Strings;
using Constants = Pelvira.Constants;

namespace McKM
{
    /// <summary>
    /// Joint 3D implementation.
    /// </summary>
    [CustomEntity("{8FDDA449-BD0C-47A2-BBA6-B3F6E82E1451}", "KmJoint3d", "McKM.Resources.Strings.resources/Joint3dClsName")]
    public class KmJoint3dInstance : McCustomBase, IMcDynamicProperties, IKmJoint3dDynamicPropertySource
    {
        /// <summary>
        /// Keys passed to McParamManager: shape and axis visibility are read on every OnDraw, while
        /// layer, color and line weight are read once in the constructor as defaults for a new
        /// joint.
        /// </summary>
        public const int ParameterId_Shape = 33070;
        public const int ParameterId_ShowAxes = 33071;
        public const int ParameterId_Layer = 33072;
        public const int ParameterId_Color = 33073;
        public const int ParameterId_LineWeight = 33074;

        /// <summary>
        /// Keys under which the three dynamic properties are created and matched in GetProperty;
        /// changing one changes the key other code uses to address that property.
        /// </summary>
        public const string LocationPropertyName = "jointLocation";
        public const string NamePropertyName = "jointName";
        public const string CategoryPropertyName = "jointCategory";

        /// <summary>
        /// Key of the custom property on each member object that stores the list of joint ids the
        /// object belongs to; AttachToJoint appends to it, DetachFromJoint removes from it and
        /// GetJointIds(object) reads it.
        /// </summary>
        private const string JointIdsPropertyName = "jointIds";
        /// <summary>
        /// Stack of joint ids under edit, filled by PushJointIdInEdit and emptied by
        /// PopJointIdInEdit, so a nested edit exposes its own id through JointIdInEdit and the
        /// outer one reappears after the pop.
        /// </summary>
        private static readonly Stack<McObjectId> _jointIdsInEdit;
        /// <summary>
        /// Holds this joint's id only while MakeTemplate runs and is reset to Null right after, so
        /// code reached during template writing can read JointIdToTemplate.
        /// </summary>
        private static McObjectId _jointIdToTemplate;

        public static McObjectId JointIdInEdit
        {
            // Returns the id on top of the stack without removing it, or Null when no edit is in
            // progress.
            get { return (_jointIdsInEdit.Count > 0) ? _jointIdsInEdit.Peek() : McObjectId.Null; }
        }

        internal static McObjectId JointIdToTemplate
        {
            get { return _jointIdToTemplate; }
        }

        /// <summary>
        /// Root of this joint's component tree, created once in the constructor with this joint as
        /// owner, so every root component added to it gets this joint as its Joint.
        /// </summary>
        private readonly ComponentTreeNested _componentTree;
        /// <summary>
        /// Pending work bits: TryModify and SetNeedUpdate OR flags in, OnUpdate tests them with
        /// NeedUpdate, and UpdateTree and UpdatePosition clear their own bit with ResetNeedUpdate.
        /// </summary>
        private KmJoint3dUpdateFlags _updateFlags;
        /// <summary>
        /// Backing fields of the dynamic properties; they stay null until the matching getter
        /// creates them, so code goes through LocationProperty, NameProperty and CategoryProperty
        /// rather than the fields.
        /// </summary>
        private KmJoint3dDynamicProperty<KmJoint3dLocation> _locationProperty;
        private KmJoint3dDynamicProperty<string> _nameProperty;
        private KmJoint3dDynamicProperty<string> _categoryProperty;

        /// <summary>
        /// Joint frame returned by GetECS; starts as identity, is recomputed by UpdatePosition,
        /// composed with moves in OnTransform and stored first in the stream by write.
        /// </summary>
        private Matrix3d _tfm = Matrix3d.Identity;

        /// <summary>
        /// Joint-level parameters, each seeded as a plain variable into the parser in
        /// UpdateParameters and offered read-only by GetObjectParameters for a joint.
        /// </summary>
        private readonly KmJoint3dParameterCollection _parameters;
        /// <summary>
        /// Joint-level script, run by UpdateParameters before any component script so the variables
        /// it sets are visible to them.
        /// </summary>
        private string _script;

        /// <summary>
        /// Builds the concrete component for a stored type; the tree and component readers call
        /// read on the result right away, so every type that write can emit needs a case here,
        /// while unlisted types produce null.
        /// </summary>
        private static ComponentBase CreateComponent(KmJoint3dComponentType componentType)
        {
            ComponentBase component = null;

            switch (componentType)
            {
                // Column and Beam share one class; the stored type still differs, and
                // ComponentClass derives the class from it.
                case KmJoint3dComponentType.Column:
                case KmJoint3dComponentType.Beam:
                    component = new FrameProfileComponent(componentType);
                    break;

                case KmJoint3dComponentType.JointProfile:
                    component = new JointProfileComponent();
                    break;

                case KmJoint3dComponentType.JointPlate:
                    component = new JointPlateComponent();
                    break;

                case KmJoint3dComponentType.CutByPart:
                    component = new KmCuttingByPartComponent();
                    break;

                case KmJoint3dComponentType.CutByPlane:
                    component = new KmCuttingByPlaneComponent();
                    break;

                case KmJoint3dComponentType.CutBySketch:
                    component = new KmCuttingBySketchComponent();
                    break;
            }

            return component;
        }

        /// <summary>
        /// Values match the integer read from the ParameterId_Shape setting in OnDraw; any other
        /// value draws only the optional axes.
        /// </summary>
        private enum Shape
        {
            Cube = 0,
            Sphere = 1,
            WireframeSphere = 2
        }

        #region KmJoint3dInstence Construction

        /// <summary>
        /// Runs once for the type: creates the edit stack and subscribes to
        /// GlobalEvents.EditObject, so editing an entity that lists joint ids opens the editor of
        /// the joint nearest to the edit point.
        /// </summary>
        static KmJoint3dInstance()
        {
            _jointIdsInEdit = new Stack<McObjectId>();

            GlobalEvents.EditObject += (s, e) =>
            {
                // Without a license the event is returned untouched and EditComplete keeps its
                // value.
                if (!KmMain.IsKmLicensed(true))
                {
                    return;
                }

                McEntity entity = e.Entity;
                Point3d ptEdit = e.EditPoint;

                // Find the nearest joint to the edit point.
                KmJoint3dInstance jointInEdit = null;
                // Scans every joint listed on the edited entity and keeps the one whose frame
                // origin is closest to the edit point; with origins 120 and 35 units away, the
                // 35-unit joint is chosen.
                double minDistanceToJoint = double.MaxValue;
                foreach (McObjectId jointId in GetJointIds(entity))
                {
                    KmJoint3dInstance joint = jointId.GetObjectOfType<KmJoint3dInstance>();
                    // Ids that no longer resolve to a joint are skipped instead of ending the
                    // search.
                    if (joint == null)
                    {
                        continue;
                    }

                    Matrix3d tfm;
                    joint.GetECS(out tfm);
                    // The joint frame maps its local origin to the joint position in world
                    // coordinates.
                    Point3d ptJointOrigin = Point3d.Origin.TransformBy(tfm);

                    double distanceToJoint = ptJointOrigin.DistanceTo(ptEdit);
                    if (distanceToJoint < minDistanceToJoint)
                    {
                        minDistanceToJoint = distanceToJoint;
                        jointInEdit = joint;
                    }
                }

                // When the entity lists no resolvable joint the event is left unhandled.
                if (jointInEdit == null)
                {
                    return;
                }

                // Marks the edit as handled before opening the joint editor, so the default edit
                // of the entity does not run.
                e.EditComplete = true;

                // Edit the joint.
                jointInEdit.OnEdit(ptEdit, default(EditFlags));
            };
        }

        /// <summary>
        /// Creates the tree and parameter collection with this joint as owner, then takes layer,
        /// color and line weight defaults from the application settings.
        /// </summary>
        public KmJoint3dInstance()
        {
            _componentTree = new ComponentTreeNested(this);
            _parameters = new KmJoint3dParameterCollection(this);

            McDbEntity dbEntiy = this.DbEntity;
            dbEntiy.Layer = McParamManager.GetStringParam(ParameterId_Layer);
            dbEntiy.Color = McParamManager.GetColorParam(ParameterId_Color);
            dbEntiy.LineWeight = McParamManager.GetInt32Param(ParameterId_LineWeight);
        }

        /// <summary>
        /// Creation path used with flags; the flags are not used and construction matches the
        /// parameterless one.
        /// </summary>
        public KmJoint3dInstance(CreateObjectFlags flags)
            : this()
        {
        }

        #endregion KmJoint3dInstence Construction

        #region Properties

        /// <summary>
        /// Type id used in object filters and in IdentifiesObjectOfTypeID checks throughout this
        /// class.
        /// </summary>
        public static Guid TypeID
        {
            get { return GetTypeID(typeof (KmJoint3dInstance)); }
        }

        /// <summary>
        /// Joint component tree
        /// </summary>
        public IKmJoint3dComponentTree ComponentTree
        {
            // Exposes the tree through its interface; code inside this class uses _componentTree
            // when it needs the nested types.
            get { return _componentTree; }
        }

        /// <summary>
        /// Joint location relative to objects
        /// </summary>
        public KmJoint3dLocation Location
        {
            // Read through the lazily created dynamic property, whose default is KmObjectEnd until
            // set or read from a stream.
            get { return LocationProperty.Value; }
            set
            {
                // The property was created with the Position update flag, which ties a location
                // change to repositioning of the joint.
                LocationProperty.SetValue(value);
            }
        }

        private KmJoint3dDynamicProperty<KmJoint3dLocation> LocationProperty
        {
            get
            {
                if (_locationProperty == null)
                {
                    // Display strings for the three locations, shown as the choice list of the
                    // property.
                    Dictionary<KmJoint3dLocation, string> locationDictionary = new Dictionary<KmJoint3dLocation, string>
                        {
                            { KmJoint3dLocation.KmObjectStart, Joint3dLocation_FirstProfileStart },
                            { KmJoint3dLocation.KmObjectEnd, Joint3dLocation_FirstProfileEnd },
                            { KmJoint3dLocation.AxisIntersection, Joint3dLocation_AxesIntersection },
                        };
                    // Argument order: owner, flag, key, display name, group name, default
                    // KmObjectEnd, choice list, and the update flag attached to changes.
                    _locationProperty = new KmJoint3dDynamicProperty<KmJoint3dLocation>(this, true, LocationPropertyName, Joint3dLocation, McKM.Resources.Strings.Location, KmJoint3dLocation.KmObjectEnd, locationDictionary, KmJoint3dUpdateFlags.Position);
                }

                return _locationProperty;
            }
        }

        /// <summary>
        /// Joint name
        /// </summary>
        public string Name
        {
            get { return NameProperty.Value; }
            set
            {
                NameProperty.SetValue(value);
            }
        }

        private KmJoint3dDynamicProperty<string> NameProperty
        {
            get
            {
                if (_nameProperty == null)
                {
                    // Name defaults to empty, has no choice list and carries no update flag, since
                    // it does not affect geometry.
                    _nameProperty = new KmJoint3dDynamicProperty<string>(this, true, NamePropertyName, JointName, Marking, string.Empty, null, KmJoint3dUpdateFlags.None);
                }

                return _nameProperty;
            }
        }

        /// <summary>
        /// Joint category
        /// </summary>
        public string Category
        {
            get { return CategoryProperty.Value; }
            set
            {
                CategoryProperty.SetValue(value);
            }
        }

        private KmJoint3dDynamicProperty<string> CategoryProperty
        {
            get
            {
                if (_categoryProperty == null)
                {
                    // Category uses the same group resource and defaults as Name.
                    _categoryProperty = new KmJoint3dDynamicProperty<string>(this, true, CategoryPropertyName, JointCategory, Marking, string.Empty, null, KmJoint3dUpdateFlags.None);
                }

                return _categoryProperty;
            }
        }

        /// <summary>
        /// Joint script.
        /// </summary>
        public string Script
        {
            get { return _script; }
            
            set 
            {
                // Only a real change modifies the object: TryModify with the Parameters flag opens
                // it for change before the new script is stored.
                if (_script != value)
                {
                    TryModify(KmJoint3dUpdateFlags.Parameters);
                    _script = value;
                }
            }
        }

        /// <summary>
        /// Joint parameters.
        /// </summary>
        public KmJoint3dParameterCollection Parameters
        {
            get { return _parameters; }
        }

        #endregion Properties

        #region Public Methods

        public static void PushJointIdInEdit(McObjectId jointId)
        {
            // Callers pair this with PopJointIdInEdit around an edit so nested edits restore the
            // outer id.
            _jointIdsInEdit.Push(jointId);
        }

        public static McObjectId PopJointIdInEdit()
        {
            // Popping an empty stack returns Null instead of throwing.
            return (_jointIdsInEdit.Count > 0) ? _jointIdsInEdit.Pop() : McObjectId.Null;
        }

        /// <summary>
        /// Gets an intersection point of two profiles or two profiles identified by their ids.
        /// If the profiles are parallel it returns mean point of the intersection part of the profiles.
        /// </summary>
        /// <param name="profileOrProfileId1">The first profile or its id</param>
        /// <param name="profileOrProfileId2">The second profile or its id</param>
        /// <param name="ptCommon">The found point</param>
        /// <returns>The method result</returns>
        public static bool GetCommonPoint(object profileOrProfileId1, object profileOrProfileId2, out Point3d ptCommon)
        {
            // Origin is left in ptCommon whenever false is returned.
            ptCommon = Point3d.Origin;

            // Get the profiles.
            KmObjectInstance profile1 = GetObject<KmObjectInstance>(profileOrProfileId1);
            // Either argument may be a profile or its id; anything that does not resolve to a
            // profile ends with false.
            if (profile1 == null)
            {
                return false;
            }

            KmObjectInstance profile2 = GetObject<KmObjectInstance>(profileOrProfileId2);
            if (profile2 == null)
            {
                return false;
            }

            Point3d pt1Start = profile1.GetStart();
            Point3d pt1End = profile1.GetEnd();

            Point3d pt2Start = profile2.GetStart();
            Point3d pt2End = profile2.GetEnd();

            // Each profile is reduced to the segment between its start and end points.
            LineSeg3d seg1 = new LineSeg3d(pt1Start, pt1End);
            LineSeg3d seg2 = new LineSeg3d(pt2Start, pt2End);

            Point3d ptSeg1 = Point3d.Origin;
            Point3d ptSeg2 = Point3d.Origin;
            LineSeg3d linkingSeg;

            // Are the profiles are parallel?
            if (seg1.IsParallelTo(seg2, KmUtil.Tol))
            {
                // Make a coordinate system using constructive frame rotation.
                Vector3d zAxis = (pt1End - pt1Start).GetNormal();
                // Builds a frame from profile 1's direction and a perpendicular pair, used here
                // only to order the endpoints of both parallel profiles by X.
                Vector3d xAxis = zAxis.GetPerpendicularVector().GetNormal();
                Vector3d yAxis = zAxis.CrossProduct(xAxis).GetNormal();

                // The matrix maps the world axes to the frame at profile 1's start; both profiles'
                // endpoints go through it, and the two chosen points come back through its
                // inverse.
                Matrix3d transformationMatrix = Matrix3d.RecalcCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, pt1Start, zAxis, xAxis, yAxis);

                // Transform the profiles.
                pt1Start = pt1Start.TransformBy(transformationMatrix);
                pt1End = pt1End.TransformBy(transformationMatrix);

                pt2Start = pt2Start.TransformBy(transformationMatrix);
                pt2End = pt2End.TransformBy(transformationMatrix);

                // Make pt1Start.X <= pt1End.X and pt2Start.X <= pt2End.X.
                if (pt1Start.X > pt1End.X)
                {
                    Point3d point = pt1Start;
                    pt1Start = pt1End;
                    pt1End = point;
                }

                if (pt2Start.X > pt2End.X)
                {
                    Point3d point = pt2Start;
                    pt2Start = pt2End;
                    pt2End = point;
                }

                // After the swaps both starts have the lower X, so the ternaries always take their
                // first branch: the facing points are the end of the lower-starting profile and
                // the start of the other. With profile 1 on X 0..10 and profile 2 on 6..20 they
                // are X 10 and X 6, giving X 8 inside the overlap; with profile 2 on 12..20 they
                // are 10 and 12, giving 11 in the gap.
                if (pt1Start.X <= pt2Start.X)
                {
                    ptSeg1 = (pt1Start.X <= pt1End.X) ? pt1End : pt1Start;
                    ptSeg2 = (pt2Start.X <= pt2End.X) ? pt2Start : pt2End;
                }
                else
                {
                    ptSeg1 = (pt2Start.X <= pt2End.X) ? pt2End : pt2Start;
                    ptSeg2 = (pt1Start.X <= pt1End.X) ? pt1Start : pt1End;
                }

                // Inverting maps the two chosen points back into world coordinates before the
                // linking segment is built.
                transformationMatrix = transformationMatrix.Inverse();

                ptSeg1 = ptSeg1.TransformBy(transformationMatrix);
                ptSeg2 = ptSeg2.TransformBy(transformationMatrix);

                linkingSeg = new LineSeg3d(ptSeg1, ptSeg2);
            }
            else
            {
                // Get the nearest segment points.
                if (seg1.Line.IntersectWith(seg2.Line, out ptCommon, KmUtil.Tol))
                {
                    // Lines that meet give their exact crossing point, even when it lies beyond
                    // the end of either profile.
                    return true;
                }

                // For skew profiles each segment's closest point to the other is found, and the
                // result is the midpoint of the segment joining them.
                seg1.ClosestPointTo(seg2, out ptSeg1, KmUtil.Tol);
                seg2.ClosestPointTo(seg1, out ptSeg2, KmUtil.Tol);

                // Is there any gap between the points?
                linkingSeg = new LineSeg3d(ptSeg1, ptSeg2);
            }

            // Midpoint of the linking segment; when its two points coincide this is that point.
            ptCommon = linkingSeg.MidPoint;

            return true;
        }

        /// <summary>
        /// Gets the collection of multicad ids of joints present in the given object.
        /// </summary>
        /// <param name="objectOrItsId"></param>
        /// <returns></returns>
        public static List<McObjectId> GetJointIds(object objectOrItsId)
        {
            // Returns a new list the caller may change; it is empty for null input, for types
            // other than database object, entity or id, for ids that do not resolve and for
            // objects without custom properties.
            List<McObjectId> jointIds = new List<McObjectId>();

            McDbObject mcDbObject = null;
            if (objectOrItsId is McDbObject)
            {
                mcDbObject = (McDbObject) objectOrItsId;
            }
            else if (objectOrItsId is McEntity)
            {
                // An entity is reduced to its database entity, which holds the custom properties.
                mcDbObject = ((McEntity) objectOrItsId).DbEntity;
            }
            else if (objectOrItsId is McObjectId)
            {
                mcDbObject = ((McObjectId) objectOrItsId).GetObjectOfType<McDbObject>();
            }

            if (mcDbObject == null)
            {
                return jointIds;
            }

            McProperties properties = mcDbObject.CustomProperties;
            if (properties == null)
                return jointIds;

            // A missing key or a value of another type yields the empty list.
            IEnumerable<McObjectId> jointIdCollection = properties[JointIdsPropertyName] as IEnumerable<McObjectId>;
            if (jointIdCollection != null)
            {
                jointIds.AddRange(jointIdCollection);
            }

            return jointIds;
        }

        /// <summary>
        /// Selection box reaching 50 units from the point along each axis; joints on hidden layers
        /// are excluded.
        /// </summary>
        public static List<McObjectId> GetJointIds(Point3d ptSearch)
        {
            // Search for several records to filter unwanted joints that set to the same point.
            ObjectFilter filter = new ObjectFilter
                                  {
                                      Bound = new BoundBlock(ptSearch + new Vector3d(-50, -50, -50), ptSearch + new Vector3d(50, 50, 50)),
                                      ExcludeHiddenLayers = true
                                  };

            // Only joint entities pass the filter.
            filter.AddType(KmJoint3dInstance.TypeID);

            List<McObjectId> jointIds = McObjectManager.SelectObjects(filter);

            // Returns the selection, or a new empty list when it is empty.
            return (jointIds.Count > 0) ? jointIds : new List<McObjectId>();
        }

        /// <summary>
        /// Returns ids of all joints bind to profile.
        /// </summary>
        /// <param name="profileOrProfileId"></param>
        /// <param name="bCloserToEnd"></param>
        /// <returns></returns>
        public static List<McObjectId> GetJointIds(object profileOrProfileId, bool bCloserToEnd)
        {
            // Combines a spatial search at the chosen end with the joints registered on the
            // profile. Near-end joints {A,B} and registered {B,C} give {B}; with registered {C}
            // the intersection is empty and {A,B} is returned.
            KmObjectInstance kmObject = GetObject<KmObjectInstance>(profileOrProfileId);
            if (kmObject == null)
            {
                return new List<McObjectId>();
            }

            // bCloserToEnd picks the profile's end point as search center, otherwise its start
            // point.
            List<McObjectId> jointIdsFromCrossPoint = GetJointIds(bCloserToEnd ? kmObject.GetEnd() : kmObject.GetStart());
            HashSet<McObjectId> intersectionSet = new HashSet<McObjectId>(jointIdsFromCrossPoint);

            List<McObjectId> jointIdsFromObject = GetJointIds(kmObject);
            if (jointIdsFromObject.Count > 0)
            {
                // Intersection is applied only when the profile lists joints, so an unregistered
                // profile falls back to the spatial result.
                intersectionSet.IntersectWith(jointIdsFromObject);
            }

            return (intersectionSet.Count > 0) ? new List<McObjectId>(intersectionSet) : jointIdsFromCrossPoint;
        }

        /// <summary>
        /// Finds the joints two objects share. Plates short-circuit: the joints registered on
        /// whichever objects are plates are returned together, with a joint listed twice if both
        /// plates carry it. Otherwise shared registered joints are used, and a single one is
        /// returned at once.
        /// </summary>
        public static List<McObjectId> GetJointIds(object objectOrObjectId1, object objectOrObjectId2)
        {
            McEntity obj1 = GetObject<McEntity>(objectOrObjectId1);
            if (obj1 == null)
            {
                return new List<McObjectId>();
            }

            McEntity obj2 = GetObject<McEntity>(objectOrObjectId2);
            if (obj2 == null)
            {
                return new List<McObjectId>();
            }

            List<McObjectId> jointIds1 = GetJointIds(obj1);
            List<McObjectId> jointIds2 = GetJointIds(obj2);

            List<McObjectId> templateIds = new List<McObjectId>();
            // If one of the specified parameters is KmPlate return all of found joints.
            if (obj1 is KmPlateInstance)
            {
                templateIds.AddRange(jointIds1);
            }
            if (obj2 is KmPlateInstance)
            {
                templateIds.AddRange(jointIds2);
            }
            if (templateIds.Count > 0)
            {
                return templateIds;
            }

            // Search for intersection between two object joints.
            foreach (McObjectId joint1Id in jointIds1)
            {
                // Shared joints are those listed on both objects, kept in the order of the first
                // object's list.
                if (jointIds2.Contains(joint1Id))
                {
                    templateIds.Add(joint1Id);
                }
            }

            // Exactly one shared joint is taken as the answer without a geometric check.
            if (templateIds.Count == 1)
            {
                return templateIds;
            }

            Point3d ptCommon;
            // Zero or several shared joints are resolved geometrically; the common point fails
            // only when either object is not a profile, and then nothing is returned.
            if (!GetCommonPoint(obj1, obj2, out ptCommon))
            {
                return new List<McObjectId>();
            }


            // Joints near the common point are intersected with the shared ones: shared {A,B} and
            // nearby {B,D} give {B}; with nothing shared the nearby joints {B,D} are returned as
            // they are.
            List<McObjectId> jointIds = GetJointIds(ptCommon);
            HashSet<McObjectId> intersectionSet = new HashSet<McObjectId>(jointIds);

            // Search for the joint ids intersection.
            intersectionSet.IntersectWith(templateIds);

            return (intersectionSet.Count > 0) ? new List<McObjectId>(intersectionSet) : jointIds;
        }

        /// <summary>
        /// Chooses one id from a set: false for null or empty input, the only id without prompting
        /// when there is one, and otherwise an interactive 3D pick. A true result with jointId
        /// still Null means the user chose the create-new-joint command.
        /// </summary>
        public static bool SelectJointId(ICollection<McObjectId> jointIds, out McObjectId jointId)
        {
            jointId = McObjectId.Null;
            if (jointIds == null)
            {
                return false;
            }

            int iJointCount = jointIds.Count;
            if (iJointCount == 0)
            {
                return false;
            }

            if (iJointCount == 1)
            {
                jointId = jointIds.First();
                return true;
            }
            // Select joint from the collection of different joints.

            using (var jig = new InputJig { For3d = true })
            {
                // The command builder carries the extra command offered during the pick.
                var commandBuilder = jig.BuildCommand();

                // Notification about founded joints number.
                McContext.ShowNotification(string.Format(Joint3d_NJointsFound, iJointCount));

                // Maps each frame profile to the candidate joints containing it, so a profile used
                // by exactly one candidate can stand for that joint.
                Dictionary<McObjectId, HashSet<McObjectId>> jointProfilesToJointsMap = new Dictionary<McObjectId, HashSet<McObjectId>>();
                foreach (McObjectId curJointId in jointIds)
                {
                    KmJoint3dInstance jointInstance = curJointId.GetObjectOfType<KmJoint3dInstance>();
                    if (jointInstance == null)
                    {
                        continue;
                    }

                    List<IKmJoint3dComponent> profileComponents = new List<IKmJoint3dComponent>();
                    // Frame profiles are collected from all levels of each joint's tree.
                    jointInstance.ComponentTree.GetComponents(new HashSet<KmJoint3dComponentClass> { KmJoint3dComponentClass.FrameProfile }, profileComponents);

                    foreach (IKmJoint3dComponent profileComponent in profileComponents)
                    {
                        McObjectId profileId = profileComponent.ObjectId;

                        HashSet<McObjectId> belongingJointsOfProfile = null;
                        if (!jointProfilesToJointsMap.TryGetValue(profileId, out belongingJointsOfProfile))
                        {
                            belongingJointsOfProfile = new HashSet<McObjectId>();
                            jointProfilesToJointsMap.Add(profileId, belongingJointsOfProfile);
                        }

                        belongingJointsOfProfile.Add(curJointId);
                    }
                }

                List<McObjectId> objectIdsToSelect = new List<McObjectId>();
                Dictionary<McObjectId, McObjectId> jointNodeIdsToJointIdsMap = new Dictionary<McObjectId, McObjectId>();
                // Only profiles owned by a single candidate are selectable, together with that
                // joint. With joint A on P1 and P2 and joint B on P2 and P3, the selectable
                // objects are A, P1, B and P3, while the shared P2 is left out.
                foreach (McObjectId nodeId in jointProfilesToJointsMap.Keys)
                {
                    HashSet<McObjectId> jointsToNodeMap = jointProfilesToJointsMap[nodeId];
                    if (jointsToNodeMap.Count == 1)
                    {
                        McObjectId jointIdToSelect = jointsToNodeMap.First();
                        // A joint id is listed once even when several of its profiles are unique
                        // to it; profiles are dictionary keys, so each is added once.
                        if (!objectIdsToSelect.Contains(jointIdToSelect))
                        {
                            objectIdsToSelect.Add(jointIdToSelect);
                        }
                        objectIdsToSelect.Add(nodeId);

                        // Remembers which joint a selectable profile stands for.
                        jointNodeIdsToJointIdsMap[nodeId] = jointIdToSelect;
                    }
                }

                // Highlights exactly the objects the selection filter will accept.
                McObjectManager.HighlightAuto(objectIdsToSelect);
                commandBuilder.Reset();
                // Command 1 lets the user leave the pick to create a new joint instead.
                commandBuilder.Add(1, Joint3d_CreateNewJoint_Cmd, "Create new joint");
                commandBuilder.State(1, -1);
                commandBuilder.Complete();

                jig.SelectionAddFilter += (s, e) =>
                {
                    // Restricts picks to the highlighted joints and profiles.
                    e.Result = objectIdsToSelect.Contains(e.ObjectId);
                };

                // Repeats the prompt until Cancel, the create-new command, or a pick that maps to
                // a joint; any other result prompts again.
                while (true)
                {
                    var result = jig.SelectObject(Joint3d_SelectJoint_Prompt);

                    if (result.Result == InputResult.ResultCode.Cancel)
                    {
                        McObjectManager.UnhighlightAll();
                        return false;
                    }

                    if (result.Result == InputResult.ResultCode.Command)
                    {
                        // Other command ids fall through and the prompt is shown again.
                        if (jig.GetCommand().CommandID == 1)
                        {
                            break;
                        }
                    }

                    if (result.Result == InputResult.ResultCode.Normal)
                    {
                        McObjectId selectedJointId = result.ObjectId;
                        // A picked joint is taken directly.
                        if (selectedJointId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
                        {
                            jointId = selectedJointId;
                            break;
                        }

                        // A picked profile is translated to its single joint; the lookup writes
                        // into selectedJointId itself.
                        if (jointNodeIdsToJointIdsMap.TryGetValue(selectedJointId, out selectedJointId))
                        {
                            jointId = selectedJointId;
                            break;
                        }
                    }
                }
                // Clears highlighting, detaches the filter and removes the extra command once a
                // choice is made.
                McObjectManager.UnhighlightAll();
                jig.SelectionAddFilter = null;
                commandBuilder.Reset();
                commandBuilder.Complete();
            }


            // Also reached after the create-new command, with jointId left Null.
            return true;
        }
        private static T GetObject<T>(object objectOrItsId)
            where T : class
        {
            // Resolves an id through the object manager and any other argument by a plain type
            // test; a type mismatch gives null.
            T instance;
            
            if (objectOrItsId is McObjectId)
            {
              instance =  ((McObjectId) objectOrItsId).GetObject() as T;
            }
            else
            {
                instance = objectOrItsId as T;
            }

            return instance;
        }

        private static bool AttachToJoint(object obj, McObjectId jointId)
        {
            // Only a non-null object and an id that names a joint are accepted.
            if (obj == null || jointId.IsNull || !jointId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
            {
                return false;
            }

            McDbObject dbObject = null;
            if (obj is McDbObject)
            {
                dbObject = (McDbObject) obj;
            }
            else if (obj is McEntity)
            {
                dbObject = ((McEntity) obj).DbEntity;
            }
            else if (obj is McObjectId)
            {
                dbObject = ((McObjectId) obj).GetObjectOfType<McDbObject>();
            }

            // The object is resolved the same way as in GetJointIds; without custom properties
            // nothing is attached.
            McProperties properties = (dbObject != null) ? dbObject.CustomProperties : null;
            if (properties == null)
            {
                return false;
            }

            // Attach joint id to the property.
            List<McObjectId> jointIds = new List<McObjectId>();

            // Copies the stored ids, appends this one and writes a new list back; duplicates are
            // not checked here, and IncludeKmObject and IncludePlate return before calling this
            // when the object is already a component.
            IEnumerable<McObjectId> jointIdCollection = properties[JointIdsPropertyName] as IEnumerable<McObjectId>;
            if (jointIdCollection != null)
            {
                jointIds.AddRange(jointIdCollection);
            }

            jointIds.Add(jointId);

            properties[JointIdsPropertyName] = jointIds;

            // The reactor makes the platform report changes and erasure of this object to the
            // joint through OnPersistentReactor.
            dbObject.AddReactor(jointId, true);

            return true;
        }

        private static void DetachFromJoint(object obj, McObjectId jointId)
        {
            // Same validation as AttachToJoint.
            if (obj == null || jointId.IsNull || !jointId.IdentifiesObjectOfTypeID(TypeID))
            {
                return;
            }

            McDbObject dbObject = null;
            if (obj is McDbObject)
            {
                dbObject = (McDbObject) obj;
            }
            else if (obj is McEntity)
            {
                dbObject = ((McEntity) obj).DbEntity;
            }
            else if (obj is McObjectId)
            {
                dbObject = ((McObjectId) obj).GetObjectOfType<McDbObject>();
            }

            McProperties properties = (dbObject != null) ? dbObject.CustomProperties : null;
            if (properties == null)
            {
                return;
            }

            // Detach joint id from the property.
            List<McObjectId> jointIds = new List<McObjectId>();

            IEnumerable<McObjectId> jointIdCollection = properties[JointIdsPropertyName] as IEnumerable<McObjectId>;
            if (jointIdCollection != null)
            {
                jointIds.AddRange(jointIdCollection);
                // Only the first occurrence is removed, and the property is rewritten only when
                // something was removed.
                if (jointIds.Remove(jointId))
                {
                    properties[JointIdsPropertyName] = jointIds;
                }
            }
            // The reactor is removed whenever custom properties exist, whether or not the id was
            // in the list.
            dbObject.RemoveReactor(jointId, false);
        }

        #endregion Static Public Methods

        #region IKmJointDynamicPropertySource Members

        public bool GetComponentParameters(IKmJoint3dComponent component, Dictionary<string, KmJoint3dPartParamInfo> parametersRO, Dictionary<string, KmJoint3dPartParamInfo> parametersRW)
        {
            return true;
        }

        public bool GetObjectParameters(object mcObject, Dictionary<string, KmJoint3dPartParamInfo> parametersRO, Dictionary<string, KmJoint3dPartParamInfo> parametersRW)
        {
            // False only when there is no object or no dictionary to fill; unknown object types
            // return true with nothing added. Dictionary.Add throws on a repeated key, so callers
            // must pass dictionaries that do not yet hold these names.
            if (mcObject == null || (parametersRO == null && parametersRW == null))
            {
                return false;
            }

            if (mcObject is KmJoint3dInstance)
            {
                KmJoint3dInstance joint = (KmJoint3dInstance)mcObject;

                if (parametersRO != null)
                {
                    // A joint reports its own parameters read-only, keyed by parameter name.
                    foreach (KmJoint3dParameterCollectionItem param in joint._parameters)
                    {
                        KmJoint3dPartParamInfo paramInfo = new KmJoint3dPartParamInfo(param.ParameterName, param.ParameterValue);
                        parametersRO.Add(param.ParameterName, paramInfo);
                    }
                }
            }
            else if (mcObject is KmObjectInstance)
            {
                KmObjectInstance kmObject = (KmObjectInstance)mcObject;

                if (parametersRO != null)
                {
                    // Get the parametersRO from the related multicad object.
                    McParametricObjectRef paramObjRef = McParametricObjectRef.Make2dFrom(kmObject.GetContainedStdItemRef());
                    // For a profile, the public values of its parametric object viewed in 3D are
                    // listed read-only; only defined number and string values are kept, with local
                    // display names.
                    paramObjRef.m_ViewInXY = McParametricObject.ViewType.View3d;

                    McParametricObject paramObj = McParametricDetailedCache.Get(paramObjRef, false);
                    if (paramObj != null)
                    {
                        foreach (ExValue pub in paramObj.Public)
                        {
                            if (!pub.IsUndefined)
                            {
                                KmJoint3dPartParamInfo paramInfo = null;
                                switch (pub.ValueType)
                                {
                                    case Pelvira.Services.ValTps.NUM:
                                    case Pelvira.Services.ValTps.STR:
                                        paramInfo = new KmJoint3dPartParamInfo(pub.Name, paramObj.GetParamLocalName(pub.Name), pub.Value);
                                        break;
                                }

                                if (paramInfo != null)
                                    parametersRO.Add(pub.Name, paramInfo);
                            }
                        }
                    }

                    // Directional parametersRO.
                    Point3d ptOrigin = (paramObj != null) ? paramObj.Origin : Point3d.Origin;
                    // Directional values fall back to the origin, the Z axis and the X axis when
                    // no parametric object was found.
                    Vector3d vecDirection = (paramObj != null) ? paramObj.Direction : Vector3d.ZAxis;
                    Vector3d vecPlane = (paramObj != null) ? paramObj.PlaneVector : Vector3d.XAxis;

                    Matrix3d ecs;
                    GetECS(out ecs);

                    // Joint position in world coordinates, used to decide which end of the profile
                    // faces the joint.
                    Point3d ptJointOrigin = Point3d.Origin.TransformBy(ecs);

                    Point3d ptStart = kmObject.GetStart();
                    Point3d ptEnd = kmObject.GetEnd();

                    double dist1 = ptStart.DistanceTo(ptJointOrigin);
                    double dist2 = ptEnd.DistanceTo(ptJointOrigin);

                    // When the profile start is nearer to the joint than its end, the origin is
                    // moved by the instance length along the direction and the direction reversed,
                    // so the frame is measured from the other end.
                    if (Util.FLT(dist1, dist2, KmUtil.dTol))
                    {
                        ptOrigin = ptOrigin + vecDirection * kmObject.GetLengthOfThisInstance(false);
                        vecDirection = vecDirection.Negate();
                    }

                    // The ecs variable is reused for the profile's frame; direction and plane
                    // vectors go from profile-local space into world space.
                    kmObject.GetECS(out ecs);

                    vecDirection = vecDirection.TransformBy(ecs);
                    vecPlane = vecPlane.TransformBy(ecs);

                    // The normal is the unit cross product of direction and plane vector.
                    Vector3d vNormal = vecDirection.CrossProduct(vecPlane).GetNormal();

                    // The origin is converted into world space here; the vectors were converted
                    // above.
                    parametersRO.Add("pntOrigin", new KmJoint3dPartParamInfo("pntOrigin", ptOrigin.TransformBy(ecs)));
                    parametersRO.Add("vecDirection", new KmJoint3dPartParamInfo("vecDirection", vecDirection));
                    parametersRO.Add("vecNormal", new KmJoint3dPartParamInfo("vecNormal", vNormal));
                    parametersRO.Add("vecPlane", new KmJoint3dPartParamInfo("vecPlane", vecPlane));
                }
            }
            else if (mcObject is KmPlateInstance)
            {
                KmPlateInstance kmPlate = (KmPlateInstance)mcObject;

                // Plates report length, width and thickness as writable values; scripts assign
                // them through these names.
                if (parametersRW != null)
                {
                    parametersRW.Add("plateLength", new KmJoint3dPartParamInfo("plateLength", McKM.Resources.Strings.Length, kmPlate.Length));
                    parametersRW.Add("plateWidth", new KmJoint3dPartParamInfo("plateWidth", McKM.Resources.Strings.Width, kmPlate.Width));
                    parametersRW.Add("plateThickness", new KmJoint3dPartParamInfo("plateThickness", McKM.Resources.Strings.Thickness, kmPlate.Thickness));
                }

            }
            else if (mcObject is Km3dCuttingTool)
            {
                Km3dCuttingTool cutting = (Km3dCuttingTool)mcObject;

                if (parametersRW != null)
                {
                    // Every dynamic property of a cutting tool is offered as writable under its
                    // own name.
                    List<McDynamicProperty> properties = new List<McDynamicProperty>();
                    cutting.GetProperties(string.Empty, string.Empty, properties);

                    foreach (McDynamicProperty property in properties)
                    {
                        KmJoint3dPartParamInfo info = new KmJoint3dPartParamInfo(property.Name, property.DisplayName, property.GetValue());
                        parametersRW.Add(property.Name, info);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one value back through the object's SetPropertyValue; profiles, plates and
        /// cutting tools are supported, the undo object is discarded, and any other type or an
        /// empty name gives false.
        /// </summary>
        public bool SetObjectParameter(object mcObject, string parameterName, object value)
        {
            if (mcObject == null || string.IsNullOrEmpty(parameterName))
            {
                return false;
            }

            if (mcObject is KmObjectInstance)
            {
                KmObjectInstance kmObject = (KmObjectInstance)mcObject;

                object undoObject = null;
                return kmObject.SetPropertyValue(parameterName, value, ref undoObject);
            }

            if (mcObject is KmPlateInstance)
            {
                KmPlateInstance kmPlate = (KmPlateInstance)mcObject;

                object undoObject = null;
                return kmPlate.SetPropertyValue(parameterName, value, ref undoObject);
            }

            if (mcObject is Km3dCuttingTool)
            {
                Km3dCuttingTool cutting = (Km3dCuttingTool) mcObject;

                object undoObject = null;
                return cutting.SetPropertyValue(parameterName, value, ref undoObject);
            }

            return false;
        }

        /// <summary>
        /// Clears the joint components list
        /// </summary>
        public void Clear()
        {
            // Removes all root components except frame profiles and strips the profiles of their
            // children, so afterwards only the profiles remain; ApplyTemplate relies on this
            // before rebuilding from a template.
            ComponentCollectionNested components = _componentTree.Components;
            int iComponentCount = components.Count;

            // Walked from the end, so a component removed shifts none of those still to visit.
            for (int i = iComponentCount - 1; i >= 0; i--)
            {
                ComponentBase component = components[i];

                // Profiles stay in the tree because they belong to the model; only what hangs
                // under them is removed.
                if (component.ComponentClass == KmJoint3dComponentClass.FrameProfile)
                {
                    // Remove the profile cutting tools.
                    ClearBranch(component);
                }
                else
                {
                    RemoveComponent(component);
                }
            }
        }

        public int Copy(List<McObjectId> outputJointCopyIds)
        {
            // Template of this joint; its root profiles decide how many profiles each copy needs.
            KmJoint3dTemplate jointTemplate = MakeTemplatePrivate();
            if (jointTemplate == null)
            {
                return 0;
            }

            // Profiles read back from the template bytes as detached instances, used only for
            // matching; their count picks the single-profile or multi-profile behaviour below.
            List<KmObjectInstance> jointTemplateProfiles = GetProfilesFromTemplate(jointTemplate);
            if (jointTemplateProfiles == null || jointTemplateProfiles.Count == 0)
            {
                return 0;
            }

            // Collects the database entities of every component at every level; ids that do not
            // resolve are skipped.
            Func<KmJoint3dInstance, List<McDbEntity>> funcGetJointComponents = (joint) =>
                                                                      {
                                                                          List<McDbEntity> dbEntities = new List<McDbEntity>();
                                                                          joint.ComponentTree.Enumerate((c, i) =>
                                                                                                        {
                                                                                                            McDbEntity dbEntity =
                                                                                                                c.ObjectId.GetObjectOfType<McDbEntity>();
                                                                                                            if (dbEntity != null)
                                                                                                            {
                                                                                                                dbEntities.Add(dbEntity);
                                                                                                            }
                                                                                                            return true;
                                                                                                        });

                                                                          return dbEntities;
                                                                      };

            // Updates entities in passes: an entity is updated only when nothing it depends on is
            // still modified, and updated entities leave the list. A pass that updates none ends
            // the loop, so blocked or failing entities cannot make it spin.
            Action<List<McDbEntity>> funcUpdateDbEntities = (dbEntitiesToUpdate) =>
                                                            {
                                                                int iLeftEntities = dbEntitiesToUpdate.Count;

                                                                while (iLeftEntities > 0)
                                                                {
                                                                    // Stays true only if this pass updated nothing.
                                                                    bool bEntityUpdated = true;
                                                                    for (int i = 0; i < iLeftEntities; i++)
                                                                    {
                                                                        McDbEntity entityToUpdate = dbEntitiesToUpdate[i];
                                                                        // The dependency test comes first, so Update is not
                                                                        // called while a dependency is still modified.
                                                                        if (!KmUtil.DoesContainModifiedObject(entityToUpdate.Entity.GetDependsOn(true, true)) && entityToUpdate.Update())
                                                                        {
                                                                            // Decrementing i keeps the loop on the element that
                                                                            // moved into this slot.
                                                                            dbEntitiesToUpdate.RemoveAt(i--);
                                                                            iLeftEntities--;
                                                                            bEntityUpdated = false;
                                                                        }
                                                                    }

                                                                    if (bEntityUpdated)
                                                                    {
                                                                        break;
                                                                    }
                                                                }
                                                            };

            // Deletes a preview joint: Clear erases its non-profile components, the remaining
            // profile entities are collected before the joint is erased, and they are updated
            // afterwards to reflect its removal.
            Action<KmJoint3dInstance> funcDeleteJoint = (joint) =>
                                                        {
                                                            if (joint != null)
                                                            {
                                                                joint.Clear();

                                                                List<McDbEntity> dbEntitiesToUpdate = funcGetJointComponents(joint);

                                                                McObjectManager.Erase(joint.ID);

                                                                funcUpdateDbEntities(dbEntitiesToUpdate);
                                                            }
                                                        };

            // Builds one joint copy from a profile set: placed without prompts or editor, each
            // profile included, the location chosen for single-profile templates, then the
            // template applied. Any failure erases the partly built joint and returns null.
            Func<ICollection<McObjectId>, KmJoint3dTemplate, Point3d, KmJoint3dInstance> funcCreateJoint =
                (profileIds, template, point) =>
                {
                    if (profileIds == null || profileIds.Count == 0 || template == null)
                    {
                        return null;
                    }

                    KmJoint3dInstance newJoint = new KmJoint3dInstance();

                    // NO_PARAM and NO_EDIT skip the profile selection and editor in PlaceObject,
                    // leaving the profiles to be included here.
                    if (!newJoint.PlaceObject(McEntity.PlaceFlags.NO_PARAM | McEntity.PlaceFlags.NO_EDIT).IsFailure())
                    {
                        bool bProfilesIncluded = true;
                        foreach (McObjectId profileId in profileIds)
                        {
                            if (!newJoint.IncludeKmObject(profileId))
                            {
                                bProfilesIncluded = false;
                                break;
                            }
                        }

                        if (bProfilesIncluded)
                        {
                            // For a single-profile template the end nearer the cursor decides the
                            // location: 10 units from the start and 90 from the end gives
                            // KmObjectStart, and a tie gives KmObjectEnd.
                            if (jointTemplateProfiles.Count == 1)
                            {
                                KmObjectInstance jointProfile = newJoint.ComponentTree.Components[0].GetObject() as KmObjectInstance;
                                if (jointProfile != null)
                                {
                                    double distStart = point.DistanceTo(jointProfile.GetStart());
                                    double distEnd = point.DistanceTo(jointProfile.GetEnd());
                                    newJoint.Location = (distStart < distEnd) ? KmJoint3dLocation.KmObjectStart : KmJoint3dLocation.KmObjectEnd;
                                }
                            }

                            // Passing true copies the template objects through the view copy path
                            // instead of placing them.
                            if (newJoint.ApplyTemplate(template, true))
                            {
                                // The joint and then its components are updated so the preview
                                // shows the new geometry.
                                newJoint.DbEntity.Update();
                                List<McDbEntity> dbEntitiesToUpdate = funcGetJointComponents(newJoint);
                                funcUpdateDbEntities(dbEntitiesToUpdate);

                                return newJoint;
                            }
                        }
                    }

                    funcDeleteJoint(newJoint);

                    return null;
                };

            // Shows the 1-based configuration number and the total.
            Action<int, int> funcShowConfigurationMessage = (current, total) =>
                {
                    McContext.ShowNotification(string.Format(Joint3d_Configuration_MessageFormat, current, total));
                };

            // Configurations are cached per snapped profile and candidate position, so hovering
            // the same profile again does not recompute them.
            JointConfigurationsCache configurationsCache = new JointConfigurationsCache();
            KmJoint3dInstance jointCopy = null;
            // Snapped object of the last mouse move; a change triggers a cache lookup or a new
            // search.
            McObjectId snappedObjectId = McObjectId.Null;

            // Configuration UI management.
            List<List<McObjectId>> currentConfigurations = null;
            // Index into currentConfigurations of the preview now shown.
            int iCurrentJointConfiguration = 0;

            var jig = new InputJig { For3d = true };
            jig.MouseMove += (s, e) =>
            {
                // Accept is set only when the snapped object is unchanged or the preview was
                // rebuilt.
                e.Accept = false;

                Point3d ptJointPosition = e.Point;

                List<List<McObjectId>> configurations = null;

                // Same object as before: an empty snap ends here; otherwise the configurations of
                // the cached position nearest the cursor are used.
                if (snappedObjectId == e.SnapedObjectId)
                {
                    e.Accept = true;
                    if (snappedObjectId.IsNull)
                    {
                        return;
                    }

                    configurationsCache.GetConfigurations(snappedObjectId, ptJointPosition, out configurations);
                }
                else
                {
                    snappedObjectId = e.SnapedObjectId;

                    // A newly snapped object uses the cache if it was seen before, otherwise its
                    // configurations are computed and cached.
                    if (!configurationsCache.GetConfigurations(snappedObjectId, ptJointPosition, out configurations))
                    {
                        // Generate possible joint configurations in the context of the snawed object.
                        // This method given profile and profiles of the template generates all possible combinations
                        // to create a joint catching given profile.

                        // Try to get corresponding ids of profiles probably suitable for joint creation.
                        KmObjectInstance profile = snappedObjectId.GetObjectOfType<KmObjectInstance>();
                        // A snap on anything but a profile drops the current preview.
                        if (profile == null)
                        {
                            currentConfigurations = null;
                            funcDeleteJoint(jointCopy);
                            jointCopy = null;
                            return;
                        }

                        // Get currently available configurations.
                        List<Point3d> jointPositions = new List<Point3d>();
                        List<List<McObjectId>> clickableProfileIdCollections = new List<List<McObjectId>>();
                        // It's joint that is built from the single profile.
                        if (jointTemplateProfiles.Count == 1)
                        {
                            // A single-profile template has two candidate positions on the snapped
                            // profile, its start and its end, each with only that profile.
                            Point3d pt = profile.GetStart();
                            jointPositions.Add(pt);
                            clickableProfileIdCollections.Add(new List<McObjectId> { snappedObjectId });

                            pt = profile.GetEnd();
                            jointPositions.Add(pt);
                            clickableProfileIdCollections.Add(new List<McObjectId> { snappedObjectId });
                        }
                        else
                        {
                            // Joint that is built from multiple profiles.

                            // Build template joint in joint coordinates.
                            Matrix3d tfm;
                            // The search box is built in the snapped profile's own frame and then
                            // taken back to world space.
                            profile.GetECS(out tfm);
                            tfm = tfm.Inverse();

                            Point3d ptStart = profile.GetStart().TransformBy(tfm);
                            Point3d ptEnd = profile.GetEnd().TransformBy(tfm);

                            // Margin of 200 units added around the profile's start and end in its
                            // own frame.
                            double searchSize = 200;

                            BoundBlock bb = new BoundBlock(new Point3d(ptStart.X - searchSize, ptStart.Y - searchSize, ptStart.Z - searchSize),
                                                           new Point3d(ptEnd.X + searchSize, ptEnd.Y + searchSize, ptEnd.Z + searchSize));

                            // Transform the bounding block in the global coordinates.
                            tfm = tfm.Inverse();
                            // Inverting again restores the profile frame, which moves the box into
                            // world space for the selection.
                            bb.TransformBy(tfm);

                            ObjectFilter profileFilter = new ObjectFilter { Bound = bb };
                            profileFilter.AddType(KmObjectInstance.TypeID);

                            List<McObjectId> resultOfProfileSearch = McObjectManager.SelectObjects(profileFilter);

                            // Every nearby profile is grouped by where it meets the snapped one:
                            // profiles meeting it at the same point, within tolerance, share a
                            // group that begins with the snapped profile. If P2 and P3 meet P1 at
                            // one point and P4 elsewhere, the groups are {P1,P2,P3} and {P1,P4}.
                            foreach (McObjectId vacantProfileId in resultOfProfileSearch)
                            {
                                if (vacantProfileId == snappedObjectId)
                                {
                                    continue;
                                }

                                Point3d ptCommonRough;
                                // Profiles without a common point are skipped.
                                if (!GetCommonPoint(profile, vacantProfileId, out ptCommonRough))
                                {
                                    continue;
                                }

                                List<McObjectId> commonGroup = null;
                                int iNPositions = jointPositions.Count;
                                for (int i = 0; i < iNPositions; i++)
                                {
                                    if (jointPositions[i].IsEqualTo(ptCommonRough, KmUtil.Tol))
                                    {
                                        commonGroup = clickableProfileIdCollections[i];
                                        break;
                                    }
                                }

                                if (commonGroup == null)
                                {
                                    jointPositions.Add(ptCommonRough);
                                    clickableProfileIdCollections.Add(commonGroup = new List<McObjectId> { snappedObjectId });
                                }

                                commonGroup.Add(vacantProfileId);
                            }
                        }

                        // Each candidate position gets the profile combinations that fit the
                        // template; positions with none are not stored.
                        int iNCommonPoints = jointPositions.Count;

                        if (iNCommonPoints > 0)
                        {
                            for (int i = 0; i < iNCommonPoints; i++)
                            {
                                List<List<McObjectId>> resultOfConfigurationSearch = GetCorrespondingProfileCombinations(jointTemplateProfiles,
                                                                                                                         clickableProfileIdCollections[i]);
                                configurationsCache.AddConfigurations(snappedObjectId, jointPositions[i], resultOfConfigurationSearch);
                            }
                        }
                        else
                        {
                            // With no candidate position an empty entry is cached, so the next
                            // lookup succeeds and yields no configurations.
                            configurationsCache.AddConfigurations(snappedObjectId, Point3d.Origin, null);
                        }
                    }
                }


                // Configuration lists are compared by reference: only a move to a different cached
                // position or profile rebuilds the preview, starting from the first configuration.
                // Moving within the same position keeps what is shown, including after a click has
                // placed the preview.
                if (configurations != currentConfigurations)
                {
                    currentConfigurations = configurations;

                    // Delete the copy of old joint to generate new one.
                    funcDeleteJoint(jointCopy);
                    jointCopy = null;
                    iCurrentJointConfiguration = 0;

                    // A null list means no configuration fits here, so no preview is built.
                    if (currentConfigurations != null)
                    {
                        // Show information about current joint configuration.
                        funcShowConfigurationMessage(iCurrentJointConfiguration + 1, currentConfigurations.Count);
                        // Create the copy of the new configuration.
                        jointCopy = funcCreateJoint(currentConfigurations[iCurrentJointConfiguration], jointTemplate, ptJointPosition);
                    }

                    e.Accept = true;
                }
            };

            // Ids of copies the user placed, reported on Enter.
            List<McObjectId> copyJointIds = new List<McObjectId>();
            while (true)
            {
                // Prompts for a location; the listed options are passed to the jig.
                var result = jig.GetEntity(Joint3d_SpecifyLocation_Prompt, InputJigOption.UseBaseEnt | InputJigOption.NoSnPointer | InputJigOption.AcceptList);
                if (result.Result == InputResult.ResultCode.Cancel)
                {
                    // Cancel removes the unplaced preview and returns 0; copies already placed
                    // stay in the drawing and are not reported.
                    funcDeleteJoint(jointCopy);
                    return 0;
                }

                if (result.Result == InputResult.ResultCode.Enter)
                {
                    // Enter removes the unplaced preview, appends the placed ids to the caller's
                    // list when one was given, and returns their count.
                    funcDeleteJoint(jointCopy);
                    int iCopiesCount = copyJointIds.Count;
                    if (outputJointCopyIds != null)
                    {
                        foreach (McObjectId jointId in copyJointIds)
                        {
                            outputJointCopyIds.Add(jointId);
                        }
                    }
                    return iCopiesCount;
                }

                if (result.Result == InputResult.ResultCode.Normal)
                {
                    // Ctrl+click cycles to the next configuration at the clicked point; with 3
                    // configurations index 2 wraps to 0. With one configuration or none it does
                    // nothing.
                    if (jig.IsKeyPressed((int) System.Windows.Forms.Keys.ControlKey))
                    {
                        int iNConfigurations = (currentConfigurations != null) ? currentConfigurations.Count : 0;
                        if (iNConfigurations > 1)
                        {
                            // Delete joint.
                            funcDeleteJoint(jointCopy);

                            // Change configuration.
                            iCurrentJointConfiguration = (iCurrentJointConfiguration + 1) % iNConfigurations;

                            // Create the new configuration.
                            jointCopy = funcCreateJoint(currentConfigurations[iCurrentJointConfiguration], jointTemplate, result.Point);

                            funcShowConfigurationMessage(iCurrentJointConfiguration + 1, currentConfigurations.Count);
                        }
                    }
                    else
                    {
                        // Placed new joint.
                        if (jointCopy != null)
                        {
                            // A plain click keeps the current preview as a placed copy; clearing
                            // jointCopy stops later preview changes from erasing it.
                            copyJointIds.Add(jointCopy.ID);
                        }
                        jointCopy = null;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the joint component from the another joint object identified with input id.
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public bool CopyObjectComponent(McObjectId objectId)
        {
            // Duplicates the object behind one of this joint's components and adds the duplicate
            // as a new component whose script is the source script with the source qualifier
            // renamed to the new one. False is returned at the first step that fails.
            ComponentBase component = ComponentTree.GetComponent(objectId) as ComponentBase;
            if (component == null)
            {
                return false;
            }

            if (component.ComponentClass == KmJoint3dComponentClass.IntegratedCutting)
            {
                // Cutting tools are handled apart because they live in their parent object's
                // cutting service rather than as document objects.
                Km3dCuttingTool cuttingTool = component.GetObject() as Km3dCuttingTool;
                if (cuttingTool == null)
                {
                    return false;
                }

                Km3dCuttingService cuttingService = cuttingTool.Parent;
                if (cuttingService == null)
                {
                    return false;
                }

                // The tool is written to a stream, a new tool of the same type is created and
                // added to the same service, and the stream is read into it.
                McStream stream = new McStream(McStream.ContentType.PlatformIndependent);
                if (cuttingTool.write(stream).IsFailure())
                {
                    return false;
                }

                // The translation table maps the source tool id to the new one, so ids in the
                // stream that name the source refer to the copy after ReplaceIDs.
                Dictionary<McObjectId, McObjectId> idTransTable = new Dictionary<McObjectId, McObjectId>();

                Km3dCuttingTool cuttingToolCopy = Km3dCuttingTool.CreateByType(cuttingTool.CuttingType);
                idTransTable.Add(cuttingTool.ID, cuttingToolCopy.ID);
                if (!cuttingService.AddCuttingTool(cuttingToolCopy, true))
                {
                    return false;
                }

                stream.SeekStart();
                stream.ReplaceIDs(idTransTable);
                if (cuttingToolCopy.read(stream).IsFailure())
                {
                    return false;
                }

                // IncludeCutting puts the copy under the component of the object it cuts.
                if (!IncludeCutting(cuttingToolCopy))
                {
                    return false;
                }

                ComponentBase cuttingToolComponent = ComponentTree.GetComponent(cuttingToolCopy.ID) as ComponentBase;
                if (cuttingToolComponent == null)
                {
                    return false;
                }

                McParser parser = new McParser();
                // McParser.ReplaceName renames the source qualifier to the copy's qualifier in the
                // source script, and the result becomes the copy's script.
                cuttingToolComponent.Script = parser.ReplaceName(component.Script, component.Qualifier, cuttingToolComponent.Qualifier, false);
            }
            else
            {
                McObject mcObject = component.GetObject() as McObject;
                if (mcObject == null)
                {
                    return false;
                }

                McStream stream = new McStream(McStream.ContentType.PlatformIndependent);
                if (mcObject.write(stream).IsFailure())
                {
                    return false;
                }

                // Other objects are recreated by class id, filled from the stream with ids
                // translated, and added to the current document.
                McObject mcObjectCopy = McObjectManager.Create(mcObject.ClassID);
                if (mcObjectCopy == null)
                {
                    return false;
                }

                Dictionary<McObjectId, McObjectId> idTransTable = new Dictionary<McObjectId, McObjectId>();
                idTransTable.Add(mcObject.ID, mcObjectCopy.ID);

                stream.SeekStart();
                stream.ReplaceIDs(idTransTable);
                if (mcObjectCopy.read(stream).IsFailure())
                {
                    return false;
                }

                McDbEntity dbEntityCopy = mcObjectCopy.Cast<McDbEntity>();
                if (dbEntityCopy == null || !dbEntityCopy.AddToCurrentDocument())
                {
                    return false;
                }

                // When the source belongs to a view, the view's copy hook runs with an identity
                // transform; otherwise this step is skipped.
                KmViewInstance sourceView = KmViewInstance.GetFromObject(mcObject);
                if (sourceView != null)
                {
                    IKmGenericObjInst srcGenericObj = mcObject as IKmGenericObjInst;
                    IKmGenericObjInst dstGenericObj = mcObjectCopy as IKmGenericObjInst;
                    Matrix3d tfm = Matrix3d.Identity;
                    if (!sourceView.OnCopyKmGenericObjectInstance(srcGenericObj, dstGenericObj, ref tfm, 1, false))
                    {
                        return false;
                    }
                }

                // IncludeObject accepts profiles and plates here, which become root components.
                if (!IncludeObject(mcObjectCopy))
                {
                    return false;
                }

                ComponentBase copiedObjectComponent = ComponentTree.GetComponent(mcObjectCopy.ID) as ComponentBase;
                if (copiedObjectComponent == null)
                {
                    return false;
                }

                McParser parser = new McParser();
                copiedObjectComponent.Script = parser.ReplaceName(component.Script, component.Qualifier, copiedObjectComponent.Qualifier, false);
            }

            return true;
        }

        /// <summary>
        /// Removes the joint component identified with input multicad id.
        /// </summary>
        /// <param name="objectId">Multicad id of an object associated with joint component.</param>
        /// <returns>Success of component removal</returns>
        public bool RemoveObjectComponent(McObjectId objectId)
        {
            // Finds the component at any level by its object id and removes it through
            // RemoveComponent.
            ComponentBase component = ComponentTree.GetComponent(objectId) as ComponentBase;
            if (component == null)
            {
                return false;
            }

            return RemoveComponent(component);
        }

        public void RemoveAllObjectComponents()
        {
            // Removes root components from the last to the first, so each removal leaves the
            // remaining indices valid.
            ComponentCollectionNested components = _componentTree.Components;
            for (int i = components.Count - 1; i >= 0; i--)
            {
                RemoveComponent(components[i]);
            }
        }

        /// <summary>
        /// Include 3d cutting tool in the joint structure.
        /// The cutting tool must be placed as a child of the cut object to be 
        /// correctly processed at posterior code phases.
        /// </summary>
        /// <param name="cutting"></param>
        /// <returns></returns>
        public bool IncludeCutting(Km3dCuttingTool cutting)
        {
            // Requires the tool's target object to be a component already; the new tool component
            // becomes a child of it. Tool types other than plane, sketch and part give false.
            if (cutting == null)
            {
                return false;
            }

            McObjectId idObjectToCut = cutting.ObjectToCutId;
            if (idObjectToCut.IsNull)
            {
                return false;
            }

            ComponentBase cutComponent = ComponentTree.GetComponent(idObjectToCut) as ComponentBase;
            if (cutComponent == null)
            {
                return false;
            }

            // Create the cut tool component.
            ComponentBase componentTool = null;
            switch (cutting.CuttingType)
            {
                case Km3dCuttingTool.CutType.ByPlane:
                    componentTool = new KmCuttingByPlaneComponent();
                    break;

                case Km3dCuttingTool.CutType.BySketch:
                    componentTool = new KmCuttingBySketchComponent();
                    break;

                case Km3dCuttingTool.CutType.ByPart:
                    componentTool = new KmCuttingByPartComponent();
                    break;

                default:
                    return false;
            }

            // A fresh qualifier, unique across the tree, names the component in scripts.
            componentTool.Qualifier = GenerateComponentQualifier();
            componentTool.ObjectId = cutting.ID;

            // The object is opened for change with the Tree flag before the tree is touched.
            TryModify(KmJoint3dUpdateFlags.Tree);
            if (!cutComponent.Children.Add(componentTool))
            {
                return false;
            }

            // Link cutting tool to the joint.
            cutting.IdJoint3d = ID;

            return true;
        }

        /// <summary>
        /// Incudes kmObject in the joint structure.
        /// </summary>
        /// <param name="kmObjectId"></param>
        /// <returns></returns>
        public bool IncludeKmObject(McObjectId kmObjectId)
        {
            // Accepts only profile ids. A profile already in the tree returns true without change,
            // so it is never registered twice.
            if (!kmObjectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))
            {
                return false;
            }

            if (ComponentTree.GetComponent(kmObjectId) != null)
            {
                return true;
            }

            KmObjectInstance objectToInclude = kmObjectId.GetObjectOfType<KmObjectInstance>();
            if (objectToInclude == null)
            {
                return false;
            }

            // The component type records whether the profile is a column or a beam.
            ComponentBase component = new FrameProfileComponent(objectToInclude.IsColumn ? KmJoint3dComponentType.Column : KmJoint3dComponentType.Beam)
                                      {
                                          Qualifier = GenerateComponentQualifier(),
                                          ObjectId = kmObjectId
                                      };

            TryModify(KmJoint3dUpdateFlags.Tree);
            // Add fails only if this component instance is already in the root list.
            if (!_componentTree.Components.Add(component))
            {
                return false;
            }

            // Attach to Joint3d data to the object.
            if (!AttachToJoint(objectToInclude, ID))
            {
                // The profile gets this joint's id in its joint list and a reactor to this joint.
                return false;
            }

            // If either both profiles or 1 profile included in joint - update joint position.
            int iProfileCount = _componentTree.GetComponents(new HashSet<KmJoint3dComponentClass> { KmJoint3dComponentClass.FrameProfile }, null);

            // Reads as (AxisIntersection and two profiles) or one profile: the first profile
            // always schedules repositioning, the second only for axis-intersection joints, and
            // later profiles never do.
            if (Location == KmJoint3dLocation.AxisIntersection && iProfileCount == 2 || iProfileCount == 1)
            {
                SetNeedUpdate(KmJoint3dUpdateFlags.Position);
            }

            return true;
        }

        /// <summary>
        /// Incudes kmObject in the joint structure.
        /// </summary>
        /// <param name="plateId"></param>
        /// <returns></returns>
        public bool IncludePlate(McObjectId plateId)
        {
            // Same pattern as IncludeKmObject for plates; plates become root components and
            // schedule no repositioning.
            if (!plateId.IdentifiesObjectOfTypeID(KmPlateInstance.TypeID))
            {
                return false;
            }

            if (ComponentTree.GetComponent(plateId) != null)
            {
                return true;
            }

            KmPlateInstance plate = plateId.GetObjectOfType<KmPlateInstance>();
            if (plate == null)
            {
                return false;
            }

            ComponentBase component = new JointPlateComponent()
            {
                Qualifier = GenerateComponentQualifier(),
                ObjectId = plateId
            };

            TryModify(KmJoint3dUpdateFlags.Tree);

            if (!_componentTree.Components.Add(component))
            {
                return false;
            }

            // Attach to Joint3d data to the object.
            if (!AttachToJoint(plate, ID))
            {
                return false;
            }

            KmJoint3dComponentTransformation componentTransformation = component.GetExtension<KmJoint3dComponentTransformation>();
            if (componentTransformation != null)
            {
                // The transformation extension is initialised once the plate is registered with
                // the joint.
                componentTransformation.Initialize();
            }

            return true;
        }

        /// <summary>
        /// Incudes 3dmObject in the joint structure.
        /// </summary>
        /// <param name="objectOrObjectId">Reference to a joint extendable object.</param>
        /// <returns>Success of inclusion</returns>
        public bool IncludeObject(object objectOrObjectId)
        {
            // Dispatches by argument: ids of profiles and plates, or profile, plate and cutting
            // tool objects. Cutting tools given only by id, and any other input, give false.
            if (objectOrObjectId is McObjectId)
            {
                McObjectId objectId = (McObjectId)objectOrObjectId;

                if (objectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))
                {
                    return IncludeKmObject(objectId);
                }

                if (objectId.IdentifiesObjectOfTypeID(KmPlateInstance.TypeID))
                {
                    return IncludePlate(objectId);
                }
            }
            else
            {
                if (objectOrObjectId is KmObjectInstance)
                {
                    return IncludeKmObject(((KmObjectInstance)objectOrObjectId).ID);
                }

                if (objectOrObjectId is KmPlateInstance)
                {
                    return IncludePlate(((KmPlateInstance)objectOrObjectId).ID);
                }

                if (objectOrObjectId is Km3dCuttingTool)
                {
                    return IncludeCutting((Km3dCuttingTool) objectOrObjectId);
                }
            }

            return false;
        }

        /// <summary>
        /// Generates component qualifier preventing component qualifier duplications.
        /// </summary>
        /// <returns></returns>
        public string GenerateComponentQualifier()
        {
            // Returns the lowest "id" plus number not used anywhere in the tree; with id0, id1 and
            // id3 taken it returns id2.
            HashSet<string> qualifiers = _componentTree.GetQualifiers();

            for (int i = 0; i < int.MaxValue; i++)
            {
                string qualifier = "id" + i;

                if (!qualifiers.Contains(qualifier))
                {
                    return qualifier;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets component qualifier wraped to a script modifications.
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="qualifier"></param>
        /// <returns></returns>
        public bool SetComponentQualifier(McObjectId componentId, string qualifier)
        {
            // Fails on a null id, an empty name, or a name already used by any component,
            // including the component being renamed.
            if (componentId.IsNull || string.IsNullOrEmpty(qualifier))
            {
                return false;
            }

            if (ComponentTree.GetComponent(qualifier) != null)
            {
                return false;
            }

            ComponentBase component = ComponentTree.GetComponent(componentId) as ComponentBase;
            // A component not found by id gives null, which the private overload rejects.
            return SetComponentQualifier(component, qualifier); ;
        }

        /// <summary>
        /// Sets component qualifier wraped to a script modifications.
        /// </summary>
        /// <param name="componentQualifier">The current component qualifier.</param>
        /// <param name="newQualifier">The new component qualifier.</param>
        /// <returns></returns>
        public bool SetComponentQualifier(string componentQualifier, string newQualifier)
        {
            // Same rules as the id-based overload, with the component found by its current
            // qualifier.
            if (string.IsNullOrEmpty(componentQualifier) || string.IsNullOrEmpty(newQualifier))
            {
                return false;
            }

            if (ComponentTree.GetComponent(newQualifier) != null)
            {
                return false;
            }

            ComponentBase component = ComponentTree.GetComponent(componentQualifier) as ComponentBase;
            return SetComponentQualifier(component, newQualifier);
        }

        /// <summary>
        /// Renames a component and rewrites every script in the tree that names it: each script
        /// passes through McParser.ReplaceName from the old qualifier to the new one, and only
        /// changed scripts are stored. In this overload setting the current name does nothing and
        /// returns true.
        /// </summary>
        private bool SetComponentQualifier(ComponentBase component, string qualifier)
        {
            if (component == null)
            {
                return false;
            }

            if (component.Qualifier != qualifier)
            {
                // The None flag keeps the rename from scheduling repositioning or re-ranking.
                TryModify(KmJoint3dUpdateFlags.None); // To avoid repositioning and tree rearrange.

                string oldQualifier = component.Qualifier;

                component.Qualifier = qualifier;

                ComponentTree.Enumerate((c, level) =>
                                        {
                                            string script = c.Script;
                                            if (!string.IsNullOrEmpty(script))
                                            {
                                                script = new McParser().ReplaceName(script, oldQualifier, qualifier, false);
                                            }

                                            if (c.Script != script)
                                            {
                                                ((ComponentBase)c).Script = script;
                                            }

                                            return true;
                                        });
            }

            return true;
        }

        /// <summary>
        /// Sets script for component identified with id and script name.
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="propertyName"></param>
        /// <param name="script"></param>
        /// <returns></returns>
        public bool SetScript(McObjectId componentId, string propertyName, string script)
        {
            // Finds the component by object id and stores the script for one of its properties.
            if (componentId.IsNull || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            ComponentBase component = ComponentTree.GetComponent(componentId) as ComponentBase;
            return SetScript(component, propertyName, script); ;
        }

        /// <summary>
        /// Sets component qualifier.
        /// </summary>
        /// <param name="componentQualifier">Component qualifier.</param>
        /// <param name="propertyName">Property name.</param>
        /// <param name="script">The script.</param>
        /// <returns></returns>
        public bool SetScript(string componentQualifier, string propertyName, string script)
        {
            // Same, with the component found by qualifier.
            if (string.IsNullOrEmpty(componentQualifier) || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            ComponentBase component = ComponentTree.GetComponent(componentQualifier) as ComponentBase;
            return SetScript(component, propertyName, script);
        }


        /// <summary>
        /// Sets the component script.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="propertyName">Property name.</param>
        /// <param name="script">The script.</param>
        /// <returns></returns>
        private bool SetScript(ComponentBase component, string propertyName, string script)
        {
            // The script goes to the component's scripts extension; of the component types here
            // only JointPlateComponent declares one, so other components give false.
            if (component == null || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            KmJoint3dComponentScripts scripts = component.GetExtension<KmJoint3dComponentScripts>();
            if (scripts == null)
            {
                return false;
            }

            return scripts.SetScript(propertyName, script);
        }


        #endregion Public Methods

        #region McObject Members

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Layout inside one block of class 1, action 3: matrix, component tree, location,
        /// category, name, parameters, script. read gates each later field on the action version,
        /// so a new field needs a higher action version and a matching gate.
        /// </summary>
        public override hresult write(McStream stream)
        {
            stream.WriteVersionBlockStart(1, 3);

            stream.PutMatrix(_tfm);
            _componentTree.write(stream);

            stream.PutEnumerable(LocationProperty.Value);
            stream.PutString(CategoryProperty.Value);
            stream.PutString(NameProperty.Value);

            _parameters.write(stream);
            stream.PutString(_script);

            stream.WriteVersionBlockEnd();

            return 0;
        }

        /// <summary>
        /// Mirrors write. Defaults are set before each optional section, so older streams leave
        /// Location at KmObjectEnd, empty name and category, and no parameters or script.
        /// </summary>
        public override hresult read(McStream stream)
        {
            short iClassVersion = 0;
            short iActionVersion = 0;

            // Block starts.
            if (!stream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
            {
                return hresult.e_Fail;
            }

            // Only class version 1 is readable.
            if (iClassVersion != 1)
            {
                return hresult.e_Fail;
            }

            // Set defaults.
            LocationProperty.Value = KmJoint3dLocation.KmObjectEnd;
            _tfm = Matrix3d.Identity;
            _componentTree.Components.Clear();

            // Data.
            if (!stream.GetMatrix(ref _tfm))
            {
                return hresult.e_Fail;
            }

            // Tree reading rebuilds every component and its children through CreateComponent.
            hresult hr = _componentTree.read(stream);
            if (hr.IsFailure())
            {
                return hr;
            }

            // Action 1 added the location.
            if (iActionVersion >= 1)
            {
                KmJoint3dLocation location = KmJoint3dLocation.KmObjectEnd;
                if (!stream.GetEnumerable(out location))
                {
                    return hresult.e_Fail;
                }
                LocationProperty.Value = location;
            }

            CategoryProperty.Value = string.Empty;
            NameProperty.Value = string.Empty;

            // Action 2 added category and name, in that order.
            if (iActionVersion >= 2)
            {
                string strTemp = string.Empty;

                if (!stream.GetString(out strTemp))
                {
                    return hresult.e_Fail;
                }

                CategoryProperty.Value = strTemp;

                if (!stream.GetString(out strTemp))
                {
                    return hresult.e_Fail;
                }

                NameProperty.Value = strTemp;
            }

            _parameters.Clear();
            _script = null;

            // Action 3 added parameters and script.
            if (iActionVersion >= 3)
            {
                if ((hr = _parameters.read(stream)).IsFailure())
                {
                    return hr;
                }

                if (!stream.GetString(out _script))
                {
                    return hresult.e_Fail;
                }
            }

            // End.
            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }

            return 0;
        }

        /// <summary>
        /// The joint depends on the objects of its root components apart from integrated cuttings;
        /// nested components are not listed, and null is returned when the list would be empty.
        /// </summary>
        public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
        {
            List<McObjectId> dependsOn = new List<McObjectId>();
            foreach (IKmJoint3dComponent component in _componentTree.Components)
            {
                if (component.ComponentClass != KmJoint3dComponentClass.IntegratedCutting)
                {
                    dependsOn.Add(component.ObjectId);
                }
            }

            return (dependsOn.Count > 0) ? dependsOn : null;
        }

        public override bool GetECS(out Matrix3d tfm)
        {
            // Returns the stored frame; this never fails.
            tfm = _tfm;
            return true;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            // Half-size of the symbol; all geometry is drawn around the local origin.
            double sz = 50;

            dc.Clear();

            dc.Is3d = true;
            dc.LineType = Constants.LineTypes.ByObject;
            dc.LineWidth = Constants.LineWeights.ByObject;


            // When the setting is on, three 50-unit lines are drawn in red, light green and blue
            // along X, Y and Z.
            if (McParamManager.GetBoolParam(ParameterId_ShowAxes))
            {
                LineSeg3d ax = new LineSeg3d(Point3d.Origin, new Point3d(sz, 0, 0));
                dc.Color = Color.Red;
                dc.DrawGeometry(ax);

                ax = new LineSeg3d(Point3d.Origin, new Point3d(0, sz, 0));
                dc.Color = Color.LightGreen;
                dc.DrawGeometry(ax);

                ax = new LineSeg3d(Point3d.Origin, new Point3d(0, 0, sz));
                dc.Color = Color.Blue;
                dc.DrawGeometry(ax);
            }

            // Shape geometry uses the object's own color.
            dc.Color = Constants.Colors.ByObject;

            Shape shape = (Shape)McParamManager.GetInt32Param(ParameterId_Shape);
            switch (shape)
            {
                case Shape.Cube:
                    {
                        // Cube of edge 100: two squares at Z -50 and Z 50 joined by four vertical
                        // edges.
                        Point3d[] pts = new Point3d[] { new Point3d(-sz, -sz, -sz), new Point3d(sz, -sz, -sz), new Point3d(sz, sz, -sz), new Point3d(-sz, sz, -sz) };
                        Point3d[] pts2 = new Point3d[] { new Point3d(-sz, -sz, sz), new Point3d(sz, -sz, sz), new Point3d(sz, sz, sz), new Point3d(-sz, sz, sz) };
                        Polyline3d pl = new Polyline3d(pts);
                        pl.SetClosed(true);
                        dc.DrawPolyline(pl);
                        pl = new Polyline3d(pts2);
                        pl.SetClosed(true);
                        dc.DrawPolyline(pl);

                        for (int i = 0; i < 4; i++)
                        {
                            Point3d[] ptsL = new Point3d[] { pts[i], pts2[i] };
                            pl = new Polyline3d(ptsL);
                            dc.DrawPolyline(pl);
                        }

                        break;
                    }

                case Shape.Sphere:
                    // Solid sphere of radius 50 drawn partly transparent.
                    EntityGeometry geom = new EntityGeometry(new Sphere(Point3d.Origin, sz));
                    geom.Weight = 0;
                    geom.Transparency = 0.7;
                    dc.DrawGeometry(geom);
                    break;

                case Shape.WireframeSphere:
                    {
                        // Six circles of radius 50: for each axis two circles whose planes contain
                        // that axis, turned 45 degrees about it and then another 90.
                        CircArc3d arc = new CircArc3d(Point3d.Origin, Vector3d.YAxis, sz);
                        arc.TransformBy(Matrix3d.Rotation(Math.PI / 4, Vector3d.ZAxis, Point3d.Origin));
                        dc.DrawArc(arc);
                        arc.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
                        dc.DrawArc(arc);

                        arc = new CircArc3d(Point3d.Origin, Vector3d.YAxis, sz);
                        arc.TransformBy(Matrix3d.Rotation(Math.PI / 4, Vector3d.XAxis, Point3d.Origin));
                        dc.DrawArc(arc);
                        arc.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.XAxis, Point3d.Origin));
                        dc.DrawArc(arc);

                        arc = new CircArc3d(Point3d.Origin, Vector3d.XAxis, sz);
                        arc.TransformBy(Matrix3d.Rotation(Math.PI / 4, Vector3d.YAxis, Point3d.Origin));
                        dc.DrawArc(arc);
                        arc.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.YAxis, Point3d.Origin));
                        dc.DrawArc(arc);
                    }
                    break;
            }
        }

        public override hresult OnEdit(Point3d pnt, EditFlags lFlag)
        {
            // Editing requires a license; otherwise access is denied.
            if (!KmMain.IsKmLicensed(true))
            {
                return hresult.e_AccessDenied;
            }

            if ((lFlag & EditFlags.None) != 0)
            {
                Matrix3d tfm;
                GetECS(out tfm);

                Point3d ptMin = Point3d.Origin.TransformBy(tfm);
                Point3d ptMax = Point3d.Origin.TransformBy(tfm);

                ptMin -= new Vector3d(50, 50, 50);
                ptMax += new Vector3d(50, 50, 50);

                // Selects joints within 50 units of this joint's origin along each axis and passes
                // them all to the multi-joint editor.
                ObjectFilter filter = new ObjectFilter(true);
                filter.SetBound(new BoundBlock(ptMin, ptMax));
                filter.AddType(TypeID);

                List<McObjectId> jointIds = McObjectManager.SelectObjects(filter);
                if (jointIds != null)
                {
                    // Multiple joint editor.
                    if (Joint3DEditor.EditJoints(jointIds) == null)
                    {
                        return hresult.e_Fail;
                    }

                    return hresult.s_Ok;
                }
            }

            // Single joint editor.
            if (Joint3DEditor.EditJoint(ID) == null)
            {
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        public override void OnErase()
        {
            // The base handler runs first; then every component is removed, which erases
            // non-profile component entities, removes cutting tools from their services and
            // detaches the profiles from this joint.
            base.OnErase();

            RemoveAllObjectComponents();
        }

        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            return base.OnEvent(ev, param);
        }

        public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2)
        {
            // After a transfer, components whose object id became Null are dropped, children
            // before their parents.
            if (evEx == McEntity.EventsEx.Transfered)
            {
                // Delete useless links.
                _componentTree.Clean(c => c.ObjectId.IsNull);
            }

            return base.OnEventEx(evEx, param1, param2);
        }

        public override void OnPersistentReactor(McDbObject dbObject, bool erased)
        {
            // Called for objects this joint registered a reactor on: an erased object loses its
            // component, and a changed one that is still a component schedules repositioning and
            // re-ranking.
            if (dbObject == null)
            {
                return;
            }

            if (erased)
            {
                RemoveObjectComponent(dbObject.ID);
            }
            else
            {
                if (ComponentTree.GetComponent(dbObject.ID) != null)
                {
                    TryModify(KmJoint3dUpdateFlags.Position | KmJoint3dUpdateFlags.Tree);
                }
            }
        }

        public override void OnTransform(Matrix3d tfm)
        {
            // Moves are applied only in move/copy command mode; an identity transform is ignored.
            if (KmMain.CurrentCommandMode == McObjectManager.CommandMode.MoveCopy || KmMain.CurrentCommandMode == McObjectManager.CommandMode.MoveCopy)
            {
                if (tfm.IsIdentity())
                {
                    return;
                }

                // Opened for change before the frame is altered.
                TryModify();
                // Composes the move with the stored frame, so the joint follows the transform.
                _tfm = _tfm.PreMultiplyBy(tfm);
            }
        }

        public override hresult OnUpdate()
        {
            // Order matters: re-ranking comes first because UpdatePosition reads the first root
            // profiles; then position; then the joint and component scripts; then per-property
            // scripts; last the component extensions. UpdateParameters has no flag and runs on
            // every update.
            if (NeedUpdate(KmJoint3dUpdateFlags.Tree))
            {
                UpdateTree();
            }

            if (NeedUpdate(KmJoint3dUpdateFlags.Position))
            {
                UpdatePosition();
            }

            UpdateParameters(null);

            // Per-property scripts are resolved with their dependencies and written to component
            // properties.
            ScriptCalculator calculator = new ScriptCalculator(this);
            calculator.CalcScripts();

            ((ComponentTreeNested)ComponentTree).Update();

            return 0;
        }

        public override hresult PlaceObject(McEntity.PlaceFlags placeFlags)
        {
            // Ids chosen by the user; stays empty when NO_PARAM is set, leaving profiles to the
            // caller.
            List<McObjectId> profileIds = new List<McObjectId>();

            // Place joint along profile.
            if ((placeFlags & McEntity.PlaceFlags.NO_PARAM) == 0)
            {
                using (InputJig jig = new InputJig { For3d = true })
                {
                    jig.SelectionAddFilter += (s, e) =>
                    {
                        // Only profiles can be picked.
                        e.Result = e.ObjectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID);
                    };

                    // Cancel or an empty selection aborts placement before the joint is added to a
                    // document.
                    if (jig.SelectObjects(SelectProfiles, ref profileIds) == InputResult.ResultCode.Cancel || profileIds.Count == 0)
                    {
                        return hresult.e_Abort;
                    }
                }

                // Select chosen location at one selected profile.
                if (profileIds.Count == 1)
                {
                    // With one profile the user picks a point and the nearer end sets the
                    // location, a tie giving KmObjectStart; several profiles give
                    // AxisIntersection.
                    InputJig jig = new InputJig { For3d = true };
                    var result = jig.GetPoint(SpecifyProfileEnd);
                    if (result.Result != InputResult.ResultCode.Normal)
                    {
                        return hresult.e_Abort;
                    }

                    KmObjectInstance profile = profileIds[0].GetObjectOfType<KmObjectInstance>();
                    if (profile == null)
                    {
                        return hresult.e_Fail;
                    }

                    Point3d ptStart = profile.GetStart();
                    Point3d ptEnd = profile.GetEnd();
                    double distStart = ptStart.DistanceTo(result.Point);
                    double distEnd = ptEnd.DistanceTo(result.Point);

                    if (distStart <= distEnd)
                    {
                        Location = KmJoint3dLocation.KmObjectStart;
                    }
                    else
                    {
                        Location = KmJoint3dLocation.KmObjectEnd;
                    }
                }
                else
                {
                    // By default if being placed along multiple profiles use joint axis intersection location.
                    Location = KmJoint3dLocation.AxisIntersection;
                }
            }

            McDbEntity dbEntity = DbEntity;

            // Added to the current document only if not yet in one, so placing again does not add
            // it twice.
            if (dbEntity.DocumentID.IsNull)
            {
                if (!dbEntity.AddToCurrentDocument())
                {
                    return hresult.e_Fail;
                }
            }

            // Include selected profiles in the joint component structure.
            foreach (McObjectId jointProfileId in profileIds)
            {
                // Inclusion results are ignored; a profile that fails to be included is simply
                // missing from the joint.
                IncludeKmObject(jointProfileId);
            }

            // The entity is updated once its profiles are included.
            dbEntity.Update();

            // Edit joint.
            if ((placeFlags & McEntity.PlaceFlags.NO_EDIT) == 0)
            {
                // Opens the editor unless NO_EDIT is set; the editor result does not change the
                // return value.
                Joint3DEditor.EditJoint(ID);
                return 0;
            }

            return 0;

        }

        /// <summary>
        /// Modifies KmJoint3D structure paying atention to PROPERTY_ changes so best deside to use it instead of getting data modification watch.
        /// </summary>
        public bool TryModify()
        {
            // Opens the object for change without scheduling any update work, and always reports
            // success.
            TryModify(KmJoint3dUpdateFlags.None);
            return true;
        }

        public void TryModify(KmJoint3dUpdateFlags updateFlags)
        {
            // Flags are recorded and the base opens the object for change; callers invoke this
            // before altering any state.
            SetNeedUpdate(updateFlags);
            base.TryModify(0);
        }

        #endregion McObject Members

        #region Private Methods

        private void ClearBranch(ComponentBase component)
        {
            // Removes all descendants of a component, deepest first and from the last child to the
            // first, leaving the component itself.
            if (component == null)
            {
                return;
            }

            ComponentCollectionNested children = component.Children;
            for (int i = children.Count - 1; i >= 0; i--)
            {
                ComponentBase child = children[i];
                ClearBranch(child);
                // The child's branch is already empty when RemoveComponent clears it again.
                RemoveComponent(child);
            }
        }

        private bool RemoveComponent(ComponentBase component)
        {
            if (component == null)
            {
                return false;
            }

            // Cutting components are removed from their parent's children and from its cutting
            // service; a parent that is not a profile gives false and nothing is removed.
            if (component.ComponentClass == KmJoint3dComponentClass.IntegratedCutting)
            {
                ComponentBase componentParent = component.Parent;

                KmObjectInstance kmObject = (componentParent != null) ? componentParent.ObjectId.GetObjectOfType<KmObjectInstance>() : null;
                if (kmObject == null)
                {
                    return false;
                }

                McObjectId cuttingToolId = component.ObjectId;
                // The tool is looked up before its component leaves the tree, then removed through
                // the tool's own parent service.
                Km3dCuttingTool simpleCutting = kmObject.CuttingService.GetCuttingTool(cuttingToolId);

                componentParent.Children.Remove(component);

                if (simpleCutting != null)
                {
                    Km3dCuttingService cuttingService = simpleCutting.Parent;
                    if (cuttingService != null)
                    {
                        cuttingService.RemoveCuttingTool(cuttingToolId);
                    }
                }
            }
            else
            {
                // Other components lose their branch first. Profiles schedule repositioning as
                // well as re-ranking; non-profile entities are erased, while profiles are kept in
                // the model and only detached.
                ClearBranch(component);

                KmJoint3dUpdateFlags updateFlags = KmJoint3dUpdateFlags.Tree;
                if (component.ComponentClass == KmJoint3dComponentClass.FrameProfile)
                {
                    updateFlags |= KmJoint3dUpdateFlags.Position;
                }
                else
                {
                    McDbEntity mcEntity = component.ObjectId.GetObjectOfType<McDbEntity>();
                    if (mcEntity != null)
                    {
                        mcEntity.Erase();
                    }
                }
                // Opened for change before the tree is changed.
                TryModify(updateFlags);

                // Detach from component's objects.
                ComponentBase parentComponent = component.Parent;
                // Root components leave the root list, nested ones their parent's children.
                if (parentComponent == null)
                {
                    _componentTree.Components.Remove(component);
                }
                else
                {
                    parentComponent.Children.Remove(component);
                }

                if (component.ComponentClass == KmJoint3dComponentClass.FrameProfile)
                {
                    KmObjectInstance profile = component.GetObject() as KmObjectInstance;
                    if (profile != null)
                    {
                        // The profile loses this joint's id and reactor.
                        DetachFromJoint(profile, ID);
                    }
                }
            }

            return true;
        }

        private bool NeedUpdate(KmJoint3dUpdateFlags updateFlags)
        {
            // True only when every requested bit is set; with Position and Tree pending,
            // NeedUpdate(Position) is true, and NeedUpdate(None) is always true.
            return (_updateFlags & updateFlags) == updateFlags;
        }

        private void ResetNeedUpdate(KmJoint3dUpdateFlags updateFlags)
        {
            _updateFlags = _updateFlags & ~updateFlags;
        }

        private void SetNeedUpdate(KmJoint3dUpdateFlags updateFlags)
        {
            _updateFlags = _updateFlags | updateFlags;
        }

        private void UpdatePosition()
        {
            // Cleared first, so an early return below does not make every later update retry.
            ResetNeedUpdate(KmJoint3dUpdateFlags.Position);

            // Place joint ECS to the joint position
            Point3d ptPosition = Point3d.Origin;
            Matrix3d tfmJoint = Matrix3d.Identity;

            // AxisIntersection uses the first two root profiles; the other locations use the first
            // root profile.
            KmJoint3dLocation location = Location;

            // In axis-intersection mode the frame keeps the world axes and is only moved to the
            // profiles' common point.
            if (location == KmJoint3dLocation.AxisIntersection)
            {
                // Takes the first two root frame profiles in tree order; with fewer than two, or
                // no common point, the previous frame is kept.
                McObjectId[] profileIds = new McObjectId[2];
                foreach (IKmJoint3dComponent docComponent in _componentTree.Components)
                {
                    if (docComponent.ComponentClass == KmJoint3dComponentClass.FrameProfile)
                    {
                        if (profileIds[0].IsNull)
                        {
                            profileIds[0] = docComponent.ObjectId;
                        }
                        else if (profileIds[1].IsNull)
                        {
                            profileIds[1] = docComponent.ObjectId;
                            break;
                        }
                    }
                }

                // If no common point found terminate positioning function.
                if (profileIds[0].IsNull || profileIds[1].IsNull)
                {
                    // Can't find any profile - use default position for the joint.
                    return;
                }

                // Using common point for two profiles places joints compared to its ECS.
                if (!GetCommonPoint(profileIds[0], profileIds[1], out ptPosition))
                {
                    // Fails only when an id no longer resolves to a profile.
                    return;
                }
            }
            else
            {
                McObjectId profileId = McObjectId.Null;
                foreach (IKmJoint3dComponent docComponent in _componentTree.Components)
                {
                    if (docComponent.ComponentClass == KmJoint3dComponentClass.FrameProfile)
                    {
                        profileId = docComponent.ObjectId;
                        break;
                    }
                }

                // Without a root profile the previous frame is kept.
                if (profileId.IsNull)
                {
                    // Can't find any profile - use default position for the joint.
                    return;
                }

                KmObjectInstance profile = profileId.GetObjectOfType<KmObjectInstance>();
                if (profile == null)
                {
                    // If profile is null return the default joint position.
                    return;
                }

                // Determine profile tfm
                profile.GetECS(out tfmJoint);

                // The frame starts as the profile's own frame; a joint at the start gets it turned
                // half a turn about Y, composed before the profile frame, while a joint at the end
                // keeps it as is.
                if (location == KmJoint3dLocation.KmObjectStart)
                {
                    ptPosition = profile.GetStart();

                    // Turn around the joint ECS by Y.
                    tfmJoint = Matrix3d.Rotation(Math.PI, Vector3d.YAxis, Point3d.Origin).PreMultiplyBy(tfmJoint);
                }
                else
                {
                    ptPosition = profile.GetEnd();
                }
            }

            // Where the frame now puts its origin; the difference to the target becomes a
            // translation composed after the frame. With the origin at (0,0,0) and the target end
            // at (0,0,3000) the offset is (0,0,3000).
            Point3d ptJointOrigin = Point3d.Origin.TransformBy(tfmJoint);
            Vector3d vOffset = ptPosition - ptJointOrigin;

            tfmJoint = tfmJoint.PreMultiplyBy(Matrix3d.MakeTranslation(vOffset));

            // Opened for change before the new frame is stored.
            TryModify();
            _tfm = tfmJoint;
        }

        private void UpdateTree()
        {
            // Cleared first so an early return leaves no pending re-rank.
            ResetNeedUpdate(KmJoint3dUpdateFlags.Tree);

            // Get components.
            List<ComponentBase> components = new List<ComponentBase>();
            Dictionary<ComponentBase, List<McObjectId>> componentDependencies = new Dictionary<ComponentBase, List<McObjectId>>();

            ComponentCollectionNested rootComponents = _componentTree.Components;

            int iComponentCount = rootComponents.Count;
            // Zero or one root component needs no ordering.
            if (iComponentCount <= 1)
            {
                return;
            }

            foreach (ComponentBase docComponent in rootComponents)
            {
                components.Add(docComponent);
                // Each root component's dependency list comes from the private GetDependsOn.
                componentDependencies.Add(docComponent, GetDependsOn(docComponent.ObjectId));
            }

            // Sort components by its related object inter-dependencies.

            // Try existing component rank. If some component fors not pass a rank test - insert it after last dependent one.
            List<ComponentBase> rankedComponents = new List<ComponentBase> { components[0] };
            // Insertion ranking: each component goes before the first ranked component whose
            // dependencies contain its object, otherwise to the end. With ranked [A,B] and B
            // depending on C, C is inserted to give [A,C,B].
            for (int i = 1; i < iComponentCount; i++)
            {
                ComponentBase curComponent = components[i];

                int iRankedComponentCount = rankedComponents.Count;
                int iRank = 0;
                for (/* */; iRank < iRankedComponentCount; iRank++)
                {
                    ComponentBase rankedComponent = rankedComponents[iRank];
                    if (componentDependencies[rankedComponent].Contains(curComponent.ObjectId))
                    {
                        break;
                    }
                }

                rankedComponents.Insert(iRank, curComponent);
            }

            // Compare components before and after ranking and decide about repositioning need.
            bool bComponentsChanged = false;
            bool bNeedRepositioning = false;
            // Compares the old and ranked orders and stops at the first difference.
            for (int i = 0; i < iComponentCount; i++)
            {
                if (rankedComponents[i] != components[i])
                {
                    bComponentsChanged = true;
                    // Reads as (AxisIntersection and index below 2) or index 0: a change among the
                    // components that set the position schedules repositioning.
                    bNeedRepositioning = (Location == KmJoint3dLocation.AxisIntersection && i < 2 || i == 0); // One of first components dependency has changed.
                    break;
                }
            }

            if (bComponentsChanged)
            {
                // Opened for change before the list is rebuilt.
                TryModify(bNeedRepositioning ? KmJoint3dUpdateFlags.Position : KmJoint3dUpdateFlags.None);

                // Clear component collection.
                ComponentCollectionNested componentCollection = rootComponents;
                // The root list is cleared and refilled in ranked order; Add sets the joint and
                // parent of each entry again.
                componentCollection.Clear();

                // Add sorted components to the collection.
                foreach (ComponentBase sortedDocComponent in rankedComponents)
                {
                    componentCollection.Add(sortedDocComponent);
                }
            }
        }

        /// <summary>
        /// One parser serves all scripts: joint parameters are set as plain names and every
        /// component's values as qualifier.name, then the joint script and each component script
        /// run in tree order, so variables set earlier are seen later. Each qualifier.property
        /// assignment is finally written to that component's object; the last value assigned to a
        /// name wins.
        /// </summary>
        private void UpdateParameters(IEnumerable<string> parameterNames)
        {
            // Prepare parser with base parameters.
            McParser parser = new McParser();
            foreach (KmJoint3dParameterCollectionItem jointParameter in _parameters)
            {
                // Joint parameters are plain variable names.
                parser.SetVariableValue(jointParameter.ParameterName, jointParameter.ParameterValue);
            }

            // Execute component scripts with their parameters to determine their state and process cutting.
            Dictionary<string, Dictionary<string, KmJoint3dPartParamInfo>[]> componentQualifierToParametersMap = new Dictionary<string, Dictionary<string, KmJoint3dPartParamInfo>[]>();
            Dictionary<string, object> componentQualifierToObjectMap = new Dictionary<string, object>();
            ComponentTree.Enumerate((c, lvl) =>
            {
                {
                    object mcObject = c.GetObject();

                    Dictionary<string, KmJoint3dPartParamInfo> componentParametersRO = new Dictionary<string, KmJoint3dPartParamInfo>();
                    Dictionary<string, KmJoint3dPartParamInfo> scriptParameters = new Dictionary<string, KmJoint3dPartParamInfo>();
                    // Components whose object is missing or of an unknown type still report
                    // success, with empty dictionaries.
                    if (GetObjectParameters(mcObject, componentParametersRO, scriptParameters))
                    {
                        string sComponentComponent = c.Qualifier;
                        // Dictionary.Add throws on a repeated qualifier, so qualifiers must stay
                        // unique, as GenerateComponentQualifier and SetComponentQualifier keep
                        // them.
                        componentQualifierToParametersMap.Add(sComponentComponent, new[] { componentParametersRO, scriptParameters });
                        componentQualifierToObjectMap.Add(sComponentComponent, mcObject);

                        for (int i = 0; i < 2; i++)
                        {
                            Dictionary<string, KmJoint3dPartParamInfo> csParameters = (i == 0) ? componentParametersRO : scriptParameters;

                            foreach (KeyValuePair<string, KmJoint3dPartParamInfo> csParameter in csParameters)
                            {
                                KmJoint3dPartParamInfo parameterInfo = csParameter.Value;
                                // Component values are named qualifier dot system name, for
                                // example id2.plateLength.
                                string sFormattedParameter = sComponentComponent + "." + parameterInfo.SystemName;
                                parser.SetVariableValue(sFormattedParameter, parameterInfo.Value);
                            }
                        }
                    }
                }

                return true;
            });

            // Assign all assigned variables.
            Dictionary<string, object> assignedVariables = new Dictionary<string, object>();            
            // Keeps the last value assigned to each variable name during the script runs.
            parser.VariableAssign += (s, e) => { assignedVariables[e.VariableName] = e.VariableValue; };
            // Calls to the names in ScriptFunctionNames are evaluated by this joint.
            parser.CalcCustomFunction += OnCalcCustomScriptFunction;

            // Execute joint script.
            bool bSuccess = parser.ExecuteScript(Script);


            // Execute all script properties.
            ComponentTree.Enumerate((c, lvl) =>
                                    {
                                        // Component scripts run in pre-order, parents before
                                        // children.
                                        string script = c.Script;
                                        if (!string.IsNullOrEmpty(script))
                                        {
                                            bSuccess = parser.ExecuteScript(script);
                                        }

                                        return true;
                                    });

            // Place all assigned variables where it needs.
            foreach (var assignedVariable in assignedVariables)
            {
                // Only names of the form qualifier.property, with exactly one dot, are written
                // back; after id1.plateLength = 200 the object of component id1 gets plateLength
                // 200. Unknown qualifiers are skipped.
                string[] names = assignedVariable.Key.Split('.');
                if (names.Length == 2)
                {
                    string sComponentRegExName = names[0];
                    string sPropertyName = names[1];

                    IKmJoint3dComponent docComponent = ComponentTree.GetComponent(sComponentRegExName);
                    if (docComponent != null)
                    {
                        SetObjectParameter(docComponent.GetObject(), sPropertyName, assignedVariable.Value);
                    }
                }
            }
        }

        private List<McObjectId> GetDependsOn(McObjectId dependentObjectId)
        {
            // Joint configuration can't depend on anything but profiles and would not be interesting.
            return new List<McObjectId>();
        }

        public static List<string> GetScriptFunctionDescriptions()
        {
            // Signatures shown to users of the script language; the last four are built from the
            // same constants ScriptFunctionNames uses, so a rename changes both.
            return new List<string>
            {
                "int(rValue)",
                "cos(angleInDegrees)",
                "sin(angleInDegrees)",
                "tg(angleInDegrees)",
                "asin(rValue)",
                "acos(rValue)",
                "atg(rValue)",
                "DegToRad(angleInDegrees)",
                "RadToDeg(angleInRadians)",
                "rtg(angleInRadians)",
                "abs(rValue)",
                "sqrt(rValue)",
                "min(rValue1, rValue2, ..., rValueN)",
                "max(rValue1, rValue2, ..., rValueN)",
                "iff(condition, expression1, expression2)",
                "veclen(vector)",
                "VecUnit(vector)",
                "anglePi(vector1, vector2)",
                "angleTwoPi(vector1, vector2, [refVector])",
                "rotateBy(vector, angleInDegrees, [axisVector])",
                "getPerpendicular(pntStart, pntEnd, pntFrom)",
                "getMiddle(pntStart, pntEnd)",
                "getPerp(vector)",
                "getMirrorPnt(pnt1, pnt2, pntToMirror)",
                "getFixedAngle(angleInDegrees)",
                "getFixedAngle(vector)",
                "getFixedAngle(pnt1, pnt2)",
                "normAngle(angleInDegrees)",
                "getLinesIntersect(pntLine1Start, pntLine1End, pntLine2Start, pntLine2End)",
                "getLinesIntersect(pntLine1Start, vecLine1Dir, pntLine2Start, vecLine2Dir)",
                "ShowValue(strMessage, value)",
                "MessageBox(strMessage, style)",
                "Point(rX, rY, rZ)",
                "Point(point)",
                "Point(vector)",
                "Point(plane)",
                "Vector(rX, rY, rZ)",
                "Vector(point)",
                "Vector(vector)",
                "Vector(plane)",
                "Plane(pntBase, vecNormal)",
                "Cylinder(pntBase, vecDirection, rRadius)",
                "vecCodirect(vector1, vector2)",
                "signedLen(vecPlaneNormal, pntDestination, pntPlaneBase)",
                "project(point, plane, rValue)",
                "project(plane1, plane2, rValue)",
                "projectOnPlane(point, plane, rValue)",
                "projectOnPlane(plane1, plane2, rValue)",
                "getLocalNormal(vector1, vector2)",
                "paramByName(strParamName)",
                "setPrefix(strPrefix)",
                "setPrefix(zeroToDisablePrefix)",
                "setGlobalParam(strParamName, realOrStrValue)",
                "real(rValue)",
                "real(strValue)",
                "string(strValue)",
                "string(rValue, [nDigitsAfterPoint])",
                "log(rValue)",
                "FmtText(value1, value2, ..., valueN)",
                "FmtSub(rValue)",
                "FmtSub(strValue)",
                "FmtSuper(rValue)",
                "FmtSuper(strValue)",
                "FmtDiv(realOrStrValue1, realOrStrValue2, bUseDivider)",
                "FmtDigit(realOrStrValue, rVersion, [nDigitsAfterPoint])",
                "find(strToSearchIn, strToFind, [iStartIndex], [bIgnoreCase])",
                "tan(angleInDegrees)",
                "atan(rValue)",
                "sinh(angleInDegrees)",
                "cosh(angleInDegrees)",
                "tanh(angleInDegrees)",
                "asinh(rValue)",
                "acosh(rValue)",
                "atanh(rValue)",
                "exp(rValue)",
                "exp10(rValue)",
                "ln(rValue)",
                "pow(rValue, rPowerValue)",
                "r2d(angleInRadians)",
                "d2r(angleInDegrees)",
                "floor(rValue)",
                "ceil(rValue)",
                "trunc(rValue)",
                "round(rValue)",
                "sign(rValue)",
                "GetAppParameter(lParamId, [defaultValue])",
                $"{CalcCuttingPlaneParams_FunctionName}(idCutting, idObjToCut, idObjWithCutPln, offset)",
                $"{GetNearestPlaneInDirection_FunctionName}(objIdWhere, ptFrom, vecAxis)",
                $"{SetCuttingPlane_FunctionName}(idCutting, cuttingPlane)",
                $"{SignedDistanceToPlane_FunctionName}(pt, plane, vecNegativeDir)"
            };
        }

        /// <summary>
        /// Names of the script functions this joint evaluates itself in OnCalcCustomScriptFunction.
        /// </summary>
        const string CalcCuttingPlaneParams_FunctionName = "CalcCuttingPlaneParams";
        const string GetNearestPlaneInDirection_FunctionName = "GetNearestPlaneInDirection";
        const string SetCuttingPlane_FunctionName = "SetCuttingPlane";
        const string SignedDistanceToPlane_FunctionName = "SignedDistanceToPlane";
        /// <summary>
        /// Set used to claim a function call before evaluating it.
        /// </summary>
        static readonly HashSet<string> ScriptFunctionNames = new HashSet<string>
                                                               {
                                                                CalcCuttingPlaneParams_FunctionName,
                                                                GetNearestPlaneInDirection_FunctionName,
                                                                SetCuttingPlane_FunctionName,
                                                                SignedDistanceToPlane_FunctionName
                                                               };
        private void OnCalcCustomScriptFunction(object sender, ParserCalcCustomFunctionEventArgs e)
        {
            string sFunctionName = e.FunctionName;
            // Calls to other functions are left untouched.
            if (!ScriptFunctionNames.Contains(sFunctionName))
            {
                return;
            }
            // Claimed even if the arguments turn out wrong; in that case no result is set.
            e.Calculatable = true;

            ExValueCollection args = e.Args;
            if (args == null)
            {
                return;
            }
            // Component arguments are taken by their Name, so a script names components by bare
            // qualifier, for example GetNearestPlaneInDirection(id1, pt, vec).
            if (sFunctionName == GetNearestPlaneInDirection_FunctionName)
            {
                // Argc = 3. Joint method GetNearestPlanInDirection.
                if (e.Args.Count != 3)
                {
                    return;
                }

                Plane3d plane;
                if (!GetNearestPlaneInDirection(e.Args[0].Name, e.Args[1].AsPoint, e.Args[2].AsVector, out plane))
                {
                    return;
                }

                // The plane is returned as a value made from its origin and normal.
                e.Result = new ExValue(string.Empty, plane.Origin, plane.Normal);
            }
            else if (sFunctionName == CalcCuttingPlaneParams_FunctionName)
            {
                // Argc = 4. Joint method CalcCuttingPlaneParams.
                if (e.Args.Count != 4)
                {
                    return;
                }

                string qualifierCutting = e.Args[0].Name;
                string qualifierObjectToCut = e.Args[1].Name;
                string qualifierObjectWithCuttingPlane = e.Args[2].Name;
                double offset = e.Args[3].AsNumber;

                // Sets the tool's plane and offset; no value is returned to the script.
                CaclCuttingPlaneParams(qualifierCutting, qualifierObjectToCut, qualifierObjectWithCuttingPlane, offset);
            }
            else if (sFunctionName == SetCuttingPlane_FunctionName)
            {
                // Argc = 2. Joint method SetCuttingPlane.
                if (e.Args.Count != 2)
                {
                    return;
                }

                string qualifier = e.Args[0].Name;
                Plane3d plane = e.Args[1].AsPlane;

                // Sets the tool's plane directly; no value is returned.
                SetCuttingPlane(qualifier, plane);
            }
            else if (sFunctionName == SignedDistanceToPlane_FunctionName)
            {
                // Argc = 3. Joint method SignedDistanceToPlane.
                if (e.Args.Count != 3)
                {
                    return;
                }

                Point3d ptFrom = e.Args[0].AsPoint;
                Plane3d planeTo = e.Args[1].AsPlane;
                Vector3d vNegativeDirection = e.Args[2].AsVector;

                double result = 0;
                if (SignedDistanceToPlane(ptFrom, planeTo, vNegativeDirection, out result))
                {
                    // A result is set only when the line meets the plane.
                    e.Result = new ExValue(string.Empty, result);
                }
            }
        }

        /// <summary>
        /// Сalculates and sets cutting plane parameters for a cutting tool object, using a joint script.
        /// </summary>
        /// <param name="cuttingQualifier">The qualifier of the cutting tool object, for which parameters are calculated.</param>
        /// <param name="objectToCutQualifier">The qualifier of the cut object.</param>
        /// <param name="objectWithCuttingPlaneQualifier">Identifier of the object with the cutting plane, along which cutting is performed. cutting.</param>
        /// <param name="offset">Offset of the cutting plane relative to the objectComponent. In the direction from the cuttingComponent.</param>
        private bool CaclCuttingPlaneParams(string cuttingQualifier, string objectToCutQualifier, string objectWithCuttingPlaneQualifier, double offset)
        {
            // Resolves the three components by qualifier; the tool must be a plane cutting and
            // both other objects profiles, otherwise false.
            IKmJoint3dComponent cuttingComponent = ComponentTree.GetComponent(cuttingQualifier);
            if (cuttingComponent == null)
            {
                return false;
            }

            IKmJoint3dComponent objectToCutComponent = ComponentTree.GetComponent(objectToCutQualifier);
            if (objectToCutComponent == null)
            {
                return false;
            }

            IKmJoint3dComponent objectWithCuttingPlaneComponent = ComponentTree.GetComponent(objectWithCuttingPlaneQualifier);
            if (objectWithCuttingPlaneComponent == null)
            {
                return false;
            }

            Km3dCuttingByPlane cuttingComponentObject = cuttingComponent.GetObject() as Km3dCuttingByPlane;
            if (cuttingComponentObject == null)
            {
                return false;
            }

            KmObjectInstance objectToCut = objectToCutComponent.GetObject() as KmObjectInstance;
            if (objectToCut == null)
            {
                return false;
            }

            KmObjectInstance objectWithCuttingPlane = objectWithCuttingPlaneComponent.GetObject() as KmObjectInstance;
            if (objectWithCuttingPlane == null)
            {
                return false;
            }

            // Calculate origin of the search ray.
            Point3d ptObjToCutStart = objectToCut.GetStart();
            Point3d ptObjToCutEnd = objectToCut.GetEnd();

            // The ray direction starts as the start-to-end vector of the profile to cut.
            Vector3d vRayDir = ptObjToCutEnd - ptObjToCutStart;

            Point3d ptSearchRayOrigin = Point3d.Origin;
            // Common point of the profile to cut and the profile bearing the plane.
            if (!GetCommonPoint(objectToCut, objectWithCuttingPlane, out ptSearchRayOrigin))
            {
                return false;
            }

            // Set search ray origin nearest to profile end point.
            if (ptSearchRayOrigin.DistanceTo(ptObjToCutStart) > ptSearchRayOrigin.DistanceTo(ptObjToCutEnd))
            {
                // The ray starts at the profile end farther from the common point and runs along
                // the profile toward it. For a profile from (0,0,0) to (1000,0,0) meeting the
                // other at (1000,0,0), the ray starts at (0,0,0) heading along +X.
                ptSearchRayOrigin = ptObjToCutStart;
            }
            else
            {
                ptSearchRayOrigin = ptObjToCutEnd;
                vRayDir = -vRayDir;
            }

            Plane3d cuttingPlane = null;
            // The nearest face of the plane-bearing profile that the ray enters becomes the
            // cutting plane.
            if (!GetNearestPlaneInDirection(objectWithCuttingPlaneQualifier, ptSearchRayOrigin, vRayDir, out cuttingPlane))
            {
                return false;
            }

            cuttingComponentObject.SetCuttingPlane(cuttingPlane);
            // The offset is stored on the tool as given.
            cuttingComponentObject.Offset = offset;

            return true;
        }

        /// <summary>
        /// Gets the nearest plane.
        /// </summary>
        /// <param name="qualifier">The qualifier of the component, for which the method is executed.</param>
        /// <param name="ptOrigin">The starting point of the search ray.</param>
        /// <param name="vDirection">Search ray direction.</param>
        /// <param name="plane">If the method is successful, the resulting plane.
        /// Otherwise it remains intact.</param>
        /// <returns>true if successful; otherwise false.</returns>
        private bool GetNearestPlaneInDirection(string qualifier, Point3d ptOrigin, Vector3d vDirection, out Plane3d plane)
        {
            // Null whenever false is returned.
            plane = null;

            IKmJoint3dComponent component = ComponentTree.GetComponent(qualifier);
            if (component == null)
            {
                return false;
            }

            // Only profile components have faces to search.
            KmObjectInstance kmObject = component.GetObject() as KmObjectInstance;
            if (kmObject == null)
            {
                return false;
            }

            // Convert search rat into the profile coordinates.
            Matrix3d tfmKmObject = Matrix3d.Identity;
            kmObject.GetECS(out tfmKmObject);
            // The ray is moved into the profile's local frame, where the section lies in XY and
            // the length runs along Z.
            tfmKmObject = tfmKmObject.Inverse();

            Point3d ptSearchRayOrigin = ptOrigin.TransformBy(tfmKmObject);
            Vector3d vSearchRayDir = vDirection.TransformBy(tfmKmObject);
            Line3d rSearchRay = new Line3d(ptSearchRayOrigin, vSearchRayDir);

            // Get the object contour for the search.
            KmObject.KmCompositeSectionType compositeType = kmObject.SectionType;

            KmObjectInstance.KmDrawInstData instData;
            // Front section contour of the profile; without it there is nothing to intersect.
            List<EntityGeometry> egContour = kmObject.MakeInstance2DGeometry(kmObject.PresentType, McParametricObject.ViewType.Front, compositeType, false, out instData);
            if (egContour == null || egContour.Count == 0)
            {
                return false;
            }

            // Get object length and section type.
            double dLength = kmObject.GetLengthOfThisInstance(false);

            // Circular sections test the round surface and the two end caps; other sections test
            // the six faces of their bounding box.
            if (compositeType == KmObject.KmCompositeSectionType.k1Circular)
            {
                // Possible search plane candidates.
                Plane3d[] candidatePlanes = new Plane3d[3];

                // Center and radius of the section arc, used for the caps and the radius checks.
                Point3d ptArcCenter = Point3d.Origin;
                double rArcRad = double.NaN;

                // Try to intersect with an arc, containing search ray origin.

                Point3d ptTemp = ptSearchRayOrigin;
                // Origin and direction are flattened into the section plane to find where the ray
                // crosses the round outline.
                ptTemp.Z = 0;

                Vector3d vTemp = vSearchRayDir;
                vTemp.Z = 0;

                if (Util.FGE(vTemp.Length, 0, KmUtil.dTol))
                {
                    Line3d line = new Line3d(ptTemp, vTemp);
                    Point3d ptClosest = Point3d.Origin;
                    Vector3d vClosestNormal = Vector3d.Identity;

                    double distAtMinimum = double.MaxValue;
                    foreach (EntityGeometry eg in egContour)
                    {
                        // Each contour piece is read as an arc; the crossing closest to the
                        // flattened origin over all arcs wins.
                        CircArc3d arc = eg.CircArc;

                        if (rArcRad != double.NaN && arc.Radius < rArcRad)
                        {
                            continue;
                        }

                        ptArcCenter = arc.Center;
                        rArcRad = arc.Radius;

                        int iPoints = 0;
                        Point3d pt1 = Point3d.Origin;
                        Point3d pt2 = Point3d.Origin;
                        if (!arc.IntersectWith(line, out iPoints, out pt1, out pt2, KmUtil.Tol))
                        {
                            continue;
                        }

                        Point3d[] intersectionPoints = { pt1, pt2 };
                        for (int i = 0; i < iPoints; i++)
                        {
                            Point3d pt = intersectionPoints[i];
                            double distToPlane = pt.DistanceTo(ptTemp);

                            if (distToPlane < distAtMinimum)
                            {
                                distAtMinimum = distToPlane;

                                ptClosest = pt;
                                // Tangent plane at the crossing: the normal runs from the arc
                                // center through the crossing point.
                                vClosestNormal = (ptClosest - ptArcCenter).GetNormal();
                            }
                        }
                    }

                    if (distAtMinimum < double.MaxValue)
                    {
                        // Set only when some crossing was found.
                        candidatePlanes[0] = new Plane3d(ptClosest, vClosestNormal);
                    }
                }

                // Try to intersect with planes tangents the arc collection.
                candidatePlanes[1] = new Plane3d(ptArcCenter, -Vector3d.ZAxis);
                candidatePlanes[2] = new Plane3d(new Point3d(ptArcCenter.X, ptArcCenter.Y, ptArcCenter.Z + dLength), Vector3d.ZAxis);

                // Find the nearest common plane between all cutting plane candidates refering to vector directivity criteria.

                // Since on all the planes have the unique rib and gradually dive into the cylindrical surface we need directive (not fraction coefficient) criteria 
                // to leave final candidates set only with nearest to search direction plane. Selecting the nearest plane is performed by comparing the distance 
                // from origin of the searching ray to the intersection point.
                int iResult = -1;
                // Index of the best candidate so far; -1 means none.
                double distAtMinimum1 = double.MaxValue;
                double rMaxAngle = 0.0;

                for (int i = 0; i < 3; i++)
                {
                    Plane3d testPlane = candidatePlanes[i];
                    if (testPlane != null)
                    {
                        Point3d ptIntersect = Point3d.Origin;
                        if (testPlane.IntersectWith(rSearchRay, out ptIntersect))
                        {
                            if (i == 0)
                            {
                                // The round-surface candidate counts only if the ray hits it
                                // within the profile length.
                                if (Util.FLT(ptIntersect.Z, ptArcCenter.Z, KmUtil.dTol))
                                {
                                    continue;
                                }
                                else if (Util.FGT(ptIntersect.Z, ptArcCenter.Z + dLength, KmUtil.dTol))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Caps count only if the hit, flattened to the cap's Z, lies
                                // within the arc radius of the center.
                                ptIntersect.Z = ptArcCenter.Z;
                                if (Util.FGT(ptArcCenter.DistanceTo(ptIntersect), rArcRad))
                                {
                                    continue;
                                }
                            }

                            // A plane is usable only if the ray enters it, its normal more than 90
                            // degrees from the ray; it replaces the current best only when its
                            // angle is larger and its hit closer.
                            double rVectorAngle = testPlane.Normal.GetAngleTo(vSearchRayDir);

                            if (rVectorAngle > Math.PI / 2 && rVectorAngle > rMaxAngle)
                            {
                                double dist = ptSearchRayOrigin.DistanceTo(ptIntersect);
                                if (dist < distAtMinimum1)
                                {
                                    rMaxAngle = rVectorAngle;
                                    distAtMinimum1 = dist;
                                    iResult = i;
                                }
                            }
                        }
                    }
                }

                if (iResult != -1)
                {
                    // The chosen plane is moved back into world space by inverting the inverse.
                    plane = candidatePlanes[iResult];

                    // Transform cutting plane to the working coordinate system.
                    tfmKmObject = tfmKmObject.Inverse();
                    plane.TransformBy(tfmKmObject);

                    return true;
                }
            }
            else
            {
                // Get the kmObject extents and generate 3d-plane candidate set based on it.
                BoundBlock sectionBounds = new BoundBlock();
                // Bounds of all contour pieces give the section box; the length extends it along
                // Z.
                egContour.ForEach((eg) => { sectionBounds.MergeWith(eg.BndBlock); });

                Point3d ptMin = sectionBounds.MinPoint;
                Point3d ptMax = sectionBounds.MaxPoint;

                double xMin = ptMin.X;
                double xMax = ptMax.X;
                double yMin = ptMin.Y;
                double yMax = ptMax.Y;
                double zMin = ptMin.Z;
                double zMax = zMin + dLength;

                // Order -Y, +X, +Y, -X, -Z, +Z; the switch below tests each face by the two
                // coordinates that span it, so its cases depend on this order.
                Plane3d[] candidatePlanes = new Plane3d[]
                {
                    new Plane3d(new Point3d(0, yMin, 0), -Vector3d.YAxis),
                    new Plane3d(new Point3d(xMax, 0, 0), Vector3d.XAxis),
                    new Plane3d(new Point3d(0, yMax, 0), Vector3d.YAxis),
                    new Plane3d(new Point3d(xMin, 0, 0), -Vector3d.XAxis),
                    new Plane3d(new Point3d(0, 0, zMin), -Vector3d.ZAxis),
                    new Plane3d(new Point3d(0, 0, zMax), Vector3d.ZAxis)
                };

                // Evaluate plane angles.
                int iResult = -1;
                double distAtMinimum = double.MaxValue;
                double maxAngle = 0.0;
                for (int i = 0; i < 6; i++)
                {
                    Plane3d candidatePlane = candidatePlanes[i];
                    Point3d ptInter = Point3d.Origin;

                    if (candidatePlane.IntersectWith(rSearchRay, out ptInter))
                    {
                        // Whether the hit lies within the box range along each axis, within
                        // tolerance.
                        bool xl = Util.FGE(ptInter.X, xMin, KmUtil.dTol) && Util.FLE(ptInter.X, xMax, KmUtil.dTol);
                        bool yl = Util.FGE(ptInter.Y, yMin, KmUtil.dTol) && Util.FLE(ptInter.Y, yMax, KmUtil.dTol);
                        bool zl = Util.FGE(ptInter.Z, zMin, KmUtil.dTol) && Util.FLE(ptInter.Z, zMax, KmUtil.dTol);

                        bool isOnTheEdge = false;

                        switch (i)
                        {
                            case 0:
                            case 2:
                                isOnTheEdge = xl && zl;
                                break;

                            case 1:
                            case 3:
                                isOnTheEdge = yl && zl;
                                break;

                            case 4:
                            case 5:
                                isOnTheEdge = xl && yl;
                                break;
                        }

                        // Same direction and distance rule as the circular case. A ray along +Z
                        // from below zMin meets the -Z face at 180 degrees and is accepted, while
                        // the +Z face at 0 degrees is rejected.
                        if (isOnTheEdge)
                        {
                            double rVectorAngle = candidatePlane.Normal.GetAngleTo(vSearchRayDir);
                            if (rVectorAngle > Math.PI / 2 && rVectorAngle > maxAngle)
                            {
                                double dist = ptSearchRayOrigin.DistanceTo(ptInter);
                                if (dist < distAtMinimum)
                                {
                                    maxAngle = rVectorAngle;
                                    distAtMinimum = dist;
                                    iResult = i;
                                }
                            }
                        }
                    }
                }

                if (iResult != -1)
                {
                    plane = candidatePlanes[iResult];

                    // Transform cutting plane to the working coordinate system.
                    tfmKmObject = tfmKmObject.Inverse();
                    // Back to world space before returning.
                    plane.TransformBy(tfmKmObject);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the cutting.
        /// </summary>
        /// <param name="cuttingQualifier">The qualifier of cutting object, for which the parameters are calculated.</param>
        /// <param name="plane">The plane.</param>
        private void SetCuttingPlane(string cuttingQualifier, Plane3d plane)
        {
            // Missing components or tools of another type are ignored silently.
            IKmJoint3dComponent cuttingComponent = ComponentTree.GetComponent(cuttingQualifier);
            if (cuttingComponent == null)
            {
                return;
            }

            Km3dCuttingByPlane cuttingComponentObject = cuttingComponent.GetObject() as Km3dCuttingByPlane;
            if (cuttingComponentObject == null)
            {
                return;
            }

            cuttingComponentObject.SetCuttingPlane(plane);
        }

        /// <summary>
        /// Calculates signed distance to plane from the specified point with reference to directivity.
        /// </summary>
        /// <param name="ptFrom">The signed distance calculation origin.</param>
        /// <param name="planeTo">The plane with which signed distance is calculated.</param>
        /// <param name="vNegativeDirection">The reference for directivity of distance calculation.</param>
        /// <param name="result">The result.</param>
        private bool SignedDistanceToPlane(Point3d ptFrom, Plane3d planeTo, Vector3d vNegativeDirection, out double result)
        {
            // Zero whenever false is returned; a null plane or a line parallel to it gives false.
            result = 0;

            if (planeTo == null)
            {
                return false;
            }

            // Line through the point along the reference direction.
            Line3d rVectorLine = new Line3d(ptFrom, vNegativeDirection);

            Point3d ptPlane = Point3d.Origin;
            if (!planeTo.IntersectWith(rVectorLine, out ptPlane, KmUtil.Tol))
            {
                return false;
            }

            // Negative when the plane lies along the reference direction from the point, positive
            // otherwise. From (0,0,0) to the plane Z = 10 with direction +Z the result is -10;
            // with direction -Z it is +10.
            Vector3d vDistVector = ptPlane - ptFrom;
            int signDirectivePart = vDistVector.IsCodirectionalTo(vNegativeDirection, KmUtil.Tol) ? -1 : 1;
            result = vDistVector.Length * signDirectivePart;

            return true;
        }

        private void Highlight(object obj)
        {

        }

        private void UnhighlightAll()
        {

        }

        /// <summary>
        /// Gets the collection of objects from the template param, any object other is parallel to each other if it is present in multiple profiles joint.
        /// </summary>
        /// <param name="template">The joint template.</param>
        /// <returns></returns>
        private static List<KmObjectInstance> GetProfilesFromTemplate(KmJoint3dTemplate template)
        {
            // Reads only the root frame profiles out of template bytes written by
            // MakeTemplatePrivate and returns them as detached profile instances; any format error
            // gives null.
            if (template == null)
            {
                return null;
            }

            McStream templateStream = McStream.FromByteArray(template.Data);
            if (templateStream == null)
            {
                return null;
            }

            // Template stream begin.
            short iClassVersion;
            short iActionVersion;

            // Outer template block, class 1 only.
            if (!templateStream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
            {
                return null;
            }

            if (iClassVersion != 1)
            {
                return null;
            }

            // Joint part start.
            if (!templateStream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
            {
                return null;
            }

            if (iClassVersion != 1)
            {
                return null;
            }

            // Skip joint part.
            if (!templateStream.ReadVersionBlockEnd())
            {
                return null;
            }

            //  Profile part start.
            List<KmObjectInstance> profiles = new List<KmObjectInstance>();

            // The joint block was closed without reading its content, which skips the joint data;
            // the root component count follows.
            int iComponentCount = 0;
            if (!templateStream.GetInt(out iComponentCount))
            {
                return null;
            }

            // Per root component: a component block, then a type block holding the class and, for
            // profiles, the class GUID, id and profile data.
            for (int i = 0; i < iComponentCount; i++)
            {
                if (!templateStream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
                {
                    return null;
                }

                if (iClassVersion != 1)
                {
                    return null;
                }

                // Doc component type part start;
                if (!templateStream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
                {
                    return null;
                }

                if (iClassVersion != 1)
                {
                    return null;
                }

                // Get the component class.
                KmJoint3dComponentClass docComponentClass = KmJoint3dComponentClass.Unknown;
                if (!templateStream.GetEnumerable(out docComponentClass))
                {
                    return null;
                }

                // Only profiles are read; the first block end below closes the type block,
                // skipping other classes' data, and the second closes the component block,
                // skipping its children, so nested components are ignored.
                if (docComponentClass == KmJoint3dComponentClass.FrameProfile)
                {
                    // Get the profile guid.
                    Guid guid = Guid.Empty;
                    if (!templateStream.GetGUID(ref guid))
                    {
                        return null;
                    }

                    // Get the profile id.
                    McObjectId profileId = McObjectId.Null;
                    if (!templateStream.GetId(ref profileId))
                    {
                        return null;
                    }

                    // The profile is read into a new instance that is never added to a document.
                    KmObjectInstance profile = new KmObjectInstance();
                    if (profile.read(templateStream).IsFailure())
                    {
                        return null;
                    }

                    profiles.Add(profile);
                }

                // Component block end;
                if (!templateStream.ReadVersionBlockEnd())
                {
                    return null;
                }

                // Doc component type part end;
                if (!templateStream.ReadVersionBlockEnd())
                {
                    return null;
                }
            }

            // Profile part end.
            if (!templateStream.ReadVersionBlockEnd())
            {
                return null;
            }

            // Template stream end.
            return profiles;
        }

        private static List<List<McObjectId>> GetCorrespondingProfileCombinations(IList<KmObjectInstance> templateProfiles, IList<McObjectId> vacantProfileIds)
        {
            // Lists every way to assign distinct vacant profiles to the template profiles in
            // order. Null when either list is empty, when there are fewer vacant than template
            // profiles, when an id does not resolve, or when some template profile has no
            // candidate.
            if (templateProfiles == null || templateProfiles.Count == 0)
            {
                return null;
            }

            if (vacantProfileIds == null || vacantProfileIds.Count == 0)
            {
                return null;
            }

            if (vacantProfileIds.Count < templateProfiles.Count)
            {
                return null;
            }

            // Convert profile ids into the profile instances.
            List<KmObjectInstance> vacantProfiles = new List<KmObjectInstance>();
            foreach (McObjectId vacantProfileId in vacantProfileIds)
            {
                KmObjectInstance profile = vacantProfileId.GetObjectOfType<KmObjectInstance>();
                if (profile == null)
                {
                    return null; // Can't be null. Profile id can't be also invalid. Otherwize the algoritm would not work correctly.
                }

                vacantProfiles.Add(profile);
            }

            // Define default comparison.
            Func<KmObjectInstance, KmObjectInstance, int, bool> comparator = (p1, p2, iLevel) =>
                                                                             {
                                                                                 // A vacant profile fits a template profile when both
                                                                                 // are columns or both are not.
                                                                                 if (p1 == null || p2 == null)
                                                                                 {
                                                                                     return false;
                                                                                 }

                                                                                 if (ReferenceEquals(p1, p2))
                                                                                 {
                                                                                     return false;
                                                                                 }

                                                                                 // Join column to column and beam to beam.
                                                                                 if (p1.IsColumn != p2.IsColumn)
                                                                                 {
                                                                                     return false;
                                                                                 }

                                                                                 return true;
                                                                             };

            // 1.1. Define corresponding sets - set of current candidate profiles to the every template profiles.
            List<List<KmObjectInstance>> allCorrespondingSets = new List<List<KmObjectInstance>>();

            // Candidate list per template profile, in template order.
            foreach (KmObjectInstance templateProfile in templateProfiles)
            {
                List<KmObjectInstance> candidateSet = new List<KmObjectInstance>();

                foreach (KmObjectInstance vacantProfile in vacantProfiles)
                {
                    if (comparator(vacantProfile, templateProfile, 0))
                    {
                        candidateSet.Add(vacantProfile);
                    }
                }

                if (candidateSet.Count == 0)
                {
                    return null;
                }

                allCorrespondingSets.Add(candidateSet);
            }

            // 2. Find all possible compinations of joints.
            List<List<McObjectId>> resultCorrespondingProfileIds = new List<List<McObjectId>>();
            List<McObjectId> correspondingProfileIds = new List<McObjectId>();

            // Depth of the last template profile; reaching it records a full assignment.
            int iLastTemplateProfile = allCorrespondingSets.Count - 1;

            // 'fSearchCorrespondingProfiles' is required to be initialized sepparated from declaration to avoid C# error "Use of unassigned local variable".
            Action<int> fSearchCorrespondingProfiles = null; 
            // Backtracking: each depth tries every unused candidate for its template profile.
            // Template [beam, beam] with vacant beams B1 and B2 gives [B1,B2] and [B2,B1]; with B1
            // and a column C1 no distinct assignment exists and the list is empty, not null.
            fSearchCorrespondingProfiles =
                (iTemplateProfile) =>
                {
                    foreach (KmObjectInstance candidateProfile in allCorrespondingSets[iTemplateProfile])
                    {
                        McObjectId candidateProfileId = candidateProfile.ID;

                        // Avoid using the same candidate profile in different joint configuration.
                        if (!correspondingProfileIds.Contains(candidateProfileId))
                        {
                            correspondingProfileIds.Add(candidateProfileId);

                            if (iTemplateProfile == iLastTemplateProfile)
                            {
                                // Save result.
                                resultCorrespondingProfileIds.Add(new List<McObjectId>(correspondingProfileIds));
                            }
                            else
                            {
                                fSearchCorrespondingProfiles(iTemplateProfile + 1);
                            }

                            // The list holds one id per depth, so this removes the id just added.
                            correspondingProfileIds.RemoveAt(iTemplateProfile);
                        }
                    }
                };

            fSearchCorrespondingProfiles(0);

            return resultCorrespondingProfileIds;
        }

        /// <summary>
        /// Rebuilds this joint from a template. Clear leaves only this joint's profiles; pass 1
        /// reads the template tree into a throwaway joint, maps template profile ids to this
        /// joint's profiles by rank and creates empty objects and cutting tools for the rest; pass
        /// 2 rewrites all ids with that map, reads the joint into this instance and fills, adds and
        /// places the created objects.
        /// </summary>
        public bool ApplyTemplate(KmJoint3dTemplate template, bool bCopy)
        {
            if (template == null)
            {
                return false;
            }

            Clear();

            // Location before the template is read; pass 2 compares it with the template's.
            KmJoint3dLocation location = Location;
            // Adds an object to the current document through its database entity.
            Func<McObject, bool> funcAddObjectToDocument = (o) =>
                                                                  {
                                                                      if (o == null)
                                                                      {
                                                                          return false;
                                                                      }

                                                                      McDbEntity dbEntity = o as McDbEntity;
                                                                      if (dbEntity == null)
                                                                      {
                                                                          dbEntity = o.Cast<McDbEntity>();
                                                                      }

                                                                      return (dbEntity != null && dbEntity.AddToCurrentDocument());
                                                                  };

            // In copy mode the view copy hook runs for objects in a view and other objects give
            // false; otherwise the entity is placed without the editor.
            Func<McObject, McObjectId, bool> funcPlaceObject = (objectToPlace, srcObjectId) =>
                                                                   {
                                                                       if (objectToPlace == null)
                                                                       {
                                                                           return false;
                                                                       }

                                                                       McEntity entity = objectToPlace as McEntity;
                                                                       if (entity == null)
                                                                       {
                                                                           entity = objectToPlace.Cast<McEntity>();
                                                                       }

                                                                       // We now copying only entity objects.
                                                                       if (entity != null)
                                                                       {
                                                                           if (bCopy)
                                                                           {
                                                                               KmViewInstance view = KmViewInstance.GetFromObject(objectToPlace);
                                                                               if (view != null)
                                                                               {
                                                                                   IKmGenericObjInst srcObj = srcObjectId.GetObject() as IKmGenericObjInst;
                                                                                   IKmGenericObjInst dstObj = objectToPlace as IKmGenericObjInst;
                                                                                   Matrix3d tfm = Matrix3d.Identity;
                                                                                   return view.OnCopyKmGenericObjectInstance(srcObj, dstObj, ref tfm, 1, false);
                                                                               }
                                                                           }
                                                                           else
                                                                           {
                                                                               return entity.PlaceObject(McEntity.PlaceFlags.NO_EDIT).IsSuccess();
                                                                           }
                                                                       }

                                                                       return false;
                                                                   };

            // Opened for change with repositioning and re-ranking scheduled.
            TryModify(KmJoint3dUpdateFlags.Position | KmJoint3dUpdateFlags.Tree);

            // Template id to new id, its inverse, and new id to object; the last supplies objects
            // when pass 2 walks the tree.
            Dictionary<McObjectId, McObjectId> idsReplacementMap = new Dictionary<McObjectId, McObjectId>();
            Dictionary<McObjectId, McObjectId> idsReplacementMapInverted = new Dictionary<McObjectId, McObjectId>();
            Dictionary<McObjectId, object> idToObjectMap = new Dictionary<McObjectId, object>();

            for (int iPass = 1; iPass <= 2; iPass += 1)
            {
                // Each pass reads a fresh stream over the same bytes.
                McStream jointTemplateDataStream = McStream.FromByteArray(template.Data);
                if (jointTemplateDataStream == null)
                {
                    return false;
                }

                if (iPass == 2)
                {
                    // Replace ids.
                    jointTemplateDataStream.ReplaceIDs(idsReplacementMap, false); // Make a full scan.
                }

                // Template stream.

                // Template stream versions.
                short iClassVersion;
                short iActionVersion;

                // Read template stream beginning.
                if (!jointTemplateDataStream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
                {
                    return false;
                }

                if (iClassVersion != 1)
                {
                    return false;
                }

                // Joint part.
                if (!jointTemplateDataStream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
                {
                    return false;
                }

                if (iClassVersion != 1)
                {
                    return false;
                }

                // Get template joint id.
                McObjectId idJointTemplate = McObjectId.Null;
                // The template joint's id maps to this joint so references to it land here.
                if (!jointTemplateDataStream.GetId(ref idJointTemplate))
                {
                    return false;
                }

                // Read joint instance.
                KmJoint3dInstance jointTemplateInstance = (iPass == 1) ? new KmJoint3dInstance() : this;

                if (iPass == 1)
                {
                    // Register joint id replacement.
                    idsReplacementMap.Add(idJointTemplate, ID);
                    idsReplacementMapInverted.Add(ID, idJointTemplate);
                }

                // Pass 1 reads into a throwaway joint; pass 2 reads into this one, replacing its
                // frame, tree, location, name, category, parameters and script with the
                // template's, ids already rewritten.
                if (jointTemplateInstance.read(jointTemplateDataStream).IsFailure())
                {
                    return false;
                }

                // Joint part end.
                if (!jointTemplateDataStream.ReadVersionBlockEnd())
                {
                    return false;
                }

                // Calculate joint position on the second pass to the know joint instance component structure.
                Point3d ptJointOrigin = Point3d.Origin;
                if (iPass == 2)
                {
                    // A start or end location of this joint overrides a start or end location in
                    // the template; in other combinations the template's location stays. With this
                    // joint at KmObjectStart and the template at KmObjectEnd, KmObjectStart is
                    // kept.
                    KmJoint3dLocation jointLocation = jointTemplateInstance.Location;
                    if (location == KmJoint3dLocation.KmObjectStart || location == KmJoint3dLocation.KmObjectEnd)
                    {
                        if (jointLocation == KmJoint3dLocation.KmObjectStart || jointLocation == KmJoint3dLocation.KmObjectEnd)
                        {
                            if (location != jointLocation)
                            {
                                jointTemplateInstance.Location = location;
                            }
                        }
                    }

                    // The entity is updated before its frame is read; the frame origin is used
                    // below to tell which profile end faces the joint.
                    jointTemplateInstance.DbEntity.Update();

                    Matrix3d tfm = Matrix3d.Identity;
                    if (!GetECS(out tfm))
                    {
                        return false;
                    }

                    ptJointOrigin = ptJointOrigin.TransformBy(tfm);
                }

                // Doc component part.

                // Test whether the profile-up (according to position along axes) end of the source profile is closer to the joint.
                bool bProfileEndIsCloserToJoint = false;

                Func<IKmJoint3dComponent, object, bool> readJointComponent = null;
                // Reads one component and its children in the layout written by
                // MakeTemplatePrivate; existingObject is the object the component stands for, or
                // in pass 1 the parent's object.
                readJointComponent = (component, existingObject) =>
                                     {
                                         // Read component version part.
                                         short iComponentClassVersion;
                                         short iComponentActionVersion;
                                         if (!jointTemplateDataStream.ReadVersionBlockStart(out iComponentClassVersion, out iComponentActionVersion))
                                         {
                                             return false;
                                         }

                                         if (iComponentClassVersion != 1)
                                         {
                                             return false;
                                         }

                                         // Component type part.
                                         short iComponentTypeClassVersion;
                                         short iComponentTypeActionVersion;
                                         if (!jointTemplateDataStream.ReadVersionBlockStart(out iComponentTypeClassVersion, out iComponentTypeActionVersion))
                                         {
                                             return false;
                                         }

                                         if (iComponentTypeClassVersion != 1)
                                         {
                                             return false;
                                         }

                                         // Get component type.
                                         KmJoint3dComponentClass componentType = KmJoint3dComponentClass.Unknown;
                                         if (!jointTemplateDataStream.GetEnumerable(out componentType))
                                         {
                                             return false;
                                         }

                                         if (componentType == KmJoint3dComponentClass.IntegratedCutting)
                                         {
                                             // Get cut type
                                             Km3dCuttingTool.CutType cutType = Km3dCuttingTool.CutType.Undefined;
                                             if (!jointTemplateDataStream.GetEnumerable(out cutType))
                                             {
                                                 return false;
                                             }

                                             // Get cut tool object id.
                                             McObjectId idMcObject = McObjectId.Null;
                                             if (!jointTemplateDataStream.GetId(ref idMcObject))
                                             {
                                                 return false;
                                             }

                                             // In pass 1 the tool is created and added to the
                                             // cutting service of the parent object; its stream
                                             // data is left unread and skipped when the type block
                                             // is closed.
                                             if (iPass == 1)
                                             {
                                                 // Create corresponding object.
                                                 Km3dCuttingTool cutObject = Km3dCuttingTool.CreateByType(cutType);

                                                 Km3dCuttingService cuttingService = Km3dCuttingService.GetFromObject(existingObject);
                                                 if (cuttingService != null)
                                                 {
                                                     if (cuttingService.AddCuttingTool(cutObject, true))
                                                     {
                                                         idsReplacementMap.Add(idMcObject, cutObject.ID);
                                                         idsReplacementMapInverted.Add(cutObject.ID, idMcObject);
                                                         idToObjectMap.Add(cutObject.ID, cutObject);
                                                         // Children of the tool then receive the tool as
                                                         // their object.
                                                         existingObject = cutObject;
                                                     }
                                                 }
                                             }
                                             else
                                             {
                                                 // In pass 2 the tool data, ids rewritten, is read
                                                 // into the tool created in pass 1.
                                                 Km3dCuttingTool cutObject = existingObject as Km3dCuttingTool;
                                                 if (cutObject != null)
                                                 {
                                                     if (cutObject.read(jointTemplateDataStream).IsFailure())
                                                     {
                                                         return false;
                                                     }

                                                     // Plane cuts under a profile cut from the end facing
                                                     // the joint, as found when the parent profile was
                                                     // read just before its children.
                                                     if (component.Parent.ComponentClass == KmJoint3dComponentClass.FrameProfile && cutObject.CuttingType == Km3dCuttingTool.CutType.ByPlane)
                                                     {
                                                         ((Km3dCuttingByPlane)cutObject).CutFromEnd = bProfileEndIsCloserToJoint;
                                                     }
                                                 }
                                             }
                                         }
                                         else
                                         {
                                             // Get the object type.
                                             Guid guidObject = Guid.Empty;
                                             if (!jointTemplateDataStream.GetGUID(ref guidObject))
                                             {
                                                 return false;
                                             }

                                             // Get object id.
                                             McObjectId idMcObject = McObjectId.Null;
                                             if (!jointTemplateDataStream.GetId(ref idMcObject))
                                             {
                                                 return false;
                                             }

                                             if (componentType == KmJoint3dComponentClass.FrameProfile)
                                             {
                                                 // Profiles are never copied: pass 1 maps the
                                                 // template profile id to this joint's profile of the
                                                 // same rank; without one no mapping is made and pass
                                                 // 2 fails at the lookup.
                                                 if (iPass == 1)
                                                 {
                                                     McObject frameObject = existingObject as McObject;
                                                     if (frameObject != null)
                                                     {
                                                         idsReplacementMap.Add(idMcObject, frameObject.ID);
                                                         idsReplacementMapInverted.Add(frameObject.ID, idMcObject);
                                                         idToObjectMap.Add(frameObject.ID, frameObject);
                                                     }
                                                 }
                                                 else
                                                 {
                                                     Point3d ptProfileStart = Point3d.Origin;
                                                     Point3d ptProfileEnd = Point3d.Origin;
                                                     if (existingObject is KmObjectInstance)
                                                     {
                                                         KmObjectInstance profile = (KmObjectInstance)existingObject;
                                                         ptProfileStart = profile.GetStart();
                                                         ptProfileEnd = profile.GetEnd();
                                                     }

                                                     // Records which end faces the joint; a start 2000
                                                     // away and an end 10 away give true.
                                                     double dist1 = ptProfileStart.DistanceTo(ptJointOrigin);
                                                     double dist2 = ptProfileEnd.DistanceTo(ptJointOrigin);
                                                     bProfileEndIsCloserToJoint = (dist2 < dist1);
                                                 }
                                             }
                                             else if (iPass == 1)
                                             {
                                                 // Create corresponding object.
                                                 McObject mcObject = McObjectManager.Create(guidObject);
                                                 if (mcObject == null)
                                                 {
                                                     return false;
                                                 }

                                                 // Other objects were created empty from their class
                                                 // GUID; pass 1 maps the template id to the new
                                                 // object.
                                                 idsReplacementMap.Add(idMcObject, mcObject.ID);
                                                 idsReplacementMapInverted.Add(mcObject.ID, idMcObject);
                                                 idToObjectMap.Add(mcObject.ID, mcObject);
                                                 existingObject = mcObject;
                                             }
                                             else
                                             {
                                                 McObject mcObject = existingObject as McObject;
                                                 if (mcObject != null)
                                                 {
                                                     // Pass 2 reads the object data, adds the object to
                                                     // the document and places it, passing the template
                                                     // id of the source for the view copy hook.
                                                     if (mcObject.read(jointTemplateDataStream).IsFailure())
                                                     {
                                                         return false;
                                                     }

                                                     if (!funcAddObjectToDocument(mcObject))
                                                     {
                                                         return false;
                                                     }

                                                     if (!funcPlaceObject(mcObject, idsReplacementMapInverted[mcObject.ID]))
                                                     {
                                                         return false;
                                                     }
                                                 }
                                             }
                                         }

                                         // Doc component type part end.
                                         if (!jointTemplateDataStream.ReadVersionBlockEnd())
                                         {
                                             return false;
                                         }

                                         // Children.
                                         int iChildCount = 0;
                                         // Children follow the type block; in pass 2 each child's
                                         // object is looked up by its mapped id, in pass 1 it
                                         // inherits this component's object.
                                         if (!jointTemplateDataStream.GetInt(out iChildCount))
                                         {
                                             return false;
                                         }

                                         IKmJoint3dComponentCollection childDocComponents = component.Children;
                                         for (int i = 0; i < iChildCount; i++)
                                         {
                                             // Children are taken from the given component's tree
                                             // at the same index as in the stream.
                                             IKmJoint3dComponent childDocComponent = childDocComponents[i];
                                             Object childObject = existingObject;

                                             if (iPass == 2 && !idToObjectMap.TryGetValue(childDocComponent.ObjectId, out childObject))
                                             {
                                                 return false;
                                             }

                                             if (!readJointComponent(childDocComponent, childObject))
                                             {
                                                 return false;
                                             }
                                         }

                                         // Component version part end.
                                         if (!jointTemplateDataStream.ReadVersionBlockEnd())
                                         {
                                             return false;
                                         }

                                         return true;
                                     };

                int iComponentCount = 0;
                // Root component count of the template.
                if (!jointTemplateDataStream.GetInt(out iComponentCount))
                {
                    return false;
                }

                // In pass 2 both names refer to this joint's root list.
                IKmJoint3dComponentCollection rootDocComponents = ComponentTree.Components;
                IKmJoint3dComponentCollection templateRootDocComponents = jointTemplateInstance.ComponentTree.Components;

                for (int i = 0, iProfile = 0; i < iComponentCount; i++)
                {
                    // In pass 2 we can get current doc component from the component tree because it have been created and placed in previous codeblock.
                    // In pass 1 this joint's tree, cleared, holds only its profiles: a template profile takes the profile of its rank there,
                    // other components get their objects created as they are read.
                    IKmJoint3dComponent jointComponent = (iPass == 2) ? rootDocComponents[i] : templateRootDocComponents[i];
                    if (jointComponent == null)
                    {
                        return false;
                    }

                    object jointObject = null;
                    if (iPass == 1)
                    {
                        // Past the last profile of this joint the indexer gives null, leaving
                        // jointObject null for that component.
                        if (jointComponent.ComponentClass == KmJoint3dComponentClass.FrameProfile && rootDocComponents[iProfile] != null)
                        {
                            jointObject = rootDocComponents[iProfile++].GetObject();
                        }
                    }
                    else if (!idToObjectMap.TryGetValue(jointComponent.ObjectId, out jointObject))
                    {
                        return false;
                    }

                    if (!readJointComponent(templateRootDocComponents[i], jointObject))
                    {
                        return false;
                    }
                }

                // Doc components part end.
                if (!jointTemplateDataStream.ReadVersionBlockEnd())
                {
                    return false;
                }
            }

            // Template stream end.

            return true;
        }

        public KmJoint3dTemplate MakeTemplate()
        {
            // The static id is set only while the template is made and reset afterwards, whether
            // or not a template was produced.
            _jointIdToTemplate = ID;
            KmJoint3dTemplate template = MakeTemplatePrivate();
            _jointIdToTemplate = McObjectId.Null;

            return template;
        }

        /// <summary>
        /// Layout: outer block(1,0); joint block(1,0) with the joint id and its write output; the
        /// root component count; each component recursively; outer end. GetProfilesFromTemplate and
        /// ApplyTemplate read this layout, so all three change together.
        /// </summary>
        private KmJoint3dTemplate MakeTemplatePrivate()
        {
            // Make joint stream from the template.
            McStream jointDataStream = new McStream(McStream.ContentType.PlatformIndependent);

            // Template stream begin.
            if (!jointDataStream.WriteVersionBlockStart(1, 0))
            {
                return null;
            }

            // Joint part begin.
            if (!jointDataStream.WriteVersionBlockStart(1, 0))
            {
                return null;
            }

            if (!jointDataStream.PutId(ID))
            {
                return null;
            }

            if (write(jointDataStream).IsFailure())
            {
                return null;
            }

            // Joint part end.
            if (!jointDataStream.WriteVersionBlockEnd())
            {
                return null;
            }


            // Doc component part.
            Func<ComponentBase, bool> writeJointComponent = null;
            // Writes a component block holding a type block with the class and the object: for
            // cutting tools the cut type, tool id and tool data, for others the class GUID, id and
            // object data; then the child count and the children.
            writeJointComponent = (c) =>
                                  {
                                      // Component version part start.
                                      if (!jointDataStream.WriteVersionBlockStart(1, 0))
                                      {
                                          return false;
                                      }

                                      // Component type part start.
                                      if (!jointDataStream.WriteVersionBlockStart(1, 0))
                                      {
                                          return false;
                                      }

                                      KmJoint3dComponentClass componentClass = c.ComponentClass;
                                      if (!jointDataStream.PutEnumerable(componentClass))
                                      {
                                          return false;
                                      }

                                      if (componentClass == KmJoint3dComponentClass.IntegratedCutting)
                                      {
                                          // A cutting tool is found through the cutting service of
                                          // its parent's object.
                                          Km3dCuttingService cuttingService = Km3dCuttingService.GetFromObjectId(c.Parent.ObjectId);
                                          if (cuttingService == null)
                                          {
                                              return false;
                                          }

                                          Km3dCuttingTool cutTool = cuttingService.GetCuttingTool(c.ObjectId);
                                          if (cutTool == null)
                                          {
                                              return false;
                                          }

                                          // Write cut object type.
                                          if (!jointDataStream.PutEnumerable(cutTool.CuttingType))
                                          {
                                              return false;
                                          }

                                          if (!jointDataStream.PutId(cutTool.ID))
                                          {
                                              return false;
                                          }

                                          if (cutTool.write(jointDataStream).IsFailure())
                                          {
                                              return false;
                                          }
                                      }
                                      else
                                      {
                                          McObject dbObject = c.ObjectId.GetObject();
                                          if (dbObject == null)
                                          {
                                              return false;
                                          }

                                          if (!jointDataStream.PutGUID(dbObject.ClassID))
                                          {
                                              return false;
                                          }

                                          if (!jointDataStream.PutId(dbObject.ID))
                                          {
                                              return false;
                                          }

                                          if (dbObject.write(jointDataStream).IsFailure())
                                          {
                                              return false;
                                          }
                                      }

                                      // Doc component type part end.
                                      if (!jointDataStream.WriteVersionBlockEnd())
                                      {
                                          return false;
                                      }

                                      // Writing children.
                                      var jointChildren = c.Children;
                                      int iChildCount = jointChildren.Count;
                                      if (!jointDataStream.PutInt(iChildCount))
                                      {
                                          return false;
                                      }
                                      foreach (ComponentBase jointChildComponent in jointChildren)
                                      {
                                          if (!writeJointComponent(jointChildComponent))
                                          {
                                              return false;
                                          }
                                      }

                                      // Component version part end.
                                      if (!jointDataStream.WriteVersionBlockEnd())
                                      {
                                          return false;
                                      }

                                      return true;
                                  };

            // Any write failure makes the whole template null.
            ComponentCollectionNested rootComponents = _componentTree.Components;
            int iComponentCount = rootComponents.Count;
            if (!jointDataStream.PutInt(iComponentCount))
            {
                return null;
            }

            foreach (ComponentBase component in rootComponents)
            {
                if (!writeJointComponent(component))
                {
                    return null;
                }
            }
            // Doc component part.

            // Template stream end.
            if (!jointDataStream.WriteVersionBlockEnd())
            {
                return null;
            }

            // Name and category come from this joint; the preview is rendered now.
            return new KmJoint3dTemplate { Name = Name, Category = Category, Data = jointDataStream.ToByteArray(), Preview = MakePreview() };
        }

        private McCxImage MakePreview()
        {
            // Renders the joint as a picture: component bodies are taken into joint coordinates,
            // profile bodies trimmed near the joint, the set rotated to a fixed view and turned
            // into 3D preview images; null when the frame, a boolean step or adding images fails.
            Matrix3d jointInversedTfm = Matrix3d.Identity;
            if (!GetECS(out jointInversedTfm))
            {
                return null;
            }
            jointInversedTfm = jointInversedTfm.Inverse();

            Point3d ptJointOrigin = Point3d.Origin;

            List<SolidBody> solidBodies = new List<SolidBody>();
            List<SolidBody> profileBodies = new List<SolidBody>();
            List<LineSeg3d> profileAxes = new List<LineSeg3d>();
            int nProfiles = 0;
            double rBoundRadius = 0;

            ComponentTree.Enumerate((c, level) =>
                                     {
                                         if (c.ComponentClass == KmJoint3dComponentClass.IntegratedCutting)
                                         {
                                             // Skip cuttings as they are visible in generated joint.
                                             return true;
                                         }

                                         IKmObjectWithSolidBody genObject = c.ObjectId.GetObject() as IKmObjectWithSolidBody;
                                         if (genObject == null)
                                         {
                                             return true;
                                         }

                                         SolidBody solidBody = new SolidBody(false);
                                         if (!genObject.BuildSolidBody(solidBody))
                                         {
                                             return false;
                                         }

                                         McEntity entity = genObject as McEntity;
                                         if (entity == null)
                                         {
                                             return false;
                                         }

                                         Matrix3d objectEcs = Matrix3d.Identity;
                                         if (!entity.GetECS(out objectEcs))
                                         {
                                             return false;
                                         }
                                         // Maps the object's local frame through world space into
                                         // joint coordinates.
                                         objectEcs = jointInversedTfm * objectEcs;
                                         solidBody.TransformBy(objectEcs);

                                         solidBodies.Add(solidBody);

                                         if (entity is KmObjectInstance)
                                         {
                                             profileBodies.Add(solidBody);

                                             ++nProfiles;

                                             KmObjectInstance profile = (KmObjectInstance)entity;

                                             Point3d ptStart = profile.GetStart();
                                             ptStart = ptStart.TransformBy(jointInversedTfm);

                                             Point3d ptEnd = profile.GetEnd();
                                             ptEnd = ptEnd.TransformBy(jointInversedTfm);

                                             // Each profile axis is oriented from the end nearer
                                             // the joint.
                                             if (ptStart.DistanceTo(ptJointOrigin) <= ptEnd.DistanceTo(ptJointOrigin))
                                             {
                                                 profileAxes.Add(new LineSeg3d(ptStart, ptEnd));
                                             }
                                             else
                                             {
                                                 profileAxes.Add(new LineSeg3d(ptEnd, ptStart));
                                             }

                                             // Trim radius for profiles: twice the length of the
                                             // sum of the two bound directions across the axis, or
                                             // a third of the axis length when none is parallel to
                                             // it. A 200 by 100 cross-section gives about 2 ×
                                             // 223.6 = 447.2. The largest value over all
                                             // components is kept.
                                             double dLength = 0.0;
                                             Vector3d vCentralDirection = ptEnd - ptStart;
                                             BoundBlock bb = solidBody.Bounds;
                                             if (vCentralDirection.IsParallelTo(bb.Direction1))
                                             {
                                                 dLength = (bb.Direction2 + bb.Direction3).Length * 2;
                                             }
                                             else if (vCentralDirection.IsParallelTo(bb.Direction2))
                                             {
                                                 dLength = (bb.Direction1 + bb.Direction3).Length * 2;
                                             }
                                             else if (vCentralDirection.IsParallelTo(bb.Direction3))
                                             {
                                                 dLength = (bb.Direction1 + bb.Direction2).Length * 2;
                                             }
                                             else
                                             {
                                                 dLength = vCentralDirection.Length / 3;
                                             }

                                             if (rBoundRadius < dLength)
                                             {
                                                 rBoundRadius = dLength;
                                             }
                                         }
                                         else
                                         {
                                             // Other components need the distance from the joint
                                             // origin to their bounding sphere's center plus its
                                             // radius, so the whole object fits.
                                             Sphere sp = solidBody.Bounds.AsSphere();
                                             double tempRadius = sp.Center.DistanceTo(ptJointOrigin) + sp.Radius;

                                             if (rBoundRadius < tempRadius)
                                             {
                                                 rBoundRadius = tempRadius;
                                             }
                                         }

                                         return true;
                                     });

            // Each profile body is trimmed on both sides of the joint to a cylinder of
            // rBoundRadius, so long members do not dominate the preview: the cylinder runs from
            // the cut back through the joint, so the part near the joint is kept.
            for (int i = 0; i < nProfiles; i++)
            {
                LineSeg3d profileSegment = profileAxes[i];
                // Foot of the joint origin on the profile axis; the body is cut on each side at
                // rBoundRadius from it.
                Point3d ptJointProjection = profileSegment.ClosestPointTo(ptJointOrigin);

                for (int j = 0; j < 2; j++)
                {
                    Vector3d vDirection = (profileSegment.StartPoint - ptJointProjection).GetNormal();
                    Point3d pntCut = ptJointProjection + vDirection * rBoundRadius;

                    if (j == 0)
                    {
                        // No cut on a side where the axis ends at the foot point.
                        if (KmUtil.Equ(profileSegment.StartPoint, ptJointProjection))
                        {
                            continue;
                        }

                        vDirection = (profileSegment.StartPoint - ptJointProjection).GetNormal();
                        pntCut = ptJointProjection + vDirection * rBoundRadius;
                    }
                    else
                    {

                        if (KmUtil.Equ(profileSegment.EndPoint, ptJointProjection))
                        {
                            continue;
                        }

                        vDirection = (profileSegment.EndPoint - ptJointProjection).GetNormal();
                        pntCut = ptJointProjection + vDirection * rBoundRadius;

                    }

                    // Cuts only where the cut point lies on the axis, so a profile shorter than
                    // the radius on that side stays whole. With radius 447 and an axis from the
                    // foot at 0 to 3000, the cut is at 447 and the kept part runs 0..447.
                    if (profileSegment.IsOn(pntCut))
                    {
                        CircArc3d arc = new CircArc3d(pntCut, vDirection, rBoundRadius);
                        SolidBody body = new SolidBody(false);
                        // A disk of the trim radius at the cut point is extruded back across twice
                        // the profile length and intersected with the profile body.
                        if (!body.Extrude(new EntityGeometry(arc), -vDirection, profileSegment.Length * 2, BoolOperType.kJoin))
                        {
                            return null;
                        }

                        if (!profileBodies[i].BooleanOperation(body, PartFeatureOperation.Intersect))
                        {
                            return null;
                        }

                    }

                }
            }

            McCxImage image = new McCxImage();
            // Fixed rotations about X and Z give every preview the same viewing angle.
            Matrix3d trRotate = Matrix3d.Rotation(-45, Vector3d.XAxis, Point3d.Origin);
            trRotate *= Matrix3d.Rotation(45, Vector3d.ZAxis, Point3d.Origin);
            foreach (SolidBody solidBody in solidBodies)
            {
                solidBody.TransformBy(trRotate);
                var smp = solidBody.GetModelPreview(SolidBody.PreviewType.FE);

                List<Image3d> image3d = smp.Get3dImages();
                if (image3d != null)
                {
                    foreach (Image3d img3d in image3d)
                    {
                        // Black edges on light gray faces.
                        img3d.EdgesColor = Color.Black;
                        img3d.FacesSimpleColor = Color.LightGray;
                    }

                    if (!image.Add3dImages(image3d))
                    {
                        return null;
                    }
                }
            }

            return image;
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // Exclusive, with category, name and location in that order.
            exclusive = true;
            return new List<McDynamicProperty> { CategoryProperty, NameProperty, LocationProperty };
        }

        public McDynamicProperty GetProperty(string name)
        {
            // Unknown names give null.
            McDynamicProperty property = null;

            switch (name)
            {
                case CategoryPropertyName:
                    property = CategoryProperty;
                    break;

                case NamePropertyName:
                    property = NameProperty;
                    break;

                case LocationPropertyName:
                    property = LocationProperty;
                    break;
            }


            return property;
        }

        int IKmJoint3dDynamicPropertySource.GetProperties(List<McDynamicProperty> properties)
        {
            if (properties == null)
            {
                return 0;
            }

            bool b;
            // The exclusive flag is ignored here; the number of properties added is returned.
            var dynamicProperties = GetProperties(out b);

            properties.AddRange(dynamicProperties);

            return dynamicProperties.Count;
        }

        bool IKmJoint3dDynamicPropertySource.GetPropertyValue(string propertyName, out object value)
        {
            value = null;
            return false;
        }

        bool IKmJoint3dDynamicPropertySource.SetPropertyValue(string propertyName, object value)
        {
            return false;
        }

        void IKmJoint3dDynamicPropertySource.TryModify(KmJoint3dUpdateFlags updateFlags)
        {
            // Lets components and extensions open the joint for change through the interface.
            TryModify(updateFlags);
        }
        #endregion Private Methods

        #region Nested Classes

        /// <summary>
        /// A node of the component tree: its type, a qualifier naming it in scripts, the object id
        /// it stands for, an optional script, links to joint and parent set by the collection
        /// holding it, its children, and extensions chosen by GetSupportedExtensions.
        /// </summary>
        private abstract class ComponentBase : IKmJoint3dComponent, IKmJoint3dDynamicPropertySource
        {
            /// <summary>
            /// These numbers are written to streams as extension ids, so existing values must keep
            /// their meaning.
            /// </summary>
            protected enum ComponentExtensionId
            {
                Transformation = 1,
                Scripts = 2,
            };

            /// <summary>
            /// Both maps pair the two extension types with their ids; type to id is used when
            /// writing, while reading finds the extension by id in _extensionsMap.
            /// </summary>
            private static readonly Dictionary<ComponentExtensionId, Type> ExtensionIdToExtensionTypeMap = new Dictionary<ComponentExtensionId, Type>
                                                                                               {
                                                                                                   {ComponentExtensionId.Transformation, typeof(KmJoint3dComponentTransformation)},
                                                                                                   {ComponentExtensionId.Scripts, typeof(KmJoint3dComponentScripts)}
                                                                                               };
            private static readonly Dictionary<Type, ComponentExtensionId> ExtensionTypeToExtensionIdMap = new Dictionary<Type, ComponentExtensionId>
                                                                                               {
                                                                                                   {typeof(KmJoint3dComponentTransformation), ComponentExtensionId.Transformation},
                                                                                                   {typeof(KmJoint3dComponentScripts), ComponentExtensionId.Scripts}
                                                                                               };

            private KmJoint3dComponentType _componentType;
            private string _qualifier;

            private McObjectId _objectId = McObjectId.Null;
            private string _script;

            private KmJoint3dInstance _joint;
            private ComponentBase _parent;
            private readonly ComponentCollectionNested _children;


            /// <summary>
            /// All extensions, the serializable ones among them, and the same by id; InitExtensions
            /// rebuilds all three together.
            /// </summary>
            private readonly List<KmJoint3dComponentExtension> _extensions = new List<KmJoint3dComponentExtension>();
            private readonly List<IMcStreamSerializable> _serializableExtensions = new List<IMcStreamSerializable>();
            private readonly Dictionary<ComponentExtensionId, object> _extensionsMap = new Dictionary<ComponentExtensionId, object>();

            protected ComponentBase(KmJoint3dComponentType componentType)
            {
                _componentType = componentType;
                _children = new ComponentCollectionNested(this);

                // The virtual GetSupportedExtensions runs here, before any derived constructor
                // body, so overrides must not rely on derived instance fields.
                InitExtensions();
            }

            public KmJoint3dComponentClass ComponentClass
            {
                // The class is the type value with its low 16 bits cleared; types that differ only
                // in the low 16 bits share a class.
                get { return (KmJoint3dComponentClass)((int)ComponentType & 0xffff0000); }
            }

            public KmJoint3dComponentType ComponentType
            {
                get { return _componentType; }
            }

            public string Qualifier
            {
                get { return _qualifier; }
                set { _qualifier = value; }
            }

            public McObjectId ObjectId
            {
                get { return _objectId; }
                set { _objectId = value; }
            }

            public string Script
            {
                get { return _script; }
                set { _script = value; }
            }

            public KmJoint3dInstance Joint
            {
                get { return _joint; }
                set { _joint = value; }
            }

            public ComponentBase Parent
            {
                get { return _parent; }
                set { _parent = value; }
            }

            IKmJoint3dComponent IKmJoint3dComponent.Parent
            {
                get { return Parent; }
            }

            public ComponentCollectionNested Children
            {
                get { return _children; }
            }

            IKmJoint3dComponentCollection IKmJoint3dComponent.Children
            {
                get { return Children; }
            }

            public object GetObject()
            {
                // Frame profiles and plates resolve their id directly; a cutting tool is found in
                // the cutting service of its parent's object. Other classes give null.
                switch (ComponentClass)
                {
                    case KmJoint3dComponentClass.FrameProfile:
                        return ObjectId.GetObjectOfType<KmObjectInstance>();

                    case KmJoint3dComponentClass.JointPlate:
                        return ObjectId.GetObjectOfType<KmPlateInstance>();

                    case KmJoint3dComponentClass.IntegratedCutting:
                        {
                            IKmJoint3dComponent component = Parent;
                            if (component != null)
                            {
                                Km3dCuttingService cuttingService = Km3dCuttingService.GetFromObject(component.GetObject());
                                if (cuttingService != null)
                                {
                                    return cuttingService.GetCuttingTool(ObjectId);
                                }
                            }
                        }
                        break;
                }

                return null;
            }

            public void Update()
            {
                // Lets each extension refresh; OnUpdate calls this through the tree after the
                // scripts have run.
                foreach (object extension in _extensions)
                {
                    if (extension is KmJoint3dComponentExtension)
                    {
                        ((KmJoint3dComponentExtension)extension).Update();
                    }
                }
            }

            protected virtual List<ComponentExtensionId> GetSupportedExtensions()
            {
                return new List<ComponentExtensionId>();
            }

            private KmJoint3dComponentExtension CreateExtension(ComponentExtensionId extensionId)
            {
                switch (extensionId)
                {
                    case ComponentExtensionId.Transformation:
                        return new KmJoint3dComponentTransformation(this);

                    case ComponentExtensionId.Scripts:
                        return new KmJoint3dComponentScripts(this);
                }

                return null;
            }

            private void InitExtensions()
            {
                _extensions.Clear();
                _serializableExtensions.Clear();
                _extensionsMap.Clear();

                List<ComponentExtensionId> supportedExtensions = GetSupportedExtensions();
                if (supportedExtensions != null)
                {
                    foreach (ComponentExtensionId ext in supportedExtensions)
                    {
                        KmJoint3dComponentExtension extension = CreateExtension(ext);
                        if (extension != null)
                        {
                            _extensions.Add(extension);

                            if (extension is IMcStreamSerializable)
                            {
                                _serializableExtensions.Add((IMcStreamSerializable)extension);
                            }

                            _extensionsMap[ext] = extension;
                        }
                    }
                }
            }

            public T GetExtension<T>()
                where T : KmJoint3dComponentExtension
            {
                // First extension of type T, or null.
                foreach (KmJoint3dComponentExtension ext in _extensions)
                {
                    if (ext is T)
                    {
                        return (T)ext;
                    }
                }

                return default(T);
            }

            public virtual int GetProperties(List<McDynamicProperty> properties)
            {
                if (properties == null)
                {
                    return 0;
                }

                // Counts what every property-source extension adds.
                int nDynamicProperties = 0;
                foreach (object ext in _extensions)
                {
                    if (ext is IKmJoint3dDynamicPropertySource)
                    {
                        nDynamicProperties += ((IKmJoint3dDynamicPropertySource)ext).GetProperties(properties);
                    }
                }

                return nDynamicProperties;
            }

            public virtual bool GetPropertyValue(string propertyName, out object value)
            {
                value = null;

                if (string.IsNullOrEmpty(propertyName))
                {
                    return false;
                }

                foreach (object ext in _extensions)
                {
                    if (ext is IKmJoint3dDynamicPropertySource && ((IKmJoint3dDynamicPropertySource)ext).GetPropertyValue(propertyName, out value))
                    {
                        return true;
                    }
                }

                return false;
            }

            public virtual bool SetPropertyValue(string propertyName, object value)
            {
                // A null value is rejected; the first extension that accepts the name wins.
                if (string.IsNullOrEmpty(propertyName) || value == null)
                {
                    return false;
                }

                foreach (object ext in _extensions)
                {
                    if (ext is IKmJoint3dDynamicPropertySource && ((IKmJoint3dDynamicPropertySource)ext).SetPropertyValue(propertyName, value))
                    {
                        return true;
                    }
                }

                return false;
            }

            public virtual void TryModify(KmJoint3dUpdateFlags updateFlags)
            {
                // A detached component, whose Joint is null, opens nothing.
                if (Joint != null)
                {
                    Joint.TryModify(updateFlags);
                }
            }

            public hresult write(McStream stream)
            {
                // Write core information.
                stream.WriteVersionBlockStart(1, 2);

                // Block class 1, action 2: qualifier, object id, script, extension count and
                // entries; children follow outside the block, each as its type then its data.
                stream.PutString(Qualifier);
                
                // Cutting tool ids are written with a different stream modifier from other ids.
                if (ComponentClass == KmJoint3dComponentClass.IntegratedCutting)
                {
                    stream.PutId(ObjectId, McObjectId.TypeModifier.ERASED_MC_ID);
                }
                else
                {
                    stream.PutId(ObjectId, McObjectId.TypeModifier.FORCE_ON_STREAM_OPEN);
                }

                stream.PutString(Script);

                // The count covers every serializable extension while entries are written only for
                // types in ExtensionTypeToExtensionIdMap, so each serializable extension type
                // needs an entry there to keep count and entries matching.
                stream.PutInt(_serializableExtensions.Count);
                foreach (var ext in _serializableExtensions)
                {
                    Type extType = ext.GetType();
                    ComponentExtensionId extId;
                    if (ExtensionTypeToExtensionIdMap.TryGetValue(extType, out extId))
                    {
                        stream.PutEnumerable(extId);

                        // Each extension is written to its own stream, embedded as one item.
                        McStream extStream = new McStream(McStream.ContentType.PlatformIndependent);
                        hresult hr = ext.write(extStream);
                        if (hr.IsFailure())
                        {
                            return hr;
                        }

                        stream.PutStream(extStream);
                    }
                }

                stream.WriteVersionBlockEnd();

                // Write children.
                ComponentCollectionNested children = Children;
                int iChildCount = children.Count;
                stream.PutInt(iChildCount);

                for (int i = 0; i < iChildCount; i++)
                {
                    ComponentBase childComponent = children[i];
                    // The type precedes each child so read can create the right class.
                    stream.PutEnumerable(childComponent.ComponentType);

                    childComponent.write(stream);
                }

                return 0;
            }

            public hresult read(McStream stream)
            {
                short iClassVersion = 0;
                short iActionVersion = 0;

                if (!stream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
                {
                    return hresult.e_Fail;
                }

                if (iClassVersion != 1)
                {
                    return hresult.e_Fail;
                }

                // Defaults.
                _qualifier = null;
                // Fields, children and fresh extensions are reset before reading, so values absent
                // from older streams keep their defaults.
                _objectId = McObjectId.Null;
                _script = null;
                _children.Clear();
                InitExtensions();

                // Data.
                if (!stream.GetString(out _qualifier))
                {
                    return hresult.e_Fail;
                }

                if (!stream.GetId(ref _objectId))
                {
                    return hresult.e_Fail;
                }

                // Action 1 added the script.
                if (iActionVersion >= 1)
                {
                    if (!stream.GetString(out _script))
                    {
                        return hresult.e_Fail;
                    }
                }

                // Extensions.
                if (iActionVersion >= 2)
                {
                    // Action 2 added extensions.
                    int nExtensions = 0;
                    if (!stream.GetInt(out nExtensions))
                    {
                        return hresult.e_Fail;
                    }

                    for (int i = 0; i < nExtensions; i++)
                    {
                        ComponentExtensionId extId = default(ComponentExtensionId);
                        if (!stream.GetEnumerable(out extId))
                        {
                            return hresult.e_Fail;
                        }

                        object ext;
                        // Only extensions this component has and that are serializable are read;
                        // any other entry is skipped as a whole item.
                        if (_extensionsMap.TryGetValue(extId, out ext) && ext is IMcStreamSerializable)
                        {
                            McStream extStream = null;
                            if (!stream.GetStream(ref extStream))
                            {
                                return hresult.e_Fail;                                
                            }

                            hresult hr = ((IMcStreamSerializable)ext).read(extStream);
                            if (hr.IsFailure())
                            {
                                return hr;
                            }
                        }
                        else
                        {
                            stream.SeekSkipTag();
                        }
                    }
                }

                // End.
                if (!stream.ReadVersionBlockEnd())
                {
                    return hresult.e_Fail;
                }

                // Children.
                int iChildCount = 0;
                if (!stream.GetInt(out iChildCount))
                {
                    return hresult.e_Fail;
                }
                for (int i = 0; i < iChildCount; i++)
                {
                    KmJoint3dComponentType componentType = default(KmJoint3dComponentType);
                    if (!stream.GetEnumerable(out componentType))
                    {
                        return hresult.e_Fail;
                    }

                    // Children are rebuilt from their stored type; Add links each one to this
                    // component and its joint.
                    ComponentBase childComponent = CreateComponent(componentType);
                    hresult hr = childComponent.read(stream);
                    if (hr.IsFailure())
                    {
                        return hr;
                    }

                    if (!_children.Add(childComponent))
                    {
                        return hresult.e_Fail;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Class layers that add no behaviour of their own; they group the concrete component
        /// types.
        /// </summary>
        private class FrameElementComponent : ComponentBase
        {
            protected FrameElementComponent(KmJoint3dComponentType componentType)
                : base(componentType)
            {
            }
        }

        private class FrameProfileComponent : FrameElementComponent
        {
            public FrameProfileComponent(KmJoint3dComponentType componentType)
                : base(componentType)
            {
            }
        }

        private class JointElementComponent : ComponentBase
        {
            protected JointElementComponent(KmJoint3dComponentType componentType)
                : base(componentType)
            {
            }
        }

        private class JointProfileComponent : JointElementComponent
        {
            public JointProfileComponent()
                : base(KmJoint3dComponentType.JointProfile)
            {
            }
        }

        /// <summary>
        /// Plates are the only component type here with extensions: a transformation and
        /// per-property scripts.
        /// </summary>
        private class JointPlateComponent : JointElementComponent, KmJoint3dComponentScripts.ISupportScripts
        {
            /// <summary>
            /// Properties the scripts extension may hold scripts for: the plate dimensions, under
            /// the same names GetObjectParameters offers, and the jtfm_ names.
            /// </summary>
            private static readonly List<string> ScriptableProperties =
                new List<string>
                    {
                        "plateLength", "plateWidth", "plateThickness",
                        "jtfm_tx", "jtfm_ty", "jtfm_tz", "jtfm_rx", "jtfm_ry", "jtfm_rz"
                    };

            public JointPlateComponent()
                : base(KmJoint3dComponentType.JointPlate)
            {
            }

            protected override List<ComponentExtensionId> GetSupportedExtensions()
            {
                return new List<ComponentExtensionId>
                       {
                           ComponentExtensionId.Transformation,
                           ComponentExtensionId.Scripts
                       };
            }

            IEnumerable<string> KmJoint3dComponentScripts.ISupportScripts.GetSupportedPropertyNames()
            {
                return ScriptableProperties;
            }
        }

        private class ToolComponent : ComponentBase
        {
            protected ToolComponent(KmJoint3dComponentType componentType)
                : base(componentType)
            {
            }
        }

        private class IntegratedCuttingComponent : ToolComponent
        {
            protected IntegratedCuttingComponent(KmJoint3dComponentType componentType)
                : base(componentType)
            {
            }
        }

        private class KmCuttingByPartComponent : IntegratedCuttingComponent
        {
            public KmCuttingByPartComponent()
                : base(KmJoint3dComponentType.CutByPart)
            {
            }
        }

        private class KmCuttingByPlaneComponent : IntegratedCuttingComponent
        {
            public KmCuttingByPlaneComponent()
                : base(KmJoint3dComponentType.CutByPlane)
            {
            }
        }
        private class KmCuttingBySketchComponent : IntegratedCuttingComponent
        {
            public KmCuttingBySketchComponent()
                : base(KmJoint3dComponentType.CutBySketch)
            {
            }
        }

        /// <summary>
        /// List of components owned by a tree root or by a component. Add rejects an instance
        /// already present and links the component to the owner's joint and, for component owners,
        /// to its parent; Remove clears both links.
        /// </summary>
        private class ComponentCollectionNested : IKmJoint3dComponentCollection
        {
            private object _owner;
            private readonly List<ComponentBase> _container = new List<ComponentBase>();

            public ComponentCollectionNested(object owner)
            {
                _owner = owner;
            }

            public ComponentBase this[int index]
            {
                get
                {
                    // Out-of-range indexes return null instead of throwing; ApplyTemplate relies
                    // on this.
                    if (index < 0 || index >= _container.Count)
                    {
                        return null;
                    }

                    return _container[index];
                }
            }

            public bool Add(ComponentBase component)
            {
                if (_container.Contains(component))
                {
                    return false;
                }

                _container.Add(component);
                if (_owner is ComponentBase)
                {
                    component.Joint = ((ComponentBase)_owner).Joint;
                }
                else if (_owner is ComponentTreeNested)
                {
                    component.Joint = ((ComponentTreeNested)_owner).Joint;
                }

                // Null for tree roots.
                component.Parent = _owner as ComponentBase;

                return true;
            }

            public void Clear()
            {
                // Clears without unlinking the entries; UpdateTree refills them and the readers
                // create new ones right after.
                _container.Clear();
            }

            public bool Remove(ComponentBase component)
            {
                if (_container.Remove(component))
                {
                    component.Joint = null;
                    component.Parent = null;
                    return true;
                }

                return false;
            }

            public bool Remove(int index)
            {
                if (index >= 0 && index < _container.Count)
                {
                    ComponentBase component = _container[index];
                    _container.RemoveAt(index);
                    component.Joint = null;
                    component.Parent = null;

                    return true;
                }

                return false;
            }

            public int Count
            {
                get { return _container.Count; }
            }

            IKmJoint3dComponent IKmJoint3dComponentCollection.this[int index]
            {
                get { return this[index]; }
            }

            public IEnumerator<IKmJoint3dComponent> GetEnumerator()
            {
                // Enumerates the live list; changing the collection during a foreach throws, which
                // is why removal loops here index backwards.
                return _container.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Root collection of a joint plus tree-wide searches, all built on Enumerate.
        /// </summary>
        private class ComponentTreeNested : IKmJoint3dComponentTree
        {
            private readonly KmJoint3dInstance _owner;
            private readonly ComponentCollectionNested _rootComponents;


            public ComponentTreeNested(KmJoint3dInstance owner)
            {
                _owner = owner;
                _rootComponents = new ComponentCollectionNested(this);
            }

            public KmJoint3dInstance Joint
            {
                get { return _owner; }
            }

            public ComponentCollectionNested Components
            {
                get { return _rootComponents; }
            }

            IKmJoint3dComponentCollection IKmJoint3dComponentTree.Components
            {
                get { return _rootComponents; }
            }

            /// <summary>
            /// Removes matching components anywhere in the tree; children are cleaned before their
            /// parent is tested, from the last index to the first.
            /// </summary>
            public void Clean(Predicate<ComponentBase> predicate)
            {
                if (predicate == null)
                {
                    return;
                }

                Action<ComponentCollectionNested> enumComponents = null;
                enumComponents = (components) =>
                    {
                        if (components == null)
                        {
                            return;
                        }

                        for (int i = components.Count - 1; i >= 0; i--)
                        {
                            ComponentBase component = components[i];
                            enumComponents(component.Children);

                            if (predicate(component))
                            {
                                components.Remove(component);
                            }
                        }
                    };

                enumComponents(_rootComponents);
            }

            public void Update()
            {
                // Updates every component's extensions in pre-order.
                Enumerate((c, level) =>
                          {
                              ((ComponentBase)(object)c).Update();
                              return true;
                          });
            }

            public hresult write(McStream stream)
            {
                // Block class 1, action 0: count, then each root's type and data.
                stream.WriteVersionBlockStart(1, 0);

                ComponentCollectionNested components = Components;
                int nComponents = components.Count;
                stream.PutInt(nComponents);

                for (int i = 0; i < nComponents; i++)
                {
                    ComponentBase component = components[i];
                    stream.PutEnumerable(component.ComponentType);
                    component.write(stream);
                }

                stream.WriteVersionBlockEnd();

                return 0;
            }

            public hresult read(McStream stream)
            {
                short iClassVersion = 0;
                short iActionVersion = 0;

                if (!stream.ReadVersionBlockStart(out iClassVersion, out iActionVersion))
                {
                    return hresult.e_Fail;
                }

                if (iClassVersion != 1)
                {
                    return hresult.e_Fail;
                }

                // Existing roots are dropped before reading.
                _rootComponents.Clear();

                int iComponentCount = 0;
                if (!stream.GetInt(out iComponentCount))
                {
                    return hresult.e_Fail;
                }

                for (int i = 0; i < iComponentCount; i++)
                {
                    KmJoint3dComponentType componentType = default(KmJoint3dComponentType);
                    if (!stream.GetEnumerable(out componentType))
                    {
                        return hresult.e_Fail;
                    }

                    ComponentBase component = CreateComponent(componentType);
                    hresult hr = component.read(stream);
                    if (hr.IsFailure())
                    {
                        return hr;
                    }

                    if (!_rootComponents.Add(component))
                    {
                        return hresult.e_Fail;
                    }
                }

                if (!stream.ReadVersionBlockEnd())
                {
                    return hresult.e_Fail;
                }

                return 0;
            }

            public bool Enumerate(Func<IKmJoint3dComponent, int, bool> enumProc)
            {
                if (enumProc == null)
                {
                    return false;
                }

                Func<IKmJoint3dComponent, int, bool> enumComponents = null;
                // Pre-order walk: a component is visited before its children, with level 0 for
                // roots. A false from the callback stops the whole walk and makes Enumerate return
                // false.
                enumComponents = (c, level) =>
                    {
                        if (!enumProc(c, level))
                        {
                            return false;
                        }

                        int curLevel = level + 1;

                        var cc = c.Children;
                        for (int i = 0, iCount = cc.Count; i < iCount; i++)
                        {
                            if (!enumComponents(cc[i], curLevel))
                            {
                                return false;
                            }
                        }

                        return true;
                    };

                foreach (IKmJoint3dComponent rootComponent in _rootComponents)
                {
                    if (!enumComponents(rootComponent, 0))
                    {
                        return false;
                    }
                }

                return true;
            }

            public IKmJoint3dComponent GetComponent(McObjectId objectId)
            {
                if (objectId.IsNull)
                {
                    return null;
                }

                IKmJoint3dComponent foundComponent = null;
                // Returns the first match in pre-order; a Null id never matches.
                Enumerate((c, level) =>
                          {
                              if (c.ObjectId == objectId)
                              {
                                  foundComponent = c;
                                  return false;
                              }

                              return true;
                          });

                return foundComponent;
            }

            public IKmJoint3dComponent GetComponent(string qualifier)
            {
                if (string.IsNullOrEmpty(qualifier))
                {
                    return null;
                }

                IKmJoint3dComponent foundComponent = null;
                // Same search by qualifier; an empty qualifier gives null.
                Enumerate((c, level) =>
                    {
                        if (c.Qualifier == qualifier)
                        {
                            foundComponent = c;
                            return false;
                        }

                        return true;
                    });

                return foundComponent;
            }

            public int GetComponentIds(KmJoint3dComponentClass componentClass, ICollection<McObjectId> componentIdCollection)
            {
                return GetComponentIds(new HashSet<KmJoint3dComponentClass> { componentClass }, componentIdCollection);
            }

            public int GetComponentIds(HashSet<KmJoint3dComponentClass> componentClasses, ICollection<McObjectId> componentIdCollection)
            {
                if (componentClasses == null || componentClasses.Count == 0)
                {
                    return 0;
                }

                int nComponents = 0;
                // Counts matches at every level; a null collection only counts, as IncludeKmObject
                // uses it.
                Enumerate((c, level) =>
                {
                    if (componentClasses.Contains(c.ComponentClass))
                    {
                        ++nComponents;

                        if (componentIdCollection != null)
                        {
                            componentIdCollection.Add(c.ObjectId);
                        }
                    }

                    return true;
                });

                return nComponents;
            }

            public int GetComponents(KmJoint3dComponentClass componentClass, ICollection<IKmJoint3dComponent> componentCollection)
            {
                return GetComponents(new HashSet<KmJoint3dComponentClass> { componentClass }, componentCollection);
            }

            public int GetComponents(HashSet<KmJoint3dComponentClass> componentClasses, ICollection<IKmJoint3dComponent> componentCollection)
            {
                if (componentClasses == null || componentClasses.Count == 0)
                {
                    return 0;
                }

                int nComponents = 0;
                Enumerate((c, level) =>
                {
                    if (componentClasses.Contains(c.ComponentClass))
                    {
                        ++nComponents;

                        if (componentCollection != null)
                        {
                            componentCollection.Add(c);
                        }
                    }

                    return true;
                });

                return nComponents;
            }

            public HashSet<string> GetQualifiers()
            {
                HashSet<string> qualifiers = new HashSet<string>();

                // Empty qualifiers are left out.
                Enumerate((c, level) =>
                        {
                            string qualifier = c.Qualifier;
                            if (!string.IsNullOrEmpty(qualifier))
                            {
                                qualifiers.Add(qualifier);
                            }

                            return true;
                        });

                return qualifiers;
            }
        }

        /// <summary>
        /// Per snapped profile, the candidate positions and the profile combinations possible at
        /// each, used by Copy while the cursor moves.
        /// </summary>
        private class JointConfigurationsCache
        {
            private readonly Dictionary<McObjectId, CacheItem> _cacheItems = new Dictionary<McObjectId, CacheItem>();

            private class CacheItem
            {
                public readonly List<Point3d> JointPositions = new List<Point3d>();
                /// <summary>
                /// Parallel to JointPositions: item i holds the combinations for position i.
                /// </summary>
                public readonly List<List<List<McObjectId>>> JointPositionConfigurations = new List<List<List<McObjectId>>>();
            }

            public void AddConfigurations(McObjectId profileId, Point3d point, List<List<McObjectId>> configurations)
            {
                CacheItem cacheItem;
                if (!_cacheItems.TryGetValue(profileId, out cacheItem))
                {
                    // An entry is created even when nothing is stored, marking the profile as
                    // already searched.
                    _cacheItems[profileId] = cacheItem = new CacheItem();
                }

                // Empty or null configuration lists are not stored.
                if (configurations != null && configurations.Count > 0)
                {
                    cacheItem.JointPositions.Add(point);
                    cacheItem.JointPositionConfigurations.Add(configurations);
                }
            }

            public bool GetConfigurations(McObjectId profileId, Point3d point, out List<List<McObjectId>> configurations)
            {
                // False only for a profile never added; otherwise the configurations of the
                // position nearest the point, or null if none were stored. With positions (0,0,0)
                // and (3000,0,0), the point (2800,0,0) gets the second.
                configurations = null;

                CacheItem cacheItem;
                if (!_cacheItems.TryGetValue(profileId, out cacheItem))
                {
                    return false;
                }

                List<Point3d> positionList = cacheItem.JointPositions;
                int nPositions = positionList.Count;

                double minDist = double.MaxValue;
                for (int i = 0; i < nPositions; i++)
                {
                    double dist = point.DistanceTo(positionList[i]);
                    if (dist < minDist)
                    {
                        configurations = cacheItem.JointPositionConfigurations[i];
                        minDist = dist;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Evaluates per-property component scripts in dependency order: each runs in one shared
        /// parser, a reference to an unknown variable raises VariableNotFound, which computes that
        /// variable first, and a stack of variables in progress detects cycles. Results are written
        /// to the components and errors shown at the end.
        /// </summary>
        private class ScriptCalculator
        {
            private const string ErrorDescription_CycleCalculations = "ERROR: Cycle calculations.";
            private const string ErrorDescription_VariableNotFound = "ERROR: Variable not found.";
            private const string ErrorDescription_Syntax = "ERROR: Syntax.";

            private KmJoint3dInstance _joint;
            private McParser _parser;

            private readonly Stack<ScriptVariable> _variableStack = new Stack<ScriptVariable>();
            private readonly Dictionary<string, ScriptVariable> _variableCache = new Dictionary<string, ScriptVariable>();


            /// <summary>
            /// One qualifier.property value with its script; without a script it counts as
            /// calculated from the start.
            /// </summary>
            private class ScriptVariable
            {
                private IKmJoint3dComponent _component;
                private string _propertyName;

                private object _value;

                private string _script;

                private bool _bInCalculationProgress;
                private bool _bCalculated;

                /// <summary>
                /// Variables this one referenced while it was calculated, and its error messages.
                /// </summary>
                private readonly Dictionary<string, ScriptVariable> _scriptVariables = new Dictionary<string, ScriptVariable>();
                private readonly List<string> _errors = new List<string>();

                public ScriptVariable(IKmJoint3dComponent component, string propertyName, object value, string script)
                {
                    _component = component;
                    _propertyName = propertyName;
                    _value = value;

                    _script = script;
                    if (string.IsNullOrEmpty(_script))
                    {
                        _bCalculated = true;
                    }
                }

                /// <summary>
                /// Qualifier dot property, or just the property for a variable without a component.
                /// </summary>
                public string Name
                {
                    get
                    {
                        IKmJoint3dComponent component = Component;
                        if (component == null)
                        {
                            return PropertyName;
                        }
                        return component.Qualifier + "." + PropertyName;
                    }
                }

                public IKmJoint3dComponent Component
                {
                    get { return _component; }
                }

                public string PropertyName
                {
                    get { return _propertyName; }
                }

                public object Value
                {
                    get { return _value; }
                    set { _value = value; }
                }

                public string VariableName
                {
                    get
                    {
                        IKmJoint3dComponent component = Component;
                        if (component != null)
                        {
                            return component.Qualifier + "." + PropertyName;
                        }
                        return PropertyName;
                    }
                }

                public bool IsInCalculationProgress
                {
                    get { return _bInCalculationProgress; }
                    set { _bInCalculationProgress = value; }
                }

                public bool IsCalculated
                {
                    get { return _bCalculated; }
                    set { _bCalculated = value; }
                }

                public string Script
                {
                    get { return _script; }
                }

                public Dictionary<string, ScriptVariable> ScriptVariables
                {
                    get { return _scriptVariables; }
                }

                public bool HasErrors
                {
                    get { return Errors.Count > 0; }
                }

                public List<string> Errors
                {
                    get { return _errors; }
                }
            }

            public ScriptCalculator(KmJoint3dInstance joint)
            {
                _joint = joint;
            }

            private ScriptVariable CurrentVariable
            {
                // Variable being calculated, the top of the stack, or null.
                get
                {
                    ScriptVariable variable = null;

                    if (_variableStack.Count > 0)
                    {
                        variable = _variableStack.Peek();
                    }

                    return variable;
                }
            }

            public void CalcScripts()
            {
                if (_joint == null)
                {
                    return;
                }

                // A fresh parser per run, so no variables carry over from UpdateParameters or
                // earlier runs.
                _parser = new McParser();
                _parser.VariableNotFound += Parser_VariableNotFound;


                _variableCache.Clear();
                // Every scripted property of every component is registered and calculated, unless
                // it is already done, perhaps as a dependency of an earlier one, or has failed.
                _joint.ComponentTree.Enumerate((c, lvl) =>
                                               {
                                                   KmJoint3dComponentScripts componentScripts = c.GetExtension<KmJoint3dComponentScripts>();
                                                   if (componentScripts != null)
                                                   {
                                                       string qualifier = c.Qualifier;

                                                       foreach (KeyValuePair<string, string> scriptPair in componentScripts.GetAllScripts())
                                                       {
                                                           string propertyName = scriptPair.Key;
                                                           string script = scriptPair.Value;

                                                           string variableName = qualifier + "." + propertyName;

                                                           ScriptVariable scriptVariable;
                                                           if (!_variableCache.TryGetValue(variableName, out scriptVariable))
                                                           {
                                                               object propertyValue;
                                                               // The current property value is the starting value.
                                                               c.GetPropertyValue(propertyName, out propertyValue);

                                                               scriptVariable = new ScriptVariable(c, propertyName, propertyValue, script);
                                                               _variableCache.Add(variableName, scriptVariable);
                                                           }

                                                           if (!scriptVariable.IsCalculated && !scriptVariable.HasErrors)
                                                           {
                                                               Calculate(scriptVariable);
                                                           }
                                                       }
                                                   }

                                                   return true;

                                               });

                // Each error is shown prefixed by its variable name.
                foreach (KeyValuePair<string, ScriptVariable> pair in _variableCache)
                {
                    string variableName = pair.Key;
                    foreach (string error in pair.Value.Errors)
                    {
                        McContext.PopupError(variableName + ": " + error);
                    }
                }


                _parser = null;
            }

            private void AddError(string errorDescription)
            {
                // Attaches the message to the variable on top of the stack; it is called from the
                // not-found handler and after a failed run, both while a variable is on the stack.
                CurrentVariable.Errors.Add(errorDescription);
            }

            private void Calculate(ScriptVariable variable)
            {
                if (variable == null)
                {
                    return;
                }

                // Re-entry into a variable in progress is a cycle. The stack is walked from the
                // top down to that variable, building the chain, and each variable in it gets the
                // error. If A uses B and B uses A, both get "A -> B -> A".
                if (variable.IsInCalculationProgress)
                {
                    // Detected dependency cycle, raise a variable names string for error report.                    
                    List<ScriptVariable> variablesInCycle = new List<ScriptVariable>();

                    string sCycledVariables = variable.VariableName;
                    foreach (ScriptVariable stackVariable in _variableStack)
                    {
                        sCycledVariables = stackVariable.VariableName + " -> " + sCycledVariables;
                        variablesInCycle.Add(stackVariable);

                        if (stackVariable == variable)
                        {
                            break;
                        }
                    }

                    foreach (ScriptVariable cycledVariable in variablesInCycle)
                    {
                        cycledVariable.Errors.Add(ErrorDescription_CycleCalculations + ": " + sCycledVariables);
                    }

                    return;
                }

                // The caller, if any, records this variable as a dependency.
                ScriptVariable parent = CurrentVariable;

                _variableStack.Push(variable);

                ScriptVariable current = CurrentVariable;
                string curName = variable.Name;

                if (parent != null)
                {
                    parent.ScriptVariables[curName] = variable;
                }

                // Marked in progress only while its script runs, which is when its dependencies
                // are resolved.
                current.IsInCalculationProgress = true;
                bool bSuccess = _parser.ExecuteScript(CurrentVariable.Script);
                current.IsInCalculationProgress = false;

                if (bSuccess)
                {
                    if (!current.HasErrors)
                    {
                        current.IsCalculated = true;
                        // The result is read from the parser variable named like this variable, so
                        // the script must assign qualifier.property; it is then written to the
                        // component property.
                        current.Value = _parser.GetVariableValue(curName);
                        if (current.Component != null)
                        {
                            current.Component.SetPropertyValue(CurrentVariable.PropertyName, CurrentVariable.Value);
                        }
                    }
                }
                else
                {
                    // A failed run records a syntax error on this variable.
                    AddError(ErrorDescription_Syntax);
                }

                _variableStack.Pop();
            }

            private void Parser_VariableNotFound(object parser, ParserVariableNotFoundEventArgs e)
            {
                // Supplies the value of a name the parser does not know. Cached variables are
                // calculated first if pending; qualifier.property names are looked up on the
                // component and calculated if scripted; bare names resolve to a component
                // qualifier or a joint property; otherwise an error is recorded.
                string varName = e.VariableName;

                ScriptVariable depVariable = null;
                if (_variableCache.TryGetValue(varName, out depVariable))
                {
                    // Try to calculate script variable if it uncalculated.
                    if (!(string.IsNullOrEmpty(depVariable.Script) || depVariable.IsCalculated || depVariable.HasErrors))
                    {
                        Calculate(depVariable);
                    }
                }
                else
                {
                    // Try to get variable and calculate its script if it defined.
                    int iSplitter = varName.IndexOf('.');

                    // Split at the first dot: id2.plateLength gives component id2 and property
                    // plateLength.
                    if (iSplitter >= 0)
                    {
                        string componentName = varName.Substring(0, iSplitter);
                        string propertyName = varName.Substring(iSplitter + 1);

                        IKmJoint3dComponent component = _joint.ComponentTree.GetComponent(componentName);
                        if (component == null)
                        {
                            AddError("Component named \"" + componentName + "\" not found.");
                            return;
                        }

                        object propertyValue;
                        if (!component.GetPropertyValue(propertyName, out propertyValue))
                        {
                            AddError("Component named \"" + componentName + "\" has no property named \"" + propertyName + "\".");
                            return;
                        }

                        string propertyScript;
                        KmJoint3dComponentScripts componentScripts = component.GetExtension<KmJoint3dComponentScripts>();
                        if (componentScripts != null && componentScripts.GetScript(propertyName, out propertyScript))
                        {
                            depVariable = new ScriptVariable(component, propertyName, propertyValue, propertyScript);
                            _variableCache.Add(varName, depVariable);

                            // A scripted property is calculated now, which may recurse into
                            // further lookups.
                            Calculate(depVariable);
                        }
                        else
                        {
                            depVariable = new ScriptVariable(component, propertyName, propertyValue, null);
                            _variableCache.Add(varName, depVariable);
                        }
                    }
                    else
                    {
                        object value = null;

                        IKmJoint3dComponent component = _joint.ComponentTree.GetComponent(varName);
                        if (component != null)
                        {
                            // A bare component qualifier evaluates to its own name as a string.
                            depVariable = new ScriptVariable(component, varName, varName, null);
                        }
                        else if (((IKmJoint3dDynamicPropertySource)_joint).GetPropertyValue(varName, out value))
                        {
                            depVariable = new ScriptVariable(component, varName, value, null);
                        }
                        else
                        {
                            AddError("Unknown variable \"" + varName + "\".");
                        }

                        if (depVariable != null)
                        {
                            _variableCache.Add(varName, depVariable);
                        }
                    }
                }

                // With no variable found the parser gets no value.
                if (depVariable != null)
                {
                    e.VariableValue = depVariable.Value;
                }
            }
        }

        #endregion KmJoint3dObjectInstance.Nested Classes
    }
}

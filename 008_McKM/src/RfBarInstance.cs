/*
 * Models a single reinforcement bar as a drawable custom entity: a local-coordinate base polyline
 * with one knot per point, two anchors, section/projection display settings, hatch settings and a
 * snap link to another bar. Geometry editors convert world points into the local frame through the
 * entity transform kept in m_tfm, then rebuild knots and raise the GeometryChanged state flag.
 * Most setters follow the same order: return false on no change or invalid input, call TryModify,
 * store the value, flag geometry change, and for length, bend radius and protective layer
 * settings, push the result to the project specification object through SyncGeometry.
 * Specification data such as calculation mode, position, subtype and custom length is read through
 * the bound RfMetaBar, which is looked up by a cached GUID and then by the entity's project node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using McUnits;
using McKM.Resources;
using Pelvira.Constants;
using Pelvira.Dimensions;
using Pelvira.Projects;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
	/// <summary>
	/// Defines type of view for rebar
	/// </summary>
	public enum RfProjectionView
	{
		/// <summary>
		/// View in outlooker
		/// </summary>
		Outlooker = 0,
		/// <summary>
		/// Section view
		/// </summary>
		Section = 1,
		/// <summary>
		/// The views of the other reinforcement objects (grids, distributions, areas, contours) and of a bar drawn in them
		/// </summary>
		None = -1,
		/// <summary>
		/// Values after Section describe the viewing direction of the bar's projection; Frontal is
		/// an alias that compares equal to Front.
		/// </summary>
		Front = 2,
		Back = 3,
		Left = 4,
		Right = 5,
		Above = 6,
		Below = 7,
		Plan = 8,
		Side = 9,
		Line = 10,
		Frontal = Front,
		Axonometry = 12
	};

	[CustomEntity("{002F954E-2040-4161-A272-C04F02FF9D51}",
		"RfBarInstance",
		"McKM.Resources.Strings.resources/RfBarClsName")]
	public partial class RfBarInstance :
		McOverlappedBase,
		IMcDynamicProperties,
		IRfGenericObjInst,
		IRfDependedObjectsUpdater
	{
		public const string BAR_STANDARD_34028_2016 = "ГОСТ 34028-2016";

		/// <summary>
		/// Process-wide flag shared by all instances rather than per-bar state.
		/// </summary>
		public static bool s_bLengthInitByUser;

		/// <summary>
		/// Lower bound for the parsed bend radius number; SetStrBendRadius rejects anything
		/// smaller.
		/// </summary>
		public const double MIN_BEND_RADIUS = 0.5;

		#region Private fields

		/// <summary>
		/// Base polyline in the bar's local frame; world points are converted with the inverse of
		/// the entity transform before they are stored.
		/// </summary>
		private readonly Polyline3d m_plBaseShape;
		private RfStateFlags m_StateFlags;
		private readonly Anker m_leftAnker;
		private readonly Anker m_rightAnker;
		private bool m__bInPlaceMode;
		private BarPlaceMode m_placeMode;
		/// <summary>
		/// Local-to-world transform of the base shape; it is initialised from the first added point
		/// and reset to identity when all points are removed.
		/// </summary>
		private Matrix3d m_tfm;
		private int m_iPlacementVersion;
		private string m__strID;
		private bool m__bSnapUpdate;
		private RfPropertiesListeners m__listeners;
		private bool m_IsCycleInsertion;
		private bool m_IsMultipleInsertion;
		private bool m_IsEditDlgClosedByEscape;
		private bool m_IsEditDialogClosed;
		internal bool m__bInInitialEdit;
		private InputJig m_jig;
		/// <summary>
		/// Starts at -1 so any real transformation session number differs from it.
		/// </summary>
		private int m__iLastTransformSession = -1;
		/// <summary>
		/// Cached GUID of the bound specification node; Guid.Empty means not resolved yet, and
		/// RfMetaObj fills it on a successful fallback lookup.
		/// </summary>
		internal Guid m__guidMO = Guid.Empty;
		/// <summary>
		/// Subtype used by GetSubTypeId only while no specification object is bound.
		/// </summary>
		private string m__sTempSubTypeId = "";
		/// <summary>
		/// Lazily filled by HostViewInst; stays Null until the project host view is found.
		/// </summary>
		private McObjectId m_IdHostView = McObjectId.Null;

		/// <summary>
		/// Kept parallel to the base polyline points by RebuildKnots: one knot per point, same
		/// index.
		/// </summary>
		private List<Knot> m_listKnots = new List<Knot>();
		/// <summary>
		/// Switching to Rounding also turns off protective layer display (see SetNodeBendMode).
		/// </summary>
		private NodeBendMode m_nodeBendMode = NodeBendMode.Offset;

		/// <summary>
		/// Auto created dimension ids
		/// </summary>
		private readonly List<McObjectId> m_listDimensionsIds = new List<McObjectId>();
		/// <summary>
		/// Id of the note that displays the mark text built by GetMarkName.
		/// </summary>
		private McObjectId m_markNoteId = McObjectId.Null;
		/// <summary>
		/// Only an RfDistributionInstance is accepted here by SetParentObjectId.
		/// </summary>
		private McObjectId m_parentObjectId = McObjectId.Null;

		#endregion

		#region Data

		/// <summary>
		/// Radius of rod
		/// </summary>
		private double m_rRadius = 3.0;

		//! Type of view
		private ViewType m_viewType = ViewType.SimpleContour;

		//! Protective layer of rebar (form: diameter factor or measure units)
		private string m_sProtectiveLayer = "0";

		//! Curvature radius = f(rod diameter)
		private string m_sBendFactor = "1.5d";

		//! Mass on unit of length
		private double m_rMassPerUnit = 1.0;

		//! Used GOST
		private string m_sStandard = "";

		//! Class of rebar by GOST
		private string m_sStandardClass = "";

		//! Snapping parameter
		private RfBarSnapParameter m_snapParameter = new RfBarSnapParameter();

		/// <summary>
		/// Projection of rebar
		/// </summary>
		private RfProjectionView m_projection = RfProjectionView.Outlooker;
		/// <summary>
		/// Is ProtectiveLayer paint in section
		/// </summary>
		private bool m_bShowProtectiveLayer = false;
		/// <summary>
		/// Is ProtectiveLayer located from rod center in section
		/// </summary>
		private bool m_bProtLayerFromCenter = false;

		/// <summary>
		/// Marking type for BendingMinRadius
		/// </summary>
		private RfBarMarkType m_markType;

		#endregion Data

		#region Public properties :

		/// <summary>
		/// Last transformation session number.
		/// ExpressView use this property to check entity transformation.
		/// </summary>
		public int LastTransformSession
		{
			get { return m__iLastTransformSession; }
		}


		public NodeBendMode NodeBend
		{
			get { return m_nodeBendMode; }
			set { SetNodeBendMode( value ); }
		}

		public RfStateFlags StateFlags
		{
			get { return m_StateFlags; }
		}

		public bool WasGeomChanged
		{
			// True once any geometry editor or display setter has ORed GeometryChanged into the
			// flags.
			get { return ( m_StateFlags & RfStateFlags.GeometryChanged ) != 0; }
		}

		public RfBarSnapParameter SnapParameter
		{
			// Returns a clone, so callers cannot change the stored snap link; use SetSnapParameter
			// or SetSnapDistance instead.
			get { return m_snapParameter.GetClone(); }
		}

		public bool InPlaceMode
		{
			get { return m__bInPlaceMode; }
		}

		public BarPlaceMode PlaceMode
		{
			get { return m_placeMode; }
			set { SetPlaceMode( value ); }
		}

		public int KnotsCount
		{
			get { return m_listKnots.Count; }
		}

		public int SegmentsCount
		{
			// Segment and point counts come straight from the base polyline; an open polyline with
			// N points has N-1 segments.
			get { return m_plBaseShape.Segments.Count; }
		}

		public int PointsCount
		{
			get { return m_plBaseShape.Points.Count; }
		}

		/// <summary>
		/// GOST by wich bar was creates
		/// </summary>
		public string Standard
		{
			get { return m_sStandard; }
			set { SetStandard( value ); }
		}

		/// <summary>
		/// GOST class of rebar
		/// </summary>
		public string StandardClass
		{
			get { return m_sStandardClass; }
			set { SetStandardClass( value ); }
		}

		public double Radius
		{
			get { return m_rRadius; }
		}

		public double Diameter
		{
			get { return m_rRadius * 2.0; }
		}

		/// <summary>
		/// Type of view
		/// </summary>
		public ViewType View
		{
			get { return m_viewType; }
			set { SetView( value ); }
		}

		public RfProjectionView Projection
		{
			get { return m_projection; }
			set { SetProjectionView( value ); }
		}

		public bool IsSection
		{
			get { return m_projection == RfProjectionView.Section; }
		}

		public bool ShowProtectiveLayer
		{
			get { return m_bShowProtectiveLayer; }
			set { SetShowProtectiveLayer( value ); }
		}

		public string StrProtectiveLayer
		{
			get { return m_sProtectiveLayer; }
			set { SetStrProtectiveLayer( value ); }
		}

		public double ProtectiveLayer
		{
			// Parsed on every read from the stored text, so a diameter-factor form is evaluated
			// against the current diameter each time.
			get { return ParseDiameterFactor( m_sProtectiveLayer ); }
			set { SetStrProtectiveLayer( value.ToString() ); }
		}

		public bool ProtLayerFromCenter
		{
			get { return m_bProtLayerFromCenter; }
			set { SetProtectiveLayerFromCenter( value ); }
		}

		public string StrBendRadius
		{
			get { return m_sBendFactor; }
			set { SetStrBendRadius( value ); }
		}

		public double BendRadius
		{
			get { return ParseDiameterFactor( m_sBendFactor ); }
			set { SetStrBendRadius( value.ToString() ); }
		}

		public double Mass
		{
			// Per-unit mass times length, scaled by 0.001; for example 0.888 per unit and length
			// 6000 give 5.328.
			get { return 0.001 * m_rMassPerUnit * Length; }
		}

		public double CalculatedMass
		{
			get
			{
				// The two calculation modes give different quantities: running-meter mode reports
				// the per-unit coefficient, while separate-position mode reports the whole bar
				// mass.
				if ( CalculationMode == RfCalculationMode.ByRunningMeters ) {
					// If calculation by running meters of storage length, return coefficient only
					return m_rMassPerUnit;
				}
				else {
					// Return by separate specification row
					return Mass;
				}
			}
		}
		/// <summary>
		/// Mass on unit of length of bend
		/// </summary>
		public double MassPerUnit
		{
			get { return m_rMassPerUnit; }
		}

		/// <summary>
		/// Marking type
		/// </summary>
		public RfBarMarkType MarkType
		{
			get { return m_markType; }
			set { SetMarkType( value ); }
		}

		/// <summary>
		/// Note with mark name
		/// </summary>
		public McObjectId MarkNoteID
		{
			get { return m_markNoteId; }
		}

		/// <summary>
		/// Returns type of uniting bar
		/// </summary>
		public string BarType
		{
			get { return GetObjType(); }
			set { SetObjType( value ); }
		}

		/// <summary>
		/// Returns value defines that bar is using in specification
		/// </summary>
		public bool UseInSpecification
		{
			get { return GetUseInSpecification(); }
			set { SetUseInSpecification( value ); }
		}

		/// <summary>
		/// Calculation mode <see cref="RfCalculationMode"/>
		/// </summary>
		public RfCalculationMode CalculationMode
		{
			get { return GetCalculationMode(); }
			set { SetCalculationMode( value ); }
		}

		/// <summary>
		/// Returns value defines that this bar supports simple length editing
		/// </summary>
		public bool IsLengthSettable
		{
			get
			{
				// Only a bar made of exactly one straight segment can have its length set
				// directly; SetLength checks this before moving any point.
				if ( m_plBaseShape.Segments.Count != 1 ) {
					return false;
				}

				return m_plBaseShape.Segments[0] is LineSeg3d;
			}
		}

		public double Length
		{
			get { return GetLength(); }
			set { SetLength( value ); }
		}

		public string StrLength
		{
			// Rounded to two decimals with invariant culture, so 1234.567 becomes "1234.57"
			// regardless of user locale.
			get { return Math.Round( GetLength(), 2 ).ToString( NumberFormatInfo.InvariantInfo ); }
			set { SetStrLength( value ); }
		}

		public Anker LeftAnker
		{
			get { return m_leftAnker; }
		}

		public Anker RightAnker
		{
			get { return m_rightAnker; }
		}

		public List<McDimension> Dimensions
		{
			get
			{
				// An id that no longer resolves to a McDimension produces a null entry rather than
				// being skipped, so the list length always equals the stored id count.
				return m_listDimensionsIds
					.Select( id => id.GetObject() as McDimension )
					.ToList();
			}
		}

		public McObjectId ParentObjectId
		{
			get { return m_parentObjectId; }
		}

		#endregion Public properties

		public static Guid TypeID
		{
			get { return McCustomBase.GetTypeID( typeof( RfBarInstance ) ); }
		}

		#region RfObject

		public bool IsProjectOk => RfExtensions.IsProjectOk( this );

		public RfMetaBar RfMetaObj
		{
			get
			{
				// Any exception during lookup is swallowed and reported as no specification object
				// (null).
				try {
					// The fast path resolves the cached GUID directly in the project; if that node
					// is gone, the code falls through to the project-node binding.
					if ( m__guidMO != Guid.Empty ) {
						McProject project = RfExtensions.GetProject( DbEntity );
						if ( project != null ) {
							McPrjNode node = project.GetNode( m__guidMO ) as McPrjNode;
							if ( node != null ) {
								return new RfMetaBar( node );
							}
						}
					}

					RfMetaBar retVal = RfMetaObject.GetBoundMetaObject( DbEntity.ProjectNode ) as RfMetaBar;
					if ( retVal != null ) {
						// Caches the GUID found through the binding so the next call takes the
						// direct node lookup.
						m__guidMO = retVal.ID.ToGuid();
					}
					return retVal;
				}
				catch {
				}
				return null;
			}
		}

		public KmViewInstance HostViewInst
		{
			get
			{
				// The host view id is resolved only once, and only for a bar that already has a
				// database id; after that the cached id is reused.
				if ( m_IdHostView.IsNull ) {
					McObjectId objId = ID;
					if ( ! objId.IsNull && RfUtil.TryGetProjectHostView( DbEntity, out McObjectId idView ) ) {
						m_IdHostView = idView;
					}
				}
				return m_IdHostView.GetObject() as McEntity as KmViewInstance;
			}
		}

		public KmGroup HostGroup
		{
			get
			{
				RfMetaBar metBar = RfMetaObj;
				if ( metBar == null )
					return null;
				return metBar.HostGroup;
			}
		}

		#endregion RfObject

		public RfBarInstance()
			: this( CreateObjectFlags.None, ObjectOverlays.OverlayModeEnum.Normal )
		{
		}

		public RfBarInstance( CreateObjectFlags flags )
			: this( flags, ObjectOverlays.OverlayModeEnum.Normal )
		{
		}

		public RfBarInstance( CreateObjectFlags flags, ObjectOverlays.OverlayModeEnum mode )
			: base( mode )
		{
			// The base shape and both anchors must exist before SetByGost runs, since the default
			// sizes are applied to this bar.
			m_plBaseShape = new Polyline3d();
			m_leftAnker = new Anker( this );
			m_rightAnker = new Anker( this );
			// Default sizes are applied only when the rebar standards have been loaded; otherwise
			// the field defaults (radius 3.0) remain.
			if ( RfBarGost.GostsInitialized ) {
				SetByGost( RfBarGost.DefaultGostSizes );
			}
			m_tfm = Matrix3d.Identity;
			m_hatchSettings = new EntityGeometry( new Hatch() );
			Hatch geomHatch = m_hatchSettings.HatchGeom;
			// Default section hatch: 45 degrees converted to radians, spacing 4.
			geomHatch.Angle = 45.0 * Math.PI / 180.0;
			geomHatch.Spacing = 4.0;
			m_hatchSettings.LineType = LineTypes.ByObject;
			m_hatchSettings.Weight = LineWeights.ByLayer;

			// Non-default creation skips copying the current style scales and the layer, colour,
			// weight and line type parameters, leaving the entity values as they are.
			if ( ( flags & CreateObjectFlags.FlagCreateNonDefault ) == 0 ) {
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = RfUtil.GetPMStringParamOrDefault( 30020, "" );
				DbEntity.Color = RfUtil.GetPMColorParamOrDefault( 30021, Colors.ByObject );
				DbEntity.LineWeight = RfUtil.GetPMInt32ParamOrDefault( 30022, LineWeights.ByObject );
				DbEntity.LineTypeName = RfUtil.GetPMStringParamOrDefault( 30023, "" );
			}
		}

		#region Public methods :

		public McDbEntity GetDbEntity()
		{
			return DbEntity;
		}

		public RfMetaObject GetRfMetaObj()
		{
			return RfMetaObj;
		}

		/// <summary>
		/// Returns bar section center (for IsSection = true)
		/// </summary>
		public Point3d GetSectionCenter()
		{
			GetECS( out Matrix3d ecs );
			// The section centre is the first base point mapped from local to world coordinates.
			return m_plBaseShape.Points.FirstPoint.TransformBy( ecs );
		}

		/// <summary>
		/// Returns point considering bar section center and offset of section
		/// </summary>
		public Point3d GetSectionCenterWithTrimmedOffsetLocal()
		{
			var sectionCenter = m_plBaseShape.Points.FirstPoint;
			// With a valid snap link the centre is pushed along the snap direction by the
			// protective layer offset; without one it moves along local +Y instead.
			if ( m_snapParameter.CalculatePoint( out _, out var direction, out _ ) ) {
				sectionCenter += direction * GetProtectiveLayerOffsetValue();
			}
			else {
				sectionCenter.Y += GetProtectiveLayerOffsetValue();
			}

			return sectionCenter;
		}

		/// <summary>
		/// Returns point considering bar section center and offset of section
		/// </summary>
		public Point3d GetSectionCenterWithTrimmedOffsetECS()
		{
			GetECS( out var transformMatrix );
			return GetSectionCenterWithTrimmedOffsetLocal().TransformBy( transformMatrix );
		}

		/// <summary>
		/// Works in radius: r*r*pi*0.01 equals pi*d*d/4/100; for d = 12 (r = 6) this gives about
		/// 1.131.
		/// </summary>
		public double GetSectionArea()
		{
			// pi * d * d / 4 / 100
			return m_rRadius * m_rRadius * Math.PI * 0.01;
		}

		private void RebuildKnots()
		{
			// Knots are matched to points by index: existing knots keep their index, extra points
			// get new knots with the current radius, and surplus knots are dropped. For example, 3
			// old knots and 5 points keep the 3 and add 2.
			Knot[] arrOld = m_listKnots.ToArray();
			m_listKnots.Clear();
			for ( int i = 0; i < m_plBaseShape.Points.Count; i++ ) {
				if ( i < arrOld.Length ) {
					m_listKnots.Add( arrOld[i] );
				}
				else {
					m_listKnots.Add( new Knot( m_rRadius, this ) );
				}
			}
		}

		public Knot[] GetKnots()
		{
			return m_listKnots.ToArray();
		}

		public Knot GetKnot( int idx )
		{
			if ( ( idx < 0 ) || ( idx >= m_listKnots.Count ) ) {
				return null;
			}
			return m_listKnots[idx];
		}

		public Knot GetLastKnot()
		{
			if ( m_listKnots.Count == 0 ) {
				return null;
			}
			return m_listKnots[m_listKnots.Count - 1];
		}

		public bool AddPoint( Point3d point )
		{
			if ( !TryModify() ) {
				return false;
			}
			// The first point also defines the local frame, so the transform must be set up before
			// the point is converted to local coordinates.
			if ( m_plBaseShape.Points.Count == 0 ) {
				InitTfmByPoint( point );
			}

			GetInversedECS( out Matrix3d ecs );
			point = point.TransformBy( ecs );
			bool bRes = m_plBaseShape.Points.Add( point );

			if ( bRes ) {
				RebuildKnots();

				m_StateFlags |= RfStateFlags.GeometryChanged;
			}
			return bRes;
		}

		/// <summary>
		/// add curve to end of polyline
		/// Connecting points of curve should be in polyline points 
		/// </summary>
		/// <param name="curve">base part</param>
		/// <returns></returns>
		public bool AddCurve( Curve3d curve )
		{
			if ( !TryModify() ) {
				return false;
			}

			// Emptiness is captured before adding, because the frame setup differs for the first
			// curve.
			bool bWasEmpty = m_plBaseShape.Points.Count == 0;

			if ( !bWasEmpty ) {
				GetInversedECS( out Matrix3d ecs );
				// A non-empty shape already has a frame; the curve is cloned before transforming
				// so the caller's curve is left untouched.
				curve = (Curve3d)curve.Clone();
				curve.TransformBy( ecs );
			}

			bool bRes = m_plBaseShape.AddGeometry( curve );

			// Knots are rebuilt even if adding failed, keeping the knot list matched to the
			// current point count.
			RebuildKnots();

			if ( bRes && bWasEmpty ) {
				// For the first curve, the frame is taken from its start point after adding, and
				// the whole shape, which is still in world coordinates, is then converted into
				// that frame.
				InitTfmByPoint( m_plBaseShape.Points.FirstPoint );
				GetInversedECS( out Matrix3d ecs );
				m_plBaseShape.TransformBy( ecs );
			}

			if ( bRes ) {
				m_StateFlags |= RfStateFlags.GeometryChanged;
			}

			return bRes;
		}

		/// <summary>
		/// set bulge to segment. Segment index start from base shape:
		/// with index 0 - will be set first segment of base shape, that may not belong to result shape if NodeBendMode is Offset
		/// with index 1 - will be set second segment of base shape, that is the same of result shape if NodeBendMode is Offset
		/// </summary>
		/// <param name="index">index of segment</param>
		/// <param name="bulge">bulge to set</param>
		/// <returns>true if successfully</returns>
		public bool SetBulgeAt( uint index, double bulge )
		{
			if ( !TryModify() ) {
				return false;
			}

			// The index counts base-shape segments, not result-shape segments; see the summary for
			// how Offset mode shifts them.
			bool bRes = m_plBaseShape.Segments.SetBulgeAt( index, bulge );
			if ( bRes ) {
				m_StateFlags |= RfStateFlags.GeometryChanged;
			}
			return bRes;
		}

		/// <summary>
		/// attempt to remove last contour point
		/// </summary>
		public bool RemoveLastPoint()
		{
			if ( !TryModify() ) {
				return false;
			}

			int iCount = m_plBaseShape.Vertices.Count;
			if ( iCount == 0 ) {
				return false;
			}
			// Removes the last vertex; the knot list then shrinks to match through RebuildKnots.
			bool bRes = m_plBaseShape.Vertices.RemoveVertexAt( (uint)( iCount - 1 ) );

			if ( bRes ) {
				RebuildKnots();

				m_StateFlags |= RfStateFlags.GeometryChanged;
			}
			return bRes;
		}

		/// <summary>
		/// remove all base points
		/// </summary>
		public bool RemoveAllPoints()
		{
			if ( !TryModify() ) {
				return false;
			}

			m_plBaseShape.Vertices.Reset( true );

			RebuildKnots();

			// With no points left the frame is reset, so the next AddPoint or AddCurve defines a
			// new one.
			m_tfm = Matrix3d.Identity;

			m_StateFlags |= RfStateFlags.GeometryChanged;
			return true;
		}

		#region Hatch

		/// <summary>
		/// current hatch settings
		/// </summary>
		private EntityGeometry m_hatchSettings;

		/// <summary>
		/// Set hatch settings
		/// </summary>
		public bool SetHatchSettings( string value )
		{
			if ( value == null ) {
				return false;
			}

			EntityGeometry geom = EntityGeometry.FromHatchParamString( value );
			// A string that fails to parse is handled by the overload below, which rejects a null
			// geometry.
			return SetHatchSettings( geom );
		}

		/// <summary>
		/// Set hatch settings
		/// </summary>
		public bool SetHatchSettings( EntityGeometry hatch )
		{
			if ( hatch == null ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_hatchSettings = hatch;
			return true;
		}
		#endregion Hatch

		public bool SnapToBarIfSection( RfBarInstance rfBar, Point3d point, KmAsmOccInst asmOccInst )
		{
			// Only a section-view bar can snap, and only to a bar drawn in the Outlooker
			// projection.
			if ( rfBar == null || rfBar.Projection != RfProjectionView.Outlooker ) {
				return false;
			}
			if ( !IsSection ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			// The snap link is computed by the target bar; reactors are then registered on the
			// target bar and, if given, on the assembly occurrence, so this bar can react to their
			// changes.
			m_snapParameter = rfBar.GetSnapParameterAtPoint( point, asmOccInst );
			rfBar.DbEntity.AddReactor( ID, true );
			asmOccInst?.DbEntity.AddReactor( ID, false );
			return true;
		}

		public void ResetSnapParameter()
		{
			// Nothing to reset when no snap link exists, which also avoids a needless TryModify.
			if ( m_snapParameter.IsNull ) {
				return;
			}

			if ( !TryModify() ) {
				return;
			}

			m_snapParameter = new RfBarSnapParameter();
		}

		/// <summary>
		/// Returns position as text
		/// </summary>
		public string GetPartPosition()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				return "";
			}

			KmGroup group = metaBar.HostGroup;
			if ( group == null ) {
				return metaBar.PartPosition;
			}
			else {
				// Inside a group, the group setting chooses between the assembly position number
				// and the part position.
				if ( group.ShowAllObjsPosNum ) {
					return metaBar.AsmPosition.ToString();
				}
				else {
					return metaBar.PartPosition;
				}
			}
		}

		/// <summary>
		/// Returns type of rod
		/// </summary>
		public string GetObjType()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				return "";
			}
			return metaBar.GetObjectType();
		}

		/// <summary>
		/// Returns subtype of rod
		/// </summary>
		public string GetSubTypeId()
		{
			RfMetaObject metaObj = RfMetaObj;
			// A bound specification object takes priority over the temporary subtype; "PartRod" is
			// the fallback when neither is set.
			if ( metaObj != null ) {
				return metaObj.SubTypeID;
			}
			else if ( !string.IsNullOrEmpty( m__sTempSubTypeId ) ) {
				return m__sTempSubTypeId;
			}
			return "PartRod";
		}

		public string GetTempSubTypeIdOrDefault( KmProject project )
		{
			if ( project == null ) {
				return "PartRod";
			}
			// Falls back to "PartRod" when the project has no matching subtype for the temporary
			// id.
			if ( !project.TryGetSubTypeForRfObject( "PartRod", m__sTempSubTypeId, out RfElementType.RfTypeData data ) ) {
				return "PartRod";
			}
			return data.ID;
		}

		public RfCalculationMode GetCalculationMode()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				// Unbound bars are treated as separate positions.
				return RfCalculationMode.BySeparatePosition;
			}
			return metaBar.CalcMode;
		}

		public bool GetSyncGeom()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				return false;
			}
			return metaBar.SyncGeom;
		}

		public bool GetUseInSpecification()
		{
			return RfMetaObject.GetIncludeInCalc( DbEntity );
		}

		public string GetName()
		{
			// Running-meter bars show a fixed unit label; other bars show their length rounded to
			// a whole number, for example l=1250.
			string id = ( CalculationMode == RfCalculationMode.ByRunningMeters )
				? "м.п"
				: "l=" + Math.Round( Length ); // Длина для отдельной спецификации
			return string.Format( "{0}{1} {2}, {3}", Strings.Rf_DiameterSign, Diameter, StandardClass, id );
		}

		public string GetMarkName()
		{
			string strText = "";
			// NotePositionDiameterClass splits its text into two lines: position here, and
			// diameter plus class in GetSecondMarkName.
			switch ( MarkType ) {
				case RfBarMarkType.NotePosition:
					strText = GetPartPosition();
					break;

				case RfBarMarkType.NoteDiameterClass:
					strText = string.Format( "{0}{1} {2}", Strings.Rf_DiameterSign, Diameter, StandardClass );
					break;

				case RfBarMarkType.NoteDiameterClassLength:
					// The length shown is the specification bar length, not the drawn length,
					// rounded to a whole number with invariant culture.
					strText = string.Format( "{0}{1} {2},L={3}", Strings.Rf_DiameterSign, Diameter, StandardClass, Math.Round( GetSpecBarLength() ).ToString( NumberFormatInfo.InvariantInfo ) );
					break;
				case RfBarMarkType.NotePositionDiameterClass:
					strText = GetPartPosition();
					break;

				default: // RfBarMarkType.NotePosition
					strText = GetPartPosition();
					break;
			}

			// An empty result is replaced with a single space, so the note always receives
			// non-empty text.
			if ( string.IsNullOrEmpty( strText ) ) {
				strText = " ";
			}

			return strText;
		}
		public string GetSecondMarkName()
		{
			string strText = "";

			if ( MarkType == RfBarMarkType.NotePositionDiameterClass ) {
				strText = string.Format( "{0}{1} {2}", Strings.Rf_DiameterSign, Diameter, StandardClass );
			}

			// A single space is returned for every mark type other than NotePositionDiameterClass.
			if ( string.IsNullOrEmpty( strText ) ) {
				strText = " ";
			}

			return strText;
		}

		internal bool IsCycleInsertion
		{
			get => m_IsCycleInsertion;
			set => m_IsCycleInsertion = value;
		}

		internal bool IsMultipleInsertion
		{
			get => m_IsMultipleInsertion;
			set => m_IsMultipleInsertion = value;
		}

		internal bool IsEditDlgClosedByEscape
		{
			get => m_IsEditDlgClosedByEscape;
			set => m_IsEditDlgClosedByEscape = value;
		}

		public bool SetSnapParameter( RfBarSnapParameter snapParam )
		{
			if ( snapParam == null || snapParam.IsNull ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			// Stores a clone so later changes by the caller do not affect this bar.
			m_snapParameter = snapParam.GetClone();
			return true;
		}

		public bool SetSnapDistance( double value )
		{
			if ( m_snapParameter.IsNull ) {
				return false;
			}

			// The distance can only change on an existing snap link, and an equal value within
			// tolerance is not treated as a change.
			if ( Util.FEQ( m_snapParameter.m_rDist, value ) ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_snapParameter.m_rDist = value;

			return true;
		}

		public bool SetSectionCenter( Point3d value )
		{
			// The centre is moved by a displacement of the whole entity, not by editing the
			// points; offsets within KmUtil.Tol are ignored.
			var offset = value - GetSectionCenter();
			if ( offset.IsZeroLength( KmUtil.Tol ) )
				return false;
			return DbEntity.Transform( Matrix3d.Displacement( offset ) );
		}

		#endregion Public methods

		#region Private methods :

		private bool SetPlacementVersion( int iVersion )
		{
			if ( iVersion == m_iPlacementVersion ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_iPlacementVersion = iVersion;

			return true;
		}

		#endregion Private methods

		#region Properties setting :

		public bool SetClosed( bool value )
		{
			// Compares against the logical closed flag, so only a real change calls TryModify.
			if ( m_plBaseShape.ClosedLogically == value ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_plBaseShape.SetClosed( value );
			return true;
		}

		public bool SetNodeBendMode( NodeBendMode value )
		{
			if ( value == m_nodeBendMode ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			// Rounding mode turns off protective layer display through the property, which is
			// itself a recorded modification.
			if ( value == NodeBendMode.Rounding ) {
				ShowProtectiveLayer = false;
			}

			m_nodeBendMode = value;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			return true;
		}

		public bool SetParentObjectId( McObjectId value )
		{
			// Object is already with parent
			if ( !m_parentObjectId.IsNull ) {
				var entity = m_parentObjectId.GetObjectOfType<McDbEntity>();
				if ( entity != null ) {
					if ( !entity.DocumentID.IsNull ) {
						return false;
					}
				}
			}
			// Invalid parent object
			if ( value.IsNull )
				return false;
			if ( !value.IdentifiesObjectOfType<RfDistributionInstance>() )
				return false;

			// As independent
			SetMarkType( RfBarMarkType.None );

			if ( !TryModify() ) {
				return false;
			}

			m_parentObjectId = value;
			return true;
		}

		public RfDistributionInstance GetParentDistribution()
		{
			// Get parent distribution
			var parentKnot = m_parentObjectId.GetObjectOfType<RfDistributionInstance>();
			if ( parentKnot == null ) {
				return null;
			}

			// Check parent distribution
			if ( parentKnot.DbEntity == null || parentKnot.DbEntity.DocumentID.IsNull ) {
				return null;
			}
			return parentKnot;
		}

		#endregion Properties setting

		#region Geometry

		public double GetBaseLength()
		{
			// Returns the length of the first base segment only, or 0 for an empty shape.
			if ( m_plBaseShape.Segments.Count == 0 ) {
				return 0.0;
			}

			Interval interval = m_plBaseShape.Segments[0].GetInterval();
			return m_plBaseShape.Segments[0].Length( interval.Lower, interval.Upper );
		}

		public double GetLength()
		{
			// Length is measured on the result-shape polyline, which can differ from the base
			// shape; no result shape gives 0.
			Polyline3d poly = GetResultShapeLocalPolyline();
			if ( poly == null )
				return 0;
			return poly.Length;
		}

		/// <summary>
		/// Returns rebar length type
		/// </summary>
		/// <returns></returns>
		public int GetSpecLengthType()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null )
				return -1;
			// Result codes: 2 means a custom length is set, 0 means this entity is the length
			// source, 1 means another node is, and -1 means the data is missing.
			if ( metaBar.HasCustomLength ) {
				return 2;
			}

			McObjNode entityProjectNode = DbEntity.ProjectNode;
			if ( entityProjectNode == null )
				return -1;
			McObjNode lengthObjectNode = metaBar.GetLengthObjectNode();
			if ( lengthObjectNode == null )
				return -1;
			return lengthObjectNode.ID == entityProjectNode.ID ? 0 : 1;
		}

		/// <summary>
		/// Returns rebar length by specification
		/// </summary>
		/// <returns></returns>
		public double GetSpecCalcLength()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				return 0;
			}
			return metaBar.GetCalcLength();
		}

		/// <summary>
		/// Returns length of this bar without multiple or other things 
		/// </summary>
		/// <returns></returns>
		public double GetSpecBarLength()
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				return 0;
			}

			// Separate positions take the length from the single source object; running-meter bars
			// use their own drawn length; any other mode gives 0.
			switch ( metaBar.CalcMode ) {
				case RfCalculationMode.BySeparatePosition:
					return metaBar.GetLengthFromSingleObject();

				case RfCalculationMode.ByRunningMeters:
					return GetLength();

				default:
					break;
			}

			return 0;
		}

		/// <summary>
		///  Set rod entered length to specification object. Rod with such flag will have an set length at specification instead of calculated
		///  </summary>
		///  <param name="value">Entered length</param>
		///  <returns>If process is successfull returns true</returns>
		public bool SetSpecLength( double value )
		{
			RfMetaBar metaBar = RfMetaObj;
			if ( metaBar == null ) {
				return false;
			}

			// Stores an entered length on the specification object, which then replaces the
			// calculated length there.
			return metaBar.SetCustomLength( value );
		}

		public bool SetLength( double value )
		{
			return SetLength( value, true );
		}

		public bool SetStrLength( string value )
		{
			// The text is parsed with the same diameter-factor rules as the bend radius and
			// protective layer.
			double db = ParseDiameterFactor( value );
			return SetLength( db );
		}

		public bool SetLength( double value, bool bFromStart )
		{
			// Lengths below 5 are rejected, as is any bar that is not a single straight segment.
			if ( Util.FLT( value, 5.0 ) || !IsLengthSettable ) {
				return false;
			}

			double currentLength = Length;
			if ( Util.FEQ( value, currentLength ) ) {
				return false;
			}

			double offset = value - currentLength;

			LineSeg3d seg = (LineSeg3d)m_plBaseShape.Segments[0];
			// Shrinking must leave a positive base segment: with current length 1000 and a 700
			// segment, a target of 300 gives offset -700, which is at least 700 and is rejected.
			if ( Util.FLT( offset, 0 ) && Util.FGE( Math.Abs( offset ), seg.Length ) ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			// Extending from the start keeps the start point and moves the end along the segment
			// direction; for example a +200 offset moves the end 200 further out. Otherwise the
			// end stays fixed and the start moves backward by the offset.
			if ( bFromStart ) {
				m_plBaseShape.Points[0] = seg.StartPoint;
				m_plBaseShape.Points[1] = seg.EndPoint + seg.Direction * offset;
			}
			else {
				m_plBaseShape.Points[1] = seg.EndPoint;
				m_plBaseShape.Points[0] = seg.StartPoint - seg.Direction * offset;
			}

			m_StateFlags |= RfStateFlags.GeometryChanged;
			SyncGeometry();

			return true;
		}

		/// <summary>
		/// Attempt to sync geometry with project specification
		/// </summary>
		private void SyncGeometry()
		{
			// Sync needs a database id, no sync already running (which prevents re-entry from the
			// specification side), and at least two points.
			if ( ID.IsNull ) {
				// No linked object to sync geometry
				return;
			}

			if ( KmProjAdapter.IsSyncPropsNow ) {
				// If  syncing...
				return;
			}

			if ( m_plBaseShape.Points.Count < 2 ) {
				// If min geometry length is not defined
				return;
			}

			RfMetaBar metaBar = RfMetaObj;
			// The specification object is updated only when its SyncGeom flag allows it.
			if ( ( metaBar != null ) && metaBar.SyncGeom ) {
				// Sync geometry with specification object if it is allowed
				metaBar.SyncWithObject( this );
			}
		}

		/// <summary>
		/// Curvature radius = f(rod diameter)
		/// </summary>
		/// <returns>true if recognized successfully</returns>
		public bool SetStrBendRadius( string value )
		{
			// The parser may rewrite the text by ref, so the no-change check compares normalised
			// text.
			if ( !RfUtil.TryParseDiameterFactor( ref value, out double db ) ) {
				return false;
			}

			if ( value == m_sBendFactor ) {
				return false;
			}

			// The parsed number, not the text form, is checked against MIN_BEND_RADIUS.
			if ( Util.FLT( db, MIN_BEND_RADIUS ) ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_sBendFactor = value;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			// During in-place editing the anchors depend on knot bend radii, so they are refreshed
			// at once.
			if ( InPlaceMode ) {
				UpdateAnkersByKnots();
			}

			SyncGeometry();

			return true;
		}

		/// <summary>
		/// Protective layer = f(rod diameter)
		/// </summary>
		public bool SetStrProtectiveLayer( string value )
		{
			// Only the text's validity matters here; the numeric value is parsed again on each
			// read of ProtectiveLayer.
			if ( !RfUtil.TryParseDiameterFactor( ref value, out double _ ) ) {
				return false;
			}

			if ( value == m_sProtectiveLayer ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_sProtectiveLayer = value;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			SyncGeometry();
			return true;
		}

		/// <summary>
		/// Set flag : in what position on the bar ProtectiveLayer is applied
		/// </summary>
		public bool SetProtectiveLayerFromCenter( bool value )
		{
			if ( value == m_bProtLayerFromCenter ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_bProtLayerFromCenter = value;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			SyncGeometry();
			return true;
		}

		public bool SetView( ViewType value )
		{
			if ( m_viewType == value ) {
				return false;
			}

			// A view type is accepted only if the current projection lists it.
			if ( !GetViewsForProjection( m_projection ).Contains( value ) ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_viewType = value;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			return true;
		}

		public bool SetProjectionView( RfProjectionView value )
		{
			if ( value == m_projection ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			// The projection is stored before the view check, because SetView validates against
			// the new projection's list.
			m_projection = value;

			// Set default view for this projection
			var views = GetViewsForProjection( m_projection );
			// If the current view is not valid for the new projection, the first listed view is
			// applied; an empty list leaves the view unchanged.
			if ( !views.Contains( m_viewType ) && views.Count > 0 ) {
				SetView( views[0] );
			}

			m_StateFlags |= RfStateFlags.GeometryChanged;
			return true;
		}

		public bool SetShowProtectiveLayer( bool value )
		{
			if ( value == m_bShowProtectiveLayer ) {
				return false;
			}

			if ( !TryModify() ) {
				return false;
			}

			m_bShowProtectiveLayer = value;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			return true;
		}

		public bool SetStandard( string standard )
		{
			// Unknown standard names are rejected without changing anything.
			if ( !RfBarGost.TryGetGost( standard, out var gost ) ) {
				return false;
			}
			return SetStandard( gost );
		}

		public bool SetStandard( RfBarGost gost )
		{
			if ( gost == null ) {
				return false;
			}

			// The bar is snapped to the standard's sizes nearest its current diameter; fails if
			// the standard has none.
			if ( !gost.TryGetNearestSizes( Diameter, out var sizes ) ) {
				return false;
			}

			return SetByGost( sizes );
		}

		#endregion Geometry
	}
}

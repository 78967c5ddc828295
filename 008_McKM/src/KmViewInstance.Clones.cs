/*
 * Turns the objects of a 3D view cube into 2D clones shown in this view, and keeps those clones in
 * step with the view's display flags. Set3dViewCube binds the cube once and calls CreateClonedObj,
 * which clones each entity that implements IKmGenericObjInst, registers it with the sheet (KmV)
 * and records source id to clone id in m_idObjInViewCubeForCloneObj. That dictionary is the shared
 * state. AddOrRemoveObjsFromProjection adds grid, weld and bolt clones only after it has entries,
 * and removes clones by looking them up there. GetAllAddedObjIdsWithoutDesign uses its values to
 * tell design clones apart from objects added to the sheet directly. Weld and grid clones are
 * moved into the cube's frame, flattened to Z = 0 and scaled by 1/DScale.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices.StandardObjects;
using System.Linq;
using McKM.Tests;

namespace McKM
{
	//--------------------------------------------------------------
	/// <summary>
	/// Производный класс от McOverlappedBase
	/// </summary>
	public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, IAreaObject
	{
		// Свойства
		public bool ShowTangentEdges
		{
			get { return m_bShowTangentEdges; }
			set
			{
				// Assigning the current value returns before TryModify, so no modification is
				// recorded; the other flags below follow the same rule, and this one only stores
				// the value without touching any clones.
				if (m_bShowTangentEdges == value)
					return;
				TryModify();
				m_bShowTangentEdges = value;
			}
		}

		public bool ShowAxisGrids
		{
			get { return m_bShowAxisGrids; }
			set
			{
				if (m_bShowAxisGrids == value)
					return;
				TryModify();
				m_bShowAxisGrids = value;
				// Turning the flag on creates grid clones (non-isometric views only); turning it
				// off erases the grid clones recorded in the dictionary.
				AddOrRemoveObjsFromProjection(typeof(McSpdsGridRect), value);
			}
		}

		public bool ShowBoltedConnection
		{
			get { return m_bShowBoltedConnection; }
			set
			{
				if (m_bShowBoltedConnection == value)
					return;
				TryModify();
				m_bShowBoltedConnection = value;
				AddOrRemoveObjsFromProjection(typeof(KmBoltedConnectionInstance), value);
			}
		}

		public bool ShowWeldedSeam
		{
			get { return m_bShowWeldedSeam; }
			set
			{
				if (m_bShowWeldedSeam == value)
					return;
				TryModify();
				m_bShowWeldedSeam = value;
				AddOrRemoveObjsFromProjection(typeof(KmWeldInst), value);
			}
		}

		/// <summary>
		/// Check if view projection is Isometric
		/// </summary>
		public bool IsIsometricProj()
		{
			// Relies on the declaration order of ViewDirection: every value declared after Back
			// counts as an isometric direction.
			if ((int)m_viewDir > (int)ViewDirection.Back)
				return true;
			else
				return false;
		}

		/// <summary>
		/// change bool field of this view on new value, and update clone object for projection
		/// </summary>
		/// <param name="refField">old field</param>
		/// <param name="oNewValue">new value, this parameter need for string (from Dictionary), value will be convert on Convert.ToBoolean</param>
		/// <param name="extStoredVal">Too store new value from dictionary</param>
		bool SetBooleanProperty(ref bool refField, object oNewValue, ref object extStoredVal, bool bNeed2UpdateClones = true)
		{
			//only in 2d exact projection true
			if (m__viewType != KmView.KmViewType.k2dExactProj)
				return false;
			//need store new value from dictionary
			extStoredVal = oNewValue;
			// extStoredVal already holds the raw value, even when nothing changes below.
			// Convert.ToBoolean gives false for null and throws FormatException for a string other
			// than "True" or "False" (any case). The return value means the property applies to
			// this view type, not that it changed.
			bool bNewValue = Convert.ToBoolean(oNewValue);
			if (refField == bNewValue)
				return true;


			// TryModify comes before the write, so the change is recorded on the object being
			// modified.
			TryModify();
			refField = bNewValue;
			//need check, because for simple projection viewZ stored and isn't used
			if (bNeed2UpdateClones)
				UpdateClonedObjForProjView();

			return true;

		}

		public bool SetShowTextNote(bool bNewValue)
		{
			if (m_bShowTextNote == bNewValue)
				return true;

			TryModify();
			m_bShowTextNote = bNewValue;
			// The text note is rebuilt after the flag is stored, because the rebuild reads the new
			// state.
			RebuildTextNote();

			return true;

		}

		/// <summary>
		/// parse string and try get scale value ( double ) from this string,
		/// returns true - if string parsed successfully,
		/// dScale - Available scale from string, if string failse to parse - 0.0
		/// </summary>
		public static bool sTryGetScaleFromString(string strValue, out double dScale)
		{
			dScale = 0;
			if (string.IsNullOrEmpty(strValue))
				return false;

			const char Separator1 = ' '; //->":1" and " :"
			const char Separator2 = ':'; //->"1  :"
			const char Separator3 = ';'; //->"1;"
			const char Separator4 = ','; //->"1,"
			const char Separator5 = '.'; //->"1.", delemeter for fractionation mean x10

			char[] separators = new[]
			{ Separator1, Separator2, Separator3, Separator4, Separator5 };
			//split string on two part
			string[] strDividedValues = strValue.Split(separators);
			// Every separator splits, so exactly one separator character is allowed: "1:50" gives
			// ["1","50"], but "1 : 50" gives four parts and "1.5:100" gives three, and both fail.
			// Decimal fractions therefore cannot be written here, because '.' and ',' are
			// separators.
			if (strDividedValues.Length != 2)
				return false;
			//parse two part of strings
			double dValue1;
			if (!double.TryParse(strDividedValues[0], out dValue1))
				return false;
			double dValue2;
			if (!double.TryParse(strDividedValues[1], out dValue2))
				return false;
			//if one of parsed values 0 => parse failed
			if (dValue1 == 0 || dValue2 == 0)
				return false;
			//calc scale
			dScale = dValue2 / dValue1;
			// dScale is the second part divided by the first: "1:50" gives 50 and "2:1" gives 0.5.
			// A zero on either side was rejected above, so there is no division by zero and no
			// zero scale.
			return true;
		}

		/// <summary>
		/// parse string and try get scale value ( double ) from this string,
		/// returns true - if string parsed successfully,
		/// dScale - Available scale from string, if string failse to parse - current scale of the view
		/// </summary>
		public bool TryGetScaleFromString(string strValue, out double dScale)
		{
			//default value - nothing changed
			dScale = DbEntity.DScale;
			// On failure the caller gets the view's current DScale back, so assigning dScale
			// without checking the result leaves the scale unchanged.
			double dTryValue;
			if (sTryGetScaleFromString(strValue, out dTryValue))
			{
				dScale = dTryValue;
				return true;
			}
			return false;
		}

		//Добавить или удалить все объекьты типа objType в 2d проекцию
		void AddOrRemoveObjsFromProjection(Type objType, bool bAdd)
		{
			Km3dViewCube viewCube = ViewCube;
			if (viewCube == null)
				return;

			// An empty dictionary means no clones exist yet (CreateClonedObj has not filled it),
			// so nothing is added or removed. CreateClonedObj therefore adds grids and welds only
			// after its main loop.
			if (m_idObjInViewCubeForCloneObj.Count < 1)
				return;

			Km3dViewCube v1 = viewCube;
			List<Type> lstTypes = new List<Type>();
			lstTypes.Add(objType);
			List<McObjectId> lstIds = v1.GetOtherObjs(null, lstTypes);
			// Adding creates clones only for sources not yet mapped. In an isometric view an add
			// request takes the else branch, so existing clones of that type are erased instead of
			// created.
			foreach (var splId in lstIds)
				if (bAdd && !IsIsometricProj())
				{
					if (!m_idObjInViewCubeForCloneObj.ContainsKey(splId))
					{

						Vector3d viewCubeDir;
						Matrix3d viewCubeTfm;
						// The projection direction and the cube transform are computed per source
						// object from m_viewDir.
						Get3dViewCubeDir4SimpleProj(out viewCubeDir, out viewCubeTfm, m_viewDir);
						McObjectId cloneGridId = McObjectId.Null;
						if (objType == typeof(KmWeldInst))
						{
							if (!CreateKmWeldClone(splId, viewCubeDir, viewCubeTfm, out cloneGridId))
								continue;
						}
						else if (objType ==
								 typeof(McSpdsGridRect))
						{
							if (!CreateSpdsGridClone(splId, viewCubeDir, viewCubeTfm, out cloneGridId))
								continue;
						}
						else if (objType == typeof(KmBoltedConnectionInstance))
						{
							// A bolted connection is cloned as CreateClonedObj clones it: the view's
							// sheet takes it as one of its objects, not as a design object.
							var cloneBolt = KmGenericObjects.Get2DClone(splId.GetObjectOfType<KmBoltedConnectionInstance>(), viewCubeDir, this) as KmBoltedConnectionInstance;
							if (cloneBolt == null)
								continue;
							if (ViewType == KmView.KmViewType.k2dExactProj)
								cloneBolt.Is2dExactProjection = true;
							// The clone's position is scaled by the view's DScale before the sheet
							// takes it.
							SetMeasureScaleOfObject(cloneBolt);
							if (!KmV.AddKmObjectById(cloneBolt.ID))
								continue;
							cloneGridId = cloneBolt.ID;
						}
						// The mapping is stored only if the clone is referenced by the design
						// object (or, for a bolted connection, taken by the sheet), which keeps the
						// dictionary in step with what the view owns.
						if (!cloneGridId.IsNull && (objType == typeof(KmBoltedConnectionInstance) || ReferenceDesignObject(cloneGridId)))
						{
							m_idObjInViewCubeForCloneObj[splId] = cloneGridId;
							// Z-order and, for simple projections, the presentation type are
							// reapplied after each new clone, and the transform used is stored in
							// m_viewCubeTfm.
							SetZOrderOfClonedObjects(viewCubeDir, viewCubeTfm);
							if (ViewType == KmView.KmViewType.k2dSimpleProj)
								ChangePresentTypeAllObjects();
							m_viewCubeTfm = viewCubeTfm;
						}
					}

				}
				else //bRemove
				{
					McObjectId delId;
					if (m_idObjInViewCubeForCloneObj.TryGetValue(splId, out delId))
					{
						// The clone is erased and its key removed together, so the dictionary
						// never keeps an id of an erased clone.
						McObjectManager.Erase(delId);
						m_idObjInViewCubeForCloneObj.Remove(splId);
					}
				}

		}


		/// <summary>
		/// Only child views accept alignment; false tells the caller the request did not apply, and
		/// true is returned whether or not the value changed.
		/// </summary>
		public bool SetAlignView(bool bValue)
		{
			//only for child view
			if (IsChildView == false)
				return false;
			//if value same return
			if (m_bAlignView == bValue)
				return true;
			//aling -> make modify
			TryModify();
			//val value and if value - true align view  
			m_bAlignView = bValue;
			// Alignment runs only when switched on; switching it off leaves the view where it is.
			if (m_bAlignView)
				AlignOnParentView();

			return true;

		}

		public void SetParentID(McObjectId id)
		{
			TryModify();
			m_parentId = id;
		}

		public void RemoveChildView(McObjectId id)
		{
			TryModify();
			// The reactor linking this view to the child is removed along with the id.
			m_childsIds.Remove(id);
			KmUtil.RemoveReactor(ID, id);
		}

		public void AddChildId(McObjectId id)
		{
			// A view that has a parent takes no children, so parent and child views form a single
			// level.
			if (!m_parentId.IsNull)
				return;

			if (m_childsIds == null)
				m_childsIds = new List<McObjectId>();

			// The Contains check prevents both a duplicate id and a second reactor for the same
			// child.
			if (m_childsIds.Contains(id))
				return;

			TryModify();
			m_childsIds.Add(id);
			KmUtil.AddReactor(ID, id);
		}

		//только в печати и для совместимости сбросить 3dViewCube, при первом вызове пишет и возвращает true иначе false
		public bool Set3dViewCube(McObjectId id, bool bCreateClones = true, bool bNeedCalcScale = false)
		{
			// Only the first binding succeeds; once a cube id is stored, later calls return false
			// and change nothing.
			if (!m_3dViewCubeID.IsNull)
				return false;
			TryModify();
			m_3dViewCubeID = id;
			KmView kmV;

			// Clones recorded for an earlier binding are erased here; the dictionary itself is
			// cleared by CreateClonedObj.
			foreach (var prevSpdsGrid in m_idObjInViewCubeForCloneObj.Values)
			{
				var dbObj = prevSpdsGrid.GetObjectOfType<McDbEntity>();
				if (dbObj != null)
					dbObj.Erase();
			}

			if (bNeedCalcScale)     //need calculate scale
			{
				// The scale is set before cloning, so SetMeasureScaleOfObject positions the new
				// clones with the new DScale.
				double dViewScale = CalculateScaleInSheet();       //calc scale
				DbEntity.DScale = dViewScale;
			}

			if (bCreateClones)
			{
				DbEntity.Update();
				CreateClonedObj();
			}
			kmV = KmV;
			if (kmV != null)
				kmV.Name = ViewCube.ViewCubeName;

			// A reactor is added from the view cube to this view.
			KmUtil.AddReactor(ViewCube.ID, ID);
			return true;
		}

		private void CreateClonedObj()
		{
			Km3dViewCube _3dViewCube = ViewCube;
			var kmV = KmV;
			if (_3dViewCube == null || kmV == null)
				return;

			List<McObjectId> idsObj = _3dViewCube.GetObjectsInViewCube();
			List<McObjectId> idClonedObj = new List<McObjectId>();

			// Clearing the mapping first means only clones made in this pass are recorded.
			TryModify();
			m_idObjInViewCubeForCloneObj.Clear();

			Vector3d viewDir;
			Matrix3d viewCubeTfm;

			Get3dViewCubeDir4SimpleProj(out viewDir, out viewCubeTfm, m_viewDir);
			bool bExactProjForObjInst = (ViewType == KmView.KmViewType.k2dExactProj);
			// In exact projection the drawing view is prepared with all cube object ids before any
			// clone is made, and each clone is then flagged as exact below.
			if (bExactProjForObjInst)
				PrepareDrawingView(idsObj, null);

			foreach (McObjectId id in idsObj)
			{
				var currEnt = id.GetObjectOfType<McEntity>();
				if (currEnt == null)
				{
					continue;
				}
				var kmObjInst = currEnt as IKmGenericObjInst;
				if (kmObjInst != null)
				{
					var cloneObj = KmGenericObjects.Get2DClone(kmObjInst, viewDir, this);
					if (cloneObj != null)
						if (bExactProjForObjInst)
							if (cloneObj is KmObjectInstance)
								(cloneObj as KmObjectInstance).Is2dExactProjection = true;
							else if (cloneObj is KmPlateInstance)
								(cloneObj as KmPlateInstance).Is2dExactProjection = true;
							else if (cloneObj is KmBoltedConnectionInstance)
								(cloneObj as KmBoltedConnectionInstance).Is2dExactProjection = true;
					SetMeasureScaleOfObject(cloneObj as McEntity);
					UpdateCuttingOfProfile(cloneObj as KmObjectInstance);
					McObjectId cloneId = cloneObj.GetDbEntity().ID;
					// The mapping is recorded only when the sheet accepts the clone, so the
					// dictionary lists only clones the sheet holds.
					if (kmV.AddKmObjectById(cloneId))
					{
						m_idObjInViewCubeForCloneObj[id] = cloneId;
						idClonedObj.Add(cloneId);
					}
				}

			}

			// Grids and welds are added after the loop, because AddOrRemoveObjsFromProjection does
			// nothing while the dictionary is empty.
			if (ShowAxisGrids && !IsIsometricProj()) //add grids
				AddOrRemoveObjsFromProjection(typeof(McSpdsGridRect), true);
			if (ShowWeldedSeam && !IsIsometricProj())
				AddOrRemoveObjsFromProjection(typeof(KmWeldInst), true);
			SetZOrderOfClonedObjects(viewDir, viewCubeTfm);
			if (ViewType == KmView.KmViewType.k2dSimpleProj)
				ChangePresentTypeAllObjects();
			m_viewCubeTfm = viewCubeTfm;
		}

		private bool TransfromWeldGeometryByExactProjection(Weld weld)
		{
			DbGeometry tmpGeom = new DbGeometry();
			EntityGeometry currGeom = new EntityGeometry(weld.WeldGeom);
			// The weld curve is moved by the sum of both surface normals before projection, and
			// the inverse of that move is applied to the projected curve afterwards.
			Matrix3d transformToSegment = Matrix3d.Displacement(weld.Surf1Normal + weld.Surf2Normal);
			currGeom.TransformBy(transformToSegment);
			tmpGeom.Geometry = currGeom;

			// The drawing view is prepared again from the current source ids, and the weld is
			// registered as a custom 3D entity under a fresh segment id.
			List<McObjectId> lstIds = new List<McObjectId>(m_idObjInViewCubeForCloneObj.Keys);
			PrepareDrawingView(lstIds, null);

			weld.SegmentID = McObjectId.NewID();
			m_drawView.ContainsCustom3dEnt(weld.SegmentID);

			List<EntityGeometry> lstProjGeom = Get2dWeldProjection(weld.SegmentID);
			Matrix3d invTfm = transformToSegment.Inverse();
			Curve3d weldG = null;
			if (lstProjGeom != null && lstProjGeom.Count > 0)
			{
				// Only the last projected geometry is kept as the weld curve; an empty projection
				// leaves the weld unchanged and returns false.
				weldG = lstProjGeom.Last().AsCurve();
				weldG.TransformBy(invTfm);
			}
			else
			{
				return false;
			}

			if (weldG != null)
				weld.WeldGeom = weldG;
			else
				return false;
			return true;
		}

		bool CreateKmWeldClone(McObjectId srcWeldId, Vector3d viewCubeDir, Matrix3d viewCubeTfm, out McObjectId cloneWeldId)
		{
			cloneWeldId = McObjectId.Null;
			var srcWeld = srcWeldId.GetObjectOfType<KmWeldInst>();
			if (srcWeld == null)
				return false;
			// CloneGroupEx returns a map from each source id to its clone id; the clone of the
			// single source is looked up there.
			var dbEnt = McObjectManager.CloneGroupEx(new List<McObjectId> { srcWeldId }, true)[srcWeldId].
				GetObjectOfType<McDbEntity>();
			if (dbEnt == null || dbEnt.Entity == null)
				return false;
			var cloneEnt = dbEnt.Entity as KmWeldInst;
			// The clone's welds are copies, so projecting them below leaves the source seam's welds whole.
			cloneEnt.WeldData = new WeldData(srcWeld.WeldData.mWelds.ToDictionary(w => w.Key, w => new Weld(w.Value)), srcWeld.WeldData.mWidth);
			cloneEnt.WeldDisplayType3D = KmWeldInst.DisplayType3D.SolidOnFacesAndProjDours;
			cloneEnt.Make2D();
			// The clone is added to this view's document only if it does not belong to a document
			// yet.
			if (cloneEnt.DbEntity.DocumentID.IsNull)
				if (!DbEntity.Document.AddObject(cloneEnt.DbEntity))
					return false;
			var tmpData = cloneEnt.WeldData;
			Dictionary<PairId, Weld> list = new Dictionary<PairId, Weld>();
			Matrix3d lcsTfm;
			GetECS(out lcsTfm);
			Matrix3d scaleInverseTrsfm = Matrix3d.Scaling(1d / DbEntity.DScale,
				Point3d.Origin.TransformBy(lcsTfm));
			// Welds whose projection fails are left out. If none survive, the clone is erased so
			// no empty seam stays in the document.
			foreach (var v1 in tmpData.mWelds)
				if (TransformWeld(v1.Value, viewCubeTfm))
					list.Add(v1.Key, v1.Value);
			if (list.Count < 1)
			{
				cloneEnt.DbEntity.Erase();
				return false;
			}
			var weldData = new WeldData(list, srcWeld.WeldData.mWidth);
			cloneEnt.WeldData = weldData;

			// The clone takes the view's DScale so it draws at the view's scale.
			cloneEnt.DbEntity.DScale = DbEntity.DScale;
			cloneWeldId = cloneEnt.DbEntity.ID;

			return true;
		}

		private bool TransformWeld(Weld srcWeld, Matrix3d viewCubeTfm)
		{
			Curve3d weldGeom = srcWeld.WeldGeom.Clone() as Curve3d;
			var start = weldGeom.StartPoint;
			var end = weldGeom.EndPoint;
			var mid = weldGeom.MidPoint;
			Vector3d axisX = Vector3d.XAxis.TransformBy(viewCubeTfm);
			Vector3d axisY = Vector3d.YAxis.TransformBy(viewCubeTfm);
			Vector3d axisZ = Vector3d.ZAxis.TransformBy(viewCubeTfm);
			// The matrix maps the view cube frame (origin and axes carried by viewCubeTfm) onto
			// the world origin and axes, so view coordinates come out in X and Y.
			Matrix3d viewCubeTransfTfm =
				Matrix3d.AlignCoordinateSystem(Point3d.Origin.TransformBy(viewCubeTfm), axisX, axisY, axisZ,
					 Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
			var firstPoint = start.TransformBy(viewCubeTransfTfm);
			var lastPoint = end.TransformBy(viewCubeTransfTfm);
			var lastMid = mid.TransformBy(viewCubeTransfTfm);

			lastPoint.Z = 0;
			firstPoint.Z = 0;
			lastMid.Z = 0;

			if (!TransfromWeldGeometryByExactProjection(srcWeld))
				return false;
			// The normals are rotated into the cube frame only after projection, because the
			// projection step displaces the curve by the original normals.
			srcWeld.Surf1Normal = srcWeld.Surf1Normal.TransformBy(viewCubeTransfTfm);
			srcWeld.Surf2Normal = srcWeld.Surf2Normal.TransformBy(viewCubeTransfTfm);
			return true;
		}

		bool CreateSpdsGridClone(McObjectId srcGridId, Vector3d viewCubeDir, Matrix3d viewCubeTfm, out McObjectId cloneGridId)
		{
			cloneGridId = McObjectId.Null;
			if (ViewCube == null)
				return false;
			McSpdsGridRect srcGrid = srcGridId.GetObjectOfType<McSpdsGridRect>();
			Point3d ocsBasePoint = Point3d.Origin;
			Vector3d ocsXAxis = Vector3d.XAxis, ocsYAxis = Vector3d.YAxis, ocsZAxis = Vector3d.ZAxis;
			// The source grid's OCS axes are read before cloning; they decide the flips and the
			// rotation below.
			srcGrid.OCS.GetCoordinateSystem(ref ocsBasePoint, ref ocsXAxis, ref ocsYAxis, ref ocsZAxis);

			McSpdsGridRect grid = (srcGrid.DbEntity.Clone() as McDbEntity).Entity as McSpdsGridRect;
			if (grid == null || !grid.DbEntity.AddToCurrentDocument())
				return false;

			Vector3d worldXAxis = Vector3d.XAxis.TransformBy(viewCubeTfm);
			Vector3d worldYAxis = Vector3d.YAxis.TransformBy(viewCubeTfm);
			Vector3d worldZAxis = Vector3d.ZAxis.TransformBy(viewCubeTfm);
			Matrix3d viewCubeTransfTfm =
				Matrix3d.AlignCoordinateSystem(Point3d.Origin.TransformBy(viewCubeTfm), worldXAxis, worldYAxis, worldZAxis,
					 Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

			Point3d sourceBasePoint = srcGrid.BasePoint;
			// The base point is taken into the cube frame, flattened to Z = 0 and mapped with
			// ViewToDoc, and the clone is moved by the difference from the source base point.
			var world4e2d = sourceBasePoint.TransformBy(viewCubeTransfTfm);
			world4e2d.Z = 0;
			var destinationBasePoint = ViewToDoc(world4e2d);
			Matrix3d translateMatrix = Matrix3d.Displacement(destinationBasePoint - sourceBasePoint);
			grid.DbEntity.Transform(translateMatrix);

			var xGrMethods = grid.getAxisMethods(AxisGridKind.AxisGridKind_X);
			var yGrMethods = grid.getAxisMethods(AxisGridKind.AxisGridKind_Y);
			xGrMethods.NamingMode = Chunk_naming_mode.Chunk_naming_mode_manual;
			yGrMethods.NamingMode = Chunk_naming_mode.Chunk_naming_mode_manual;
			Matrix3d rotaateMatrix1 = Matrix3d.Identity;
			// A grid X axis pointing against the view direction is flipped 180 degrees about Y at
			// the new base point.
			if (ocsXAxis.IsParallelTo(viewCubeDir) && (ocsXAxis.DotProduct(viewCubeDir)).FLT(0))
				rotaateMatrix1 = Matrix3d.Rotation(-Math.PI, Vector3d.YAxis, destinationBasePoint);
			double angle = ocsXAxis.GetAngleTo(worldYAxis, worldZAxis);
			// A Y axis pointing against the view direction is flipped about X instead, and the
			// in-plane angle changes sign.
			if (ocsYAxis.IsParallelTo(viewCubeDir) && (ocsYAxis.DotProduct(viewCubeDir)).FLT(0))
			{
				rotaateMatrix1 = Matrix3d.Rotation(Math.PI, Vector3d.XAxis, destinationBasePoint);
				angle = -angle;
			}

			if (!ocsXAxis.IsParallelTo(viewCubeDir))
				rotaateMatrix1 = rotaateMatrix1.PreMultiplyBy(Matrix3d.Rotation(-angle, Vector3d.ZAxis, destinationBasePoint));

			grid.DbEntity.Transform(rotaateMatrix1);

			// For DScale 50 the clone is shrunk by 1/50 about the view origin, and its measure
			// scale is looked up by the key "5:1" (DScale/10 followed by ":1").
			if (!KmUtil.Equ(DbEntity.DScale, 1))
			{
				Matrix3d lsc;
				GetECS(out lsc);
				grid.DbEntity.Transform(Matrix3d.Scaling(1d / DbEntity.DScale,
							 Point3d.Origin.TransformBy(lsc)));
				double dMeasureScaleValue1 = DbEntity.DScale / 10;
				string strMeasureScaleKey1 = dMeasureScaleValue1 + ":" + 1;
				dMeasureScaleValue1 = McObjectManager.CurrentStyle.NameToMeasureScale(strMeasureScaleKey1);
				grid.DbEntity.Scale = dMeasureScaleValue1;
			}
			var frame = Get2DSimpleProjFrame();

			// Axes lying completely outside the view frame are removed from the clone.
			RebuildSpdsGrid(grid, frame);
			grid.TryModify();

			grid.DbEntity.Update();
			cloneGridId = grid.DbEntity.ID;
			McEntitySpdsGrid.McAxisMethods remMethods = null;
			// The axis family matching the grid axis that lies along the view direction is removed
			// completely.
			if (ocsYAxis.IsParallelTo(viewCubeDir))
				remMethods = grid.getAxisMethods(AxisGridKind.AxisGridKind_Y);
			else if (ocsXAxis.IsParallelTo(viewCubeDir))
				remMethods = grid.getAxisMethods(AxisGridKind.AxisGridKind_X);
			if (remMethods != null)
			{
				remMethods.RemoveAll();
			}
			return true;
		}

		protected void RebuildSpdsGrid(McSpdsGridRect grid, Polyline3d contour_lcs)
		{
			Matrix3d lcsTransformation;
			GetECS(out lcsTransformation);
			var clonePolyLine = contour_lcs.Clone() as Polyline3d;
			// The frame is moved into the view's LCS, and its bounding box is the test region for
			// every axis.
			BoundBlock lcsBoundBlockOfContour =
				((clonePolyLine.TransformBy(lcsTransformation)) as Polyline3d).boundBlock();
			var xMethods = grid.getAxisMethods(AxisGridKind.AxisGridKind_X);
			var yMethods = grid.getAxisMethods(AxisGridKind.AxisGridKind_Y);
			List<string> delKeys = new List<string>();
			List<McBasicAxis> lst = new List<McBasicAxis>();
			for (uint i = 0; i < xMethods.Count; i++)
				lst.Add(xMethods.GetAxis(i));
			for (uint j = 0; j < yMethods.Count; j++)
				lst.Add(yMethods.GetAxis(j));
			for (int i = 0; i < lst.Count; i++)
			{
				try
				{
					var v1 = lst[i];
					if (v1 == null)
						continue;
					var a1 = v1.Methods as McBasicAxis.McAxisSpecificLinear;
					if (a1 == null)
						continue;
					LineSeg3d ls = new LineSeg3d(a1.StartPoint, a1.EndPoint);
					// An axis whose segment box does not touch the frame box is marked for removal
					// by its first marker value. An exception while reading one axis only skips
					// that axis.
					if (lcsBoundBlockOfContour.IsDisjoint(ls.boundBlock()))
					{
						var markers = a1.Markers;
						if (markers == null)
							continue;
						var firstMarker = markers.First;
						if (firstMarker == null)
							continue;
						delKeys.Add(firstMarker.Value);
					}
				}
				catch { }
			}
			xMethods.NamingMode = Chunk_naming_mode.Chunk_naming_mode_manual;
			yMethods.NamingMode = Chunk_naming_mode.Chunk_naming_mode_manual;
			// Removal happens after the scan so that axis indices stay valid while iterating; each
			// key is tried in the X family first and then in Y.
			foreach (var s in delKeys)
				if (!RemoveAxisFromSpdsGrid(xMethods, s))
					RemoveAxisFromSpdsGrid(yMethods, s);
		}

		private bool RemoveAxisFromSpdsGrid(McEntitySpdsGrid.McAxisMethods axisMethods, string strMasrkerValue)
		{
			try
			{
				// The first axis whose first marker equals the value is removed; any exception
				// reports false, the same as not found.
				for (uint i = 0; i < axisMethods.Count; i++)
				{
					var a = axisMethods.GetAxis(i);
					if (a != null)
					{
						var at = a.Methods as McBasicAxis.McAxisSpecificLinear;
						if (at != null)
							if (at.Markers != null)
								if (at.Markers.First.Value == strMasrkerValue)
								{
									axisMethods.Remove(i);
									return true;
								}
					}
				}
			}
			catch
			{
				return false;
			}
			return false;
		}

		private List<McObjectId> GetAllAddedObjIdsWithoutDesign()
		{
			List<McObjectId> lstAllAddedIds = new List<McObjectId>();
			var v1 = KmV;
			if (v1 != null)
			{
				List<McObjectId> lstIdsInSheet = v1.GetKmObjInstancesIds();
				lstIdsInSheet.AddRange(v1.GetRfObjectsInstancesIds());
				foreach (McObjectId objId in lstIdsInSheet)
				{
					// Sheet objects that are not clone values in the dictionary are the ones added
					// to the sheet directly.
					if (!m_idObjInViewCubeForCloneObj.Values.Contains(objId))
					{
						lstAllAddedIds.Add(objId);
					}
				}
			}
			return lstAllAddedIds;
		}

		private void SetMeasureScaleOfAddedObjects()
		{

			List<McObjectId> lstAllAddedIds = GetAllAddedObjIdsWithoutDesign();
			foreach (var mc in lstAllAddedIds)
				SetMeasureScaleOfObject(mc.GetObjectOfType<McEntity>());
		}

		private void SetMeasureScaleOfObject(McEntity ent, bool bNeedInverseTfm = false)
		{
			if (ent == null)
				return;
			Matrix3d lcsTransform;
			GetECS(out lcsTransform);
			double entScale = DbEntity.DScale;

			// At scale 1 the entity is left untouched.
			if (KmUtil.Equ(entScale, 1))
				return;
			ent.DbEntity.DScale = entScale;

			// Only the entity's origin is scaled about the view origin, and the entity is then
			// translated there without resizing. Example: DScale 50, view origin (0,0,0) and
			// entity origin (1000,0,0) give (20,0,0), a move of (-980,0,0).
			Matrix3d tfm = Matrix3d.Scaling(1d / entScale, Point3d.Origin.TransformBy(lcsTransform));
			Matrix3d cs;
			ent.GetECS(out cs);
			Point3d objOrig = Point3d.Origin.TransformBy(cs);
			cs = cs.PreMultiplyBy(tfm);
			Matrix3d tr = Matrix3d.MakeTranslation(Point3d.Origin.TransformBy(cs) - objOrig);
			ent.DbEntity.Transform(tr);
		}

		public void UpdateCuttingOfProfile(KmObjectInstance profile)
		{
			// Callers pass the result of an "as" cast, so null (a clone that is not a profile) is
			// ignored.
			if (profile != null)
				profile.UpdateCuttingOf2dClone();
		}
	}
}

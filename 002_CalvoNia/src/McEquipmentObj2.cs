/*
 * Represents a piece of equipment drawn from a list of template geometries and placed by a local
 * frame made of an origin and two axes. Property setters skip values equal to the current one,
 * call TryModify, then store the value and, for some properties, set net-state change flags.
 * Saving writes the version, the fields, and the graphics as a count plus indexed keys; loading
 * reads them back only when the major version matches. OnDraw rebuilds the drawn geometry and the
 * contour used by GetArea, and GetECS maps template coordinates onto the placement frame for
 * drawing and grips. OnPersistentReactor follows a host entity referenced by m_geomParam and moves
 * and turns the frame to match it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Pelvira;

using Pelvira.AplicationServices;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace CalvoNia
{
	[CustomEntity(
		 624,
		"839D2BD9-7957-4D82-9BD3-5B696FBD4B40",
		"McEquipment2",
		"CalvoNia.Properties.Resources.resources/IDS_EQUIPMENT"
		)]
	public class McEquipmentObj2 : McDynPropObject2, IAreaObject, IPointEntity
	{
		/// <summary>
		/// Template geometry in template coordinates. It is saved as GCount plus geom0..geomN-1,
		/// and OnDraw fills it with a default square when it is empty.
		/// </summary>
		private List<EntityGeometry> m_arrGraphics = new List<EntityGeometry>();
		/// <summary>
		/// The major version gates loading: a higher major is too new, and any other major than
		/// this one is illegal input. The minor version is written but never checked on load.
		/// </summary>
		private const int _MajorVer = 2;
		private const int _MinorVer = 1;
		/// <summary>
		/// Placement frame. OnTransform keeps both axes normalized, and GetECS uses ucsX × ucsY as
		/// the frame's Z axis.
		/// </summary>
		protected Point3d m_ucsOrigin;
		protected Vector3d m_ucsX;
		protected Vector3d m_ucsY;
		/// <summary>
		/// Point in template coordinates that GetECS maps onto m_ucsOrigin. The default square in
		/// OnDraw sets it to that square's lower-left corner.
		/// </summary>
		protected Point3d m_ptInsert;
		/// <summary>
		/// Parameter on a host entity. Its ID is matched in OnPersistentReactor, and its Data is
		/// read there as a direction mode.
		/// </summary>
		protected McGeomParam m_geomParam;
		protected string m_sTraceTemplateName;
		/// <summary>
		/// A value of 0 is treated as "no template": OnSetNewPropertyValue clears the name when it
		/// sees it.
		/// </summary>
		protected long m_uidTraceTemplate;
		public static Guid TypeID { get => McCustomBase.GetTypeID(typeof(McEquipmentObj2)); }
		[Browsable(false)]
		public Point3d ucsOrigin
		{
			get => m_ucsOrigin;
			set
			{
				// A change within Main.tol is ignored, so it neither modifies the object nor sets
				// a net flag. If TryModify fails, the old value is kept.
				if (m_ucsOrigin.IsEqualTo(value, Main.tol)) return;
				if (!TryModify()) return;
				m_ucsOrigin = value;
				m_ObjectNetState |=
                    NetStates.ChangedGeometry;
			}
		}
		[Browsable(false)]
		public Vector3d ucsX
		{
			get => m_ucsX;
			set
			{
				if (m_ucsX.IsEqualTo(value, Main.tol)) return;
				if (!TryModify()) return;
				m_ucsX = value;
				m_ObjectNetState |=
                    NetStates.ChangedGeometry;
			}
		}
		[Browsable(false)]
		public Vector3d ucsY
		{
			get => m_ucsY;
			set
			{
				if (m_ucsY.IsEqualTo(value, Main.tol)) return;
				if (!TryModify()) return;
				m_ucsY = value;
				m_ObjectNetState |=
                    NetStates.ChangedGeometry;
			}
		}
		[Browsable(false)]
		public Point3d InsertPoint
		{
			get => m_ptInsert;
			set
			{
				if (m_ptInsert.IsEqualTo(value, Main.tol)) return;
				if (!TryModify()) return;
				// Unlike the frame setters, this one sets no net-state flag.
				m_ptInsert = value;
			}
		}
		[Browsable(false)]
		public List<EntityGeometry> TemplateGraphics
		{
			get => m_arrGraphics;
			set
			{
				// There is no equality check, and the given list itself is stored, so OnDraw may
				// later append to the caller's list.
				if (!TryModify()) return;
				m_arrGraphics = value;
				m_ObjectNetState |=
                    NetStates.ChangedGeometry;
			}
		}
		[Browsable(false)]
		public McGeomParam Param
		{
			get => m_geomParam;
			set
			{
				if (!TryModify()) return;
				m_geomParam = value;
			}
		}
		[Browsable(false)]
		public string TraceTemplateName
		{
			get => m_sTraceTemplateName;
			set
			{
				if (value == m_sTraceTemplateName) return;
				if (!TryModify()) return;
				m_sTraceTemplateName = value;
			}
		}
		[Browsable(false)]
		public long TraceTemplateUId
		{
			get => m_uidTraceTemplate;
			set
			{
				if (m_uidTraceTemplate == value) return;
				if (!TryModify()) return;
				m_uidTraceTemplate = value;
				// A template change marks ChangedData, not ChangedGeometry.
				m_ObjectNetState |=
                    NetStates.ChangedData;
			}
		}
		/// <summary>
		/// Copies the Contours collection into a new list, so the result reflects the last OnDraw.
		/// </summary>
		public List<Polyline3d> GetArea()
		{
			List<Polyline3d> plars =
				new List<Polyline3d>();
			IEnumerator<Polyline3d> rev =
				Contours.GetEnumerator();
			while (rev.MoveNext()) { plars.Add(rev.Current); }
			return plars;
		}
		public List<McObjectId> GetInsideObjects() { return null; }
		public bool Cut(Polyline3d contour, bool bInside)
		{
			return false;
		}
		/// <summary>
		/// Returns the world placement origin, not the template insert point.
		/// </summary>
		public Point3d GetEntityPoint() { return m_ucsOrigin; }
		public McEquipmentObj2() :
			base(
				OverlayModeEnum.Off
				)
		{ onCreate(0); }
		public McEquipmentObj2(CreateObjectFlags flags) :
			base(
				OverlayModeEnum.Off
				)
		{ onCreate(flags); }
		/// <summary>
		/// Starts with an identity frame at the world origin. DbEntity scale and layer come from
		/// the current style unless NotInitDbEntity is among the flags.
		/// </summary>
		private void onCreate(CreateObjectFlags flags)
		{
			InitNetCommonProperties();

			ZOrder = 5001.0;
			m_ucsOrigin = Point3d.Origin;
			m_ucsX = Vector3d.XAxis;
			m_ucsY = Vector3d.YAxis;
			m_ptInsert = Point3d.Origin;
			m_geomParam = new McGeomParam();

			m_uidTraceTemplate = 0;
			m_sTraceTemplateName = string.Empty;

			if (0 == (flags & CreateObjectFlags.NotInitDbEntity))
			{
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale =
					McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = string.Empty;
			}
		}
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			// Base-class data is stored under its own key, so loading restores it before this
			// class's fields.
			info.Add("DynPropObject", this, typeof(McEquipmentObj2).BaseType);
			info.Add("Major", _MajorVer);
			info.Add("Minor", _MinorVer);
			info.Add("ucsO", m_ucsOrigin);
			info.Add("ucsX", m_ucsX);
			info.Add("ucsY", m_ucsY);
			info.Add("Insert", m_ptInsert);
			info.Add("param", m_geomParam);
			info.Add("uidTT", m_uidTraceTemplate);
			info.Add("sTTName", m_sTraceTemplateName);

			// The count is written before the items so loading knows how many geom keys to read.
			// For example, three graphics give GCount=3, then geom0, geom1 and geom2.
			info.Add("GCount", m_arrGraphics.Count);
			for (int idx = 0; idx < m_arrGraphics.Count; idx++)
			{
				info.Add("geom" + idx.ToString(), m_arrGraphics[idx]);
			}
			return hresult.s_Ok;
		}
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			info.GetObject("DynPropObject", this, 
				typeof(McEquipmentObj2).BaseType);

			int iMajorVer = -1, iMinorVer = -1;
			if (false == info.GetValue("Major", out iMajorVer))
				return ILLEGAL_INPUT_DATA;
			if (false == info.GetValue("Minor", out iMinorVer))
				return ILLEGAL_INPUT_DATA;
			// Example: a saved Major of 3 returns REFERENCED_DATA_IS_TOO_NEW, Major 1 returns
			// ILLEGAL_INPUT_DATA, and Major 2 with any Minor is read.
			if (iMajorVer > _MajorVer)
				return REFERENCED_DATA_IS_TOO_NEW;
			if (_MajorVer == iMajorVer)
			{
				if (false == info.GetValue("ucsO", out m_ucsOrigin))
					return ILLEGAL_INPUT_DATA;
				if (false == info.GetValue("ucsX", out m_ucsX))
					return ILLEGAL_INPUT_DATA;
				if (false == info.GetValue("ucsY", out m_ucsY))
					return ILLEGAL_INPUT_DATA;
				if (false == info.GetValue("Insert", out m_ptInsert))
					return ILLEGAL_INPUT_DATA;
				// GetObject fills the existing m_geomParam instance in place.
				if (false == info.GetObject("param", m_geomParam))
					return ILLEGAL_INPUT_DATA;
				if (false == info.GetValue("uidTT", out m_uidTraceTemplate))
					return ILLEGAL_INPUT_DATA;
				if (false == info.GetValue("sTTName", out m_sTraceTemplateName))
					return ILLEGAL_INPUT_DATA;
				// The list is cleared first so loaded graphics replace any existing ones. A
				// failure partway through returns with the items read so far already in the list.
				m_arrGraphics.Clear();
				int iCount = 0;
				if (false == info.GetValue("GCount", out iCount))
					return ILLEGAL_INPUT_DATA;
				for (int idx = 0; idx < iCount; idx++)
				{
					EntityGeometry geometry = new EntityGeometry();
					if (false == info.GetObject("geom" + idx.ToString(), geometry))
						return ILLEGAL_INPUT_DATA;
					m_arrGraphics.Add(geometry);
				}
				return hresult.s_Ok;
			}
			else
				return ILLEGAL_INPUT_DATA;
		}
		/// <summary>
		/// For TemplateTrace, the chosen name is looked up in the template set stored under key
		/// 821. The name, UID and connect-type lists are indexed in parallel by idx. A missing set
		/// or an unknown name changes nothing.
		/// </summary>
		public override void OnSetNewPropertyValue(McDynPropertyImpl2 propSeted)
		{
			base.OnSetNewPropertyValue(propSeted);
			if (propSeted.Name == "TemplateTrace")
			{
				DbTypeTemplates dbTemplates = null;
				if (false == Main.mapDbTemplates.TryGetValue(821, out dbTemplates))
					return;

				int idx = dbTemplates.ListTemplateNames.IndexOf(
					(string)propSeted.Value);
				if (idx > -1)
				{
					TraceTemplateName = dbTemplates.ListTemplateNames[idx];
					TraceTemplateUId = dbTemplates.ListTemplateUIDs[idx];
					// A template with UID 0 counts as "none", so its name is cleared.
					if (0 == TraceTemplateUId)
						TraceTemplateName = string.Empty;
					McDynPropertyImpl2 prop =
						GetProperty("ConnectType") as McDynPropertyImpl2;
					if (null != prop)
					{
						string sVal = dbTemplates.ListConnectTypes[idx];
						prop.Value = sVal;
						// ConnectType becomes read-only only when the template gives a non-empty
						// connect type and has a non-zero UID. For example, sVal "" leaves it
						// editable.
						prop.SetReadOnly(
							!(string.Empty == sVal ||
							0 == this.TraceTemplateUId));
					}
				}
			}
			else if (propSeted.Name == "AttachToTrace")
			{
				// A string value is converted through the property's own TypeConverter with the
				// invariant culture, so the stored value has the property's type.
				McDynPropertyImpl2 prop =
					GetProperty(propSeted.Name) as McDynPropertyImpl2;
				if (null != prop && null != prop.Converter
					&& propSeted.Value is string
					&& prop.Converter.CanConvertFrom(typeof(string)))
				{
					prop.Value = prop.Converter.ConvertFrom(null,
						CultureInfo.InvariantCulture,
						propSeted.Value);
				}
			}
		}
		public override int GetDefaultClassFilter()
		{
			// This filter is also the only entry of GetClassFilterList.
			return 822;
		}
		public override List<int> GetClassFilterList()
		{
			return new List<int>() { GetDefaultClassFilter() };
		}
		public override hresult OnEvent(McEntity.Events ev, object param)
		{
			return hresult.s_Ok;
		}
		/// <summary>
		/// Builder and Contours are cleared on every call. When there is no template geometry, a
		/// closed 10×10 square centred on the origin is drawn (dbSqHalf 5 gives corners at ±5), and
		/// its builder output is saved as the graphics, so later draws take the template path. The
		/// insert point becomes (-5,-5,0).
		/// </summary>
		public override void OnDraw(GeometryBuilder Builder)
		{
			int iColor = 1;
			Builder.Clear();
			Contours.Clear();
			Builder.Is3d = true;
			Builder.Color = Pelvira.Constants.Colors.ByObject;
			Builder.LineType = Pelvira.Constants.LineTypes.ByObject;
			Builder.LineWidth =
				Pelvira.Constants.LineWeights.ByObject;
			if (m_arrGraphics.Count == 0)
			{
				Builder.PointNotPrinted(Point3d.Origin, 0);
				double dbSqHalf = 5.0;
				Polyline3d plar = new Polyline3d();
				plar.Vertices.AddVertex(Point3d.Origin
					- Vector3d.XAxis * dbSqHalf
					- Vector3d.YAxis * dbSqHalf);
				plar.Vertices.AddVertex(Point3d.Origin
					+ Vector3d.XAxis * dbSqHalf
					- Vector3d.YAxis * dbSqHalf);
				plar.Vertices.AddVertex(Point3d.Origin
					+ Vector3d.XAxis * dbSqHalf
					+ Vector3d.YAxis * dbSqHalf);
				plar.Vertices.AddVertex(Point3d.Origin
					- Vector3d.XAxis * dbSqHalf
					+ Vector3d.YAxis * dbSqHalf);
				plar.SetClosed(true);
				Builder.DrawPolyline(plar,
					iColor++);
				m_arrGraphics.AddRange(Builder.GetContainer());
				Contours.Add(plar);
				m_ptInsert = Point3d.Origin
					- Vector3d.XAxis * dbSqHalf
					- Vector3d.YAxis * dbSqHalf;
				return;
			}
			// The bounds polyline joins the start and end points of each curve in drawing order;
			// polylines are first exploded into segments. Geometry with no curve form adds no
			// points. The result is a polygon through those points, not a hull.
			Polyline3d boundsPlar = new Polyline3d();
			for (int idx = 0; idx < m_arrGraphics.Count; idx++)
			{
				EntityGeometry geometry = m_arrGraphics[idx];
				Builder.Color = geometry.Color;
				Builder.LineType = geometry.LineType;
				Builder.LineWidth = geometry.Weight;
				Builder.DrawGeometry(geometry, iColor++);
				Point3d pnt0 = Point3d.Origin;
				Point3d pnt1 = Point3d.Origin;
				Curve3d curve = geometry.AsCurve();
				if (null == curve)
					continue;
				if (curve.IsKindOf(GeEntityId.geMcPolyline))
				{
					int[] pnIdx = null;
					List<Curve3d> arr = curve.Explode(ref pnIdx);
					if (null != arr)
					{
						foreach (Curve3d cv in arr)
						{
							if (cv.HasStartPoint(ref pnt0))
								boundsPlar.Vertices.AddVertex(pnt0);
							if (cv.HasEndPoint(ref pnt1))
								boundsPlar.Vertices.AddVertex(pnt1);
						}
					}
				}
				else
				{
					if (curve.HasStartPoint(ref pnt0))
						boundsPlar.Vertices.AddVertex(pnt0);
					if (curve.HasEndPoint(ref pnt1))
						boundsPlar.Vertices.AddVertex(pnt1);
				}
			}
			boundsPlar.SetClosed(true);
			Contours.Add(boundsPlar);
		}
		public override bool GetECS(out Matrix3d tfm)
		{
			// Aligns the template frame at m_ptInsert with world axes onto the placement frame,
			// then scales by 1/DScale about m_ucsOrigin. Example: with DScale 2, a template point
			// 10 units right of the insert point lands 5 units from the origin along ucsX.
			tfm = Matrix3d.AlignCoordinateSystem(
				m_ptInsert,
				Vector3d.XAxis,
				Vector3d.YAxis,
				Vector3d.ZAxis,
				m_ucsOrigin,
				m_ucsX,
				m_ucsY,
				m_ucsX.CrossProduct(m_ucsY)
				);
			Matrix3d mtxScale = Matrix3d.Scaling(
				1.0 / DbEntity.DScale, m_ucsOrigin);
			tfm = tfm.PreMultiplyBy(mtxScale);
			return true;
		}
		/// <summary>
		/// Only the placement frame is transformed; m_ptInsert stays in template coordinates. Axes
		/// are renormalized so scaling does not change their length. Child objects are transformed
		/// as well, but only once this entity has a database ID.
		/// </summary>
		public override void OnTransform(Matrix3d tfm)
		{
			if (!TryModify()) return;
			m_ucsOrigin = m_ucsOrigin.TransformBy(tfm);
			m_ucsX = m_ucsX.TransformBy(tfm).GetNormal();
			m_ucsY = m_ucsY.TransformBy(tfm).GetNormal();
			if (!DbEntity.ID.IsNull)
			{
				m_ObjectNetState |= NetStates.ChangedGeometry;
				foreach (McObjectId idChild in DbEntity.ChildrenIds)
				{
					McDynPropObject2 obj = idChild.GetObject()
						as McDynPropObject2;
					if (null != obj)
					{
						obj.TryModify();
						obj.OnTransform(tfm);
						obj.ObjNetState |= NetStates.ChangedGeometry;
					}
				}
			}
		}
		public override List<Point3d> OnGetGripPoints()
		{
			List<Point3d> arrGrips = new List<Point3d>();
			Matrix3d tfm;
			GetECS(out tfm);
			// The alignment maps m_ptInsert onto m_ucsOrigin, and the scaling is about that point,
			// so the grip sits at the placement origin.
			arrGrips.Add(m_ptInsert.TransformBy(tfm));
			return arrGrips;
		}
		public override void OnMoveGripPoints(
			List<int> indexes, Vector3d offset, bool isStretch)
		{
			// Only a non-stretch move of grip 0 alone translates the object; any other selection
			// is ignored.
			if (isStretch) return;
			if (!TryModify()) return;
			if (1 == indexes.Count && 0 == indexes[0])
			{
				OnTransform(Matrix3d.Displacement(offset));
			}
		}
		public override bool GetGripPoints(GripPointsInfo info)
		{
			Matrix3d tfm;
			GetECS(out tfm);

			// The insert grip translates the object. For a database-resident object,
			// UpdateAlignParamState may also replace Param from the grip and offset.
			McSmartGrip<McEquipmentObj2> gripIns =
				new McSmartGrip<McEquipmentObj2>(
					m_ptInsert.TransformBy(tfm),
					McBaseGrip.GripAppearance.Square,
					0.0,
					Properties.Resources.IDS_INSERT_POINT,
					Main.ColorGripSimple);
			gripIns.AlignCamera = true;
			gripIns.MoveGrip = delegate (McEquipmentObj2 obj,
				McBaseGrip grip,
				Vector3d offset)
			{
				obj.TryModify();
				Matrix3d tfmMove = Matrix3d.Displacement(offset);
				obj.OnTransform(tfmMove);

				if (false == obj.DbEntity.ID.IsNull)
				{
					McGeomParam gp = obj.Param;
					if (UpdateAlignParamState(gripIns,
						offset, ref gp))
						obj.Param = gp;
				}
			};
			info.AppendGrip(gripIns);

			// The turn grip sits along ucsX at a distance taken from the grid step. It pivots
			// about the origin through AltPosition.
			double dbOffs = GetTurnGripOffset(info.GripGridStep);
			Point3d pntGrip = m_ucsOrigin + m_ucsX * dbOffs;
			McSmartGrip<McEquipmentObj2> gripDir =
				new McSmartGrip<McEquipmentObj2>(
					pntGrip,
					McBaseGrip.GripAppearance.Rotate,
					0.0,
					Properties.Resources.IDS_DIRECTION_VECTOR,
					Main.ColorGripIntel);
			gripDir.AltPosition = m_ucsOrigin;
			gripDir.DrawRubber = true;
			gripDir.AlignCamera = true;
			gripDir.MoveGrip = delegate (McEquipmentObj2 obj,
				McBaseGrip grip,
				Vector3d offset)
			{
				if (!offset.IsZeroLength(Main.tol))
				{
					Point3d pnt0 = grip.AltPosition;
					Point3d pnt1 = grip.Position;
					// This reduces to AltPosition + offset: the offset of a grip with an
					// AltPosition is taken from that pivot, so dir is the drag vector itself.
					pnt1 = pnt1 + offset + (pnt0 - pnt1);
					Vector3d dir = pnt1 - pnt0;

					// The angle from ucsX to the drag direction is measured about the frame
					// normal, and the rotation uses that same normal through the origin. Example:
					// ucsX (1,0,0) dragged toward (0,1,0) with normal Z gives a 90° turn.
					double dbAngle = obj.ucsX.GetAngleTo(dir,
						obj.ucsX.CrossProduct(obj.ucsY));
					Matrix3d tfmRotate = Matrix3d.Rotation(
						dbAngle,
						obj.ucsX.CrossProduct(obj.ucsY),
						pnt0);

					obj.OnTransform(tfmRotate);
				}
			};
			info.AppendGrip(gripDir);
			return true;
		}
		public override bool OnGetOsnapPoints(OsnapMode osnapMode,
			Point3d pickPoint, Point3d lastPoint,
			List<Point3d> osnapPoints)
		{
			// Supplies points only for insertion snapping and only when there are children. It
			// then replaces the list with the origins of the connector children.
			if (osnapMode != OsnapMode.Insertion)
				return false;
			List<McObjectId> arrIds = DbEntity.ChildrenIds;
			if (0 == arrIds.Count)
				return false;

			osnapPoints.Clear();
			for (int idx = 0; idx < arrIds.Count; idx++)
			{
				McConnectorObj2 obj = arrIds[idx].GetObject()
					as McConnectorObj2;
				if (null != obj)
					osnapPoints.Add(obj.ucsOrigin);
			}
			return true;
		}
		public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			OnPlaceStart();
			McEquipmentPlacer placer = new McEquipmentPlacer(this);
			hresult hRet = placer.PlaceObject(lInsertType);
			// Placement rejected as illegal input erases the entity. Any other return value
			// registers the object with the physical manager and queues its markers for rebuild.
			if (ILLEGAL_INPUT_DATA == hRet)
			{
				DbEntity.Erase();
				return hRet;
			}
			else
			{
				Main.NetSwitcher.ActiveManager.MgrPhys.AddObject(this);
				Main.Objects4RebuildMarkers.Add(ID);
				return hresult.s_Ok;
			}
		}
		public override hresult OnEdit(Point3d pnt,
			McEntity.EditFlags lInsertType)
		{
			UniversalObjectTemplateForm form =
				new UniversalObjectTemplateForm();
			if (false == form.InitTask(
				UniversalObjectTemplateForm.TaskModes.EditObjects,
				new McObjectId[] { ID })
				)
				return hresult.e_Fail;
			// Cancelling the dialog, like a failed InitTask, reports e_Fail.
			DialogResult res = form.ShowDialog(
				McContext.MainWindow());
			if (DialogResult.OK != res)
				return hresult.e_Fail;
			return hresult.s_Ok;
		}
		public override HashSet<string> GetUntemplatedProperties()
		{
			HashSet<string> hsProps = new HashSet<string>();

			HashSet<string> hsChildProps =
				base.GetUntemplatedProperties();
			if (null != hsChildProps)
			{
				foreach (string sName in hsChildProps) { hsProps.Add(sName); }
			}
			// AttachToTrace is added to the base set, so it is left out of templating.
			hsProps.Add("AttachToTrace");

			return hsProps;
		}
		public McConnectorObj2 GetNearestConnector(
			Point3d ptTest, McDynPropObject2 objTest)
		{
			List<McObjectId> children = DbEntity.ChildrenIds;
			// Squared distances are compared, with a start value near the largest double. The
			// method returns null when there are no connector children or none passes
			// IsEnableConnectionTo; a null objTest skips that check.
			double dbSqMinDist = 1e308;
			McConnectorObj2 obj = null;
			for (int idx = 0; idx < children.Count; idx++)
			{
				McConnectorObj2 connector =
					children[idx].GetObject() as McConnectorObj2;
				if (null == connector)
					continue;

				if (null != objTest)
				{
					if (!McDynPropObject2.IsEnableConnectionTo(
						connector, objTest))
						continue;
				}

				Point3d ptConnector = connector.ucsOrigin;
				double dbL2 = (ptConnector - ptTest).LengthSqrd;
				if (Util.FLE(dbL2, dbSqMinDist))
				{
					obj = connector;
					dbSqMinDist = dbL2;
				}
			}
			return obj;
		}
		/// <summary>
		/// Reacts only to changes of the host entity referenced by m_geomParam. The new position is
		/// evaluated with Data temporarily set to 1 and then restored, because Data also holds the
		/// direction mode. The frame is updated through the property setters, so TryModify and the
		/// net flags apply.
		/// </summary>
		public override void OnPersistentReactor(McDbObject ent, bool Erased)
		{
			if (null == ent) return;
			if (ent.ID == m_geomParam.ID)
			{
				McDbEntity entOn = Main.Id2DbEnity(m_geomParam.ID);
				if (null == entOn) return;
				bool bUpdate = false;
				long lDataOld = m_geomParam.Data;
				bool bNotProj = (1 != m_geomParam.Data);
				if (bNotProj)
					m_geomParam.Data = 1;
				Point3d pntOn = entOn.GetPointAtParam(m_geomParam);
				if (bNotProj)
					m_geomParam.Data = lDataOld;
				if (!ucsOrigin.IsEqualTo(pntOn, Main.tol))
				{
					ucsOrigin = pntOn;
					bUpdate = true;
				}
				Main.GeomDirectionModes mode = (Main.GeomDirectionModes)m_geomParam.Data;
				Vector3d dir = Main.GetGeomParamDirection(
					m_geomParam.GetGeometry(), pntOn, mode);
				// On a trace in a parallel mode, X follows the trace tangent and Y its
				// perpendicular, both negated for Parallel_Backward. If the derivative is
				// unavailable, the axes are left as they were, but the attach position is still
				// updated.
				if ((entOn.Entity is McTraceObj2)
					&& (Main.GeomDirectionModes.Parallel_Forward == mode ||
					Main.GeomDirectionModes.Parallel_Backward == mode))
				{
					McTraceObj2 traceOn = entOn.Entity as McTraceObj2;
					Vector3d hDir = Vector3d.Identity;
					if (traceOn.Trace.GetFirstDeriv(pntOn, ref hDir))
					{
						Vector3d vDir = hDir.GetPerpendicularVector();
						if (Main.GeomDirectionModes.Parallel_Backward == mode)
						{
							hDir = -hDir;
							vDir = -vDir;
						}
						ucsX = hDir.GetNormal();
						ucsY = vDir.GetNormal();
					}
					UpdateAttachTracePosition(traceOn);
					bUpdate = true;
				}
				else
				{
					// Otherwise X follows the host's direction, and Y is X rotated 90° about the
					// previous frame normal.
					Vector3d normal = ucsX.CrossProduct(ucsY);
					ucsX = dir.GetNormal();
					ucsY = ucsX.RotateBy(
						Util.AtoR(90.0),
						normal);
					bUpdate = true;
				}
				if (bUpdate) DbEntity.Update();
			}
		}
	}
}

/*
 * Exposes the bolted connection's dynamic properties by name, keeps its mark notes up to date,
 * fits pack depth, bolt length and placement to the host solids after a ray test, supplies exact
 * 2D projection geometry, and stores, restores and reattaches a joint set of parametric objects.
 * GetProperty serves the names it knows itself and passes other names to the meta connection, then
 * the default insertion data, then the connection data. OnSolidBodyFeatureIsBuilt gathers ray hits
 * per host solid in m__rayIntPointsMap and only acts once every part has reported.
 * RebuildMarkNotes erases the existing notes and then builds either one multilayer note or
 * separate position notes. These notes point back to this object's properties by name
 * ("BoltMarkNote", "MarkNote_Washer_i", "MarkNote_Nut_j"), so those names must stay in step with
 * what GetProperty resolves.
 */
using McKM.Resources;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Symbols;
using Pelvira.Text;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
	public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IKmSolidBodyFeatureBuiltEventReceiver, I3dQueryable, IKmObjectWithSolidBody, IRfDependedObjectsUpdater
	{
		/// <summary>
		/// Each call builds a fresh property object. Most getters are lambdas that read live state
		/// whenever the property is read, so the value is not fixed when the object is built.
		/// </summary>
		public McDynamicProperty GetProperty(string name)
		{
			switch (name)
			{
			case "BoltMarkNote":
			{
				// Hidden from the browser; the connector works out the note text each time it is
				// read, and mark notes reference it under this name.
				RfStringProperty rfStringProperty5 = new RfStringProperty("BoltMarkNote", "Mark Note", "Others", () => m_bcData.m_connector.GetMarkNoteValue(this));
				rfStringProperty5.SetBrowsable(false);
				return rfStringProperty5;
			}
			case "View3d":
				return new RfExclusiveLocalizedCollectionProperty<ViewType3D>("View3d", Strings.View, Strings.View, GetLocalizedViewTypes3D(), () => View3D, SetView3D);
			case "View2d":
				return new RfExclusiveLocalizedCollectionProperty<ViewType2D>("View2d", Strings.View, Strings.View, GetLocalizedViewTypes2D(), () => View2D, SetView2D);
			case "MarkNoteType":
			{
				RfExclusiveLocalizedCollectionProperty<MarkNoteType> rfExclusiveLocalizedCollectionProperty = new RfExclusiveLocalizedCollectionProperty<MarkNoteType>("MarkNoteType", Strings.NoteType, Strings.Requisites, GetLocalizedMarkNoteTypes(), () => TypeOfMarkNote, SetMarkNoteType);
				// Marked read-only even though a setter delegate is supplied.
				rfExclusiveLocalizedCollectionProperty.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
				return rfExclusiveLocalizedCollectionProperty;
			}
			case "EnableHoles":
				return new RfBoolProperty("EnableHoles", Strings.ShowHoles, Strings.View, () => EnableHoles, SetEnableHoles);
			case "bcPackThickness":
			{
				// The depth is read once here, so this property shows the value at creation time
				// and not later changes made by SetDepth.
				double rDepth = GetDepth();
				return new RfDoubleProperty("bcPackThickness", Strings.PackThickness, Strings.BoltedConnection, () => rDepth, null);
			}
			case "prtmass":
				return new RfDoubleProperty("prtmass", Strings.Mass, Strings.BoltedConnection, () => GetMass(), null);
			case "BoltsCount":
			{
				RfIntProperty rfIntProperty4 = new RfIntProperty("BoltsCount", "Bolt Count Prop", "Others", () => GetBoltsCount());
				rfIntProperty4.SetBrowsable(false);
				return rfIntProperty4;
			}
			case "_boltedConSyncProp":
			{
				RfIntProperty rfIntProperty3 = new RfIntProperty("_boltedConSyncProp", "Sync Prop", "Others", () => m__iPropSyncVal, SetSyncValue);
				rfIntProperty3.SetBrowsable(false);
				return rfIntProperty3;
			}
			case "boltedConInSpec":
				// The setter delegate has to return a bool, so it reports success after applying
				// the value.
				return new RfBoolProperty("boltedConInSpec", Strings.IncludeInSpecification, Strings.BOM, () => IncludeInSpecification, delegate(bool value)
				{
					SetIncludeInSpecification(value);
					return true;
				});
			case "NutsArrCount":
			{
				RfIntProperty rfIntProperty = new RfIntProperty("NutsArrCount", "Nuts Count", "Others", () => m_bcData.NutsArr.Length);
				rfIntProperty.SetBrowsable(false);
				return rfIntProperty;
			}
			case "WashersArrCount":
			{
				RfIntProperty rfIntProperty2 = new RfIntProperty("WashersArrCount", "Washers Count", "Others", () => m_bcData.WashersArr.Length);
				rfIntProperty2.SetBrowsable(false);
				return rfIntProperty2;
			}
			case "objInsViewSide":
			{
				RfExclusiveLocalizedCollectionProperty<McParametricObject.ViewType> rfExclusiveLocalizedCollectionProperty4 = new RfExclusiveLocalizedCollectionProperty<McParametricObject.ViewType>("objInsViewSide", Strings.Projection, Strings.View, GetLocalizedParametricViewTypes(), () => ViewSide, SetViewSide);
				rfExclusiveLocalizedCollectionProperty4.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
				// The projection side is shown only for 2D instances.
				if (Is3d)
				{
					rfExclusiveLocalizedCollectionProperty4.SetBrowsable(false);
				}
				return rfExclusiveLocalizedCollectionProperty4;
			}
			case "rfGeomToSync":
			{
				RfStringProperty rfStringProperty4 = new RfStringProperty("rfGeomToSync", "Geom to Sync", "Others", GetStrJointStream, SetJointStream);
				rfStringProperty4.SetBrowsable(false);
				return rfStringProperty4;
			}
			case "bcHoleDiameter":
				return new RfDoubleProperty("bcHoleDiameter", Strings.HoleDiameter, Strings.BoltedConnection, () => m_bcData.GetHoleDiameter(), null);
			case "HoleGap":
				return new RfDoubleProperty("HoleGap", Strings.HoleGap, Strings.BoltedConnection, () => GetHoleGap(), SetHoleGap);
			case "TargetOvalHoles":
			{
				RfExclusiveLocalizedCollectionProperty<TargetParts> rfExclusiveLocalizedCollectionProperty3 = new RfExclusiveLocalizedCollectionProperty<TargetParts>("TargetOvalHoles", Strings.OvalHoles, Strings.BoltedConnection, GetLocalizedTargetParts(), () => TargetOvalHoles, SetTargetOvalHoles);
				rfExclusiveLocalizedCollectionProperty3.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
				return rfExclusiveLocalizedCollectionProperty3;
			}
			case "HoleOvalLng":
			{
				RfDoubleProperty rfDoubleProperty2 = new RfDoubleProperty("HoleOvalLng", Strings.OvalLength, Strings.BoltedConnection, () => m_holeParams.OvalLng, SetHoleOvalLength);
				// Oval length and rotation angle are shown only when oval holes apply to at least
				// one target part.
				rfDoubleProperty2.SetBrowsable(m_targetOvalHoles != TargetParts.None);
				return rfDoubleProperty2;
			}
			case "HoleOvalRotAnge":
			{
				RfDoubleProperty rfDoubleProperty = new RfDoubleProperty("HoleOvalRotAnge", Strings.OvalRotationAngle, Strings.BoltedConnection, () => m_holeParams.OvalRotAngle, SetHoleOvalAngle);
				rfDoubleProperty.SetBrowsable(m_targetOvalHoles != TargetParts.None);
				return rfDoubleProperty;
			}
			default:
			{
				// Names not handled above are looked up in this order: meta connection names (only
				// when MetaBoltedConnection is not null), then m_ippDefData, then m_bcData. An
				// earlier source hides a property with the same name in a later one.
				KmMetaBoltedConnection metaBoltedConnection = MetaBoltedConnection;
				if (metaBoltedConnection != null)
				{
					switch (name)
					{
					case "prtpos":
					{
						List<string> groupSubTypePositions = metaBoltedConnection.GetGroupSubTypePositions();
						// The existing group positions are offered together with an extra "new
						// mark" choice.
						groupSubTypePositions.Add(Strings.NewMark);
						RfExclusiveCollectionProperty<string> rfExclusiveCollectionProperty = new RfExclusiveCollectionProperty<string>("prtpos", Strings.Mark, Strings.BoltedConnection, groupSubTypePositions, () => metaBoltedConnection.PartPosition, SetPartPosition);
						rfExclusiveCollectionProperty.SetExtendedAtributes(ExAttributesProperties.ReadOnly);
						return rfExclusiveCollectionProperty;
					}
					case "rfDenomin":
						return new RfStringProperty("rfDenomin", Strings.Denomination, Strings.BoltedConnection, () => metaBoltedConnection.Denomination, metaBoltedConnection.SetDenomination);
					case "rfDesignation":
						return new RfStringProperty("rfDesignation", Strings.Designation, Strings.BoltedConnection, () => metaBoltedConnection.Designation, metaBoltedConnection.SetDesignation);
					}
				}
				McDynamicProperty property = m_ippDefData.GetProperty(name);
				if (property != null)
				{
					return property;
				}
				return m_bcData.GetProperty(name, this);
			}
			}
		}

		/// <summary>
		/// Uses |= rather than ||, so every note is updated even after one reports a change;
		/// returns true if any did.
		/// </summary>
		public bool UpdateAllDependedObjects()
		{
			bool anyUpdated = false;
			foreach (McObjectId markNotesId in m_bcData.GetMarkNotesIds())
			{
				anyUpdated |= UpdateMarkNote(markNotesId);
			}
			return anyUpdated;
		}

		/// <summary>
		/// Updates only the ids in the set that belong to this connection's mark notes. Ids from
		/// other objects are ignored.
		/// </summary>
		public bool UpdateDependedObjects(HashSet<McObjectId> hashSet)
		{
			bool anyUpdated = false;
			List<McObjectId> markNotesIds = m_bcData.GetMarkNotesIds();
			foreach (McObjectId item in hashSet)
			{
				if (markNotesIds.Contains(item))
				{
					anyUpdated |= UpdateMarkNote(item);
				}
			}
			return anyUpdated;
		}

		/// <summary>
		/// Handles only feature index 0. It ray-tests each host solid along the insertion Z axis,
		/// keeps the entry/exit pair nearest the origin, and waits until all PartsCount solids have
		/// reported before it resizes and moves the connection.
		/// </summary>
		public void OnSolidBodyFeatureIsBuilt(SolidBodyFeatureIsBuiltArgs args)
		{
			Point3d ptOrigin = default(Point3d);
			Vector3d vZAxis = default(Vector3d);
			if (args.IdxFeatuire != 0)
			{
				return;
			}
			m_ippDefData.GetPosition(out var m, 0, 0);
			this.GetECS(out var m2);
			// Combines the first insertion position with the entity's ECS to get the world frame
			// that the ray test uses.
			m = m2.PreMultiplyBy(m);
			Vector3d x = default(Vector3d);
			Vector3d y = default(Vector3d);
			m.GetCoordinateSystem(ref ptOrigin, ref x, ref y, ref vZAxis);
			List<Point3d> list = GetRaytestPoints(args.HostSolidID, ptOrigin, vZAxis, 1.0);
			if (list != null)
			{
				// Hits are sorted by distance from the origin and paired into entry/exit segments.
				// An odd last hit becomes a zero-length segment. Example: hits at distances 2, 5,
				// 8 and 12 give segments (2,5) and (8,12), and (2,5) is kept.
				list = (from a in list
					orderby ptOrigin.DistanceTo(a)
					select a).ToList();
				List<LineSeg3d> segments = new List<LineSeg3d>();
				for (int i = 0; i < list.Count; i += 2)
				{
					Point3d point3d = list[i];
					Point3d point3d2 = point3d;
					int exitIndex = i + 1;
					if (exitIndex < list.Count)
					{
						point3d2 = list[exitIndex];
					}
					segments.Add(new LineSeg3d(point3d, point3d2));
				}
				LineSeg3d min = segments.GetMin((LineSeg3d a) => ptOrigin.DistanceTo(a.EvalPoint(0.0)));
				list.Clear();
				list.Add(min.StartPoint);
				list.Add(min.EndPoint);
			}
			// Entries persist between calls and are overwritten per host. A null result still
			// counts toward PartsCount but adds no points.
			m__rayIntPointsMap[args.HostSolidID] = list;
			if (m__rayIntPointsMap.Count < m_ippDefData.PartsCount)
			{
				return;
			}
			List<Point3d> allPoints = new List<Point3d>();
			foreach (KeyValuePair<McObjectId, List<Point3d>> item in m__rayIntPointsMap)
			{
				if (item.Value != null)
				{
					allPoints.AddRange(item.Value);
				}
			}
			// At least two points are needed to measure a thickness.
			if (allPoints.Count < 2)
			{
				return;
			}
			Point3d[] array = (from a in allPoints
				orderby vZAxis.DotProduct(a - ptOrigin)
				select a).ToArray();
			// Thickness is the span of all hits along Z. Example: projections of -3 and 17 give
			// 20.
			double thickness = Math.Abs(vZAxis.DotProduct(array[0] - array[array.Length - 1]));
			m_ippDefData.GetDepth(out var rDepth, 0, 0, -1);
			if (!Util.FEQ(thickness, rDepth))
			{
				// Bolt length changes only when the depth really differs and a positive length is
				// found for the new thickness.
				m_ippDefData.SetDepth(thickness);
				double boltLengthForThickness = GetBoltLengthForThickness(thickness);
				if (boltLengthForThickness > 0.0)
				{
					SetLength(boltLengthForThickness);
				}
			}
			// Without associative parameters, the connection is shifted along Z only, so that its
			// origin lands on the lowest hit. Example: lowest hit 4 units below the origin gives a
			// displacement of -4·Z.
			if (!m_ippDefData.HasAnyAssocParam())
			{
				Vector3d vector3d = array[0] - ptOrigin;
				vector3d = vZAxis * vZAxis.DotProduct(vector3d);
				if (!vector3d.IsZeroLength())
				{
					TryModify(true);
					Matrix3d left = Matrix3d.Displacement(vector3d);
					m_tfm = m_tfm.PreMultiplyBy(left);
					// The local part matrix is recalculated after m_tfm changes, so the two stay
					// consistent.
					RecalculateLocalPartMatrix();
				}
			}
		}

		internal bool Get2dProjectionFrom3dModel(out List<EntityGeometry> arrGeoms)
		{
			// arrGeoms is always non-null, even when false is returned.
			arrGeoms = new List<EntityGeometry>();
			if (!Is2dExactProjection)
			{
				return false;
			}
			KmViewInstance hostViewInst = HostViewInst;
			if (hostViewInst == null)
			{
				return false;
			}
			// The view returns the geometry in world space; the inverse ECS brings it into this
			// entity's local coordinates.
			arrGeoms = hostViewInst.Get2dProjectionFrom3dModel(base.ID);
			this.GetECS(out var m);
			foreach (EntityGeometry arrGeom in arrGeoms)
			{
				arrGeom.TransformBy(m.Inverse());
			}
			return true;
		}

		/// <summary>
		/// Relies on the empty list rather than the return value; draws each geometry with
		/// consecutive indices starting at 0.
		/// </summary>
		private bool OnDrawExactProjection(GeometryBuilder dc)
		{
			int geometryIndex = 0;
			Get2dProjectionFrom3dModel(out var arrGeoms);
			if (arrGeoms == null || arrGeoms.Count == 0)
			{
				return false;
			}
			foreach (EntityGeometry item in arrGeoms)
			{
				dc.DrawGeometry(item, geometryIndex++);
			}
			return true;
		}

		private bool MoveToLocalPartMatrix()
		{
			return MoveToLocalPartMatrix(m_ippDefData.FirstPartID);
		}

		/// <summary>
		/// Uses the associative transform plus m_assocOffsetMatrix when one exists, otherwise the
		/// part's ECS combined with m_localPartMatrix. Returns true only when m_tfm actually
		/// changes: the part must be an McDbEntity, the matrix must differ beyond KmUtil.Tol, and
		/// TryModify must succeed.
		/// </summary>
		private bool MoveToLocalPartMatrix(McObjectId PartId)
		{
			if (!(PartId.GetObjectOfType<McDbEntity>() is McDbEntity mcDbEntity))
			{
				return false;
			}
			Matrix3d m;
			if (!m_ippDefData.GetAssocTransform(out m))
			{
				Matrix3d ecsTransform = mcDbEntity.GetEcsTransform();
				m = m_localPartMatrix.PreMultiplyBy(ecsTransform);
			}
			else
			{
				m = m_assocOffsetMatrix.PreMultiplyBy(m);
			}
			if (m_tfm.IsEqualTo(m, KmUtil.Tol))
			{
				return false;
			}
			if (!TryModify())
			{
				return false;
			}
			m_tfm = m;
			return true;
		}

		/// <summary>
		/// Fills jointSet with the owner and its parametric children and removes the owner and
		/// every child id from the container. It clears the one bit that
		/// PrepareForEditingJointSetSelection sets (4294836223 is the complement of 131072). A null
		/// list is created; an existing one is cleared first.
		/// </summary>
		private static void StoreAndCleanupJointSetSelection(McParametricObject jointOwner, ref List<McParametricObject> jointSet)
		{
			if (jointSet == null)
			{
				jointSet = new List<McParametricObject>();
			}
			else
			{
				jointSet.Clear();
			}
			jointSet.Add(jointOwner);
			McObjectManager.RemoveFromContainer(jointOwner.ID);
			jointOwner._ServiceFlags &= 4294836223u;
			foreach (McObjectId childrenID in jointOwner.ChildrenIDs)
			{
				if (childrenID.GetObjectOfType<McParametricObject>() is McParametricObject mcParametricObject)
				{
					jointSet.Add(mcParametricObject);
					mcParametricObject._ServiceFlags &= 4294836223u;
				}
				McObjectManager.RemoveFromContainer(childrenID);
			}
		}

		/// <summary>
		/// Reverses the cleanup: sets the bit again and returns each object to the container.
		/// </summary>
		private static void PrepareForEditingJointSetSelection(List<McParametricObject> jointSet)
		{
			foreach (McParametricObject item in jointSet)
			{
				item._ServiceFlags |= 131072u;
				McObjectManager.Add2Container(item);
			}
		}

		/// <summary>
		/// Layout: version 1.0, object count, then each entity's data. LoadBFObjectsSet reads in
		/// exactly this order.
		/// </summary>
		private static McStream SaveBFObjectsSet(List<McParametricObject> jointSet)
		{
			McStream mcStream = new McStream(McStream.ContentType.PlatformIndependent);
			mcStream.PutVersion(1, 0);
			mcStream.PutInt(jointSet.Count);
			foreach (McParametricObject item in jointSet)
			{
				item.DbEntity.write(mcStream);
			}
			mcStream.WriteVersionBlockEnd();
			return mcStream;
		}

		private static List<McParametricObject> LoadBFObjectsSet(McStream s)
		{
			// Rewinds first, so a stream just written by SaveBFObjectsSet can be passed straight
			// in. The version values are read but not checked.
			s.SeekStart();
			List<McParametricObject> list = new List<McParametricObject>();
			short nRealV;
			short num;
			s.GetVersion(out nRealV, out num);
			s.GetInt(out var val);
			for (int i = 0; i < val; i++)
			{
				McParametricObject mcParametricObject = new McParametricObject();
				mcParametricObject.DbEntity.read(s);
				list.Add(mcParametricObject);
			}
			s.ReadVersionBlockEnd();
			return list;
		}

		/// <summary>
		/// Does nothing for unsaved or in-place-edited instances, in 3D, or when not in a document.
		/// Existing notes are erased first (the argument is true when the type is None). Types
		/// other than Comb and Common only erase. The invalid flag is cleared in every case that
		/// reaches the erase.
		/// </summary>
		public void RebuildMarkNotes()
		{
			if (base.ID.IsNull)
			{
				return;
			}
			if (m__bInPlaceMode)
			{
				return;
			}
			if (Is3d)
			{
				return;
			}
			if (DbEntity.DocumentID.IsNull)
			{
				return;
			}
			TryModify();
			m_bcData.TryEraseMarkNotes(m_markType == MarkNoteType.None);
			if (m_markType == MarkNoteType.Comb)
			{
				CreateNewMultiLayerNote();
			}
			else if (m_markType == MarkNoteType.Common)
			{
				CreateNewPositionNotes();
			}
			m_StateFlags &= ~RfStateFlags.MarkNotesInvalid;
		}

		private void CreateNewPositionNotes()
		{
			this.GetECS(out var m);
			// The anchor sits the head height below the local origin along -Y and is then moved to
			// world coordinates.
			Point3d origin = Point3d.Origin - Vector3d.YAxis * m_bcData.m_connector.m_rHeadHeight;
			origin = origin.TransformBy(m);
			int noteIndex = 0;
			// Note order is bolt, then washers, then nuts. noteIndex grows for every component
			// that has mark flags, even when CreateNewMarkNote returns null for an existing note,
			// so the stacking positions stay stable.
			if (m_bcData.m_connector.GetMarkFlags() != MarkNoteFlags.None)
			{
				CreateNewMarkNote(origin, 0, "BoltMarkNote", noteIndex++, m_bcData.m_connector.GetDynamicData());
			}
			WasherData[] washersArr = m_bcData.WashersArr;
			for (int i = 0; i < washersArr.Length; i++)
			{
				WasherData washerData = washersArr[i];
				if (washerData.GetMarkFlags() != MarkNoteFlags.None)
				{
					CreateNewMarkNote(origin, washerData.m_iOrder, "MarkNote_Washer_" + i, noteIndex++, washerData.GetDynamicData());
				}
			}
			NutData[] nutsArr = m_bcData.NutsArr;
			for (int j = 0; j < nutsArr.Length; j++)
			{
				NutData nutData = nutsArr[j];
				if (nutData.GetMarkFlags() != MarkNoteFlags.None)
				{
					CreateNewMarkNote(origin, nutData.m_iOrder, "MarkNote_Nut_" + j, noteIndex++, nutData.GetDynamicData());
				}
			}
		}

		private McNoteMultilayer CreateNewMultiLayerNote()
		{
			this.GetECS(out var m);
			Point3d origin = Point3d.Origin - Vector3d.YAxis * m_bcData.m_connector.m_rHeadHeight;
			origin = origin.TransformBy(m);
			double scale = McObjectManager.CurrentStyle.Scale;
			ComponentDymanicData dynamicData = m_bcData.m_connector.GetDynamicData();
			// Reuses the connector's existing multilayer note if there is one. Its old references
			// are removed and their target text is blanked, so lines are rebuilt from scratch.
			if (!(dynamicData.MarkNoteID.GetObjectOfType<McNoteMultilayer>() is McNoteMultilayer resNote))
			{
				resNote = new McNoteMultilayer();
			}
			else
			{
				Dictionary<uint, ReferenceInfo> references = resNote.DbEntity.GetReferences();
				foreach (KeyValuePair<uint, ReferenceInfo> item in references)
				{
					resNote.DbEntity.RemoveReference(item.Key);
					resNote.DbEntity.ObjectProperties[item.Value.TargetPropertyName] = "";
				}
			}
			// Inserts a reference from a note line to one of this object's properties. The
			// returned false is not used.
			Func<string, string, bool> func = delegate(string strNoteProp, string strBoltProp)
			{
				new RichText(resNote.DbEntity.ObjectProperties.GetValueEx(strNoteProp, "").ToString()).InsertReference(this, strBoltProp, strNoteProp, resNote);
				return false;
			};
			// Lines are numbered NoteM_String0, NoteM_String1 and so on, only for components that
			// have mark flags.
			int lineIndex = 0;
			if (m_bcData.m_connector.GetMarkFlags() != MarkNoteFlags.None)
			{
				func("NoteM_String" + lineIndex++, "BoltMarkNote");
			}
			WasherData[] washersArr = m_bcData.WashersArr;
			for (int i = 0; i < washersArr.Length; i++)
			{
				WasherData washerData = washersArr[i];
				if (washerData.GetMarkFlags() != MarkNoteFlags.None)
				{
					func("NoteM_String" + lineIndex++, "MarkNote_Washer_" + i);
				}
			}
			NutData[] nutsArr = m_bcData.NutsArr;
			for (int j = 0; j < nutsArr.Length; j++)
			{
				NutData nutData = nutsArr[j];
				if (nutData.GetMarkFlags() != MarkNoteFlags.None)
				{
					func("NoteM_String" + lineIndex++, "MarkNote_Nut_" + j);
				}
			}
			// Only a note not yet in a document is placed. Its start snaps to the component point
			// when a parameter is found, and its end lies 10·scale above. It is then added to the
			// document, given a reactor back to this object and referenced by the host view.
			if (resNote.DbEntity.DocumentID.IsNull)
			{
				McGeomParam mcGeomParam = OnGetParamAtPointForComponent(origin);
				if (mcGeomParam != null)
				{
					origin = DbEntity.GetPointAtParam(mcGeomParam);
				}
				Point3d end = origin + new Vector3d(0.0, 10.0 * scale, 0.0);
				resNote.Arrow = Arrows.None;
				resNote.DbEntity.Scale = scale;
				resNote.End = end;
				resNote.Start = origin;
				DbEntity.Document.AddObject(resNote.DbEntity);
				resNote.DbEntity.AddReactor(base.ID, false);
				KmViewInstance hostViewInst = HostViewInst;
				if (hostViewInst != null)
				{
					hostViewInst.ReferenceDesignObject(resNote.ID);
				}
			}
			// The id is stored only when it changed, so the object is not modified needlessly.
			if (dynamicData.MarkNoteID != resNote.ID)
			{
				TryModify();
				dynamicData.SetMarkNoteId(resNote.ID);
			}
			return resNote;
		}

		private McNotePosition CreateNewMarkNote(Point3d trgPos, int iOrder, string strPropName, int iNotesCount, ComponentDymanicData comp)
		{
			// Returns null when the component already has a note that lives in a document; nothing
			// is created in that case.
			if (comp.MarkNoteID.GetObjectOfType<McDbEntity>() is McDbEntity mcDbEntity && !mcDbEntity.DocumentID.IsNull)
			{
				return null;
			}
			double scale = McObjectManager.CurrentStyle.Scale;
			McNotePosition mcNotePosition = new McNotePosition();
			mcNotePosition.Arrow = Arrows.None;
			mcNotePosition.DbEntity.Scale = scale;
			string propertyName = "String1";
			new RichText(mcNotePosition.DbEntity.ObjectProperties.GetValueEx(propertyName, "").ToString()).InsertReference(this, strPropName, propertyName, mcNotePosition);
			McGeomParam mcGeomParam = OnGetParamAtPointForComponent(trgPos, iOrder);
			if (mcGeomParam != null)
			{
				trgPos = DbEntity.GetPointAtParam(mcGeomParam);
			}
			// Notes sit at (10,10)·scale from the target and are stacked downwards by note height
			// times index. Example: scale 1, height 4, index 2 gives the target plus (10, 2).
			Point3d origin = trgPos + new Vector3d(10.0 * scale, 10.0 * scale, 0.0);
			BoundBlock boundingBox = mcNotePosition.DbEntity.BoundingBox;
			if (boundingBox != null)
			{
				origin -= Vector3d.YAxis * boundingBox.SizeByY * (iNotesCount);
			}
			mcNotePosition.Origin = origin;
			// A leader to the component is added only when a geometry parameter was found.
			if (mcGeomParam != null)
			{
				mcNotePosition.Leader.AddSegmentToObject(trgPos, mcGeomParam);
			}
			DbEntity.Document.AddObject(mcNotePosition.DbEntity);
			mcNotePosition.DbEntity.AddReactor(base.ID, false);
			TryModify(false);
			comp.SetMarkNoteId(mcNotePosition.ID);
			KmViewInstance hostViewInst = HostViewInst;
			if (hostViewInst != null)
			{
				hostViewInst.ReferenceDesignObject(mcNotePosition.ID);
			}
			return mcNotePosition;
		}

		/// <summary>
		/// For position notes with a leader, replaces the first leader child's companion with a
		/// new, empty McGeomParam. Other notes are left as they are.
		/// </summary>
		public void ResetMarkNotesParams()
		{
			foreach (McObjectId markNotesId in m_bcData.GetMarkNotesIds())
			{
				if (!markNotesId.IsNull && markNotesId.GetObjectOfType<McNotePosition>() is McNotePosition mcNotePosition && mcNotePosition.Leader != null && mcNotePosition.Leader.Childs.Count != 0)
				{
					mcNotePosition.Leader.Childs[0].Companion = new McGeomParam();
				}
			}
		}
	}
}

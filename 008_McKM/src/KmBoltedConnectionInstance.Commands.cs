/*
 * Supports a bolted-connection instance in four ways: it copies and re-anchors its mark notes,
 * maps picked points to geometry parameters and back, fills its solid-body and 2D geometry caches,
 * and builds simple solid bodies for bolts, nuts and washers. Point lookups go through the cached
 * before-cut geometry, which is first transformed by the matrix that GetECS returns.
 * UpdateMarkNote and CopyMarkNotes depend on OnGetParamAtPointForComponent to pin note leaders to
 * particular components. The static body builders share one layout: each body is centred on Z = 0,
 * or stacked against it, so they can be joined without extra offsets. The localized view-type
 * tables order their entries by enum value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using McKM.Resources;
using Mc3D = Pelvira.Mc3D;



namespace McKM
{
  public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst,
    IKmSolidBodyFeatureBuiltEventReceiver, Mc3D.I3dQueryable, IKmObjectWithSolidBody, IRfDependedObjectsUpdater
  {
    #region commands
    /// <summary>
    /// Copies the mark-note settings of another connection onto this one. Returns false when the
    /// source is null or is this same object. Components are paired by index, up to the shorter
    /// list, so with 3 old components and 2 new ones only the first two are matched.
    /// </summary>
    internal bool CopyMarkNotes(KmBoltedConnectionInstance oldBc)
    {
      if (oldBc == null)
        return false;
      if (oldBc.ID == ID)
        return false;

      TypeOfMarkNote = oldBc.TypeOfMarkNote;
      var oldComponents = oldBc.BoltedConnection.GetComponents();
      var components = m_bcData.GetComponents();
      int n = Math.Min(oldComponents.Count, components.Count);
      for (int i = 0; i < n; i++)
      {
        var od = oldComponents[i].GetDynamicData();
        var d = components[i].GetDynamicData();
        if (od != null && d != null)
        {
          // TryModify is called before each flag change, so this object is opened for modification
          // only when at least one pair of components has dynamic data on both sides.
          TryModify();
          d.SetMarkFlags(od.MarkFlags);
        }
      }

      // The second loop runs after RebuildMarkNotes, so it reads the MarkNoteID values that exist
      // once the copied flags have been applied.
      RebuildMarkNotes();

      for (int i = 0; i < n; i++)
      {
        var od = oldComponents[i].GetDynamicData();
        var d = components[i].GetDynamicData();
        if (od != null && d != null)
        {
          // Make the dimensions coincide
          var newNote = d.MarkNoteID.GetObjectOfType<McCdEntity>();
          var oldNote = od.MarkNoteID.GetObjectOfType<McCdEntity>();
          if (newNote != null && oldNote != null)
          {
            // Scale is copied whenever both notes exist. The placement point is copied only when
            // both notes are the same kind: Origin for position notes, End for multilayer notes.
            newNote.DbEntity.Scale = oldNote.DbEntity.Scale;
            if (newNote is McNotePosition v1 && oldNote is McNotePosition v2)
            {
              v1.Origin = v2.Origin;
            }
            else if (newNote is McNoteMultilayer v3 && oldNote is McNoteMultilayer v4)
            {
              v3.End = v4.End;
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Snaps a note's attachment point onto this connection's geometry and reports whether the note
    /// entity is now modified. It returns false with no action when this object has no ID, when
    /// only graphics are being updated, or when noteId is null.
    /// </summary>
    internal bool UpdateMarkNote(McObjectId noteId)
    {
      if (ID.IsNull)
        return false;
      if (DbEntity.IsGraphicsOnlyUpdate)
        return false;

      if (noteId.IsNull)
        return false;

      var v = noteId.GetObjectOfType<McNoteMultilayer>();
      if (v != null)
      {
        // Multilayer notes search every component (order -1). Start is written only when the
        // recalculated point differs, which avoids marking the note modified for no change.
        var v1 = OnGetParamAtPointForComponent(v.Start, -1);
        if (v1 != null)
        {
          var pnt = v.Start;
          if (v1.CalculatePoint(ref pnt))
          {
            if (!KmUtil.Equ(v.Start, pnt))
              v.Start = pnt;
          }
        }

        return v.DbEntity.IsModified;
      }

      var nt = noteId.GetObjectOfType<McNotePosition>();
      // A position note needs a leader with at least one child, because only the first child's
      // start point is snapped.
      if (nt == null || nt.Leader == null || nt.Leader.Childs.Count == 0)
        return false;

      int order = -1;
      // When the note belongs to a component, the search below is limited to that component's
      // GS-marker band.
      if (m_bcData.GetComponentForMarkNote(noteId, out var v11))
        order = v11.GetOrder();
      var v2 = nt.Leader.Childs[0].Companion;
      // A companion whose Data is non-zero was already set by OnGetParamAtPointForComponent, which
      // sets Data to 1, so an attached leader keeps its position. Only unattached leaders are
      // snapped and given the new parameter as companion.
      if (v2 == null || v2.IsNull || v2.Data == 0)
      {
        var pnt = nt.Leader.Childs[0].Start;
        var v21 = OnGetParamAtPointForComponent(pnt, order);
        if (v21 != null)
        {
          v21.CalculatePoint(ref pnt);
          nt.Leader.Childs[0].Start = pnt;
          nt.Leader.Childs[0].Companion = v21;
        }
      }
      return nt.DbEntity.IsModified;
    }

    /// <summary>
    /// Applies the GetECS matrix to each geometry in the list that BeforeCutGeometry returns, and
    /// returns that same list.
    /// </summary>
    List<EntityGeometry> GetCachedBeforeCutGeometry_dcs()
    {
      List<EntityGeometry> raGeom = BeforeCutGeometry;
      GetECS(out Matrix3d w2eMtx);

      foreach (var oGeom in raGeom)
      {
        oGeom.TransformBy(w2eMtx);
      }

      return raGeom;
    }
    #endregion commands

    #region overrides
    public override McGeomParam OnGetParamAtPoint(Point3d pnt)
    {
      return OnGetParamAtPointForComponent(pnt, -1);
    }

    /// <summary>
    /// Finds the cached geometry nearest to pnt and returns its GS marker and curve parameter, or
    /// null when there is no geometry. With iCompOrder k, the search first covers markers from
    /// k*GsMARKER_RANGE up to but not including (k+1)*GsMARKER_RANGE. For example, with a range of
    /// 100 and order 2, markers 200 to 299 are searched.
    /// </summary>
    McGeomParam OnGetParamAtPointForComponent(Point3d pnt, int iCompOrder = -1)
    {
      McGeomParam param = new McGeomParam();
      param.ID = this.ID;
      param.Param = 0;
      param.GSMarker = -1;

      var beforeCutGeoms = GetCachedBeforeCutGeometry_dcs();
      int iMinGs = 0;
      int iMaxGs = int.MaxValue;
      if (iCompOrder > -1)
      {
        iMinGs = iCompOrder * GsMARKER_RANGE;
        iMaxGs = iMinGs + GsMARKER_RANGE;
      }

      // With the default order -1 the band is 0 to int.MaxValue, so every geometry with a
      // non-negative marker is a candidate.
      var beforeCutToUse = beforeCutGeoms.Where(eg => eg.GSMarker >= iMinGs && eg.GSMarker < iMaxGs).ToList();

      Func<List<EntityGeometry>, McGeomParam, McGeomParam> execGetParamForGeomList = (geomsList, inParam) =>
      {
        if (geomsList.Count == 0)
          return null;

        double rDist = double.MaxValue;
        int iToUseIndex = -1;
        for (int i = 0; i < geomsList.Count; i++)
        {
          double rNextDist = geomsList[i].DistanceTo(pnt);
          // The strict fuzzy less-than keeps the first of several equally distant geometries.
          if (rNextDist.FLT(rDist))
          {
            rDist = rNextDist;
            iToUseIndex = i;
          }
        }

        if (iToUseIndex > -1)
        {
          var geom2Use = geomsList[iToUseIndex];
          var pntClosest = geom2Use.GetClosestPointTo(pnt);
          // If no parameter can be found at the closest point, Param falls back to 0 while the
          // marker is still recorded. Data = 1 marks a successful hit.
          if (geom2Use.GetParamAtPoint(pntClosest, out double rPar))
            inParam.Param = rPar;
          else
            inParam.Param = 0.0;

          inParam.GSMarker = geom2Use.GSMarker;
          inParam.Data = 1;
        }
        else
          return null;

        return inParam;
      };

      var retParam = execGetParamForGeomList(beforeCutToUse, param);
      if (retParam != null)
        return retParam;

      // When no geometry falls inside the component's band, the search is repeated over all cached
      // geometry, so a point is still resolved even if the band is empty.
      retParam = execGetParamForGeomList(beforeCutGeoms, param);

      return retParam;
    }

    /// <summary>
    /// Reverses OnGetParamAtPoint by taking the first cached geometry whose GS marker matches. It
    /// returns e_InvalidArg for a null parameter, a parameter owned by another object, or a marker
    /// that is not found.
    /// </summary>
    public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
    {
      if (param == null || param.ID != ID)
        return hresult.e_InvalidArg;

      var cachedGeoms = GetCachedBeforeCutGeometry_dcs();
      Point3d pntLocal = default;
      foreach (var oGeom in cachedGeoms)
      {
        if (oGeom.GSMarker == param.GSMarker)
        {
          // geom is replaced with a clone only when the caller passed a non-null geometry. Passing
          // null skips the copy.
          if (geom != null)
            geom = (EntityGeometry)oGeom.Clone();

          if (oGeom.GetPointAtParam(param.Param, ref pntLocal))
          {
            pnt = pntLocal;
          }
          else
          {
            // If the parameter cannot be evaluated, the centre of the geometry's bounding block is
            // used instead. Without a bounding block the call fails.
            var bndBlock = oGeom.OrthoBndBlock;
            if (bndBlock != null)
            {
              pnt = bndBlock.Center;
            }
            else
              return hresult.e_InvalidArg;
          }

          return hresult.s_Ok;
        }
      }

      return hresult.e_InvalidArg;
    }
    #endregion overrides

    #region Bodies
    /// <summary>
    /// Refills the simple body cache, in 3D only, with one body per nut, washer and the connector,
    /// keyed by element ID. The cache is cleared first, and if two components share an element ID
    /// the last body written wins.
    /// </summary>
    bool RebuildSimpleBodyCache(bool bChamfers)
    {
      if (!Is3d)
        return false;

      List<IBoltedConnectionComponent> components = m_bcData.GetNutsAndWashers();
      components.Add(m_bcData.m_connector);

      m__simpleBodyCache.Clear();
      foreach (var comp in components)
      {
        long iComponentId = comp.GetElementId();
        m__simpleBodyCache[iComponentId] = comp.CreateSolidBody(bChamfers);
      }

      return true;
    }

    /// <summary>
    /// Replaces the 2D geometry cache from parametric objects, in 2D only. When paramObjs is not
    /// given, the objects are loaded from m_jointSetStream.
    /// </summary>
    bool Rebuild2dGeometryCache(List<McParametricObject> paramObjs = null)
    {
      if (ID.IsNull)
        return false;

      if (Is3d)
        return false;

      if (paramObjs == null)
        paramObjs = LoadBFObjectsSet(m_jointSetStream);

      m__2dGeomCache = ViewGeometry2D.Rebuild2dGeometryCache(paramObjs, m_bcData);

      return true;
    }

    /// <summary>
    /// Builds the parametric body cache once: it returns false when the cache already holds
    /// entries, so it must be cleared before it can be rebuilt. It also returns false without a
    /// document or outside 3D.
    /// </summary>
    bool RebuildParametricBodyCache()
    {
      if (ID.IsNull)
        return false;

      if (!Is3d)
        return false;

      if (m__parametricBodyCache.Count > 0)
        return false;

      var doc = DbEntity.Document;
      if (doc == null)
        return false;

      var paramObjs = LoadBFObjectsSet(m_jointSetStream);

      var components = m_bcData.GetNutsAndWashers();
      components.Add(m_bcData.m_connector);

      foreach (var comp in components)
      {
        // A component with no parametric object of the same element ID is skipped and gets no
        // cached body.
        var po2Copy = paramObjs.Find(x => x.ElementID == comp.GetElementId());
        if (po2Copy != null)
        {
          // A temporary parametric object is added to the document and updated so that it can
          // produce a solid body. It is erased after the try block, whether or not body creation
          // threw.
          var inParObj = new McParametricObject(true);
          if (inParObj.Initialize(po2Copy.ElementID))
          {
            inParObj.OnMatchProperties(po2Copy, MatchPropEnum.All);
            doc.AddObject(inParObj.DbEntity);
            inParObj.DbEntity.Update();

            try
            {
              var sb = inParObj.GetSolidBody();
              if (sb == null)
              {
                // Для этой детали не строится parametric тело 
                // используем простую генерацию тела
                m__parametricBodyCache[po2Copy.ElementID] = comp.CreateSolidBody(false);
              }
              else
              {
                var sbClone = sb.Clone() as SolidBody;
                // Every class except Screw is moved so that its bounding-box centre lies at the
                // origin. Then every body is turned 90 degrees about the Y axis through the
                // origin.
                if (inParObj.ClassName != "Screw")
                {
                  var bb = sbClone.Bounds;
                  if (bb == null)
                    bb = inParObj.DbEntity.BoundingBox;
                  if (bb != null)
                  {
                    var v = Point3d.Origin - bb.Center;
                    sbClone.TransformBy(Matrix3d.Displacement(v));
                  }
                }
                sbClone.TransformBy(Matrix3d.Rotation(Pelvira.Util.AtoR(90.0), Vector3d.YAxis, Point3d.Origin));

                m__parametricBodyCache[po2Copy.ElementID] = sbClone;
              }
            }
            catch (Exception exc)
            {
              KmUtil.DbgErrMsg(exc.ToString());
            }
            inParObj.DbEntity.Erase();
          }
        }
      }

      return true;
    }


    static public List<double> GetLengthsListForBolt(ConnectorData bolt)
    {
      return GetLengthsListForBolt(bolt.m_iElementId, bolt.m_rThreadDiameter);
    }

    /// <summary>
    /// Returns the distinct detail lengths of the bolt variants with this element ID and diameter,
    /// in ascending order. Lengths are deduplicated with fuzzy equality, so 40, 40.0000001 and 50
    /// give [40, 50].
    /// </summary>
    static public List<double> GetLengthsListForBolt(long elementId, double diameter)
    {
      var komaBoltsVariants = KmDbBoltedConnection.GetComponentsByDiameter<KmDbBolt>(elementId, diameter);
      var components = new List<double>();
      foreach (var komaBv in komaBoltsVariants)
      {
        var rLng = komaBv.m_rDetailLength;
        if (components.FindIndex(x => rLng.FEQ(x)) < 0)
          components.Add(rLng);
      }

      components.Sort();
      return components;
    }

    /// <summary>
    /// Lists the bolt diameters that at least one nut candidate and at least one washer candidate
    /// also have, deduplicated and sorted. If the data has no nuts or no washers, no diameter can
    /// match and the list is empty.
    /// </summary>
    static public List<double> GetDiametersListForCurrentComponents(BoltedConnectionData data)
    {
      var komaBolts = KmDbBoltedConnection.GetOrReadComponentsFromCache<KmDbBolt>(data.m_connector.m_iElementId);
      List<KmDbNut> komaNuts = new List<KmDbNut>();
      foreach (var nut in data.NutsArr)
      {
        var ruts = KmDbBoltedConnection.GetOrReadComponentsFromCache<KmDbNut>(nut.m_iElementId);
        komaNuts.AddRange(ruts);
      }

      var komaWashers = new List<KmDbWasher>();
      foreach (var washer in data.WashersArr)
      {
        var washs = KmDbBoltedConnection.GetOrReadComponentsFromCache<KmDbWasher>(washer.m_iElementId);
        komaWashers.AddRange(washs);
      }

      var components = new List<double>();
      foreach (var komaBalt in komaBolts)
      {
        var rDiamBt = komaBalt.GetActualDiameter();
        if (components.FindIndex(x => rDiamBt.FEQ(x)) >= 0)
          continue;
        if (komaNuts.FindIndex(x => rDiamBt.FEQ(x.GetActualDiameter())) < 0)
          continue;
        if (komaWashers.FindIndex(x => rDiamBt.FEQ(x.GetActualDiameter())) < 0)
          continue;
        components.Add(rDiamBt);
      }

      components.Sort();

      return components;
    }

    /// <summary>
    /// Collects the distinct sizes of nut variants whose actual diameter fuzzily equals the nut's
    /// inner diameter. The list keeps the order the variants are read in and is not sorted.
    /// </summary>
    static public List<double> GetSizesListForCurrentNut(NutData nut)
    {
      var komaNuts = KmDbBoltedConnection.GetOrReadComponentsFromCache<KmDbNut>(nut.m_iElementId);
      var components = new List<double>();
      foreach (var dbNut in komaNuts)
      {
        var rDiam = dbNut.GetActualDiameter();
        var rDiamBt = nut.m_rInnerDiameter;

        if (!rDiamBt.FEQ(rDiam))
          continue;

        if (components.FindIndex(x => dbNut.m_rSize.FEQ(x)) >= 0)
          continue;
        components.Add(dbNut.m_rSize);
      }

      return components;
    }

    /// <summary>
    /// rRadius is the distance from centre to corner. Seven points are added, the last repeating
    /// the first, so the outline closes: it starts at (0, rRadius) and each step turns 60 degrees
    /// about Z. The outline sits at z = h/2 and is extruded down by h, so the prism spans -h/2 to
    /// h/2.
    /// </summary>
    static public Mc3D.SolidBody CreateHexagon(double rRadius, double rHeight)
    {
      var pl3d = new Polyline3d();
      var vec = new Vector3d(0, rRadius, 0);
      const int iVerticesN = 6;
      double rAngle = Pelvira.Util.AtoR(360.0 / iVerticesN);
      for (int i = 0; i < iVerticesN + 1; ++i)
      {
        var pt = vec.GetVectorAsPoint();
        pt.Z = rHeight * 0.5;
        pl3d.Points.Add(pt);
        vec = vec.RotateBy(rAngle, Vector3d.ZAxis);
      }

      var hex = new Mc3D.SolidBody(true);
      hex.Extrude(pl3d, -Vector3d.ZAxis, rHeight, BoolOperType.kJoin);

      return hex;
    }

    /// <summary>
    /// The circle sits at z = h/2 and is extruded downward, so the cylinder is centred on z = 0
    /// like the hexagon.
    /// </summary>
    public static Mc3D.SolidBody CreateCylinder(double rRadius, double rHeight)
    {
      var originalBody = new Mc3D.SolidBody(true);
      var arc = new CircArc3d(new Point3d(0, 0, rHeight * 0.5), Vector3d.ZAxis, rRadius);
      originalBody.Extrude(arc, -Vector3d.ZAxis, rHeight, BoolOperType.kJoin);
      return originalBody;
    }

    /// <summary>
    /// Extrudes the circle along +Z by rHeight, then cuts a second extrusion of the same circle
    /// tapered by rAngleDeg (converted to radians). Callers subtract the result as a chamfer and
    /// pass a negative height for bottom faces.
    /// </summary>
    public static Mc3D.SolidBody CreateRoundChamferForm(Point3d ptOrigin, double rRadius, double rHeight, double rAngleDeg)
    {
      var arc = new CircArc3d(ptOrigin, Vector3d.ZAxis, rRadius);
      var chamferForm = new Mc3D.SolidBody(true);
      chamferForm.Extrude(arc, Vector3d.ZAxis, rHeight, BoolOperType.kJoin);
      chamferForm.Extrude(arc, Vector3d.ZAxis, rHeight, BoolOperType.kCut, Pelvira.Util.AtoR(rAngleDeg));
      return chamferForm;
    }

    public static Mc3D.SolidBody CreateWasher(double rOuterRadius, double rHeight, double rInnerRadius)
    {
      var washer = CreateCylinder(rOuterRadius, rHeight);
      // The hole radius is clamped to the outer radius, so the cut never exceeds the washer's
      // outline.
      rInnerRadius = Math.Min(rInnerRadius, rOuterRadius);
      var arc = new CircArc3d(new Point3d(0, 0, rHeight * 0.5), Vector3d.ZAxis, rInnerRadius);
      washer.Extrude(arc, -Vector3d.ZAxis, rHeight, BoolOperType.kCut);
      return washer;
    }

    public static Mc3D.SolidBody CreateNut(double rOuterRadius, double rInnerRadius, double rHeight, double rTopChamfer, double rBottomChamfer)
    {
      var nut = CreateHexagon(rOuterRadius, rHeight);

      // Across the flats, the hexagon reaches outer radius times sin 60 from the centre. For an
      // outer radius of 10 this is about 8.66, and the hole radius is clamped to it.
      var rInscribeRadius = (rOuterRadius * SIN60);

      rInnerRadius = Math.Min(rInnerRadius, rInscribeRadius);
      double h2 = rHeight * 0.5;
      var arc = new CircArc3d(new Point3d(0, 0, h2), Vector3d.ZAxis, rInnerRadius);
      nut.Extrude(arc, -Vector3d.ZAxis, rHeight, BoolOperType.kCut);

      if (rTopChamfer.FGT(0.0))
      {
        // The top chamfer form starts rTopChamfer below the top face at h/2 and rises to it. The
        // bottom chamfer form mirrors this with a negative height.
        var chamfer = CreateRoundChamferForm(new Point3d(0, 0, h2 - rTopChamfer), rOuterRadius, rTopChamfer, 45.0);
        nut.BooleanOperation(chamfer, PartFeatureOperation.Cut);
      }

      if (rBottomChamfer.FGT(0.0))
      {
        var chamfer = CreateRoundChamferForm(new Point3d(0, 0, -(h2 - rBottomChamfer)), rOuterRadius, -rBottomChamfer, 45.0);
        nut.BooleanOperation(chamfer, PartFeatureOperation.Cut);
      }

      return nut;
    }

    /// <summary>
    /// Converts the thread diameter to a radius and builds a plain cylinder of the rod length,
    /// centred on z = 0.
    /// </summary>
    public static Mc3D.SolidBody CreateStud(ConnectorData data)
    {
      return CreateStud(data.m_rThreadDiameter * 0.5, data.m_rLengthOfTheRod, 0.0);
    }

    public static Mc3D.SolidBody CreateStud(double rThreadRadius, double rThreadHeight, double rOffset)
    {
      return CreateCylinder(rThreadRadius, rThreadHeight);
    }

    /// <summary>
    /// With bChamfers false both chamfer sizes are 0, and the FGT(0.0) checks in the other overload
    /// then skip both chamfer cuts.
    /// </summary>
    public static Mc3D.SolidBody CreateBolt(ConnectorData data, bool bChamfers)
    {
      double rChamferSize = 0.0;
      if (bChamfers)
        rChamferSize = data.m_rChamferSize;
      return CreateBolt(data.HeadRadius, data.m_rHeadHeight, data.m_rThreadDiameter * 0.5, data.m_rLengthOfTheRod, rChamferSize, rChamferSize);
    }

    /// <summary>
    /// The head is moved up to span 0 to rHeadHeight and the shank down to span -rThreadHeight to
    /// 0, so z = 0 is the underside of the head. The thread radius is clamped to the head's
    /// across-flats distance: a head radius of 10 with a thread radius of 9 gives 8.66.
    /// </summary>
    public static Mc3D.SolidBody CreateBolt(double rHeadRadius, double rHeadHeight, double rThreadRadius, double rThreadHeight, double rHeadChamfer, double rThreadChamfer)
    {
      var head = CreateHexagon(rHeadRadius, rHeadHeight);
      var displacement = new Vector3d(0, 0, rHeadHeight * 0.5);
      head.TransformBy(Matrix3d.Displacement(displacement));

      double smallestRadius = rHeadRadius * SIN60;
      rThreadRadius = Math.Min(rThreadRadius, smallestRadius);
      var stud = CreateCylinder(rThreadRadius, rThreadHeight);
      displacement = new Vector3d(0, 0, -rThreadHeight * 0.5);
      stud.TransformBy(Matrix3d.Displacement(displacement));

      head.AppendModelFrom(stud);

      if (rHeadChamfer.FGT(0.0))
      {
        var chamfer = CreateRoundChamferForm(new Point3d(0, 0, rHeadHeight - rHeadChamfer), rHeadRadius, rHeadChamfer, 45.0);
        head.BooleanOperation(chamfer, PartFeatureOperation.Cut);
      }

      if (rThreadChamfer.FGT(0.0))
      {
        var chamfer = CreateRoundChamferForm(new Point3d(0, 0, -(rThreadHeight - rThreadChamfer)), rThreadRadius, -rThreadChamfer, 45.0);
        head.BooleanOperation(chamfer, PartFeatureOperation.Cut);
      }

      return head;
    }

    /// <summary>
    /// Stacks a washer and a nut below z = 0. With a washer height of 3 and a nut height of 8, the
    /// washer spans -3 to 0 and the nut spans -11 to -3. The washer is then merged into the nut
    /// body, which is returned.
    /// </summary>
    public static SolidBody CreateScrewAndWasher(NutData nut, WasherData washer)
    {
      var nutBody = CreateNut(nut.OuterRadius, nut.m_rInnerDiameter * 0.5, nut.m_rHeight, nut.m_rChamferSize, nut.m_rChamferSize);
      var washerBody = CreateWasher(washer.m_rOuterDiameter * 0.5, washer.m_rHeight, washer.m_rInnerDiameter * 0.5);
      double h = washer.m_rHeight * 0.5;
      var vec = -Vector3d.ZAxis * h;
      washerBody.TransformBy(Matrix3d.Displacement(vec));
      h = nut.m_rHeight * 0.5;
      vec = -Vector3d.ZAxis * (washer.m_rHeight + h);
      nutBody.TransformBy(Matrix3d.Displacement(vec));

      nutBody.AppendModelFrom(washerBody);

      return nutBody;
    }

    /// <summary>
    /// Builds the side view of a hole in the XY plane: a rectangle of hole-diameter width that
    /// starts below the total washer height (height times count, summed) and extends rDepth
    /// further. The rectangle's linetype scale grows with the hole radius and rLineScale.
    /// </summary>
    public static List<EntityGeometry> CreateHoleSideGeometry(BoltedConnectionData bcData, double rDepth, double rLineScale)
    {
      var raGeometry = new List<EntityGeometry>();

      double rWashersHeight = 0.0;
      foreach (var washer in bcData.WashersArr)
      {
        int iNumOfWashers = washer.GetCount(0);
        rWashersHeight += washer.m_rHeight * iNumOfWashers;
      }

      double rDiam4holeGeometry = bcData.GetHoleDiameter();
      rDiam4holeGeometry *= 0.5;

      var rLeft = -rDiam4holeGeometry;
      var rRight = rDiam4holeGeometry;
      var rTop = rWashersHeight;
      var rBottom = rWashersHeight + rDepth;

      var ptLeftBottom = new Point3d(rLeft, rBottom, 0);
      var ptRightTop = new Point3d(rRight, rTop, 0);

      var polyHole = (EntityGeometry)Polyline3d.CreateRectangle(ptLeftBottom, ptRightTop);
      polyHole.LineType = 5;    //"_CENTER2"
      polyHole.LineTypeScale = rDiam4holeGeometry * rLineScale * (0.5 / 100.0); // MC-8940

      // The axis line runs along x = 0 and extends a quarter of the depth past each end of the
      // rectangle. With washer height W and depth 40, the rectangle spans y = W to W + 40 and the
      // line spans W - 10 to W + 50. The line is added to the list before the rectangle.
      double rLeggend = rDepth * 0.25;
      ptRightTop.X = 0.0;
      ptRightTop.Y -= rLeggend;
      ptLeftBottom.X = 0.0;
      ptLeftBottom.Y += rLeggend;
      var lsLeggend = (EntityGeometry)new LineSeg3d(ptLeftBottom, ptRightTop);
      lsLeggend.LineType = 6;   //"_DASHED2"
      lsLeggend.LineTypeScale = rDepth * rLineScale * (0.5 / 500.0); // MC-8940
      raGeometry.Add(lsLeggend);
      raGeometry.Add(polyHole);

      return raGeometry;
    }
    #endregion bodies

    #region Localization
    public static SortedDictionary<ViewType3D, String> GetLocalizedViewTypes3D()
    {
      // SortedDictionary orders the entries by enum value, not by the order in which they are
      // listed.
      return new SortedDictionary<ViewType3D, String>
          {
              {ViewType3D.Full, Strings.FullView},
              {ViewType3D.Axial, Strings.Axials}
          };
    }
    public static SortedDictionary<ViewType2D, String> GetLocalizedViewTypes2D()
    {
      // Each schematic label is the schematic caption followed by the bolt or hole kind in
      // parentheses.
      return new SortedDictionary<ViewType2D, String>
            {
                {ViewType2D.Full, Strings.FullView},
                {ViewType2D.TempBolts, Strings.ObjPresentType_Schematic + " (" + Strings.TemporaryBolts + ")"},
                {ViewType2D.HighDurableBolts, Strings.ObjPresentType_Schematic + " (" + Strings.HighStrengthBolts + ")"},
                {ViewType2D.PermanentBolts, Strings.ObjPresentType_Schematic + " (" + Strings.PermanentBolts + ")"},
                {ViewType2D.SelfTappingBolts, Strings.ObjPresentType_Schematic + " (" + Strings.SelfTappingBolts + ")"},
                {ViewType2D.Holes, Strings.ObjPresentType_Schematic + " (" + Strings.Holes + ")"}
            };
    }

    public static SortedDictionary<McParametricObject.ViewType, string> GetLocalizedParametricViewTypes()
    {
      // Labels come from KmObject.ParametricViewTypeToString, so this table holds no strings of
      // its own.
      return new SortedDictionary<McParametricObject.ViewType, string>
            {
                {McParametricObject.ViewType.Section, KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Section)},
                {McParametricObject.ViewType.Front, KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Front)},
                {McParametricObject.ViewType.Top, KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Top)},
                {McParametricObject.ViewType.Right, KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Right)},
                {McParametricObject.ViewType.Bottom, KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Bottom)},
                {McParametricObject.ViewType.Back, KmObject.ParametricViewTypeToString(McParametricObject.ViewType.Back)}
            };
    }
    #endregion
  }
}

/*
 * Models the bars of one direction of a reinforcement grid. Step count, step length, an optional
 * additional step, start and end offsets and a vertical displacement are turned into bar axis
 * segments centred on the local origin. RebuildGeometry lays these segments out and then cuts them
 * by the grid's cut contours. The dot, side and front projection methods turn the segments into
 * drawable geometry shifted by multiples of the bar radius. Bar length comes from the opposite
 * distribution's length, and hit testing maps a point to a geometry index (GSMarker) plus a
 * parameter and back. The dimension side, removed dimension slots and the mark note id change only
 * after the grid's TryModify succeeds.
 */
using System;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Services;
using Pelvira.Dimensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace McKM
{
    public partial class RfGridInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
		public partial class InnerDistribution :
			IMcSerializable,
			IMcStreamSerializable
		{
			/// <summary>
			/// Bars are stepped along this direction, and each bar runs along its perpendicular
			/// (see RebuildLinesGeometry).
			/// </summary>
			private Vector3d m__vDirection = Vector3d.XAxis;

			public string RfStandard => m_sRfStandard;

			public string RfClass => m_sRfClass;

			public double Diameter => m_rDiameter;

			public double MassPerUnit => m_rMassPerUnit;

			public int StepsCount
			{
				get { return m_iStepsCount; }
				set { SetStepsCount(value); }
			}

			/// <summary>
			/// Counts the bar positions: steps + 1, plus one when the additional step is non-zero,
			/// whatever its sign; for example 10 steps with an additional step of -50 gives 12.
			/// </summary>
			public int ElementsCount
			{
				get
				{
					int iCnt = m_iStepsCount + 1;
					if (!Util.FEQ(m_rAdditionalStep, 0.0))
						iCnt++;
					return iCnt;
				}
			}

			public double StepLength
			{
				get { return m_rStep; }
				set { SetStepLength(value); }
			}

			public double AdditionalStep
			{
				get { return m_rAdditionalStep; }
				set { SetAdditionalStep(value); }
			}

			public double EndOffset
			{
				get { return m_rEndOffset; }
				set { SetEndOffset(value); }
			}

			public double StartOffset
			{
				get { return m_rStartOffset; }
				set { SetStartOffset(value); }
			}

			public double BarLength
			{
				get { return GetBarLength(); }
			}

			public double VerticalDisplacement
			{
				get { return m_rVerticalDisplacement; }
				set { SetVerticalDisplacement(value); }
			}

			/// <summary>
			/// Span covered by the regular steps only, e.g. 10 steps of 100 give 1000; the
			/// additional step and offsets are added in GetDistribLength.
			/// </summary>
			public double StepsRange
			{
				get { return m_rStep * m_iStepsCount; }
			}

			public int CachedGeomCount
			{
				get { return m__cachedProjectionGeom.Count; }
			}

			/// <summary>
			/// Indexed in parallel with m_listOffsetDimensions; RemoveDim nulls a slot instead of
			/// removing it so the two lists stay aligned.
			/// </summary>
			private readonly List<McObjectId> m_listDimensionsIds = new List<McObjectId>();
			private readonly List<double> m_listOffsetDimensions = new List<double>();
			/// <summary>
			/// Bar axes in grid-local coordinates, centred on the origin, rebuilt and then cut in
			/// RebuildGeometry; every projection, hit test, mass and explode result reads from it.
			/// </summary>
			private readonly List<LineSeg3d> m__listBarsAxis = new List<LineSeg3d>();
			/// <summary>
			/// Projection geometry stored for hit testing in non-front views; OnGetParamAtPoint and
			/// OnGetPointAtParam both read it and match entries by GSMarker.
			/// </summary>
			private readonly List<EntityGeometry> m__cachedProjectionGeom = new List<EntityGeometry>();
			private McObjectId m_markNoteId = McObjectId.Null;

			public McObjectId MarkNoteID
			{
				get
				{
					return m_markNoteId;
				}
			}

			public bool DimensionSide
			{
				get { return m_bDimensionsSide; }
			}

			/// <summary>
			/// Chooses which side dimensions are placed on; changing it through SetDimensionSide
			/// discards the saved offsets.
			/// </summary>
			private bool m_bDimensionsSide = true;
			private string m_sRfStandard = "";
			private string m_sRfClass = "";
			private double m_rDiameter = 10;
			private int m_iStepsCount = 10;
			private double m_rStep = 100;

			/// <summary>
			/// The owning grid is needed to find the opposite distribution for bar length, and
			/// dirEnum selects the horizontal-only rules (displacement shortening, mark position,
			/// hit-test Data).
			/// </summary>
			internal InnerDistribution(RfGridInstance grid, RfGridDistribDirection dirEnum)
			{
				m__grid = grid;
                m__dirEnum = dirEnum;
			}

            /// <summary>
            /// Keeps the mark note's scale equal to the grid's; does nothing when there is no note
            /// or its id does not resolve to an McCdEntity.
            /// </summary>
            public void OnScaleChanged()
            {
                if (m_markNoteId.IsNull)
                    return;

                McCdEntity noteEnt = m_markNoteId.GetObjectOfType<McCdEntity>();
				if (noteEnt == null)
					return;

                double scale = m__grid.DbEntity.Scale;
                if (!Util.FEQ(scale, noteEnt.DbEntity.Scale))
                    noteEnt.DbEntity.Scale = scale;
            }

            /// <summary>
            /// Erases every non-null dimension except those already inside a group operation, then
            /// clears both parallel lists so a second call finds nothing; the note id is reset even
            /// when the note itself was left for the group operation.
            /// </summary>
            internal void OnErase()
			{
				if (m_listDimensionsIds.Count > 0)
				{
					foreach (var id in m_listDimensionsIds)
                    {
                        if (id.IsNull || McObjectManager.IsInGroupOperation(id))
                            continue;
                        McObjectManager.Erase(id);
					}
				}
				m_listDimensionsIds.Clear();
                m_listOffsetDimensions.Clear();
                
                if (!McObjectManager.IsInGroupOperation(m_markNoteId))
					McObjectManager.Erase(m_markNoteId);
                m_markNoteId = McObjectId.Null;
			}

			/// <summary>
			/// Only the mark note is refreshed here; ids of dimensions in objsSet are ignored.
			/// </summary>
			internal bool UpdateDependedObjects(HashSet<McObjectId> objsSet)
			{
                bool modified = false;
                if (objsSet.Contains(m_markNoteId))
                    modified |= UpdateMarkNote();
                
                return modified;
			}

			/// <summary>
			/// True both for an empty list and for a list whose every slot was nulled by RemoveDim.
			/// </summary>
			public bool IsAllDimsErased()
			{
				if (m_listDimensionsIds.Count == 0)
					return true;
                foreach (var id in m_listDimensionsIds)
                {
					if (!id.IsNull)
						return false;
				}
				return true;
			}

			/// <summary>
			/// Projects each bar axis to a dot along the distribution direction, then shifts it by
			/// vOffset in units of the bar radius (diameter 10 and vOffset (0,1,0) move every
			/// center 5 along Y). Returns the nearest index, the first on a tie, or -1 when there
			/// are no bars.
			/// </summary>
			internal int GetClosestProjectionBarIndex(Point3d localPt, RfPresentationMode presentationMode, Vector3d vOffset)
			{
				List<Point3d> centers = RfUtil.GetDotProjections(m__listBarsAxis, m__vDirection);

				double dR = this.Diameter * 0.5;
				Matrix3d mOffs = Matrix3d.Displacement(vOffset * dR);

				int idx = -1;
				double dMinDist = Double.MaxValue;
				for (int i = 0; i < centers.Count; i++)
				{
					Point3d center = centers[i].TransformBy(mOffs);
					
					double dist = center.DistanceTo(localPt);
					if (dist < dMinDist)
					{
						idx = i;
						dMinDist = dist;
					}
				}
				return idx;
			}

			internal Point3d GetProjectionBarLocalCenter(int idx, RfPresentationMode presentationMode, Vector3d vOffset)
			{
				List<Point3d> centers = RfUtil.GetDotProjections(m__listBarsAxis, m__vDirection);

				// Too large an index is clamped to the last bar; a negative index, or no bars at
				// all, yields the origin.
				idx = Math.Min(idx, centers.Count - 1);
				if (idx < 0 || idx >= centers.Count)
					return Point3d.Origin;

				double dR = Diameter * 0.5;
				Matrix3d mOffs = Matrix3d.Displacement(vOffset * dR);
				return centers[idx].TransformBy(mOffs);
			}

			/// <summary>
			/// Returns false when the side is unchanged or the grid refuses modification; otherwise
			/// the saved offsets are reset before the dimensions are updated so they are placed
			/// fresh on the new side.
			/// </summary>
			public bool SetDimensionSide(bool value)
			{
				if (m_bDimensionsSide == value)
					return false;

				if (! m__grid.TryModify())
					return false;

				m_bDimensionsSide = value;
                ResetDimensionsOffset();
				UpdateDimensions();
				return true;
			}

			/// <summary>
			/// Stores how far the user moved a dimension line: the signed distance from the
			/// midpoint of its two measured points along the unit perpendicular of the measured
			/// direction. For points (0,0) and (100,0) with the line at (50,20), the offset has
			/// magnitude 20.
			/// </summary>
			internal bool SaveDimensionOffset(McObjectId id)
            {
                int idx = m_listDimensionsIds.IndexOf(id);
                if (idx < 0)
                    return false;

                if (idx > -1 && idx < m_listOffsetDimensions.Count)
                {
                    McLinearDimension dimension = id.GetObjectOfType<McLinearDimension>();
                    if (dimension == null)
                        return false;

                    Point3d start = dimension.GetPosition(0);
                    Vector3d dimDir = dimension.GetPosition(1) - start;

                    Point3d center = start + dimDir * 0.5;
                    Vector3d vPerp = dimDir.GetPerpendicularVector().GetNormal();
                    double dOffs = (dimension.LinePosition - center).DotProduct(vPerp);

                    // An offset equal within tolerance to the stored one is not a change, so the
                    // grid is not modified.
                    if (Util.FEQ(m_listOffsetDimensions[idx], dOffs))
                        return false;

                
                    m__grid.TryModify();
                    m_listOffsetDimensions[idx] = dOffs;
                }
                return true;
            }

            /// <summary>
            /// Nulls the slot rather than removing it so later indices still match
            /// m_listOffsetDimensions.
            /// </summary>
            internal bool RemoveDim(McObjectId id)
            {
                int idx = m_listDimensionsIds.IndexOf(id);
                if (idx < 0)
                    return false;
                
                if (!m__grid.TryModify())
                    return false;

                m_listDimensionsIds[idx] = McObjectId.Null;
                return true;
            }

            /// <summary>
            /// Order matters: cutting needs the freshly laid out axes, and dimensions are rebuilt
            /// from the cut result only when requested.
            /// </summary>
            internal void RebuildGeometry(bool bRebuildDims)
			{
				RebuildLinesGeometry();
				CutLinesGeometry(m__grid.m_listCutContours);

				if (bRebuildDims)
					RebuildDimensions();
			}

			/// <summary>
			/// Lays out bars from the start edge so the whole distribution is centred on the
			/// origin. Example: 2 steps of 100, no offsets, additional step 50: length 250, start
			/// at -125, bars at -125, -25, 75 and the extra one at 125 along the direction, with
			/// displacement signs -, +, -, +.
			/// </summary>
			void RebuildLinesGeometry()
			{
				m__listBarsAxis.Clear();

				double dDistribLength = GetDistribLength();
				double dBarLength = BarLength;

				Vector3d vPerp = m__vDirection.GetPerpendicularVector();
				// Half the distribution length along the direction and half the bar length along
				// the perpendicular; subtracting it from the origin gives the start corner.
				Vector3d vPos = m__vDirection * dDistribLength * 0.5 + vPerp * dBarLength * 0.5;

				Point3d pt = Point3d.Origin - vPos; // Ставим в начало координат
				pt += m__vDirection * m_rStartOffset;

				Vector3d vBarLength = vPerp * dBarLength;

				Vector3d vDisplLngth = vPerp * m_rVerticalDisplacement;

				// При наличии доп. шага, ставим сначала его
				if (Util.FLT(m_rAdditionalStep, 0.0))
				{
					// A leading additional bar always takes the positive displacement, and the
					// regular bars then begin with the negative one.
					Point3d ptDisp = pt + vDisplLngth;
					m__listBarsAxis.Add(new LineSeg3d(ptDisp, ptDisp + vBarLength));
					pt += m__vDirection * Math.Abs(m_rAdditionalStep);
				}

				Vector3d vStepLength = m__vDirection * m_rStep;

				int iCnt = m_iStepsCount + 1;

				bool bEven = false;
				for (int i = 0; i < iCnt; i++)
				{
					Point3d ptDisp = pt + GetVertDisplSign(bEven, vDisplLngth);
					m__listBarsAxis.Add(new LineSeg3d(ptDisp, ptDisp + vBarLength));

					// The position is not advanced past the last regular bar, so a trailing
					// additional step is measured from that bar.
					if (i < iCnt - 1)
						pt += vStepLength;
					bEven = !bEven;
				}

				if (Util.FGT(m_rAdditionalStep, 0.0))
				{
					pt += m__vDirection * m_rAdditionalStep;

					Point3d ptDisp = pt + GetVertDisplSign(bEven, vDisplLngth);
                    m__listBarsAxis.Add(new LineSeg3d(ptDisp, ptDisp + vBarLength));
				}
			}

			/// <summary>
			/// Alternates the bar's displacement sign: false gives -vDispl, true gives +vDispl.
			/// </summary>
			Vector3d GetVertDisplSign(bool bEven, Vector3d vDispl)
			{
				return bEven ? vDispl : -vDispl;
            }

			/// <summary>
			/// The output of each contour becomes the input of the next, so later contours cut what
			/// earlier ones left; null or empty input leaves the axes untouched.
			/// </summary>
			void CutLinesGeometry(List<RfGridInstance.CutContoursData> cutContours)
			{
				if (cutContours == null || cutContours.Count == 0)
					return;

				List<LineSeg3d> cutedLines = new List<LineSeg3d>(m__listBarsAxis);
				foreach (var contData in cutContours)
				{
					cutedLines = contData.CutSegmentsApplyOverhangs(cutedLines);
				}

				m__listBarsAxis.Clear();
				m__listBarsAxis.AddRange(cutedLines);
			}

            /// <summary>
            /// FiniteBars mode returns only the edge bars: the first, the first regular bar when
            /// the additional step is negative, the bar before the last when it is positive, and
            /// the last. For 12 axes and a negative additional step that gives indices 0, 1 and 11;
            /// other modes return every axis.
            /// </summary>
            public List<LineSeg3d> GetBarsAxis(RfPresentationMode presentationMode)
			{
				List<LineSeg3d> axis = new List<LineSeg3d>();
				if (presentationMode == RfPresentationMode.FiniteBars)
				{
					if (m__listBarsAxis.Count > 0)
					{
						axis.Add(m__listBarsAxis[0]);
						if (m__listBarsAxis.Count > 1)
						{
							// Смещение начала, если есть дополнительный шаг - добавляем следующую линию 
							if (Util.FLT(m_rAdditionalStep, 0.0))
								axis.Add(m__listBarsAxis[1]);
							
							int iAxCnt = m__listBarsAxis.Count - 1;
							if (Util.FGT(m_rAdditionalStep, 0.0))
								axis.Add(m__listBarsAxis[iAxCnt - 1]);

							axis.Add(m__listBarsAxis[iAxCnt]);
						}
					}
					return axis;
				}

				axis.AddRange(m__listBarsAxis);
				return axis;
			}

			/// <summary>
			/// The offset is scaled by the bar radius and applied to the contours as well as the
			/// geometry so both stay aligned.
			/// </summary>
			internal List<EntityGeometry> GetDotProjections(RfPresentationMode presentationMode, RfBarInstance.ViewType viewType, Vector3d vOffset, out List<Polyline3d> contours)
			{
				List<LineSeg3d> lines = GetBarsAxis(presentationMode);

				double dBarD = this.Diameter * 0.5;
				List<EntityGeometry> geoms = RfUtil.GetDotProjections(lines, dBarD, m__vDirection, viewType, out contours);

				Matrix3d mOffs = Matrix3d.Displacement(vOffset * dBarD);
				foreach (var geom in geoms)
					geom.TransformBy(mOffs);

				if (contours != null)
				{
					foreach (var cont in contours)
						cont.TransformBy(mOffs);
				}
				return geoms;
			}

			/// <summary>
			/// A null list leaves the cache unchanged. Here vOffset is applied as given, without
			/// the radius scaling used by the projection methods.
			/// </summary>
			internal void SetCachedProjectionGeom(List<EntityGeometry> geoms, Vector3d vOffset)
			{
				if (geoms == null)
					return;

				m__cachedProjectionGeom.Clear();
				foreach (var geom in geoms) { 
					EntityGeometry ge = new EntityGeometry(geom);
					m__cachedProjectionGeom.Add(ge);
				}

				if (vOffset.IsZeroLength(KmUtil.Tol) == false)
				{
					Matrix3d mOffs = Matrix3d.Displacement(vOffset);
                    foreach (var geom in m__cachedProjectionGeom)
                    {
                        geom.TransformBy(mOffs);
					}
				}
			}

			/// <summary>
			/// bFlip reverses the viewing direction passed to RfUtil, and the result is shifted by
			/// vOffset in units of the radius.
			/// </summary>
			internal List<EntityGeometry> GetSideProjections(RfPresentationMode presentationMode, RfBarInstance.ViewType viewType, Vector3d vOffset, bool bFlip, out List<Polyline3d> contours)
			{
				List<LineSeg3d> lines = GetBarsAxis(presentationMode);
				double dDir = bFlip ? -1.0 : 1.0;
				Vector3d vDir = m__vDirection * dDir;

				double dR = Diameter * 0.5;
				var geoms = RfUtil.GetSideProjections(lines, dR, vDir, viewType, out contours);

				Matrix3d mOffs = Matrix3d.Displacement(vOffset * dR);
				foreach (var geom in geoms)
					geom.TransformBy(mOffs);
				if (contours != null)
				{
					foreach (var cont in contours)
						cont.TransformBy(mOffs);
				}

				return geoms;
			}

			public List<EntityGeometry> GetFrontProjections(RfPresentationMode presentationMode, RfBarInstance.ViewType viewType, out List<Polyline3d> barContours)
			{
				var axis = GetBarsAxis(presentationMode);
				// Unlike the dot and side projections, this passes the full diameter and applies
				// no offset.
				return RfUtil.SegmentsToRfBarsView(axis, Diameter, viewType, out barContours);
			}

			/// <summary>
			/// Groups bar lengths within tolerance, keeping the first length seen as the key;
			/// lengths 1000, 1000, 800 give (1000, 2) and (800, 1) in that order.
			/// </summary>
			public List<Tuple35<double, int>> GetCutBarsLengthsMap()
			{
				List<Tuple35<double, int>> dstList = new List<Tuple35<double, int>>(); 
				
				foreach (var line in m__listBarsAxis)
				{
					double rLng = line.Length;
					var pair = dstList.FirstOrDefault(
						delegate(Tuple35<double, int> kvp)
						{
							return Util.FEQ(kvp.First, rLng);
						}
						);
					if (pair == null)
					{
						pair = new Tuple35<double, int>(rLng, 0);
						dstList.Add(pair);
					}

					pair.Second++;
				}
				return dstList;
			}

			/// <summary>
			/// Bars span the opposite distribution, so their length is its distribution length; 1.0
			/// is returned when no opposite distribution exists. Horizontal bars lose twice the
			/// absolute displacement: 2000 with displacement 25 gives 1950. GetDistribLength reads
			/// only its own fields, so the two distributions do not call each other recursively.
			/// </summary>
			public double GetBarLength()
			{
				double dBarLength = 1.0;
				var otherG = m__grid.GetDistribution(RfGridInstance.GetOppostiteDirection(m__dirEnum));
				if (otherG == null)
                    return dBarLength;

				dBarLength = otherG.GetDistribLength();
				if (m__dirEnum == RfGridDistribDirection.Horizontal)
					dBarLength -= Math.Abs(VerticalDisplacement * 2.0);

				return dBarLength;
			}

            public double GetAllBarsLength()
            {
                // Uses the nominal bar length, not the lengths left after cutting.
                return ElementsCount * BarLength;
            }

            public double GetDistribLength()
			{
				return StepsRange + Math.Abs(m_rAdditionalStep) + m_rStartOffset + m_rEndOffset; 
			}

			/// <summary>
			/// A direction pointing along the distribution selects the end offset; an opposite or
			/// perpendicular one selects the start offset.
			/// </summary>
			public double GetOffsetByDirection(Vector3d dir)
			{
				return (Util.FGT(m__vDirection.DotProduct(dir), 0.0))
							? EndOffset
							: StartOffset;
			}

			/// <summary>
			/// Diagonal grids sum the actual, possibly cut, axis lengths; other grids use the
			/// nominal length times the count, e.g. 0.617 × 1000 × 12 × 0.001 = 7.404.
			/// </summary>
			internal double GetMass()
			{
				double dULens = 0.0;
				if (m__grid.GridType == RfGridType.Diagonal)
				{
					dULens = m__listBarsAxis.Sum(line => line.Length) * m_rMassPerUnit;
				}
				else
					dULens = m_rMassPerUnit * BarLength * ElementsCount;

				return dULens * 0.001;
			}

			/// <summary>
			/// Only one of NoteMark, Position and NoteDenomination is used, in that priority; Count
			/// is appended to whichever was chosen. An empty result becomes a single space, whereas
			/// MarkType None returns an empty string.
			/// </summary>
			public string GetMarkName()
            {
				RfGridMarkType markType = m__grid.MarkType;
				if (markType == RfGridMarkType.None)
					return "";
                
                var sbName = new System.Text.StringBuilder();
                if ((markType & RfGridMarkType.NoteMark) != 0) 
					sbName.Append(m__grid.GetPartPosition());
				else if ((markType & RfGridMarkType.Position) != 0)
				{
					// Horizontal distributions are position 2 and the other direction position 1.
					string positing = m__dirEnum == RfGridDistribDirection.Horizontal ? "2" : "1";
					sbName.Append(positing);
				}
				else if ((markType & RfGridMarkType.NoteDenomination) != 0)
					sbName.Append(m__grid.GetGostName());
				
				if ((markType & RfGridMarkType.Count) != 0)
					sbName.Append(string.Format(" ({0} {1})", "шт.", ElementsCount));

				string sRes = sbName.ToString();
				return !string.IsNullOrEmpty(sRes) ? sRes : " ";
            }

			/// <summary>
			/// The step line takes priority over diameter and class; when neither flag is set, a
			/// single space is returned.
			/// </summary>
			public string GetMarkName2()
			{
				RfGridMarkType markType = m__grid.MarkType;
				if (markType == RfGridMarkType.None)
					return "";

				if ((markType & RfGridMarkType.SecondLineStep) != 0)
					return string.Format("{0} {1}", Resources.Strings.Step, StepLength);
				if ((markType & RfGridMarkType.SecondLineDiameterClass) != 0)
					return string.Format("{0}{1} {2}", Resources.Strings.Rf_DiameterSign, Diameter, RfClass);

				return " ";
			}

			/// <summary>
			/// Produces one standalone bar per segment left after cutting by the grid's own
			/// contours, copying standard, class and diameter.
			/// </summary>
			internal List<RfBarInstance> OnExplode()
			{
				var lines = CutBarAxisBySelfContours();

				var bars = new List<RfBarInstance>();
				foreach (var segment in lines)
				{
					var bar = new RfBarInstance();
					bar.SetBaseShape(segment);
					bar.SetStandard(m_sRfStandard);
					bar.SetStandardClass(m_sRfClass);
					bar.SetDiameterByGost(m_rDiameter);
					bars.Add(bar);
				}
				return bars;
			}

            

            /// <summary>
            /// Contours are brought into the bars' frame through the inverse alignment offset
            /// before cutting. Outside contours are applied first with true, then inner contours
            /// with false; no bars gives an empty list.
            /// </summary>
            List<LineSeg3d> CutBarAxisBySelfContours()
            {
                var inLines = new List<LineSeg3d>();
                if (m__listBarsAxis.Count == 0)
                    return inLines;
                inLines.AddRange(m__listBarsAxis);

                Matrix3d offsMx = m__grid.GetALigmentOffsetMatrix();
                Matrix3d invOffsTfm = offsMx.Inverse();

                var outCont = m__grid.SelfOutsideContours;
                if (outCont != null)
                {
                    List<Polyline3d> outLines = outCont.ToList();
                    if (outLines.Count > 0)
					{
						outLines.ForEach(x => x.TransformBy(invOffsTfm));
						inLines = RfUtil.CutLineSegments(inLines, outLines, true);
					}
                }

                var inCont = m__grid.SelfContours;
                if (inCont != null)
				{
					List<Polyline3d> inLinesCont = inCont.ToList();
					if (inLinesCont.Count > 0)
					{
						inLinesCont.ForEach(x => x.TransformBy(invOffsTfm));
						inLines = RfUtil.CutLineSegments(inLines, inLinesCont, false);
					}
                }
                return inLines;
			}

            /// <summary>
            /// Finds the nearest geometry to pnt and reports its index as GSMarker and its
            /// parameter. If nothing is found, the defaults remain: Param 0, GSMarker -1 and
            /// rDistTo MaxValue.
            /// </summary>
            public McGeomParam OnGetParamAtPoint(Point3d pnt, out double rDistTo)
            {
				McGeomParam prm = new McGeomParam();
				prm.ID = m__grid.ID;
				prm.Param = 0;
				prm.GSMarker = -1;
				rDistTo = Double.MaxValue;

				// Data tells the caller which distribution was hit: 1 for horizontal, 2 for the
				// other direction.
				prm.Data = m__dirEnum == RfGridDistribDirection.Horizontal ? 1 : 2; 

				Matrix3d mWcs;
				m__grid.GetECS(out mWcs);

                Matrix3d mJointOffs = m__grid.GetALigmentOffsetMatrix();
				// Combines alignment offset and ECS so the inverse maps world points into the
				// bars' local frame.
				mJointOffs = mJointOffs.PreMultiplyBy(mWcs);
				Matrix3d mInvTfm = mJointOffs.Inverse();
				Point3d pt = pnt.TransformBy(mInvTfm);
				
				double dBest = Double.MaxValue;
				// Cached or schematic geometry is used outside the front view and whenever the
				// view is schematic.
				if (m__grid.Projection != RfProjectionView.Front || m__grid.PresentationMode == RfPresentationMode.Schematic)
				{
					var geomList = m__cachedProjectionGeom;
                    if (m__grid.PresentationMode == RfPresentationMode.Schematic)
                        geomList = m__grid.GetSchematicGeometry();
                    else
                        pt = pnt.TransformBy(mWcs.Inverse());

					if (geomList.Count == 0)
						return prm;

                    int idx = -1;
					for (int i = 0; i < geomList.Count; i++)
					{
						var geom = geomList[i];
						double dDist = geom.DistanceTo(pt);
						// A strict less-than keeps the earlier geometry when distances are equal.
						if (Util.FLT(dDist, dBest))
						{
							dBest = dDist;
							idx = i;
						}
					}
					
					// Вычисление top параметра
					if (idx > -1)
					{
						var geom = geomList[idx];
						Point3d ptClosest = geom.GetClosestPointTo(pt);
                        double par;
                        if (geom.GetParamAtPoint(ptClosest, out par))
                        {
							prm.Param = par;
                            prm.GSMarker = geom.GSMarker;
                            rDistTo = pt.DistanceTo(ptClosest);
                        }
					}

                    return prm;
				}
				
				// Front view: hit test against bar axes, where GSMarker is the bar index and Param
				// the segment parameter.
				if (m__listBarsAxis.Count == 0)
					return prm;

				// Вычисление top параметра
				int iPrm = -1;
                var listBars = m__listBarsAxis;
                if (m__grid.HostViewInst is KmJointInstance)
                {
                    // Если хост видовой тех. узел - можно попасть в оси по краям
                    // ставим хитвест между рамкой узла и арматурой вида на плоскости X
                    listBars = GetJointFrameLines(mInvTfm);
                    if (listBars.Count == 0)
                        return prm;
				}

                for (int i = 0; i < listBars.Count; i++)
				{
					var line = listBars[i];
					double dCurDist = line.DistanceTo(pt);

					if (Util.FLT(dCurDist, dBest))
					{
						dBest = dCurDist;
						iPrm = i;
					}
				}

				if (iPrm < 0)
					return prm;
				prm.GSMarker = iPrm;

				var ptOnCurve = listBars[iPrm].GetClosestPointTo(pt);

				prm.Param = ptOnCurve.Parameter;
				rDistTo = pt.DistanceTo(ptOnCurve.Point());
				return prm;
            }

            /// <summary>
            /// This must mirror the frames chosen in OnGetParamAtPoint: schematic geometry uses the
            /// alignment offset combined with the ECS, and cached geometry uses the ECS alone.
            /// </summary>
            public hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
            {
                if (param == null || param.ID != m__grid.ID)
                    return hresult.e_Fail;

				Matrix3d mWcs;
				m__grid.GetECS(out mWcs);

                Matrix3d mJointOffs = m__grid.GetALigmentOffsetMatrix();
                Matrix3d mTfm = mJointOffs.PreMultiplyBy(mWcs);

				if (m__grid.Projection != RfProjectionView.Front || m__grid.PresentationMode == RfPresentationMode.Schematic)
				{
                    // Если отображается схема - переключиться на ее геометрию
                    var geomList = m__cachedProjectionGeom;
                    if (m__grid.PresentationMode == RfPresentationMode.Schematic)
                    {
                        geomList = m__grid.GetSchematicGeometry();
                        mTfm = mJointOffs.PreMultiplyBy(mWcs);
                    }
                    else
                        mTfm = mWcs;

					if (geomList.Count == 0)
						return hresult.e_Fail;

					Point3d pt = new Point3d();
					foreach (var geomPart in geomList)
					{
						if (geomPart.GSMarker != param.GSMarker)
							continue;

						if (geomPart.GetPointAtParam(param.Param, ref pt))
						{
							pnt = pt.TransformBy(mTfm);
							if (null != geom)
								geom = geomPart.Clone() as EntityGeometry;

							return hresult.s_Ok;
						}
					}
					pnt = Point3d.Origin.TransformBy(mWcs);
					return hresult.s_Ok;
				}
				
				if (m__listBarsAxis.Count == 0)
					return hresult.e_Fail;

				var listBars = m__listBarsAxis;
                if (m__grid.HostViewInst is KmJointInstance)
                {
                    // Если хост видовой тех. узел - можно попасть в оси по краям
                    // ставим хитвест между рамкой узла и арматурой вида на плоскости X
                    listBars = GetJointFrameLines(mTfm.Inverse());
					if (listBars.Count == 0)
						return hresult.e_Fail;
				}

                // Out-of-range input is clamped: GSMarker 15 with 12 bars uses bar 11, and a
                // parameter of 1.3 becomes 1.0.
                int gIdx = RfExtensions.Clamp(param.GSMarker, 0, listBars.Count - 1);
                double prm = RfExtensions.Clamp(param.Param, 0.0, 1.0);
                Point3d ptOnBar = listBars[gIdx].EvalPoint(prm);
                pnt = ptOnBar.TransformBy(mTfm);
                return hresult.s_Ok;
            }

            /// <summary>
            /// The joint frame is cloned, moved to world coordinates by the joint's ECS and then
            /// into the bars' frame by invTfm. Only the parts of bar axes inside it that remain
            /// line segments are kept; a non-joint host or a failed cut yields an empty list.
            /// </summary>
            List<LineSeg3d> GetJointFrameLines(Matrix3d invTfm)
            {
                KmJointInstance vInst = m__grid.HostViewInst as KmJointInstance;
                if (vInst == null)
                    return new List<LineSeg3d>();

                Polyline3d frame = vInst.Frame.Clone() as Polyline3d;
                Matrix3d mTfm;
                vInst.GetECS(out mTfm);
                frame.TransformBy(mTfm);
                frame.TransformBy(invTfm);
                
                EntityGeometry[] totalGeoms = m__listBarsAxis.Select(l => new EntityGeometry(l)).ToArray();
                McCutter cutter = new McCutter();
                if (cutter.Cut(totalGeoms, frame) != hresult.s_Ok)
                    return new List<LineSeg3d>();

                List<LineSeg3d> result = new List<LineSeg3d>();
                foreach (var totalGeom in cutter.GetInnerGeometry())
                {
                    var totalln = totalGeom.LineSeg;
                    if (totalln == null)
                        continue;

                    result.Add(totalln);
                }
                return result;
            }

            /// <summary>
            /// Copies another distribution's settings through the setters in a fixed order; null is
            /// ignored.
            /// </summary>
            public void Set(RfGridInstance.InnerDistribution otherDistrib)
			{
				if (otherDistrib == null)
					return;

				SetRfStandard(otherDistrib.RfStandard);
				SetRfClass(otherDistrib.RfClass);
				SetDiameterByGost(otherDistrib.Diameter);
				SetAdditionalStep(otherDistrib.AdditionalStep);
				SetStepsCount(otherDistrib.StepsCount);
				SetStepLength(otherDistrib.StepLength);
				SetEndOffset(otherDistrib.EndOffset);
				SetStartOffset(otherDistrib.StartOffset);
                SetVerticalDisplacement(otherDistrib.VerticalDisplacement);
			}

			/// <summary>
			/// Clears the note only when id is the current note; otherwise returns false.
			/// </summary>
			public bool RemoveMarkNoteID(McObjectId id)
			{
				if (m_markNoteId.IsNull)
					return false;
				if (id != m_markNoteId)
					return false;

				return SetMarkNoteId(McObjectId.Null);
			}

			/// <summary>
			/// Returns true only when the id actually changed and the grid accepted modification.
			/// </summary>
			internal bool SetMarkNoteId(McObjectId id)
			{
				if (m_markNoteId == id)
					return false;
				
				if (! m__grid.TryModify())
					return false;

				m_markNoteId = id;
				return true;
			}
		}
	}
}

/*
 * Builds the flat drawing of a structural member instance for one view. For exact or simple
 * presentation it fetches each part of a single- or multi-part section from
 * McParametricDetailedCache, places it with rotation, offset, scale and clearance transforms, and
 * collects its exploded geometry and contours. For schematic presentation it draws an axis line or
 * a filled profile. The result is then shifted by an alignment offset built from bounds and
 * centre-of-mass data, recorded in the KmDrawInstData out value. When enabled, contours go to the
 * instance's Contours, possibly replaced by cut-profile contours from the helpers below, and a
 * hatch is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.Objects;
using Pelvira.Services;
using Pelvira.Mc3D;

namespace McKM
{
	public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
	{

		/// <summary>
		/// Returns null on any early failure: missing composite section, missing standard item or a
		/// cache miss. It also returns null when nothing was drawn. numGeomsPerObject receives one
		/// count per drawn part, and multiSectionsBounds one bound per composite part, both in
		/// drawing order.
		/// </summary>
		internal List<EntityGeometry> MakeInstance2DGeometry(KmObject.KmPresentType presentType, McParametricObject.ViewType viewType, KmObject.KmCompositeSectionType sectionType, bool bEnableAddContours, out KmDrawInstData data, List<int> numGeomsPerObject = null, List<BoundBlock> multiSectionsBounds = null)
		{
			// Assigned first so the out value exists even on the early null returns.
			data = new KmDrawInstData() {};
			List<EntityGeometry> outDrawGeometry = new List<EntityGeometry>();
			List<Polyline3d> outContours = new List<Polyline3d>();

			if (numGeomsPerObject != null)
				numGeomsPerObject.Clear();
			// The schematic draw type depends only on the view, so kLine or kProfile also steers
			// the alignment step below for exact and simple presentation.
			KmObject.KmSchematicDrawType schematicType = GetSchematicInstanceDrawType(viewType);
			if (presentType == KmObject.KmPresentType.kExact || presentType == KmObject.KmPresentType.kSimple)
			{
				CompositeSection compSection = null;
				if (CompositeSection.IsMutiObjectSection(sectionType))
				{
					// A missing standard item is passed as id 0; the loop below still returns null
					// for it.
					long stdItemID = (m_stdItem == null) ? 0 : m_stdItem.ElementID;
					compSection = KmMain.GetCompositeSection(sectionType, stdItemID);
					if (compSection == null)
						return null;
				}
				// Without a multi-part section the loop runs once and takes the single-part
				// branch.
				int iPartsCount = 1;
				if (null != compSection)
					iPartsCount = compSection.m_Parts.Count;

				// Holds the last fetched part, which the main-axes block at the end of each
				// iteration reads.
				McParametricObject ? part = null;
				for (int iPart = 0; iPart < iPartsCount; iPart++)
				{
					if (m_stdItem == null)
						return null;
					McParametricObjectRef poInfo3d = McParametricObjectRef.Make2dFrom(m_stdItem.StdPartRef);
					if (presentType == KmObject.KmPresentType.kExact)
						poInfo3d.m_IsSimpleView = false;
					else if (presentType == KmObject.KmPresentType.kSimple)
						poInfo3d.m_IsSimpleView = true;
					if (null != compSection)
					{
						// Each part keeps its own per-view settings; a part hidden in this view is
						// skipped entirely, including the main-axes lookup.
						StdPartSettings info = compSection.m_Parts[iPart].m_mapViewSettings[viewType];
						if (info.m_bHidden == true)
							continue;
						poInfo3d.m_ViewInXY = info.m_viewType;
						poInfo3d.m_HideHiddenLines = m_bLinesOfHiddenContour;
						part = McParametricDetailedCache.Get(poInfo3d);
						if (null == part)
							return null;
						double rRotation = compSection.m_Parts[iPart].GetExpressionResult(info.m_sExprRotation, part);
						double rOffsetX = compSection.m_Parts[iPart].GetExpressionResult(info.m_sExprOffsetX, part);
						double rOffsetY = compSection.m_Parts[iPart].GetExpressionResult(info.m_sExprOffsetY, part);
						Matrix3d m1 = Matrix3d.Rotation(Util.AtoR(rRotation), Vector3d.ZAxis, Point3d.Origin);
						Matrix3d m2 = Matrix3d.Displacement(Vector3d.XAxis * rOffsetX);
						Matrix3d m3 = Matrix3d.Displacement(Vector3d.YAxis * rOffsetY);
						// Composed in the order rotation (degrees converted by Util.AtoR), X
						// shift, Y shift.
						Matrix3d sectMatrix = m1.PreMultiplyBy(m2).PreMultiplyBy(m3);
						if (Util.FNE(part.DbEntity.DScale, this.DbEntity.DScale))
						{
							// Net factor is part.DScale / this.DScale; for example, a part at 1
							// and an instance at 2 give 0.5, and a part at 2 and an instance at 4
							// also give 0.5.
							Matrix3d matrScaleLocal = Matrix3d.Scaling(1 / this.DbEntity.DScale, Point3d.Origin);
							if (!KmUtil.Equ(part.DbEntity.DScale, 1))
								matrScaleLocal = matrScaleLocal.PreMultiplyBy(Matrix3d.Scaling(1 * part.DbEntity.DScale, Point3d.Origin));
							sectMatrix = sectMatrix.PreMultiplyBy(matrScaleLocal);
						}

						Matrix3d m = sectMatrix;
						// учитываем зазоры в только в трехкомпонентных сечениях
						int part_num = iPart;
						// For these section and view combinations, part 0 gets part 1's clearance
						// and every other part gets part 0's.
						if (	(SectionType == KmObject.KmCompositeSectionType.k2CrossEqualAngles && viewType == McParametricObject.ViewType.Section ) || 
								(SectionType == KmObject.KmCompositeSectionType.k2SolidClosedAngles && viewType != McParametricObject.ViewType.Section) )
						{
							if (iPart == 0)								
								part_num = 1;							
							else							
								part_num = 0;							
						}
						// m is sectMatrix plus the clearance shift and is what the drawn geometry
						// uses.
						m = HorizVertClearance(part_num, sectMatrix, viewType);
						

						List<EntityGeometry> outPartGeoms = part.DbEntity.Explode();
						foreach (EntityGeometry eg in outPartGeoms)
							eg.TransformBy(m);
						outDrawGeometry.AddRange(outPartGeoms);
						if (numGeomsPerObject != null)
							numGeomsPerObject.Add(outPartGeoms.Count);
						// Bounds are taken after the transform, so they match the drawn part and
						// can later feed the cut-profile contours.
						if (multiSectionsBounds != null)
							multiSectionsBounds.Add(KmUtil.GetOrthoBounds(outPartGeoms, false));


						Matrix3d ecs;
                        part.GetECS(out ecs);

						// Contours are stored in the part's own coordinates, so they are first
						// mapped through its ECS.
						foreach (Polyline3d pline in part.Contours)
						{
							Polyline3d transPline = pline.TransformBy(ecs) as Polyline3d;
							if (null == transPline)
								continue;
							Matrix3d ma = sectMatrix;
							// The clearance-adjusted matrix is used for contours only when either
							// clearance is non-zero; otherwise contours keep the plain section
							// matrix.
							if (!KmUtil.Equ(m_horizClearance, 0) || !KmUtil.Equ(m_vertClearance, 0))
							{
								ma = m;
							}
							Polyline3d scaledPline = transPline.TransformBy(ma) as Polyline3d;
							if (null == scaledPline)
								continue;
							outContours.Add(scaledPline);
						}
					}
					else
					{
						poInfo3d.m_ViewInXY = viewType;
						poInfo3d.m_HideHiddenLines = m_bLinesOfHiddenContour;
						part = McParametricDetailedCache.Get(poInfo3d);
						if (null == part)
							return null;
						// Same scale correction as the composite branch, but without rotation or
						// offsets.
						if (Util.FNE(part.DbEntity.DScale, this.DbEntity.DScale))
						{
							Matrix3d matrScaleLocal = Matrix3d.Scaling(1 / this.DbEntity.DScale, Point3d.Origin);
							List<EntityGeometry> explodedPart1 = part.DbEntity.Explode();
							if (!KmUtil.Equ(part.DbEntity.DScale, 1))
								matrScaleLocal = matrScaleLocal.PreMultiplyBy(Matrix3d.Scaling(1 * part.DbEntity.DScale, Point3d.Origin));
							foreach (EntityGeometry egg in explodedPart1)
								egg.TransformBy(matrScaleLocal);
							outDrawGeometry.AddRange(explodedPart1);
							if (numGeomsPerObject != null)
								numGeomsPerObject.Add(explodedPart1.Count);

							Matrix3d ecs;
                            part.GetECS(out ecs);

							foreach (Polyline3d pline in part.Contours)
							{
								Polyline3d transPline = pline.TransformBy(ecs) as Polyline3d;
								if (null == transPline)
									continue;
								Polyline3d scaledPline = transPline.TransformBy(matrScaleLocal) as Polyline3d;
								if (null == scaledPline)
									continue;
								outContours.Add(scaledPline);
							}
						}
						else
						{
							List<EntityGeometry> explodedPart2 = part.DbEntity.Explode();
							outDrawGeometry.AddRange(explodedPart2);
							if (numGeomsPerObject != null)
								numGeomsPerObject.Add(explodedPart2.Count);

							Matrix3d m4diagonal = Matrix3d.Identity;
							// Back view mirrors the part by a half-turn about Direction ×
							// PlaneVector through its origin, then shifts it along Direction by
							// parameter L (1.0 if absent). Only one part exists here, so all
							// collected geometry is this part's.
							if (viewType == McParametricObject.ViewType.Back)
							{
								Vector3d zSectionAxis = (part.Direction).CrossProduct(part.PlaneVector);
								Matrix3d m1diagonal = Matrix3d.Rotation(Math.PI, zSectionAxis, part.Origin);
								double rZShift = (double)part.DbEntity.ObjectProperties.GetValueEx("L", 1.0);
								Matrix3d m2diagonal = Matrix3d.Displacement(part.Direction * rZShift);
								m4diagonal = m1diagonal.PreMultiplyBy(m2diagonal);
								foreach (EntityGeometry eg in outDrawGeometry)
									eg.TransformBy(m4diagonal);

							}
							{
								Matrix3d ecs;
                                part.GetECS(out ecs);

								foreach (Polyline3d pline in part.Contours)
								{
									Polyline3d transPline = pline.TransformBy(ecs) as Polyline3d;
									if (null == transPline)
										continue;
									if (viewType == McParametricObject.ViewType.Back)
									{
										Polyline3d reversedpline = transPline.TransformBy(m4diagonal) as Polyline3d;
										if (null == reversedpline)
											continue;
										outContours.Add(reversedpline);
									}
									else
										outContours.Add(transPline);
								}
							}
						}
					}
					if (m_bMainCentralAxes)
					{
						McParametricCalculator calc = new McParametricCalculator();
						string[] strS = { "s" };
						// For a tee section "ts" is also tried, but the first defined value is
						// still stored under key "s".
						if (m_sectionType == KmObject.KmCompositeSectionType.k1Tee)
							strS = new string[] { "s", "ts" };
						foreach (var s in strS)
						{
							// Lookup order is public parameters, then protected ones, then
							// evaluation by McParametricCalculator.
							ExValue sVal = part.Public.GetOrDefault(s);
							if (sVal.IsUndefined)
								sVal = part.Protected.GetOrDefault(s);
							if (sVal.IsUndefined)
								sVal.Value = calc.CalcExpression(s, part);
							if (!sVal.IsUndefined)
							{
								data.m_mapMainParams["s"] = sVal.AsNumber;
								break;
							}
						}
						string h = "h";
						ExValue hVal = part.Public.GetOrDefault(h);
						if (hVal.IsUndefined)
							hVal = part.Protected.GetOrDefault(h);
						if (hVal.IsUndefined)
							hVal.Value = calc.CalcExpression(h, part);
						if (!hVal.IsUndefined)
							data.m_mapMainParams[h] = hVal.AsNumber;
					}
				}

			}
			else if (presentType == KmObject.KmPresentType.kSchematic)
			{
				// создание схематичного представления
				if (schematicType == KmObject.KmSchematicDrawType.kLine)
				{
					double scale = this.DbEntity.Scale;
					Matrix3d ecs;
                    this.GetECS(out ecs);
					Matrix3d matrInvEcs = ecs.Inverse();
					// Endpoints are brought into the instance's own coordinate system so the line
					// is drawn in local space.
					Point3d p0 = GetStart().TransformBy(matrInvEcs);
					Point3d p1 = GetEnd().TransformBy(matrInvEcs);
					double rDScale = this.DbEntity.DScale;
					if (Util.FNE(rDScale, 1))
						p1 = p0 + (p1 - p0) * 1 / rDScale;
					if (p0.IsEqualTo(Point3d.Origin) && p1.IsEqualTo(Point3d.Origin))
						p1 = p0 + Vector3d.XAxis;
					Vector3d dir = (p1 - p0).GetNormal();
					// End offsets are scaled the same way: offset 5, Scale 1, DScale 2 trim 2.5
					// from that end.
					p0 = p0 + dir * this.m_rSchematicOffsetStart * scale * (1 / rDScale);
					p1 = p1 - dir * this.m_rSchematicOffsetEnd * scale * (1 / rDScale);
					outDrawGeometry.Add(new LineSeg3d(p0, p1));
				}
				else if (schematicType == KmObject.KmSchematicDrawType.kProfile)
				{
					// для сечений гнутых профилей рисуем схематичное заполнение, чтобы было видно, где сечение трубы, а где пустота
					MakeSchematicProfileGeometry(outDrawGeometry);
				}
				// The schematic path counts all its geometry as one object.
				if (numGeomsPerObject != null)
					numGeomsPerObject.Add(outDrawGeometry.Count);
			}

			if (outDrawGeometry.Count > 0)
			{
				{
					BoundBlock bb3c = KmUtil.GetOrthoBounds(outDrawGeometry, false);
					Tolerance tol = new Tolerance(0.0001);
					McParametricObject.ViewType view2D = viewType;
					if (schematicType == KmObject.KmSchematicDrawType.kProfile)
					{
						Point3d[] minmaxPoints = bb3c.GetMinMaxPoints();
						Point3d minPoint = minmaxPoints[0];
						Point3d maxPoint = minmaxPoints[1];
						// Example: bounds (0,0)–(40,20) give mid (20,10), sizes 40 × 20 and an
						// origin offset of (-20,-10).
						Point3d mid = minPoint + (maxPoint - minPoint) * 0.5;
						data.m_rSizeX = maxPoint.X - minPoint.X;
						data.m_rSizeY = maxPoint.Y - minPoint.Y;
						data.m_vStdPartOriginOffset = Point3d.Origin - mid;
						KmObject.KmAlignmentType stdItemAlignment = KmObject.KmAlignmentType.kCenter;
						if (stdItemAlignment != m_alignType)
						{
							data.m_vFinalAlignOffset = KmObject.GetAlignmentProfileOffset(viewType, stdItemAlignment, m_alignType, data.m_rSizeX, data.m_rSizeY);
							// The alignment offset is mirrored for the right view.
							if (viewType == McParametricObject.ViewType.Right)
								data.m_vFinalAlignOffset = -data.m_vFinalAlignOffset;
						}
						GetCenterMassOffset(data, bb3c, m_alignType, KmObject.KmPresentType.kExact, viewType, sectionType);
						data.m_vFinalAlignOffset = data.m_vFinalAlignOffset + data.m_vStdPartOriginOffset;
						// Final offset = alignment offset + offset that centres the bounds on the
						// origin − centre-of-mass offset filled in by GetCenterMassOffset.
						data.m_vFinalAlignOffset = data.m_vFinalAlignOffset - data.m_vCenterMassOffset;

					}
					else if (schematicType == KmObject.KmSchematicDrawType.kLine)
					{
						// The current alignment is inferred from where the origin lies inside the
						// bounds, which also yields the sizes.
						KmObject.KmAlignmentType stdItemAlignment = KmObject.GetPointToBoundsAlignment(Point3d.Origin, bb3c, out data.m_rSizeX, out data.m_rSizeY);
						// Only exact and simple presentations get an axis alignment offset; a
						// schematic line keeps the initial value.
						if (presentType != KmObject.KmPresentType.kSchematic)
							data.m_vFinalAlignOffset = KmObject.GetAlignmentAxisOffset(viewType, stdItemAlignment, m_alignType, data.m_rSizeY);
						data.m_bGetCenterMassOk = GetCenterMassParamers(presentType, sectionType, out data.m_rCenterMassOffsetX, out data.m_rCenterMassOffsetY);
						KmObject.KmAlignmentType alignAtView = KmObject.GetAlignmentInstanceAtView(viewType, m_alignType);
						if (data.m_bGetCenterMassOk && KmObject.KmAlignmentType.kLeftMiddle == alignAtView)
						{
							// Реагируем о центре тяжести для элементов, собранных из простых 
							// типа уголков, лист-гнут и без типа.
							// Простые элементы выверены уже , так как центр тяжести расчетный. А профили с типами выверим через этот код.
							Vector3d vCenterMassOffsetAlign = Vector3d.Identity;
							switch (viewType)
							{
								case McParametricObject.ViewType.Front:
								case McParametricObject.ViewType.Back:
									if (!Util.FEQ(data.m_rCenterMassOffsetY, 0))
									{
										switch (stdItemAlignment)
										{
											case KmObject.KmAlignmentType.kLeftMiddle:
												// Moves the centre of mass onto mid-height: sizeY 20
												// and offset 6 give (0,4), which is subtracted from
												// the final offset below.
												vCenterMassOffsetAlign = new Vector3d(0, data.m_rSizeY * 0.5 - data.m_rCenterMassOffsetY, 0);
												break;
											case KmObject.KmAlignmentType.kLeftTop:
												vCenterMassOffsetAlign = new Vector3d(0, data.m_rSizeY * 0.5 - data.m_rCenterMassOffsetY, 0);
												break;

											case KmObject.KmAlignmentType.kLeftBottom:
												// Bottom alignment replaces the final offset
												// outright instead of adjusting it.
												data.m_vFinalAlignOffset = new Vector3d(0, -data.m_rCenterMassOffsetY, 0);
												break;
										}

									}
									break;
								case McParametricObject.ViewType.Bottom:
									if (Util.FNE(data.m_rCenterMassOffsetX, 0))
									{
										vCenterMassOffsetAlign = new Vector3d(0, data.m_rSizeY * 0.5 - data.m_rCenterMassOffsetX, 0);
									}
									break;

								case McParametricObject.ViewType.Top:
									if (Util.FNE(data.m_rCenterMassOffsetX, 0))
									{
										vCenterMassOffsetAlign = new Vector3d(0, data.m_rCenterMassOffsetX - data.m_rSizeY * 0.5, 0);
									}
									break;


							}
							// Only a vector that differs from the initial Vector3d.Identity is
							// applied.
							if (!vCenterMassOffsetAlign.IsEqualTo(Vector3d.Identity, tol))
								data.m_vFinalAlignOffset = data.m_vFinalAlignOffset - vCenterMassOffsetAlign;
						}
					}
					view2D = viewType;

					if (schematicType == KmObject.KmSchematicDrawType.kLine)
						view2D = McParametricObject.ViewType.Section;
					// Returns data only for section types in the
					// k2SolidClosedAngles..k2CrossEqualAngles range; otherwise null and no
					// correction follows.
					data.m_dataOnePart = CalcOnePartAsymDrawData(outDrawGeometry, KmObject.KmPresentType.kExact, view2D, sectionType);
					if (null != data.m_dataOnePart)
					{
						data.m_dataOnePart.m_vCenterMassOffset = data.m_dataOnePart.m_ptMassCenter - data.m_dataOnePart.m_ptGeomCenter;
						switch (m_alignType)
						{
							case KmObject.KmAlignmentType.kCenter:
							case KmObject.KmAlignmentType.kLeftMiddle:
							case KmObject.KmAlignmentType.kRightMiddle:
								// For centre and middle alignments, the mass-versus-geometric
								// centre difference is added in Y for profiles, and for lines only
								// in front and back views.
								if (schematicType == KmObject.KmSchematicDrawType.kProfile 
									|| 	(schematicType == KmObject.KmSchematicDrawType.kLine 
										&& (viewType == McParametricObject.ViewType.Front 
											|| viewType == McParametricObject.ViewType.Back)))
								{
									data.m_vFinalAlignOffset.Y = data.m_vFinalAlignOffset.Y + (data.m_dataOnePart.m_vCenterMassOffset.Y);
								}
								break;
						}
					}

					if (!data.m_vFinalAlignOffset.IsEqualTo(Vector3d.Identity, tol))
					{
						Matrix3d displacementMatrix = Matrix3d.Displacement(data.m_vFinalAlignOffset);
						foreach (EntityGeometry eg in outDrawGeometry)
							eg.TransformBy(displacementMatrix);

						// Section bounds are moved too, so cut contours built from them below
						// already sit in the final position.
						if (multiSectionsBounds != null)
							foreach (BoundBlock bb in multiSectionsBounds)
								bb.TransformBy(displacementMatrix);

						if (bEnableAddContours)
						{
							bool bTransformContours = true;
							List<Polyline3d> cut_contours;
							if (IsCutProfile() && m_viewSide != McParametricObject.ViewType.Section && GetContours4CutProfile(multiSectionsBounds, out cut_contours))
							{
								outContours = cut_contours;
								// Cut contours come from the shifted bounds or the cutter outline,
								// so they are not translated again.
								bTransformContours = false;
							}
							foreach (Polyline3d pline in outContours)
							{
								Vector3d vAdd = bTransformContours ? data.m_vFinalAlignOffset : Vector3d.Identity;
								Contours.Add(pline.TranslateBy(vAdd) as Polyline3d);
							}
						}

						data.m_ptGeomCenter = data.m_ptGeomCenter.TransformBy(displacementMatrix);
						data.m_ptMassCenter = data.m_ptMassCenter.TransformBy(displacementMatrix);
					}
					else
					{
						if (bEnableAddContours)
						{
							List<Polyline3d> cut_contours;
							if (IsCutProfile() && m_viewSide != McParametricObject.ViewType.Section && GetContours4CutProfile(multiSectionsBounds, out cut_contours))
							{
								outContours = cut_contours;
							}
							if (presentType == KmObject.KmPresentType.kSchematic && schematicType == KmObject.KmSchematicDrawType.kLine)
							{
								// The first geometry here is the schematic line added above; its
								// segment becomes the contour.
								LineSeg3d line = outDrawGeometry[0].LineSeg;
								if (line != null)
								{
									outContours.Add(new Polyline3d(line));
								}
							}
							foreach (Polyline3d pline in outContours)
							{
								Contours.Add(pline);
							}
						}
					}

					// Non-short-circuit & on two bools; the hatch needs contours to be enabled.
					if (ShowHatch & bEnableAddContours)
					{
						if (outContours.Count > 0)
						{
							List<Polyline3d> hatchContours = new List<Polyline3d>();
							// The hatch uses at most the first two contours.
							hatchContours.Add(outContours[0]);
							if (outContours.Count > 1)
								hatchContours.Add(outContours[1]);
							if (	sectionType == KmObject.KmCompositeSectionType.k1Circular 
								 || sectionType == KmObject.KmCompositeSectionType.k1Square 
								 || sectionType == KmObject.KmCompositeSectionType.k1Rectangular)
							{
								ContourBuilder contourBuilder = new ContourBuilder();
								// Closed hollow sections add the inner contour found around the
								// origin so the hollow stays unhatched.
								Polyline3d hatchContour = contourBuilder.GetInnerContour(Point3d.Origin, outDrawGeometry);
								if (null != hatchContour)
									hatchContours.Add(hatchContour);
							}
							// m_hatchSettings is cloned so its contours are set on a copy, not on
							// the stored settings.
							EntityGeometry hatch = (EntityGeometry)m_hatchSettings.Clone();
							hatch.HatchGeom.Contours = hatchContours;
							outDrawGeometry.Add(hatch);
						}
					}
				}

				return outDrawGeometry;
			}
			return null;
		}


		/// <summary>
		/// With exactly two section bounds, the contours are the parts of both bound rectangles
		/// inside m_cutterPoly, and false means the cut failed. Any other count, including null,
		/// yields a copy of m_cutterPoly and true.
		/// </summary>
		bool GetContours4CutProfile(List<BoundBlock> profileBounds, out List<Polyline3d> contours)
		{
			contours = new List<Polyline3d>();
			if (profileBounds != null && profileBounds.Count == 2)
			{
				ICollection<Polyline3d> insideContours = new List<Polyline3d>();
				ICollection<Polyline3d> outsideContours = new List<Polyline3d>();
				if (GetContoursForMultiSectionProfile(profileBounds, ref insideContours, ref outsideContours))
				{
					foreach (Polyline3d pl in insideContours)
						contours.Add(pl);
				}
				else
					return false;
			}
			else
			{
				contours.Add((Polyline3d)m_cutterPoly.Clone());

			}
			return true;
		}
		/// <summary>
		/// Turns each bound into an axis-aligned rectangle and cuts all of them with m_cutterPoly;
		/// a result of 0 from McCutter.Cut counts as success.
		/// </summary>
		bool GetContoursForMultiSectionProfile(List<BoundBlock> profileBounds, ref ICollection<Polyline3d> insideContours, ref ICollection<Polyline3d> outsideContours)
		{
			ICollection<Polyline3d> sectionContours = new List<Polyline3d>();
			for (int i = 0; i < profileBounds.Count; i++)
			{
				BoundBlock profileBound = profileBounds[i];
				Polyline3d profileRectangle = Polyline3d.CreateRectangle(profileBound.MinPoint, profileBound.MaxPoint);
				sectionContours.Add(profileRectangle);
			}
			McCutter cutter = new McCutter();
			return cutter.Cut(sectionContours, new List<Polyline3d>() { m_cutterPoly }, ref insideContours, ref outsideContours) == 0;
		}

		/// <summary>
		/// Only for section types within the k2SolidClosedAngles..k2CrossEqualAngles enum range
		/// does this compute size, centring offset and centre-of-mass offset from the combined
		/// geometry's bounds. It does so with fixed kRightMiddle alignment and section type
		/// k1AngleDiff, and otherwise returns null.
		/// </summary>
		KmDrawInstData CalcOnePartAsymDrawData(List<EntityGeometry> arrOnePartGeoms, KmObject.KmPresentType presentType, McParametricObject.ViewType viewType, KmObject.KmCompositeSectionType sectionType)
		{
			if (arrOnePartGeoms == null || arrOnePartGeoms.Count == 0)
				return null;
			if ((sectionType >= KmObject.KmCompositeSectionType.k2SolidClosedAngles) && (sectionType <= KmObject.KmCompositeSectionType.k2CrossEqualAngles))
			{
				BoundBlock bb3c = KmUtil.GetOrthoBounds(arrOnePartGeoms, false);
				KmDrawInstData parData = new KmDrawInstData() {};
				Point3d [] minmaxPoints = bb3c.GetMinMaxPoints();
				Point3d minPoint = minmaxPoints[0];
				Point3d maxPoint = minmaxPoints[1];
				Point3d mid = minPoint + (maxPoint - minPoint) * 0.5;
				parData.m_rSizeX = maxPoint.X - minPoint.X;
				parData.m_rSizeY = maxPoint.Y - minPoint.Y;
				parData.m_vStdPartOriginOffset = Point3d.Origin - mid;
				KmObject.KmAlignmentType itemAlignment = KmObject.KmAlignmentType.kRightMiddle;
				KmObject.KmCompositeSectionType partSectionType = KmObject.KmCompositeSectionType.k1AngleDiff;
				GetCenterMassOffset(parData, bb3c, itemAlignment, presentType, viewType, partSectionType);
				return parData;
			}
			return null;
		}

		/// <summary>
		/// Defaults to "prtSP_Z_H" and "prtSP_Z_W", kept when the standard item has no readable
		/// part. Names come from the part's class name when that part exists, and both are null
		/// when there is no standard item.
		/// </summary>
		void BentProfileSchematicParamsNames(out string sHeightAndType, out string sWidthAndType)
		{
			sHeightAndType = "prtSP_Z_H";
			sWidthAndType = "prtSP_Z_W";
			if (m_stdItem != null)
			{
				McParametricObject? gob = m_stdItem.StdPart_RO;
				if (gob != null) 
				{
					string[] schematicBentProfileSectionParamsNames = KmObject.GetBentProfilesSchematicParamSysNames(gob.ClassName);
					sHeightAndType = schematicBentProfileSectionParamsNames[0];
					sWidthAndType = schematicBentProfileSectionParamsNames[1];
				}
			}
			else
			{
				sHeightAndType = 
					sWidthAndType = null;
			}
		}
	}
}

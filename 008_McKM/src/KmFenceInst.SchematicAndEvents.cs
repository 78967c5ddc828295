/*
 * Draws a fence schematically along its base polyline, handles its interactive edit session,
 * reacts to duplication, transfer and transform events, and supplies view-dependent grips. The
 * schematic path walks the polyline by accumulated distances (l1, then n steps of l2, then l3),
 * drops a stand marker at each station, and splits the base line and any end extensions with a
 * cutter at those markers. Editing runs a modeless dialog beside a point-input loop inside one
 * undo point. Transfer handling uses m__strID, the ID string from before the event, as the key
 * when registering cut or copied objects with KmMain.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Services;
using Pelvira.Projects;

using McKM.UI.ViewModels;
using McKM.UI.Views;
using McUnits;

namespace McKM {
	public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable {

		#region Drawing
		/// <summary>
		/// Stands are placed at the current cut point, which each call then moves to the next
		/// distance. For l1=500, l2=1000, n=2, l3=300 on an open 2800-long polyline, stands land at
		/// 0, 500, 1500, 2500 and 2800.
		/// </summary>
		private void DrawFenceTopPolyline(GeometryBuilder dc) {
			if (m_presentType == KmObject.KmPresentType.kExact) {
				DrawFenceTopExactPolyline(dc);
				return;
			}
			double distValue = m_basePolyline.LengthOfCurve;
			Point3d StartPoint = m_basePolyline.StartPoint;
			Point3d EndPoint = m_basePolyline.EndPoint;
			Point3d cutPoint = StartPoint;
			List<EntityGeometry> stand = new List<EntityGeometry>();
			List<EntityGeometry> cuts = new List<EntityGeometry>();
			double calcL1Value = m_l1;
			List<EntityGeometry> geomStand;
			// The first distance is clamped to the polyline length, so an l1 longer than the curve
			// puts the next station at the end point.
			if (m_l1 > 0) {
				if (Util.FLT(distValue, m_l1, KmUtil.dTol)) {
					calcL1Value = distValue;
				}
				geomStand = GetСonditionalFenceStand(m_basePolyline, ref cutPoint, calcL1Value);
				cuts.AddRange(geomStand);
			}
			if (m_l2 > 0) {
				for (int i = 0; i < m_n; i++) {
					calcL1Value += m_l2;
					geomStand = GetСonditionalFenceStand(m_basePolyline, ref cutPoint, calcL1Value);
					cuts.AddRange(geomStand);
				}
			}
			// This stand is always added, even when l3 is zero; it sits at the point reached after
			// the l2 steps.
			calcL1Value += m_l3;

			geomStand = GetСonditionalFenceStand(m_basePolyline, ref cutPoint, calcL1Value);
			cuts.AddRange(geomStand);
			// A second call with the same distance leaves the cut point in place and adds a stand
			// at the far end of an open polyline.
			if (m_l3 > 0 && !m_basePolyline.Closed) {
				geomStand = GetСonditionalFenceStand(m_basePolyline, ref cutPoint, calcL1Value);
				cuts.AddRange(geomStand);
			}
			(double dAddSideLenStart, double dAddSideLenEnd) = _GetSideElementsLength();
			double dummyParam;
			Vector3d dummyDer = new Vector3d();
			// Extensions shorter than 0.5 are ignored. The tangent is sampled 1 unit in from each
			// end, and the extension runs backwards from the start and forwards from the end.
			if (Util.FGT(dAddSideLenStart, 0.5)) {
				m_basePolyline.GetParamAtDist(1, out dummyParam, KmUtil.Tol);
				m_basePolyline.GetFirstDeriv(dummyParam, ref dummyDer);
				dummyDer = dummyDer.GetNormal() * dAddSideLenStart;
				stand.Add(new LineSeg3d(StartPoint, StartPoint - dummyDer));
			}
			if (Util.FGT(dAddSideLenEnd, 0.5)) {
				m_basePolyline.GetParamAtDist(distValue - 1, out dummyParam, KmUtil.Tol);
				m_basePolyline.GetFirstDeriv(dummyParam, ref dummyDer);
				dummyDer = dummyDer.GetNormal() * dAddSideLenEnd;
				stand.Add(new LineSeg3d(EndPoint, EndPoint + dummyDer));
			}
			stand.Add(m_basePolyline);
			// Stand markers serve as cutting geometry. Only the outer pieces of the base line and
			// extensions are drawn, numbered 0, 1, 2…
			McCutter cutter = new McCutter();
			cutter.Cut(stand, cuts);
			stand = cutter.GetOuterGeometry().ToList();
			int geomCnt = 0;
			foreach (EntityGeometry egPart in stand) {
				dc.DrawGeometry(egPart, geomCnt++);
			}
			// The first and last stands get fixed markers. With a single stand, the last
			// assignment wins and it gets 300001. Every other stand keeps counting on from the
			// line pieces.
			cuts.First().GSMarker = 100001;
			cuts.Last().GSMarker = 300001;
			foreach (EntityGeometry egPart in cuts) {
				if (egPart.GSMarker < 100001) {
					egPart.GSMarker = (geomCnt++);
				}

				dc.DrawGeometry(egPart, egPart.GSMarker);
			}
		}

		
		/// <summary>
		/// Builds stand geometry at startPnt, oriented by the tangent rotated 90° about Z. It then
		/// advances startPnt to the point at distance dist from the polyline start, so successive
		/// calls chain station to station.
		/// </summary>
		private List<EntityGeometry> GetСonditionalFenceStand(Polyline3d poly, ref Point3d startPnt, double dist) {
			Point3d endPnt = new Point3d();
			double elementSize = m_dElementSize;
			poly.GetPointAtDist(dist, ref endPnt);
			double dummyParam;
			poly.GetParamAtPoint(startPnt, out dummyParam);
			Vector3d dummyDer = new Vector3d();
			poly.GetFirstDeriv(dummyParam, ref dummyDer);
			Vector3d perpVect = dummyDer.Normal.RotateBy(Math.PI / 2, Vector3d.ZAxis);
			List<EntityGeometry> stand = GetElementGeomForCondView(startPnt, elementSize, perpVect);
			startPnt = endPnt;
			return stand;
		}

		/// <summary>
		/// Same stand geometry as the overload above, but at a fixed point, without advancing any
		/// position.
		/// </summary>
		private List<EntityGeometry> GetСonditionalFenceStand(Polyline3d poly, Point3d pnt) {
			double elementSize = m_dElementSize;
			double dummyParam;
			poly.GetParamAtPoint(pnt, out dummyParam);
			Vector3d dummyDer = new Vector3d();
			poly.GetFirstDeriv(dummyParam, ref dummyDer);
			Vector3d perpVect = dummyDer.Normal.RotateBy(Math.PI / 2, Vector3d.ZAxis);
			return GetElementGeomForCondView(pnt, elementSize, perpVect);
		}
		

		/// <summary>
		/// Rebuilds poly through the ref argument. With bHasL3, the last segment is treated as the
		/// l3 leg and replaced by a straight one of length newL3; otherwise a new leg is appended
		/// along the end tangent.
		/// </summary>
		private void ChangeL3(ref Polyline3d poly, double newL3 = -1, bool bHasL3 = false) {
			// -1 is the sentinel for using the current m_l3. It is resolved before the null check.
			if (newL3.Equals(-1)) {
				newL3 = m_l3;
			}
			if (poly == null) {
				return;
			}
			List<Curve3d> lSegs = poly.Segments.ToList();
			Curve3d cL2Poly = lSegs.Last();
			// The replacement keeps the old segment's start and chord direction. For a last
			// segment from (0,0) to (0,200) and newL3=350, it becomes (0,0)-(0,350). A newL3 of 0
			// just drops the leg.
			if (bHasL3) {
				Point3d p = cL2Poly.StartPoint;
				Vector3d v = cL2Poly.EndPoint - cL2Poly.StartPoint;
				lSegs.RemoveAt(lSegs.Count - 1);
				if (!newL3.Equals(0)) {
					lSegs.Add(new LineSeg3d(p, p + v.Normal * newL3));
				}
			} else {
				Point3d p = poly.EndPoint;
				Vector3d v = new Vector3d();
				poly.GetFirstDeriv(p, ref v, KmUtil.Tol);
				lSegs.Add(new LineSeg3d(p, p + v.Normal * newL3));
			}
			poly = new Polyline3d();
			foreach (Curve3d item in lSegs) {
				poly.AddGeometry(item);
			}
		}

		/// <summary>
		/// Returns the part of poly between two points, or null when either point is off the curve,
		/// the points coincide, or no segment holds them.
		/// </summary>
		private Polyline3d CutPolyline(Polyline3d poly, Point3d cutPntStart, Point3d cutPntEnd) {
			if (!poly.IsOn(cutPntStart) || !poly.IsOn(cutPntEnd) || cutPntStart.IsEqualTo(cutPntEnd, KmUtil.Tol)) {
				return null;
			}
			double fValue;
			// A purely linear polyline is split at the end point and then at the start point; the
			// piece between them is returned.
			if (poly.Linear) {
				// Keeps the piece up to the end point, then trims off anything before the start
				// point unless the start is the polyline's own start.
				poly.GetParamAtPoint(cutPntEnd, out fValue);
				poly.GetSplitCurves(fValue, out Curve3d cur1, out Curve3d cur2);
				if (!cutPntStart.IsEqualTo(poly.StartPoint, KmUtil.Tol) && cur1.IsOn(cutPntStart)) {
					cur1.GetSplitCurves(cur1.ParamOf(cutPntStart, KmUtil.Tol), out Curve3d cur3, out cur1);
				}
				return new Polyline3d(cur1);
			}

			// Collects the segment holding the start point and a different segment holding the end
			// point, and stops the scan at the end segment.
			List<Curve3d> lSegs = poly.Segments.ToList();
			List<KeyValuePair<int, Curve3d>> lCuts = new List<KeyValuePair<int, Curve3d>>();
			int startIndex = -1;
			int endIndex = -1;
			for (int i = 0; i < lSegs.Count; i++) {
				if (lSegs[i].IsOn(cutPntStart)) {
					startIndex = i;
					lCuts.Add(new KeyValuePair<int, Curve3d>(i, lSegs[i]));
				}
				if (lSegs[i].IsOn(cutPntEnd) && startIndex != i) {
					endIndex = i;
					lCuts.Add(new KeyValuePair<int, Curve3d>(i, lSegs[i]));
					break;
				}
			}
			// When both ends lie on different segments, the whole segments between them are
			// inserted ahead of the end segment to keep the order along the curve.
			if (lCuts.Count == 2) {
				startIndex = lCuts.First().Key;
				endIndex = lCuts.Last().Key;
				for (int i = startIndex + 1; i < endIndex; i++) {
					lCuts.Insert(lCuts.Count - 1, new KeyValuePair<int, Curve3d>(i, lSegs[i]));
				}
			}
			if (lCuts.Count == 0) {
				return null;
			}
			Polyline3d resPoly = new Polyline3d();
			Curve3d[] splitted1 = new Curve3d[2];
			Curve3d[] splitted2 = new Curve3d[2];
			// A single hit means both points are handled within one segment. It is split at the
			// start, then the piece containing the end is split again.
			if (lCuts.Count == 1) {
				Curve3d curCut = lCuts.First().Value;
				fValue = curCut.ParamOf(cutPntStart, KmUtil.Tol);
				curCut.GetSplitCurves(fValue, out splitted1[0], out splitted1[1]);
				if (splitted1[1].IsOn(cutPntEnd)) {
					fValue = splitted1[1].ParamOf(cutPntEnd, KmUtil.Tol);
					splitted1[1].GetSplitCurves(fValue, out splitted2[0], out splitted2[1]);
				} else if (splitted1[0].IsOn(cutPntEnd)) {
					fValue = splitted1[0].ParamOf(cutPntEnd, KmUtil.Tol);
					splitted1[0].GetSplitCurves(fValue, out splitted2[0], out splitted2[1]);
				}
				if (splitted2[0].IsOn(cutPntStart)) {
					resPoly = new Polyline3d(splitted2[0]);
				} else if (splitted2[1].IsOn(cutPntEnd)) {
					resPoly = new Polyline3d(splitted2[1]);
				}
			}
			if (resPoly.Segments.Count > 0) {
				return resPoly;
			}
			// Multi-segment case: the first segment keeps its part after the start, the last keeps
			// its part before the end, and the middle segments stay whole.
			fValue = lCuts.First().Value.ParamOf(cutPntStart, KmUtil.Tol);
			lCuts.First().Value.GetSplitCurves(fValue, out splitted1[0], out splitted1[1]);
			lCuts[0] = new KeyValuePair<int, Curve3d>(lCuts.First().Key, splitted1[1].Clone() as Curve3d);
			int lastIndex = lCuts.Count - 1;
			fValue = lCuts[lastIndex].Value.ParamOf(cutPntEnd, KmUtil.Tol);
			lCuts[lastIndex].Value.GetSplitCurves(fValue, out splitted2[0], out splitted2[1]);
			lCuts[lastIndex] = new KeyValuePair<int, Curve3d>(lastIndex, splitted2[0].Clone() as Curve3d);
			foreach (KeyValuePair<int, Curve3d> item in lCuts) {
				resPoly.AddGeometry(item.Value);
			}
			if (resPoly.Segments.Count > 0) {
				return resPoly;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Picks the last non-empty leg's point: l3 when m_l3 &gt; 0, else l2 when m_l2 &gt; 0,
		/// else l1.
		/// </summary>
		private Point3d _GetLastPoint(Point3d l1, Point3d l2, Point3d l3) {
			if (m_l3 > 0) {
				return l3;
			}
			if (m_l2 > 0) {
				return l2;
			}
			return l1;
		}

		
		/// <summary>
		/// isElement selects the shape drawn at startPoint. 1 is an L with legs lenA/lenB, 2 a
		/// circle of diameter lenA, 3 an open three-sided outline, 4 a closed square aligned with
		/// m_baseLine, and 5 a lenA×lenB rectangle centred on the point. The Top or Side view swaps
		/// which length runs along X. Other codes draw nothing.
		/// </summary>
		private void _DrawElmnt(Point3d startPoint, GeometryBuilder dc, double lenA, double lenB, int isElement) {
			if (isElement == 1) {
				if (m_CurrentView == ViewType.Top) {
					Point3d endPnt1 = startPoint + Vector3d.XAxis * lenA;
					Point3d endPnt2 = startPoint - Vector3d.YAxis * lenB;
					dc.DrawPolyline(new Point3d[] { endPnt1, startPoint, endPnt2 });
				} else {
					Point3d endPnt1 = startPoint + Vector3d.XAxis * lenB;
					Point3d endPnt2 = startPoint - Vector3d.YAxis * lenA;
					dc.DrawPolyline(new Point3d[] { endPnt1, startPoint, endPnt2 });
				}

			}
			else if (isElement == 2) {
				Point3d pnt = startPoint;
				dc.DrawCircle(pnt, lenA / 2);
			}
			else if (isElement == 3) {
				if (m_CurrentView == ViewType.Side) {
					Point3d pnt1 = startPoint - Vector3d.YAxis * lenA / 2;
					Point3d pnt2 = pnt1 + Vector3d.XAxis * lenB;
					Point3d pnt3 = pnt1 + Vector3d.YAxis * lenA;
					Point3d pnt4 = pnt3 + Vector3d.XAxis * lenB;
					dc.DrawPolyline(new Point3d[] { pnt2, pnt1, pnt3, pnt4 });
				} else {
					Point3d pnt1 = startPoint - Vector3d.XAxis * lenA / 2;
					Point3d pnt2 = pnt1 - Vector3d.YAxis * lenB;
					Point3d pnt3 = pnt1 + Vector3d.XAxis * lenA;
					Point3d pnt4 = pnt3 - Vector3d.YAxis * lenB;
					dc.DrawPolyline(new Point3d[] { pnt2, pnt1, pnt3, pnt4 });
				}

			}
			else if (isElement == 4) {
				// par and perp span the square around the centre point, so it turns with the base
				// line instead of following the world axes.
				Vector3d par = m_baseLine.Direction * lenA / 2;
				Vector3d perp = Vector3d.ZAxis.CrossProduct(par);
				Polyline3d poly = new Polyline3d();
				poly.Vertices.AddVertex(startPoint - par - perp);
				poly.Vertices.AddVertex(startPoint + par - perp);
				poly.Vertices.AddVertex(startPoint + par + perp);
				poly.Vertices.AddVertex(startPoint - par + perp);
				poly.SetClosed(true);
				dc.DrawPolyline(poly);
			}
			else if (isElement == 5) {
				if (m_CurrentView == ViewType.Top) {
					Point3d pnt1 = startPoint - Vector3d.YAxis * lenB / 2;
					pnt1 = pnt1 - Vector3d.XAxis * lenA / 2;
					Point3d pnt2 = pnt1 + Vector3d.YAxis * lenB;
					Point3d pnt3 = pnt2 + Vector3d.XAxis * lenA;
					Point3d pnt4 = pnt3 - Vector3d.YAxis * lenB;
					dc.DrawPolyline(new Point3d[] { pnt1, pnt2, pnt3, pnt4, pnt1 });
				} else {
					Point3d pnt1 = startPoint - Vector3d.YAxis * lenA / 2;
					pnt1 = pnt1 - Vector3d.XAxis * lenB / 2;
					Point3d pnt2 = pnt1 + Vector3d.YAxis * lenA;
					Point3d pnt3 = pnt2 + Vector3d.XAxis * lenB;
					Point3d pnt4 = pnt3 - Vector3d.YAxis * lenA;
					dc.DrawPolyline(new Point3d[] { pnt1, pnt2, pnt3, pnt4, pnt1 });
				}
			}
		}


		#endregion


		#region Jig

		/// <summary>
		/// Returns e_AccessDenied when an external editor is active or the product is unlicensed,
		/// and e_Fail when the required database data is absent. It returns s_Ok only when valid
		/// data is confirmed by Enter.
		/// </summary>
		public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType) {
			if (McNativeGate.IsExternalEditorActive()) {
				return hresult.e_AccessDenied;
			}
			if (!KmMain.IsKmLicensed(true)) {
				return hresult.e_AccessDenied;
			}
			bool DBOK = true;
			// A first placement needs the profile folder. Later edits only check the handrail
			// part, and only when one is set.
			if (m__bInInitialEdit) {
				DBOK = KmUtil.CheckFolderInDB("DB\\Profiles\\", true);
			} else {
				if (m_HandRail != null)
					DBOK = KmUtil.CheckObjInDB(m_HandRail.UidStdPart, m_HandRail.Standard, null, true);
			}

			if (!DBOK) {
				return hresult.e_Fail;
			}

			// Everything done while the dialog and input loop run is recorded under this undo
			// point, so an unconfirmed session can be rolled back.
			using (McUndoPoint jigUndoPoint = new McUndoPoint()) {
				jigUndoPoint.Start();
				KmMetaFence metaFence = null;
				// The meta fence is captured only on first placement, so it can be compared with
				// the one assigned during the dialog.
				if (m__bInInitialEdit) {
					metaFence = this.MetaFence;
				}
				Fence_EditDialogViewModel viewModel = new Fence_EditDialogViewModel(
					this, //instance
					metaFence, //some metafence useful only in initial edit mode
					m__bInInitialEdit); //make first create on edit(not on modify)

				using (Fence_EditDialog editDlg = new Fence_EditDialog(McContext.MainWindow().Handle, viewModel)) {
					if (m_jig == null) {
						m_jig = new InputJig();
					}
					// Closing the dialog terminates the jig, which ends the GetPoint loop below.
					// Without the handler, the loop would wait for point input.
					editDlg.Closed += EditDialog_Closed;
					InputJig.PropertyInpector.SetSource(this);
					InputJig.PropertyInpector.UpdateProperties();

					m_IsEditDialogClosed = false;
					m_IsCycleInsertion = false;
					m_IsMultipleInsertion = false;

					editDlg.Show();

					InputResult prResult;
					// Other result codes are ignored, and input is requested again.
					do {
						prResult = m_jig.GetPoint();
					} while ((prResult.Result != InputResult.ResultCode.Normal)
							&& (prResult.Result != InputResult.ResultCode.Cancel)
							&& (prResult.Result != InputResult.ResultCode.Enter));
					// The flag avoids closing a dialog that the user already closed.
					if (!m_IsEditDialogClosed) {
						editDlg.Close();
					}
					editDlg.Closed -= EditDialog_Closed;
					m_jig.Dispose();
					m_jig = null;

					// Confirmation comes from either closing the dialog with Enter or pressing
					// Enter at the point prompt, and in both cases the view model must report
					// valid data.
					bool complete = viewModel.DataIsValid && (editDlg.IsClosedOnEnter || prResult.Result == InputResult.ResultCode.Enter);
					KmMetaFence curMetaFence = this.MetaFence;

					// If the dialog switched the fence to another meta fence, the original one is
					// deleted before the current one is refreshed from this instance.
					if (curMetaFence != null) {
						if (metaFence != null && curMetaFence.ID != metaFence.ID) {
							//old metafence not supporting anymore
							metaFence.Delete();
						}
						curMetaFence.UpdateByTemplate(this, true);
					}
					m_IsCycleInsertion = viewModel.IsLoopInsert;
					m_IsMultipleInsertion = viewModel.MultipleInsert;

					if (!complete) {
						jigUndoPoint.Undo();
					}

					return complete ? hresult.s_Ok : hresult.s_False;
				}
			}
		}

		/// <summary>
		/// Runs on the dialog's Closed event. The null check covers a close after the jig has
		/// already been released.
		/// </summary>
		private void EditDialog_Closed(object sender, EventArgs e) {
			m_IsEditDialogClosed = true;
			if (m_jig != null) {
				m_jig.Terminate();
			}
		}

		#endregion


		#region Transform/Copy/Delete/Events


		/// <summary>
		/// A duplicate gets a fresh ID, so the stored ID string is refreshed to match it.
		/// </summary>
		public override hresult OnEvent(McEntity.Events ev, object param) {
			if (ev == McEntity.Events.Duplicated) {
				m__strID = ID.ToString();
				return hresult.s_Ok;
			}
			return base.OnEvent(ev, param);
		}

		public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2) {
			//call after all
			if (evEx == McEntity.EventsEx.Transfered) {
				// If the project check fails for the source object's ID, the object is queued for
				// erasing and the transfer is aborted.
				if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID)) {
					KmMain.RegObjectToEnsureErasing(this.ID);
					return hresult.e_Abort;
				}
				// Registration is skipped while a document is being opened, unless the entity
				// belongs to the active sheet.
				if ((McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.Open)
					|| (DbEntity.Document == McDocumentsManager.GetActiveSheet())) {

					_ = ((Dictionary<McObjectId, McObjectId>)param1);
					// With no project node, the host view links are cleared and the object is
					// registered as a copy with an identity transform.
					if (DbEntity.ProjectNode == null) {
						//cut
						m__IdTempHostView = McObjectId.Null;
						m_IdHostView = McObjectId.Null;
						Matrix3d Tfm = Matrix3d.Identity;
						KmMain.RegCopiedObject(m__strID, this.ID, ref Tfm);
					} else {
						// With no stored host view, the object checks whether HostViewInst exists
						// in the same document. If not, it erases its insertion node (the parent
						// when present) and becomes a copy; otherwise the host is redrawn and the
						// object is recorded as cut.
						if (m_IdHostView.IsNull) {

							KmViewInstance hostViewInst = this.HostViewInst;
							if (hostViewInst == null || hostViewInst.DbEntity.DocumentID != this.DbEntity.DocumentID) {
								if (DbEntity.ProjectNode != null) {
									McInsertionNode parentNode = DbEntity.ProjectNode.Parent;
									if (parentNode != null) 
										parentNode.Erase(false);
									else
										DbEntity.ProjectNode.Erase(false);
								}
								m__IdTempHostView = McObjectId.Null;
								m_IdHostView = McObjectId.Null;
								Matrix3d Tfm = Matrix3d.Identity;
								KmMain.RegCopiedObject(m__strID, this.ID, ref Tfm);
							} else {
								hostViewInst.Redraw(false);
								KmMain.RegCutObject(m__strID, this.ID);
							}
						} else {
							this.TryModify(false);
							KmMain.RegCutObject(m__strID, this.ID);
						}
					}
				}
				// Updated last, because every registration above uses the pre-transfer ID string
				// as the key for the source object.
				m__strID = ID.ToString();
				return hresult.s_Ok;
			}
			return base.OnEventEx(evEx, param1, param2);
		}

		public bool TryModify() {
			TryModify(true);
			return true;
		}

		/// <summary>
		/// true marks a geometry change, and false passes an empty change mask. Both overloads
		/// always return true.
		/// </summary>
		public bool TryModify(bool bGeomChanged) {
			if (bGeomChanged) {
				TryModify((uint)McDbObject.ObjChangesType.Geom);
			} else {
				TryModify(0u);
			}
			return true;
		}

		public override void TryModify(uint changesMask) {
			base.TryModify(changesMask);
		}

		/// <summary>
		/// Flags a position change, accumulates the transform after the existing one, and reports
		/// it so copy tracking can follow the moved object.
		/// </summary>
		public override void OnTransform(Matrix3d tfm) {
			TryModify((uint)McDbObject.ObjChangesType.Position);
			m_tfm = m_tfm.PreMultiplyBy(tfm);
			KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
		}

		public override bool GetECS(out Matrix3d tfm) {
			tfm = _GetTfm();
			return true;
		}

		/// <summary>
		/// Scales m_tfm by 1/DScale about its own origin. With DScale 2, the returned system has
		/// half the stored scale. DScale must be non-zero.
		/// </summary>
		private Matrix3d _GetTfm() {
			Matrix3d tfm = m_tfm;
			Point3d ptOrigin = new Point3d();
			Vector3d axisX = new Vector3d();
			Vector3d axisY = new Vector3d();
			Vector3d axisZ = new Vector3d();
			m_tfm.GetCoordinateSystem(ref ptOrigin, ref axisX, ref axisY, ref axisZ);
			Matrix3d tfmDscale = Matrix3d.Scaling((1.0 / DbEntity.DScale), ptOrigin);
			tfm = tfm.PreMultiplyBy(tfmDscale);
			return tfm;
		}
		#endregion

		#region Grips

		public void GetGrips(GripPointsInfo info) {
			GetGripPoints(info);
		}

		/// <summary>
		/// The grip set depends on the view. Top gets count, length, turn and move grips. Side gets
		/// side and move grips. Front gets both groups plus move and turn. Other views get none.
		/// </summary>
		public override bool GetGripPoints(GripPointsInfo info) {
			switch (m_CurrentView) {
				case ViewType.Top:
					_TopGrips(info);
					TurnGrips(info);
					_MoveGrip(info);
					break;
				case ViewType.Side:
					_SideGrips(info);
					_MoveGrip(info);
					break;
				case ViewType.Front:
					_TopGrips(info);
					_SideGrips(info);
					_MoveGrip(info);
					TurnGrips(info);
					break;
				default:
					break;
			}
			return true;
		}

		private void _TopGrips(GripPointsInfo info) {
			// The l1 grip is offered only for non-arbitrary drawing methods with a positive l1.
			// The l3 grip appears whenever Len_l3 is positive.
			bool createL1Grip = ((m_drawingMethod != DrawingMethods.Arbitrary) && (m_l1 > 0));
			bool createL3Grip = (Len_l3 > 0);
			if (m_n > 0) {
				CreateGripCount_n(info);
			}
			if (createL1Grip) {
				CreateGripL1(info);
			}
			if (createL3Grip) {
				CreateGripL3(info);
			}
		}

		private void CreateGripCount_n(GripPointsInfo info) {
			Matrix3d ecs;
			GetECS(out ecs);
			Vector3d normal = Vector3d.ZAxis.TransformBy(ecs);
			Vector3d direction = m_baseLine.Direction.TransformBy(ecs);
			// The grip direction is the base line direction rotated 90° in the ECS plane.
			Vector3d refDir = direction.RotateBy(Math.PI / 2, normal);
			Point3d point = new Point3d();
			// For arbitrary polylines, the grip sits at distance Len_l1 + n·Len_l2 along the curve
			// and follows the local tangent there. For l1=500, l2=1000 and n=3, that is 3500.
			if (m_drawingMethod == DrawingMethods.Arbitrary) {
				m_basePolyline.GetPointAtDist(Len_l1 + m_n * Len_l2, ref point);
				double param;
				m_basePolyline.GetParamAtPoint(point, out param);
				m_basePolyline.GetFirstDeriv(param, ref refDir);
				direction = refDir.TransformBy(ecs);
				refDir = direction.RotateBy(Math.PI / 2, normal);
			} else {
				// Straight fences measure along local X from the base line start, using the
				// lengths computed for vertical stands.
				FenceLengths fenceLengths = CalculateLengthsForVerticalStands();
				point = m_baseLine.StartPoint + Vector3d.XAxis * (fenceLengths.l1 + (m_n * fenceLengths.l2));
			}
			McSmartGrip<KmFenceInst> gripN = new McSmartGrip<KmFenceInst>(point.TransformBy(ecs), McBaseGrip.GripAppearance.Standard, 0, McKM.Resources.Strings.FenceCount_l2, System.Drawing.Color.Cyan);
			// Dragging this grip is routed to HandleGripOperation_Count_n.
			gripN.MoveGrip = HandleGripOperation_Count_n;
			gripN.Normal = normal;
			gripN.Direction = refDir;
			info.AppendGrip(gripN);

		}
		#endregion
	}

}

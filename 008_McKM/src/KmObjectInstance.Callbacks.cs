/*
 * Nested helper classes of KmObjectInstance that hold state for interactive input callbacks and
 * list predicates. The caller fills the fields of RotatePreviewContext and CutPointPreviewContext,
 * then each handles point-input events by redrawing transient preview geometry for a rotation or a
 * cut position. The matcher classes test a candidate's ID or string against one stored value.
 * JointObjectsCollector gathers joint component ids while components are visited.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Microsoft.Win32;
using McUnits;

using static McKM.KmUtil;

namespace McKM
{
	public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst,
		IKmObjectWithSolidBody, IMcParameterRedefinitions
	{
		private sealed class RotatePreviewContext
		{
			public Plane3d plane;

			public double dAngle;

			public double dCurrCorrRotAng;

			public Point3d stPnt;

			public Vector3d vX;

			public Vector3d vZ;

			public KmObjectInstance objInst;

			public Matrix3d tfm;

			public List<EntityGeometry> previewSrcGeoms;

			public McTransientGraphics tg;

			public double dSelectDirection;

			internal void OnRotatePointInput(object s, InputEventArgs e)
			{
				Vector3d vector3d;
				Point3d point3d = default(Point3d);
				vector3d = e.ViewPlane.Normal;
				// The cursor ray along the view normal is projected onto the rotation plane; if it
				// does not hit the plane, the preview is left unchanged.
				if (!this.plane.IntersectWith(new Line3d(e.Point, vector3d), out point3d))
				{
					return;
				}
				// dAngle is reset to the base angle on every event so the angle does not build up
				// across mouse moves; the new angle is added once the preview is redrawn.
				this.dAngle = this.dCurrCorrRotAng;
				Vector3d vector3d1 = point3d - this.stPnt;
				double angleTo = this.vX.GetAngleTo(vector3d1, this.vZ);
				// tfm is rebuilt from the current ECS on each event, and the rotation about stPnt
				// is then applied on top of it.
				this.objInst.GetECS(out this.tfm);
				Matrix3d translation = Matrix3d.Rotation(angleTo, this.vZ, this.stPnt);
				this.tfm = this.tfm.PreMultiplyBy(translation);
				List<EntityGeometry> entityGeometries = new List<EntityGeometry>();
				foreach (EntityGeometry previewSrcGeom in this.previewSrcGeoms)
				{
					// Each event works on copies, so previewSrcGeoms stays in its original pose
					// and every redraw starts from it.
					EntityGeometry entityGeometry = new EntityGeometry(previewSrcGeom);
					entityGeometry.TransformBy(this.tfm);
					entityGeometry.Color = System.Drawing.Color.Blue;
					if (entityGeometry.Image3D != null)
					{
						entityGeometry.Image3D.FacesSimpleColor = entityGeometry.Color;
						entityGeometry.Image3D.EdgesColor = entityGeometry.Color;
					}
					entityGeometries.Add(entityGeometry);
				}
				this.tg.HideAll();
				this.tg.Show(entityGeometries);
				this.dAngle += angleTo;

				// The picked direction is stored only when the command has no typed user input.
				if (string.IsNullOrEmpty((s as InputJig).GetCommand().UserInput))
					dSelectDirection = angleTo; // if no input - save selected rotation direction

			}
		}

		private sealed class CuttingToolMatcher
		{
			public ProfileCuttingGrip cutGrip;

			internal bool IsGripCutting(Km3dCuttingTool c)
			{
				return c.ID == this.cutGrip.mCuttingId;
			}
		}

		private sealed class CuttingToolRemoveMatcher
		{
			public ProfileCuttingGrip cutGrip;

			internal bool IsGripCutting(Km3dCuttingTool c)
			{
				return c.ID == this.cutGrip.mCuttingId;
			}
		}

		private sealed class CutPointPreviewContext
		{
			public bool bSpecifyLength;

			public int iWhere2CutFrom;

			public Point3d startPnt_dcs;

			public Point3d endPnt_dcs;

			public KmObjectInstance objInst;

			public Curve3d objAxis;

			public Point3d resPnt;

			public bool bIsBendProfile;

			public Matrix3d objTfm;

			public McTransientGraphics TG;

			public List<EntityGeometry> geoms;

			public Matrix3d prevRotateTfm;

			public double dLen;

			internal void OnCutPointInput(object s, InputEventArgs a)
			{
				Point3d point3d1 = default(Point3d);
				Matrix3d matrix3d;
				Matrix3d matrix3d1;
				if (this.bSpecifyLength)
				{
					// With a specified length, the preview sits at the start point when
					// iWhere2CutFrom is 1 and at the end point otherwise.
					point3d1=((this.iWhere2CutFrom == 1 ? this.startPnt_dcs : this.endPnt_dcs));
				}
				else
				{
					Point3d point = a.Point;
					Point3d point3d = point;
					Vector3d lookDir = this.objInst.DbEntity.Document.ActiveView.Camera.LookDir;
					Line3d line3d = new Line3d(point3d, lookDir);
					// For a raw cursor point, the nearest point between the view ray and the axis
					// is used; a computed point is projected straight onto the axis.
					if (!a.Computed)
					{
						line3d.ClosestPointTo(this.objAxis, out point3d1);
					}
					else
					{
						point3d1 = this.objAxis.ClosestPointTo(point, KmUtil.Tol);
					}
					double num = this.objAxis.ParamOf(point3d1, KmUtil.Tol);
					// dLen is the arc length from the axis start (parameter 0) to the picked
					// point.
					this.dLen = this.objAxis.Length(0, num, KmUtil.dTol);
				}
				// The move is relative to the previous resPnt because geoms are moved step by
				// step, so resPnt must start at the geometry's current position.
				matrix3d=Matrix3d.Displacement(point3d1 - this.resPnt);
				this.resPnt = point3d1;
				matrix3d1 = Matrix3d.Identity;
				if (this.bIsBendProfile)
				{
					Vector3d firstDeriv = default(Vector3d);
					((object)this.objAxis as global::Pelvira.Geometry.Polyline3d).GetFirstDeriv(point3d1, ref firstDeriv, KmUtil.Tol);
					// For bent profiles, the object's Z axis is turned onto the axis tangent about
					// their cross product, pivoting at the cut point.
					Vector3d vector3d = Vector3d.ZAxis.TransformBy(this.objTfm);
					Vector3d vector3d1 = vector3d.CrossProduct(firstDeriv);
					matrix3d1 = Matrix3d.Rotation(vector3d.GetAngleTo(firstDeriv, vector3d1), vector3d1, point3d1);
				}
				this.TG.HideAll();
				foreach (EntityGeometry geom in this.geoms)
				{
					// The rotation applied on the last event is undone before the new move and
					// rotation, so prevRotateTfm must hold that rotation, or identity before the
					// first event.
					geom.TransformBy(this.prevRotateTfm.Inverse());
					geom.TransformBy(matrix3d);
					geom.TransformBy(matrix3d1);
					this.TG.Show(geom);
				}
				this.prevRotateTfm = matrix3d1;
			}
		}

		public enum ClearanceType
		{
			OnlyHorizontal,
			HorizVertical,
			None
		}

		private sealed class JointObjectsCollector
		{
			public List<McObjectId> keysIds;

			public List<McObjectId> allObjs;

			public Func<IKmJoint3dComponent, int, bool> visitComponent;

			internal bool CollectComponent(IKmJoint3dComponent c, int level)
			{
				// Integrated cuttings and ids already in keysIds are skipped. Duplicates within
				// allObjs are not checked, and the method always returns true.
				if (c.ComponentClass != KmJoint3dComponentClass.IntegratedCutting)
				{
					McObjectId objectId = c.ObjectId;
					if (!this.keysIds.Contains(objectId))
					{
						this.allObjs.Add(c.ObjectId);
					}
				}
				return true;
			}
		}

		private sealed class DefinitionMatcher
		{
			public string sDef;

			internal bool IsSameDefinition(string m)
			{
				// string.Compare with two arguments is culture-sensitive and case-sensitive, so
				// names that differ only in letter case do not match.
				return string.Compare(m, this.sDef) == 0;
			}
		}
	}
}

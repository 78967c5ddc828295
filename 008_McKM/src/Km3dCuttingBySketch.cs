/*
 * Defines a tool that cuts a solid with a planar sketch curve, which may first be offset in its
 * own plane, extruded either a given depth or through the whole body. The sketch is stored in the
 * local frame of a coordinate-system object, and that frame is the object being cut when none is
 * chosen; the property setters, the parent-change hooks and the serializers all keep that
 * convention. Edit collects the frame object, the contour and the offset from the user; Cut uses
 * them to cut the solid and can also return the removed part. The state is saved in versioned
 * stream blocks or in a named-value format.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using McKM.Resources;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Services;

namespace McKM
{
	/// <summary>
	/// Tool instance tied to one object to cut; the sketch, offset and depth are the state that Cut
	/// uses.
	/// </summary>
	[McDeserializationClass]
	public class Km3dCuttingBySketch : Km3dCuttingTool
	{
		public override CutType CuttingType => CutType.BySketch;
		/// <summary>
		/// Null here means no separate frame object, so the object being cut supplies the
		/// coordinate system.
		/// </summary>
		private McObjectId _CSObjectId = McObjectId.Null;
		public const string DepthPropertyName = "Depth";
		public const string OffsetPropertyName = "Offset";

		private double _rDepth;
		private double _rOffset;
		/// <summary>
		/// Kept in the local coordinates of the frame given by GetCSObjectTfm, not in world
		/// coordinates.
		/// </summary>
		private EntityGeometry? _sketch;

		public McObjectId CSObjectId
		{
			// The getter never returns Null on its own: it falls back to the object being cut, so
			// GetCSObjectTfm always has an object to try.
			get => _CSObjectId.IsNull ? ObjectToCutId : _CSObjectId;
			set
			{
				if (_CSObjectId != value)
				{
					TryModify(false);
					// The sketch is taken to world space with the old frame and brought back with
					// the new one, so it keeps its world position while the frame changes.
					if (_sketch != null){
						_sketch.TransformBy(GetCSObjectTfm());
						_CSObjectId = value;
						_sketch.TransformBy(GetCSObjectTfm().Inverse());
					}
					else
					{
						_CSObjectId = value;
					}                    
					// Runs only when the id changed, so the reactor link follows the new frame
					// object.
					UpdateReactors();
				}
			}
		}
		public double Depth
		{
			get => _rDepth;
			set
			{
				if (_rDepth != value)
				{
					TryModify(true);
					_rDepth = value;
				}
			}
		}
		public double Offset
		{
			get => _rOffset;
			set
			{
				if (_rOffset != value)
				{
					TryModify(true);
					_rOffset = value;
				}
			}
		}
		public EntityGeometry? Sketch
		{
			get => _sketch;
			set
			{
				if (_sketch != value)
				{
					TryModify(true);
					// The stored value is a copy of the caller's geometry, treated as world
					// coordinates and converted into the current frame's local coordinates.
					_sketch = new EntityGeometry(value);
					if (_sketch != null)
					{
						_sketch.TransformBy(GetCSObjectTfm().Inverse());
					}
				}
			}
		}

		/// <summary>
		/// Null when the object to cut is not an McEntity; Cut reads its bounding box without a
		/// null check.
		/// </summary>
		private McDbEntity? DbEntityToCut => (ObjectToCut as McEntity)?.DbEntity;


		/// <summary>
		/// Returns the frame object's ECS, or identity when the id does not resolve to an McEntity.
		/// </summary>
		public Matrix3d GetCSObjectTfm()
		{
			var tfm = Matrix3d.Identity;
			var csObj = CSObjectId.GetObjectOfType<McEntity>();
			if (csObj != null)
			{
				csObj.GetECS(out tfm);
			}
			return tfm;
		}
		/// <summary>
		/// Returns a world-space copy of the sketch styled yellow, weight 50 and transparency 0.7
		/// for display, or null if there is no sketch; the stored sketch is left as it is.
		/// </summary>
		public List<EntityGeometry>? GetSketchGeometry()
		{
			var sketch = Sketch;
			if (sketch == null)
			{
				return null;
			}
			sketch = new EntityGeometry(sketch)
			{
				Color = System.Drawing.Color.FromArgb(255, 255, 0),
				Weight = 50,
				Transparency = 0.7,
			};
			sketch.TransformBy(GetCSObjectTfm());
			return new List<EntityGeometry> { sketch };
		}

		public override hresult write(McStream stream)
		{
			base.write(stream);
			// Version 3.1; the field order (id, sketch flag, sketch, offset, depth) must match
			// read3.
			stream.WriteVersionBlockStart(3, 1);

			// Измерение 3
			stream.PutId(_CSObjectId);
			stream.PutBool(_sketch != null);
			if (_sketch != null)
				_sketch.write(stream);
			stream.PutDouble(_rOffset);
			stream.PutDouble(_rDepth);

			stream.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}
		public override hresult read(McStream stream)
		{
			hresult lRes = base.read(stream);
			if (lRes.IsFailure())
				return lRes;
			short wMajor = 0;
			short wMinor = 0;
			if (!stream.ReadVersionBlockStart(out wMajor, out wMinor))
				return hresult.e_Fail;
			// Base data is read first; the major version then picks the layout of this class's
			// block.
			switch (wMajor)
			{
				case 2:
					lRes = read2(stream, wMinor);
					break;
				case 3:
					lRes = read3(stream, wMinor);
					break;
				default:
					// An unknown major version only closes the block, and the fields keep their
					// earlier values because nothing resets them.
					lRes = !stream.ReadVersionBlockEnd() ?  hresult.e_Fail : hresult.s_Ok;
					break;
			}
			return lRes;
		}
		private hresult read2(McStream stream, short iMinor)
		{
			// Clears every field so that data absent from this version does not keep values from
			// before the read.
			ResetBeforeRead();
			hresult lRes = hresult.s_Ok;

			// v. 2
			if (!stream.GetId(ref _CSObjectId))
			{
				return hresult.e_Fail;
			}
			bool hasSketch = false;
			if (!stream.GetBool(out hasSketch))
			{
				return hresult.e_Fail;
			}
			if (hasSketch)
			{
				_sketch = new EntityGeometry();
				if ((lRes = _sketch.read(stream)).IsFailure())
					return lRes;
			}

			// Version 2 stores the offset as an expression container and only its real value is
			// kept; Depth stays 0, which means a through-all cut.
			KmExpressionPropertyContainer lExpr = new KmExpressionPropertyContainer();
			if ((lRes = lExpr.read(stream)).IsFailure())
				return lRes;
			_rOffset = lExpr.RealValue;

			if (!stream.ReadVersionBlockEnd())
			{
				return hresult.e_Fail;
			}

			return hresult.s_Ok;
		}
		private hresult read3(McStream stream, short iMinor)
		{
			ResetBeforeRead();
			hresult lRes = hresult.s_Ok;

			// Измерение 3

			if (!stream.GetId(ref _CSObjectId))
			{
				return hresult.e_Fail;
			}
			bool hasSketch = false;
			if (!stream.GetBool(out hasSketch))
			{
				return hresult.e_Fail;
			}
			if (hasSketch)
			{
				_sketch = new EntityGeometry();
				if ((lRes = _sketch.read(stream)).IsFailure())
					return lRes;
			}

			if (!stream.GetDouble(out _rOffset))
			{
				return hresult.e_Fail;
			}
			// Minor 0 of version 3 has no depth, so Depth stays 0 from the reset.
			if (iMinor >= 1)
			{
				if (!stream.GetDouble(out _rDepth))
				{
					return hresult.e_Fail;
				}
			}
			if (!stream.ReadVersionBlockEnd())
			{
				return hresult.e_Fail;
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Returns false and leaves the body as it was for a null or empty body, a missing sketch,
		/// a non-planar curve or a failed offset; otherwise it cuts solidBody and returns true.
		/// </summary>
		public override bool Cut(SolidBody solidBody, SolidBody cuttedFragment)
		{
			if (solidBody == null ||
				solidBody.IsEmpty)
			{
				return false;
			}

			var entityToCut = ObjectToCut as McEntity;
			if (entityToCut == null)
				return false;

			var sketch = Sketch;
			if (sketch == null)
				return false;
			var tfm = GetCSObjectTfm();

			var curveToCut = sketch.AsCurve().Clone() as Curve3d;
			if (curveToCut == null)
			{
				return false;
			}
			// The plane found here gives the offset direction and the extrusion normal further
			// down.
			if (!curveToCut.IsPlanar(out var curvePlane))
			{
				return false;
			}
			//
			// Выделение контура ог сдвига сеения
			//
			var offset = Offset;
			// A zero offset skips this step; otherwise the curve is moved into its plane's own
			// axes, offset there, and its first resulting curve is moved back.
			if (Util.FNE(offset, 0))
			{
				Vector3d xAxis = Vector3d.XAxis;
				Vector3d yAxis = Vector3d.YAxis;
				Vector3d zAxis = curvePlane.Normal;
				Point3d center = Point3d.Origin;
				curvePlane.GetCoordSystem(ref center, ref xAxis, ref yAxis);

				var localToGlobalTfm = Matrix3d.RecalcFromGlobalToLocalCoordinateSystem(center, xAxis, yAxis, zAxis);
				curveToCut.TransformBy(localToGlobalTfm);
				zAxis = zAxis.TransformBy(localToGlobalTfm);
				// The normal passed here is moved into the same frame as the curve, so the offset
				// side stays consistent.
				var trimmedOffset = curveToCut.GetTrimmedOffset(offset, zAxis, GeOffsetCrvExtType.Extend, Pelvira.Mc3D.Service.Tol3d);
				if (trimmedOffset == null
					|| trimmedOffset.Count == 0)
				{
					return false;
				}
				curveToCut = trimmedOffset[0];
				curveToCut.TransformBy(localToGlobalTfm.Inverse());
			}

			// Curve and plane move from the sketch frame to world space, and the body is then put
			// into the cut entity's ECS; each exit after this undoes that body transform.
			curveToCut.TransformBy(tfm);
			curvePlane.TransformBy(tfm);
			var invEntityTfm = Matrix3d.Identity;
			entityToCut.GetECS(out invEntityTfm);
			solidBody.TransformBy(invEntityTfm);

			BoundBlock bb = DbEntityToCut.BoundingBox;
			var vect = curvePlane.Normal;
			var depth = Depth;
			// Through-all: with a box diagonal of 10, the sphere has radius 10, the curve is moved
			// to 10 units behind the chord midpoint along the normal, and it is extruded 20 units,
			// spanning ±10 around that midpoint.
			if (Util.FEQ(depth, 0)) // Выдавливание на весь то тела
			{
				var length = bb.Diagonal.Length;
				Sphere sph = new Sphere(bb.Center, length);
				Point3d p1 = curveToCut.boundBlock().Center;

				var ln = new Line3d(p1, vect);
				List<Point3d>? pointsOnBoundSurface = null;
				if (!sph.IntersectBy(ln, ref pointsOnBoundSurface))
				{
					solidBody.TransformBy(invEntityTfm.Inverse());
					return false;
				}
				Point3d startPoint = Point3d.Origin;
				// With two hits the start point is based on the chord midpoint; with a single hit
				// it is based on that point.
				if (pointsOnBoundSurface.Count == 2)
				{
					var vct = (pointsOnBoundSurface[1] - pointsOnBoundSurface[0]) / 2;
					startPoint = pointsOnBoundSurface[0] + vct - vect * length;
				}
				else
				{
					startPoint = pointsOnBoundSurface[0] - vect * length;
				}

				curveToCut.TransformBy(Matrix3d.MakeTranslation(startPoint - p1));

				depth = 2 * length;
			}
			else
			{
				// The sign of Depth only picks the direction: positive points from the sketch
				// plane toward the box centre, negative away from it, and the length is the
				// absolute value.
				Point3d p1 = bb.Center;
				Point3d p2 = curvePlane.ClosestPointTo(p1);
				if (depth > 0)
				{
					vect = p1 - p2;
				}
				else
				{
					vect = p2 - p1;
				}
				depth = Math.Abs(depth);
			}


			var extrudebales = new List<EntityGeometry>() { curveToCut };
			// Before the cut, the optional fragment receives a copy of the body intersected with
			// the same extrusion, which is the part that gets removed.
			if (cuttedFragment != null)
			{
				cuttedFragment.Clear();
				cuttedFragment.AppendModelFrom(solidBody);
				cuttedFragment.Extrude(extrudebales, vect, depth, BoolOperType.kIntersect);
			}
			// Set before the extrusion so that the cut feature is tagged with this tool's ID.
			solidBody.NextFeatureID = ID;
			solidBody.Extrude(extrudebales, vect, depth, BoolOperType.kCut);
			solidBody.TransformBy(invEntityTfm.Inverse());
			return true;

		}
		/// <summary>
		/// Returns false if the user cancels or no contour is built; the object must be a
		/// KmObjectInstance and the tool is attached to it when it has no parent.
		/// </summary>
		public override bool Edit()
		{
			if (!GetObjectToCutId(new List<Guid> { KmObjectInstance.TypeID }, out var objToCutId))
			{
				return false;
			}
			if (Parent == null && !AddToObject(objToCutId))
			{
				return false;
			}
			var dbEnt = DbEntityToCut;
			using (var jig = new InputJig())
			{
				jig.For3d = true;
				var comand = jig.BuildCommand(1, -1);
				comand.Add(1, Cutting3dStrings.Cut_ThisObject_Cmd, "This object");
				comand.Complete();
				var result = jig.SelectObject(Cutting3dStrings.Cut_SpecifyCSObject_Prompt);
				// Cancel aborts; picking another object makes it the frame; the keyword or picking
				// the object being cut clears the id so that the object being cut is the frame.
				if (result.Result == InputResult.ResultCode.Cancel)
				{
					return false;
				}
				else if (result.Result == InputResult.ResultCode.Normal &&
					result.ObjectId != objToCutId)
				{
					CSObjectId = result.ObjectId;
				}
				else
				{
					CSObjectId = McObjectId.Null;
				}
				dbEnt?.Update();
				var contour = GetCuttingContour();
				if (contour == null)
				{
					return false;
				}

				// The contour is taken as world geometry, so the Sketch setter converts it into
				// the frame chosen just above.
				Sketch = new EntityGeometry(contour);
				dbEnt?.Update();

				// The offset prompt shows the current value in brackets; a distance sets Offset
				// and ends the loop, and a cancel aborts the edit.
				while (true)
				{
					comand.Reset();
					comand.Add(1, Cutting3dStrings.Cut_Depth_PropertyName);
					comand.State(-1, -1);

					comand.Complete();
					result = jig.GetDistance($"{Cutting3dStrings.Cut_SpecifyOffsetFromSketch_Prompt}({Offset})");
					if (result.Result == InputResult.ResultCode.Normal)
					{
						Offset = result.Value;
						dbEnt?.Update();
						break;
					}
					else if (result.Result == InputResult.ResultCode.Cancel)
					{
						return false;
					}
					else if (result.Result == InputResult.ResultCode.Normal)
					{
						break;
					}
					else if (result.Result == InputResult.ResultCode.Cancel)
					{
						comand.Reset();
						comand.Complete();
						result = jig.GetDistance($"{Cutting3dStrings.Cut_SpecifyDepthOfCut_Prompt}({Depth})");
						if (result.Result == InputResult.ResultCode.Cancel)
						{
							return false;
						}
						else if (result.Result == InputResult.ResultCode.Normal)
						{
							Depth = result.Value;
							dbEnt?.Update();
						}
					}
				}
				return true;
			}
		}
		public override void GetDependsOn(ref List<McObjectId>? dependsOnList)
		{
			var entityToCut = ObjectToCut as McEntity;
			// Adds the explicit frame object once, creating the list if needed, unless it is Null
			// or is the object being cut.
			if (entityToCut == null || this._CSObjectId != entityToCut.ID)
			{
				if (!this._CSObjectId.IsNull)
				{
					if (dependsOnList == null)
						dependsOnList = new List<McObjectId>();
					if (!dependsOnList.Contains(this._CSObjectId))
						dependsOnList.Add(this._CSObjectId);
				}
			}
		}
		public override McDynamicProperty? GetProperty(string propertySystemName, string propertySystemNamePrefix, string proptyCategory)
		{
			if (string.IsNullOrEmpty(propertySystemName))
			{
				return null;
			}
			var objToCut = ObjectToCut;
			if (objToCut == null)
			{
				return null;
			}

			KmProp? property = null;

			// The system name is the prefix plus the constant, and the display name comes from
			// resources; unknown names give null.
			switch (propertySystemName)
			{
				case Km3dCuttingBySketch.OffsetPropertyName:
					property = new KmProp(objToCut,
										  $"{propertySystemNamePrefix}{Km3dCuttingBySketch.OffsetPropertyName}",
										  Cutting3dStrings.Cut_Offset_PropertyName,
										  Offset);
					break;
				case Km3dCuttingBySketch.DepthPropertyName:
					property = new KmProp(objToCut,
										  $"{propertySystemNamePrefix}{Km3dCuttingBySketch.DepthPropertyName}",
										  Cutting3dStrings.Cut_Depth_PropertyName,
										  Depth);
					break;
				default: break;
			}
			if (property != null)
			{
				property.SetCategory(proptyCategory);
				property.SetReadOnly(-1);
			}
			return property;
		}
		public override int GetProperties(string propertySystemNamePrefix, string proptyCategory, List<McDynamicProperty> propertyList)
		{
			if (propertyList == null)
			{
				return 0;
			}

			// Only the entries added here are counted; entries already in the list stay and are
			// not counted.
			var cnt = propertyList.Count;

			var property = GetProperty(OffsetPropertyName, propertySystemNamePrefix, proptyCategory);
			if (property != null)
			{
				propertyList.Add(property);
			}
			property = GetProperty(Km3dCuttingBySketch.DepthPropertyName, propertySystemNamePrefix, proptyCategory);
			if (property != null)
			{
				propertyList.Add(property);
			}
			return propertyList.Count - cnt;
		}
		public override bool SetPropertyValue(string propertySystemName, object value, ref object storedValue)
		{
			switch (propertySystemName)
			{
				case Km3dCuttingBySketch.OffsetPropertyName:
				{
					double dV = 0;
					// Returns true only if the value converts to a double and differs from the
					// current one; storedValue then receives the new value.
					if (KmUtil.ObjectToDouble(value, out dV) &&
					Offset != dV)
					{
						this.Offset = dV;
						storedValue = this.Offset;
						return true;
					}
					break;
				}
				case Km3dCuttingBySketch.DepthPropertyName:
				{
					double dV = 0;
					if (KmUtil.ObjectToDouble(value, out dV) &&
						Depth != dV)
					{
						Depth = dV;
						storedValue = Depth;
						return true;
					}
					break;
				}
				default: break;
			}
			return false;
		}
		public override void OnReactor(McDbObject dbObject, bool erased)
		{
			// Any change or erase of the frame object marks the tool as modified.
			if (dbObject != null
				&& dbObject.ID == _CSObjectId)
			{
				TryModify(true);
			}
		}
		protected override void OnParentChanged()
		{
			// Paired with OnParentChanging: the sketch is taken to world space with the old frame
			// and brought back here with the frame the new parent gives.
			if (_sketch != null)
			{
				_sketch.TransformBy(GetCSObjectTfm().Inverse());
			}
			UpdateReactors();
		}
		protected override void OnParentChanging(object newValue)
		{
			if (_sketch != null)
			{
				_sketch.TransformBy(GetCSObjectTfm());
			}
		}
		private void UpdateReactors()
		{
			var entId = ObjectToCutId;
			// Links only an explicit frame object that differs from the object being cut; with no
			// separate frame there is nothing to watch.
			if (!entId.IsNull && !_CSObjectId.IsNull && _CSObjectId != entId)
			{
				_CSObjectId.AddReactor(entId, true);
			}
		}

		private void ResetBeforeRead()
		{
			_CSObjectId = McObjectId.Null;
			_sketch = null;
			_rOffset = 0;
			_rDepth = 0;
		}

		private Polyline3d? GetCuttingContour()
		{
			// Build methods and descriptions are paired by index; building starts in polyline mode
			// and only the outer contour is returned, or null.
			List<ContourBuildMethod> buildMethods = new List<ContourBuildMethod>()
			{
				ContourBuildMethod.Magnet,
				ContourBuildMethod.Full,
				ContourBuildMethod.Magnet,
				ContourBuildMethod.Polyline,
				ContourBuildMethod.Rectangle,
				ContourBuildMethod.Polyline,
			};
			List<string> buildModesDescription = new List<string>()
			{
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
			};

			var builder = new McContourBuilder();
			// The repeated Default terms add nothing, so the flags reduce to Default combined with
			// UsingGrid.
			var flag = ContourBuildFlag.Default | ContourBuildFlag.Default |
				ContourBuildFlag.Default | ContourBuildFlag.Default | ContourBuildFlag.Default |
				ContourBuildFlag.Default | ContourBuildFlag.UsingGrid;
			builder.InitFlags(flag);
			builder.SetEnabledBuildModes(buildMethods, buildModesDescription);
			var result = builder.BuildContour(ContourBuildMethod.Polyline);
			return result?.External;

		}

		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			if (info == null)
			{
				return hresult.e_InvalidArg;
			}
			if (!info.GetObject("CutToolBase", this, typeof(Km3dCuttingTool))) 
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("Major", out int major))
			{
				return hresult.e_Fail;
			}
			else if (!info.GetValue("Minor", out int minor))
			{
				return hresult.e_Fail;
			}
			// Only major version 1 of the named-value layout is accepted; the sketch is read as
			// stored, and the offset comes from the OffsetExpr container's real value.
			if (major != 1)
			{
				return hresult.e_Fail;
			}
			_sketch = new EntityGeometry();
			if (!info.GetValue("CSObjectId", out this._CSObjectId))
			{
				return hresult.e_Fail;
			}
			else if (!info.GetObject("Sketch", _sketch, typeof(EntityGeometry)))
			{
				return hresult.e_Fail;
			}
			KmExpressionPropertyContainer container = new KmExpressionPropertyContainer();
			if (!info.GetObject("OffsetExpr", container, typeof(KmExpressionPropertyContainer)))
			{
				return hresult.e_Fail;
			}
			this._rOffset = container.RealValue;
			return hresult.s_Ok;
		}
	}
}

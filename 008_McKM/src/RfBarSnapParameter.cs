/*
 * Records where a point sits on a bar: the bar id, an optional assembly occurrence, a segment
 * index, a signed distance along that segment, and the segment kind and side. SetSegmentSnap
 * stores the distance from a picked point, and CalculatePoint turns the stored values back into a
 * point by asking the bar for its geometry and moving the result by the occurrence transform. The
 * state is persisted in two formats: a keyed form at version 1.0 and a stream form, which is
 * written as 3.1 and read as 2.x or 3.x.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace McKM
{
	public class RfBarSnapParameter : IMcSerializable, IMcStreamSerializable
	{
        public enum SegmentType
		{
			Base,
			LeftAnker,
			RightAnker
		}

		public enum ShapSide
		{
			Axis,
			Left,
			Right
		}

		public McObjectId m_asmOccId = McObjectId.Null;

		public McObjectId m_barId = McObjectId.Null;

		public double m_rDist;
		public RfBarSnapParameter.ShapSide m_side;
		public RfBarSnapParameter.SegmentType m_segmType;

		/// <summary>
		/// Stays -1 until a segment has been chosen by SetSegmentSnap, deserialization or
		/// RecalculateParameter.
		/// </summary>
		public int m_iSegmIdx = -1;

		public bool IsNull
		{
			get
			{
				return this.m_barId.IsNull;
			}
		}

		public bool SetSegmentSnap(Polyline3d pline, Point3d point, RfBarSnapParameter.SegmentType segmType)
		{
			bool result;
			if (pline == null)
			{
				result = false;
			}
			else
			{
				this.m_segmType = segmType;
				int nearestSegment = pline.Segments.GetNearestSegment(point, KmUtil.Tol);
				this.m_iSegmIdx = nearestSegment;
				this.SetDistanceOnCurve(pline.Segments[nearestSegment], point);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// A point whose parameter lies at or below half of the interval length is stored as a
		/// positive length from the start. A point beyond it is stored as a negative length
		/// measured back from the end. This lets the snap keep its offset from the nearer end when
		/// the segment changes length.
		/// </summary>
		private void SetDistanceOnCurve(Curve3d curve, Point3d point)
		{
			Point3d closest = curve.ClosestPointTo(point, KmUtil.Tol);
			double param = curve.ParamOf(closest, KmUtil.Tol);
			Interval interval = curve.GetInterval();
			double halfLength = interval.Length * 0.5;
			this.m_rDist = ((param > halfLength) ? (-curve.Length(param, interval.Upper)) : curve.Length(interval.Lower, param));
		}

		public bool GetSnapPointByDist(Curve3d curve, out Point3d point, out Vector3d tangent)
		{
			point = Point3d.Origin;
			tangent = Vector3d.Identity;
			bool result;
			if (curve == null)
			{
				result = false;
			}
			else
			{
				Interval interval = curve.GetInterval();
				double length = curve.Length(interval.Lower, interval.Upper);
				double distance = this.m_rDist;
				// A negative distance is counted back from the end. Example: for length 100 and
				// m_rDist -30, the distance becomes 70. The result is then clamped to the range 0
				// to length.
				if (distance < 0.0)
				{
					distance += length;
				}
				if (distance < 0.0)
				{
					distance = 0.0;
				}
				if (distance > length)
				{
					distance = length;
				}
				double parameter = curve.ParamAtLength(interval.Lower, distance);
				List<Vector3d> list = default;
				point = curve.EvalPoint(parameter, 1, ref list);
				// If EvalPoint returns no vectors, the tangent falls back to the Y axis.
				tangent = ((list != null && list.Count > 0) ? list[0] : Vector3d.YAxis);
				result = true;
			}
			return result;
		}

		public bool CalculatePoint(out Point3d point)
		{
			Vector3d vector3d;
			Curve3d curve3d;
			return this.CalculatePoint(out point, out vector3d, out curve3d);
		}

		/// <summary>
		/// Fails when no bar is set or the bar's entity has no document. The point and segment come
		/// from the bar in its own coordinates and are then moved by the occurrence alignment.
		/// </summary>
		public bool CalculatePoint(out Point3d point, out Vector3d normal, out Curve3d segment)
		{
			point = Point3d.Origin;
			normal = Vector3d.Identity;
			segment = null;
			bool result;
			if (this.m_barId.IsNull)
			{
				result = false;
			}
			else
			{
				RfBarInstance objectOfType = this.m_barId.GetObjectOfType<RfBarInstance>();
				if (objectOfType.DbEntity.DocumentID.IsNull)
				{
					result = false;
				}
				else
				{
					bool pointAtSnapParameter = objectOfType.GetPointAtSnapParameter(out point, out normal, this, out segment);
					if (pointAtSnapParameter)
					{
						Matrix3d matrix3d = this.AlignTransformToAsmOcc();
						point = point.TransformBy(matrix3d);
						segment.TransformBy(matrix3d);
					}
					result = pointAtSnapParameter;
				}
			}
			return result;
		}

		public Matrix3d AlignTransformToAsmOcc()
		{
			return RfUtil.AlignTransformToAsmOcc(this.m_asmOccId);
		}

		public bool CalculateSegment(out Curve3d segment)
		{
			Point3d point3d;
			Vector3d vector3d;
			return this.CalculatePoint(out point3d, out vector3d, out segment);
		}

		/// <summary>
		/// A fresh parameter is computed at the point on the same bar, and every field except
		/// m_barId is copied from it, including the occurrence id.
		/// </summary>
		public bool RecalculateParameter(Point3d point)
		{
			bool result;
			if (this.m_barId.IsNull)
			{
				result = false;
			}
			else
			{
				RfBarInstance objectOfType = this.m_barId.GetObjectOfType<RfBarInstance>();
				if (objectOfType.DbEntity.DocumentID.IsNull)
				{
					result = false;
				}
				else
				{
					KmAsmOccInst objectOfType2 = this.m_asmOccId.GetObjectOfType<KmAsmOccInst>();
					RfBarSnapParameter snapParameterAtPoint = objectOfType.GetSnapParameterAtPoint(point, objectOfType2);
					this.m_asmOccId = snapParameterAtPoint.m_asmOccId;
					this.m_iSegmIdx = snapParameterAtPoint.m_iSegmIdx;
					this.m_rDist = snapParameterAtPoint.m_rDist;
					this.m_segmType = snapParameterAtPoint.m_segmType;
					this.m_side = snapParameterAtPoint.m_side;
					result = true;
				}
			}
			return result;
		}

		public RfBarSnapParameter GetClone()
		{
			return new RfBarSnapParameter
			{
				m_barId = this.m_barId,
				m_asmOccId = this.m_asmOccId,
				m_iSegmIdx = this.m_iSegmIdx,
				m_rDist = this.m_rDist,
				m_side = this.m_side,
				m_segmType = this.m_segmType
			};
		}

		public hresult OnMcSerialization(McSerializationInfo info)
		{
			bool flag = info == null;
			hresult result;
			if (flag)
			{
				result = hresult.e_Fail;
			}
			else
			{
				info.Add("Major", 1);
				info.Add("Minor", 0);
				info.Add("brId", this.m_barId);
				info.Add("iSegId", this.m_iSegmIdx);
				info.Add("rDst", this.m_rDist);
				info.Add("side", (int)this.m_side);
				info.Add("segT", (int)this.m_segmType);
				result = hresult.s_Ok;
			}
			return result;
		}

		/// <summary>
		/// Major must be 1, while any Minor value is accepted. Each key is required. On an early
		/// failure, fields read before it keep their new values.
		/// </summary>
		public hresult OnMcDeserialization(McSerializationInfo info)
		{
			bool flag = info == null;
			hresult result;
			if (flag)
			{
				result = hresult.e_Fail;
			}
			else
			{
				int major;
				if (!info.GetValue("Major", out major))
				{
					result = hresult.e_Fail;
				}
				else
				{
					int minor;
					if (!info.GetValue("Minor", out minor))
					{
						result = hresult.e_Fail;
					}
					else
					{
						if (major != 1)
						{
							result = hresult.e_Fail;
						}
						else
						{
							if (!info.GetValue("brId", out this.m_barId))
							{
								result = hresult.e_Fail;
							}
							else
							{
								if (!info.GetValue("iSegId", out this.m_iSegmIdx))
								{
									result = hresult.e_Fail;
								}
								else
								{
									if (!info.GetValue("rDst", out this.m_rDist))
									{
										result = hresult.e_Fail;
									}
									else
									{
										int side;
										if (!info.GetValue("side", out side))
										{
											result = hresult.e_Fail;
										}
										else
										{
											this.m_side = (RfBarSnapParameter.ShapSide)side;
											int segmentType;
											if (!info.GetValue("segT", out segmentType))
											{
												result = hresult.e_Fail;
											}
											else
											{
												this.m_segmType = (RfBarSnapParameter.SegmentType)segmentType;
												result = hresult.s_Ok;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public hresult read(McStream S)
		{
			short major;
			short iVerMinor;
			bool flag = !S.GetVersion(out major, out iVerMinor);
			hresult result;
			if (flag)
			{
				result = hresult.e_Fail;
			}
			else
			{
				// Stream versions 2 and 3 share this layout. A minor version of 1 or more adds the
				// occurrence id, and version 3 also ends with a version block.
				if (major != 2 && major != 3)
				{
					result = hresult.e_Fail;
				}
				else
				{
					S.GetId(ref this.m_barId);
					S.GetInt(out this.m_iSegmIdx);
					S.GetDouble(out this.m_rDist);
					int side;
					S.GetInt(out side);
					this.m_side = (RfBarSnapParameter.ShapSide)side;
					int segmentType;
					S.GetInt(out segmentType);
					this.m_segmType = (RfBarSnapParameter.SegmentType)segmentType;
					if (iVerMinor >= 1)
					{
						S.GetId(ref this.m_asmOccId);
					}
					if (major == 3)
					{
						S.ReadVersionBlockEnd();
					}
					result = hresult.s_Ok;
				}
			}
			return result;
		}

		public hresult write(McStream S)
		{
			// Version 3.1 means read will consume both the occurrence id and the block end, so the
			// write and read orders must stay aligned.
			S.PutVersion(3, 1);
			S.PutId(this.m_barId);
			S.PutInt(this.m_iSegmIdx);
			S.PutDouble(this.m_rDist);
			S.PutInt((int)this.m_side);
			S.PutInt((int)this.m_segmType);
			S.PutId(this.m_asmOccId);
			S.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}

		public bool SupportMcStreamSerialization()
		{
			return true;
		}
	}
}

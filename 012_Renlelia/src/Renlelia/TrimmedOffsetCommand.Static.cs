/*
 * Holds two helpers of the offset command. MultipliedDistance turns a fixed offset distance into
 * growing multiples on each side of the curve for Multiple mode. SplineApproximationHelper
 * replaces an exact offset curve with a NURBS curve: first through the library's own spline
 * approximation, and if that fails, by fitting sampled points with end tangents.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Multicad.UserInterface;
using Pelvira.Geometry;
using Pelvira.Mc3D.DatabaseServices;
using Pelvira.Mc3D;
using Pelvira.AplicationServices;
using Pelvira.Graphics;
using Pelvira.Text;

using Res	=	Renlelia.Properties.Resources;
using Pelvira.DatabaseServices.StandardObjects;
using System.Linq;

namespace Renlelia
{
	public partial class TrimmedOffsetCommand
	{
		/// <summary>
		/// A fixed distance with a separate multiplier for each side. The caller chooses the side
		/// by the sign of the distance measured from the cursor.
		/// </summary>
		public class MultipliedDistance
		{
			public double m_distance;

			private int		m_positiveDistMultiple;
			private int		m_negativeDistMultiple;

			public MultipliedDistance( double dist )
			{
				m_distance	=	dist;
				ResetMultiple();
			}

			/// <summary>
			/// Starts at +1 and -1, so the first offset on either side is exactly one distance out,
			/// on the cursor's side.
			/// </summary>
			public void ResetMultiple()
			{
				m_positiveDistMultiple	=	+1; // for MultipleXX
				m_negativeDistMultiple	=	-1; // for MultipleXX
			}

			/// <summary>
			/// A sign of zero or less picks the negative multiplier. With m_distance 5 and a
			/// positive multiplier of 3, a positive sign gives 15.
			/// </summary>
			public double GetMultipliedDistanceWithSign( double sign )
			{
				if( Math.Sign( sign ) > 0 )
					return m_distance * m_positiveDistMultiple;
				return m_distance * m_negativeDistMultiple;
			}

			/// <summary>
			/// Moves the multiplier on the chosen side one step further out: +1 becomes +2, or -1
			/// becomes -2. Each repeated click in Multiple mode therefore places the next copy one
			/// more distance away.
			/// </summary>
			public void IncrementMultiple( double distance )
			{
				if( Math.Sign( distance ) > 0 )
					++m_positiveDistMultiple;
				else
					--m_negativeDistMultiple;
			}
		}

		/// <summary>
		/// Overrides the approximation from GeomExtension. Only the bounded, non-degenerate
		/// parameter interval of an offset curve can be approximated.
		/// </summary>
		internal class SplineApproximationHelper	: GeomExtension
		{
			public override hresult ApproximateOffsetCurveBySpline( OffsetCurve3d ofsCurve,
																	out NurbCurve3d resNurbs, double tol /*-1*/ )
			{
				resNurbs		=	null;
				Interval interval	=	ofsCurve.GetInterval();
				// An unbounded or single-point interval cannot be sampled, so the method reports
				// NotDone and leaves resNurbs null.
				if( !interval.IsBoundedAbove() || !interval.IsBoundedBelow() || interval.IsSingleton() )
					return hresult.NotDone;

				Point3d[] pts	=	ofsCurve.boundBlock().GetMinMaxPoints();
				Point3d p1		=	pts[ 0 ];
				Point3d p2		=	pts[ 1 ];
				// The approximation tolerance is 0.001 of the bounding box diagonal. A diagonal of
				// 200 gives a tolerance of 0.2.
				double width	=	0.001;
				double diag		=	p1.DistanceTo( p2 );

				width			*=	diag;
				// If the library's approximation succeeds, that result is returned and the
				// sampling fallback is skipped.
				resNurbs		=	ofsCurve.ApporxBySpline( width );

				if( resNurbs != null )
					return hresult.OK;

				List<Point3d> points	=	new List<Point3d>();
				List<double> parameters	=	new List<double>();
				ofsCurve.GetSamplePoints( interval.Lower, interval.Upper, width, out points, out parameters );
				// Near-duplicate neighbors are removed before fitting. Fewer than two distinct
				// points cannot define a spline.
				points					=	RemoveSimilarPoints( points, Tolerance.Global );

				if( points.Count < 2 )
					return hresult.NotDone;

				// For a closed offset curve, the last point is forced to equal the first, so the
				// fitted spline closes exactly.
				if( ofsCurve.IsClosed() )
				{
					if( !points[ 0 ].IsEqualTo( points[ points.Count - 1 ] ) )
						points.Add( points[ 0 ] );
					points[ points.Count - 1 ]	=	points[ 0 ];
				}

				//	Получаем производную на нижней границе интервала для определения направления 
				//первой сплайновой кривой. По умолчанию строим сплайновую кривую с первым направление, равным
				//первой производной.
				List<Vector3d> derivatives;
				// The first derivative at each end gives the start and end tangents. A periodic
				// curve reuses the start tangent at its end, so the join is smooth.
				ofsCurve.EvalPoint( interval.Lower, 1, out derivatives );
				var fD	=	derivatives[ 0 ];

				//	Получение второй производной на верхней границе интервала
				Vector3d eD;
				if( IsPeriodic( ofsCurve ) )
					eD	=	fD;
				else
				{
					ofsCurve.EvalPoint( interval.Upper, 1, out derivatives );
					eD	=	derivatives[ 0 ];
				}

				// Only non-zero tangents are normalized. The flags passed to NurbCurve3d tell it
				// which end tangents to use, so a zero derivative leaves that end free.
				if( !fD.IsZeroLength() ) fD = fD.GetNormal();
				if( !eD.IsZeroLength() ) eD = eD.GetNormal();
				resNurbs	=	new NurbCurve3d( points, fD, eD, !fD.IsZeroLength(), !eD.IsZeroLength() );
				return hresult.OK;
			}

			/// <summary>
			/// Compares each point with the last point kept, not with its input neighbor. [A, A',
			/// B] with A' within tol of A gives [A, B]. Equal points that are not next to each
			/// other are both kept.
			/// </summary>
			static List<Point3d> RemoveSimilarPoints( List<Point3d> points, Tolerance tol )
			{
				if( points.Count < 2 )
					return points;

				List<Point3d> res	=	new List<Point3d>();
				Point3d lastPoint	=	points[ 0 ];
				res.Add( lastPoint );

				for( int i = 1; i < points.Count; i++ )
				{
					Point3d curPoint	=	points[ i ];
					if( !lastPoint.IsEqualTo( curPoint, tol ) )
					{
						lastPoint	=	curPoint;
						res.Add( curPoint );
					}
				}

				return res;
			}

			/// <summary>
			/// Wraps the API's ref form and ignores the period it returns.
			/// </summary>
			static bool IsPeriodic( Curve3d curve )
			{
				double	interval	=	0.0;
				return curve.IsPeriodic( ref interval );
			}
		}
	}
}

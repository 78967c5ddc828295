/*
 * Builds a transform that moves a curve's bounding box center to the origin and scales its largest
 * extent to 1, along with the inverse transform. Offsets are then computed at a fixed scale,
 * whatever the size of the drawing.
 */
using System;
using System.Linq;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;

namespace Renlelia
{
	public partial class TrimmedOffsetCommand
	{
		public	static bool	GetNormalizationTransform( Curve3d curve, out Matrix3d xform, out Matrix3d xformInv )
		{
			Point3d[] ret =	curve.OrthoBoundBlock().GetMinMaxPoints();
			Point3d p1		=	ret[ 0 ];
			Point3d p2		=	ret[ 1 ];

			// When the bounding box collapses to one point there is nothing to scale by. Both
			// matrices are then identity and the method returns false, so callers keep working on
			// the unscaled curve.
			if( p1.IsEqualTo( p2 ) )
			{
				xform		=	Matrix3d.Identity;
				xformInv	=	Matrix3d.Identity;
				return false;
			}

			Vector3d center	= .5 * ( p1.GetAsVector() + p2.GetAsVector() );
			Vector3d diag	=	p2 - p1;

			double maxComp	=	Math.Max( Math.Max( Math.Abs( diag.X ), Math.Abs( diag.Y ) ), Math.Abs( diag.Z ) );

			// The curve is shifted first and scaled second. For a box from (0,0,0) to (10,4,0),
			// the center is (5,2,0) and maxComp is 10, so the corner (10,4,0) maps to (0.5,0.2,0).
			// xformInv undoes this: it scales by 10, then shifts back by the center.
			xform			=	Matrix3d.Scaling( 1.0 / maxComp, Point3d.Origin ) * Matrix3d.Displacement( -center );
			xformInv		=	Matrix3d.Displacement( center ) * Matrix3d.Scaling( maxComp, Point3d.Origin );

			return true;
		}

	}
}

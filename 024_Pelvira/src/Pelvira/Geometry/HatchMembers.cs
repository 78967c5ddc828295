/*
 * Gives Hatch a constructor from one contour, stream serialization, transformation and tolerance
 * comparison, all working on the native mcsHatch block that op_Implicit exposes. write and read
 * must keep the same field order: style, pattern type, angle, spacing, scale, pattern name,
 * colour, double flag, auto-origin flag, origin X and Y, contour count, each contour, then object
 * type, gradient name and the two gradient colours. Contours are visited through Polyline3d
 * wrappers made with kReference over the native contours. GC.KeepAlive holds the Hatch until
 * native access ends.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Hatch that only 001's copy holds and that EntityGeometry and the callers
    /// use: the constructor from a contour, the native pointer, the stream form, the transform
    /// and the comparison.
    /// </summary>
    public partial class Hatch : IMcStreamSerializable
    {
        /// <summary>A hatch of one contour (an empty one when null) with its angle, spacing and double pattern.</summary>
        public Hatch(Polyline3d contour, double angle, double spacing, [MarshalAs(UnmanagedType.U1)] bool patternDouble)
            : this()
        {
            // A null contour becomes one empty polyline, so this constructor always leaves exactly
            // one contour.
            Contours = new System.Collections.Generic.List<Polyline3d> { contour ?? new Polyline3d() };
            Angle = angle;
            Spacing = spacing;
            PatternDouble = patternDouble;
        }

        internal unsafe mcsHatch* op_Implicit()
        {
            // Raw native block; a caller must keep this Hatch reachable while using it, as the
            // methods below do with GC.KeepAlive.
            return (mcsHatch*)pUmObj;
        }

        /// <summary>Writes the data and the contours.</summary>
        public virtual unsafe hresult write(McStream stream)
        {
            mcsHatch* h = op_Implicit();
            // The && chain stops at the first failed put, so later fields stay unwritten. The
            // contour count comes from the native list, which tells read how many contours follow.
            bool ok = stream.PutInt((int)h->geom.style) && stream.PutInt((int)h->geom.pattType) && stream.PutDouble(h->geom.fAngle)
                && stream.PutDouble(h->geom.fSpacing) && stream.PutDouble(h->geom.fScale) && stream.PutString(PatternName)
                && stream.PutInt(h->geom.color) && stream.PutBool(h->geom.bDoubl) && stream.PutBool(h->geom.bAutoOrig)
                && stream.PutDouble(h->geom.ptOrig.fX) && stream.PutDouble(h->geom.ptOrig.fY) && stream.PutInt(umHatchContoursCountGet(h));
            // Each contour writes itself, and the loop ends at the first one that fails.
            for (int i = 0; ok && i < umHatchContoursCountGet(h); i++)
                ok = new Polyline3d(umHatchContourGet(h, i), GeEntityDelFlag.kReference).write(stream) == hresult.s_Ok;
            // Gradient fields come after the contours, in the order read expects them.
            ok = ok && stream.PutInt(h->geom.objType) && stream.PutString(GradientName) && stream.PutInt(h->geom.gradColor1) && stream.PutInt(h->geom.gradColor2);
            GC.KeepAlive(this);
            return ok ? hresult.s_Ok : hresult.e_Fail;
        }

        public virtual unsafe hresult read(McStream stream)
        {
            mcsHatch* h = op_Implicit();
            int style, type, color, count;
            double angle, spacing, scale, x, y;
            string name;
            bool twin, autoOrigin;
            // All fixed fields are read into locals before the hatch changes, so a failure here
            // leaves the hatch as it was.
            if (!(stream.GetInt(out style) && stream.GetInt(out type) && stream.GetDouble(out angle) && stream.GetDouble(out spacing)
                && stream.GetDouble(out scale) && stream.GetString(out name) && stream.GetInt(out color) && stream.GetBool(out twin)
                && stream.GetBool(out autoOrigin) && stream.GetDouble(out x) && stream.GetDouble(out y) && stream.GetInt(out count)))
                return hresult.e_Fail;
            // From here the old contours are gone. A failed contour returns with only the contours
            // read so far, and the other fields keep their old values.
            umHatchContoursClear(h);
            for (int i = 0; i < count; i++)
            {
                Polyline3d contour = new Polyline3d();
                if (contour.read(stream) != hresult.s_Ok)
                    return hresult.e_Fail;
                umHatchContourAdd(h, Polyline3d.op_Implicit(contour));
            }
            int objType, gradColor1, gradColor2;
            string gradName;
            if (!(stream.GetInt(out objType) && stream.GetString(out gradName) && stream.GetInt(out gradColor1) && stream.GetInt(out gradColor2)))
                return hresult.e_Fail;
            h->geom.objType = objType;
            // The setter copies the gradient name into its native buffer, cut to 63 characters.
            GradientName = gradName;
            h->geom.gradColor1 = gradColor1;
            h->geom.gradColor2 = gradColor2;
            h->geom.style = (HatchStyle)style;
            h->geom.pattType = (PatternType)type;
            h->geom.fAngle = angle;
            h->geom.fSpacing = spacing;
            h->geom.fScale = scale;
            // The pattern name goes into the fixed native buffer, cut to 63 characters and ended
            // with '\0'; a 70-character name keeps its first 63.
            char* buffer = h->geom.cPattName.GetBuffer();
            int n = Math.Min(name.Length, 63);
            for (int i = 0; i < n; i++)
                buffer[i] = name[i];
            buffer[n] = '\0';
            h->geom.color = color;
            h->geom.bDoubl = twin;
            h->geom.bAutoOrig = autoOrigin;
            h->geom.ptOrig.fX = x;
            h->geom.ptOrig.fY = y;
            GC.KeepAlive(this);
            return hresult.s_Ok;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true, so streams always use write and read.
            return true;
        }

        /// <summary>Transforms the contours (and the angle and a set origin in the plane of the hatch) in place.</summary>
        public override unsafe object TransformBy(Matrix3d tfm)
        {
            mcsHatch* h = op_Implicit();
            for (int i = 0; i < umHatchContoursCountGet(h); i++)
                new Polyline3d(umHatchContourGet(h, i), GeEntityDelFlag.kReference).TransformBy(tfm);
            if (!h->geom.bAutoOrig)
            {
                // an automatic origin follows the contours; a set one moves with them
                Point3d origin = new Point3d(h->geom.ptOrig.fX, h->geom.ptOrig.fY, 0).TransformBy(tfm);
                h->geom.ptOrig.fX = origin.X;
                h->geom.ptOrig.fY = origin.Y;
            }
            // The angle is turned by mapping its unit direction and taking atan2. For example,
            // angle 0 under a 90° rotation about Z gives direction (0,1,0), which is angle π/2.
            // The result lies in (−π, π].
            Vector3d dir = new Vector3d(Math.Cos(h->geom.fAngle), Math.Sin(h->geom.fAngle), 0).TransformBy(tfm);
            h->geom.fAngle = Math.Atan2(dir.Y, dir.X);
            // Spacing and pattern scale are multiplied by the matrix's scale factor; a uniform
            // scale of 2 doubles both.
            double s = tfm.GetScale();
            h->geom.fSpacing *= s;
            h->geom.fScale *= s;
            GC.KeepAlive(this);
            return this;
        }

        /// <summary>Equal data and equal contours, one for one.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool IsEqualTo(object cw, Tolerance tol)
        {
            Hatch other = cw as Hatch;
            // Nulls and instances of classes derived from Hatch compare unequal; only an exact
            // Hatch can match.
            if ((object)other == null || cw.GetType() != typeof(Hatch))
                return false;
            mcsHatch* a = op_Implicit(), b = other.op_Implicit();
            // The angle is checked against EqualVector, spacing and scale against EqualPoint, and
            // the origin through IsEqualTo; style, pattern type, name, colour and flags must match
            // exactly.
            if (a->geom.style != b->geom.style || a->geom.pattType != b->geom.pattType || PatternName != other.PatternName
                || a->geom.color != b->geom.color || a->geom.bDoubl != b->geom.bDoubl || a->geom.bAutoOrig != b->geom.bAutoOrig
                || Math.Abs(a->geom.fAngle - b->geom.fAngle) > tol.EqualVector || Math.Abs(a->geom.fSpacing - b->geom.fSpacing) > tol.EqualPoint
                || Math.Abs(a->geom.fScale - b->geom.fScale) > tol.EqualPoint || !Origin.IsEqualTo(other.Origin, tol)
                || umHatchContoursCountGet(a) != umHatchContoursCountGet(b))
                return false;
            // Contours must match pairwise in the same order; the same contours in a different
            // order are unequal.
            for (int i = 0; i < umHatchContoursCountGet(a); i++)
                if (!new Polyline3d(umHatchContourGet(a, i), GeEntityDelFlag.kReference).IsEqualTo(new Polyline3d(umHatchContourGet(b, i), GeEntityDelFlag.kReference), tol))
                    return false;
            GC.KeepAlive(other);
            return true;
        }
    }
}

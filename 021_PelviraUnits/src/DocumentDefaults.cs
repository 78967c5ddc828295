/*
 * Supplies document-level unit settings, and in this base each property and getter returns a fixed
 * value: Name.Default, -1, DEF_BASE_ANGLE or the enum's Default member. LinearUnitName,
 * AngularUnitName, LinearPrecision and AngularPrecision all route through the virtual getUnitName
 * and getPrecision, so a subclass overriding only those two methods also changes all four
 * properties.
 */
namespace Pelvira.Units
{
    public class DocumentDefaults
    {
        public virtual Name getUnitName(MeasureCategory category)
        {
            return Name.Default;
        }

        public virtual Name LinearUnitName
        {
            get { return getUnitName(MeasureCategory.Linear); }
        }

        public virtual Name AngularUnitName
        {
            get { return getUnitName(MeasureCategory.Angular); }
        }

        public virtual int getPrecision(MeasureCategory category)
        {
            return -1;
        }

        public virtual int LinearPrecision
        {
            get { return getPrecision(MeasureCategory.Linear); }
        }

        public virtual int AngularPrecision
        {
            get { return getPrecision(MeasureCategory.Angular); }
        }

        /// <summary>
        /// The exact == test only matches when the value is the marker itself, as BaseAngle returns
        /// it in this base.
        /// </summary>
        public static bool isDefaultBaseAngle(double angle)
        {
            return angle == DEF_BASE_ANGLE;
        }

        /// <summary>
        /// Not readonly, so assigning it changes both what BaseAngle returns and what
        /// isDefaultBaseAngle accepts.
        /// </summary>
        public static double DEF_BASE_ANGLE = -777.7777;

        public virtual double BaseAngle
        {
            get { return DEF_BASE_ANGLE; }
        }

        public virtual int AngleDirection
        {
            get { return -1; }
        }

        public virtual LinearMode LinearMode
        {
            get { return LinearMode.Default; }
        }

        public virtual LinearSuppressZero LinearSuppressZero
        {
            get { return LinearSuppressZero.Default; }
        }

        public virtual AngularMode AngularMode
        {
            get { return AngularMode.Default; }
        }

        public virtual AngularSuppressZero AngularSuppressZero
        {
            get { return AngularSuppressZero.Default; }
        }

        public virtual DisplayFormat DisplayFormat
        {
            get { return DisplayFormat.Default; }
        }

        /// <summary>Nothing to release here; the core's DocumentDefaultsImpl overrides it.</summary>
        public virtual void Dispose()
        {
        }
    }
}

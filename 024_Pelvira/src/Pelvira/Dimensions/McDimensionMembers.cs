using System;
using Pelvira.Geometry;

namespace Pelvira.Dimensions
{
    // The members of the dimensions that their callers use (008's reinforcement bars and
    // distributions) and that no file holds: the new dimension of each class, its points, and the
    // value it shows. The points and an overridden value are kept by the dimension's native entity.
    public partial class McDimension
    {
        /// <summary>The value measured from the dimension's points; UnknownValue where the class measures nothing.</summary>
        protected virtual double MeasuredValue
        {
            get { return UnknownValue; }
        }

        /// <summary>
        /// The value shown: the measured one unless a value was set (a set value stays, whatever
        /// the points become).
        /// </summary>
        public double Value
        {
            get { return NativeGet("Value", MeasuredValue); }
            set { NativeSet("Value", value); }
        }

        /// <summary>A defining point of the dimension (0 the first, 1 the second).</summary>
        public Point3d GetPosition(int index)
        {
            return NativeGet("Position" + index, Point3d.Origin);
        }

        public void SetPosition(int index, Point3d point)
        {
            NativeSet("Position" + index, point);
        }

        /// <summary>Where the dimension line passes.</summary>
        public Point3d LinePosition
        {
            get { return NativeGet("LinePosition", Point3d.Origin); }
            set { NativeSet("LinePosition", value); }
        }

        /// <summary>Where the text of the dimension stands.</summary>
        public Point3d TextPosition
        {
            get { return NativeGet("TextPosition", Point3d.Origin); }
            set { NativeSet("TextPosition", value); }
        }

        /// <summary>The centre of a radial dimension, the vertex of an angular one.</summary>
        public Point3d Center
        {
            get { return NativeGet("Center", Point3d.Origin); }
            set { NativeSet("Center", value); }
        }
    }

    public partial class McLinearDimension
    {
        /// <summary>The class id of linear dimensions.</summary>
        public static readonly Guid TypeID = new Guid("3A8F5E21-6B0C-4D7E-9F12-0C4B7A6E5D31");

        /// <summary>A new linear dimension: not yet in a document.</summary>
        public unsafe McLinearDimension()
            : base(null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        /// <summary>The direction along which the distance between the two points is measured (the X axis unless set).</summary>
        public Vector3d Direction
        {
            get { return NativeGet("Direction", Vector3d.XAxis); }
            set { NativeSet("Direction", value); }
        }

        /// <summary>The distance between the two points along the direction.</summary>
        protected override double MeasuredValue
        {
            get { return Math.Abs((GetPosition(1) - GetPosition(0)).DotProduct(Direction.GetNormal())); }
        }
    }

    public partial class McRadialDimension
    {
        /// <summary>The class id of radial dimensions.</summary>
        public static readonly Guid TypeID = new Guid("3A8F5E22-6B0C-4D7E-9F12-0C4B7A6E5D31");

        /// <summary>A new radial dimension: not yet in a document.</summary>
        public unsafe McRadialDimension()
            : base(null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        /// <summary>The point of the arc that the dimension points at.</summary>
        public Point3d Position
        {
            get { return GetPosition(0); }
            set { SetPosition(0, value); }
        }

        /// <summary>The radius: the distance from the centre to the point on the arc.</summary>
        protected override double MeasuredValue
        {
            get { return Center.DistanceTo(Position); }
        }
    }

    public partial class McDiametralDimension
    {
        /// <summary>The class id of diametral dimensions.</summary>
        public static readonly Guid TypeID = new Guid("3A8F5E23-6B0C-4D7E-9F12-0C4B7A6E5D31");

        /// <summary>A new diametral dimension: not yet in a document.</summary>
        public unsafe McDiametralDimension()
            : base(null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }
    }

    public partial class McAngularDimension
    {
        /// <summary>The class id of angular dimensions.</summary>
        public static readonly Guid TypeID = new Guid("3A8F5E24-6B0C-4D7E-9F12-0C4B7A6E5D31");

        /// <summary>A new angular dimension: not yet in a document.</summary>
        public unsafe McAngularDimension()
            : base(null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        /// <summary>The angle (radians) at the centre between the directions to the two points.</summary>
        protected override double MeasuredValue
        {
            get { return (GetPosition(0) - Center).GetAngleTo(GetPosition(1) - Center); }
        }
    }
}

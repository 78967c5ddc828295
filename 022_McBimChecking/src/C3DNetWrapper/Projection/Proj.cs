namespace McBimChecking.C3DNetWrapper.Projection
{
    /// <summary>
    /// Элемент проекции на проверочную плоскость (точка, отрезок или треугольник) с номером
    /// </summary>
    public abstract class Proj
    {
        protected Proj(int id)
        {
            Id = id;
        }

        public int Id { get; }

        /// <summary>
        /// Whether the point of the plane lies on the element, its boundary included (within
        /// Util's default tolerance).
        /// </summary>
        public abstract bool ContainsPoint(double x, double y);

        /// <summary>
        /// The cross product of (b - a) and (p - a): positive where p lies to the left of a->b.
        /// </summary>
        protected static double Side(double ax, double ay, double bx, double by, double px, double py)
        {
            return (bx - ax) * (py - ay) - (by - ay) * (px - ax);
        }
    }
}

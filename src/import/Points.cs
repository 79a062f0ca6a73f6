/*
 * Immutable points in the plane and in space. Arithmetic is component-wise and always returns a
 * new point; the difference of two 3D points is the vector between them.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// A point in the plane, in double precision.
    /// </summary>
    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// A point in the plane, such as a gaze position on the display.
    /// </summary>
    public struct Point2Df
    {
        public Point2Df(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Point2Df(Point2Df point) : this(point.X, point.Y)
        {
        }

        public float X { get; }

        public float Y { get; }

        public Point2Df Add(Point2Df other) => new Point2Df(X + other.X, Y + other.Y);

        public Point2Df Subtract(Point2Df other) => new Point2Df(X - other.X, Y - other.Y);

        public Point2Df Multiply(float factor) => new Point2Df(X * factor, Y * factor);

        /// <summary>
        /// The vector from the origin to this point.
        /// </summary>
        public Vector2Df ToVector() => new Vector2Df(X, Y);
    }

    /// <summary>
    /// A point in space, such as an eye's position or a gaze point, in millimetres.
    /// </summary>
    public struct Point3Df
    {
        public Point3Df(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }

        public float Y { get; }

        public float Z { get; }

        public Point3Df Add(Vector3Df offset) => new Point3Df(X + offset.X, Y + offset.Y, Z + offset.Z);

        public Point3Df Subtract(Vector3Df offset) => new Point3Df(X - offset.X, Y - offset.Y, Z - offset.Z);

        public Point3Df Add(Point3Df other) => new Point3Df(X + other.X, Y + other.Y, Z + other.Z);

        public Point3Df Subtract(Point3Df other) => new Point3Df(X - other.X, Y - other.Y, Z - other.Z);

        public Point3Df Multiply(float factor) => new Point3Df(X * factor, Y * factor, Z * factor);

        /// <summary>
        /// The vector that leads from <paramref name="other"/> to this point.
        /// </summary>
        public Vector3Df CalculateOffset(Point3Df other) => new Vector3Df(X - other.X, Y - other.Y, Z - other.Z);
    }
}

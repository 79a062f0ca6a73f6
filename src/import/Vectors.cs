/*
 * Immutable vectors in the plane and in space, with the component-wise arithmetic, lengths and
 * angles that the gaze filters use.
 */
using System;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// A vector in the plane, in double precision.
    /// </summary>
    public struct Vector2D
    {
        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public double Length => Math.Sqrt(X * X + Y * Y);
    }

    /// <summary>
    /// A vector in the plane.
    /// </summary>
    public struct Vector2Df
    {
        public Vector2Df(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        public float Length => (float)Math.Sqrt(X * X + Y * Y);

        public static Vector2Df operator +(Vector2Df left, Vector2Df right) => new Vector2Df(left.X + right.X, left.Y + right.Y);

        public static Vector2Df operator *(Vector2Df vector, float factor) => new Vector2Df(vector.X * factor, vector.Y * factor);

        public static Vector2Df operator /(Vector2Df vector, float divisor) => new Vector2Df(vector.X / divisor, vector.Y / divisor);
    }

    /// <summary>
    /// A vector in space, such as a gaze direction.
    /// </summary>
    public struct Vector3Df
    {
        public Vector3Df(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }

        public float Y { get; }

        public float Z { get; }

        public static Vector3Df operator +(Vector3Df left, Vector3Df right) => left.Add(right);

        public static Vector3Df operator *(Vector3Df vector, float factor) => vector.Multiply(factor);

        public Vector3Df Add(Vector3Df other) => new Vector3Df(X + other.X, Y + other.Y, Z + other.Z);

        public Vector3Df Subtract(Vector3Df other) => new Vector3Df(X - other.X, Y - other.Y, Z - other.Z);

        public Vector3Df Multiply(float factor) => new Vector3Df(X * factor, Y * factor, Z * factor);

        /// <summary>
        /// The unit vector of the same direction; a zero-length vector is returned unchanged.
        /// </summary>
        public Vector3Df Normalize()
        {
            var length = (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            if (length.EqualByEpsilon(0))
                return this;

            return Multiply(1 / length);
        }

        /// <summary>
        /// The angle in degrees between this unit vector and another.
        /// </summary>
        public double AngleInDegreesToNormalized(Vector3Df other)
        {
            var dot = (double)X * other.X + (double)Y * other.Y + (double)Z * other.Z;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot))) * 180.0 / Math.PI;
        }
    }
}

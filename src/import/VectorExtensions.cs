/*
 * Extension helpers that turn vectors into points and scale 2D vectors to unit length.
 */
using System.Reactive.Linq;

namespace Tobii.Ivt.import
{
	public static class Vector2DExtensions
	{
		public static Point2D ToPoint(this Vector2D vector) => new Point2D(vector.X, vector.Y);

		public static Vector2D Normalize(this Vector2D vector)
		{
			var length = vector.Length;
			// A near-zero vector is returned unchanged rather than divided into NaN components.
			if (length.EqualByEpsilon(0))
				return vector;

			// Divides each component by the length, so (3, 4) with length 5 becomes (0.6, 0.8).
			return new Vector2D(vector.X / length, vector.Y / length);
		}
	}

	public static class Vector3DfExtensions
	{
		public static Point3Df ToPoint(this Vector3Df vector) => new Point3Df(vector.X, vector.Y, vector.Z);

		public static Vector2Df Normalize(this Vector2Df value)
		{
			var length = value.Length;
			// A near-zero vector is returned unchanged rather than scaled by a huge or infinite
			// reciprocal.
			if (length.EqualByEpsilon(0))
				return value;

			var factor = 1 / length;
			return new Vector2Df(value.X * factor, value.Y * factor);
		}
	}
}

/*
 * Compares floating-point numbers with a small tolerance, so values that differ only by rounding
 * count as equal.
 */
using System;

namespace Tobii.Ivt.import
{
    public static class EpsilonExtensions
    {
        /// <summary>
        /// The largest difference at which two numbers still count as equal.
        /// </summary>
        private const double Epsilon = 1e-6;

        /// <summary>
        /// True when the two numbers differ by less than a small epsilon.
        /// </summary>
        public static bool EqualByEpsilon(this double value, double other)
        {
            return Math.Abs(value - other) < Epsilon;
        }

        /// <summary>
        /// True when the two numbers differ by less than a small epsilon.
        /// </summary>
        public static bool EqualByEpsilon(this float value, float other)
        {
            return ((double)value).EqualByEpsilon(other);
        }
    }
}

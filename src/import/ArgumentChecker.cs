using System;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Helper methods for checking function arguments.
    /// </summary>
    public static class ArgumentChecker
    {
        /// <summary>
        /// Throws exception if reference value is null.
        /// </summary>
        /// <typeparam name="T">Expected type of checked probe.</typeparam>
        /// <param name="value">Checked probe.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public static void VerifyNotNull<T>(T value, string argumentName) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Throws exception if string value is null or has zero characters.
        /// </summary>
        /// <param name="value">Checked string.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <exception cref="ArgumentException"><paramref name="value"/> is null or has zero characters.</exception>
        public static void VerifyNotNullOrEmpty(string value, string argumentName)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("must not be null or empty", argumentName);
            }
        }

        /// <summary>
        /// Throws exception if string value is null, has zero characters or consists only of white spaces.
        /// </summary>
        /// <param name="value">Checked string.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <exception cref="ArgumentException"><paramref name="value"/> is null, has zero characters or only white spaces.</exception>
        public static void VerifyNotNullOrWhiteSpace(string value, string argumentName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("must not be null or empty or white space", argumentName);
            }
        }

        /// <summary>
        /// Throws exception if reference value is null or is of wrong type.
        /// </summary>
        /// <typeparam name="T">Expected type of checked probe.</typeparam>
        /// <param name="value">Checked probe.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <returns> Value as  type T.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> is not of right type.</exception>
        public static T VerifyAndCast<T>(object value, string argumentName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(argumentName);
            }
            if (value is T)
            {
                return (T)value;
            }
            throw new ArgumentException("must be of type " + typeof(T).Name, argumentName);
        }

        /// <summary>
        /// Throws exception if <paramref name="condition"/> is false.
        /// Use in checks where there's no exception type for handling such case.
        /// </summary>
        /// <param name="condition">Verified condition. True if argument is correct.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <param name="message">Error message containing description of failed validation.</param>
        /// <exception cref="ArgumentException"><paramref name="condition"/> is false.</exception>
        public static void VerifyCondition(bool condition, string argumentName, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message, argumentName);
            }
        }

        /// <summary>
        /// Throws <see cref="ArgumentException"/> for failed precondition.
        /// Use in checks where there's no exception type for handling such case.
        /// </summary>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <param name="message">Error message containing description of failed validation.</param>
        /// <exception cref="ArgumentException">Always.</exception>
        public static void ConditionFailed(string argumentName, string message)
        {
            throw new ArgumentException(message, argumentName);
        }

        /// <summary>
        /// Throws exception if <paramref name="condition"/> is false.
        /// </summary>
        /// <param name="condition">Verified condition. True if argument is correct.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <param name="message">Error message containing description of failed validation.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="condition"/> is false.</exception>
        public static void VerifyRangeCondition(bool condition, string argumentName, string message)
        {
            if (!condition)
            {
                throw new ArgumentOutOfRangeException(argumentName, message);
            }
        }

        /// <summary>
        /// Throws exception if <paramref name="value"/> is not positive.
        /// </summary>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <param name="value">Verified value. Must be > 0.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is not positive.</exception>
        public static void VerifyIsPositive(int value, string argumentName)
        {
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException(argumentName, "must be positive");
            }
        }

        /// <summary>
        /// Throws exception if <paramref name="value"/> is negative.
        /// </summary>
        /// <param name="value">Verified value. Must be >= 0.</param>
        /// <param name="argumentName">Name of the checked argument. Used for error message.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is negative.</exception>
        public static void VerifyIsPositiveOrZero(int value, string argumentName)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(argumentName, "must be positive or zero");
            }
        }
    }
}

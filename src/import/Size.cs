/*
 * Holds a non-negative width and height as doubles, checked by the main constructor. Its text form
 * is two invariant-culture numbers joined by a comma; Parse reads that form and ToString writes
 * it. Equality compares each dimension with EqualByEpsilon, so sizes that differ only slightly
 * still count as equal.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;


namespace Tobii.Ivt.import
{
    [Serializable]
    [DataContract]
    public struct Size : IEquatable<Size>
    {
        private double _width;
        private double _height;


        public Size( double width, double height )
        {
            // Both checks run before any field is set; a negative width or height is rejected
            // through ArgumentChecker, while zero is accepted.
            ArgumentChecker.VerifyRangeCondition( width >= 0, "width", "may not be negative" );
            ArgumentChecker.VerifyRangeCondition( height >= 0, "height", "may not be negative" );

            _width = width;
            _height = height;
        }


        /// <summary>
        /// Copies both values directly without running the range checks.
        /// </summary>
        public Size( Size size )
        {
            _width = size.Width;
            _height = size.Height;
        }

        /// <summary>
        /// Specifies the width of the <see cref="Size"/>.
        /// </summary>
        [DataMember]
        public double Width
        {
            get { return _width; }
            private set { _width = value; }
        }

        /// <summary>
        /// Specifies the height of the <see cref="Size"/>.
        /// </summary>
        [DataMember]
        public double Height
        {
            get { return _height; }
            private set { _height = value; }
        }


        public static bool operator ==( Size size1, Size size2 )
        {
            return size1.Equals( size2 );
        }

        public static bool operator !=( Size size1, Size size2 )
        {
            return !( size1 == size2 );
        }


        public static Size Parse( string value )
        {
            // Only the first two comma-separated parts are read and any later parts are ignored,
            // while fewer than two parts makes the indexing throw. For example "3.5,2" gives width
            // 3.5 and height 2, and negative numbers then fail the constructor's checks. The
            // invariant culture fixes the decimal point as '.', so it cannot clash with the comma
            // separator.
            var components = value.Split( ',' );
            return new Size(
                double.Parse( components[ 0 ], CultureInfo.InvariantCulture ),
                double.Parse( components[ 1 ], CultureInfo.InvariantCulture ) );
        }


        public bool Equals( Size other )
        {
            return other.Width.EqualByEpsilon( Width ) && other.Height.EqualByEpsilon( Height );
        }

        public override bool Equals( object obj )
        {
            if ( obj == null || !( obj is Size ) )
            {
                return false;
            }
            return Equals( (Size) obj );
        }

        public override int GetHashCode()
        {
            // Equals allows an epsilon, so sizes it calls equal may differ slightly; they must still
            // share a hash code, and only one code for all sizes ensures that.
            return 0;
        }

        public override string ToString()
        {
            // Writes the same comma-separated invariant form that Parse reads.
            return string.Format( CultureInfo.InvariantCulture, "{0},{1}", Width, Height );
        }
    }
}

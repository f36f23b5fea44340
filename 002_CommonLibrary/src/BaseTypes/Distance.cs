using System;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Fixed-factor conversions between statute miles, kilometres, nautical miles ("knots") and
    /// feet. Each factor is a separate rounded constant, so a round trip may not return exactly the
    /// starting value.
    /// </summary>
    public static class Distance
    {
        #region Fields (19)

        #region Private Fields (18)

        private const string className = "Distance";

        #endregion Private Fields

        #region Public Fields (1)

        /// <summary>
        /// The radius of earth in kilometers.
        /// </summary>
        public const double RADIUS_OF_EARTH_IN_KILOMETERS = 6371.0;

        #endregion Public Fields

        #region Internal Fields (18)

        /// <summary>
        /// The kilometers per statute mile.
        /// </summary>
        public const double KILOMETERS_PER_STATUTE_MILE = 1.609344;
        /// <summary>
        /// The knots per statute mile.
        /// </summary>
        public const double KNOTS_PER_STATUTE_MILE = 0.868976242;
        /// <summary>
        /// The feet per statute mile.
        /// </summary>
        public const double FEET_PER_STATUTE_MILE = 5280.0;
        /// <summary>
        /// The statute miles per kilometer.
        /// </summary>
        public const double STATUTE_MILES_PER_KILOMETER = 0.621371192;
        /// <summary>
        /// The feet per kilometer.
        /// </summary>
        public const double FEET_PER_KILOMETER = 3280.83989376;
        /// <summary>
        /// The knots per kilometer.
        /// </summary>
        public const double KNOTS_PER_KILOMETER = 0.539956803;
        /// <summary>
        /// The kilometers per knot.
        /// </summary>
        public const double KILOMETERS_PER_KNOT = 1.852;
        /// <summary>
        /// The statute miles per knot.
        /// </summary>
        public const double STATUTE_MILES_PER_KNOT = 1.15077945;
        /// <summary>
        /// The feet per knot.
        /// </summary>
        public const double FEET_PER_KNOT = 6076.1158854167;
        /// <summary>
        /// The kilometers per foot.
        /// </summary>
        public const double KILOMETERS_PER_FOOT = 0.0003048;
        /// <summary>
        /// The statute miles per foot.
        /// </summary>
        public const double STATUTE_MILES_PER_FOOT = 0.00018939393939;
        /// <summary>
        /// The knots per foot.
        /// </summary>
        public const double KNOTS_PER_FOOT = 0.00016454430227;

        #endregion Internal Fields

        #endregion Fields

        #region Methods (18)

        // Public Methods (18) 

        /// <summary>
        /// Convert Miles to kilometers.
        /// </summary>
        /// <param name="miles">The miles.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertMilesToKilometers(double miles)
        {
            // Example: 10 miles × 1.609344 = 16.09344 km.
            return miles * KILOMETERS_PER_STATUTE_MILE;
        }

        /// <summary>
        /// Convert Miles to knots.
        /// </summary>
        /// <param name="miles">The miles.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertMilesToKnots(double miles)
        {
            // Example: 10 miles × 0.868976242 ≈ 8.69 nautical miles.
            return miles * KNOTS_PER_STATUTE_MILE;
        }

        /// <summary>
        /// Convert Miles to feet.
        /// </summary>
        /// <param name="miles">The miles.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertMilesToFeet(double miles)
        {
            return miles * FEET_PER_STATUTE_MILE;
        }

        /// <summary>
        /// Convert Kilometers to miles.
        /// </summary>
        /// <param name="kilometers">The kilometers.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertKilometersToMiles(double kilometers)
        {
            // This is the reciprocal of KILOMETERS_PER_STATUTE_MILE, rounded to nine decimals. So
            // 16.09344 km comes back as about 9.99999999 miles.
            return kilometers * STATUTE_MILES_PER_KILOMETER;
        }

        /// <summary>
        /// Convert Kilometers to feet.
        /// </summary>
        /// <param name="kilometers">The kilometers.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertKilometersToFeet(double kilometers)
        {
            return kilometers * FEET_PER_KILOMETER;
        }

        /// <summary>
        /// Convert Kilometers to knots.
        /// </summary>
        /// <param name="kilometers">The kilometers.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertKilometersToKnots(double kilometers)
        {
            return kilometers * KNOTS_PER_KILOMETER;
        }

        /// <summary>
        /// Convert Knots to kilometers.
        /// </summary>
        /// <param name="knots">The knots.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertKnotsToKilometers(double knots)
        {
            // Example: 5 × 1.852 = 9.26 km.
            return knots * KILOMETERS_PER_KNOT;
        }

        /// <summary>
        /// Convert Knots to miles.
        /// </summary>
        /// <param name="knots">The knots.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertKnotsToMiles(double knots)
        {
            return knots * STATUTE_MILES_PER_KNOT;
        }

        /// <summary>
        /// Convert Knots to feet.
        /// </summary>
        /// <param name="knots">The knots.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertKnotsToFeet(double knots)
        {
            // Example: 2 × 6076.1158854167 ≈ 12152.23 ft.
            return knots * FEET_PER_KNOT;
        }

        /// <summary>
        /// Convert Feet to kilometers.
        /// </summary>
        /// <param name="feet">The feet.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertFeetToKilometers(double feet)
        {
            // Example: 1000 ft × 0.0003048 = 0.3048 km.
            return feet * KILOMETERS_PER_FOOT;
        }

        /// <summary>
        /// Convert Feet to miles.
        /// </summary>
        /// <param name="feet">The feet.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertFeetToMiles(double feet)
        {
            return feet * STATUTE_MILES_PER_FOOT;
        }

        /// <summary>
        /// Convert Feet to knots.
        /// </summary>
        /// <param name="feet">The feet.</param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public static double ConvertFeetToKnots(double feet)
        {
            // Example: 6076.1158854167 ft × 0.00016454430227 ≈ 1.0.
            return feet * KNOTS_PER_FOOT;
        }

        #endregion Methods
    }
}

using UnityEngine;

namespace Fennevo
{
    public class Maths
    {
        /// <summary>
        /// Returns true if the number is inside the range from min to max. For example: 4 in (3, 6) returns true and (6, 3) returns false.
        /// </summary>
        public static bool IsBetween(float value, float min, float max)
        {
            // Both bounds are inclusive, and min must not be greater than max.
            return value >= min && value <= max;
        }

        public static float SmoothStart(float value)
        {
            return value * value;
        }

        public static float SmoothStartCubic(float value)
        {
            return value * value * value;
        }

        /// <summary>
        /// Reduce the change as much it get further the starting point, this is used to ease an action to get slower in the end.
        /// </summary>
        public static float SmoothStop(float value)
        {
            // Example: 0.5 gives 0.75. Stays within 0 to 1 for input between 0 and 1.
            return 2 * value - value * value;
        }

        public static float SmoothStopCubic(float value)
        {
            // The cubic mirror of SmoothStartCubic: 0.5 gives 0.875 and 0.9 gives 0.999. Stays
            // within 0 to 1 for input between 0 and 1.
            return 1 - (1 - value) * (1 - value) * (1 - value);
        }


        /// <summary>
        /// Returns a random value between the limits - offset
        /// </summary>
        public static int RandomWithin(int min, int max, int offset = 0)
        {
            // Takes offset off max when positive and adds its size to min when negative. The int
            // Range excludes max.
            return offset > 0 ? Random.Range(min, max - offset) : Random.Range(min - offset, max);
        }

        public static float RoundToDecimals(float value, int decimalPlaces)
        {
            float exponent = Mathf.Pow(10f, decimalPlaces);
            // Example: 1.256 with 2 places gives 125.6, rounded to 126, then 1.26. Large values or
            // many places overflow the int.
            return (Mathf.RoundToInt(value * exponent) / exponent);
        }

        public static float FloorToDecimals(float value, int decimalPlaces)
        {
            float exponent = Mathf.Pow(10f, decimalPlaces);
            return (Mathf.FloorToInt(value * exponent) / exponent);
        }

        public static float CeilToDecimals(float value, int decimalPlaces)
        {
            float exponent = Mathf.Pow(10f, decimalPlaces);
            return (Mathf.CeilToInt(value * exponent) / exponent);
        }

        public static float Loop(float value, float change, float min = 0f, float max = 1f)
        {
            float newValue = value + change;
            // Above max it retries with change reduced by the width of the range, and below min
            // with change increased by it. Example: 0.8 + 0.5 retries with -0.5 and gives 0.3, and
            // 0.1 - 0.3 retries with 0.7 and gives 0.8.
            return newValue > max ? Loop(value, change - (max - min), min, max) : newValue < min ? Loop(value, change + (max - min), min, max) : newValue;
        }
    }

    /// <summary>
    /// The extension forms of Maths, e.g. 4f.IsBetween(3, 6). Kept apart so that the plain calls
    /// through `using static Fennevo.Maths` still find Maths' own methods.
    /// </summary>
    public static class MathsExtensions
    {
        public static bool IsBetween(this float value, float min, float max) => Maths.IsBetween(value, min, max);

        public static float SmoothStartCubic(this float value) => Maths.SmoothStartCubic(value);

        public static float SmoothStopCubic(this float value) => Maths.SmoothStopCubic(value);
    }
}

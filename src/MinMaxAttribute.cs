/*
 * Declares a field attribute that holds a min and max bound for a slider range. The attribute only
 * stores the two bounds.
 */
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// An attribute that marks a float or int as a min-max slider field. Used for
/// specifying allowed ranges for random numbers.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public sealed class MinMaxAttribute : System.Attribute {
    public readonly float min;
    public readonly float max;

    /// <summary>
    /// Creates a new min-max slider attribute. Only works on ints and floats.
    /// </summary>
    /// <param name="min">The minimum value of the slider.</param>
    /// <param name="max">The maximum value of the slider.</param>
    public MinMaxAttribute(float min, float max) {
        // The bounds are stored as given, and nothing here checks that min is below max.
        this.min = min;
        this.max = max;
    }
}

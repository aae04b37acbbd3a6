using System;
using UnityEngine;

[System.Serializable] public struct Score
{
    public int first;       // Value of the first set
    public int last;        // Value of the most recently set
    public int best;        // Value of the highest set
    public float average;   // Average of all the set values
    public int count;       // Number of values set

    /// <summary>
    /// Call this every time a new value is set.
    /// </summary>
    public void OnNewValue(int value)
    {
        count++;

        // Validation for the first values
        if (count == 1)
        {
            // The first value seeds every field, so best is never compared against the default
            // zero.
            average = first = last = best = value;
            return;
        }

        last = value;
        best = Math.Max(best, value);
        // Running mean without a stored sum: with an average of 4 after 2 values, a third value of
        // 10 gives 4 + 6/3 = 6.
        average += ((value - average) / count);
    }
}

[Serializable]
public class Stat
{
    public float total = 0;     // Sum of all the increments of the stat
    public float lowest = 0;    // Lowest increment of the stat
    public float highest = 0;   // Highest increment of the stat
    public float average = 0;   // Average of all the increments of the stat

    [SerializeField] private int valuesCount = 0;

    /// <summary>
    /// Calls this every time the stat goes up.
    /// </summary>
    public void OnNewValue(float value)
    {
        // The counter is saved with the stat, so a loaded stat keeps counting from its values.
        valuesCount++;

        // Validation for the first values
        if (valuesCount == 1)
        {
            // Seeding from the first value keeps lowest from staying at its initial zero.
            total = lowest = highest = average = value;
            return;
        }

        total += value;
        lowest = Math.Min(lowest, value);
        highest = Math.Max(highest, value);
        // Incremental mean over all increments, divided by the count after this value.
        average +=  ((value - average) / valuesCount);
    }

    public override string ToString()
    {
        return String.Format
        (
            "- Total: {0}\n" +
            "- Lowest: {1}\n" +
            "- Highest: {2}\n" +
            "- Average: {3}\n",
            total, lowest, highest, average
        );
    }
}

using UnityEngine;

public static class MathUtil
{
    /// <summary>
    /// True when a and b are no more than range apart.
    /// </summary>
    public static bool WithinRange(Vector3 a, Vector3 b, float range)
    {
        return (a - b).sqrMagnitude <= range * range;
    }
}

using System;

/// <summary>
/// A float interval [min, max]: a random value inside it, its length, and whether it is a real
/// interval (min below max; the default of +inf..-inf marks "not set").
/// </summary>
[Serializable]
public struct RangeFloat
{
    public float min;
    public float max;

    public RangeFloat(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float Random { get { return UnityEngine.Random.Range(min, max); } }

    public bool IsCorrect { get { return min < max; } }

    public float Magnitude { get { return max - min; } }
}

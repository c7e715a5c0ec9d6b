/*
 * Picks a key at random with a chance proportional to its integer weight. From wraps the given
 * dictionary, and the picker keeps a reference to it rather than a copy.
 */
using System;
using System.Collections.Generic;

public static class WeightedRandomizer
{
    public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}

public class WeightedRandomizer<T>
{
    private static Random _random = new Random();
    private Dictionary<T, int> _weights;

    public WeightedRandomizer(Dictionary<T, int> weights)
    {
        _weights = weights;
    }

    public T TakeOne()
    {
        var sorted = Sort(_weights);

        int sum = 0;
        foreach (var pair in _weights)
        {
            sum += pair.Value;
        }

        // Next returns a value from 0 to sum-1, and the walk subtracts weights in ascending order.
        // With weights 20 and 80, values 0-19 pick the first key and 20-99 pick the second.
        int randomValue = _random.Next(0, sum);
        // The heaviest key is the fallback if the walk matches nothing.
        T selected = sorted[sorted.Count - 1].Key;
        foreach (var pair in sorted)
        {
            if (randomValue < pair.Value)
            {
                selected = pair.Key;
                break;
            }
            randomValue -= pair.Value;
        }
        return selected;
    }

    private List<KeyValuePair<T, int>> Sort(Dictionary<T, int> weights)
    {
        var list = new List<KeyValuePair<T, int>>(weights);
        list.Sort(
            delegate (
            KeyValuePair<T, int> firstPair,
            KeyValuePair<T, int> nextPair)
            {
                return firstPair.Value.CompareTo(nextPair.Value);
            }
        );
        return list;
    }
}

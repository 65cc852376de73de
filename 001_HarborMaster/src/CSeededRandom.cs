using UnityEngine;

public class CSeededRandom
{
    // Public
    public int seed;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_seed"></param>
    public CSeededRandom(int _seed)
    {
        seed = _seed;
    }

    public CSeededRandom()
    {
        // Takes its seed from Unity's global random state, so two instances created without a seed
        // start out the same.
        seed = UnityEngine.Random.seed;
    }

    /// <summary>
    /// Advances the seed and returns the next pseudo random value
    /// </summary>
    public int Random()
    {
        int hi;

        int lo = seed;
        hi = lo/127773;
        lo = 16807 * (lo - hi * 127773) - hi * 2836;
        if (lo < 0)
        {
            lo = lo + int.MaxValue;
        }
        seed = lo;
        return seed;
    }
}

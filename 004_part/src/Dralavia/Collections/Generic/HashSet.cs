namespace Dralavia.Collections.Generic
{
    /// <summary>
    /// The hash set behind CDralaviaHashSet: the framework's System.Collections.Generic.HashSet.
    /// </summary>
    public class HashSet<T> : System.Collections.Generic.HashSet<T>
    {
    }
}

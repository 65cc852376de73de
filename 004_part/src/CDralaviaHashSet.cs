using System.Collections.Generic;

/// <summary>
/// Alternate Implementation That isnt ment to be stable
/// </summary>
/// <typeparam name="T"></typeparam>
public class CDralaviaHashSet<T> : Dralavia.Collections.Generic.HashSet<T>
{
    public CDralaviaHashSet() : base() { }
}

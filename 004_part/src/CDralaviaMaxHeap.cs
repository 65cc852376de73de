/// <summary>
/// Represents a classic generic max heap implementation.
/// </summary>
public class CDralaviaMaxHeap<T> : CDralaviaHeap<T> where T : System.IComparable<T>
{
	/// <summary>
	/// Adds only constructors; all ordering behaviour comes from CDralaviaHeap&lt;T&gt;.
	/// </summary>
	public CDralaviaMaxHeap () : base () {}
	public CDralaviaMaxHeap (int capacity) : base (capacity) {}

	protected override int CompareObjects (int pos1, int pos2) { return m_Data[pos2].CompareTo (m_Data[pos1]); }
}

/// <summary>
/// Represents a classic generic min heap implementation.
/// </summary>
public class CDralaviaMinHeap<T> : CDralaviaHeap<T> where T : System.IComparable<T>
{
	/// <summary>
	/// Adds only constructors; all ordering behaviour comes from CDralaviaHeap&lt;T&gt;.
	/// </summary>
	public CDralaviaMinHeap () {}
	public CDralaviaMinHeap (int capacity) : base (capacity) {}

	protected override int CompareObjects (int pos1, int pos2) { return m_Data[pos1].CompareTo (m_Data[pos2]); }
}

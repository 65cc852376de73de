namespace Dralavia.Utils
{
	/// <summary>
	/// A pair of bounds, min and max.
	/// </summary>
	public struct SRange<T>
	{
		public T min;
		public T max;

		public SRange(T _min, T _max)
		{
			min = _min;
			max = _max;
		}
	}
}

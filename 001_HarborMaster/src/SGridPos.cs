using System;

/// <summary>
/// A cell of the tile grid (x = column, y = row). Invalid is (-1, -1); a position with a negative
/// coordinate is not valid.
/// </summary>
public struct SGridPos
{
	public int x;
	public int y;

	public static readonly SGridPos Invalid = new SGridPos(-1, -1);

	public SGridPos(int _x, int _y)
	{
		x = _x;
		y = _y;
	}

	public SGridPos(SGridPos _other)
	{
		x = _other.x;
		y = _other.y;
	}

	public bool IsValid()
	{
		return x >= 0 && y >= 0;
	}

	/// <summary>
	/// The cell offset from this one by (_dx, _dy).
	/// </summary>
	public SGridPos GetRelativePosition(int _dx, int _dy)
	{
		return new SGridPos(x + _dx, y + _dy);
	}

	public static bool operator ==(SGridPos _A, SGridPos _B)
	{
		return _A.x == _B.x && _A.y == _B.y;
	}

	public static bool operator !=(SGridPos _A, SGridPos _B)
	{
		return !(_A == _B);
	}

	public override bool Equals(object _Other)
	{
		return (_Other is SGridPos) && this == (SGridPos)_Other;
	}

	public override int GetHashCode()
	{
		return (x * 397) ^ y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}

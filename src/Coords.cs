using UnityEngine;

/// <summary>
/// A cell of the castle grid: x is the column (0..9), y the floor (0 at the bottom). A plain value
/// type; callers change x and y on their own copies.
/// </summary>
[System.Serializable]
public struct Coords
{
	public int x;
	public int y;

	public static Coords zero { get { return new Coords(0, 0); } }

	public Coords(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static Coords operator +(Coords a, Coords b)
	{
		return new Coords(a.x + b.x, a.y + b.y);
	}

	public static Coords operator -(Coords a, Coords b)
	{
		return new Coords(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(Coords a, Coords b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Coords a, Coords b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is Coords && this == (Coords)obj;
	}

	public override int GetHashCode()
	{
		return x * 397 ^ y;
	}

	/// <summary>
	/// The same step in world units: one column is Castle.wallWidth wide and one floor
	/// Castle.wallHeight tall, so a one-tile step becomes the distance to the next tile.
	/// </summary>
	public Vector3 ToVector3()
	{
		return new Vector3(x * Castle.wallWidth, y * Castle.wallHeight, 0);
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}

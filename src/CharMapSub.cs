/// <summary>
/// Stores up to maxPerTile entries per tile in one flat array, tile i owning slots i*4 to i*4+3,
/// with one CharMapICP per tile holding its start and count. Register files an object under the
/// tile holding its Center(). Clear resets the counts, and the queries read them.
/// </summary>
public class CharMapSub<T> where T : class, Center, new()
{
	/// <summary>
	/// At most 4 units per tile. Further registrations on a full tile are dropped without notice.
	/// </summary>
	private const int maxPerTile = 4;

	public T[] chars;

	private CharMapICP<T>[] icps;

	public void Initialize()
	{
		int countTiles = Castle.countTiles;
		this.chars = new T[countTiles * maxPerTile];
		this.icps = new CharMapICP<T>[countTiles];
		for (int i = 0; i < countTiles; i++)
		{
			CharMapICP<T> charMapICP = default(CharMapICP<T>);
			charMapICP.index = i * maxPerTile;
			charMapICP.mapSub = this;
			this.icps[i] = charMapICP;
		}
	}

	public void Register(T character)
	{
		// Objects outside the castle bounds are not registered.
		Coords coords = Castle.GetCoords(character.Center());
		if (Castle.IsInBounds(coords))
		{
			int index = Castle.GetIndex(coords);
			CharMapICP<T> charMapICP = this.icps[index];
			if (charMapICP.count < maxPerTile)
			{
				this.chars[index * maxPerTile + charMapICP.count] = character;
				charMapICP.count++;
				// CharMapICP is a struct, so the changed copy has to be written back.
				this.icps[index] = charMapICP;
			}
		}
	}

	public void Clear()
	{
		if (this.icps != null)
		{
			for (int i = 0; i < this.icps.Length; i++)
			{
				CharMapICP<T> charMapICP = this.icps[i];
				// Old references stay in chars and are hidden only because count is zero.
				charMapICP.count = 0;
				this.icps[i] = charMapICP;
			}
		}
	}

	public CharMapICP<T> GetThings(Coords tile)
	{
		// The struct returned is a copy; registrations made after this call do not appear in it.
		return this.icps[Castle.GetIndex(tile)];
	}

	public bool IsEmpty(Coords tile)
	{
		return this.icps[Castle.GetIndex(tile)].count == 0;
	}
}

using UnityEngine;

/// <summary>
/// Per-tile lists of units. They are rebuilt each physics step: FixedUpdate empties them, and the
/// units register themselves again.
/// </summary>
public class CharMap : MonoBehaviour
{
	private static CharMapSub<Character> c = new CharMapSub<Character>();

	private static CharMapSub<Minion> m = new CharMapSub<Minion>();

	private static CharMapSub<Attackable> l = new CharMapSub<Attackable>();

	public static void Initialize()
	{
		CharMap.c.Initialize();
		CharMap.m.Initialize();
		CharMap.l.Initialize();
	}

	public static void Register(Character character)
	{
		CharMap.c.Register(character);
	}

	public static void Register(Minion minion)
	{
		CharMap.m.Register(minion);
	}

	public static void Register(Attackable guard)
	{
		CharMap.l.Register(guard);
	}

	public static void Clear()
	{
		CharMap.c.Clear();
		CharMap.m.Clear();
		CharMap.l.Clear();
	}

	public static CharMapICP<Character> GetCharacters(Coords tile)
	{
		return CharMap.c.GetThings(tile);
	}

	public static CharMapICP<Minion> GetMinions(Coords tile)
	{
		return CharMap.m.GetThings(tile);
	}

	public static CharMapICP<Attackable> GetGuards(Coords tile)
	{
		return CharMap.l.GetThings(tile);
	}

	public static bool IsEmptyCharacters(Coords tile)
	{
		return CharMap.c.IsEmpty(tile);
	}

	public static bool IsEmptyMinions(Coords tile)
	{
		return CharMap.m.IsEmpty(tile);
	}

	public static bool IsEmptyGuards(Coords tile)
	{
		return CharMap.l.IsEmpty(tile);
	}

	private void FixedUpdate()
	{
		// Empties all three maps, so anything registered before this runs is gone until it
		// registers again.
		CharMap.Clear();
	}
}

/*
 * Keeps per-tile buckets of characters, minions and guards on the castle grid, one CharMapSub per
 * kind. Initialize sizes them from Castle.countTiles and must run before Register or any query.
 * FixedUpdate empties all three, so units must register again each physics step.
 */
using UnityEngine;

public class CharMap : MonoBehaviour
{
	private static CharMapSub<Character> characters = new CharMapSub<Character>();

	private static CharMapSub<Minion> minions = new CharMapSub<Minion>();

	private static CharMapSub<Attackable> guards = new CharMapSub<Attackable>();

	public static void Initialize()
	{
		// This allocates the arrays; before it, Register and the queries have nothing to index.
		CharMap.characters.Initialize();
		CharMap.minions.Initialize();
		CharMap.guards.Initialize();
	}

	public static void Register(Character character)
	{
		CharMap.characters.Register(character);
	}

	public static void Register(Minion minion)
	{
		CharMap.minions.Register(minion);
	}

	public static void Register(Attackable guard)
	{
		CharMap.guards.Register(guard);
	}

	public static void Clear()
	{
		CharMap.characters.Clear();
		CharMap.minions.Clear();
		CharMap.guards.Clear();
	}

	public static CharMapICP<Character> GetCharacters(Coords tile)
	{
		return CharMap.characters.GetThings(tile);
	}

	public static CharMapICP<Minion> GetMinions(Coords tile)
	{
		return CharMap.minions.GetThings(tile);
	}

	public static CharMapICP<Attackable> GetGuards(Coords tile)
	{
		return CharMap.guards.GetThings(tile);
	}

	public static bool IsEmptyCharacters(Coords tile)
	{
		return CharMap.characters.IsEmpty(tile);
	}

	public static bool IsEmptyMinions(Coords tile)
	{
		return CharMap.minions.IsEmpty(tile);
	}

	public static bool IsEmptyGuards(Coords tile)
	{
		return CharMap.guards.IsEmpty(tile);
	}

	private void FixedUpdate()
	{
		CharMap.Clear();
	}
}

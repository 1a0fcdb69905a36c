using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heroes' two goal maps over the castle tiles, each a DijkstraMap: f leads to the goals
/// (princesses and decoys, kept by Goal.Refresh), r leads to the exits (the door, the ladder, or
/// the vacation ladders). GetGoal gives the goal's index in the order the goals were added.
/// </summary>
public class Navigation
{
	public static Navigation f = new Navigation();
	public static Navigation r = new Navigation();

	DijkstraMap map = new DijkstraMap();
	List<ushort> goals = new List<ushort>();
	bool initialized;

	/// <summary>
	/// Fresh maps for the castle just loaded (Game.InitializeAI); goals are added after this.
	/// </summary>
	public static void Initialize()
	{
		f = new Navigation();
		r = new Navigation();
		f.Prepare();
		r.Prepare();
	}

	void Prepare()
	{
		map.Initialize();
		initialized = true;
	}

	public void AddGoal(ushort tile)
	{
		goals.Add(tile);
	}

	public void ClearGoals()
	{
		goals.Clear();
	}

	public void Refresh()
	{
		if (!initialized)
			Prepare();
		map.Process(goals);
	}

	public ushort GetGoal(ushort tile)
	{
		return map.GetGoal(tile);
	}

	/// <summary>
	/// One step toward the nearest goal: (-1,0) or (1,0) to walk (also across a gap), or
	/// Coords.zero when the hero is on a goal, has no way there, or must leave this tile by its
	/// door or ladder, which the hero does from the tile itself.
	/// </summary>
	public Coords GetMove(Coords coords)
	{
		ushort tile = Castle.GetIndex(coords);
		ushort dist = map.GetDistance(tile);
		if (dist == 0)
			return Coords.zero;

		ushort best = tile;
		ushort bestDist = dist;
		foreach (ushort nei in Castle.GetNeis(tile))
		{
			ushort d = map.GetDistance(nei);
			if (d < bestDist)
			{
				best = nei;
				bestDist = d;
			}
		}
		if (best == tile)
			return Coords.zero;

		Coords step = Castle.GetCoords(best) - coords;
		if (step.y != 0 || Mathf.Abs(step.x) > 2)
			return Coords.zero;
		return new Coords(step.x > 0 ? 1 : -1, 0);
	}
}

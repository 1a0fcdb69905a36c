using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Multi-goal distance map over castle tiles: each tile gets its step count to the nearest goal and
/// which goal that is.
/// </summary>
public class DijkstraMap
{
	//CONSTs======================================================================================

	const int bigInt = 999; // Static int in maps that represents infinite distance, or no goal



	//INSTANCE VARS & ACCESSORS / MUTATORS========================================================
	List<ushort> distances; // The Dijkstra map of tile to distance from the goal tile. Use "GetDistance()"
	
	List<ushort> goals;             // The goal that a tile is associated with (e.g. that tile is closer to this goal than to any other one)
	List<ushort> goalsBuffer;

	TileSet processed;              // All of the tiles that we've processed
	TileSet oldBoundary;            // All of the boundary tiles that we processed last cycle
	TileSet newBoundary;            // The tiles processed this cycle as the new boundary between processed and unprocessed tiles


	 

	//METHODS=====================================================================================

	//STARTUP
	public void Initialize()
	{
		// Initialize must run before Process; the lists are sized to Castle.countTiles and indexed
		// by tile id.
		distances = new List<ushort>(Castle.countTiles);
		for (int i = 0; i < Castle.countTiles; i++)
			distances.Add(0);

		goals = new List<ushort>(Castle.countTiles);
		for (int i = 0; i < Castle.countTiles; i++)
			goals.Add(bigInt);

		goalsBuffer = new List<ushort>(Castle.countTiles);
		for (int i = 0; i < Castle.countTiles; i++)
			goalsBuffer.Add(bigInt);

		processed = new TileSet();
		oldBoundary = new TileSet();
		newBoundary = new TileSet();
	}
	
	//CONFIGURE	
	public void Process(List<ushort> goalTiles, int distanceMax = bigInt) // Optional: just get the stuff X cost away?
	{
		// Start with a basic Dijkstra map
		for (var i = 0; i < distances.Count; i++) //... everything to infinity (well, an arbitrary bigInt)
			distances[i] = (ushort)(distanceMax + 1);

		// Resets
		processed.Clear();
		oldBoundary.Clear();
		newBoundary.Clear();

		// Mark goals
		foreach (ushort goal in goalTiles)
		{
			processed.Add(goal);
		}

		foreach (ushort goal in goalTiles)
		{
			oldBoundary.Add(goal);
		}

		foreach (ushort goal in goalTiles)
		{
			distances[goal] = 0;
		}
		
		// Every tile must be back to bigInt before goals are assigned, since propagation only
		// fills tiles still holding bigInt.
		for (int i = 0; i < goals.Count; i++)
			goals[i] = bigInt; // Bring to arbitrary big int for later comparison with another array of closer goals bigints

		foreach (ushort goal in goalTiles)
		{
			// Goal value is the index into goalTiles; with a duplicate tile IndexOf returns its
			// first index.
			goals[goal] = (ushort)goalTiles.IndexOf(goal);
		}
		
		// Size up the distances
		ProcessCore(distanceMax);
	}
	
	//PROCESS
	void ProcessCore(int distanceMax) // Optional: just get the stuff X cost away?
	{
		int dist_i = 1;

		// Ends when dist_i reaches distanceMax or a round adds no new tiles.
		while(true) // Begin propagating! (key: it's like a dialogue, with  back and forth, not a wave)
		{
			// Necessary for returning the smaller goal value if there are multiple choices (goal to the left is better than goal to the right)
			foreach (ushort tile in oldBoundary)
			{
				// Neighbours inherit from this snapshot so goals written during this round are not
				// passed on within the same round.
				goalsBuffer[tile] = goals[tile];
			}

			foreach (ushort tile in oldBoundary) // For each boundary tile (from the last "round")...
			{
				foreach (ushort tileN in Castle.GetNeis(tile)) // Get the neighbors of that tile, and...
				{
					// Put them in the "this round" array
					newBoundary.Add(tileN);

					// First goal to reach a tile wins, so when two boundaries meet in one round
					// the earlier-processed tile's goal is kept.
					if (goals[tileN] == bigInt) // Under one condition: none of these new tiles can already have a goal - that means they're one closer to another goal, so we don't proceed from them as a boundary each round, but we also don't inherit the goal from this tile
					{
						goals[tileN] = goalsBuffer[tile];
					}
				}
			}

			// Remove all tiles processed in this cycle and previous ones
			newBoundary.Remove(processed);

			// Give these tiles the new distance
			foreach (ushort tile in newBoundary)
			{
				distances[tile] = (ushort)dist_i;
			}

			// For each member of the new boundary, add to the processed record
			processed.Add(newBoundary);
			
			// Prepare for next round
			oldBoundary.SetTo(newBoundary); // ... make oldBoundary just as big as newBoundary. It will be overwritten on the next round, that's okay - just these two vars keep being switched around.

			// Check if we're done
			if ((dist_i >= distanceMax) || (newBoundary.IsEmpty())) // Hit the max or no more boundary tiles?
				break; // Done, baby
			else
				dist_i++; // Else go on another round
		}
	}




	//ACCESS=====================================================================================

	public ushort GetDistance(ushort tileFrom)
	{
		return distances[tileFrom];
	}
	
	// gets GOAL of tile.
	public ushort GetGoal(ushort tileFrom)
	{
		return goals[tileFrom];
	}



	//UTIL========================================================================================

	public void DrawGizmos() // Pedagogical, shows which goal each tile belongs to
	{
		for(ushort tile = 0; tile < goals.Count; tile ++)
		{
			Color color;
			if(goals[tile] == 0)
				color = Color.green;
			else if(goals[tile] == 1)
				color = Color.yellow;
			else
				color = Color.red;

			color.a = .5f;
			Gizmos.color = color;
		
			var scale = new Vector3(1, 1, 1);
			
			Coords tilec = Castle.GetCoords(tile);
			Gizmos.DrawCube(Castle.GetWallCenter(tilec), scale);
		}
	}
}

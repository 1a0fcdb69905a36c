/*
 * Tracks kills, floors and nights for the current run in now. In all, it keeps a lifetime kill
 * count plus the highest floors and nights reached. Persistent.Save is called whenever one of
 * those highs rises.
 */
using System.IO;
using UnityEngine;

public class Score
{
	// This struct needs to be statically serialized (in exase order)
	public struct Scores
	{
		public int kills;
		public int floors;
		public int nights;

		/// <summary>
		/// Three Int32 values, 12 bytes, in kills, floors, nights order; Read and Write must keep
		/// the same order.
		/// </summary>
		public void Read(BinaryReader r)
		{
			kills = r.ReadInt32();
			floors = r.ReadInt32();
			nights = r.ReadInt32();
		}

		public void Write(BinaryWriter w)
		{
			w.Write(kills);
			w.Write(floors);
			w.Write(nights);
		}
	}

	public static Scores all;
	public static Scores now;

	public static void Initialize()
	{
		now.kills = 0;
		now.floors = 0;
		now.nights = 0;
	} // Initialize()

	/// <summary>
	/// Kills add to both tallies, so all.kills is a running total, and unlike floors and nights it
	/// never triggers a save.
	/// </summary>
	public static void ReportKill()
	{
		all.kills += 1;
		now.kills += 1;
	} // ReportKill()

	public static void ReportNightEnd(int nights)
	{
		// The count is set rather than added, and all.nights keeps only the highest value
		// reported.
		now.nights = nights;
		if (now.nights > all.nights)
		{
			all.nights = now.nights;
			Persistent.Save();
		}
	} // ReportNightEnd()

	public static void ReportFloorAdd(int floors = 1)
	{
		now.floors += floors;
		if (now.floors > all.floors)
		{
			all.floors = now.floors;
			Persistent.Save();
		}
	} // ReportFloorAdd()

	public static void Read(BinaryReader r)
	{
		all.Read(r);
	} // Read()

	public static void Write(BinaryWriter w)
	{
		all.Write(w);
	} // Write()

	/// <summary>
	/// Zeroes both tallies without calling Persistent.Save.
	/// </summary>
	public static void ResetData()
	{
		all = new Scores();
		Initialize();
	} // ResetData()

	public static void ReportScore()
	{
		ReportScoreSub(all);
		ReportScoreSub(now);
	} // ReportScore()

	private static void ReportScoreSub(Scores scores)
	{
		try
		{
		} // try
		catch (System.Exception e)
		{
			Debug.Log("Exception on ReportScoreSub: " + e);
		}
	} // ReportScoreSub()

} // class Score

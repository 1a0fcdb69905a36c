using UnityEngine;
using System.IO;

/// <summary>
/// The save file: the SDK account it belongs to, stages completed and crowned, then the blocks
/// of Game, TrapMeta, TrapShelf, Score, Challenge and IAP, then the powerup stocks, always in this
/// order. Load first puts everything back to a new game's values, so a missing file is a new
/// game and a file that ends early keeps what it holds and leaves the rest new.
/// </summary>
public static class Persistent {
	/// <summary>
	/// SDK account id the save belongs to; "none" until the first login (StartButton).
	/// </summary>
	public static string aid = "none";
	
	/// <summary>
	/// Set once the save has been read or written: until then SceneMeta reads it on first use
	/// (the title screen shows progress before any game scene loads it).
	/// </summary>
	internal static bool used = false;
	
	public static string path {
		get { return Application.persistentDataPath + "/gameSave"; }
	}
	
	public static void Save() {
		used = true;
		using (BinaryWriter w = new BinaryWriter(File.Open(path, FileMode.Create))) {
			w.Write(aid);
			foreach (bool b in SceneMeta.completed)
				w.Write(b);
			foreach (bool b in SceneMeta.crowned)
				w.Write(b);
			Game.Write(w);
			TrapMeta.Write(w);
			TrapShelf.Write(w);
			Score.Write(w);
			Challenge.Write(w);
			IAP.Write(w);
			foreach (int stock in PowerupStocks.stocks)
				w.Write(stock);
		}
	}
	
	/// <summary>
	/// Reads the save. The arguments read saves of older versions, which hold fewer records: no
	/// powerup stocks, and that many fewer traps, challenges and achievements, purchases and stages.
	/// </summary>
	public static void Load(bool noPowerupStocks, int rfTraps, int rfChallenges, int rfPurchases, int rfStages) {
		used = true;
		ResetAll();
		if (!File.Exists(path))
			return;
		using (BinaryReader r = new BinaryReader(File.OpenRead(path))) {
			try {
				aid = r.ReadString();
				for (int i = 0; i < SceneMeta.completed.Length - rfStages; i++)
					SceneMeta.completed[i] = r.ReadBoolean();
				for (int i = 0; i < SceneMeta.crowned.Length - rfStages; i++)
					SceneMeta.crowned[i] = r.ReadBoolean();
				Game.Read(r);
				TrapMeta.Read(r, rfTraps);
				TrapShelf.Read(r);
				Score.Read(r);
				Challenge.Read(r, rfChallenges);
				IAP.Read(r, rfPurchases);
				if (!noPowerupStocks)
					for (int i = 0; i < PowerupStocks.stocks.Length; i++)
						PowerupStocks.stocks[i] = r.ReadInt32();
			} catch (EndOfStreamException) {
				Debug.LogWarning("Save file ends early: the rest starts new");
			}
		}
	}
	
	/// <summary>
	/// Reset data: everything but the account starts new, and the save is written at once.
	/// </summary>
	public static void ResetData() {
		used = true;
		ResetAll();
		Save();
	}
	
	static void ResetAll() {
		System.Array.Clear(SceneMeta.completed, 0, SceneMeta.completed.Length);
		System.Array.Clear(SceneMeta.crowned, 0, SceneMeta.crowned.Length);
		Game.ResetData();
		TrapMeta.ResetData();
		TrapShelf.ResetData();
		Score.ResetData();
		Challenge.ResetData();
		IAP.ResetData();
		System.Array.Clear(PowerupStocks.stocks, 0, PowerupStocks.stocks.Length);
	}
}

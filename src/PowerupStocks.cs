/// <summary>
/// How many of each powerup the player owns, indexed by (int)Powerup: 0 doomsday, 1 shield,
/// 2 megaScream. Persistent keeps it in the save file.
/// </summary>
public static class PowerupStocks
{
    public static int[] stocks = new int[3];
}

// Stand-in for 2D Toolkit's tk2dSystem: the asset platform ("2x", "4x") chosen at start-up.
public class tk2dSystem
{
	public static string CurrentPlatform = "";
}

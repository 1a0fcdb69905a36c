using UnityEngine;


/// <summary>
/// Start-up object: fixes windowed resolution and frame rate, picks the tk2d asset platform, stamps
/// launch prefs, then loads the title scene.
/// </summary>
public class DeviceSetup : MonoBehaviour
{
	#region Methods

	void Awake()
	{
		Debug.Log("Castle Doombad DEV build");
		
		Screen.SetResolution(Screen.width, Screen.height, false);
		Application.targetFrameRate = 60;

		// Add resolution path folder for scaling tk2d's sprite scale for high def: http://www.tk2dblog.com/index.php?title=faq#HiDef_For_Multiple_Device_Resolutions
		int scale = ResolutionAdjust.GetScale();

		// Pick the tk2d platform that matches the scale
		if(scale == 1)
			tk2dSystem.CurrentPlatform = "2x";
		// Only scales 1 and 2 select a platform; any other scale leaves tk2d on its default.
		if(scale == 2)
			tk2dSystem.CurrentPlatform = "4x";

		// Setup Kontagent
		try
		{
			string api_key       = "KONTAGENT_API_KEY_PLACEHOLDER"; // Kontagent API key
			string api_secret_iOS = "KONTAGENT_SECRET_PLACEHOLDER"; // Kontagent secret key
		}
		catch (System.Exception)
		{
			Debug.Log("Exception on Kontagent @ DeviceSetup.Awake()");
		}

		// Game Analytics keys
		string gameKey = "GAME_ANALYTICS_GAME_KEY_PLACEHOLDER";
		string secretKey = "GAME_ANALYTICS_SECRET_KEY_PLACEHOLDER";

		// Records the load start time so a later scene can measure how long loading took.
		PlayerPrefs.SetFloat("Game_Load_Start_Time", Time.time);
		PlayerPrefs.SetInt("Game_Launched", 1);	
		// Loading the title scene here means this object's scene is only a boot step.
		Application.LoadLevel("TitleCard_Mirenix");
	}

	#endregion Methods
}

/*
 * Draws an on-screen debug panel anchored to this object's screen position. It stacks buttons 60
 * pixels apart for changing money, health, stars, souls, level progress, region purchases, saved
 * storage and game speed, and shows a framerate readout at the bottom. Each button acts directly
 * on the game's singletons during OnGUI, and the progress changes are persisted through
 * StatisticsController.saveStorage.
 */
using UnityEngine;

public class GameHelper : MonoBehaviour 
{
	private const float height = 50f;
	private Vector3 position;
	private Camera cam;
	
	int m_frameCounter = 0;
	float m_timeCounter = 0.0f;
	float m_lastFramerate = 0.0f;
	public float m_refreshTime = 0.5f;
	
	// Use this for initialization
	void Start () 
	{
		// The GUI camera is found by its tag once at start, and every later OnGUI call depends on
		// it.
		cam = GameObject.FindGameObjectWithTag("GUICamera").camera;
	}
	
	void OnGUI ()
	{
		// WorldToScreenPoint measures y from the bottom while GUI rectangles measure from the top,
		// so the y value is flipped against the screen height.
		var position_y = cam.GetScreenHeight() - position.y;
		position = cam.WorldToScreenPoint(transform.position);
		GUI.backgroundColor = Color.black;
		GUI.color = Color.white;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Give me some money"))
		{
			GameSettings.instance.money += 1000;
		}
		// Rows are 50 high with a 10-pixel gap, giving the 60-pixel step.
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Kill'em all!"))
		{
			var units = UnitsLayer.instance.GetUnits(UnitsLayer.onlyEnemies);
			for (int i = units.Length - 1; i >= 0; i--)
				units[i].kill(true);
		}
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "I will survive!"))
		{
			GameSettings.instance.health += 10;
		}
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "I need more power! \n(+stars)"))
		{
			int? stars = StatisticsController.instance.levelStars("testLevel");
			// A level with no recorded stars counts as 0, so each click records one more star for
			// "testLevel" in the current mode.
			stars = stars.HasValue ? stars.Value : 0;
			StatisticsController.instance.addCompletedLevel("testLevel", stars.Value + 1, GameSettings.modeSettings.modeId);
		}
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Your soul is mine! \n(+souls)"))
		{
			StatisticsController.instance.Souls += 100;
		}
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Show me the future... \n (Open all maps)"))
		{
			foreach (GameObjectsLibrary.LevelMeta level in TheGame.instance.objectsLibrary.levels)
			{
				// Every library level is marked completed with one star in each of the five modes,
				// and storage is then saved once after the loop.
				StatisticsController.instance.addCompletedLevel(level.levelName, 1 ,(int)GameSettings.Modes.Normal);
				StatisticsController.instance.addCompletedLevel(level.levelName, 1 ,(int)GameSettings.Modes.Veteran);
				StatisticsController.instance.addCompletedLevel(level.levelName, 1 ,(int)GameSettings.Modes.Hard);
				StatisticsController.instance.addCompletedLevel(level.levelName, 1 ,(int)GameSettings.Modes.Insane);
				StatisticsController.instance.addCompletedLevel(level.levelName, 1 ,(int)GameSettings.Modes.Impossible);
			}
			StatisticsController.instance.saveStorage();
		}
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Complete stage"))
		{
			// Records three stars for the current scene before returning to the main menu and
			// saving.
			StatisticsController.instance.addCompletedLevel(Application.loadedLevelName, 3, GameSettings.modeSettings.modeId);
			TheGame.LoadLevel("MainMenu");
			StatisticsController.instance.saveStorage();
		}
		position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Save stats"))
		{
			StatisticsController.instance.saveStorage();
		}
        position_y += 60;
        if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Clear regions"))
        {
            StatisticsController.instance.sharedData.BuyingRegions.Clear();
            TheGame.LoadLevel("MainMenu");
            StatisticsController.instance.saveStorage();
        }
        position_y += 60;
		if (GUI.Button(new Rect(position.x, position_y, 150f, height), "Erase storage"))
		{
			StatisticsController.instance.eraseStorage();
		}
        position_y += 60;
        // The minus button sits one button-width to the left of the speed box, and the plus button
        // sits right after its 100-pixel width.
        if (GUI.Button(new Rect(position.x - height, position_y, height, height), "-"))
        {
            TheGame.gameSpeed--;
        }
        GUI.Box(new Rect(position.x, position_y, 100f, height), "Game speed: " + TheGame.gameSpeed.ToString());
        if (GUI.Button(new Rect(position.x + 100f, position_y, height, height), "+"))
        {
            TheGame.gameSpeed++;
        }
        position_y += 60;
		GUI.Box(new Rect(position.x, position_y, 150f, 40f), "FPS: " + ((int)getFPS()).ToString());// Display the results	
	}
	
	/// <summary>
	/// Accumulates frame time and a call count until m_refreshTime passes, then stores count ÷ time
	/// and resets. For example, 30 calls over 0.5 s show 60. Until the first window ends the value
	/// is 0.
	/// </summary>
	float getFPS ()
	{	
		// Measure average framerate
		if (m_timeCounter < m_refreshTime)
		{
			m_timeCounter += Time.deltaTime;
			m_frameCounter++;
		}else
		{
			m_lastFramerate = (float)m_frameCounter/m_timeCounter;
			m_frameCounter = 0;
			m_timeCounter = 0f;
		}
		return m_lastFramerate;
	}
	
	float getMem()
	{
		// Sums the runtime memory size of every loaded Texture and returns the total as a float.
		int mem = 0;
		var textureObjects = GameObject.FindObjectsOfTypeAll(typeof(Texture));
		foreach (Texture texture in textureObjects)
		{
			mem += Profiler.GetRuntimeMemorySize(texture);
		}
		return mem;
	}
}

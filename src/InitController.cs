/*
 * Acts as a boot object that survives scene loads, limits rotation to the two landscape
 * orientations, and initialises Upsight, GameAnalytics keys and the transition system before
 * loading the menu. It then saves through SaveSystem on every pause, resume and quit, and re-sends
 * the app-open request on resume.
 */
using UnityEngine;

public class InitController : MonoBehaviour
{
    void Start()
    {
        // Keeping this object alive lets the pause and quit callbacks below keep firing in every
        // later scene.
        DontDestroyOnLoad(gameObject);

        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToPortrait = false;

        Upsight.init("YOUR_UPSIGHT_APP_TOKEN", "YOUR_UPSIGHT_APP_SECRET", null);
        Upsight.requestAppOpen();
        GA.SettingsGA.GameKey = "YOUR_GA_GAME_KEY";
        GA.SettingsGA.SecretKey = "YOUR_GA_SECRET_KEY";
        Galrovio.TransitionSystem.Init();

        Application.LoadLevel("MenuScene");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("Application Pause - Saving Prefs");
        SaveSystem.Save();

        if (!pauseStatus)
        {
            Upsight.requestAppOpen();
        }
    }
    void OnApplicationQuit()
    {
        Debug.Log("Application Quit - Saving Prefs");
        SaveSystem.Save();
    }
}

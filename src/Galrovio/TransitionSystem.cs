/*
 * Runs screen transitions through the XTransitionToolkit and loads scenes behind them. A scene
 * transition starts loading with activation held back, plays the fade-in once loading is nearly
 * done, lets the scene activate when the fade-in finishes, and plays the fade-out after the level
 * loads. A fader transition plays a fade-in, then the fade-out, and calls a delegate between them.
 * A loading screen can instead cover a scene load for a minimum real time.
 */
using UnityEngine;
using System.Collections;
using Galrovio;

namespace Galrovio
{
	public class TransitionSystem : MonoBehaviour 
	{
		public TransitionType defaultFadeInstant;
		public TransitionType defaultFadeIn = TransitionType.FadeInLinear;
		public TransitionType defaultFadeOut = TransitionType.FadeOutLinear;
		private static TransitionSystem _sharedInstance;

		/// <summary>
		/// Stays null until Update starts the scene fade-in.
		/// </summary>
		private XTransTask activeSceneTransition;
		private XTransTask activeFaderTransition;
		private float sceneTransitionDuration;
		private float faderTransitionDuration;
		private bool isTransitioningScene = false;
		private bool isFading = false;
		private AsyncOperation transitionAsync;
		private System.Action faderDelegate;
		
		private string sceneFadeOutName;
		private string sceneFadeInName;
		private string faderFadeOutName;
		private bool isFirstTime = false;

		private GameObject activeLoadingScreen;
		private string targetSceneName;

		/// <summary>
		/// Drives both the scene and fader sequences by polling these fields every frame.
		/// </summary>
		void Update () 
		{
			gameObject.name = "_TransitionSystem: " + XTransitionToolkit.GetInstance().TaskCount;

			if(isTransitioningScene)
			{
				if(activeSceneTransition == null) 
				{
					// With activation held back, Unity stops async progress at 0.9, so 89.9 on
					// this scale means the load is ready to activate.
					float val = transitionAsync.progress * 100;

					// isFirstTime makes sure the fade-in starts only once per transition.
					if(val >= 89.9f && isFirstTime)
					{
						isFirstTime = false;
						// Pausing on the last frame keeps the screen covered until the new scene
						// is active.
						activeSceneTransition = TransitionMe(sceneFadeInName, sceneTransitionDuration, true);
					}
				}
				else 
				{
					if(activeSceneTransition.DoneActual)
					{
						transitionAsync.allowSceneActivation = true;
						activeSceneTransition = null;
					}
				}
			}

			if(activeFaderTransition != null)
			{
				if(activeFaderTransition.DoneActual)
				{
					// The paused fade-in is killed before the fade-out starts.
					XTransitionToolkit.GetInstance().KillCurrentTask();
					TransitionMe(faderFadeOutName, faderTransitionDuration, false);
					isFading = false;
					activeFaderTransition = null;

					try
					{
						// The delegate runs after the fade-out has started; an exception is
						// logged, and the fader state has already been reset.
						faderDelegate();

					}
					catch(System.Exception e)
					{
						Debug.Log("Fader Delegate Error: " + e);
					}

				}
			}
		}

		void OnLevelWasLoaded()
		{
			if(isTransitioningScene)
			{
				// After the load, the held cover is replaced by the fade-out preset.
				XTransitionToolkit.GetInstance().KillCurrentTask();
				TransitionMe(sceneFadeOutName, sceneTransitionDuration, false);
				isTransitioningScene = false;
			}

			// This also hides the loading screen once the scene from LoadingScreenMe has loaded.
			if(activeLoadingScreen.activeSelf)
			{
				activeLoadingScreen.SetActive(false);
			}
		}

		/// <summary>
		/// Creates the toolkit prefab, the persistent system object and the hidden loading screen
		/// if they are missing; each public entry calls it first.
		/// </summary>
		public static void Init()
		{
			if(XTransitionToolkit.GetInstance() == null)
			{
				float startTime = Time.realtimeSinceStartup;

				GameObject go = (GameObject) Instantiate(Resources.Load("TransitionToolkit"));
				DontDestroyOnLoad(go);
				
				float elapsed = Time.realtimeSinceStartup - startTime;
				Debug.Log("Transition Toolkit Load: " + elapsed + " Seconds");
			}
			
			if(_sharedInstance == null)
			{
				GameObject go = new GameObject("_TransitionSystem");
				_sharedInstance = go.AddComponent<TransitionSystem>();
				DontDestroyOnLoad(go);
			}

			if(_sharedInstance.activeLoadingScreen == null)
			{
				_sharedInstance.activeLoadingScreen = (GameObject) Instantiate(Resources.Load("LoadingScreen"));
				_sharedInstance.activeLoadingScreen.SetActive(false);
				DontDestroyOnLoad(_sharedInstance.activeLoadingScreen);
			}
		}

		public static XTransTask TransitionInstant(TransitionType transitionType, float duration)
		{
			return TransitionMe(transitionType.ToString(), duration, false);
		}

		public static XTransTask TransitionInstant(float duration)
		{
			Init();
			return TransitionInstant(_sharedInstance.defaultFadeInstant, duration);
		}
		
		public static XTransTask TransitionFader(TransitionType fadeIn, TransitionType fadeOut, System.Action theDelegate, float duration)
		{
			Init();
			// Only one fader can run at a time; a second call returns null.
			if(_sharedInstance.isFading) return null;

			_sharedInstance.isFading = true;
			// Half of duration goes to each phase: a duration of 2 gives 1 second in and 1 second
			// out.
			_sharedInstance.faderTransitionDuration = duration/2;
			_sharedInstance.activeFaderTransition = TransitionMe(fadeIn.ToString(), duration/2, true);
			_sharedInstance.faderDelegate = theDelegate;

			_sharedInstance.faderFadeOutName = fadeOut.ToString();
			return _sharedInstance.activeFaderTransition;
		}

		public static XTransTask TransitionScene(TransitionType fadeIn, TransitionType fadeOut, string sceneName, float duration)
		{
			Init();
			
			// Refused while another scene transition or a loading screen is active.
			if(_sharedInstance.isTransitioningScene || _sharedInstance.activeLoadingScreen.activeSelf) return null;

			Debug.Log("Scene Transition: " + sceneName);

			_sharedInstance.isTransitioningScene = true;
			_sharedInstance.sceneTransitionDuration = duration/2;
			_sharedInstance.sceneFadeInName = fadeIn.ToString();
			_sharedInstance.sceneFadeOutName = fadeOut.ToString();
			_sharedInstance.isFirstTime = true;

			_sharedInstance.transitionAsync = Application.LoadLevelAsync(sceneName);
			// Activation is held back so the old scene stays visible until the fade-in has covered
			// it.
			_sharedInstance.transitionAsync.allowSceneActivation = false;

			return _sharedInstance.activeSceneTransition;


		}

		public static XTransTask TransitionScene(string sceneName, float duration)
		{
			Init();
			return TransitionScene(_sharedInstance.defaultFadeIn, _sharedInstance.defaultFadeOut, sceneName, duration);
		}

		public static void LoadingScreenMe(string sceneName, float minimumDuration)
		{
			Init();
			if(_sharedInstance.activeLoadingScreen.activeSelf) return;
			
			_sharedInstance.activeLoadingScreen.SetActive(true);
			// The screen is placed 10 units in front of the main camera along z.
			_sharedInstance.activeLoadingScreen.transform.position = new Vector3(_sharedInstance.activeLoadingScreen.GetX(), 
			                                                                     _sharedInstance.activeLoadingScreen.GetY(), 
			                                                                     Camera.main.transform.position.z + 10);

			_sharedInstance.targetSceneName = sceneName;
			// The coroutine is started by name, so the method name must match LoadLevelNow.
			_sharedInstance.StartCoroutine("LoadLevelNow", minimumDuration);
		}
		
		private static XTransTask TransitionMe(string presetName, float duration, bool pauseOnLastFrame = false)
		{
			Init();
			// The preset is looked up by name, which is why TransitionType values are passed as
			// strings.
			XTransTask trans = XTransitionToolkit.AddTransition(presetName);
			trans.m_transParam.TransTime = duration;
			trans.m_transParam.PauseOnLastFrame = pauseOnLastFrame;
			return trans;
		}

		private IEnumerator LoadLevelNow(float minimumDuration)
		{
			float startTime = Time.realtimeSinceStartup;

			AsyncOperation async = Application.LoadLevelAsync(_sharedInstance.targetSceneName);
			async.allowSceneActivation = false;

			// The wait uses real time, so the screen shows for at least minimumDuration seconds
			// even when the load finishes sooner.
			while(Time.realtimeSinceStartup - startTime < minimumDuration)
			{
				yield return null;
			}

			async.allowSceneActivation = true;
		}



		
	}
}

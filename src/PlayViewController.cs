/*
 * Runs one play session in which enemies appear past the right screen edge, are grabbed and flung
 * by touch toward a blender, and waves advance as blended kills reach a per-level total. Unity
 * calls Start once and then Update every frame. Update sends touches to TouchBegan, TouchMoved and
 * TouchEnded, then calls HandleEnterFrame, which moves, spawns and redraws in a fixed order.
 * KillMe and RemoveEnemy only flag enemies with dead and deleteMe and deactivate them; MoveEnemies
 * drops flagged ones from enemyArray on its next pass. Many steps are delayed through Util2
 * schedule callbacks, and SetupBonusOverlay writes money, hp and level back to GameManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovio;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;


public class PlayViewController : MonoBehaviour {
	
	/// <summary>
	/// Factor applied to an enemy's dx while the Fan ability runs; dividing by it afterward
	/// restores the speed. For example, a dx of -40 becomes -12 and then returns to -40.
	/// </summary>
	private const float fanSlowVar = 0.30f;
	
	// MAP Z
	private const float enemyMapZ = -290;
	/// <summary>
	/// Depth used for blood from blended enemies and by MoveToUnderMap.
	/// </summary>
	private const float underMapZ = -100;
	private const float fxMapZ = -350;
	private const float lightningMapZ = -370;
	/// <summary>
	/// Depth for pause, ability, instruction and flash overlays; the feedback and combo texts sit
	/// at -399, next to it.
	/// </summary>
	private const float uiMapZ = -400f;
	
	/// <summary>
	/// Set by SetupBonusOverlay; once true, clouds stop moving.
	/// </summary>
	private bool winSequenceActivated = false;
	
	private GameObject generatedMap;
	public tk2dTextMesh moneyText;
	public GameObject abilityBtn;
	/// <summary>
	/// Real balance, raised by blended kills. The on-screen figure is moneyVar, which climbs toward
	/// this value in DisplayHandler.
	/// </summary>
	public float theMoney;
	private float moneyVar;
	
	/// <summary>
	/// Loaded from GameManager in Start; a stored 0 means start at full maxHp.
	/// </summary>
	private float theHp;
	
	/// <summary>
	/// Guards HpHandler so SetupGameOver is scheduled only once.
	/// </summary>
	private bool gameOver;
	
	/// <summary>
	/// These two flags pick the blender face: DamageMe sets underAttack and EnemyEnterBlender sets
	/// underHappy. AngryClear and HappyClear each reset one flag and then check the other.
	/// </summary>
	private bool underAttack;	
	private bool underHappy;
	
	public List<tk2dBaseSprite> fadeList = new List<tk2dBaseSprite>();
	
	public ParticleSystem windParticleSystem;
	
	/// <summary>
	/// Remaining cooldown seconds per ability. ActivateAbility writes them and AbilityTimerHandler
	/// subtracts dt each frame, so values go on falling below zero and keys stay in the dictionary.
	/// </summary>
	public Dictionary<AbilityType, float> abilityCooldownDict = new Dictionary<AbilityType, float>();
	
	/// <summary>
	/// Set once the wave passes 90% of its kill total; it triples the spawn rates a single time.
	/// </summary>
	private bool waveBoosted = false;
	
	public int levelNum;
	/// <summary>
	/// Counts enemies spawned this wave. KillMe subtracts one for each kill made outside the
	/// blender, so only blended kills close the gap to enemyKilled and count toward enemyWaveTotal.
	/// </summary>
	public int enemySpawned = 0;
	private int enemyKilled = 0;
	
	private bool isBlenderDraining = false;
	/// <summary>
	/// Caps the blood level in MoveBlenderBlood. While draining, it falls at 0.45 per second from
	/// 1.1 to 0, which takes about 2.4 s.
	/// </summary>
	private float blenderDrainRatio = 1.1f;
	
	/// <summary>
	/// Set on level 1 so that the first blended enemy always gets feedback text.
	/// </summary>
	private bool firstTimeFirstShot = false;
	
	[HideInInspector]
	public List<GameObject> enemyArray = new List<GameObject>();
	private List<GameObject> particleArray = new List<GameObject>();
	private List<GameObject> cloudArray = new List<GameObject>();
	/// <summary>
	/// Keyed by touch fingerId: the timestamped positions of a drag and the enemy it holds.
	/// TouchBegan adds both entries, and TouchEnded or TouchMoved removes them together.
	/// </summary>
	private Dictionary<int, NSTimeArray<Vector2>> touchListDictionary = new Dictionary<int, NSTimeArray<Vector2>>();
	private Dictionary<int, GameObject> touchEnemyDictionary = new Dictionary<int, GameObject>();
	
	//level designer variables
	private float enemySpawnedPerSecond = 0f;
	/// <summary>
	/// Spawn rates are per second; SpawnEnemies turns each into a per-frame chance of rate * dt.
	/// </summary>
	private float enemyBurstPerSecond = 0f;
	private int enemyBurstQuantity = 0;
	
	private float waveLengthInSeconds;
	
	private float enemyDamageMultiplier;
	private float enemySpeedMultiplier;
	private float glueHealthPerSecond;
	
	/// <summary>
	/// Starts true so nothing spawns until UnleashEnemies clears it, 2.5 s after NextCheckpoint.
	/// </summary>
	private bool waveOver = true;
	/// <summary>
	/// Starts true: HpHandler refills hp at half of maxHp per second until it is full, and DamageMe
	/// ignores hits while this is set.
	/// </summary>
	private bool healMe = true;
	
	private int enemyWaveTotal = 10;
	
	public GameObject theHpBar;
	public GameObject theHpBarHolder;
	public GameObject theBlenderElectricity;
	private bool isElectricityOn;
	public BlenderFace theBlenderFace;
	
	public GameObject theBlenderBloodBottom;
	public GameObject theBlenderBloodTop;
	
	public TutorialPanel tutorialPanel1;
	public TutorialPanel tutorialPanel2;
	public TutorialPanel tutorialPanel3;
	
	private GameObject gustParticleSystem;
	private bool isFanOn;
	
	private int comboTotal = 0;
	public int comboMax = 0;
	private GameObject theComboText;
	private GameObject theFeedbackText;
	private GameObject theWaveText;
	
	/// <summary>
	/// SetupEnemy loads Resources.Load(type.ToString()), so each name apart from EnemyTypeRandom
	/// must match a prefab name. EnemyTypeRandom is the sentinel meaning pick from
	/// enemyUnlockArray.
	/// </summary>
	private enum EnemyType{
		EnemyHammer = 0,
		EnemyHammerBig,
		EnemyAk,
		EnemyHippie,
		EnemyRambo,
		EnemyCow,
		EnemyCowRider,
		EnemyGroundBomber,
		EnemyFlyingBomber,
		EnemyFlyingCow,
		EnemyFartingCow,
		EnemyTypeRandom
	};
	
	/// <summary>
	/// Rebuilt by SetupWave; SetupEnemy and CreateEnemyBurst choose from it uniformly.
	/// </summary>
	private List<EnemyType> enemyUnlockArray = new List<EnemyType>();
	
	/// <summary>
	/// Fists from SetupFist that are still on screen; FistHandler tests them for hits every frame.
	/// </summary>
	private List<GameObject> fistArray = new List<GameObject>();
	
	/// <summary>
	/// Blocks all three spawn paths in SpawnEnemies; the Doom ability sets it for about 0.9 s.
	/// </summary>
	private bool noSpawn = false;
	
	// Use this for initialization
	void Start () {
		// Parent object for clouds and normally spawned enemies.
		generatedMap = new GameObject();
		generatedMap.name = "Generated Map";
		
		theMoney = moneyVar = GameManager.SharedManager().theMoney;
		theHp = GameManager.SharedManager().theHp;
		levelNum = GameManager.SharedManager().levelNum;
		
		if(theHp == 0){
			theHp = maxHp;
		}
		
		theBlenderFace.GoToNormalFace();
		
		HappyClear();
		
		// Stretches the hp bar holder horizontally only, by a factor Util2 derives from the
		// holder's width.
		var scale = Galrovio.Util2.ScreenWidthDiffMultiplier(theHpBarHolder.GetComponent<tk2dSlicedSprite>().GetBounds().size.x);
		theHpBarHolder.transform.localScale = Vector3.Scale(theHpBarHolder.transform.localScale, new Vector3(scale, 1f, 1f));
		
		for(int i = 0; i < 13; i++){
			SetupCloud();
		}
		
		theBlenderElectricity.SetActive(false);
		
		if(GameManager.SharedManager().abilitiesUnlocked <= 0){
			abilityBtn.SetActive(false);
		}
		
		// Level 0 shows the instruction overlay and skips NextCheckpoint, so no wave starts from
		// here. Every other level goes through NextCheckpoint, which increments levelNum before
		// building the wave.
		if(levelNum == 0){
			GameObject instructionOverlay = (GameObject) Instantiate(Resources.Load("InstructionOverlay"));
			instructionOverlay.transform.position = new Vector3(0, 0, uiMapZ);
		}
		else{
			NextCheckpoint();
		}
		
		// One zero-time frame places everything and fills the displays before the first Update.
		HandleEnterFrame(0);	
	}
	
	// Update is called once per frame
	void Update () {
		
		// While time is stopped, each touch is treated as ended so a held enemy is released and
		// thrown, and no game logic runs.
		if(Time.timeScale == 0f){
			foreach(_Touch touch in Galrovio.InputSystem.touches){
				TouchEnded(touch);
			}
			return;
		}
		
		// Each phase is checked separately, and Canceled is handled the same way as Ended.
		foreach(_Touch touch in Galrovio.InputSystem.touches){
			if(touch.phase == TouchPhase.Began){
				TouchBegan(touch);
			}
			
			if(touch.phase == TouchPhase.Moved){
				TouchMoved(touch);
			}
			
			if(touch.phase == TouchPhase.Ended){
				TouchEnded(touch);
			}
			
			if(touch.phase == TouchPhase.Canceled){
				TouchEnded(touch);
			}
		}//foreach
		
		HandleEnterFrame(Time.deltaTime);	
		
	}//end update
	
	/// <summary>
	/// 100 plus 20 per unlocked ability; with 3 abilities, maxHp is 160.
	/// </summary>
	private float maxHp{
		get{
			return 100f + 20f * GameManager.SharedManager().abilitiesUnlocked;
		}
	}
	
	private void TutorialDrop1(){
		tutorialPanel1.DropMe();
	}
	
	private void TutorialDrop2(){
		tutorialPanel2.DropMe();
	}
	
	// MAP CALLS
	public void PauseBtn(){
		GameObject pauseMenu = (GameObject) Instantiate(Resources.Load("PauseMenu"));
		pauseMenu.transform.position = new Vector3(0, 0, uiMapZ);
	}
	
	public void AbilityBtn(){
		GameObject abilityOverlay = (GameObject) Instantiate(Resources.Load("AbilityOverlay"));
		abilityOverlay.transform.position = new Vector3(0, 0, uiMapZ);
	}
	
	/// <summary>
	/// Enemies move before spawning, so a new enemy gets its first update on the next frame;
	/// HpHandler runs after movement and spawning.
	/// </summary>
	void HandleEnterFrame(float dt){
		MoveEnemies(dt);
		MoveParticles(dt);
		
		if(!winSequenceActivated){
			MoveClouds(dt);
		}
		
		SpawnEnemies(dt);
		
		DisplayHandler(dt);
		HpHandler(dt);
		
		MoveBlenderBlood(dt);
		
		FistHandler(dt);
		AbilityTimerHandler(dt);
	}
	
	/// <summary>
	/// Picks a random praise string. Higher combos lower the first chance: at comboTotal 50, "Great
	/// Shot!" has 55%. Otherwise a 35% roll gives "Holy Crap!" (needs comboTotal 41 or more), but
	/// that text is then replaced by "Awesome!" 40% of the time.
	/// </summary>
	private void CreateFeedbackText(){
		// Only one of the feedback and combo texts is on screen at a time, so both are cleared
		// first.
		if(theComboText != null){
			Destroy(theComboText);
		}
		
		if(theFeedbackText != null){
			Destroy(theFeedbackText);
		}
	
		theFeedbackText = (GameObject) Instantiate(Resources.Load("FeedbackText"));
		var theText = theFeedbackText.GetComponent<FeedbackText>();
		
		if(Math2.PercentChance(80 - comboTotal * 0.5f)){
			theText.theText.text = "Great Shot!";
		}
		else if(Math2.PercentChance(10 + comboTotal * 0.5f)){
			if(comboTotal >= 41){
				theText.theText.text = "Holy Crap!";
			}else{
				theText.theText.text = "Awesome!";
			}
			
			if(Math2.PercentChance(40)){
				theText.theText.text = "Awesome!";
			}
		}
		else{
			theText.theText.text = "Awesome!";
		}
		
		theText.theText.Commit();
		
		theText.transform.position = new Vector3(Util2.screenWidth/2, 260, -399);
	}
	
	/// <summary>
	/// Used for ability names. Cancelling a pending CreateFeedbackText stops a random praise from
	/// replacing this text; RemoveFeedbackText follows 1.8 s later.
	/// </summary>
	public void SetupFeedbackText(string theString){
		Util2.Unschedule(CreateFeedbackText);
		Util2.ScheduleOnce(RemoveFeedbackText, 1.8f);
		
		if(theComboText != null){
			Destroy(theComboText);
		}
		
		if(theFeedbackText != null){
			Destroy(theFeedbackText);
		}
	
		theFeedbackText = (GameObject) Instantiate(Resources.Load("FeedbackText"));
		var theText = theFeedbackText.GetComponent<FeedbackText>();
		
		theText.theText.text = theString;
		
		theText.theText.Commit();
		
		theText.transform.position = new Vector3(Util2.screenWidth/2, 260, -399);
		
	}
	
	/// <summary>
	/// Once the feedback goes away, the combo counter comes back if a combo is still running.
	/// </summary>
	private void RemoveFeedbackText(){
		if(theFeedbackText != null){
			Destroy(theFeedbackText);
		}
		
		if(comboTotal >= 1){
			CreateComboText();
		}
	}
	
	/// <summary>
	/// Random praise appears after 0.1 s and is removed at 1.1 s, so it stays about one second.
	/// </summary>
	private void SetupFeedbackText(){
		Util2.ScheduleOnce(CreateFeedbackText, 0.1f);
		Util2.ScheduleOnce(RemoveFeedbackText, 1.1f);
	}
	
	/// <summary>
	/// Called for each blended enemy. RemoveCombo is cancelled so the counter is not removed while
	/// the combo grows.
	/// </summary>
	private void AddCombo(){
		Util2.Unschedule(RemoveCombo);
		// The combo resets 1.5 s after the last blended enemy: ScheduleOnce replaces the earlier
		// reset timer.
		Util2.ScheduleOnce(ResetCombo, 1.5f);
		comboTotal += 1;
		
		if(comboTotal > comboMax){
			comboMax = comboTotal;
		}
		
		// The counter is shown only when no feedback text exists; pending feedback timers are
		// cancelled so they do not replace it.
		if(comboTotal >= 1 && theFeedbackText == null){
			Util2.Unschedule(CreateFeedbackText);
			Util2.Unschedule(RemoveFeedbackText);
			
			Util2.ScheduleOnce(CreateComboText, 0.1f);
		}
	}
	
	/// <summary>
	/// Rebuilds the counter text, for example "5 Combo", and does nothing while feedback text is
	/// up.
	/// </summary>
	private void CreateComboText(){
		if(theFeedbackText == null){
			if(theComboText != null){
				Destroy(theComboText);
			}
		
			theComboText = (GameObject) Instantiate(Resources.Load("ComboText"));
			var theText = theComboText.GetComponent<ComboText>();
			
			theText.theText.text = comboTotal + " Combo";
			theText.theText.Commit();
			
			theText.transform.position = new Vector3(Util2.screenWidth/2, 260, -399);
		}
	}
	
	/// <summary>
	/// Zeroes the combo, cancels a pending counter and removes the shown one 0.6 s later.
	/// </summary>
	private void ResetCombo(){
		comboTotal = 0;
		
		Util2.Unschedule(CreateComboText);
		Util2.ScheduleOnce(RemoveCombo, 0.6f);
	}
	
	private void RemoveCombo(){
		Destroy(theComboText);
	}
	
	private void SetupGameOver(){
		Util2.TransitionScene("GameOverScene");
	}
	
	/// <summary>
	/// Ends the wave visually and saves money, hp and level to GameManager before the bonus overlay
	/// is created.
	/// </summary>
	private void SetupBonusOverlay(){
		RemoveCombo();
		RemoveFeedbackText();
		
		winSequenceActivated = true;
		
		SoundSystem.FadeSoundTrack(1, Constants.musicLow, 1);
		
		theBlenderBloodBottom.SetActive(false);
		theBlenderBloodTop.SetActive(false);
		
		var gameManager = GameManager.SharedManager();
		gameManager.theMoney = theMoney;
		gameManager.theHp = theHp;
		gameManager.levelNum = levelNum;
		
		Instantiate(Resources.Load("BonusOverlay"));
	}
	
	/// <summary>
	/// Clamps hp, applies the start-of-wave refill, sizes the bar, resets the face and starts game
	/// over when hp reaches 0 or below.
	/// </summary>
	private void HpHandler(float dt){
		if(theHp > maxHp){
			theHp = maxHp;
		}
		
		// heal back to max hp
		if(healMe){
			// Half of maxHp per second, so the refill goes from 0 to full in 2 s; the flag clears
			// once hp reaches the cap.
			theHp += 0.5f * maxHp * dt;
			
			if(theHp > maxHp){
				theHp = maxHp;
				healMe = false;
			}
		}
		
		// hp over maxHp, clamped to 0..1, gives the bar's x scale; with 40 of 160 hp the scale is
		// 0.25.
		var theScaleX = theHp / maxHp;
		
		if(theScaleX < 0){
			theScaleX = 0;
		}
			
		if(theScaleX > 1){
			theScaleX = 1;
		}
		
		if(theScaleX != theHpBar.transform.localScale.x){
			theHpBar.transform.localScale = new Vector3(theScaleX, theHpBar.transform.localScale.y, theHpBar.transform.localScale.z);
		}
		
		// Runs every frame while no face timer is active, so the sad face follows hp crossing 30%.
		if(!underAttack && !underHappy){
			AngryClear();
		}
		
		if(theHp <= 0 && !gameOver){
			gameOver = true;
			
			Util2.ScheduleOnce(SetupGameOver, 0f);
		}
	}
	
	/// <summary>
	/// Starts the next wave: increments levelNum, resets the counters, builds the wave parameters,
	/// shows the wave text at 0.5 s and allows spawning at 2.5 s.
	/// </summary>
	public void NextCheckpoint(){
		levelNum += 1;
		
		// The event uses GameManager's levelNum, which this method does not update.
		GA.API.Design.NewEvent("StartedLevel:" + GameManager.SharedManager().levelNum);
		
		// When startNewMusic is set, the track starts 0.95 s later and the flag is cleared, so the
		// later checks below see it false.
		if(GameManager.SharedManager().startNewMusic){
			Util2.ScheduleOnce(() => {SoundSystem.PlaySoundTrack((AudioClip) Resources.Load("Hard Rock 3"), 1, Constants.musicHigh, Constants.musicHigh);}, 0.95f);
			GameManager.SharedManager().startNewMusic = false;
		}else{
			SoundSystem.FadeSoundTrack(1, Constants.musicHigh, 0.3f);
		}
		
		enemySpawned = 0;
		enemyKilled = 0;
		
		SetupWave();
		
		Util2.ScheduleOnce(CreateWaveText, 0.5f);
		Util2.ScheduleOnce(UnleashEnemies, 2.5f);
		
		// Level 1 guarantees feedback for the first blended enemy and drops two tutorial panels at
		// 2.8 s and 3.2 s.
		if(levelNum == 1){
			firstTimeFirstShot = true;
			Util2.ScheduleOnce(TutorialDrop1, 2.8f);
			Util2.ScheduleOnce(TutorialDrop2, 3.2f);
			
			if(GameManager.SharedManager().startNewMusic){
				Util2.ScheduleOnce(() => {SoundSystem.PlaySoundTrack((AudioClip) Resources.Load("Hard Rock 3"), 1, Constants.musicHigh, Constants.musicHigh);}, 0.9f);
				GameManager.SharedManager().startNewMusic = false;
			}
		}
		else if(GameManager.SharedManager().startNewMusic){
			Util2.ScheduleOnce(() => {SoundSystem.PlaySoundTrack((AudioClip) Resources.Load("Hard Rock 3"), 1, Constants.musicHigh, Constants.musicHigh);}, 0.95f);
			GameManager.SharedManager().startNewMusic = false;
		}
		else{
			SoundSystem.FadeSoundTrack(1, Constants.musicHigh, 0.3f);
		}
	}
	
	/// <summary>
	/// Shows "Wave N" at the top centre for 3 s.
	/// </summary>
	private void CreateWaveText(){
		theWaveText = (GameObject) Instantiate(Resources.Load("WaveText"));
		theWaveText.transform.position = new Vector3(Util2.screenWidth/2, 255);
		theWaveText.GetComponent<WaveText>().textMesh.text = "Wave " + levelNum;
		theWaveText.GetComponent<WaveText>().textMesh.Commit();
		
		
		Util2.ScheduleOnce(RemoveWaveText, 3f);
	}
	
	private void RemoveWaveText(){
		Destroy(theWaveText);
	}
	
	private void UnleashEnemies(){
		waveOver = false;
	}
	
	/// <summary>
	/// Places a cloud at a random x, allowing half its width past either edge, and a y from 230 to
	/// 280. Each new cloud gets a z 0.1 deeper than the last, so none share a depth. Speed is 3 to
	/// 6 in a random direction.
	/// </summary>
	private GameObject SetupCloud(){
		var theCloud = (GameObject) Instantiate(Resources.Load("Cloud"));
		theCloud.transform.parent = generatedMap.transform;
		var cloudWidth = theCloud.GetComponent<tk2dSprite>().GetBounds().size.x;
		theCloud.transform.position = new Vector3(Math2.NumberBetween(0 - cloudWidth/2, Util2.screenWidth + cloudWidth/2), Math2.NumberBetween(230, 280), 40 + cloudArray.Count/10f);
		theCloud.GetComponent<Cloud>().dx = Math2.NumberBetween(3, 6);
		
		if(Math2.PercentChance(50)){
			theCloud.GetComponent<Cloud>().dx *= -1;
		}
		
		cloudArray.Add(theCloud);
		
		return theCloud;
	}
	
	/// <summary>
	/// Wave parameters grow with levelNum. At level 1 with no abilities: damage 1.22, speed 1.21,
	/// length 7.2 s and rate 0.791 per second, giving a total of floor(7.2 * 0.791 * 0.9) = 5. Each
	/// unlocked ability lowers the spawn rate by 0.091. At level 5 with 2 abilities: length 8.0,
	/// rate 0.973, total 7.
	/// </summary>
	private void SetupWave(){
		
		enemyDamageMultiplier = 1.22f + 0.04f * (levelNum - 1) * 0.5f;
		enemySpeedMultiplier = 1.21f + 0.01f * (levelNum - 1);
		
		waveLengthInSeconds = 7.2f + 0.2f * (levelNum - 1);
		
		enemySpawnedPerSecond = 0.791f + (levelNum - 1 - GameManager.SharedManager().abilitiesUnlocked) * 0.091f;
		
		if(levelNum == 3){
			Util2.ScheduleOnce(() => {
				tutorialPanel3.DropMe();
			}, 2.8f);
		}
		
		if(levelNum == 1){
			enemyBurstQuantity = 1;
		}
		else if(levelNum == 2){
			enemyBurstQuantity = 2;
		}
		else{
			// Grows as a power of 0.7: level 3 gives 2 + floor(1) = 3, and level 10 gives 2 +
			// floor(8^0.7 ≈ 4.29) = 6.
			enemyBurstQuantity = 2 + Mathf.FloorToInt(Mathf.Pow(levelNum - 2, 0.7f));
		}
		
		enemyBurstPerSecond = 0f;
		
		// Only 90% of length times rate, floored, must be blended to finish the wave.
		enemyWaveTotal = (int)Math.Floor(waveLengthInSeconds * enemySpawnedPerSecond * 0.90);
		
		Debug.Log("LevelNum: " + levelNum);
		Debug.Log("WaveLengthInSeconds: " + waveLengthInSeconds);
		Debug.Log("EnemySpawnedPerSecond: " + enemySpawnedPerSecond);
		Debug.Log("EnemyWaveTotal: " + enemyWaveTotal);
		
		enemyUnlockArray = new List<EnemyType>();
		
		// EnemyHammer is added at every level and each later threshold adds one type, so the list
		// is never empty and earlier types stay available.
		if(levelNum >= 0){
			enemyUnlockArray.Add(EnemyType.EnemyHammer);
		}
		
		if(levelNum >= 4){
			enemyUnlockArray.Add(EnemyType.EnemyCow);
		}
		
		if(levelNum >= 7){
			enemyUnlockArray.Add(EnemyType.EnemyAk);
		}
		
		if(levelNum >= 9){
			enemyUnlockArray.Add(EnemyType.EnemyHippie);
		}
		
		if(levelNum >= 11){
			enemyUnlockArray.Add(EnemyType.EnemyFlyingCow);
		}
		
		if(levelNum >= 14){
			enemyUnlockArray.Add(EnemyType.EnemyRambo);
		}
		
		if(levelNum >= 17){
			enemyUnlockArray.Add(EnemyType.EnemyHammerBig);
		}
		
		if(levelNum >= 21){
			enemyUnlockArray.Add(EnemyType.EnemyGroundBomber);
		}
		
		if(levelNum >= 25){
			enemyUnlockArray.Add(EnemyType.EnemyCowRider);
		}
		
		if(levelNum >= 29){
			enemyUnlockArray.Add(EnemyType.EnemyFlyingBomber);
		}
		
		if(levelNum >= 37){
			enemyUnlockArray.Add(EnemyType.EnemyFartingCow);
		}
		
	}//SetupWave
	
	/// <summary>
	/// Moves the shown money a quarter of the gap per 1/30 s, scaled by dt, plus 0.5 per frame, and
	/// never past theMoney. A gap of 400 at dt 1/30 closes by 100.5 in one frame. "00000" pads to
	/// five digits, so 42 shows as $00042.
	/// </summary>
	private void DisplayHandler(float dt){
		moneyVar += (theMoney - moneyVar)/4 * 30 * dt + 0.5f;
		
		if(moneyVar > theMoney){
			moneyVar = theMoney;
		}
		
		var temp = System.Math.Round(moneyVar);
		
		moneyText.text = "$" + temp.ToString("00000");
		moneyText.Commit();
	}
	
	private void AbilityTimerHandler(float dt){
		 // Keys are copied first so the loop does not enumerate the dictionary it writes to.
		 var theKeys = new List<AbilityType>(abilityCooldownDict.Keys);
         foreach(var theKey in theKeys)
         {
             float curVal = abilityCooldownDict[theKey];  // Create a copy
             float newVal = curVal - dt;                  // Update the copy
             // Update the value in the dictionary with a valid key
             abilityCooldownDict[theKey] = newVal;        
         }//foreach
	}
	
	/// <summary>
	/// Each branch starts its effect and sets cooldown = base * (1 - 0.1 * (level - 1));
	/// Electricity at level 3 gives 21 * 0.8 = 16.8 s. The chosen cooldown is stored at the end, so
	/// a type with no branch stores 0.
	/// </summary>
	public void ActivateAbility(AbilityType theAbility){
		float cooldown = 0f;
		var gameManager = GameManager.SharedManager();
		
		if(theAbility == AbilityType.Electricity){
			SetupFeedbackText("Electricity Surge!");
			
			var theTime = 6f;
			
			cooldown = 21f * (1f - 0.10f * (gameManager.abilityElectricityLevel - 1));
			
			// For 6 s DamageMe ignores damage and ElectricityHandler kills melee enemies near the
			// wall; the second argument to ScheduleForDuration is 0.
			isElectricityOn = true;
			theBlenderElectricity.SetActive(true);
			
			Util2.ScheduleOnce(() => {
				isElectricityOn = false;
				theBlenderElectricity.SetActive(false);
			}, theTime);
			
			Util2.ScheduleForDuration(ElectricityHandler, theTime, 0f);
		}
		else if(theAbility == AbilityType.Turret){
			var theTime = 4f;
			var theSpeedMultiplier = 4f;
			
			SetupFeedbackText("Gravity Turret!");
			
			cooldown = 24f * (1f - 0.10f * (gameManager.abilityTurretLevel - 1));
			
			// One enemy is bubbled at once, then repeatedly over 4 s with a step argument of 1/4 =
			// 0.25.
			BubbleRandomEnemy();
			SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			
			Util2.ScheduleForDuration(() => {
					BubbleRandomEnemy();
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			}, theTime, 1/theSpeedMultiplier);
		}
		else if(theAbility == AbilityType.Fan){
			SetupFeedbackText("Typhoon Jet!");
			
			var theTime = 8f;
			var theSpeedMultiplier = 3.5f;
			
			cooldown = 27f * (1f - 0.10f * (gameManager.abilityFanLevel - 1));
			
			isFanOn = true;
			
			SoundSystem.PlayEffect((AudioClip) Resources.Load("Typhoon_01"));
			
			windParticleSystem.Play();
			
			// Slows only enemies already walking. New spawns are slowed in SetupEnemy while
			// isFanOn is set, and the restore after 8 s again skips falling, dead or held ones.
			foreach(var e in enemyArray){
				Enemy _Enemy = e.GetComponent<Enemy>();
				
				if(!_Enemy.falling && !_Enemy.dead && !_Enemy.pickedUp){
					_Enemy.dx *= fanSlowVar;
				}
			}
			
			Util2.ScheduleOnce(() => {
				isFanOn = false;
				windParticleSystem.Stop();
				
				foreach(var e in enemyArray){
					Enemy _Enemy = e.GetComponent<Enemy>();
					
					if(!_Enemy.falling && !_Enemy.dead && !_Enemy.pickedUp){
						_Enemy.dx /= fanSlowVar;
					}
				}
				
			}, theTime);
			
			GustRandomEnemy();
			Util2.ScheduleForDuration(GustRandomEnemy, theTime, 1/theSpeedMultiplier);
		}
		else if(theAbility == AbilityType.Glue){
			SetupFeedbackText("Emergency Repair!");
			
			var theTime = 1.15f;
			
			SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			
			// Spreads 66% of maxHp over 1.15 s; with maxHp 100, that is about 57.4 hp per second.
			// GlueHandler adds it per frame.
			glueHealthPerSecond = 0.66f * maxHp / theTime;
			
			Util2.ScheduleForDuration(GlueHandler, theTime, 0f);
			
			cooldown = 30f * (1f - 0.10f * (gameManager.abilityGlueLevel - 1));
		}
		else if(theAbility == AbilityType.Catapult){
			var theTime = 5.5f;
			var theSpeedMultiplier = 7f;
			
			SetupFeedbackText("Stick Barrage!");
			
			cooldown = 33f * (1f - 0.10f * (gameManager.abilityCatapultLevel - 1));
			
			SetupCatapultShot();
			Util2.ScheduleForDuration(SetupCatapultShot, theTime, 1/theSpeedMultiplier);
		}
		else if(theAbility == AbilityType.Fist){
			var theTime = 3.5f;
			var theSpeedMultiplier = 2.7f;
			
			SetupFeedbackText("Fist Of God!");
			
			cooldown = 36f * (1f - 0.10f * (gameManager.abilityFistLevel - 1));
			
			SetupFist();
			Util2.ScheduleForDuration(SetupFist, theTime, 1/theSpeedMultiplier);
		}
		else if(theAbility == AbilityType.Doom){
			SetupFeedbackText("Doom Machine!");
			
			cooldown = 39f * (1f - 0.10f * (gameManager.abilityDoomLevel - 1));
			
			var theTime = 6.5f;
			
			DoomAllEnemies();
			SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			
			// Sweeps at once, then again over 6.5 s with a step argument of 6.5 / 3 ≈ 2.17.
			Util2.ScheduleForDuration(() => {
					DoomAllEnemies();
					
					SetupFeedbackText("Doom Machine!");
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			}, theTime, theTime/3);
			
			// Spawning stops from about 4.83 s to 5.73 s after activation, using 2/3 of 6.5 plus
			// offsets.
			Util2.ScheduleOnce(() => {
				noSpawn = true;
			}, (2f * theTime/3) + 0.4f + 0.1f);
			
			Util2.ScheduleOnce(() => {
				noSpawn = false;
			}, (2f * theTime/3) + 0.4f + 1f);
		}
		else if(theAbility == AbilityType.Blackhole){
			SetupFeedbackText("Black Hole!");
			
			cooldown = 42f * (1f - 0.10f * (gameManager.abilityBlackholeLevel - 1));
			
			var theTime = 7.5f;
			var bubbleTimeVar = 2.5f;
			
			// Two bubble runs start at once and repeat over 7.5 s with a step argument of 7.5 /
			// 2.5 = 3.
			BubbleAllEnemies();
			BubbleAllEnemies();
			
			SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			
			Util2.ScheduleForDuration(() => {
					BubbleAllEnemies();
					BubbleAllEnemies();
					
					SetupFeedbackText("Black Hole!");
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Shotgun"));
			}, theTime, theTime/bubbleTimeVar);
		}
		
		abilityCooldownDict[theAbility] = cooldown;
	}
	
	/// <summary>
	/// Picks the leftmost walking enemy that is more than 50 from the right edge and not already
	/// gusted. It pushes that enemy right over 0.42 s: 40% of the time by 21 and then kills it
	/// outside the blender, otherwise by 30 and then clears isGusted.
	/// </summary>
	private void GustRandomEnemy(){
		Enemy theEnemy = null;
		
		var theEnemiesRight = enemyArray.GetRange(0, enemyArray.Count);
		
		theEnemiesRight.Sort(delegate(GameObject a, GameObject b){
			return a.transform.position.x.CompareTo(b.transform.position.x);
		});
		
		foreach(var e in theEnemiesRight){
			Enemy _Enemy = e.GetComponent<Enemy>();
			
			if(!_Enemy.isGusted && !_Enemy.falling && !_Enemy.dead && !_Enemy.pickedUp)
			if(e.transform.position.x < Util2.screenWidth - 50){
				theEnemy = _Enemy;
				break;
			}
		}
		
		if(theEnemy == null){
			return;
		}
		
		theEnemy.isGusted = true;
		
		// An attacking enemy goes back to walking, with its dx recomputed and already slowed by
		// fanSlowVar.
		if(theEnemy.attacking){ //undo attack pose
			theEnemy.attacking = false;
			
			theEnemy.StartNormalAnimation();
			theEnemy.dx = Math2.GetDx(theEnemy.dir, theEnemy.speed) * fanSlowVar;
			theEnemy.transform.position = new Vector3(theEnemy.GetX(), theEnemy.GetY(), theEnemy.GetZ());
		}
		
		var theTime = 0.6f;
		var theDistance = 30;
		
		if(Math2.PercentChance(40)){
			Holoville.HOTween.Core.TweenDelegate.TweenCallback theComplete = delegate(){
				KillMe(theEnemy.gameObject, false, false);
			};
			
			Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
			parms.Prop ("position", new Vector3(theEnemy.transform.position.x + theDistance*0.7f, theEnemy.transform.position.y, theEnemy.transform.position.z)); // concatenate any number of ready-to-use properties
			parms.Ease(Holoville.HOTween.EaseType.Linear);
			parms.OnComplete(theComplete);
			
			HOTween.To( theEnemy.transform, theTime*0.7f, parms );
		}
		else{
			Holoville.HOTween.Core.TweenDelegate.TweenCallback theComplete = delegate(){
				theEnemy.isGusted = false;
			};
			
			Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
			parms.Prop ("position", new Vector3(theEnemy.transform.position.x + theDistance, theEnemy.transform.position.y, theEnemy.transform.position.z)); // concatenate any number of ready-to-use properties
			parms.Ease(Holoville.HOTween.EaseType.Linear);
			parms.OnComplete(theComplete);
			
			HOTween.To( theEnemy.transform, theTime*0.7f, parms );
		}
		
	}//GustRandomEnemy
	
	/// <summary>
	/// Runs during Electricity. It kills non-invincible melee enemies within attackRange + 5 of
	/// Constants.attackWallX, iterating a snapshot of enemyArray.
	/// </summary>
	private void ElectricityHandler(){
		foreach(var e in enemyArray.GetRange(0, enemyArray.Count)){
			Enemy _Enemy = e.GetComponent<Enemy>();
		
			if(!_Enemy.falling && !_Enemy.dead && !_Enemy.invincible && !_Enemy.pickedUp && _Enemy.isMelee){
				if(e.transform.position.x < Constants.attackWallX + _Enemy.attackRange + 5){
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Electricity_zap"),0.75f);
					KillMe(e.gameObject, false, false);
				}
			}
		}//foreach
	
	}//ElectricityHandler
	
	private void GlueHandler(){
		var dt = Time.deltaTime;
		theHp += glueHealthPerSecond * dt;
		
		if(theHp > maxHp){
			theHp = maxHp;
			healMe = false;
		}
	}
	
	private void BlowUpBomb(){
		BlowUpBombPercentage(85f);
	}
	
	/// <summary>
	/// Rolls the percentage for each visible enemy, then shows a screen flash that is destroyed
	/// after 1/30 s.
	/// </summary>
	private void BlowUpBombPercentage(float percent){
		KillAllEnemiesPercentage(percent);
		
		var theFlash = (GameObject) Instantiate(Resources.Load("ScreenFlash"));
		theFlash.transform.position = new Vector3(theFlash.transform.position.x, theFlash.transform.position.y, uiMapZ);
		
		Util2.ScheduleOnce(() => {Destroy(theFlash);}, (float)1/30);
	
	}//BlowUpBomb
	
	private void KillAllEnemiesPercentage(float percentage){
		foreach(var e in enemyArray.GetRange(0, enemyArray.Count)){
			Enemy _Enemy = e.GetComponent<Enemy>();
		
			if(Math2.Random()*100 <= percentage && !_Enemy.falling && !_Enemy.pickedUp && !_Enemy.dead){
				// Counts only enemies whose left edge is left of the screen's right edge.
				if(_Enemy.transform.position.x - Util2.SpriteWidth(_Enemy)/2 < Util2.screenWidth){
					KillMe(e, false, false);
				}
			}
		}//foreach
	}//KillAllEnemies
	
	private void KillAllGroundEnemies(){
		foreach(var e in enemyArray.GetRange(0, enemyArray.Count)){
			Enemy _Enemy = e.GetComponent<Enemy>();
		
			if(!_Enemy.falling && !_Enemy.pickedUp && !_Enemy.dead){
				// Ground enemies are those with groundOffset of 30 or less, matching the BACK STOP
				// threshold in TouchMoved.
				if(_Enemy.transform.position.x - Util2.SpriteWidth(_Enemy)/2 < Util2.screenWidth+10 && _Enemy.groundOffset <= 30){
					KillMe(e, false, false);
				}
			}
		}//foreach
	}//KillAllEnemies
	
	/// <summary>
	/// Drops an EnemyHammer from the top at a random x between 94 and the screen width. It counts
	/// as spawned, cannot be grabbed or bubbled, and isCatapulted changes how KillMe applies its
	/// splash and excludes it from fist hits. It is not parented to generatedMap.
	/// </summary>
	private void SetupCatapultShot(){
		enemySpawned += 1;
		
		var enemy = (GameObject) Instantiate(Resources.Load("EnemyHammer"));
		
		var _Enemy = enemy.GetComponent<Enemy>();
		_Enemy.pickupImmune = true;
		_Enemy.isCatapulted = true;
		
		enemyArray.Add(_Enemy.gameObject);
		
		var catapultX = Math2.NumberBetween(94f, Util2.screenWidth);
		
		_Enemy.transform.position = new Vector3(catapultX, Util2.screenHeight, enemyMapZ);
		
		_Enemy.falling = true;		
	}//SetupCatapultShot
	
	private void SetupFist(){
		Enemy theEnemy = null;
		
		//find last enemy spot priority
		var theEnemies = enemyArray.GetRange(0, enemyArray.Count);
		theEnemies.Shuffle();
		
		// Takes the first enemy in enemyArray order that is not falling, dead or held.
		foreach(var e in enemyArray){
			Enemy _Enemy = e.GetComponent<Enemy>();
			
			if(!_Enemy.falling && !_Enemy.dead && !_Enemy.pickedUp){
				theEnemy = _Enemy;
				break;
			}
		}
		
		if(theEnemy == null){
			return;
		}
		
		// The fist is spawned from the Fx pool at the top edge above the target, with x held at or
		// below screenWidth - 50.
		var theFist = PoolManager.Pools["Fx"].Spawn(Resources.Load("GodFist"));
		theFist.transform.position = new Vector3(theEnemy.transform.position.x, Util2.screenHeight, lightningMapZ);
		
		if(theFist.transform.position.x > Util2.screenWidth - 50){
			theFist.transform.position = new Vector3(Util2.screenWidth - 50, theFist.transform.position.y, theFist.transform.position.z);
		}
		
		// On impact it plays the hit sound; 1/20 s later the rename to GodFist_Dead makes
		// FistHandler stop killing with it.
		Holoville.HOTween.Core.TweenDelegate.TweenCallback theCompletedown = delegate(){
			SoundSystem.PlayEffect((AudioClip) Resources.Load("GroundHit"), 2f);
			Util2.ScheduleOnce(() => {
				theFist.name = "GodFist_Dead";
			}, (float)1/20);
		};
		
		// On return the fist leaves fistArray and the pool, and its name is restored so the pooled
		// object hits again when reused.
		Holoville.HOTween.Core.TweenDelegate.TweenCallback theCompleteup = delegate(){
			fistArray.Remove(theFist);
			PoolManager.Pools["Fx"].Despawn(theFist);
			theFist.name = "GodFist";
		};
		
		Holoville.HOTween.TweenParms parmsdown = new Holoville.HOTween.TweenParms();
		parmsdown.Prop("position", new Vector3(theFist.transform.position.x, 20, theFist.transform.position.z));
		parmsdown.OnComplete(theCompletedown);
		parmsdown.Ease(Holoville.HOTween.EaseType.EaseInQuad);
		
		var downtime = 0.25f;
		
		Holoville.HOTween.TweenParms parmsup = new Holoville.HOTween.TweenParms();
		parmsup.Prop("position", new Vector3(theFist.transform.position.x, Util2.screenHeight, theFist.transform.position.z));
		parmsup.OnComplete(theCompleteup);
		parmsup.Ease(Holoville.HOTween.EaseType.EaseInOutCubic);
		parmsup.Delay(downtime);
		
		// Down to y 20 in 0.25 s. The up tween waits the same 0.25 s, then takes 0.504 s, so the
		// whole cycle is 0.754 s.
		HOTween.To(theFist.transform, 0.25f, parmsdown);
		HOTween.To(theFist.transform, 0.754f - downtime, parmsup);
		
		fistArray.Add(theFist);
	}
	
	/// <summary>
	/// For each fist not yet renamed, kills enemies whose top-centre point lies in a box from 15
	/// left of the fist's sprite to 15 right of it, running 100 up from fist y + 25. A fist at x
	/// 200 with width 60 covers x 155 to 245. Catapulted and held enemies are skipped.
	/// </summary>
	private void FistHandler(float dt){
		foreach(var fist in fistArray){
			foreach(var e in enemyArray.GetRange(0, enemyArray.Count)){
				Enemy _Enemy = e.GetComponent<Enemy>();
				
				var fistHitArea = new Rect(fist.transform.position.x - Util2.SpriteWidth(fist)/2 - 15, fist.transform.position.y + 25, Util2.SpriteWidth(fist) + 30, 100);
				
				if(fist.name != "GodFist_Dead")
				if(!_Enemy.isCatapulted && !_Enemy.pickedUp){
					if(fistHitArea.Contains(new Vector2(_Enemy.transform.position.x, _Enemy.transform.position.y + Util2.SpriteHeight(_Enemy)))){
						KillMe(e, false, false);
					}
				}
			
			}//foreach
		}
	}
	
	/// <summary>
	/// Sweeps left to right: every 0.05 s a kill line moves 50 further, and each step kills enemies
	/// left of it. On a 480-wide screen, the steps run from x 50 to 550, eleven steps over 0.5 s.
	/// </summary>
	private void DoomAllEnemies(){
		var timer = 0f;
		var spacer = 0.05f;
		
		for(float theX = 50; theX <= Util2.screenWidth + 80; theX += 50){
			// The C# for-loop variable is shared across iterations, so each callback needs its own
			// copy of x and delay or all would see the final values.
			var theXVar = theX;
			var timeVar = timer;
			
			Util2.scheduleOnceWithDuplicates(() => {
				foreach(var e in enemyArray.GetRange(0, enemyArray.Count)){
					Enemy _Enemy = e.GetComponent<Enemy>();
				
					if(_Enemy.transform.position.x < theXVar && !_Enemy.falling && !_Enemy.dead && !_Enemy.pickedUp){
						KillMe(e, false, false);
					}
				}//foreach
			}, timeVar);
			
			timer += spacer;
		}
	}
	
	private void DoomHandler(){
		var dt = Time.deltaTime;
		
		// Per-frame chance is rate * dt with rate 0.08 * level^0.7; level 2 gives about 0.13 per
		// second.
		var theAbilityChance = 0.08f * (float)Math.Pow(GameManager.SharedManager().abilityDoomLevel, 0.7f);
			
		if(theAbilityChance * dt > Math2.Random() && enemyArray.Count > 0){
			DoomAllEnemies();
		}
	}
	
	private void TurretHandler(){
		var dt = Time.deltaTime;
		
		var theAbilityChance = 0.2f * (float)Math.Pow(GameManager.SharedManager().abilityTurretLevel, 0.7f);
			
		if(theAbilityChance * dt > Math2.Random() && enemyArray.Count > 0){
			BubbleRandomEnemy();
		}
	}
	
	/// <summary>
	/// Bubbles random enemies over 0.5 s with a step argument of 0.01.
	/// </summary>
	private void BubbleAllEnemies(){
		Util2.ScheduleForDuration(() => {
			BubbleRandomEnemy();
		}, 0.5f, 0.01f);
	}
	
	/// <summary>
	/// Bubbles one random enemy that is on screen, grabbable and free, taken from a shuffled
	/// snapshot; it does nothing if none qualify.
	/// </summary>
	private void BubbleRandomEnemy(){
		List<GameObject> enemiesShuffled = enemyArray.GetRange(0, enemyArray.Count);
		
		enemiesShuffled.Shuffle();
		
		foreach(var obj in enemiesShuffled){
			var e  = obj.GetComponent<Enemy>();
			
			if(!e.falling && !e.pickedUp && !e.dead){
				if(e.transform.position.x < Util2.screenWidth - 10 && !e.pickupImmune){
					BubbleMe(e);
					return;
				}
			}
		}//foreach
	}//BubbleRandomEnemy
	
	/// <summary>
	/// Throws the enemy on a ballistic arc toward a point near x 71, y 202. With gravity a = 1 per
	/// tick at 30 ticks per second, the launch dy = sqrt(2a(end - y)) makes the arc peak near y
	/// 265. The quadratic then gives the time to reach y 202, which sets dx. Both are stored per
	/// second, times 30.
	/// </summary>
	private void BubbleMe(Enemy theEnemy){
		HOTween.Kill(theEnemy.transform);
		theEnemy.falling = true;
		theEnemy.autoPickedUp = true;
		theEnemy.StartNormalAnimation();
		
		Vector2 bubbleGoalVector = new Vector2(71, 215 - 13);
		float end = 265f + Math2.NumberBetween(-5f, 5);
		float a = 1f; //gravity
		
		float A = theEnemy.transform.position.y;
		float dy = (float) Math.Pow(2 * a * (end - A), 0.5f);
		// An enemy already above the peak gives a negative root and NaN, so it launches with dy 0.
		if(float.IsNaN(dy)){
			dy  = 0;
		}
		float B = bubbleGoalVector.y;
		float tickMod = 30;
		// Example: from y 100, dy = sqrt(330) ≈ 18.17 and sqrt(330 + 2 * (100 - 202)) ≈ 11.22, so
		// t ≈ 29.39 / 30 ≈ 0.98 s. From x 300 with a random offset of -50, dx ≈ -279 / 0.98 / 30 ≈
		// -9.5 per tick.
		float t = (-dy - (float) Math.Pow(Math.Pow(dy, 2) - 4 * (0.5f*-a) * (A-B), 0.5f))/(-a) / tickMod;
		
		float distance = bubbleGoalVector.x + Math2.NumberBetween(-120, 5) - theEnemy.transform.position.x;
		float dx = (distance)/t/tickMod;
		
		theEnemy.dy = dy*30;
		theEnemy.dx = dx*30;
	}//bubbleMe
	
	/// <summary>
	/// Returns the first enemy in list order whose mid-height point is within 55 of the touch and
	/// that is neither dead nor immune to pickup, or null.
	/// </summary>
	private GameObject SelectEnemyForPoint(Vector2 touchPoint){
		foreach(var obj in enemyArray){
			var e = obj.GetComponent<Enemy>();
			
			// This is the full sprite height; halving it below aims at the enemy's vertical
			// middle.
			var enemyTopY = e.GetComponent<tk2dSprite>().GetBounds().size.y;
			var enemyPoint = new Vector2(e.transform.position.x, e.transform.position.y + enemyTopY/2);
			
			if(Vector2.Distance(enemyPoint, touchPoint) < 55 && !e.dead){
				if(!e.pickupImmune){
					return obj;
				}
			}
		}//foreach
		return null;
	}
	
	private void TouchBegan(_Touch touch){
		var touchPoint = touch.position;
		
		var theEnemy = SelectEnemyForPoint(touchPoint);
		
		// Every touch is logged, even one that grabs nothing.
		GA.API.Design.NewEvent("PlaySceneTouch", touchPoint.x, touchPoint.y, uiMapZ);
		
		if(theEnemy == null){
			return;
		}
		
		var _Enemy = theEnemy.GetComponent<Enemy>();
		
		if(!_Enemy.dead){
			// Stops any gust tween and clears falling and attacking, so only the drag moves the
			// enemy.
			HOTween.Kill(_Enemy.transform);
			_Enemy.pickedUp = true;
			_Enemy.autoPickedUp = false;
			_Enemy.falling = false;
			_Enemy.attacking = false;
			
			_Enemy.StartNormalAnimation();
			
			// Dictionary.Add throws if this fingerId already has an entry, so each finger's
			// entries must be removed before it grabs again.
			touchEnemyDictionary.Add(touch.fingerId, theEnemy);
			
			_Enemy.transform.position = new Vector3(touchPoint.x, touchPoint.y-Util2.SpriteHeight(_Enemy)/2, _Enemy.transform.position.z);
		}else{
			return;
		}
		
		NSTimeArray<Vector2> theArr = new NSTimeArray<Vector2>();
		theArr.Add(touchPoint);
		
		touchListDictionary.Add(touch.fingerId, theArr);
		
	}//TouchBegan
	
	/// <summary>
	/// Turns the last part of the drag into a throw velocity. It compares the current point with
	/// the one recorded 0.08 s earlier, or with the first point if the drag was shorter, damped by
	/// 0.8.
	/// </summary>
	private void TouchEnded(_Touch touch){
		if(!touchEnemyDictionary.ContainsKey(touch.fingerId)){
			return;
		}
		
		var touchPoint = touch.position;
		
		var theEnemy = touchEnemyDictionary[touch.fingerId];
		 
		if(touchEnemyDictionary[touch.fingerId] == null){
			touchListDictionary.Remove(touch.fingerId);
			touchEnemyDictionary.Remove(touch.fingerId);
			
			return;
		}
		
		var _Enemy = theEnemy.GetComponent<Enemy>();
		
		_Enemy.transform.position = new Vector3(touchPoint.x, touchPoint.y - Util2.SpriteHeight(_Enemy)/2, _Enemy.transform.position.z);
		
		NSTimeArray<Vector2> theTouchList = touchListDictionary[touch.fingerId];
		
		touchListDictionary.Remove(touch.fingerId);
		touchEnemyDictionary.Remove(touch.fingerId);
		
		var pointSpeed = 0f;
		Vector2 startTouchPoint;
		
		if(theTouchList.timeLength.TotalSeconds >= 0.08f){
			startTouchPoint = theTouchList.ObjectAtSecondsAgo(0.08f);
			
			// The subtraction from Now is negative, so the minus gives 0.08 divided by the seconds
			// elapsed; a point recorded 0.1 s ago gives pointSpeed 0.8.
			pointSpeed = -0.08f/(float)theTouchList.DateForObject(startTouchPoint).Subtract(DateTime.Now).TotalSeconds;
		}else{
			startTouchPoint = theTouchList[0];
			
			pointSpeed = -0.08f/(float)theTouchList.DateForObject(startTouchPoint).Subtract(DateTime.Now).TotalSeconds;
			pointSpeed *= 0.8f;
		}
		
		if(_Enemy != null){
			tutorialPanel1.RetractMe();
		}
		
		_Enemy.falling = true;
		_Enemy.pickedUp = false;
		
		float speedDyVar = (touchPoint.y - startTouchPoint.y) * pointSpeed;
		
		float speedDxVar = (touchPoint.x - startTouchPoint.x) * pointSpeed;
		
		//velocity
		_Enemy.dy = (float)Math.Pow(Math.Abs(speedDyVar), 0.5) * 77f * Math.Abs(speedDyVar + 0.1f)/(speedDyVar + 0.1f);
		
		// Horizontal uses exponent 0.45, then is scaled by the screen-width multiplier used for
		// enemy speed.
		_Enemy.dx = (float)Math.Pow(Math.Abs(speedDxVar), 0.45) * 77f * Math.Abs(speedDxVar + 0.1f)/(speedDxVar + 0.1f);
		_Enemy.dx *= Util2.ScreenWidthDiffMultiplier(Util2.iPhone4LandscapeResolution.x-93);
	}//TouchEnded
	
	/// <summary>
	/// Moves the held enemy with the finger. Dragging it downward below the ground line minus 15
	/// slams it: it is pinned to that line and killed with splash damage, and the finger's entries
	/// are removed.
	/// </summary>
	private void TouchMoved(_Touch touch){
		if(!touchEnemyDictionary.ContainsKey(touch.fingerId)){
			return;
		}
		
		var touchPoint = touch.position;
		
		GameObject theEnemy = touchEnemyDictionary[touch.fingerId];
		
		if(theEnemy == null){
			touchListDictionary.Remove(touch.fingerId);
			touchEnemyDictionary.Remove(touch.fingerId);
			
			return;
		}
		
		var _Enemy = theEnemy.GetComponent<Enemy>();
		_Enemy.transform.position = new Vector3(touchPoint.x, touchPoint.y-Util2.SpriteHeight(_Enemy)/2, _Enemy.transform.position.z);
	
		NSTimeArray<Vector2> theTouchList = touchListDictionary[touch.fingerId];
		
		var previousPoint = theTouchList[theTouchList.Count - 1];
		
		float groundOffsetVar;
		
		// Enemies with groundOffset above 30 use the base ground line for the slam test.
		if(_Enemy.groundOffset > 30){ //BACK STOP
			groundOffsetVar = 0;
		}else{
			groundOffsetVar = _Enemy.groundOffset;
		}
		
		if(_Enemy && !_Enemy.blenderInside){
			if(_Enemy.transform.position.y < groundOffsetVar + Constants.groundLevel - 15 && !_Enemy.dead && touchPoint.y - previousPoint.y < 0){
				_Enemy.transform.position = new Vector3(_Enemy.transform.position.x, groundOffsetVar + Constants.groundLevel - 15, _Enemy.transform.position.z);
				
				// A zero-time update refreshes the enemy at the pinned position before KillMe
				// reads it for blood and splash.
				_Enemy.HandleEnterFrame(0);
				KillMe(theEnemy, false, true);
				touchListDictionary.Remove(touch.fingerId);
				touchEnemyDictionary.Remove(touch.fingerId);
				return;
			}
		}
		
		touchListDictionary[touch.fingerId].Add(touchPoint);
	}//TouchMoved
	
	// MAP TRANSFORMATION
	public void MoveToUnderMap(GameObject obj){
		obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, underMapZ);
	}
	
	// CLOUD MOVEMENT
	private void MoveClouds(float dt){
		for(int i = 0; i < cloudArray.Count; i++){
			GameObject obj = cloudArray[i];
			Cloud theCloud = obj.GetComponent<Cloud>();
			theCloud.HandleEnterFrame(dt);
		}
	}
	
	// ENEMY MOVEMENT
	private void MoveEnemies(float dt){
		for(int i = 0; i < enemyArray.Count; i ++){
			GameObject obj = enemyArray[i];
			Enemy theEnemy = obj.GetComponent<Enemy>();
			theEnemy.HandleEnterFrame(dt);
		}
		
		for(int i = enemyArray.Count - 1; i >= 0; i --){
			Enemy theEnemy = enemyArray[i].GetComponent<Enemy>();
			if(theEnemy.deleteMe){
				enemyArray.RemoveAt(i);
			}
		}
		
	}//MoveEnemies
	
	// PARTICLE MOVEMENT
	private void MoveParticles(float dt){
		for(int i = 0; i < particleArray.Count; i++){
			GameObject obj = particleArray[i];
			Particle theParticle = obj.GetComponent<Particle>();
			theParticle.HandleEnterFrame(dt);
		}
		
		// After Remove, i steps back so the item that moved into this index is not skipped.
		for(int i = 0; i < particleArray.Count; i++){
			GameObject obj = particleArray[i];
			Particle theParticle = obj.GetComponent<Particle>();
			
			if(theParticle.dead){
				PoolManager.Pools["Fx"].Despawn(obj);
				particleArray.Remove(obj);
				i--;
			}
		}
		
	}//MoveParticles
	
	// BLENDER DRAINING
	private void MoveBlenderBlood(float dt){
		if(isBlenderDraining){
			if(blenderDrainRatio > 0){
				blenderDrainRatio -= 0.45f*dt;
				
				if(blenderDrainRatio < 0){
					blenderDrainRatio = 0;
					
					Util2.ScheduleOnce(SetupBonusOverlay, 0.2f);
				}
				
			}
		}
	
		var interValue = (float)(enemyKilled) / (float)(enemyWaveTotal) + 0.12f;
		
		if(interValue > (1f + 0.12f)){
			interValue = (1f + 0.12f); // so the blood does not reverse at the end
		}
		
		if(interValue == 0.12f){
			interValue = 0f;
		}
		
		// Example: 3 of 5 killed gives 0.72, and floor(67 + 120.9 * 0.72) = 154, so the top sits
		// at y 155.44 and the bottom at y 156.44.
		var interValueModded = Math.Min(interValue, blenderDrainRatio);
		
		var blenderBloodTopY = 0.72f + (float)Math.Floor(67 + 120.9f * interValueModded);
		
		theBlenderBloodTop.transform.position 		= new Vector3(theBlenderBloodTop.transform.position.x, 		blenderBloodTopY + 0.72f, 	theBlenderBloodTop.transform.position.z);
		theBlenderBloodBottom.transform.position 	= new Vector3(theBlenderBloodTop.transform.position.x, 		blenderBloodTopY + 1.72f, 	theBlenderBloodBottom.transform.position.z);
	}
	
	private void DrainMe(){
		isBlenderDraining = true;
	}
	
	private void SpawnEnemies(float dt){
		// After 90% of the kill total, spawn rates triple.
		if(enemyKilled > enemyWaveTotal * 0.9f && !waveBoosted){
			waveBoosted = true;
			enemySpawnedPerSecond *= 3;
			enemyBurstPerSecond *= 3;
		}
		
		// The wave ends only when the total is blended and no spawned enemy is left unaccounted
		// for; draining starts 0.5 s later.
		if(!waveOver && enemyKilled >= enemyWaveTotal && enemySpawned == enemyKilled){
			waveOver = true;
			
			Util2.ScheduleOnce(DrainMe, 0.5f);
		}
		
		if(!noSpawn)
		if(!waveOver && enemySpawnedPerSecond*dt > Math2.Random() && enemySpawned < enemyWaveTotal){
			SetupEnemy(EnemyType.EnemyTypeRandom);
		}
		
		if(!noSpawn)
		if(!waveOver && enemyBurstPerSecond*dt > Math2.Random() && enemySpawned < enemyWaveTotal){
			CreateEnemyBurst(Math2.IntegerBetween(1, enemyBurstQuantity));
		}
		
		// When the field has no live enemy left, one spawns at once so a wave never stalls while
		// its total is unmet.
		if(!noSpawn)
		if(!waveOver && enemyKilled == enemySpawned && enemySpawned < enemyWaveTotal){
			SetupEnemy(EnemyType.EnemyTypeRandom);
		}
		
	}//SpawnEnemies
	
	/// <summary>
	/// A single unlocked type is used for the whole burst. The first enemy appears now and the rest
	/// over (q - 1) * 0.15 s; q = 3 gives 0.3 s with a step of 0.15. Later ones are skipped if the
	/// wave has ended.
	/// </summary>
	private void CreateEnemyBurst(int quantity){
		Debug.Log("Enemy Burst - quantity: " + quantity);
		
		var waveTypeIndex = Math2.IntegerBetween(0, enemyUnlockArray.Count - 1);
		var waveType = enemyUnlockArray[waveTypeIndex];
		
		var timeQuantity = (quantity - 1) * 0.15f;
		
		SetupEnemy(waveType);
		if(quantity > 1){
			Util2.ScheduleForDuration(() => {
				if(!waveOver){
					SetupEnemy(waveType);
				}
			}, timeQuantity, timeQuantity/(quantity - 1));
		}
	}//CreateEnemyBurst
	
	/// <summary>
	/// Counts the spawn before creating it. A type other than EnemyTypeRandom overrides the random
	/// pick.
	/// </summary>
	private void SetupEnemy(EnemyType typeVar = EnemyType.EnemyTypeRandom){		
		enemySpawned += 1;
		
		var randomTypeIndex = Math2.IntegerBetween(0, enemyUnlockArray.Count - 1);
		var randomType = enemyUnlockArray[randomTypeIndex];
		
		if(typeVar != EnemyType.EnemyTypeRandom){
			randomType = typeVar;
		}
		
		if(randomType == EnemyType.EnemyHammerBig){
			// EnemyHammerBig is rerolled 65% of the time, or whenever 3 or fewer spawns remain.
			// EnemyHammer is always unlocked, so the loop has other types to land on.
			if(Math2.PercentChance(65) || enemyWaveTotal - enemySpawned <= 3){
				while(randomType == EnemyType.EnemyHammerBig){
					randomTypeIndex = Math2.IntegerBetween(0, enemyUnlockArray.Count - 1);
					randomType = enemyUnlockArray[randomTypeIndex];
				}
			}
		}
		
		var enemy = (GameObject) Instantiate(Resources.Load(randomType.ToString()));
		enemy.transform.parent = generatedMap.transform;
		
		var _Enemy = enemy.GetComponent<Enemy>();
		
		// The reward becomes (base + 2) * 12; a base of 3 pays 60.
		_Enemy.moneyVar += 2;
		_Enemy.moneyVar *= 12;
		
		// A random 0 to 30 lane offset; values above 30 count as the back row in TouchMoved,
		// KillMe and KillAllGroundEnemies.
		_Enemy.groundOffset += Math2.NumberBetween(0f, 30f);
		
		_Enemy.dir = -90;
	
		var size =  enemy.GetComponent<tk2dSprite>().GetBounds().size;
		var enemyRadius = Math.Abs(size.x);
		// Starts one sprite width past the right edge, at ground level plus its lane offset.
		enemy.transform.position = new Vector3(Util2.screenWidth+enemyRadius, _Enemy.groundOffset + Constants.groundLevel, enemyMapZ);
		
		if(!_Enemy.isMelee){
			_Enemy.attackRange *= Util2.ScreenWidthDiffMultiplier(Util2.iPhone4LandscapeResolution.x - 95);
		}
		
		_Enemy.speed = _Enemy.initialSpeed * enemySpeedMultiplier * Util2.ScreenWidthDiffMultiplier(Util2.iPhone4LandscapeResolution.x - 93);
		_Enemy.damage *= enemyDamageMultiplier;
		
		_Enemy.dx = Math2.GetDx(_Enemy.dir, _Enemy.speed);
		
		if(isFanOn){
			_Enemy.dx *= fanSlowVar; 
		}
		
		_Enemy.dy = Math2.GetDy(_Enemy.dir, _Enemy.speed);
		
		enemyArray.Add(enemy);
		// Adds 1% of y to z, so an enemy at y 100 ends up at z -289.
		enemy.transform.position = new Vector3(enemy.transform.position.x, enemy.transform.position.y, enemy.transform.position.z + enemy.transform.position.y * 0.01f);
	}//SetupEnemy
	
	/// <summary>
	/// Damage is ignored during Electricity and during the start-of-wave refill. A zero or negative
	/// value changes hp without making the face angry. The angry face clears 0.8 s after the latest
	/// hit.
	/// </summary>
	public void DamageMe(float theDamage){
		if(isElectricityOn || healMe){
			return;
		}
		
		theHp -= theDamage;
		
		if(theDamage > 0)
		{
			underAttack = true;
			if(!underHappy){
				theBlenderFace.GoToAngryFace();
			}
			
			Util2.Unschedule(AngryClear);
			Util2.ScheduleOnce(AngryClear, 0.8f);
		}
	}
	
	private void AngryClear(){
		underAttack = false;
		
		if(!underHappy){
			// At or below 30% of maxHp, the resting face is sad.
			if(theHp/maxHp <= 0.3){
				theBlenderFace.GoToSadFace();
			}
			else{
				theBlenderFace.GoToNormalFace();
			}
		}
	}
	
	private void HappyClear(){
		underHappy = false;
		
		if(!underAttack){
			if(theHp/maxHp <= 0.3){
				theBlenderFace.GoToSadFace();
			}
			else{
				theBlenderFace.GoToNormalFace();
			}
		}
		else{
			// A pending AngryClear restores the other faces later.
			theBlenderFace.GoToAngryFace();
		}
	}
	
	/// <summary>
	/// Keeps the happy face up until 1.1 s after the latest blended enemy.
	/// </summary>
	public void EnemyEnterBlender(GameObject theEnemy){
		underHappy = true;
		
		Util2.Unschedule(HappyClear);
		Util2.ScheduleOnce(HappyClear, 1.1f);
		
		theBlenderFace.GoToHappyFace();	
		
		// AddCombo runs before SetupFeedbackText, so its cancelling of feedback timers does not
		// remove the feedback scheduled just below.
		AddCombo();
		
		if(firstTimeFirstShot){
			firstTimeFirstShot = false;
			SetupFeedbackText();
		}
		else if(Math2.PercentChance(20)){
			SetupFeedbackText();
		}
	}
	
	/// <summary>
	/// Blood, sound and score for one kill, plus optional splash. The dead check makes a second
	/// call on the same enemy do nothing.
	/// </summary>
	public void KillMe(GameObject enemyObject, bool isBlended, bool isSplashDamage){
		var theEnemy = enemyObject.GetComponent<Enemy>();
		
		if(theEnemy.dead){
			return;
		}
		
		//spawn blood
		var positionAdjusted = theEnemy.transform.position.ToVector2();
		positionAdjusted = new Vector2(positionAdjusted.x, positionAdjusted.y + 20f);
		
		int bloodSplatterQuantity;
		int bloodParticleQuantity;
		bool hammerBig;
		
		if(theEnemy.tag == "EnemyHammerBig"){
			bloodSplatterQuantity = 9;
			bloodParticleQuantity = 27;
			hammerBig = true;
		}
		else{
			bloodSplatterQuantity = 3;
			bloodParticleQuantity = 12;
			hammerBig = false;
		}
		
		for(int i = 0; i < bloodSplatterQuantity; i++){
			var bloodSplatter = PoolManager.Pools["Fx"].Spawn(Resources.Load("BloodSplatter"));
			
			float theZ;
			
			// Blood from a blended kill goes to underMapZ; other blood goes to fxMapZ.
			if(isBlended){
				theZ = underMapZ;
			}
			else{
				theZ = fxMapZ;
			}
			
			if(hammerBig){
				bloodSplatter.transform.position = new Vector3(positionAdjusted.x + Math2.NumberBetween(-30, 30), positionAdjusted.y, theZ);
			}
			else{
				bloodSplatter.transform.position = new Vector3(positionAdjusted.x + Math2.NumberBetween(-10, 10), positionAdjusted.y, theZ);
			}
		}//for
		
		for(int i = 0; i < bloodParticleQuantity; i++){
			var bloodParticleObject = PoolManager.Pools["Fx"].Spawn(Resources.Load("BloodParticle"));
			
			var bloodParticle = bloodParticleObject.GetComponent<BloodParticle>();
			
			float theZ;
			
			if(isBlended){
				theZ = underMapZ;
			}
			else{
				theZ = fxMapZ;
			}
			
			if(hammerBig){
				bloodParticle.transform.position = new Vector3(positionAdjusted.x + Math2.NumberBetween(-25, 25), positionAdjusted.y, theZ);
			}
			else{
				bloodParticle.transform.position = new Vector3(positionAdjusted.x + Math2.NumberBetween(-5, 5), positionAdjusted.y, theZ);
			}
			
			if(isBlended){
				bloodParticle.blenderInside = true;
				bloodParticle.speed = Math2.NumberBetween(240,620);
				bloodParticle.dir = Math2.NumberBetween(-30, 30);
			}else{
				bloodParticle.blenderInside = false;
				bloodParticle.speed = Math2.NumberBetween(120, 400);
				bloodParticle.dir = Math2.NumberBetween(-30, 30);
			}
			
			bloodParticle.dx = Math2.GetDx(bloodParticle.dir, bloodParticle.speed);
			bloodParticle.dy = Math2.GetDy(bloodParticle.dir, bloodParticle.speed);
			
			particleArray.Add(bloodParticleObject);
		}
		
		if(isBlended){
			
			if(theEnemy.tag == "EnemyCow"){
				if(Math2.PercentChance(50f)){
				SoundSystem.PlayEffect((AudioClip) Resources.Load("Blending_01"), 0.750f);
				}
				else{
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Blending_03"), 0.750f);
				}
			}else{
				if(Math2.PercentChance(33.3f)){
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Blending_01"), 0.750f);
				}
				else if(Math2.PercentChance(50f)){
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Blending_02"), 0.750f);
				}
				else{
					SoundSystem.PlayEffect((AudioClip) Resources.Load("Blending_03"), 0.750f);
				}
			}
			
			// Only blended kills advance the wave and pay money.
			enemyKilled += 1;
			theMoney += theEnemy.moneyVar;
			
			//TUTORIAL 
			if(levelNum == 1){
				tutorialPanel2.RetractMe();
			}
		}
		else{
			if(theEnemy.isBomber && theEnemy.invincible){
				
			}
			else{
				// A kill outside the blender takes the enemy back out of the spawn count, so
				// SpawnEnemies replaces it. Invincible bombers are the exception.
				enemySpawned -= 1;
			}
			
			GameManager.SharedManager().allTimeKilled += 1;
			
			if(theEnemy.tag == "EnemyCow"){
				SoundSystem.PlayEffect((AudioClip) Resources.Load("impact_cow_01"), 3f);
			}
			else{
				if(Math2.PercentChance(33.3f)){
					SoundSystem.PlayEffect((AudioClip) Resources.Load("impact_man_01"), 3f);
				}
				else if(Math2.PercentChance(50f)){
					SoundSystem.PlayEffect((AudioClip) Resources.Load("impact_man_02"), 3f);
				}
				else{
					SoundSystem.PlayEffect((AudioClip) Resources.Load("impact_man_03"), 2.1f);
				}
			}
			
		}
		
		// Splash hits other enemies that are walking. Nested KillMe calls pass false, so splash
		// does not chain.
		if(isSplashDamage){
			float splashRadius = 45;
			
			List<GameObject> theEnemyArray = enemyArray.GetRange(0, enemyArray.Count);
			
			for(int i = 0; i < theEnemyArray.Count; i ++){
				GameObject obj = theEnemyArray[i];
				Enemy enem = obj.GetComponent<Enemy>();
				
				if(enem.invincible){
					continue;
				}
				
				// The radius depends on the victim's tag: 45 for EnemyHammerBig, 35 otherwise.
				if(enem.tag == "EnemyHammerBig"){
					splashRadius = 45;
				}else{
					splashRadius = 35;
				}
				
				
				// A catapulted enemy splashes back-row enemies within 45 in 2D. Otherwise splash
				// hits front-row enemies within the radius on x alone.
				if(theEnemy.isCatapulted && enem.groundOffset > 30){
					if(enem.gameObject != theEnemy.gameObject && !enem.falling && !enem.pickedUp && !enem.dead && Vector2.Distance(enem.transform.position.ToVector2(), theEnemy.transform.position.ToVector2()) < 45) {
						KillMe(obj, false, false);
					}
				}else{
					if(enem != theEnemy && !enem.falling && !enem.pickedUp && !enem.dead){
						if(Math.Abs(enem.transform.position.x - theEnemy.transform.position.x) < splashRadius && enem.groundOffset < 30){
							KillMe(obj, false, false);
							
							// The analytics event is sent only while panel 3 is not yet dead.
							if(!tutorialPanel3.dead){
								GA.API.Design.NewEvent("Finished 3rd Tutorial");
							}
							
							tutorialPanel3.RetractMe();
						}
					}
				}
				
			}//for
			
		}
		
		// dead is set only after splash, so the enemy can still pass the checks above during its
		// own call.
		theEnemy.dead = true;
		RemoveEnemy(theEnemy.gameObject);
		
	}//KillEnemy
	
	/// <summary>
	/// Removal is deferred: MoveEnemies drops flagged objects from enemyArray on its next pass.
	/// </summary>
	public void RemoveEnemy(GameObject theEnemy){
		theEnemy.GetComponent<Enemy>().deleteMe = true;
		theEnemy.SetActive(false);
	}
	
	public void RemoveBomber(GameObject theEnemy){
		theEnemy.GetComponent<Enemy>().deleteMe = true;
		theEnemy.SetActive(false);
	}
}

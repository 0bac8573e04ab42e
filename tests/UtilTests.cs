/*
 * Exercises the Util2 helpers and the extension methods on sprites, UI buttons and lists, plus
 * object pooling and the money overlay's free-money and purchase handlers, on top of the GameTest
 * harness. Most tests build bare GameObjects and check the numbers the helpers return. The button,
 * free-money and purchase tests drive the game through Player, Open and SendMessage, then read the
 * harness log and SaveSystem to confirm side effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovio;
using UnityEngine;
using Xunit;

public class UtilTests : GameTest
{
	[Fact]
	public void ScreenMetricsFollowTheCamera()
	{
		// Before any tk2dCamera exists the width reads 0, so the metrics depend on the camera
		// being present.
		Assert.Equal(0f, Util2.screenWidth);
		new GameObject("Camera").AddComponent<tk2dCamera>();
		Screen.width = 1136;
		Screen.height = 640;
		// At 1136x640 the diff is 1136 - 480 = 656 and the ratio is 1136 / 640 = 1.775.
		Assert.True(Util2.screenWidth == 1136 && Util2.screenHeight == 640 && Util2.screenWidthDiff == 656 && Util2.screenWidthRatio == 1.775f);
		Assert.Equal(1.775f / 1.5f, Util2.screenWidthMultiplier, 4);
		// The expected value is (656 + 240) / 240 = 896 / 240, about 3.733.
		Assert.Equal(896f / 240, Util2.ScreenWidthDiffMultiplier(240), 4);
	}

	[Fact]
	public void PauseArraysAndColliderRect()
	{
		// PauseGame returns true only when it pauses. A second call at scale 0 returns false, and
		// a non-zero scale other than 1 is reset to 1 rather than paused.
		Assert.True(Util2.PauseGame());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Util2.PauseGame());
		Time.timeScale = 0.5f;
		Assert.False(Util2.PauseGame());
		Assert.Equal(1f, Time.timeScale);
		int[] a = { 1, 2 };
		// Two nulls count as equal, and a List can be compared against an array element by
		// element.
		Assert.True(Util2.ArraysEqual(a, a) && Util2.ArraysEqual<int>(null, null) && Util2.ArraysEqual(a, new List<int> { 1, 2 }));
		Assert.False(Util2.ArraysEqual(a, null) || Util2.ArraysEqual(a, new[] { 2, 1 }) || Util2.ArraysEqual(a, new[] { 1, 2, 3 }));
		var box = new GameObject("Box").AddComponent<BoxCollider>();
		box.transform.position = new Vector3(10, 20, 0);
		box.center = new Vector3(2, 4, 0);
		box.size = new Vector3(6, 8, 1);
		// x = 10 + 2 - 6/2 = 9 and y = 20 + 4 - 8/2 = 20, so the rect's x and y are position plus
		// center minus half the size.
		Assert.Equal(new Rect(9, 20, 6, 8), Util2.GetBoxColliderRect(box));
		box.transform.localScale = new Vector3(2, 2, 1);
		// With scale 2, center and size double: x = 10 + 4 - 6 = 8 and y = 20 + 8 - 8 = 20.
		Assert.Equal(new Rect(8, 20, 12, 16), Util2.GetBoxColliderRect(box));
	}

	[Fact]
	public void SpriteSizesIgnoreFlips()
	{
		var s = new GameObject("S").AddComponent<tk2dSprite>();
		s.size = new Vector2(40, 20);
		s.scale = new Vector3(-2, 1, 1);
		// Scale x of -2 still gives 40 * 2 = 80, so the sign of a flip is dropped.
		Assert.True(Util2.SpriteWidth(s) == 80 && s.gameObject.spriteWidth() == 80 && s.spriteWidth() == 80);
		Assert.True(Util2.SpriteHeight(s.gameObject) == 20 && s.gameObject.spriteHeight() == 20 && s.spriteHeight() == 20);
	}

	[Fact]
	public void AllSceneObjectsAreTheLiveRoots()
	{
		Layout.Register();
		var root = new GameObject("Root");
		new GameObject("Child").transform.parent = root.transform;
		new GameObject("Off").SetActive(false);
		new GameObject("Kept").AddComponent<DontDestroyOnLoad>();
		// The child is excluded because only roots are returned, and the inactive and
		// DontDestroyOnLoad objects are left out too.
		Assert.Equal(new[] { "Root" }, Util2.GetAllSceneObjects().Select(g => g.name));
	}

	[Fact]
	public void ShuffleReachesEveryOrder()
	{
		var orders = new HashSet<string>();
		for (int i = 0; i < 300; i++)
		{
			var l = new List<int> { 0, 1, 2 };
			l.Shuffle();
			orders.Add(string.Join("", l));
		}
		// With 300 runs, all six orders of three items are expected to appear. The empty-list call
		// must simply not throw.
		Assert.Equal(6, orders.Count);
		new List<int>().Shuffle();
	}

	/// <summary>
	/// Builds a state object carrying a sprite of type T, so both plain and sliced sprites are
	/// covered.
	/// </summary>
	static GameObject State<T>() where T : tk2dBaseSprite { return new GameObject("State").AddComponent<T>().gameObject; }

	[Fact]
	public void VisibilityOpacityBrightnessAndColour()
	{
		var s = new GameObject("S").AddComponent<tk2dSprite>();
		// A tiny opacity still counts as visible; only SetVisible(false) drives alpha to 0.
		s.SetOpacity(0.01f);
		Assert.True(s.GetVisible());
		s.SetVisible(false);
		Assert.True(!s.GetVisible() && s.GetOpacity() == 0);
		s.color = new Color(1, 0, 0, 0.5f);
		s.SetBrightness(0.3f);
		// Brightness replaces r, g and b with the value and keeps the alpha.
		Assert.Equal(new Color(0.3f, 0.3f, 0.3f, 0.5f), s.color);
		var t = new GameObject("T").AddComponent<tk2dTextMesh>();
		t.SetVisible(false);
		Assert.True(!t.GetVisible() && t.GetOpacity() == 0);
		var ud = new GameObject("UD").AddComponent<tk2dUIUpDownButton>();
		var tg = new GameObject("TG").AddComponent<tk2dUIToggleButton>();
		GameObject[] states = { ud.upStateGO = State<tk2dSprite>(), ud.downStateGO = State<tk2dSlicedSprite>(), tg.onStateGO = State<tk2dSprite>(), tg.offStateGO = State<tk2dSlicedSprite>() };
		Action<Color> all = c => Assert.All(states, g => Assert.Equal(c, g.baseSprite().color));
		ud.SetOpacity(0.4f);
		tg.SetOpacity(0.4f);
		Assert.True(ud.GetOpacity() == 0.4f && tg.GetOpacity() == 0.4f);
		all(new Color(1, 1, 1, 0.4f));
		ud.SetVisible(false);
		tg.SetVisible(false);
		Assert.False(ud.GetVisible());
		all(new Color(1, 1, 1, 0));
		ud.SetVisible(true);
		tg.SetVisible(true);
		Assert.True(ud.GetVisible());
		// Making a hidden button visible again restores alpha 1, not the earlier 0.4.
		all(new Color(1, 1, 1, 1));
		ud.SetColor(new Color(1, 0, 0, 0.5f));
		tg.SetColor(new Color(1, 0, 0, 0.5f));
		all(new Color(1, 0, 0, 0.5f));
		ud.SetBrightness(0.2f);
		tg.SetBrightness(0.2f);
		all(new Color(0.2f, 0.2f, 0.2f, 0.5f));
	}

	[Fact]
	public void DisabledButtonIgnoresTaps()
	{
		Player.Paced = false;
		Open("MenuScene");
		var play = Find("PlayBtn").GetComponent<tk2dUIItem>();
		play.SetEnabled(false);
		Assert.False(play.GetEnabled());
		Player.Run("tap PlayBtn");
		Frames(0.5f);
		// A tap on a disabled item is logged and leaves the scene unchanged.
		Assert.Contains("PlayBtn is disabled", log.ToString());
		Assert.Equal("MenuScene", Engine.Scene);
		play.SetEnabled(true);
		Player.Run("tap PlayBtn");
		Frames(0.5f);
		Assert.NotEqual("MenuScene", Engine.Scene);
		var toggle = new GameObject("Toggle").AddComponent<tk2dUIToggleButton>();
		toggle.gameObject.AddComponent<BoxCollider>();
		toggle.SetEnabled(false);
		Assert.False(toggle.GetEnabled());
	}

	[Fact]
	public void PoolSpawnsAndReusesDespawned()
	{
		Layout.Register();
		var go = new GameObject("Fx");
		// The pool is added while inactive so poolName is set before Unity runs its Awake on
		// activation.
		go.SetActive(false);
		go.AddComponent<SpawnPool>().poolName = "Fx";
		go.SetActive(true);
		var pool = PoolManager.Pools["Fx"];
		var blood = pool.Spawn(Resources.Load("BloodSplatter"));
		Assert.True(blood.name == "BloodSplatter(Clone)" && blood.activeSelf && blood.transform.parent == go.transform);
		pool.Despawn(blood);
		Assert.False(blood.activeSelf);
		// A despawned instance is deactivated and handed back by the next Spawn of the same
		// prefab.
		Assert.Same(blood, pool.Spawn(Resources.Load("BloodSplatter")));
		Assert.True(blood.activeSelf);
	}

	[Fact]
	public void FreeMoneyOncePer22Hours()
	{
		Player.Start();
		var gm = GameManager.SharedManager();
		var overlay = new GameObject("MoneyOverlay");
		overlay.AddComponent<MoneyOverlay>();
		overlay.SendMessage("BuyButton1");
		Assert.Equal(1000f, gm.theMoney);
		Assert.Equal(1000f, SaveSystem.GetFloat("theMoney"));
		Assert.Contains("GA design event: ReceivedFree1000", log.ToString());
		Assert.NotNull(Find("Audio: CashRegister_01"));
		Assert.InRange(TimerSystem.TimeLeftInHour("_freeMoney1000"), 21.99, 22);
		overlay.SendMessage("BuyButton1");
		Assert.Equal(1000f, gm.theMoney);
		// Moving the stored timestamp back by 22 * 3600 seconds makes the free money available
		// again.
		SaveSystem.SetDouble("_freeMoney1000", SaveSystem.GetDouble("_freeMoney1000") - 22 * 3600);
		overlay.SendMessage("BuyButton1");
		Assert.Equal(2000f, gm.theMoney);
	}

	[Fact]
	public void PurchaseCreditsThePackageItNames()
	{
		Player.Start();
		var overlay = new GameObject("MoneyOverlay");
		overlay.AddComponent<MoneyOverlay>();
		var gm = GameManager.SharedManager();
		foreach (var (id, amount) in new[] { ("15000_package1", 15000), ("75000_package2", 75000), ("200000_package", 200000), ("500000_package2", 500000), ("other", 0) })
		{
			float before = gm.theMoney;
			overlay.SendMessage("transactionComplete", id);
			Assert.Equal(before + amount, gm.theMoney);
		}
		Assert.True(gm.isNoAds && SaveSystem.GetBool("isNoAds"));
		// 15000 + 75000 + 200000 + 500000 = 790000; the unknown id adds nothing.
		Assert.Equal(790000f, SaveSystem.GetFloat("theMoney"));
		Assert.Contains("GA business event: 200000_package 20 USD", log.ToString());
	}
}

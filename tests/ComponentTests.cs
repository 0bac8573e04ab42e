/*
 * Checks the game's helper components one at a time. Most tests build objects in code on the stage
 * that Stage sets up; a few go through real scenes with the player's taps and swipes. Off creates
 * objects inactive, so each test can set fields before the component's Awake runs. Setting
 * Application.isPlaying to false switches components to their editor behaviour, where each frame
 * they follow the screen size. Expected positions are worked out from a 568 x 320 screen and the
 * anchors.
 */
using System;
using System.Linq;
using Galrovio;
using UnityEngine;
using Xunit;
using RA = RelativePosition.Anchor;
using ST = ScrollingItems.ScrollType;

public class ComponentTests : GameTest
{
	// Prefabs registered and a 568 x 320 tk2dCamera, as in every scene but InitScene.
	static void Stage()
	{
		Layout.Register();
		new GameObject("Cam").AddComponent<tk2dCamera>();
	}

	// Inactive until the test has set its fields, so Awake sees them.
	static GameObject Off(string name, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static void At(GameObject go, float x, float y, float z = float.NaN)
	{
		var p = go.transform.position;
		Assert.Equal(x, p.x, 2);
		Assert.Equal(y, p.y, 2);
		// Passing NaN for z skips the z check.
		if (!float.IsNaN(z)) Assert.Equal(z, p.z, 2);
	}

	// One finger through the player: down at xs[0], moved through the rest, up; frames unpaced.
	static void Swipe(params int[] xs)
	{
		// Paced is restored even if a step throws.
		bool paced = Player.Paced;
		Player.Paced = false;
		try
		{
			Player.Run("touch " + xs[0] + " 160");
			foreach (int x in xs.Skip(1)) Player.Run("move " + x + " 160");
			Player.Run("release");
		}
		finally { Player.Paced = paced; }
	}

	[Fact]
	public void RelativePositionKeepsEachAnchorTweensAndFollowsResolutionInEditor()
	{
		Stage();
		// Creates one object per anchor, each at (142, 160), in the enum's order, which the tables
		// below follow.
		var all = ((RA[])Enum.GetValues(typeof(RA))).Select(a => {
			var go = Off(a.ToString(), 142, 160);
			var r = go.AddComponent<RelativePosition>();
			r.anchor = a;
			go.SetActive(true);
			return r;
		}).ToArray();
		// x, y measured from the anchor's corner (percent for StagePercentage); the object stays put
		float[][] xy = { new[] { 25f, 50 }, new[] { 142f, 160 }, new[] { -426f, 160 }, new[] { 142f, -160 }, new[] { -426f, -160 } };
		for (int i = 0; i < 5; i++)
		{
			// On 568 x 320, StagePercentage gives 142/568 = 25% and 160/320 = 50%, the right
			// anchors give 142 - 568 = -426, and the upper ones give 160 - 320 = -160.
			Assert.Equal(xy[i][0], all[i].x, 2);
			Assert.Equal(xy[i][1], all[i].y, 2);
			At(all[i].gameObject, 142, 160);
			all[i].tweenX = 10;
			all[i].tweenY = 20;
		}
		// Setting the tweens moves each object at once: 10% of 568 is 56.8 and 20% of 320 is 64;
		// from the right edge 568 + 10 = 578, from the top 320 + 20 = 340.
		float[][] tweened = { new[] { 56.8f, 64 }, new[] { 10f, 20 }, new[] { 578f, 20 }, new[] { 10f, 340 }, new[] { 578f, 340 } };
		for (int i = 0; i < 5; i++) At(all[i].gameObject, tweened[i][0], tweened[i][1]);
		// Outside play mode, the component reapplies its place every frame, so the new screen size
		// moves the objects.
		Application.isPlaying = false;
		Engine.Frame(1 / 60f);
		Screen.width = 1136;
		Screen.height = 640;
		Engine.Frame(1 / 60f);
		// At 1136 x 640, 10% is 113.6 and 20% is 128; the right anchors give 1136 + 10 = 1146 and
		// the top ones 640 + 20 = 660.
		float[][] resized = { new[] { 113.6f, 128 }, new[] { 10f, 20 }, new[] { 1146f, 20 }, new[] { 10f, 660 }, new[] { 1146f, 660 } };
		for (int i = 0; i < 5; i++) At(all[i].gameObject, resized[i][0], resized[i][1]);
		// at the same resolution a moved object keeps its new place, measured again from its corner
		all[4].transform.position = new Vector3(1100, 600, 0);
		Engine.Frame(1 / 60f);
		At(all[4].gameObject, 1100, 600);
		// 1100 - 1136 = -36 and 600 - 640 = -40.
		Assert.Equal(-36, all[4].x, 2);
		Assert.Equal(-40, all[4].y, 2);
		// under a parent away from the origin x and y are local, so the object stays put
		var parent = new GameObject("Parent");
		parent.transform.position = new Vector3(100, 50, 0);
		var child = Off("Child");
		child.transform.parent = parent.transform;
		child.transform.localPosition = new Vector3(42, 60, 0);
		var inParent = child.AddComponent<RelativePosition>();
		inParent.anchor = RA.LowerLeft;
		child.SetActive(true);
		Engine.Frame(1 / 60f);
		Engine.Frame(1 / 60f);
		// Parent (100, 50) plus local (42, 60) gives world (142, 110), while x stays the local 42.
		At(child, 142, 110);
		Assert.Equal(42, inParent.x, 2);
	}

	[Fact]
	public void SlicedSpriteHelperKeepsScreenShareAndMinimumInEditor()
	{
		Stage();
		var go = Off("Panel");
		var sprite = go.AddComponent<tk2dSlicedSprite>();
		sprite.dimensions = new Vector2(284, 32);
		var helper = go.AddComponent<SlicedSpriteHelper>();
		helper.minimumY = 40;
		go.SetActive(true);
		// 284 of 568 is 50% and 32 of 320 is 10%, but the height is raised to minimumY 40.
		Assert.Equal(50, helper.x, 2);
		Assert.Equal(10, helper.y, 2);
		Assert.Equal(new Vector2(284, 40), sprite.dimensions);
		Application.isPlaying = false;
		Screen.width = 1136;
		Screen.height = 640;
		Engine.Frame(1 / 60f);
		// Doubling the screen doubles both sizes: 568 wide, and 10% of 640 = 64 high, which is
		// above the minimum.
		Assert.Equal(new Vector2(568, 64), sprite.dimensions);
		// a size set by hand becomes the new share of the screen
		sprite.dimensions = new Vector2(113.6f, 64);
		Engine.Frame(1 / 60f);
		// 113.6 of 1136 is 10%.
		Assert.Equal(10, helper.x, 2);
		Screen.width = 568;
		Screen.height = 320;
		Engine.Frame(1 / 60f);
		// Back on 568 x 320, 10% of the width is 56.8, and 10% of 320 = 32 is raised to 40.
		Assert.Equal(56.8f, sprite.dimensions.x, 2);
		Assert.Equal(40, sprite.dimensions.y, 2);
		helper.relativeDimensions = false;
		Screen.width = 1136;
		Engine.Frame(1 / 60f);
		// With relativeDimensions off, the width no longer follows the screen.
		Assert.Equal(56.8f, sprite.dimensions.x, 2);
	}

	[Fact]
	public void AttachToSpriteAnchorsToEachSideOfTheSprite()
	{
		Stage();
		var sliced = new GameObject("Sliced").AddComponent<tk2dSlicedSprite>();
		sliced.transform.position = new Vector3(100, 100, 0);
		sliced.dimensions = new Vector2(40, 20);
		sliced.scale = new Vector3(2, 2, 1);
		var go = new GameObject("Badge");
		go.transform.position = new Vector3(0, 0, -5);
		var attach = go.AddComponent<AttachToSprite>();
		attach.targetSprite = sliced;
		attach.xOffset = 1;
		attach.yOffset = 2;
		// a sliced sprite measures by its dimensions (40 x 20), not its scaled bounds
		Application.isPlaying = false;
		// For each anchor in enum order, the sprite at (100, 100) with a half size of 20 x 10
		// gives its corners, edge middles and centre.
		var expect = new[] { (80, 110), (120, 110), (100, 110), (100, 100), (80, 100), (120, 100), (80, 90), (120, 90), (100, 90) };
		foreach (AttachToSprite.Anchor a in Enum.GetValues(typeof(AttachToSprite.Anchor)))
		{
			attach.anchor = a;
			Engine.Frame(1 / 60f);
			// The offsets 1 and 2 are added, and z keeps the badge's -5.
			At(go, expect[(int)a].Item1 + 1, expect[(int)a].Item2 + 2, -5);
		}
		var plain = new GameObject("Plain").AddComponent<tk2dSprite>();
		plain.transform.position = new Vector3(300, 200, 0);
		plain.size = new Vector2(40, 20);
		plain.scale = new Vector3(2, 2, 1);
		attach.targetSprite = plain;
		attach.anchor = AttachToSprite.Anchor.UpperRight;
		Engine.Frame(1 / 60f);
		// A plain sprite measures by its scaled bounds, 80 x 40: its upper right is (340, 220),
		// plus the offsets gives (341, 222).
		At(go, 341, 222);
		// playing, it is placed once and then stays
		Application.isPlaying = true;
		Engine.Frame(1 / 60f);
		plain.transform.position = new Vector3(0, 0, 0);
		Engine.Frame(1 / 60f);
		At(go, 341, 222);
	}

	[Fact]
	public void CreateFunctionPlacesTheCopyByEachPositionType()
	{
		Stage();
		var f = new GameObject("Maker").AddComponent<CreateFunction>();
		f.targetPrefab = Off("Thing", 7, 9, 3);
		f.x = 10;
		f.y = -20;
		f.z = -4;
		Func<GameObject> made = () => Engine.Objects.Last(g => g.name == "Thing(Clone)");
		f.Create();
		// With adjustStartingZ off, the copy keeps the prefab's place (7, 9, 3).
		At(made(), 7, 9, 3);
		f.adjustStartingZ = true;
		// Per position type in enum order, with z now -4: the prefab's x and y; 10% of 568 = 56.8
		// and -20% of 320 = -64; then x 10 and y -20 from each corner, giving 568 + 10 = 578 and
		// 320 - 20 = 300.
		var expect = new[] { (7f, 9f), (56.8f, -64f), (10f, -20f), (578f, -20f), (10f, 300f), (578f, 300f) };
		foreach (CreateFunction.PositionType t in Enum.GetValues(typeof(CreateFunction.PositionType)))
		{
			f.positionType = t;
			f.Create();
			At(made(), expect[(int)t].Item1, expect[(int)t].Item2, -4);
		}
	}

	[Fact]
	public void KillMeFunctionClosesTheCreditMenuUnlessTurnedOff()
	{
		Open("OptionScene");
		Player.Run("tap CreditBtn");
		Assert.NotNull(Find("CreditMenu(Clone)"));
		Player.Run("tap CloseBtn");
		Assert.Null(Find("CreditMenu(Clone)"));
		Player.Run("tap CreditBtn");
		Find("CreditMenu(Clone)").GetComponent<KillMeFunction>().respondToKillMe = false;
		Player.Run("tap CloseBtn");
		Assert.NotNull(Find("CreditMenu(Clone)"));
	}

	[Fact]
	public void ResourcesLoaderLoadsInstantiatesAndDropsTheCopies()
	{
		Stage();
		Func<bool, bool, GameObject> loader = (instantiate, destroy) => {
			var go = Off("Loader");
			var r = go.AddComponent<ResourcesLoader>();
			r.instantiateOnAwake = instantiate;
			r.destroyAfterLoad = destroy;
			r.prefabList.Add((GameObject)Resources.Load("GodFist"));
			r.pathList.Add("LoadingScreen");
			go.SetActive(true);
			// This is the holder of the loaded copies, or null when none was made.
			return Find("Dead Resources");
		};
		var holder = loader(true, true);
		Assert.Contains("Resources Load: ", log.ToString());
		foreach (var name in new[] { "GodFist(Clone)", "LoadingScreen(Clone)" })
		{
			var copy = Engine.Objects.Single(g => g.name == name);
			Assert.False(copy.activeSelf);
			Assert.Same(holder.transform, copy.transform.parent);
		}
		Engine.Frame(1 / 60f);
		Assert.Empty(Engine.Objects.Where(g => g.name.EndsWith("(Clone)")));
		Assert.NotNull(loader(true, false));
		Engine.Frame(1 / 60f);
		Assert.NotNull(Find("Dead Resources"));
		// Without destroyAfterLoad, both copies and their holder remain.
		Assert.Equal(2, Engine.Objects.Count(g => g.name.EndsWith("(Clone)")));
		Engine.Objects.First(g => g.name == "Dead Resources").name = "Kept";
		// Renaming the earlier holder hides it from Find, so the null shows that no holder is made
		// without instantiateOnAwake.
		Assert.Null(loader(false, true));
	}

	[Fact]
	public void ApplicationFrameRateSetsTheRateOnlyWhenAsked()
	{
		Func<bool, int, ApplicationFrameRate> rate = (set, fps) => {
			var go = Off("Rate");
			var r = go.AddComponent<ApplicationFrameRate>();
			r.setFrameRateOnAwake = set;
			r.frameRate = fps;
			go.SetActive(true);
			return r;
		};
		rate(true, 45);
		Assert.Equal(45, Application.targetFrameRate);
		rate(false, 10);
		// With setFrameRateOnAwake off, the earlier 45 is left unchanged.
		Assert.Equal(45, Application.targetFrameRate);
	}

	[Fact]
	public void DontDestroyOnLoadKeepsTheObjectThroughASceneLoad()
	{
		Open("MenuScene");
		new GameObject("Kept").AddComponent<DontDestroyOnLoad>();
		var dropped = Off("Dropped");
		dropped.AddComponent<DontDestroyOnLoad>().dontDestroyOnLoad = false;
		dropped.SetActive(true);
		Application.LoadLevel("OptionScene");
		Engine.Frame(1 / 60f);
		Assert.Equal("OptionScene", Engine.Scene);
		Assert.NotNull(Find("Kept"));
		Assert.Null(Find("Dropped"));
	}

	[Fact]
	public void AnimationHelperDespawnsDeactivatesOrDestroysWhenTheClipEnds()
	{
		Stage();
		var fx = Off("Fx");
		fx.AddComponent<SpawnPool>().poolName = "Fx";
		fx.SetActive(true);
		// the game's blood splatter: despawned to its pool, replayed when spawned again
		var splat = PoolManager.Pools["Fx"].Spawn(Resources.Load("BloodSplatter"));
		// The splatter's clip ends between 0.4 s and 0.6 s after spawning, and the splatter is
		// then despawned, which leaves it inactive.
		Frames(0.4f);
		Assert.True(splat.activeSelf);
		Frames(0.2f);
		Assert.False(splat.activeSelf);
		// Spawning again gives back the same pooled object, which plays and is despawned again.
		Assert.Same(splat, PoolManager.Pools["Fx"].Spawn(Resources.Load("BloodSplatter")));
		Frames(0.6f);
		Assert.False(splat.activeSelf);
		Func<bool, bool, GameObject> anim = (finish, inactive) => {
			var go = Off("Anim");
			go.AddComponent<tk2dSpriteAnimator>().AddClip("Once", 0.2f, false, false);
			var h = go.AddComponent<AnimationHelper>();
			h.destroyOnFinish = finish;
			h.useInactiveInstead = inactive;
			go.SetActive(true);
			go.GetComponent<tk2dSpriteAnimator>().Play();
			return go;
		};
		// Each object gets a 0.2 s one-shot clip. With both flags, the object is deactivated but
		// alive; with destroyOnFinish only, it is destroyed, so its bool is false; with neither,
		// it stays active.
		GameObject off = anim(true, true), gone = anim(true, false), kept = anim(false, true);
		Frames(0.3f);
		Assert.False(off.activeSelf);
		Assert.True(off);
		Assert.False(gone);
		Assert.True(kept.activeSelf);
	}

	[Fact]
	public void NotificationBadgeCountsFakeNotificationsAndClears()
	{
		Open("MenuScene");
		Engine.Frame(1 / 60f);
		var badge = GlobalSystem.GetName<NotificationBadge>("NotificationBadge");
		// never cleared: the full 9; one glyph (10) + padding 8
		Assert.Equal("9", badge.theText.committedText);
		Assert.Equal(18, badge.theSprite.dimensions.x);
		Player.Run("tap MoreBtn");
		Assert.False(badge.gameObject.activeSelf);
		// Tapping MoreBtn hides the badge and stores the current time under qwe123.
		Assert.InRange(DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("qwe123")), TimeSpan.Zero, TimeSpan.FromMinutes(1));
		// 55 minutes after a clear: 10, 30 and 50 minutes gave a tick each
		PlayerPrefs.SetString("qwe123", DateTime.Now.AddMinutes(-55).ToString());
		Application.LoadLevel("MenuScene");
		Frames(0.05f);
		badge = GlobalSystem.GetName<NotificationBadge>("NotificationBadge");
		Assert.Equal("3", badge.text);
		Assert.True(badge.gameObject.activeSelf);
		badge.minimumWidth = 30;
		badge.text = "7";
		// One glyph plus 8 padding is 18, which is raised to minimumWidth 30; three glyphs give 30
		// + 8 = 38.
		Assert.Equal(30, badge.theSprite.dimensions.x);
		badge.text = "123";
		Assert.Equal(38, badge.theSprite.dimensions.x);
		badge.text = "0";
		// A count of 0 hides the badge.
		Assert.False(badge.gameObject.activeSelf);
	}

	[Fact]
	public void UpgradeShopSwipesAndArrowsMoveTheScrollingItems()
	{
		Open("UpgradeScene");
		Engine.Frame(1 / 60f);
		var scroll = Find("ScrollingItems");
		Func<string> dots = () => string.Concat(Engine.Objects.Where(g => g.name == "ItemIndicator" && g.activeInHierarchy)
			.Select(g => g.GetComponent<tk2dSprite>().color.r == 1 ? "o" : "."));
		// There is one indicator per item, with red 1 marking the current one: eight items, the
		// first shown.
		Assert.Equal("o.......", dots());
		Swipe(500, 480, 200);
		Frames(1);
		// Items sit 568 units apart, the screen's width, so one item on is x -568.
		At(scroll, -568, 0);
		Assert.Equal(".o......", dots());
		Assert.Equal(1, GameManager.SharedManager().lastSeenItem);
		Player.Run("tap RightBtn");
		Frames(1);
		At(scroll, -1136, 0);
		Player.Run("tap LeftBtn");
		Frames(1);
		At(scroll, -568, 0);
	}

	[Fact]
	public void ScrollingItemsResistPastEitherEndAndSpringBack()
	{
		Open("UpgradeScene");
		Engine.Frame(1 / 60f);
		var scroll = Find("ScrollingItems");
		var items = scroll.GetComponent<ScrollingItems>();
		// past an end the content follows the finger less: 0.4 at the edge, nothing 180 units out
		float pull = 100 * (200 / 300f - 0.6f);
		foreach (var x in new[] { 100, 120, 220, 320 }) Player.Run((x == 100 ? "touch " : "move ") + x + " 160");
		At(scroll, 100 + pull, 0);
		Player.Run("release");
		Frames(1.5f);
		// Once released, the content springs back to the first item within 1.5 s.
		At(scroll, 0, 0);
		// Pages run from 0 to 7, so 8 only logs an error; 7, the last page, puts the content at -7
		// x 568 = -3976.
		items.MoveToItem(8, false, 0);
		Assert.Contains("CCScrollLayer#moveToItem: 8 - wrong page number", log.ToString());
		items.MoveToItem(7, false, 0);
		foreach (var x in new[] { 400, 380, 280, 180 }) Player.Run((x == 400 ? "touch " : "move ") + x + " 160");
		At(scroll, -3976 - 100 - pull, 0);
		Player.Run("release");
		Frames(1.5f);
		At(scroll, -3976, 0);
	}

	[Fact]
	public void EachScrollTypeAnswersTheSameFling()
	{
		Stage();
		// one at a time: every scroller's tween has the id "MoveTo", and a new one kills the last
		Func<ST, int, float, ScrollingItems> fling = (type, count, distance) => {
			var go = Off(type.ToString());
			var s = go.AddComponent<ScrollingItems>();
			s.scrollType = type;
			s.itemDistance = distance;
			s.itemIndicatorVisible = true;
			for (int i = 0; i < count; i++) s.itemArray.Add(new GameObject("Item"));
			go.SetActive(true);
			Engine.Frame(1 / 60f);
			// the first move arms the drag; the next two pull the content 2.4 items on
			Swipe(500, 480, 300, 240);
			return s;
		};
		Func<ScrollingItems, float> settle = s => {
			float min = 0;
			// Runs 240 frames of 1/60 s, 4 s in all, keeping the furthest-left x reached; then the
			// scroller is turned off.
			for (int i = 0; i < 240; i++, Engine.Frame(1 / 60f)) min = Math.Min(min, s.transform.position.x);
			s.gameObject.SetActive(false);
			return min;
		};
		var view = fling(ST.ScrollView, 30, 2000);
		// ScrollView makes no ItemIndicator objects, even with itemIndicatorVisible on.
		Assert.DoesNotContain(Engine.Objects, g => g.name == "ItemIndicator");
		var bar = (tk2dSlicedSprite)Get(view, "theScrollBar");
		Assert.Equal("ScrollBar - Visible", bar.name);
		Assert.Equal(1, bar.color.a);
		settle(view);
		// ScrollView coasts on and stops between items; its bar, never shorter than high, fades out
		float x = view.transform.position.x;
		Assert.InRange(x, -1999, -300);
		Assert.Equal("ScrollBar - Fading", bar.name);
		Assert.Equal(0, bar.color.a);
		Assert.Equal(new Vector2(8, 8), bar.dimensions);
		// the paged types stop one item on (maximumItemsPerScroll 1), the bounce going past it first
		Assert.Equal(-300, settle(fling(ST.TweenWithEaseOut, 10, 100)), 2);
		var bounce = fling(ST.TweenWithBounceBack, 10, 100);
		// The bounce overshoots -300 by 3 to 20 units, then settles back on -300.
		Assert.InRange(settle(bounce), -320, -303);
		At(bounce.gameObject, -300, 0);
		// InstantMove turns one page as the finger moves and does not follow it
		var instant = fling(ST.InstantMove, 10, 100);
		// Right after the swipe, InstantMove has moved one item, to -100.
		At(instant.gameObject, -100, 0);
		settle(instant);
		// NaturalAcceleration coasts on, then snaps to an item
		var natural = fling(ST.NaturalAcceleration, 10, 100);
		settle(natural);
		x = natural.transform.position.x;
		Assert.InRange(x, -900, -500);
		// The position is a multiple of 100, so the content rests on an item.
		Assert.Equal(0, x % 100, 2);
		// at rest a tap leaves it where it stopped, and it turns a page as the paged types do
		natural.gameObject.SetActive(true);
		Player.Run("touch 300 160");
		Player.Run("release");
		Frames(1);
		At(natural.gameObject, x, 0);
		natural.PrevItem();
		Frames(1);
		// PrevItem moves one item back, 100 units to the right.
		At(natural.gameObject, x + 100, 0);
	}
}

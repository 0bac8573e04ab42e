// Stands in for the Unity scene and prefab files (not in these sources): builds every scene and Resources asset of LAYOUT.md in code, blank art.
using System;
using System.Collections.Generic;
using UnityEngine;
using Galrovio;

/// <summary>
/// Registers builders with Engine for each scene and each prefab name, and every builder makes its
/// objects in code when Engine calls it. Every sprite uses its object name as its sprite name, and
/// every position passed in is a world position.
/// </summary>
public static class Layout
{
	/// <summary>
	/// Sets the parent first and then the world position, so x and y are never offsets from the
	/// parent. A label made for a button at (284, 150) is also placed at (284, 150), not at (568,
	/// 300). The child takes the parent's z so it sits at the same depth; without a parent, z is 0.
	/// </summary>
	static GameObject Obj(string name, float x, float y, GameObject parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, parent != null ? parent.transform.position.z : 0);
		return go;
	}

	/// <summary>
	/// Sets the sprite's size to w by h. Sprite("Title", 300, 80, ...) gives a 300 by 80 sprite
	/// named "Title".
	/// </summary>
	static tk2dSprite Sprite(string name, float w, float h, float x, float y, GameObject parent = null)
	{
		var s = Obj(name, x, y, parent).AddComponent<tk2dSprite>();
		s.spriteName = name;
		s.size = new Vector2(w, h);
		return s;
	}

	/// <summary>
	/// Same as Sprite, but a sliced sprite takes its size through dimensions instead of size.
	/// </summary>
	static tk2dSlicedSprite Sliced(string name, float w, float h, float x, float y, GameObject parent = null)
	{
		var s = Obj(name, x, y, parent).AddComponent<tk2dSlicedSprite>();
		s.spriteName = name;
		s.dimensions = new Vector2(w, h);
		return s;
	}

	/// <summary>
	/// Commit is called after the text is set so that committedText, which Player.Show prints,
	/// already holds the new string.
	/// </summary>
	static tk2dTextMesh Text(string name, string text, float x, float y, GameObject parent = null)
	{
		var t = Obj(name, x, y, parent).AddComponent<tk2dTextMesh>();
		t.text = text;
		t.Commit();
		return t;
	}

	/// <summary>
	/// A click sends the message named by method to target. The BoxCollider, w by h by 1, is the
	/// hit area. AbilityOverlayPrefab and MoneyButton pass a null target and a null method.
	/// </summary>
	static tk2dUIItem Item(GameObject go, GameObject target, string method, float w, float h)
	{
		var item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		return item;
	}

	// "button X -> M": item + collider + a child label "XText"
	static GameObject Button(string name, string label, GameObject target, string method, float x, float y, GameObject parent = null)
	{
		var go = Obj(name, x, y, parent);
		// Width is the larger of 60 and ten units per label character plus 20, and height is 30.
		// "Play" (4 characters) gives 60, and "Achievements" (12 characters) gives 140.
		Item(go, target, method, Math.Max(60, label.Length * 10 + 20), 30);
		// The label is the button's only text mesh, so GetComponentInChildren on the button finds
		// it, as Options and Player.Show rely on.
		Text(name + "Text", label, x, y, go);
		return go;
	}

	/// <summary>
	/// Adds a GlobalName under the given instance name that points at target; the button callers
	/// pass the button object itself as target.
	/// </summary>
	static GlobalName Global(GameObject go, string instanceName, UnityEngine.Object target)
	{
		var g = go.AddComponent<GlobalName>();
		g.instanceName = instanceName;
		g.targetObject = target;
		return g;
	}

	/// <summary>
	/// Places a 16 by 16 sliced sprite 50 units right of and 12 units above the button, with an
	/// empty text at the same point. Menu, GameOver and BonusOverlay all register their badge under
	/// the same name, "NotificationBadge".
	/// </summary>
	static void Badge(GameObject button)
	{
		var p = button.transform.position;
		var sprite = Sliced("NotificationBadge", 16, 16, p.x + 50, p.y + 12, button);
		var badge = sprite.gameObject.AddComponent<NotificationBadge>();
		badge.theSprite = sprite;
		badge.theText = Text("BadgeText", "", p.x + 50, p.y + 12, sprite.gameObject);
		badge.useFakeNotifications = true;
		badge.minimumWidth = 16;
		badge.spritePadding = 8;
		Global(sprite.gameObject, "NotificationBadge", badge);
	}

	static void MainCamera()
	{
		var go = Obj("Main Camera", 0, 0);
		// Replaces the z of 0 that Obj set, keeping the camera well in front of the scene at z
		// -1000.
		go.transform.position = new Vector3(0, 0, -1000);
		// Camera.main looks a camera up by the "MainCamera" tag.
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<tk2dCamera>();
	}

	/// <summary>
	/// An empty object at the origin; each scene adds its controller component to it, and that
	/// object receives the buttons' messages.
	/// </summary>
	static GameObject ViewController() { return Obj("ViewController", 0, 0); }

	/// <summary>
	/// Player.Start calls this before it loads InitScene, so every scene and prefab name is known
	/// before the first load.
	/// </summary>
	public static void Register()
	{
		Engine.AddScene("InitScene", () => Obj("InitController", 0, 0).AddComponent<InitController>());
		Engine.AddScene("MenuScene", Menu);
		Engine.AddScene("OptionScene", Options);
		Engine.AddScene("PlayScene", Play);
		Engine.AddScene("UpgradeScene", Upgrade);
		Engine.AddScene("GameOverScene", GameOver);
		Prefabs();
		// Each name is registered as an asset holding an AudioClip of the same name.
		foreach (var clip in new[] { "MenuLoop_Blender_01", "Hard Rock 3", "CashRegister_01", "cheer", "Menue_score_numbers_loop_fix",
			"Shotgun", "Typhoon_01", "Electricity_zap", "GroundHit", "Blending_01", "Blending_02", "Blending_03",
			"impact_cow_01", "impact_man_01", "impact_man_02", "impact_man_03" })
			Engine.AddAsset(clip, new AudioClip(clip, 1f));
	}

	static void Menu()
	{
		MainCamera();
		var vc = ViewController();
		var menu = vc.AddComponent<MenuViewController>();
		menu.theTitle = Sprite("Title", 300, 80, 169, 245);
		// The method names given here are the messages sent to vc when the button is clicked.
		Button("PlayBtn", "Play", vc, "PlayBtnClicked", 284, 150);
		Button("OptionBtn", "Options", vc, "OptionBtnClicked", 284, 105);
		Badge(Button("MoreBtn", "More Games", vc, "MoreBtnClicked", 284, 60));
		var gc = Button("GameCenterBtn", "Game Center", vc, "GameCenterBtn", 70, 25);
		// The Game Center and Achievements buttons are also registered under their own names, each
		// pointing at itself.
		Global(gc, "GameCenterBtn", gc);
		var ach = Button("AchievementBtn", "Achievements", vc, "AchievementBtn", 498, 25);
		Global(ach, "AchievementBtn", ach);
	}

	static void Options()
	{
		MainCamera();
		var vc = ViewController();
		var options = vc.AddComponent<OptionViewController>();
		options.theTitle = Sprite("Title", 300, 80, 284, 260);
		Button("BackBtn", "Back", vc, "BackBtnClicked", 45, 295);
		// A Button has one text mesh, its label, so the controller gets that label and can change
		// the text "Sound On".
		options.soundBtnText = Button("SoundBtn", "Sound On", vc, "SoundBtn", 284, 185).GetComponentInChildren<tk2dTextMesh>();
		options.musicBtnText = Button("MusicBtn", "Music On", vc, "MusicBtn", 284, 140).GetComponentInChildren<tk2dTextMesh>();
		Button("CreditBtn", "Credits", vc, "CreditBtn", 284, 95);
		Button("ResetBtn", "Reset Game", vc, "ResetBtn", 284, 50);
	}

	static void Play()
	{
		MainCamera();
		// The Blender is made before the view controller and is not parented to it.
		Sprite("Blender", 84, 197, 77, 106);
		var vc = ViewController();
		var play = vc.AddComponent<PlayViewController>();
		play.moneyText = Text("MoneyText", "$00000", 440, 300);
		play.abilityBtn = Button("AbilityBtn", "Abilities", vc, "AbilityBtn", 510, 25);
		play.windParticleSystem = Obj("Wind", 284, 160).AddComponent<ParticleSystem>();
		var holder = Sliced("HpBarHolder", 150, 14, 130, 300);
		play.theHpBarHolder = holder.gameObject;
		// The bar is a child of its holder at the same point. At 146 by 10 inside 150 by 14, it
		// leaves a 2-unit margin on each side.
		play.theHpBar = Sprite("HpBar", 146, 10, 130, 300, holder.gameObject).gameObject;
		play.theBlenderElectricity = Sprite("BlenderElectricity", 84, 197, 77, 106).gameObject;
		var face = Sprite("BlenderFace", 40, 40, 77, 40);
		play.theBlenderFace = face.gameObject.AddComponent<BlenderFace>();
		play.theBlenderBloodTop = Sprite("BlenderBloodTop", 70, 12, 70, 68).gameObject;
		play.theBlenderBloodBottom = Sprite("BlenderBloodBottom", 70, 12, 70, 69).gameObject;
		// All three panels sit at y 175; only x differs.
		play.tutorialPanel1 = Tutorial("TutorialPanel1", "Touch a stick figure to pick it up", 250);
		play.tutorialPanel2 = Tutorial("TutorialPanel2", "Throw it into the blender!", 420);
		play.tutorialPanel3 = Tutorial("TutorialPanel3", "Slam it down to crush the others", 330);
		Button("PauseBtn", "II", vc, "PauseBtn", 545, 300);
		// The pool is named "Fx", matching the despawnPoolName that the BloodSplatter prefab sets.
		Obj("Fx", 0, 0).AddComponent<SpawnPool>().poolName = "Fx";
	}

	/// <summary>
	/// Returns the panel component on a root object that has one text child, named the panel name
	/// plus "Text".
	/// </summary>
	static TutorialPanel Tutorial(string name, string text, float x)
	{
		var go = Obj(name, x, 175);
		Text(name + "Text", text, x, 175, go);
		return go.AddComponent<TutorialPanel>();
	}

	static void Upgrade()
	{
		MainCamera();
		var vc = ViewController();
		var shop = vc.AddComponent<UpgradeScene>();
		shop.moneyText = Text("MoneyText", "$0", 440, 300);
		shop.checkmarkIcon = Sprite("Checkmark", 24, 24, 284, 55);
		shop.lockIcon = Sprite("LockIcon", 16, 16, 230, 55);
		shop.arrowIcon = Sprite("ArrowIcon", 16, 16, 230, 55);
		// The scroller is parented to vc. Its settings below are set as they stand.
		var scroll = Obj("ScrollingItems", 0, 0, vc).AddComponent<ScrollingItems>();
		scroll.itemDistanceType = ScrollingItems.ItemDistanceType.StagePercentage;
		scroll.itemDistance = 100;
		scroll.scrollType = ScrollingItems.ScrollType.TweenWithEaseOut;
		scroll.itemIndicatorVisible = true;
		scroll.maximumItemsPerScroll = 1;
		shop.theScrollingItems = scroll;
		// A single template item. The icon and the Mystery sprite share one spot at (284, 180),
		// between the title at y 255 and the description at y 105.
		var example = Obj("UpgradeItem", 284, 170);
		var props = example.AddComponent<StorageProperties>();
		props.text1 = Text("Title", "", 284, 255, example);
		props.text2 = Text("Description", "", 284, 105, example);
		props.sprite1 = Sprite("Icon", 64, 64, 284, 180, example);
		props.object1 = Sprite("Mystery", 64, 64, 284, 180, example).gameObject;
		shop.upgradeItemExample = example;
		// The arrows send PrevItem and NextItem to the scroller object, not to vc.
		shop.leftBtn = UpDown("LeftBtn", scroll.gameObject, "PrevItem", 35, 180);
		shop.rightBtn = UpDown("RightBtn", scroll.gameObject, "NextItem", 533, 180);
		// The buy button is put together from Item here because it carries two texts: the fixed
		// "Unlock" at y 62 and the price at y 48.
		var buy = Obj("BuyBtn", 284, 55);
		Item(buy, vc, "BuyBtn", 120, 36);
		Text("BuyText", "Unlock", 284, 62, buy);
		shop.priceText = Text("PriceText", "$0", 284, 48, buy);
		shop.buyBtn = UpDownStates(buy, 120, 36);
		Button("NextBtn", "Play", vc, "NextBtn", 510, 25);
		Button("MenuBtn", "Menu", vc, "MenuBtn", 45, 295);
		// This button has no target and no method, so a click sends no message to any object. Only
		// its GlobalName entry names it.
		var money = Button("MoneyButton", "Get Money", null, null, 330, 300);
		Global(money, "MoneyButton", money);
	}

	/// <summary>
	/// Left and right arrows share this 40 by 60 hit box and its up and down state sprites.
	/// </summary>
	static tk2dUIUpDownButton UpDown(string name, GameObject target, string method, float x, float y)
	{
		var go = Obj(name, x, y);
		Item(go, target, method, 40, 60);
		return UpDownStates(go, 40, 60);
	}

	/// <summary>
	/// The "Up" and "Down" sprites are children at the button's own position and use the size
	/// given.
	/// </summary>
	static tk2dUIUpDownButton UpDownStates(GameObject go, float w, float h)
	{
		var p = go.transform.position;
		var b = go.AddComponent<tk2dUIUpDownButton>();
		b.upStateGO = Sprite("Up", w, h, p.x, p.y, go).gameObject;
		b.downStateGO = Sprite("Down", w, h, p.x, p.y, go).gameObject;
		return b;
	}

	static void GameOver()
	{
		MainCamera();
		var vc = ViewController();
		// Here the title is a text mesh, where the other scenes use a title sprite.
		vc.AddComponent<GameOverScene>().theTitle = Text("Title", "Game Over", 284, 230);
		Button("ContinueBtn", "Continue", vc, "ContinueBtn", 284, 120);
		Badge(Button("MoreBtn", "More Games", vc, "MoreBtn", 284, 70));
	}

	static void Prefabs()
	{
		// The only prefab made without Obj, so no position is set on it.
		Engine.AddPrefab("TransitionToolkit", () => { var go = new GameObject("TransitionToolkit"); go.AddComponent<XTransitionToolkit>(); return go; });
		// On the 568 by 320 screen that Player.Start sets, a 568 by 320 sprite centred at (284,
		// 160) covers the whole stage.
		Engine.AddPrefab("LoadingScreen", () => Sprite("LoadingScreen", 568, 320, 284, 160).gameObject);
		Engine.AddPrefab("InstructionOverlay", () => {
			var root = Obj("InstructionOverlay", 0, 0);
			root.AddComponent<InstructionOverlay>().goalText = Text("GoalText", "", 284, 200, root);
			// The overlay buttons are children of the root and send their messages to it.
			Button("ContinueBtn", "Continue", root, "ContinueBtn", 284, 110, root);
			return root;
		});
		Engine.AddPrefab("PauseMenu", () => {
			var root = Obj("PauseMenu", 0, 0);
			root.AddComponent<PauseMenu>();
			Button("ResumeBtn", "Resume", root, "ResumeBtn", 284, 180, root);
			Button("MenuBtn", "Menu", root, "MenuBtn", 284, 125, root);
			return root;
		});
		Engine.AddPrefab("AbilityOverlay", AbilityOverlayPrefab);
		Engine.AddPrefab("BonusOverlay", () => {
			var root = Obj("BonusOverlay", 0, 0);
			var bonus = root.AddComponent<BonusOverlay>();
			bonus.comboText = Text("ComboValue", "0", 284, 210, root);
			bonus.bonusText = Text("BonusValue", "$00000", 284, 170, root);
			Button("ContinueBtn", "Continue", root, "ContinueBtn", 284, 95, root);
			Badge(Button("MoreBtn", "More Games", root, "MoreBtn", 284, 45, root));
			return root;
		});
		Engine.AddPrefab("CreditMenu", () => {
			var root = Obj("CreditMenu", 0, 0);
			root.AddComponent<CreditMenu>();
			// The Close button below sends "KillMe" to this root.
			root.AddComponent<KillMeFunction>();
			Text("CreditsText", "Credits", 284, 230, root);
			Button("ABtn", "A", root, "A", 204, 130, root);
			Button("BBtn", "B", root, "B", 284, 130, root);
			Button("CBtn", "C", root, "C", 364, 130, root);
			Button("CloseBtn", "Close", root, "KillMe", 520, 295, root);
			return root;
		});
		// Text prefabs start at the origin with empty text, and each hands its text mesh to its
		// component.
		Engine.AddPrefab("FeedbackText", () => { var t = Text("FeedbackText", "", 0, 0); t.gameObject.AddComponent<FeedbackText>().theText = t; return t.gameObject; });
		Engine.AddPrefab("ComboText", () => { var t = Text("ComboText", "", 0, 0); t.gameObject.AddComponent<ComboText>().theText = t; return t.gameObject; });
		Engine.AddPrefab("WaveText", () => { var t = Text("WaveText", "", 0, 0); t.gameObject.AddComponent<WaveText>().textMesh = t; return t.gameObject; });
		Engine.AddPrefab("Cloud", () => { var s = Sprite("Cloud", 80, 40, 0, 0); s.gameObject.AddComponent<Cloud>(); return s.gameObject; });
		Engine.AddPrefab("BloodParticle", () => {
			var s = Sprite("BloodParticle", 4, 4, 0, 0);
			var p = s.gameObject.AddComponent<BloodParticle>();
			p.theSprite = s;
			// Only the blood particle sets this flag.
			p.affectedByGravity = true;
			return s.gameObject;
		});
		Engine.AddPrefab("BloodSplatter", () => {
			var s = Sprite("BloodSplatter", 16, 16, 0, 0);
			var animator = s.gameObject.AddComponent<tk2dSpriteAnimator>();
			// The clip is added with both booleans false.
			animator.AddClip("Splat", 0.5f, false, false);
			var helper = s.gameObject.AddComponent<AnimationHelper>();
			helper.destroyOnFinish = true;
			// The despawn flag and pool name go with the "Fx" pool created in Play.
			helper.useDespawnInstead = true;
			helper.despawnPoolName = "Fx";
			helper.theAnimator = animator;
			return s.gameObject;
		});
		Engine.AddPrefab("GodFist", () => Sprite("GodFist", 60, 80, 0, 0).gameObject);
		Engine.AddPrefab("ScrollViewCircleBlack", () => Sliced("ScrollViewCircleBlack", 8, 8, 0, 0).gameObject);
		Engine.AddPrefab("ScrollingItemCircle", () => Sprite("ScrollingItemCircle", 8, 8, 284, 40).gameObject);
		// The arguments are in this order: width, height, speed, damage, attack range, range
		// random, ground offset, body width, money, melee, bomber. EnemyAk is 24 by 48, speed 30,
		// damage 3, range 200 with random 40, money 2, and not melee.
		EnemyPrefab("EnemyHammer", 24, 48, 30, 4, 5, 5, 0, 20, 1, true, false);
		EnemyPrefab("EnemyHammerBig", 48, 96, 18, 12, 15, 5, 0, 40, 6, true, false);
		EnemyPrefab("EnemyAk", 24, 48, 30, 3, 200, 40, 0, 20, 2, false, false);
		EnemyPrefab("EnemyHippie", 24, 48, 36, 5, 5, 5, 0, 20, 2, true, false);
		EnemyPrefab("EnemyRambo", 24, 48, 30, 6, 250, 40, 0, 20, 3, false, false);
		EnemyPrefab("EnemyCow", 60, 40, 45, 6, 5, 5, 0, 50, 2, true, false);
		EnemyPrefab("EnemyCowRider", 60, 60, 45, 8, 5, 5, 0, 50, 4, true, false);
		EnemyPrefab("EnemyGroundBomber", 24, 48, 40, 25, 5, 5, 0, 20, 3, true, true);
		// The two flying kinds are the only ones with a ground offset other than 0 (90).
		EnemyPrefab("EnemyFlyingBomber", 40, 30, 40, 25, 5, 5, 90, 30, 4, true, true);
		EnemyPrefab("EnemyFlyingCow", 60, 40, 35, 6, 5, 5, 90, 50, 3, true, false);
		EnemyPrefab("EnemyFartingCow", 60, 40, 35, 5, 120, 20, 0, 50, 4, false, false);
	}

	/// <summary>
	/// Builds eight toggle buttons in two rows of four, each with on and off sprites, a lock sprite
	/// and a cooldown text, and lists them in buttonList in the order of names.
	/// </summary>
	static GameObject AbilityOverlayPrefab()
	{
		var root = Obj("AbilityOverlay", 0, 0);
		var overlay = root.AddComponent<AbilityOverlay>();
		overlay.statusText = Text("StatusText", "- Select any ability -", 284, 85, root);
		overlay.buttonList = new List<GameObject>();
		var names = new[] { "ElectricityBtn", "TurretBtn", "FanBtn", "GlueBtn", "CatapultBtn", "FistBtn", "DeathBtn", "BlackholeBtn" };
		for (int i = 0; i < names.Length; i++)
		{
			// Uses integer division for the row. For i = 5: x = 140 + 1 * 96 = 236 and y = 240 - 1
			// * 80 = 160. For i = 3: x = 428 and y = 240.
			float x = 140 + i % 4 * 96, y = 240 - i / 4 * 80;
			var go = Obj(names[i], x, y, root);
			// These toggles send no message. The overlay works with them through buttonList.
			Item(go, null, null, 64, 64);
			var toggle = go.AddComponent<tk2dUIToggleButton>();
			toggle.onStateGO = Sprite("On", 64, 64, x, y, go).gameObject;
			toggle.offStateGO = Sprite("Off", 64, 64, x, y, go).gameObject;
			var props = go.AddComponent<StorageProperties>();
			props.object1 = Sprite("Lock", 20, 20, x, y, go).gameObject;
			// The cooldown text sits 25 units below the button's centre.
			props.text1 = Text("Cooldown", "", x, y - 25, go);
			overlay.buttonList.Add(go);
		}
		Button("BackBtn", "Back", root, "BackBtn", 60, 30, root);
		Button("UseBtn", "Use", root, "UseBtn", 508, 30, root);
		return root;
	}

	/// <summary>
	/// The lambda captures the arguments, so each time the builder runs it makes a fresh enemy with
	/// these values. The tag is the prefab name, so each kind has its own tag.
	/// </summary>
	static void EnemyPrefab(string name, float w, float h, float speed, float damage, float range, float rangeRandom, float groundOffset,
		float bodyWidth, int money, bool melee, bool bomber)
	{
		Engine.AddPrefab(name, () => {
			var s = Sprite(name, w, h, 0, 0);
			var go = s.gameObject;
			go.tag = name;
			var animator = go.AddComponent<tk2dSpriteAnimator>();
			animator.AddClip("Walk", 0.6f, true, false);
			// Bombers get an Attack clip with both booleans false; other kinds get both true.
			if (bomber) animator.AddClip("Attack", 0.8f, false, false);
			else animator.AddClip("Attack", 0.8f, true, true);
			var e = go.AddComponent<Enemy>();
			e.initialSpeed = speed;
			e.damage = damage;
			e.attackRange = range;
			e.attackRangeRandom = rangeRandom;
			e.groundOffset = groundOffset;
			e.bodyWidth = bodyWidth;
			e.moneyVar = money;
			e.isMelee = melee;
			e.isBomber = bomber;
			// These names match the two clips added above.
			e.normalAnimationName = "Walk";
			e.attackAnimationName = "Attack";
			return go;
		});
	}
}

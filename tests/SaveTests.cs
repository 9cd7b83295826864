/*
 * Each test writes progress out through a pause or a quit and then reads it back. The checks cover
 * the save folder's .sav files, global fields, HUD counters, map elements and app settings. A
 * pause with true writes the save, and a pause with false reads it back. So a test overwrites the
 * values in between and expects the saved ones to return. One test replaces
 * EngineHost.SceneBuilder so the castle map is rebuilt with different components on its return,
 * checking that the restore copes with elements whose makeup changed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Saving and restoring progress: the globals with the HUD's counters, each scene's element state,
// and the app settings with their language.
public class SaveTests
{
	[Fact]
	public void PauseSavesTheGlobalsOnlyAfterPlayAndResumingReadsThemBack()
	{
		string save = GameRun.NewSaveFolder();
		// Start stops short of play, so the pause below happens before play_button is pressed.
		GameRun.Start(save);
		EngineHost.SendApplicationPause(true);
		EngineHost.SendApplicationPause(false);
		// The search covers subfolders, so no save file may appear anywhere in the folder before
		// play.
		Assert.Empty(Directory.GetFiles(save, "*.sav", SearchOption.AllDirectories));

		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		QnGlobals globals = QnGlobals.Instance;
		QnHudController hud = QnHudController.Instance;
		DateTime invite = new DateTime(2020, 5, 6, 7, 8, 9);
		// Fields of versions 11, 12 and 13, and a HUD counter.
		globals.LastChapterInBuild = 7;
		globals.payOrWaitTutorialShown = true;
		globals.LastInvite = invite;
		globals.SpinPrice = 345;
		hud.Coins = 1234;
		hud.MaxEnergy = 30;
		// Energy 25 under a maximum of 30 is what makes the energy timer run after the restore.
		hud.Energy = 25;
		globals.ScheduleAction("01_01_gate", new QnGameAction(QnGameAction.QnGameActionType.CUSTOM, "open_gate"));
		globals.ScheduleAction("01_02_hall", new QnGameAction(QnGameAction.QnGameActionType.CUSTOM, "light_hall"));

		// Saved under one language's dates and read back under another's.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		EngineHost.SendApplicationPause(true);
		// Ordinal sorting keeps the expected order the same in every culture; the map's state gets
		// its own file beside the two globals files.
		Assert.Equal(new[] { "profile_01_00_castle_map.sav", "profile_APPGLOBALS.sav", "profile_GAMEGLOBALS.sav" },
			Directory.GetFiles(save, "*.sav", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
		// Each field is overwritten with a different value first, so every assertion after the
		// resume can only pass if the value came from the file.
		globals.LastChapterInBuild = 20;
		globals.payOrWaitTutorialShown = false;
		globals.LastInvite = DateTime.MinValue;
		globals.SpinPrice = 0;
		hud.Coins = 0;
		hud.Energy = 30;
		globals.pendingActions.Clear();
		// th-TH uses the Thai Buddhist calendar, so a date read back with the current culture's
		// rules would land in a different year.
		CultureInfo.CurrentCulture = new CultureInfo("th-TH");
		EngineHost.SendApplicationPause(false);
		// The culture is restored straight after the resume so the assertions and later tests run
		// under the original one.
		CultureInfo.CurrentCulture = culture;

		Assert.Equal(7, globals.LastChapterInBuild);
		Assert.True(globals.payOrWaitTutorialShown);
		Assert.Equal(invite, globals.LastInvite);
		Assert.Equal(345, globals.SpinPrice);
		Assert.Equal(1234, hud.Coins);
		Assert.Equal(25, hud.Energy);
		// The timer runs again because the restored energy is below its maximum.
		Assert.True(hud.EnergyTimerActive);
		Assert.Equal("open_gate", globals.pendingActions["01_01_gate"].name);
		Assert.Equal("light_hall", globals.pendingActions["01_02_hall"].name);
	}

	[Fact]
	public void AMapKeepsItsHiddenMovedAndMovingElementsThroughASceneSwitch()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		// On the way back the map has lost the gate's event, the sign's event is of another
		// type, and the lamp has lost its camera, animator, collider and sprite.
		bool changed = false;
		EngineHost.SceneBuilder = name =>
		{
			SceneBuilder.Build(name);
			if (name == "01_00_castle_map")
			{
				Transform map = GameObject.Find(name).transform;
				new GameObject("gate", changed ? new[] { typeof(QnElement) } : new[] { typeof(QnElement), typeof(QnDefaultEvent) }).transform.SetParent(map, false);
				new GameObject("sign", typeof(QnElement), changed ? typeof(QnHint) : typeof(QnDefaultEvent)).transform.SetParent(map, false);
				new GameObject("lamp", changed ? new[] { typeof(QnElement) } : new[] { typeof(Camera), typeof(Animator), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(QnElement) }).transform.SetParent(map, false);
				foreach (string element in new[] { "clue", "door", "cart" })
					new GameObject(element, typeof(SpriteRenderer), typeof(QnElement)).transform.SetParent(map, false);
			}
			return true;
		};
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();
		// The lookup goes through the current scene script each time, so after a switch it finds
		// the rebuilt objects.
		Func<string, QnElement> element = n => ((TSceneCode)QnGame.Instance.CurrentSceneScript).elements.Find(e => e.name == n);
		element("clue").gameObject.SetActive(false);
		element("door").transform.position = new Vector3(2f, 3f, 0f);
		QnElement cart = element("cart");
		foreach (QnElement moving in new[] { cart, element("lamp") })
			moving.StartCoroutine(moving.MoveEnumerator(100f, new Vector3(50f, 0f, 0f), true, false, false));
		EngineHost.RunSeconds(10f);

		QnGame.Instance.SwitchScene("00_01_main_menu");
		EngineHost.RunSeconds(10f);
		// The flag flips only after leaving the map, so the first build and its save use the full
		// components and only the return build differs.
		changed = true;
		QnGame.Instance.SwitchScene("01_00_castle_map");
		EngineHost.RunSeconds(10f);

		Assert.False(element("clue").gameObject.activeSelf);
		Assert.Equal(new Vector3(2f, 3f, 0f), element("door").transform.position);
		// cart is looked up again because the switch rebuilt the map, and the earlier reference
		// points at the old object.
		cart = element("cart");
		Assert.True(cart._moveEnumActive);
		Assert.Equal(new Vector3(50f, 0f, 0f), cart._moveEnumPos);
		// The ranges allow for the roughly twenty seconds run across the two switches without
		// pinning an exact frame.
		Assert.InRange(cart._moveEnumTime, 70f, 89f);
		Assert.InRange(cart.transform.position.x, 5.5f, 15f);
		// What follows a dropped component is read in step; what follows a changed event is left.
		Assert.Equal(new Vector3(50f, 0f, 0f), element("lamp")._moveEnumPos);
		Assert.Equal(Vector3.one, element("sign").transform.localScale);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void EachPinOfARestoredMapComesBackAsItWasLeft()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		GameRun.SkipOpening();
		// The tapped pin stays lit under the location's dialog, and the map is saved on the way in.
		GameRun.Click("01_04_basement_pin");
		EngineHost.RunSeconds(2f);
		GameRun.Click("enter_location_button");
		EngineHost.RunSeconds(10f);
		// The quit happens inside the location, so the map's state comes from the save written on
		// the way in.
		EngineHost.SendApplicationQuit();

		GameRun.Play(save);
		GameRun.Click("case_01");
		EngineHost.RunSeconds(2f);
		GameRun.Click("go_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("01_00_castle_map", QnGame.Instance.CurrentSceneScript.name);
		// FindObjectsOfType has no fixed order, so the pins are sorted by name; only the third in
		// that order is expected to be lit.
		Assert.Equal(new[] { false, false, true }, UnityEngine.Object.FindObjectsOfType<QnLocation>().OrderBy(l => l.name).Select(l => l.pressed.gameObject.activeSelf));
	}

	[Fact]
	public void TheSavedSettingsComeBackOnTheNextStartWithTheirLanguageLoaded()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Start(save);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		QnHudController.Instance.ToggleSFX();
		QnGame.Instance.ChangeLanguage("de");
		EngineHost.SendApplicationQuit();

		// Only Start runs here, so the settings are checked as loaded at launch, before any scene
		// is played.
		GameRun.Start(save);
		QnAppSettings settings = QnGlobals.Instance.appSettings;
		Assert.Equal("de", settings.language);
		Assert.False(settings.soundEnabled);
		// Music stays on, showing that toggling the sound changed only the sound setting.
		Assert.True(settings.musicEnabled);
		Assert.False(QnHudController.Instance._sfxToggle.activated);
		// A string from the German table shows the language's texts were loaded, not just its code
		// stored.
		Assert.Equal("Versteckte Gegenstände warten", QnGame.Instance.GetLocalText("notification_title"));
	}
}

/*
 * Tests of the HUD's services that boot the game through GameRun, click objects by name and let
 * engine time run so that clips and fades finish before the checks. Some tests boot twice on one
 * save folder to prove that a setting survives a restart. Others work on a private copy of the
 * data folder, or swap EngineHost.SceneBuilder so that a scene gains extra content as it is built.
 * Audio checks read the music from the first AudioSource on QnAudio and the ambient from the
 * second.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

// The HUD's services: the settings and their music toggle, the language menu, the localization
// file, the exit question, the notify and question dialogs, the pause menu, the out-of-help panel
// and the round's HUD, the music, a cutscene video and the camera shake.
public class HudTests
{
	// The music source is the first one QnAudio adds.
	private static AudioSource Music()
	{
		return QnAudio.Instance.GetComponents<AudioSource>()[0];
	}

	// A new game closed and continued: the continue lands on the main menu.
	private static QnHudController MainMenu(string save)
	{
		GameRun.Play(save);
		EngineHost.SendApplicationQuit();
		return GameRun.Play(save);
	}

	[Fact]
	public void TheSettingsOpenFromTheMainMenuAndTheMusicSwitchedOffThereStaysOffAfterARestart()
	{
		string save = GameRun.NewSaveFolder();
		QnHudController hud = MainMenu(save);
		// The toggle sits in the settings panel, so no active object carries its name until the
		// panel opens.
		Assert.Null(GameObject.Find("music_toggle"));

		GameRun.Click("settings_button");
		// The 1.5 seconds let the panel finish opening before its toggle is clicked.
		EngineHost.RunSeconds(1.5f);
		Assert.True(hud._musicToggle.on.gameObject.activeSelf);
		GameRun.Click("music_toggle");
		GameRun.Click("settings_close_button");
		// Two frames pass before the music source's volume is read; closing the panel has hidden
		// the toggle again.
		EngineHost.RunFrames(2);
		Assert.Equal(0f, Music().volume);
		Assert.Null(GameObject.Find("music_toggle"));
		EngineHost.SendApplicationQuit();

		// A second boot on the same save folder: the music comes back switched off, and
		// ToggleMusic turns it back to full volume.
		GameRun.Start(save);
		hud = QnHudController.Instance;
		Assert.False(hud._musicToggle.activated);
		Assert.Equal(0f, Music().volume);
		hud.ToggleMusic();
		EngineHost.RunFrames(2);
		Assert.Equal(1f, Music().volume);
	}

	[Fact]
	public void TheLanguageMenusGermanButtonRestartsTheGameWithEveryTextInGerman()
	{
		MainMenu(GameRun.NewSaveFolder());
		GameRun.Click("settings_button");
		EngineHost.RunSeconds(1.5f);
		GameRun.Click("language_button");
		GameRun.Click("language_de");
		EngineHost.RunSeconds(10f);

		Assert.Equal("00_00_splash_screen", SceneManager.GetActiveScene().name);
		Assert.Null(GameObject.Find("language_menu"));
		// Every key of the base localization file, the text before the line's first tab, must have
		// a German text; the line itself is the failure message.
		foreach (string line in File.ReadAllLines(Path.Combine(Program.FindData(), "Resources", "_localization.txt")))
		{
			Assert.True(QnGame.Instance.HasLocalText(line.Split('\t')[0]), line);
		}
		Assert.Equal("Regenschirm", QnGame.Instance.GetLocalText("umbrella"));

		// The restart keeps its one HUD, whose loading screen now gives its tips in German.
		Assert.Single(Object.FindObjectsOfType<QnHudController>());
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
		Assert.StartsWith("Tipp", QnHudController.Instance._loadingTips._textMeshProUgui.text);
	}

	[Fact]
	public void TheMainMenusExitAsksFirstAndQuitsOnYes()
	{
		MainMenu(GameRun.NewSaveFolder());
		GameRun.Click("exit_button");
		GameRun.Click("exit_no_button");
		Assert.Null(GameObject.Find("are_you_sure_dialog"));
		// Answering no closes the question without asking the engine to quit; yes requests the
		// quit.
		Assert.False(EngineHost.QuitRequested);

		GameRun.Click("exit_button");
		GameRun.Click("exit_yes_button");
		Assert.True(EngineHost.QuitRequested);
	}

	// A copy of data/ with a language file "xx".
	private static string DataWithLanguage(string text)
	{
		// The copy keeps the shared data folder untouched while the extra language file is added.
		string data = Path.Combine(GameRun.NewSaveFolder(), "data");
		StartTests.CopyFolder(Program.FindData(), data);
		File.WriteAllText(Path.Combine(data, "Resources", "_localization_xx.txt"), text);
		return data;
	}

	[Fact]
	public void ALocalizationValueRunsOverLinesToAClosingQuoteAndADuplicateKeyKeepsTheFirst()
	{
		GameRun.Fresh();
		// Trace: the intro value opens a quote on its first line and closes it on the next, giving
		// One, a line break and Two, with the quotes dropped; the second key line is ignored, so
		// key reads first.
		Program.Boot(DataWithLanguage("intro\t\"One\nTwo\"\nkey\t\"first\"\nkey\t\"second\"\n"), GameRun.NewSaveFolder());
		// No engine time runs after ChangeLanguage: the texts are expected to be readable at once.
		QnGame.Instance.ChangeLanguage("xx");

		Assert.Equal("One\nTwo", QnGame.Instance.GetLocalText("intro"));
		Assert.Equal("first", QnGame.Instance.GetLocalText("key"));
	}

	[Fact]
	public void TheDialogsButtonsRunTheirActionsOrClose()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		QnHudController hud = QnHudController.Instance;
		string ran = null;
		Assert.Null(GameObject.Find("notify_dialog"));

		hud.ShowNotifyDialog("Saved", true, "Go", () => ran = "notify");
		Assert.Equal("Go", hud._notifyDialogButtonText._textMeshProUgui.text);
		GameRun.Click("notify_dialog_button");
		Assert.Equal("notify", ran);
		// Without an action, the dialog's button only closes it.
		hud.ShowNotifyDialog("Saved");
		GameRun.Click("notify_dialog_button");
		Assert.False(hud._notifyDialog.gameObject.activeSelf);

		hud.AssignQuestionDialogAction("Sure?", () => ran = "yes", () => ran = "no");
		GameRun.Click("question_dialog_yes");
		Assert.Equal("yes", ran);
		// After yes the no button is still active, so that click does not close the question; when
		// no action is given for no, pressing it closes the dialog.
		GameRun.Click("question_dialog_no");
		Assert.Equal("no", ran);
		hud.AssignQuestionDialogAction("Sure?", () => ran = "yes");
		GameRun.Click("question_dialog_no");
		Assert.False(hud._questionDialog.gameObject.activeSelf);
	}

	// The castle map's first location entered from its pin.
	private static QnHudController EnterLocation()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		GameRun.Click("01_01_front_of_the_house_pin");
		EngineHost.RunSeconds(2f);
		GameRun.Click("enter_location_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("01_01_front_of_the_house", SceneManager.GetActiveScene().name);
		return hud;
	}

	[Fact]
	public void ThePauseMenuStopsTheRoundsClockUntilResumed()
	{
		QnHudController hud = EnterLocation();
		Assert.Null(GameObject.Find("resume_button"));

		GameRun.Click("pause_button");
		// Pausing takes effect on the click itself, with no engine time run.
		Assert.True(hud.IsHoPaused());
		GameRun.Click("resume_button");

		Assert.False(hud.IsHoPaused());
		Assert.Null(GameObject.Find("ho_paused_menu"));
	}

	[Fact]
	public void TheHintsAndMagnetsMoreButtonsOfferTheShopsItemsAndTheBackdropClosesThem()
	{
		QnHudController hud = EnterLocation();
		Assert.Null(GameObject.Find("black_back"));

		GameRun.Click("hint_more_button");
		Assert.Equal("You are out of hints.", hud._outOfHelpText._textMeshProUgui.text);
		// Input waits while the panel's clip shows it.
		EngineHost.RunSeconds(1f);
		Assert.Equal("5 HINTS", hud._outOfHelpShopItem._qnShopItem.title.text);
		GameRun.Click("black_back");

		// The backdrop leaves at once, while the shop item stays until a second of engine time has
		// run.
		Assert.Null(GameObject.Find("black_back"));
		Assert.False(hud.BlackBackActive());
		EngineHost.RunSeconds(1f);
		Assert.Null(GameObject.Find("out_of_help_shop_item"));

		GameRun.Click("magnet_more_button");
		EngineHost.RunSeconds(1f);
		// The same out-of-help panel is used again; only its text and shop item change for
		// magnets.
		Assert.Equal("You are out of magnets.", hud._outOfHelpText._textMeshProUgui.text);
		Assert.Equal("5 MAGNETS", hud._outOfHelpShopItem._qnShopItem.title.text);
	}

	[Fact]
	public void TheMapsPanelsShowOnlyUnderTheirClipsAndTheirCloseButtonsHideThem()
	{
		GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		foreach (string close in new[] { "ho_search_close_button", "out_of_stars_close_button", "out_of_cash_close_button", "instructions_close_button", "ho_clue_window_close_button", "reward_window_close_button" })
		{
			// None of these close buttons is active on the map before its panel opens.
			Assert.Null(GameObject.Find(close));
		}

		GameRun.Click("01_01_front_of_the_house_pin");
		EngineHost.RunSeconds(2f);
		GameRun.Click("ho_search_close_button");
		EngineHost.RunSeconds(2f);
		Assert.Null(GameObject.Find("enter_location_button"));

		// The butler's objective costs a star that a new game lacks; closing that notice shows the
		// instructions once, whose pay-or-wait info opens and closes inside them.
		GameRun.Click("objective_button");
		EngineHost.RunSeconds(2f);
		// The objective's missing price is in stars, so the cash notice never shows.
		Assert.Null(GameObject.Find("out_of_cash_close_button"));
		GameRun.Click("out_of_stars_close_button");
		EngineHost.RunSeconds(2f);
		Assert.Null(GameObject.Find("out_of_stars_close_button"));
		GameRun.Click("pay_or_wait_button");
		// No time runs between these clicks: the pay-or-wait info opens and closes without waiting
		// on a clip.
		GameRun.Click("pay_or_wait_close_button");
		GameRun.Click("instructions_close_button");
		EngineHost.RunSeconds(2f);
		Assert.Null(GameObject.Find("instructions_close_button"));
		Assert.Null(GameObject.Find("pay_or_wait_close_button"));
	}

	[Fact]
	public void TheRoundsHudLeavesWithTheRound()
	{
		QnHudController hud = EnterLocation();
		Assert.True(hud._hint.gameObject.activeSelf);
		foreach (QnHoItem item in Object.FindObjectsOfType<QnHoItem>())
		{
			// Each item is clicked through its name, as the player taps it; finding them all ends
			// the round.
			GameRun.Click(item.name);
		}
		EngineHost.RunSeconds(10f);
		GameRun.Click("continue_button_green");
		EngineHost.RunSeconds(10f);

		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);
		// Back on the map, the results' replay button, the hint and the round's item list are all
		// hidden.
		Assert.Null(GameObject.Find("replay_button"));
		Assert.False(hud._hint.gameObject.activeSelf);
		Assert.False(hud._hoDefault.gameObject.activeSelf);
	}

	[Fact]
	public void TheSplashMusicLoopsOn()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		EngineHost.RunSeconds(5f);

		// Five seconds after the splash starts, its music is still playing.
		Assert.True(Music().isPlaying);
	}

	[Fact]
	public void StoppedMusicAndAmbientPlayAgainAndResumedMusicKeepsItsVolume()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		QnAudio audio = QnAudio.Instance;
		audio.StopMusic();
		EngineHost.RunSeconds(1f);
		audio.PlayMusic("menu");
		EngineHost.RunSeconds(1f);
		Assert.True(Music().isPlaying);
		Assert.Equal(1f, Music().volume);

		audio.SetMusicVolume(0.5f);
		audio.PauseMusic();
		EngineHost.RunSeconds(1f);
		audio.ResumeMusic();
		EngineHost.RunSeconds(1f);
		Assert.True(Music().isPlaying);
		// The range accepts a volume at or somewhat under the 0.5 set before the pause, but not
		// the full 1.
		Assert.InRange(Music().volume, 0.4f, 0.5f);

		AudioSource ambient = audio.GetComponents<AudioSource>()[1];
		audio.PlayAmbient("music");
		audio.StopAmbient();
		EngineHost.RunSeconds(1f);
		// Stopping right after playing, in the same frame, must not stop the next play a second
		// later.
		audio.PlayAmbient("music");
		EngineHost.RunSeconds(1f);
		Assert.True(ambient.isPlaying);
		Assert.Equal(1f, ambient.volume);
	}

	[Fact]
	public void AScenesOwnSoundsGoWithItTheGlobalOnesStayAndUnloadingThemKeepsSoundAndSaveWorking()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		EngineHost.SceneBuilder = name =>
		{
			bool built = SceneBuilder.Build(name);
			// The scene's root object carries the scene's name; scenes without a sound container
			// are left as built.
			QnAudioContainer sounds = built ? GameObject.Find(name).GetComponentInChildren<QnAudioContainer>() : null;
			if (sounds != null)
			{
				// Named before every global sound, and listed twice.
				AudioClip clip = AudioClip.Create("ambience", 44100, 1, 44100, false);
				sounds._AudioInfo.Add(new QnAudioInfo(clip, true, 1f));
				sounds._AudioInfo.Add(new QnAudioInfo(clip, true, 1f));
			}
			return built;
		};
		// A new game opens the castle map, then its opening dialog: two scenes with sounds.
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_00_dialog", SceneManager.GetActiveScene().name);
		QnAudio audio = QnAudio.Instance;
		audio.PlayEffect("woman_scream_rec");
		Assert.Contains(audio.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "woman_scream_rec" && s.isPlaying);

		// Sounds are unloaded and the effects toggled before saving, so Serialize and Deserialize
		// must cope with unloaded sounds.
		audio.UnloadAllSounds();
		QnHudController.Instance.ToggleSFX();
		MemoryStream stream = new MemoryStream();
		QnBinaryWriter writer = new QnBinaryWriter(stream, "audio");
		audio.Serialize(1, writer);
		// Worked check: the 7 written after the audio data is read back as 7 only if Deserialize
		// consumes exactly the bytes Serialize wrote for version 1.
		writer.WriteInt(7);
		byte[] bytes = stream.ToArray();
		QnBinaryReader reader = new QnBinaryReader(new MemoryStream(bytes), bytes);
		audio.Deserialize(1, reader);
		Assert.Equal(7, reader.ReadInt());
	}

	[Fact]
	public void ACutscenePlaysItsClipAndItsEndOnTheMapGivesTheInputBack()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		hud._videoClips = new[] { new VideoClip { length = 1 }, new VideoClip { length = 1 } };

		// The name c_02.mp4 selects the second clip in the array.
		hud.PlayVideo("c_02.mp4");
		Assert.Same(hud._videoClips[1], hud._videoPlayer.clip);
		Assert.True(QnGame.Instance.disabledInput);
		// 1.5 seconds run past the one-second clip, so its end has hidden the video and given the
		// input back.
		EngineHost.RunSeconds(1.5f);

		Assert.False(hud._video.gameObject.activeSelf);
		Assert.False(QnGame.Instance.disabledInput);
	}

	[Fact]
	public void ACameraShakeMovesTheCameraAndReturnsIt()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;

		QnGame.Instance.CameraShake(0.5f, 4f);
		// Three frames are enough for the camera to have left its start position.
		EngineHost.RunFrames(3);
		Assert.NotEqual(start, camera.position);
		EngineHost.RunSeconds(1f);

		// After a second the camera is back exactly at its start, and no object named CAMERA_SHAKE
		// is left.
		Assert.Equal(start, camera.position);
		Assert.Null(GameObject.Find("CAMERA_SHAKE"));
	}
}

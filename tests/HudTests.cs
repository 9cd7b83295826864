using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

// The HUD's services: the settings' music toggle, the language change and the localization file,
// the notify and question dialogs, a cutscene video and the camera shake.
public class HudTests
{
	// The music source is the first one QnAudio adds.
	private static AudioSource Music()
	{
		return QnAudio.Instance.GetComponents<AudioSource>()[0];
	}

	[Fact]
	public void MusicSwitchedOffStaysOffAfterARestartAndOnAgainGetsItsVolumeBack()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save).ToggleMusic();
		EngineHost.RunFrames(2);
		Assert.Equal(0f, Music().volume);
		EngineHost.SendApplicationQuit();

		GameRun.Start(save);
		Assert.False(QnGlobals.Instance.appSettings.musicEnabled);
		Assert.False(QnHudController.Instance._musicToggle.activated);
		Assert.Equal(0f, Music().volume);
		QnHudController.Instance.ToggleMusic();
		EngineHost.RunFrames(2);
		Assert.Equal(1f, Music().volume);
	}

	// A copy of data/ with a language file "xx".
	private static string DataWithLanguage(string text)
	{
		string data = Path.Combine(GameRun.NewSaveFolder(), "data");
		StartTests.CopyFolder(Program.FindData(), data);
		File.WriteAllText(Path.Combine(data, "Resources", "_localization_xx.txt"), text);
		return data;
	}

	[Fact]
	public void ALanguageChangeLoadsItsFileRenamesTheTextsAndRestartsFromTheSplashWithTheSameHud()
	{
		GameRun.Fresh();
		Program.Boot(DataWithLanguage("loading_tips\t\"Tipp\"\n"), GameRun.NewSaveFolder());
		EngineHost.RunSeconds(10f);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		QnHudController hud = QnHudController.Instance;

		hud.ChangeLanguage("xx");
		Assert.Equal("Tipp", hud._loadingTips._textMeshProUgui.text);
		EngineHost.RunSeconds(10f);

		Assert.Equal("00_00_splash_screen", SceneManager.GetActiveScene().name);
		Assert.Single(Object.FindObjectsOfType<QnHudController>());
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ALocalizationValueRunsOverLinesToAClosingQuoteAndADuplicateKeyKeepsTheFirst()
	{
		GameRun.Fresh();
		Program.Boot(DataWithLanguage("intro\t\"One\nTwo\"\nkey\t\"first\"\nkey\t\"second\"\n"), GameRun.NewSaveFolder());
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

		hud.ShowNotifyDialog("Saved", true, "Go", () => ran = "notify");
		Assert.Equal("Go", hud._notifyDialogButtonText._textMeshProUgui.text);
		GameRun.Click("notify_dialog_button");
		Assert.Equal("notify", ran);
		hud.ShowNotifyDialog("Saved");
		GameRun.Click("notify_dialog_button");
		Assert.False(hud._notifyDialog.gameObject.activeSelf);

		hud.AssignQuestionDialogAction("Sure?", () => ran = "yes", () => ran = "no");
		GameRun.Click("question_dialog_yes");
		Assert.Equal("yes", ran);
		GameRun.Click("question_dialog_no");
		Assert.Equal("no", ran);
		hud.AssignQuestionDialogAction("Sure?", () => ran = "yes");
		GameRun.Click("question_dialog_no");
		Assert.False(hud._questionDialog.gameObject.activeSelf);
	}

	// A scene script that receives the cutscene's end.
	private class SceneCutscene : MonoBehaviour
	{
		public bool completed;
		private void OnCutsceneComplete() { completed = true; }
	}

	[Fact]
	public void ACutscenePlaysItsClipAndItsEndReachesTheSceneScript()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		EngineHost.SceneBuilder = name =>
		{
			new GameObject(name, typeof(SceneCutscene));
			return true;
		};
		SceneManager.LoadScene("00_09_cutscene");
		EngineHost.RunFrames(2);
		QnHudController hud = QnHudController.Instance;
		hud._videoClips = new[] { new VideoClip { length = 1 }, new VideoClip { length = 1 } };

		hud.PlayVideo("c_02.mp4");
		Assert.Same(hud._videoClips[1], hud._videoPlayer.clip);
		Assert.True(hud._videoPlayer.isPlaying);
		EngineHost.RunSeconds(1.5f);

		Assert.True(((SceneCutscene)QnGame.Instance.CurrentSceneScript).completed);
	}

	[Fact]
	public void ACameraShakeMovesTheCameraAndReturnsIt()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;

		QnGame.Instance.CameraShake(0.5f, 4f);
		EngineHost.RunFrames(3);
		Assert.NotEqual(start, camera.position);
		EngineHost.RunSeconds(1f);

		Assert.Equal(start, camera.position);
		Assert.Null(GameObject.Find("CAMERA_SHAKE"));
	}
}

/*
 * Boots the game from its data folder into fresh save folders, then checks what the splash scene
 * leads to. A new game's Play reaches the chapter 1 castle map, and a later run on the same save
 * reaches the main menu. A missing font bundle blocks start-up behind a Retry dialog until the
 * bundle is back. Two shorter tests check the logo's fade and the expansion-file button after
 * boot.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: the splash scene's start-up, Play for a new game and to continue, and the retry after a
// failed bundle download.
public class StartTests
{
	[Fact]
	public void PlayStartsANewGameAndTheNextRunContinuesFromItsSave()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Start(save);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();

		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);
		Assert.IsType<SceneCastleMap>(QnGame.Instance.CurrentSceneScript);
		Assert.Equal(1, QnGlobals.Instance.CurrentChapter);
		Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == 2);

		// After the quit, the second run reuses the same save folder, so Play leads to the main
		// menu with chapter 1 kept instead of to the opening.
		EngineHost.SendApplicationQuit();
		GameRun.Start(save);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);

		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.CurrentChapter);
	}

	[Fact]
	public void AMissingBundleAsksToRetryAndRetryGoesOnOnceItIsBack()
	{
		// The data is copied into a throwaway folder so the fonts bundle can be renamed away
		// without touching the shared data.
		string data = Path.Combine(GameRun.NewSaveFolder(), "data");
		CopyFolder(Program.FindData(), data);
		string fonts = Path.Combine(data, "StreamingAssets", "StandaloneWindows", "fonts");
		File.Move(fonts, fonts + ".away");

		GameRun.Fresh();
		Program.Boot(data, GameRun.NewSaveFolder());
		EngineHost.RunSeconds(10f);
		QnHudController hud = QnHudController.Instance;
		Assert.True(hud._notifyDialog.gameObject.activeSelf);
		Assert.Equal("Retry", hud._notifyDialogButtonText._textMeshProUgui.text);
		Assert.Null(GameObject.Find("play_button"));

		File.Move(fonts + ".away", fonts);
		GameRun.Click("notify_dialog_button");
		EngineHost.RunSeconds(10f);

		Assert.False(hud._notifyDialog.gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("play_button"));
	}

	[Fact]
	public void TheStudioLogoFadesOutOverASecond()
	{
		GameRun.Fresh();
		Program.Boot(Program.FindData(), GameRun.NewSaveFolder());
		EngineHost.RunSeconds(2.5f);
		GameObject logo = GameObject.Find("pella_ra_splash");
		Assert.NotNull(logo);
		// At 2.5 seconds the fade is midway, so alpha lies between 0.3 and 0.7. One second later
		// the object no longer exists.
		Assert.InRange(logo.GetComponent<TMPro.TextMeshPro>().color.a, 0.3f, 0.7f);
		EngineHost.RunSeconds(1f);
		Assert.Null(GameObject.Find("pella_ra_splash"));
	}

	[Fact]
	public void TheObbButtonUnderTheMouseFetchesTheExpansionFile()
	{
		GameRun.Fresh();
		GooglePlayDownloader.Calls.Clear();
		Program.Boot(Program.FindData(), GameRun.NewSaveFolder());
		// One frame is enough for the button to exist, and the click records FetchOBB without
		// running more time.
		EngineHost.RunFrames(1);
		GameRun.Click("obb_button");
		Assert.Contains("FetchOBB", GooglePlayDownloader.Calls);
	}

	internal static void CopyFolder(string from, string to)
	{
		// Subdirectories are made first so every copy's target folder exists. Each path maps by
		// replacing the source prefix with the target.
		foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
			Directory.CreateDirectory(dir.Replace(from, to));
		// This creates the target even when the source has no subdirectories.
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			File.Copy(file, file.Replace(from, to));
	}
}

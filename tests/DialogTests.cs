using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A character dialog: opened from the chapter's DIALOG action, played line by line, back to the case map.
public class DialogTests
{
	[Fact]
	public void ADialogActionPlaysItsSentencesLineByLineAndReturnsToTheCaseMapsNextAction()
	{
		string data = Path.Combine(GameRun.NewSaveFolder(), "data");
		StartTests.CopyFolder(Program.FindData(), data);
		GameRun.Fresh();
		Program.Boot(data, GameRun.NewSaveFolder());
		EngineHost.RunSeconds(10f);

		EngineHost.SceneBuilder = name =>
		{
			bool built = SceneBuilder.Build(name);
			if (name == "01_00_castle_map")
			{
				// The chapter's preload has cached its bundles: the dialog finds them there.
				File.Delete(Path.Combine(data, "StreamingAssets", "StandaloneWindows", "characters_officer_c"));
			}
			return built;
		};
		GameRun.Click("play_button");
		SceneDialog scene = null;
		for (int f = 0; f < 900 && (scene == null || scene.dialogText._textMeshPro.text == string.Empty); f++)
		{
			EngineHost.RunFrames(1);
			scene = QnGame.Instance.CurrentSceneScript as SceneDialog;
		}
		TMPro.TextMeshPro text = scene.dialogText._textMeshPro;

		// A tap on a line being typed shows it whole; the next tap goes on to the next line.
		// The first line is wrapped to the box's width.
		string[] lines =
		{
			"Officer, look at these footprints. They lead from the\ngate straight to the door.",
			"Then someone was here before us.",
			"Let us find out who it was.",
		};
		for (int i = 0; i < 3; i++)
		{
			if (i > 0)
				GameRun.Click("dialog_next_click");
			EngineHost.RunSeconds(0.2f);
			Assert.StartsWith(text.text, lines[i]);
			Assert.NotEqual(lines[i], text.text);
			GameRun.Click("dialog_next_click");
			Assert.Equal(lines[i], text.text);
		}
		// The officer said the second line scared and keeps that face while listening.
		QnCharacter officer = GameObject.Find("officer_c(Clone)").GetComponent<QnCharacter>();
		Assert.True(officer.scaredLayers[0].activeSelf);
		Assert.False(officer.defaultLayers[0].activeSelf);
		// The dialog's sentence handler showed the chapter's item on its frame.
		Assert.Equal(scene.Element("items_place_holder").transform.position, GameObject.Find("01_footprint").transform.position);
		Assert.True(scene.Element("bg_holder_frame").gameObject.activeSelf);

		GameRun.Click("dialog_next_click");
		EngineHost.RunSeconds(10f);
		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);
		Assert.Equal(string.Empty, QnGlobals.Instance.selectedDialog);
		Assert.Equal("unlock_old_house", QnGlobals.Instance.pendingActions["01_00_castle_map"].id);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}
}

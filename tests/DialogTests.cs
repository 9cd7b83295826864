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

	// A later chapter's dialog, opened as its DIALOG action opens it: its sentence handler, named
	// after the dialog, shows the chapter's item on its frame.
	[Theory]
	[InlineData(7, "ch7_before_chief", "07_wallet")]
	[InlineData(12, "ch12_after_warning", "12_table1")]
	[InlineData(11, "ch11_after_results", "11_morgue_report")]
	public void ALaterChaptersDialogShowsTheItemItsFirstSentenceNames(int chapter, string dialog, string item)
	{
		string data = Path.Combine(GameRun.NewSaveFolder(), "data");
		StartTests.CopyFolder(Program.FindData(), data);
		string bundles = Path.Combine(data, "StreamingAssets", "StandaloneWindows");
		string items = "items_" + chapter.ToString("D2");
		File.AppendAllText(Path.Combine(bundles, "dialogs"), dialog + "\n");
		File.WriteAllText(Path.Combine(bundles, "dialog_" + items), items + "\n");
		File.WriteAllText(Path.Combine(bundles, "dialog_additional_11_12_13"), string.Empty);
		File.AppendAllText(Path.Combine(data, "Resources", "_localization.txt"), "dlg_" + dialog + "_01\t\"Look at this.\"\n");
		GameRun.Fresh();
		Program.Boot(data, GameRun.NewSaveFolder());
		EngineHost.PrefabBuilder = path =>
		{
			if (path == "dialogs/" + dialog)
			{
				QnDialog prefab = new GameObject(dialog).AddComponent<QnDialog>();
				SceneBuilder.Fill(prefab, prefab.transform, 0, false);
				prefab.sentences.Add(new QnDialog.QnDialogSentence());
				return prefab.gameObject;
			}
			if (path == "dialog_" + items + "/" + items)
			{
				GameObject holder = new GameObject(items);
				new GameObject(item, typeof(SpriteRenderer), typeof(QnElement)).transform.SetParent(holder.transform, false);
				holder.transform.GetChild(0).localPosition = new Vector3(50f, 0f, 0f);
				return holder;
			}
			return SceneBuilder.Prefab(path);
		};
		EngineHost.RunSeconds(10f);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();

		QnGlobals.Instance.CurrentChapter = chapter;
		QnGame.Instance.ShowCharacterDialog(dialog);
		EngineHost.RunSeconds(10f);
		SceneDialog scene = (SceneDialog)QnGame.Instance.CurrentSceneScript;
		Assert.Equal(scene.Element("items_place_holder").transform.position, GameObject.Find(item).transform.position);
		Assert.True(scene.Element("bg_holder_frame").gameObject.activeSelf);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}
}

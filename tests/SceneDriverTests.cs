using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The scene driver: the chapter's story on its case map (actions, objectives, signals), the end of a
// mini-game, and the back portal of a sub-scene.
public class SceneDriverTests
{
	private const string Map = "01_00_castle_map";

	private static string Active()
	{
		return SceneManager.GetActiveScene().name;
	}

	[Fact]
	public void TheMapRunsTheChaptersStoryOneActionAfterAnother()
	{
		// The opening dialog opens first; past it, the map unlocks the old house: its pin stays
		// hidden until the unlock dialog closes, then the stars objective follows.
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		Assert.Equal("00_00_dialog", Active());
		QnGame.Instance.CurrentSceneScript.SendMessage("OnDialogEnd");
		EngineHost.RunSeconds(10f);
		QnLocation oldHouse = Resources.FindObjectsOfTypeAll<QnLocation>().Single(l => l.name == "01_03_old_house_pin");
		Assert.False(oldHouse.gameObject.activeSelf);
		Assert.Equal("Old house", hud._unlockLocationDialogText._textMeshProUgui.text);
		hud.HideUnlockLocationDialog();
		EngineHost.RunSeconds(1f);
		Assert.True(oldHouse.gameObject.activeSelf);
		Assert.Equal("Butler", QnGlobals.Instance.GetActiveObjective(0).name);

		// The objectives panel's slot shows it; its button completes it, which spends its star and
		// signals the map, whose coroutine takes the action's id and adds the clue objective.
		QnObjective slot = hud._objectives.objectives[0].GetComponent<QnObjective>();
		Assert.Equal("1", slot.starCount._textMeshProUgui.text);
		hud.UpdateStars(3);
		GameRun.Click("objective_button");
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(2, hud.Stars);
		Assert.True(QnGlobals.Instance.IsObjectiveComplete("Butler"));
		Assert.Equal("Investigate house", QnGlobals.Instance.GetActiveObjective(0).name);

		// The clue objective enters its location, where its item is found beside the list and
		// completes it; back on the map the first mini-game opens, and its end leads to the next.
		EngineHost.RunSeconds(2f);
		GameRun.Click("objective_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("01_03_old_house", Active());
		Assert.DoesNotContain("Key", hud._hoItems.Select(t => t.text));
		GameRun.Click("key");
		Assert.True(QnGlobals.Instance.IsObjectiveComplete("Investigate house"));
		Assert.Equal("key", hud._hoClueWindowItem._image.sprite.name);
		EngineHost.RunSeconds(2f);
		GameRun.Click("ho_clue_window_close_button");
		EngineHost.RunSeconds(2f);
		GameRun.Click(hud._backPortal.name);
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_00_mg_amoebas", Active());
		Assert.False(hud._loading.gameObject.activeSelf);
		QnGame.Instance.CurrentSceneScript.Invoke("OnMgEnd", 0f);
		EngineHost.RunSeconds(10f);
		Assert.Equal(1, QnGlobals.Instance.mgsCompleted);
		Assert.Equal("00_00_mg_ballistics", Active());
		Assert.Equal("ballistics", QnGlobals.Instance.pendingActions[Map].id);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void ASubSceneEnteredFromItsMapGetsTheBackPortalBackToIt()
	{
		GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals.Instance.CurrentChapter = 2;
		QnGame.Instance.SwitchScene("02_00_marina_map");
		EngineHost.RunSeconds(10f);
		GameObject portal = QnHudController.Instance._backPortal.gameObject;
		Assert.False(portal.activeSelf);

		GameRun.Click("02_01_street_pin");
		EngineHost.RunSeconds(2f);
		GameRun.Click("enter_location_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("02_01_street", SceneManager.GetActiveScene().name);
		Assert.True(portal.activeSelf);

		GameRun.Click(portal.name);
		EngineHost.RunSeconds(10f);
		Assert.Equal("02_00_marina_map", SceneManager.GetActiveScene().name);
		Assert.False(portal.activeSelf);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}
}

using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The scene driver: a chapter's story on its case map (actions, objectives, signals), the end of a
// mini-game, the chapter's end, and the back portal of a sub-scene.
public class SceneDriverTests
{
	private const string Map = "01_00_castle_map";

	private static QnGameplay Story(params QnGameAction[] actions)
	{
		QnGameplay gameplay = ScriptableObject.CreateInstance<QnGameplay>();
		gameplay.objectives = ScriptableObject.CreateInstance<ObjectivesData>();
		gameplay.actions.AddRange(actions);
		return gameplay;
	}

	private static QnGameAction Action(string id, QnGameAction.QnGameActionType type, string name, params string[] parameters)
	{
		QnGameAction action = new QnGameAction(type, name) { id = id };
		action.parameters.AddRange(parameters);
		return action;
	}

	[Fact]
	public void TheMapRunsItsActionsOneAfterAnother()
	{
		QnGameplay story = Story(
			Action("a1", QnGameAction.QnGameActionType.MINIGAME, "00_00_mg_pile_search", "1"),
			Action("a2", QnGameAction.QnGameActionType.OBJECTIVE, "chief"),
			Action("a3", QnGameAction.QnGameActionType.DIALOG, "ch1_chief"));
		story.objectives.objectives.Add(new Objective("chief", 2, 0, 0, Objective.ObjectiveType.DIALOGUE, 0));
		GameRun.PlayWithStory(GameRun.NewSaveFolder(), story);
		QnHudController hud = QnHudController.Instance;

		// The mini-game opens with the action's parameters, and its loading screen goes.
		Assert.Equal("00_00_mg_pile_search", SceneManager.GetActiveScene().name);
		Assert.Equal("1", QnGlobals.Instance.pendingAction.parameters[0]);
		Assert.False(hud._loading.gameObject.activeSelf);

		// Its end counts it and leads back to the map, whose next action adds the objective.
		QnGame.Instance.CurrentSceneScript.Invoke("OnMgEnd", 0f);
		EngineHost.RunSeconds(10f);
		Assert.Equal(Map, SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.mgsCompleted);
		Assert.Equal("chief", QnGlobals.Instance.GetActiveObjective(0).name);

		// The objectives panel shows it; completing it spends its stars and signals the map, whose
		// coroutine takes the action's id and starts the dialog.
		GameObject slot = new GameObject("objective_01", typeof(RectTransform), typeof(Image), typeof(QnObjective));
		SceneBuilder.Fill(slot.GetComponent<QnObjective>(), slot.transform, 1, true);
		hud._objectives.objectives = new[] { slot.AddComponent<QnElement>() };
		QnGame.Instance.CurrentSceneScript.SendMessage("UpdateObjectives");
		Assert.Equal("2", slot.GetComponent<QnObjective>().starCount._textMeshProUgui.text);
		hud.UpdateStars(3);
		slot.GetComponent<QnObjective>().CompleteObjective();
		EngineHost.RunSeconds(0.5f);

		Assert.Equal(1, hud.Stars);
		Assert.True(QnGlobals.Instance.IsObjectiveComplete("chief"));
		Assert.Equal("ch1_chief", QnGlobals.Instance.selectedDialog);
		Assert.Equal("00_00_dialog", QnGlobals.NextScene);
		Assert.Equal("a3", QnGlobals.Instance.pendingActions[Map].id);
	}

	[Fact]
	public void TheChaptersEndStartsTheNextChaptersCountdown()
	{
		QnGameplay story = Story(Action("end", QnGameAction.QnGameActionType.CHAPTER_END, "end"));
		story.nextChapterTime = 3600;
		story.nextChapterCost = 40;
		GameRun.PlayWithStory(GameRun.NewSaveFolder(), story);

		Assert.Equal(2, QnGlobals.Instance.LastChapter);
		Assert.True(QnGlobals.Instance.IsOnChapterCountdown());
		Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == (int)QnGlobals.NotificationID.NEW_CHAPTER);
	}

	[Fact]
	public void ASubSceneEnteredFromItsMapGetsTheBackPortalBackToIt()
	{
		GameRun.PlayWithStory(GameRun.NewSaveFolder(), Story());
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

using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Hidden-object scenes: a location entered from its pin on the chapter's map, the round of each
// type (list, finds, combos, misses, silhouettes, a collection, scrambled names), its end (score,
// stars, plays, results) and the way back.
public class HoTests
{
	private static readonly string[] Items = { "umbrella", "teapot", "scissors", "candle", "pocket_watch", "hammer", "glasses", "key", "book", "bottle" };

	// A new game; a later chapter's map is opened from the cheats. The location's pin is tapped
	// and the location entered with the dialog's Play.
	private static QnHudController Enter(string location)
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		string chapter = location.Substring(0, 2);
		if (chapter != "01")
		{
			GameRun.Click("cheats_button");
			EngineHost.Click(Object.FindObjectsOfType<QnCheatGameplay>().Single(b => b.id == chapter).gameObject);
			EngineHost.RunSeconds(10f);
		}
		GameRun.Click(location + "_pin");
		EngineHost.RunSeconds(2f);
		GameRun.Click("enter_location_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal(location, SceneManager.GetActiveScene().name);
		return hud;
	}

	private static void Find(string item, float wait)
	{
		GameRun.Click(item);
		EngineHost.RunSeconds(wait);
	}

	[Fact]
	public void FindingEveryItemEndsTheRoundWithItsScoreAndStarsStoredOnTheLocationAndBackLeadsToTheMap()
	{
		QnHudController hud = Enter("01_01_front_of_the_house");
		Assert.Equal("Front of the house", hud._hoSearch._qnLocationInfo.locationName.text);
		Assert.Equal(new[] { "Umbrella", "Teapot", "Scissors", "Candle", "Pocket watch", "Hammer" }, hud._hoItems.Select(t => t.text));
		Assert.False(GameObject.Find("glasses").GetComponent<BoxCollider2D>().enabled);

		// Each find within COMBO_TIME of the last raises the multiplier, up to MAX_COMBO; the found
		// item's slot takes the next item, and empties once none is left.
		foreach (string item in Items)
		{
			Find(item, 0.5f);
		}
		Assert.Equal("Glasses", hud._hoItems[0].text);
		Assert.True(hud._hoItems[0].transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("anim_02"));
		EngineHost.RunSeconds(3f);

		// 450,000 for the finds, 100,000 for no miss and 60,000 for the time (six COMBO_TIMEs under
		// one for each item): the first star.
		QnGlobals.QnLocationInfo location = QnGlobals.Instance.locations["01_01_front_of_the_house"];
		Assert.Equal(610000, hud.HoScore());
		Assert.Equal(new[] { 610000, 610000, 1, 2 }, new[] { location.score, location.highscore, location.starCount, location.hoPlays });
		Assert.Equal(1, hud.Stars);
		Assert.Equal(1, QnGlobals.Instance.hiddenObjectScenesPlayed);
		QnHoScoreInfo results = hud._hoScoreInfo._qnHoScoreInfo;
		Assert.Equal(new[] { "610,000", "450,000", "100,000", "60,000" }, new[] { results.scoreValue.text, results.baseScore.text, results.accuracyScore.text, results.timeScore.text });

		// The star pays for the story's objective: the results offer to solve it.
		GameRun.Click("continue_button_green");
		EngineHost.RunSeconds(10f);
		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);
		Assert.Null(QnGlobals.Instance.selectedLocation);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception") || l.StartsWith("Warning"));
	}

	[Fact]
	public void ARoundThatEarnsTheFifthStarFillsTheLastStarAndTheScoreBar()
	{
		QnHudController hud = Enter("01_01_front_of_the_house");
		// Earlier rounds left the location at four stars, 500,000 short of the fifth.
		QnGlobals.Instance.selectedLocation.score = 6500000;
		QnGlobals.Instance.selectedLocation.starCount = 4;
		foreach (string item in Items)
		{
			Find(item, 0.5f);
		}
		EngineHost.RunSeconds(3f);

		QnHoScoreInfo results = hud._hoScoreInfo._qnHoScoreInfo;
		Assert.Equal(5, QnGlobals.Instance.selectedLocation.starCount);
		Assert.Equal(1f, results.scoreFill.fillAmount);
		Assert.All(results.star, s => Assert.Equal(1f, s._image.fillAmount));
	}

	[Fact]
	public void AScrambledListCompletesByTheRealItemQuickFindsScoreMoreAndAMissCostsAccuracy()
	{
		QnHudController hud = Enter("02_04_prison");
		Assert.Equal("Pocket watch", hud._hoItems[4].name);
		Assert.NotEqual("Pocket watch", hud._hoItems[4].text);
		Assert.Equal("Pocket watch".OrderBy(c => c), hud._hoItems[4].text.OrderBy(c => c));

		// Two finds within COMBO_TIME: 10,000 and 20,000; the slot of the first takes the next item.
		Find("pocket_watch", 1f);
		Find("umbrella", 4f);
		Assert.Equal(30000, hud.HoScore());
		Assert.Equal("Glasses", hud._hoItems[4].name);
		Assert.Equal("Key", hud._hoItems[0].name);

		// Two slow finds: 10,000 each.
		Find("teapot", 4f);
		Find("scissors", 0.5f);
		Assert.Equal(50000, hud.HoScore());

		// A miss scores nothing and takes an item's score off the accuracy bonus.
		GameRun.Click("background");
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(50000, hud.HoScore());
		foreach (string item in Items.Skip(3).Where(i => i != "pocket_watch"))
		{
			Find(item, 4f);
		}
		EngineHost.RunSeconds(3f);
		Assert.Equal("90,000", hud._hoScoreInfo._qnHoScoreInfo.accuracyScore.text);
	}

	[Fact]
	public void ASilhouetteListShowsTheItemsShapesAndAFoundItemsSlotTakesTheNextShape()
	{
		QnHudController hud = Enter("01_03_old_house");
		Assert.True(hud._hoSilouette.gameObject.activeSelf);
		Assert.False(hud._hoDefault.gameObject.activeSelf);
		Assert.Equal(Items.Take(6).Select(i => i + "_silouette"), hud._hoSilItems.Select(s => s._image.sprite.name));

		Find("teapot", 1f);
		Assert.Equal("glasses_silouette", hud._hoSilItems[1]._image.sprite.name);
	}

	[Fact]
	public void ACollectionListsEveryItemAtOnceAndCountsTheFinds()
	{
		QnHudController hud = Enter("01_04_basement");
		Assert.True(hud._hoCollectionFrame.gameObject.activeSelf);
		Assert.False(hud._hoDefault.gameObject.activeSelf);
		Assert.Equal("Find every hidden item", hud._hoCollectionText._textMeshProUgui.text);
		Assert.Equal("0/10", hud._hoCollectionCountText._textMeshProUgui.text);

		Find("bottle", 1f);
		Find("key", 1f);
		Assert.Equal("2/10", hud._hoCollectionCountText._textMeshProUgui.text);
		Assert.Equal(30000, hud.HoScore());
	}

	[Fact]
	public void EveryLocationOfEveryChapterOpensWithTheElementsItsScriptLooksUpAndStartsItsRound()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		string[] locations = QnGame.Instance._scenes.Where(s => s.Substring(0, 2) != "00" && s.Substring(3, 2) != "00" && SceneBuilder.SceneScript(s) != null).ToArray();
		Assert.Equal(72, locations.Length);
		foreach (string location in locations)
		{
			QnGlobals.Instance.selectedLocation = new QnGlobals.QnLocationInfo(location, 0, 0, location, 0, 0, QnGlobals.HoType.DEFAULT, 1);
			QnGame.Instance.SwitchScene(location);
			EngineHost.RunSeconds(1f);
			Assert.Equal(location, SceneManager.GetActiveScene().name);
			Assert.Equal("Umbrella", hud._hoItems[0].name);
		}
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}
}

using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Hidden-object scenes: a location entered from its pin on the chapter's map, the round (list,
// finds, combos, misses, scrambled names), its end (score, stars, plays, results) and the way back.
public class HoTests
{
	private const string Map = "01_00_castle_map";
	private const string Ho = "08_02_hospital_room_ho";
	private static readonly string[] Items = { "umbrella", "teapot", "scissors", "candle", "pocket_watch", "hammer", "glasses", "key", "book", "bottle" };

	// A new game whose map holds a pin for the location of the given type, and the location's scene
	// as it would hold it: its QnSceneInfo of type HO, a background that counts misses, the items.
	// The pin is tapped and the location entered with the dialog's Play.
	private static QnHudController Enter(QnGlobals.HoType type)
	{
		GameRun.Start(GameRun.NewSaveFolder());
		EngineHost.SceneBuilder = name =>
		{
			bool built = SceneBuilder.Build(name);
			Transform root = GameObject.Find(name).transform;
			if (name == Map)
			{
				GameObject pin = new GameObject("hospital_pin", typeof(SpriteRenderer), typeof(PolygonCollider2D));
				pin.transform.SetParent(root, false);
				QnLocation location = pin.AddComponent<QnLocation>();
				SceneBuilder.Fill(location, pin.transform, 1, false);
				location.locationName = Ho;
				location.type = type;
			}
			else if (name == Ho)
			{
				root.gameObject.AddComponent<QnSceneInfo>().sceneType = QnSceneInfo.SceneType.HO;
				GameObject background = new GameObject("background", typeof(SpriteRenderer), typeof(BoxCollider2D));
				background.transform.SetParent(root, false);
				background.AddComponent<QnMissclick>();
				for (int i = 0; i < Items.Length; i++)
				{
					GameObject item = new GameObject(Items[i], typeof(SpriteRenderer), typeof(BoxCollider2D));
					item.transform.SetParent(root, false);
					item.transform.localPosition = new Vector3(i - 5f, 0f, -1f);
					SceneBuilder.Fill(item.AddComponent<QnHoItem>(), item.transform, 0, false);
				}
			}
			return built;
		};
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();
		GameRun.Click("hospital_pin");
		EngineHost.RunSeconds(2f);
		QnHudController hud = QnHudController.Instance;
		Assert.Equal("Hospital room", hud._hoSearch._qnLocationInfo.locationName.text);
		GameRun.Click("enter_location_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal(Ho, SceneManager.GetActiveScene().name);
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
		QnHudController hud = Enter(QnGlobals.HoType.DEFAULT);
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
		QnGlobals.QnLocationInfo location = QnGlobals.Instance.locations[Ho];
		Assert.Equal(610000, hud.HoScore());
		Assert.Equal(new[] { 610000, 610000, 1, 2 }, new[] { location.score, location.highscore, location.starCount, location.hoPlays });
		Assert.Equal(1, hud.Stars);
		Assert.Equal(1, QnGlobals.Instance.hiddenObjectScenesPlayed);
		QnHoScoreInfo results = hud._hoScoreInfo._qnHoScoreInfo;
		Assert.Equal(new[] { "610,000", "450,000", "100,000", "60,000" }, new[] { results.scoreValue.text, results.baseScore.text, results.accuracyScore.text, results.timeScore.text });

		// The star pays for the story's objective: the results offer to solve it.
		GameRun.Click("continue_button_green");
		EngineHost.RunSeconds(10f);
		Assert.Equal(Map, SceneManager.GetActiveScene().name);
		Assert.Null(QnGlobals.Instance.selectedLocation);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void AScrambledListCompletesByTheRealItemQuickFindsScoreMoreAndAMissScoresNothing()
	{
		QnHudController hud = Enter(QnGlobals.HoType.SCRAMBLED);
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

		GameRun.Click("background");
		EngineHost.RunSeconds(0.5f);
		Assert.True(hud._hoMiss.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("anim_01"));
		Assert.Equal(50000, hud.HoScore());
	}
}

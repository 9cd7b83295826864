using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Mini-games: each one launched from a MINIGAME action with its parameters, on objects built as its
// scene and bundles hold them, played by its own input handlers to the win, which ends it.
public class MiniGameTests
{
	private const string Map = "01_00_castle_map";

	// A new game past its opening, jumped to the story's MINIGAME action for the scene (its id is the
	// scene's name after "00_00_mg_") as the cheats menu's button for it jumps.
	private static T Launch<T>(string scene) where T : TSceneCode
	{
		GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		QnGame.Instance.CurrentSceneScript.SendMessage("GoToGameplayAction", scene.Substring(9));
		EngineHost.RunSeconds(10f);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		return (T)QnGame.Instance.CurrentSceneScript;
	}

	// The win ends the mini-game through OnMgEnd: it counts, and the case map hears that its action
	// is done and starts the story's next one.
	private static void AssertEnds()
	{
		string id = QnGlobals.Instance.pendingAction.id;
		EngineHost.RunSeconds(10f);
		Assert.Equal(1, QnGlobals.Instance.mgsCompleted);
		List<QnGameAction> story = Resources.Load<QnGameplay>("GameplayData1").actions;
		Assert.Equal(story[story.FindIndex(a => a.id == id) + 1].id, QnGlobals.Instance.pendingAction.id);
	}

	[Fact]
	public void AmoebasHoldingTheLensOnEachHighlightedClueUntilTheCircleFillsWins()
	{
		SceneMgAmoebas mg = Launch<SceneMgAmoebas>("00_00_mg_amoebas");
		GameObject lens = GameObject.Find("lens");

		for (int found = 0; found < 3; found++)
		{
			QnElement clue = mg.bhotspots.Single(b => b.gameObject.activeSelf);
			EngineHost.Drag(lens, clue.transform.position, 30);
			EngineHost.RunSeconds(3f);
			// The match burst plays where the clue was found.
			Assert.Equal(clue.transform.position, mg.match_particle.transform.position);
		}
		AssertEnds();
	}

	[Fact]
	public void BarcodePickingEachStagesCorrectBarcodeWinsAndAWrongPickRetries()
	{
		int[] correct = { 3, 1, 4, 2 };
		Launch<SceneMgBarcode>("00_00_mg_barcode");
		Assert.Equal("DH2_Track005_MiniGame_Take001", QnAudio.Instance.GetComponents<AudioSource>()[0].clip.name);
		MgBarcodeGameType type = GameObject.Find("type_02").GetComponent<MgBarcodeGameType>();
		QnElement[] groups = { type.group01, type.group02, type.group03, type.group04 };
		Assert.Null(GameObject.Find("type_01"));
		for (int stage = 0; stage < 4; stage++)
		{
			// A wrong pick flies back and the stage stays.
			Transform group = groups[stage].transform;
			EngineHost.Click(group.GetChild(correct[stage] % 4).gameObject);
			EngineHost.RunSeconds(2f);
			Assert.True(group.gameObject.activeSelf);
			Assert.Null(GameObject.Find("correct_mark_0" + (stage + 1)));

			EngineHost.Click(group.GetChild(correct[stage] - 1).gameObject);
			EngineHost.RunSeconds(stage < 3 ? 2f : 0.8f);
			Assert.NotNull(GameObject.Find("correct_mark_0" + (stage + 1)));
		}
		// Pressed again before the end, the last pick is not judged again.
		EngineHost.RunSeconds(0.4f);
		EngineHost.Click(groups[3].transform.GetChild(correct[3] - 1).gameObject);
		EngineHost.RunSeconds(0.8f);
		Assert.False(QnAudio.Instance.GetComponents<AudioSource>().Single(a => a.clip != null && a.clip.name == "mg_correct_click").isPlaying);
		AssertEnds();
	}

	[Fact]
	public void PileSearchMovingAPieceAndTappingTheHiddenItemWins()
	{
		SceneMgPileSearch mg = Launch<SceneMgPileSearch>("00_00_mg_pile_search");

		GameObject piece = GameObject.Find("piece_01"), item = GameObject.Find("item");
		Assert.Equal(mg.transform, item.transform.parent.parent);
		EngineHost.Drag(piece, new Vector3(3f, 0f, 0f), 20);
		EngineHost.RunSeconds(1f);
		Assert.True(piece.transform.position.x > 2f);

		EngineHost.Click(item);
		AssertEnds();
	}

	[Fact]
	public void BallisticsDraggingTheLensOverTheSignsOfTheShownCasingsWinsAfterSix()
	{
		SceneMgBallistics mg = Launch<SceneMgBallistics>("00_00_mg_ballistics");

		GameRun.Click("button_01");
		EngineHost.RunSeconds(1.5f);
		Assert.True(mg.casings[0].gameObject.activeSelf);
		Assert.False(mg.casings[1].gameObject.activeSelf);

		// Two prints side by side: the lens slides onto the first, over both, onto the second and
		// back over both, then rests; the first fills and counts once.
		QnElement[] near = mg.signs.Where(x => x.gameObject.activeSelf).Take(2).ToArray();
		Vector3 at = near[0].transform.position;
		near[1].transform.position = at + new Vector3(1.2f, 0f, 0f);
		EngineHost.Drag(mg.circleDrag.gameObject, at + new Vector3(0f, -3f, 0f), 30);
		foreach (float x in new[] { 0f, 0.6f, 1.2f, 0.6f })
		{
			EngineHost.Drag(mg.circleDrag.gameObject, at + new Vector3(x, 0f, 0f), 1);
		}
		EngineHost.RunSeconds(2.5f);
		Assert.Equal(new[] { near[0] }, mg.foundElements);
		EngineHost.Drag(mg.circleDrag.gameObject, at + new Vector3(0f, -3f, 0f), 30);
		for (int found = 1; found < 6; found++)
		{
			// A sign shows while its print is among the shown casings' clues.
			QnElement sign = mg.signs.First(x => x.gameObject.activeSelf);
			Assert.Contains(mg.clues, c => c.gameObject.activeSelf && c._spriteRenderer.sprite == mg.clueImages[Array.IndexOf(mg.signs, sign)]);
			EngineHost.Drag(mg.circleDrag.gameObject, sign.transform.position, 30);
			EngineHost.RunSeconds(2.5f);
			Assert.Contains(sign, mg.foundElements);
		}
		AssertEnds();
	}

	[Fact]
	public void DnkPickingTheSameTypeInBothDishesThreeTimesWins()
	{
		SceneMgDnk mg = Launch<SceneMgDnk>("00_00_mg_dnk");

		// A particle's type is its block of five ids; the types seen in both dishes match.
		List<int> picked = new List<int>();
		Func<int[]> shown = () => Enumerable.Range(1, 70).Where(id => !picked.Contains(id) && mg.Element("virus_" + id.ToString("D2")).gameObject.activeSelf).ToArray();
		Func<int, int[]> dish = n =>
		{
			GameRun.Click("sample_0" + n);
			EngineHost.RunSeconds(6f);
			return shown();
		};
		Action<int> pick = id =>
		{
			GameRun.Click("virus_" + id.ToString("D2"));
			picked.Add(id);
			EngineHost.RunSeconds(2f);
		};
		Func<int, int> type = id => (id - 1) / 5;
		int[] both = dish(1).Select(type).Intersect(dish(2).Select(type)).ToArray();
		Assert.Equal(3, both.Length);
		// A pick of a type in one dish only, then one in the other dish: the mismatch sends each back
		// to its own dish, the second drifting on in the dish shown, the first only when its dish is.
		int first = shown().First(id => !both.Contains(type(id)));
		GameRun.Click("virus_" + first.ToString("D2"));
		EngineHost.RunSeconds(2f);
		int second = dish(1).First(id => id != first && !both.Contains(type(id)));
		GameRun.Click("virus_" + second.ToString("D2"));
		EngineHost.RunSeconds(8f);
		Assert.Contains(second, shown());
		Assert.DoesNotContain(first, shown());
		Assert.Contains(first, dish(2));
		for (int match = 0; match < 3; match++)
		{
			pick(shown().Last(id => type(id) == both[match]));
			pick(dish(match % 2 == 0 ? 1 : 2).First(id => type(id) == both[match]));
		}
		AssertEnds();
	}

	[Fact]
	public void FingerprintHoldingTheDetectorOnEachShownPrintOfTheTypeWins()
	{
		SceneMgFingerprint mg = Launch<SceneMgFingerprint>("00_00_mg_fingerprint");
		GameObject detector = GameObject.Find("detector");

		Assert.Equal(new[] { false, true, false, false }, mg.sharpPrint.Select(p => p.gameObject.activeSelf));
		QnElement[] targets = mg.clueTargetGroup[1].GetComponentsInChildren<QnElement>().Where(t => t.name.StartsWith("target_")).ToArray();
		Assert.Equal(3, targets.Length);
		foreach (QnElement target in targets)
		{
			EngineHost.Drag(detector, target.transform.position, 30);
			EngineHost.RunSeconds(2.5f);
			Assert.False(target.gameObject.activeSelf);
		}
		Assert.Equal("1 MATCH", mg.peopleText._textMeshPro.text);
		AssertEnds();
	}

	[Fact]
	public void LockpickRaisingThePinsInTheHiddenOrderWinsAndAWrongPinDropsThemAll()
	{
		Launch<SceneMgLockpick>("00_00_mg_lockpick");
		QnMgLockpickType pick = GameObject.Find("lock_02").GetComponent<QnMgLockpickType>();

		// Variant 2 with three pins: the other variant is hidden, pins 4 and 5 stay up.
		Assert.Null(GameObject.Find("lock_01"));
		Assert.Equal(new[] { false, false, false, true, true }, pick.pins.Select(p => p.transform.position.y > 2f));
		Func<int, bool> raise = pin =>
		{
			EngineHost.Click(pick.pins[pin - 1].gameObject);
			EngineHost.RunSeconds(2.5f);
			return pick.pins[pin - 1].transform.position.y > 2f;
		};
		// Pin 1 twice: the second time at the latest it is wrong, and every pin drops.
		raise(1);
		raise(1);
		Assert.Equal(new[] { false, false, false }, pick.pins.Take(3).Select(p => p.transform.position.y > 2f));

		List<int> order = new List<int>();
		for (int next = 0; next < 3; next++)
		{
			foreach (int pin in Enumerable.Range(1, 3).Except(order).ToList())
			{
				if (raise(pin))
				{
					order.Add(pin);
					break;
				}
				foreach (int up in order)
				{
					Assert.True(raise(up));
				}
			}
		}
		AssertEnds();

		// An action that gives the length alone opens the lock's first variant.
		QnGlobals.Instance.pendingAction = new QnGameAction(QnGameAction.QnGameActionType.MINIGAME, "00_00_mg_lockpick");
		QnGlobals.Instance.pendingAction.parameters.Add("3");
		QnGame.Instance.SwitchScene("00_00_mg_lockpick");
		EngineHost.RunSeconds(10f);
		Assert.NotNull(GameObject.Find("lock_01"));
		Assert.Null(GameObject.Find("lock_02"));
	}

	[Fact]
	public void PuzzleOrderSwappingNeighboursIntoTheSolutionOrderWins()
	{
		SceneMgPuzzleOrder mg = Launch<SceneMgPuzzleOrder>("00_00_mg_puzzle_order");

		SceneMgPuzzleOrder.MgPuzzleOrder puzzle = mg.AllPuzzles[1];
		Assert.Null(GameObject.Find("letters_piece_01"));
		Func<int, int> slotOf = piece => Array.FindIndex(puzzle.Placeholders, p => ((Vector2)p.transform.position - (Vector2)puzzle.Targets[piece].transform.position).magnitude < 0.1f);
		Action<int, int> move = (piece, slot) =>
		{
			EngineHost.Drag(puzzle.Targets[piece].gameObject, puzzle.Placeholders[slot].transform.position, 10);
			EngineHost.RunSeconds(1f);
		};
		// A piece dropped further than its neighbour's slot goes back; held for a second on the
		// way, it stays in front of the camera.
		int first = Enumerable.Range(0, 4).Single(piece => slotOf(piece) == 0);
		EngineHost.Drag(puzzle.Targets[first].gameObject, puzzle.Placeholders[3].transform.position, 60);
		Assert.True(puzzle.Targets[first].transform.position.z > Camera.main.transform.position.z);
		EngineHost.RunSeconds(1f);
		Assert.Equal(0, slotOf(first));
		for (int slot = 0; slot < 4; slot++)
		{
			for (int at = slotOf(mg.solution[slot] - 1); at > slot; at--)
			{
				move(mg.solution[slot] - 1, at - 1);
			}
		}
		Assert.NotNull(GameObject.Find("ps_holder"));
		AssertEnds();
	}

	[Fact]
	public void SaymonSaysRepeatingEachShownSequenceWinsAndAWrongPressShowsANewOne()
	{
		SceneMgSaymonSays mg = Launch<SceneMgSaymonSays>("00_00_mg_saymon_says");

		// The sequence as shown: each target's highlight grows in turn.
		QnElement[] targets = mg.AllMgGames[1].targets;
		Func<float, int[]> watch = seconds =>
		{
			List<int> shown = new List<int>();
			bool[] lit = new bool[targets.Length];
			for (float end = Time.time + seconds; Time.time < end; EngineHost.RunFrames(1))
			{
				for (int t = 0; t < targets.Length; t++)
				{
					bool now = targets[t].transform.GetChild(0).localScale.x > 1.05f;
					if (now && !lit[t]) shown.Add(t);
					lit[t] = now;
				}
			}
			return shown.ToArray();
		};
		Action<int[]> repeat = steps =>
		{
			foreach (int t in steps)
			{
				EngineHost.Click(targets[t].gameObject);
				EngineHost.RunSeconds(0.7f);
			}
		};
		Assert.Null(GameObject.Find("bodyguard_target_01"));
		GameRun.Click("tutorial_holder");
		int[] sequence = watch(6f);
		Assert.Equal(2, sequence.Length);

		EngineHost.Click(targets[(sequence[0] + 1) % 3].gameObject);
		sequence = watch(6f);
		Assert.Equal(2, sequence.Length);
		Assert.False(mg.CheckBoxes[0].gameObject.activeSelf);

		repeat(sequence);
		Assert.True(mg.CheckBoxes[0].gameObject.activeSelf);
		// A press within the second after a round is cleared waits for the next sequence, after
		// the last round too.
		EngineHost.Click(targets[sequence.Last()].gameObject);
		sequence = watch(6f);
		Assert.Equal(3, sequence.Length);
		repeat(sequence);
		EngineHost.Click(targets[sequence.Last()].gameObject);
		AssertEnds();
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));

		// Started at one step, the rounds take 1, 2 and 3: the first ticks the first box.
		GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		EngineHost.SceneBuilder = name =>
		{
			SceneBuilder.Build(name);
			GameObject.Find(name).GetComponent<SceneMgSaymonSays>().AllMgGames[1].startSteps = 1;
			return true;
		};
		QnGame.Instance.CurrentSceneScript.SendMessage("GoToGameplayAction", "saymon_says");
		EngineHost.RunSeconds(10f);
		mg = (SceneMgSaymonSays)QnGame.Instance.CurrentSceneScript;
		targets = mg.AllMgGames[1].targets;
		GameRun.Click("tutorial_holder");
		repeat(watch(6f));
		Assert.True(mg.CheckBoxes[0].gameObject.activeSelf);
	}

	[Fact]
	public void ShootingTwoCircleHitsTheBarAndTwoMoreWinAMissRestartsThePairAndHelpOrSkipWork()
	{
		SceneMgShooting mg = Launch<SceneMgShooting>("00_00_mg_shooting");
		GameObject aim = GameObject.Find("aim");
		Vector3 away = aim.transform.position;
		Action shoot = () =>
		{
			EngineHost.Click(aim);
			EngineHost.RunSeconds(1.5f);
		};
		// Every press fires, grabbing the aim too: grabbed off the target, that shot misses.
		Action<Vector3> aimAt = to =>
		{
			EngineHost.Drag(aim, to, 10);
			EngineHost.RunSeconds(1.5f);
		};
		Assert.NotNull(GameObject.Find("JOURNALIST(Clone)"));
		Assert.Null(GameObject.Find("cover_01"));

		aimAt(mg.circle.transform.position);
		Assert.Equal(new Vector3(4f, -8f, 30f), mg.circle_points[0].transform.position);
		shoot();
		Assert.Equal(mg.circle_point.transform.position, mg.circle_points[0].transform.position);

		// While help shows, presses do not fire, so the aim moves off the circle; then a miss
		// starts the pair again.
		GameRun.Click("help_button");
		aimAt(away);
		GameRun.Click("tutorial_holder");
		EngineHost.RunSeconds(1f);
		shoot();
		Assert.Equal(new Vector3(4f, -8f, 30f), mg.circle_points[0].transform.position);

		aimAt(mg.circle.transform.position);
		shoot();
		shoot();
		EngineHost.RunSeconds(1.5f);
		Assert.True(mg.bar.gameObject.activeSelf);
		aimAt(mg.bar.transform.position);
		Assert.True(mg.bar.gameObject.activeSelf);
		shoot();
		Assert.False(mg.bar.gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		Assert.Equal(mg.circle_left_pos.transform.position, mg.circle.transform.position);
		aimAt(mg.circle.transform.position);
		shoot();
		shoot();
		AssertEnds();

		// Skip ends the mini-game at once.
		Launch<SceneMgShooting>("00_00_mg_shooting");
		GameRun.Click("skip_button");
		AssertEnds();
	}

	private static void PlaceAll(SceneMgTangram mg, int pieces)
	{
		for (int i = 0; i < pieces; i++)
		{
			EngineHost.Drag(mg.pieces[i].gameObject, mg.targets[i].transform.position, 20);
			EngineHost.RunSeconds(0.5f);
			Assert.True(mg.pieces[i]._event.IsCompleted());
		}
	}

	[Fact]
	public void TangramDraggingEachPieceOntoItsOutlineWinsAndTheChaptersPhotoPuzzleReturnsToTheMap()
	{
		SceneMgTangram mg = Launch<SceneMgTangram>("00_00_mg_tangram");
		Assert.False(mg.pieces[3].gameObject.activeSelf);
		Assert.Equal(new Vector3(-5f, 2f, 0f), mg.targets[0].transform.position);
		PlaceAll(mg, 3);
		AssertEnds();

		// The chapter is complete: its photo puzzle, with no parameters, takes the chapter's photo.
		Assert.True(QnGlobals.Instance.IsChapterComplete());
		QnGame.Instance.SwitchScene("00_00_mg_tangram");
		EngineHost.RunSeconds(3f);
		mg = (SceneMgTangram)QnGame.Instance.CurrentSceneScript;
		Assert.Null(GameObject.Find("skip_button"));
		PlaceAll(mg, 6);
		EngineHost.RunSeconds(10f);
		Assert.Equal(Map, SceneManager.GetActiveScene().name);
		Assert.True(QnGlobals.Instance.photoPuzzleComplete[1]);
		Assert.Equal(1, QnGlobals.Instance.mgsCompleted);
	}
}

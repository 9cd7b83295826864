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

	// A new game whose first chapter starts with the MINIGAME action for the scene and its
	// parameters, then ends; build adds the game's objects to the scene as the scene holds them.
	private static T Launch<T>(string scene, Action<T> build, params string[] parameters) where T : TSceneCode
	{
		Func<string, GameObject> prefabs = EngineHost.PrefabBuilder;
		GameRun.Start(GameRun.NewSaveFolder());
		EngineHost.PrefabBuilder = prefabs;
		QnGameAction miniGame = new QnGameAction(QnGameAction.QnGameActionType.MINIGAME, scene) { id = "mg" };
		miniGame.parameters.AddRange(parameters);
		EngineHost.SceneBuilder = name =>
		{
			bool built = SceneBuilder.Build(name);
			if (name == Map)
			{
				Resources.FindObjectsOfTypeAll<TSceneCode>().Single(s => s.name == Map).gameplay.actions.AddRange(new[]
				{
					miniGame, new QnGameAction(QnGameAction.QnGameActionType.CHAPTER_END, "end") { id = "end" }
				});
			}
			if (name == scene) build(Resources.FindObjectsOfTypeAll<T>().Single());
			return built;
		};
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		return (T)QnGame.Instance.CurrentSceneScript;
	}

	// The win ends the mini-game through OnMgEnd: it counts, and the case map hears that its action
	// is done and starts the next one.
	private static void AssertEnds()
	{
		EngineHost.RunSeconds(10f);
		Assert.Equal(Map, SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.mgsCompleted);
		Assert.Equal("end", QnGlobals.Instance.pendingAction.id);
	}

	// A sprite element with a box collider and the given components, at a local position.
	private static QnElement El(string name, Component parent, float x, float y, params Type[] components)
	{
		GameObject go = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
		go.transform.SetParent(parent != null ? parent.transform : null, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go.GetComponent<QnElement>() ?? go.AddComponent<QnElement>();
	}

	// A lens the player drags: a trigger that stays where it is let go.
	private static QnElement Lens(QnElement lens)
	{
		lens.GetComponent<BoxCollider2D>().isTrigger = true;
		lens.GetComponent<QnAutoDrag>().inertiaFactor = 0f;
		return lens;
	}

	// Elements name_01.. in a row, 3 units apart.
	private static QnElement[] Row(string name, Component parent, int count, float y, params Type[] components)
	{
		return Enumerable.Range(1, count).Select(i => El(name + i.ToString("D2"), parent, 3f * i - 6f, y, components)).ToArray();
	}

	private static QnElement[] Tagged(QnElement[] items, string tag)
	{
		foreach (QnElement item in items)
		{
			item.tag = tag;
		}
		return items;
	}

	[Fact]
	public void AmoebasHoldingTheLensOnEachHighlightedClueUntilTheCircleFillsWins()
	{
		QnElement lens = null;
		SceneMgAmoebas mg = Launch<SceneMgAmoebas>("00_00_mg_amoebas", s =>
		{
			s.particles.gameObject.AddComponent<ParticleSystem>();
			s.match_particle.gameObject.AddComponent<ParticleSystem>();
			s.match_particle.transform.position = new Vector3(0f, -5f, 0f);
			s.clues = Row("clue_", s, 3, 3f);
			s.hotspots = Row("hotspot_", s, 3, 0f);
			s.bhotspots = Tagged(Row("bhotspot_", s, 3, 0f), BHotspot.AH_TAG);
			lens = Lens(El("lens", s, 0f, -3f, typeof(QnAutoDrag), typeof(BHotspot)));
		});

		for (int found = 0; found < 3; found++)
		{
			QnElement clue = mg.bhotspots.Single(b => b.gameObject.activeSelf);
			EngineHost.Drag(lens.gameObject, clue.transform.position, 30);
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
		QnElement[] groups = null;
		Launch<SceneMgBarcode>("00_00_mg_barcode", s =>
		{
			El("lines_and_squares", s, 0f, 0f);
			Row("correct_mark_", s, 4, 4f);
			El("type_01", s, 0f, 0f, typeof(MgBarcodeGameType));
			MgBarcodeGameType type = (MgBarcodeGameType)El("type_02", s, 0f, 0f, typeof(MgBarcodeGameType));
			QnElement[] big = Row("clue_big_", type, 4, 2f), found = Row("clue_small_found_", type, 4, -4f);
			groups = Row("group_", type, 4, 0f);
			foreach (QnElement group in groups)
			{
				Row("barcode_", group, 4, -2f, typeof(QnBarcodeClick));
			}
			type.selectElement = El("select", type, 0f, 0f);
			type.clueBig01 = big[0]; type.clueBig02 = big[1]; type.clueBig03 = big[2]; type.clueBig04 = big[3];
			type.clueSmallFound01 = found[0]; type.clueSmallFound02 = found[1]; type.clueSmallFound03 = found[2]; type.clueSmallFound04 = found[3];
			type.group01 = groups[0]; type.group02 = groups[1]; type.group03 = groups[2]; type.group04 = groups[3];
			type.correctIndex01 = correct[0]; type.correctIndex02 = correct[1]; type.correctIndex03 = correct[2]; type.correctIndex04 = correct[3];
		}, "2");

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
		AssertEnds();
	}

	[Fact]
	public void PileSearchMovingAPieceAndTappingTheHiddenItemWins()
	{
		EngineHost.PrefabBuilder = path =>
		{
			if (path != "mg_pile_search_02/type_02") return null;
			GameObject pile = new GameObject("type_02");
			El("item", pile.transform, 0f, 0f, typeof(QnPileItem));
			El("piece_01", pile.transform, 0f, 0f, typeof(QnAutoDrag)).transform.localPosition = new Vector3(0f, 0f, -1f);
			return pile;
		};
		SceneMgPileSearch mg = Launch<SceneMgPileSearch>("00_00_mg_pile_search", s => { }, "2");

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
		SceneMgBallistics mg = Launch<SceneMgBallistics>("00_00_mg_ballistics", s =>
		{
			s.checkParticles.gameObject.AddComponent<ParticleSystem>();
			s.casings = Row("casing_", s.casingHolder, 3, 0f);
			s.casingsCopy = Row("casing_copy_", s.casingCopyHolder, 3, 0f);
			s.buttonActive = Row("button_active_", s, 3, -4f);
			s.buttonPressed = Row("button_pressed_", s, 3, -4f);
			Row("button_", s, 3, -4f, typeof(QnDefaultEvent));
			s.checkMarks = Row("check_mark_", s, 3, 4f);
			s.clues = Row("clue_", s, 3, 4f);
			s.clueImages = Enumerable.Range(1, 6).Select(i => Resources.Load<Sprite>("casing_print_" + i)).ToArray();
			s.signs = Tagged(Row("sign_", s, 6, 2f), FpDetector.FP_TAG);
			s.circleDrag.gameObject.AddComponent<FpDetector>();
			Lens(s.circleDrag.GetComponent<QnElement>());
		});

		GameRun.Click("button_01");
		EngineHost.RunSeconds(1.5f);
		Assert.True(mg.casings[0].gameObject.activeSelf);
		Assert.False(mg.casings[1].gameObject.activeSelf);
		for (int found = 0; found < 6; found++)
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
		SceneMgDnk mg = Launch<SceneMgDnk>("00_00_mg_dnk", s =>
		{
			s.sample_holders = Row("sample_holder_", s, 2, 0f);
			s.flyaways = Row("flyaway_", s, 2, -4f);
			s.wrong_particles = Row("wrong_particles_", s, 2, 0f, typeof(ParticleSystem));
			s.result_place = Row("result_place_", s, 3, 4f);
			s.join_particles.gameObject.AddComponent<ParticleSystem>();
			Row("sample_", s, 2, -3f, typeof(QnDefaultEvent));
			Row("virus_", s, 70, 0f, typeof(QnDefaultEvent));
		});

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
		QnElement detector = null;
		SceneMgFingerprint mg = Launch<SceneMgFingerprint>("00_00_mg_fingerprint", s =>
		{
			s.checkParticles.gameObject.AddComponent<ParticleSystem>();
			s.checkMarks = Row("check_mark_", s, 3, 4f);
			s.sharpPrint = Row("sharp_print_", s, 4, 4f);
			s.blurPrint = Row("blur_print_", s, 4, 4f);
			s.clueGroup = Row("clue_group_", s, 4, 0f);
			s.clueTargetGroup = Row("clue_target_group_", s, 4, 0f);
			for (int i = 0; i < 4; i++)
			{
				Row("clue_", s.clueGroup[i], 4, -2f);
				Tagged(Row("target_", s.clueTargetGroup[i], 4, 0f), FpDetector.FP_TAG);
			}
			detector = Lens(El("detector", s, 0f, -3f, typeof(QnAutoDrag), typeof(FpDetector)));
		}, "FOOT");

		Assert.Equal(new[] { false, true, false, false }, mg.sharpPrint.Select(p => p.gameObject.activeSelf));
		QnElement[] targets = mg.clueTargetGroup[1].GetComponentsInChildren<QnElement>().Where(t => t.name.StartsWith("target_")).ToArray();
		Assert.Equal(3, targets.Length);
		foreach (QnElement target in targets)
		{
			EngineHost.Drag(detector.gameObject, target.transform.position, 30);
			EngineHost.RunSeconds(2.5f);
			Assert.False(target.gameObject.activeSelf);
		}
		Assert.Equal("1 MATCH", mg.peopleText._textMeshPro.text);
		AssertEnds();
	}

	[Fact]
	public void LockpickRaisingThePinsInTheHiddenOrderWinsAndAWrongPinDropsThemAll()
	{
		QnMgLockpickType pick = null;
		Launch<SceneMgLockpick>("00_00_mg_lockpick", s =>
		{
			El("light", s, 0f, 0f);
			El("gears", s, 0f, 0f);
			for (int n = 1; n <= 2; n++)
			{
				pick = (QnMgLockpickType)El("lock_0" + n, s, 0f, 0f, typeof(QnMgLockpickType));
				pick.pins = Row("pin_", pick, 5, 1.2f, typeof(QnDefaultEvent));
				pick.pick_holder = El("pick_holder", pick, 0f, 0.47f);
				pick.ADD_glow_green = Row("glow_green_", pick, 5, 3f);
				pick.ADD_glow_red = Row("glow_red_", pick, 5, 3f);
			}
		}, "3", "2");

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
	}

	[Fact]
	public void PuzzleOrderSwappingNeighboursIntoTheSolutionOrderWins()
	{
		SceneMgPuzzleOrder mg = Launch<SceneMgPuzzleOrder>("00_00_mg_puzzle_order", s =>
		{
			s.AllPuzzles = new[] { "letters", "photos" }.Select(name => new SceneMgPuzzleOrder.MgPuzzleOrder
			{
				name = name, XDistance = 2f, NumberOfSiblingsExchangable = 1, artStuff = El(name + "_art", s, 0f, 0f),
				Placeholders = Row(name + "_slot_", s, 4, -1f, typeof(QnDefaultEvent)), Targets = Row(name + "_piece_", s, 4, 2f, typeof(QnDefaultEvent))
			}).ToArray();
			foreach (QnElement slot in s.AllPuzzles.SelectMany(p => p.Placeholders))
			{
				slot.gameObject.layer = 10;
				slot.transform.position += new Vector3(0f, 0f, -1f);
			}
			s.solution = new[] { 3, 1, 4, 2 };
			El("ps_holder", s, 0f, 0f).hideOnStart = true;
		}, "photos");

		SceneMgPuzzleOrder.MgPuzzleOrder puzzle = mg.AllPuzzles[1];
		Assert.Null(GameObject.Find("letters_piece_01"));
		Func<int, int> slotOf = piece => Array.FindIndex(puzzle.Placeholders, p => ((Vector2)p.transform.position - (Vector2)puzzle.Targets[piece].transform.position).magnitude < 0.1f);
		Action<int, int> move = (piece, slot) =>
		{
			EngineHost.Drag(puzzle.Targets[piece].gameObject, puzzle.Placeholders[slot].transform.position, 10);
			EngineHost.RunSeconds(1f);
		};
		// A piece dropped further than its neighbour's slot goes back.
		int first = Enumerable.Range(0, 4).Single(piece => slotOf(piece) == 0);
		move(first, 3);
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
		SceneMgSaymonSays mg = Launch<SceneMgSaymonSays>("00_00_mg_saymon_says", s =>
		{
			s.AllMgGames = new[] { "bodyguard", "garthy" }.Select(name => new SceneMgSaymonSays.MgSaymonSays
			{
				name = name, startSteps = 2, endSteps = 3, ArtStuff = El(name + "_art", s, 0f, 0f),
				targets = Row(name + "_target_", s, 3, 0f, typeof(QnDefaultEvent))
			}).ToArray();
			foreach (QnElement target in s.AllMgGames.SelectMany(g => g.targets))
			{
				El("highlight", target, 0f, 0f);
			}
			s.CheckBoxes = Row("check_box_", s, 2, 4f);
			El("tutorial_holder", s, 0f, -4f, typeof(QnDefaultEvent));
		}, "garthy");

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
		sequence = watch(6f);
		Assert.Equal(3, sequence.Length);
		repeat(sequence);
		AssertEnds();
	}

	// The shooting scene's help and skip buttons: UI, hit by the graphic raycast under a click.
	private static void ShootingScene(SceneMgShooting s)
	{
		s.circle_points = Row("circle_point_", s, 2, -4f);
		s.covers = Row("cover_", s, 2, 0f);
		s.circle.tag = MgAimHandler.AC_TAG;
		s.bar.tag = MgAimHandler.AB_TAG;
		s.bar.transform.position = new Vector3(0f, 3f, 0f);
		s.circle_right_pos.transform.position = new Vector3(3f, 0f, 0f);
		s.circle_left_pos.transform.position = new Vector3(-3f, 0f, 0f);
		El("tutorial_holder", s, 0f, -4f, typeof(QnDefaultEvent)).hideOnStart = true;
		El("tut_bar_holder", s, 0f, -4f);
		El("tut_circle_holder", s, 0f, -4f);
		El("aim", s, 0f, -3f, typeof(MgAimHandler)).GetComponent<BoxCollider2D>().isTrigger = true;
		GameObject canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
		canvas.transform.SetParent(s.transform, false);
		canvas.GetComponent<Canvas>().worldCamera = Resources.FindObjectsOfTypeAll<Camera>().Single(c => c.CompareTag("MainCamera"));
		foreach (string name in new[] { "help_button", "skip_button" })
		{
			GameObject button = new GameObject(name, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(QnElement));
			button.transform.SetParent(canvas.transform, false);
			button.transform.localPosition = new Vector3(name == "help_button" ? -4f : 4f, 4f, 0f);
			((RectTransform)button.transform).sizeDelta = Vector2.one;
		}
	}

	[Fact]
	public void ShootingTwoCircleHitsTheBarAndTwoMoreWinAMissRestartsThePairAndHelpOrSkipWork()
	{
		EngineHost.PrefabBuilder = path =>
		{
			if (path != "mg_shooting_journalist/JOURNALIST") return null;
			GameObject opponent = new GameObject("JOURNALIST");
			QnMgShootingType type = opponent.AddComponent<QnMgShootingType>();
			QnElement[] parts = Row("part_", opponent.transform, 8, 0f);
			type.onCircleHit01 = parts[0]; type.onCircleHit02 = parts[1]; type.onCircleMiss = parts[2];
			type.onBarHit01 = parts[3]; type.onBarHit02 = parts[4]; type.onBarMiss = parts[5];
			type.background = parts[6];
			type.additional = new[] { parts[7] };
			type.cover = 1;
			return opponent;
		};
		SceneMgShooting mg = Launch<SceneMgShooting>("00_00_mg_shooting", ShootingScene, "JOURNALIST");
		GameObject aim = GameObject.Find("aim");
		Action<QnElement> shoot = at =>
		{
			aim.transform.position = at != null ? at.transform.position : new Vector3(0f, -3f, 0f);
			EngineHost.RunFrames(2);
			EngineHost.Click(aim);
			EngineHost.RunSeconds(1.5f);
		};
		Assert.NotNull(GameObject.Find("JOURNALIST(Clone)"));
		Assert.Null(GameObject.Find("cover_01"));

		// Help shows the tutorial, and shots wait until it is tapped away.
		GameRun.Click("help_button");
		Assert.NotNull(GameObject.Find("tutorial_holder"));
		shoot(mg.circle);
		Assert.Equal(new Vector3(4f, -8f, 30f), mg.circle_points[0].transform.position);
		GameRun.Click("tutorial_holder");
		EngineHost.RunSeconds(1f);

		// A hit, then a miss: the pair starts again.
		shoot(mg.circle);
		Assert.Equal(mg.circle_point.transform.position, mg.circle_points[0].transform.position);
		shoot(null);
		Assert.Equal(new Vector3(4f, -8f, 30f), mg.circle_points[0].transform.position);
		shoot(mg.circle);
		shoot(mg.circle);
		EngineHost.RunSeconds(1.5f);
		Assert.True(mg.bar.gameObject.activeSelf);

		shoot(mg.bar);
		Assert.False(mg.bar.gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		Assert.Equal(mg.circle_left_pos.transform.position, mg.circle.transform.position);
		shoot(mg.circle);
		shoot(mg.circle);
		AssertEnds();

		// Skip ends the mini-game at once.
		Launch<SceneMgShooting>("00_00_mg_shooting", ShootingScene, "JOURNALIST");
		GameRun.Click("skip_button");
		AssertEnds();
	}

	// The photo's pieces as its bundle holds them, in a row under the outline row.
	private static GameObject Photo(string photo)
	{
		GameObject holder = new GameObject("t_" + photo);
		for (int i = 1; i <= 6; i++)
		{
			El(photo + "_" + i.ToString("D2"), holder.transform, 2f * i - 7f, 2f);
		}
		return holder;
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
		EngineHost.PrefabBuilder = path => path.StartsWith("mg_tangram_") ? Photo(path.Substring(path.IndexOf("/t_") + 3)) : null;
		Action<SceneMgTangram> scene = s =>
		{
			s.pieces = Row("photo_", s, 6, -3f, typeof(QnDefaultEvent));
			foreach (QnElement piece in s.pieces)
			{
				El("tangram_photo", piece, 0f, 0f, typeof(TangramPhoto)).GetComponent<BoxCollider2D>().size = Vector2.one / 2f;
				piece.GetComponentsInChildren<BoxCollider2D>()[1].isTrigger = true;
			}
			s.targets = Row("target_", s, 6, 0f);
			for (int i = 0; i < 6; i++)
			{
				s.targets[i].tag = "p" + (i + 1).ToString("D2");
			}
			foreach (string name in new[] { "photo_holder", "bg", "bg_phonebook", "skip_button", "ps_holder" })
			{
				El(name, s, 0f, -5f);
			}
		};
		SceneMgTangram mg = Launch("00_00_mg_tangram", scene, "ch3_loc1_photo", "3");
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

// The player's scene builder: each mini-game scene with the objects its script looks up, and the
// mini-games' bundle prefabs. Rows of elements are named name_01.. and lie 2.5 units apart on the
// screen (x -6 .. 6, y -5 .. 5), so the player's clicks, drags, rays and triggers find each one.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
	// Lays out a mini-game scene once its fields are filled.
	private static void BuildMiniGame(Component code)
	{
		if (code is SceneMgAmoebas) BuildAmoebas((SceneMgAmoebas)code);
		else if (code is SceneMgBallistics) BuildBallistics((SceneMgBallistics)code);
		else if (code is SceneMgBarcode) BuildBarcode((SceneMgBarcode)code);
		else if (code is SceneMgDnk) BuildDnk((SceneMgDnk)code);
		else if (code is SceneMgFingerprint) BuildFingerprint((SceneMgFingerprint)code);
		else if (code is SceneMgLockpick) BuildLockpick((SceneMgLockpick)code);
		else if (code is SceneMgPuzzleOrder) BuildPuzzleOrder((SceneMgPuzzleOrder)code);
		else if (code is SceneMgSaymonSays) BuildSaymonSays((SceneMgSaymonSays)code);
		else if (code is SceneMgShooting) BuildShooting((SceneMgShooting)code);
		else if (code is SceneMgTangram) BuildTangram((SceneMgTangram)code);
	}

	// The pile-search types, shooting opponents and tangram photos of the mini-games' bundles.
	private static GameObject MiniGamePrefab(string path)
	{
		string asset = path.Substring(path.IndexOf('/') + 1);
		if (path.StartsWith("mg_pile_search_"))
		{
			// The hidden item under a piece of debris that the player drags away.
			GameObject pile = new GameObject(asset);
			El("item", pile.transform, 0f, 0f, typeof(QnPileItem));
			El("piece_01", pile.transform, 0f, 0f, typeof(QnAutoDrag)).transform.localPosition = new Vector3(0f, 0f, -1f);
			return pile;
		}
		if (path.StartsWith("mg_shooting_"))
		{
			// The opponent's reactions and background; the second cover stays.
			GameObject opponent = new GameObject(asset);
			QnMgShootingType type = opponent.AddComponent<QnMgShootingType>();
			Fill(type, opponent.transform, 1, false);
			type.background.transform.localPosition = new Vector3(0f, -2f, 0f);
			type.cover = 1;
			return opponent;
		}
		if (path.StartsWith("mg_tangram_"))
		{
			// The photo's six pieces with their art, in a row within the bounds that a piece is
			// dragged in (x -5 .. 5).
			GameObject photo = new GameObject(asset);
			for (int i = 1; i <= 6; i++)
			{
				QnElement piece = El(asset.Substring(2) + "_" + i.ToString("D2"), photo.transform, 2f * i - 7f, 2f);
				piece.GetComponent<SpriteRenderer>().sprite = new Sprite { name = piece.name };
			}
			return photo;
		}
		return null;
	}

	// A sprite element with a box collider and the given components, at a local position.
	private static QnElement El(string name, Component parent, float x, float y, params Type[] components)
	{
		GameObject go = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go.GetComponent<QnElement>() ?? go.AddComponent<QnElement>();
	}

	// Elements name_01.. in a row, 2.5 units apart, centred.
	private static QnElement[] Row(string name, Component parent, int count, float y, params Type[] components)
	{
		QnElement[] row = new QnElement[count];
		for (int i = 0; i < count; i++)
		{
			row[i] = El(name + (i + 1).ToString("D2"), parent, 2.5f * i - 1.25f * (count - 1), y, components);
		}
		return row;
	}

	private static QnElement[] Tagged(QnElement[] items, string tag)
	{
		foreach (QnElement item in items)
		{
			item.tag = tag;
		}
		return items;
	}

	// A lens the player drags: a trigger that stays where it is let go.
	private static QnElement Lens(QnElement lens)
	{
		lens.GetComponent<BoxCollider2D>().isTrigger = true;
		lens.GetComponent<QnAutoDrag>().inertiaFactor = 0f;
		return lens;
	}

	// Drag the lens onto the one shown clue (bhotspot_NN) and hold it there until the circle fills.
	private static void BuildAmoebas(SceneMgAmoebas s)
	{
		s.particles.gameObject.AddComponent<ParticleSystem>();
		s.match_particle.gameObject.AddComponent<ParticleSystem>();
		s.match_particle.transform.position = new Vector3(0f, -5f, 0f);
		s.clues = Row("clue_", s, 3, 3f);
		s.hotspots = Row("hotspot_", s, 3, 0f);
		s.bhotspots = Tagged(Row("bhotspot_", s, 3, 0f), BHotspot.AH_TAG);
		Lens(El("lens", s, 0f, -3f, typeof(QnAutoDrag), typeof(BHotspot)));
	}

	// Press a casing's button, then drag the lens (circle_drag) over each shown sign.
	private static void BuildBallistics(SceneMgBallistics s)
	{
		s.checkParticles.gameObject.AddComponent<ParticleSystem>();
		s.casings = Row("casing_", s.casingHolder, 3, 0f);
		s.casingsCopy = Row("casing_copy_", s.casingCopyHolder, 3, 0f);
		s.buttonActive = Row("button_active_", s, 3, -4f);
		s.buttonPressed = Row("button_pressed_", s, 3, -4f);
		Row("button_", s, 3, -4f, typeof(QnDefaultEvent));
		s.checkMarks = Row("check_mark_", s, 3, 4f);
		s.clues = Row("clue_", s, 3, 4f);
		s.clueImages = new Sprite[6];
		for (int i = 0; i < 6; i++)
		{
			s.clueImages[i] = Resources.Load<Sprite>("casing_print_" + (i + 1));
		}
		s.signs = Tagged(Row("sign_", s, 6, 2f), FpDetector.FP_TAG);
		s.circleDrag.transform.localPosition = new Vector3(0f, -2f, 0f);
		s.circleDrag.gameObject.AddComponent<FpDetector>();
		Lens(s.circleDrag.GetComponent<QnElement>());
	}

	// Type 02 (of two): in each of four stages click the barcode_NN that matches the big clue.
	private static void BuildBarcode(SceneMgBarcode s)
	{
		El("lines_and_squares", s, 0f, 0f);
		Row("correct_mark_", s, 4, 4f);
		El("type_01", s, 0f, 0f, typeof(MgBarcodeGameType));
		MgBarcodeGameType type = (MgBarcodeGameType)El("type_02", s, 0f, 0f, typeof(MgBarcodeGameType));
		QnElement[] big = Row("clue_big_", type, 4, 2f), found = Row("clue_small_found_", type, 4, -4f);
		QnElement[] groups = Row("group_", type, 4, 0f);
		foreach (QnElement group in groups)
		{
			group.transform.localPosition = Vector3.zero;
			Row("barcode_", group, 4, -2f, typeof(QnBarcodeClick));
		}
		type.selectElement = El("select", type, 0f, 0f);
		type.clueBig01 = big[0]; type.clueBig02 = big[1]; type.clueBig03 = big[2]; type.clueBig04 = big[3];
		type.clueSmallFound01 = found[0]; type.clueSmallFound02 = found[1]; type.clueSmallFound03 = found[2]; type.clueSmallFound04 = found[3];
		type.group01 = groups[0]; type.group02 = groups[1]; type.group03 = groups[2]; type.group04 = groups[3];
		type.correctIndex01 = 3; type.correctIndex02 = 1; type.correctIndex03 = 4; type.correctIndex04 = 2;
	}

	// Open a dish (sample_01 / sample_02) and click a particle (virus_NN) in each: the same type,
	// a block of five ids, in both dishes is a match.
	private static void BuildDnk(SceneMgDnk s)
	{
		s.sample_holders = Row("sample_holder_", s, 2, 0f);
		s.flyaways = Row("flyaway_", s, 2, -4f);
		s.wrong_particles = Row("wrong_particles_", s, 2, 0f, typeof(ParticleSystem));
		s.result_place = Row("result_place_", s, 3, 4f);
		s.join.transform.localPosition = new Vector3(0f, -2f, 0f);
		s.join_particles.gameObject.AddComponent<ParticleSystem>();
		Row("sample_", s, 2, -3f, typeof(QnDefaultEvent));
		for (int i = 1; i <= 70; i++)
		{
			El("virus_" + i.ToString("D2"), s, 0f, 0f, typeof(QnDefaultEvent));
		}
	}

	// Sets FINGER, FOOT, MAP, MAPCH10: drag the detector onto each shown target_NN.
	private static void BuildFingerprint(SceneMgFingerprint s)
	{
		s.checkParticles.gameObject.AddComponent<ParticleSystem>();
		s.checkMarks = Row("check_mark_", s, 3, 4f);
		s.sharpPrint = Row("sharp_print_", s, 4, 4f);
		s.blurPrint = Row("blur_print_", s, 4, 4f);
		s.clueGroup = Row("clue_group_", s, 4, 0f);
		s.clueTargetGroup = Row("clue_target_group_", s, 4, 0f);
		for (int i = 0; i < 4; i++)
		{
			s.clueGroup[i].transform.localPosition = s.clueTargetGroup[i].transform.localPosition = Vector3.zero;
			Row("clue_", s.clueGroup[i], 4, -2f);
			Tagged(Row("target_", s.clueTargetGroup[i], 4, 1f), FpDetector.FP_TAG);
		}
		Lens(El("detector", s, 0f, -4f, typeof(QnAutoDrag), typeof(FpDetector)));
	}

	// Two locks of five pins: click pin_NN in the hidden order; a wrong pin drops them all.
	private static void BuildLockpick(SceneMgLockpick s)
	{
		El("light", s, 0f, 4f);
		El("gears", s, 0f, -4f);
		for (int n = 1; n <= 2; n++)
		{
			QnMgLockpickType pick = (QnMgLockpickType)El("lock_0" + n, s, 0f, 0f, typeof(QnMgLockpickType));
			pick.pins = Row("pin_", pick, 5, 1.2f, typeof(QnDefaultEvent));
			pick.pick_holder = El("pick_holder", pick, 0f, 0.47f);
			pick.ADD_glow_green = Row("glow_green_", pick, 5, 3f);
			pick.ADD_glow_red = Row("glow_red_", pick, 5, 3f);
		}
	}

	// Puzzles "letters" and "photos": drag a piece onto the neighbouring slot to swap them, until
	// piece_01 .. piece_04 lie in slot_01 .. slot_04.
	private static void BuildPuzzleOrder(SceneMgPuzzleOrder s)
	{
		s.AllPuzzles = new SceneMgPuzzleOrder.MgPuzzleOrder[2];
		string[] names = { "letters", "photos" };
		for (int i = 0; i < 2; i++)
		{
			s.AllPuzzles[i] = new SceneMgPuzzleOrder.MgPuzzleOrder
			{
				name = names[i], XDistance = 2.5f, NumberOfSiblingsExchangable = 1, artStuff = El(names[i] + "_art", s, 0f, 4f),
				Placeholders = Row(names[i] + "_slot_", s, 4, -1f, typeof(QnDefaultEvent)), Targets = Row(names[i] + "_piece_", s, 4, 2f, typeof(QnDefaultEvent))
			};
			foreach (QnElement slot in s.AllPuzzles[i].Placeholders)
			{
				// The slots are found by the drag's ray on layer 10, in front of the pieces.
				slot.gameObject.layer = 10;
				slot.transform.position += new Vector3(0f, 0f, -1f);
			}
		}
		s.solution = new[] { 1, 2, 3, 4 };
		El("ps_holder", s, 0f, -4f).hideOnStart = true;
	}

	// Games "bodyguard" and "garthy": tap the tutorial away, watch the targets light up (their
	// highlight grows from scale 0 to 1.1), then click them in that order.
	private static void BuildSaymonSays(SceneMgSaymonSays s)
	{
		s.AllMgGames = new SceneMgSaymonSays.MgSaymonSays[2];
		string[] names = { "bodyguard", "garthy" };
		for (int i = 0; i < 2; i++)
		{
			s.AllMgGames[i] = new SceneMgSaymonSays.MgSaymonSays
			{
				name = names[i], startSteps = 2, endSteps = 3, ArtStuff = El(names[i] + "_art", s, 0f, 3f),
				targets = Row(names[i] + "_target_", s, 3, 0f, typeof(QnDefaultEvent))
			};
			foreach (QnElement target in s.AllMgGames[i].targets)
			{
				// Unseen (scale 0) until it lights up.
				El("highlight", target, 0f, 0f).transform.localScale = new Vector3(0f, 0f, 1f);
			}
		}
		s.CheckBoxes = Row("check_box_", s, 2, 4f);
		El("tutorial_holder", s, 0f, -4f, typeof(QnDefaultEvent));
	}

	// Drag the aim onto the circle and click it: two hits in a row, then one on the bar, then two
	// on the circle again. A click away from them misses; help and skip are UI buttons, hit by the
	// graphic raycast under a click.
	private static void BuildShooting(SceneMgShooting s)
	{
		s.circle_points = Row("circle_point_", s, 2, -4f);
		s.covers = Row("cover_", s, 2, 0f);
		s.circle.tag = MgAimHandler.AC_TAG;
		s.bar.tag = MgAimHandler.AB_TAG;
		s.bar.transform.position = new Vector3(0f, 3f, 0f);
		s.circle_right_pos.transform.position = new Vector3(3f, 0f, 0f);
		s.circle_left_pos.transform.position = new Vector3(-3f, 0f, 0f);
		// The shot's mark lies on the circle.
		s.circle_point.transform.SetParent(s.circle.transform, false);
		QnElement tutorial = El("tutorial_holder", s, 0f, -4f, typeof(QnDefaultEvent));
		tutorial.hideOnStart = true;
		El("tut_bar_holder", tutorial, 0f, 0f);
		El("tut_circle_holder", tutorial, 0f, 0f);
		Lens(El("aim", s, 0f, -3f, typeof(QnAutoDrag), typeof(MgAimHandler)));
		GameObject canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
		canvas.transform.SetParent(s.transform, false);
		canvas.GetComponent<Canvas>().worldCamera = Camera.main;
		foreach (string name in new[] { "help_button", "skip_button" })
		{
			GameObject button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(QnElement));
			button.transform.SetParent(canvas.transform, false);
			button.transform.localPosition = new Vector3(name == "help_button" ? -5f : 5f, 4f, 0f);
			((RectTransform)button.transform).sizeDelta = Vector2.one;
		}
	}

	// Drag each piece (photo_NN) onto its outline (target_NN), or skip.
	private static void BuildTangram(SceneMgTangram s)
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
		foreach (string name in new[] { "photo_holder", "bg", "bg_phonebook" })
		{
			El(name, s, 0f, 0f);
		}
		El("skip_button", s, 5f, 4f, typeof(QnDefaultEvent));
		El("ps_holder", s, 0f, 0f).hideOnStart = true;
	}
}
